/*
 * Shows a modal confirmation page for switching to basic mode. Cancel only pops the modal. Confirm
 * resets the app-wide user, network list and configuration, sets the synchronization request flag,
 * disconnects any connected Bluetooth devices and sets the root page request to access-mode
 * selection before popping. Both handlers play the same label pulse animation first.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;


namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchToBasicModePage : ContentPage
    {
        #region Constructors

        public SwitchToBasicModePage()
        {
            InitializeComponent();
            // The page hides the system navigation bar and configures its own NavigationBar
            // control, showing only the logo.
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);

            NavigationBar.IsTitleVisible = false;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = true;
            NavigationBar.IsHamburgerVisible = false;

            NavigationBar.IsRefreshVisible = false;
            NavigationBar.IsCancelVisible = false;

            initinterface();


        }

        void initinterface()
        {
            txtTitle.Text = AppResources.txtSwitchTo;
            txtlogoff.Text = AppResources.txtSwitchToMsg2;
            lblLogOff.Text = AppResources.txtConfirm;
            lblCancel.Text = AppResources.txtCancel.ToUpper();
        }
        #endregion
        private async Task TryToDisconnect()
        {
            try
            {
                // The count is read again on every pass, and a pause of 250 ms follows each
                // disconnect that returns true. Any exception ends the loop without being
                // reported.
                for (int i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
                {
                    var resp = await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]);
                    if (resp)
                        await Task.Delay(250);
                }
            }
            catch (Exception ex)
            {
            }

        }
        private void CloseThis()
        {
            try
            {
                Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {

            }
        }

        #region Events
        private async void lblCancel_Tapped(object sender, EventArgs e)
        {
            await lblCancel.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await lblCancel.ScaleTo(1.0f, 50);

            CloseThis();
        }

        /// <summary>
        /// The button pulses to 1.3 scale and back, taking about 200 ms, before the session state
        /// is reset.
        /// </summary>
        private async void lblLogOff_Tapped(object sender, EventArgs e)
        {
            try
            {
                await lblLogOff.ScaleTo(1.3, 50);
                await Task.Delay(100);
                await lblLogOff.ScaleTo(1.0f, 50);

                // The current user is replaced with a fresh AppUser before SaveCredentials is
                // called.
                App.CurrentUser = new AppUser();

                App.Settings.SaveCredentials();
                App.Settings.requestsyncronization = true;
                App.Networks = new lstNetworkinfo();
                App.CurrentConfiguration = null;

                if (App.Bluetooth != null && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
                {
                    await TryToDisconnect();
                }
                // This is set before CloseThis, so the request is already in place when the modal
                // is popped.
                App.pageOnRoot = App.DetailPageRequestOnRoot.SelectionAccessMode;


                CloseThis();

            }
            catch (Exception ex)
            {

            }
        }





        #endregion


    }
}
