/*
 * Shows a confirmation page for logging off, meant to be shown modally, with only the logo visible
 * in its custom navigation bar. Cancel pulses its label and pops the modal. Log off pulses its
 * label, replaces the app's current user, network list and configuration with new empty objects,
 * requests a resync, sets the root request to simple login and disconnects Bluetooth devices
 * before popping the modal. Every handler swallows exceptions.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LogOff : ContentPage
	{
		public LogOff ()
		{
			InitializeComponent();
            try
            {
                // Hides the standard navigation bar so only the page's own NavigationBar control
                // is shown.
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationBar.IsTitleVisible = false;
                NavigationBar.IsSubtitleVisible = false;
                NavigationBar.IsLogoVisible = true;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsRefreshVisible = false;
                NavigationBar.IsCancelVisible = false;
                initinterface();
            }
            catch (Exception)
            {
            }
        }
        private void initinterface()
        {
            txtTitle.Text = AppResources.txtLogOff;
            txtlogoff.Text = AppResources.txtLogOffMsg;
            lblLogOff.Text = AppResources.txtLogOff;
            lblCancel.Text = AppResources.txtCancel.ToUpper();
        }
        private async void lblCancel_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tap feedback grows the label to 1.3 over 50 ms, holds 100 ms, then shrinks it
                // back, so closing waits about 200 ms.
                await lblCancel.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblCancel.ScaleTo(1, 50, Easing.Linear);
                CloseThis();
            }
            catch (Exception)
            {
            }
        }
        private async void lblLogOff_Tapped(object sender, EventArgs e)
        {
            try
            {
                await lblLogOff.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblLogOff.ScaleTo(1, 50, Easing.Linear);
                App.CurrentUser = new AppUser();
                // Runs after CurrentUser has been replaced with a new AppUser, so it works with
                // the empty user.
                App.Settings.SaveCredentials();
                App.Settings.requestsyncronization = true;
                App.Networks = new lstNetworkinfo();
                App.CurrentConfiguration = new NetworkInfo();
                App.Settings.ResetForLogOff();
                // Set before the modal is popped.
                App.pageOnRoot = App.DetailPageRequestOnRoot.SimpleLogin;
                // Skips disconnecting when Bluetooth is absent or no device is marked connected.
                if(App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.TryToDisconnect();
                }
                CloseThis();
                
            }
            catch (Exception)
            {
            }
        }
        private async System.Threading.Tasks.Task TryToDisconnect()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // Walks every device the adapter reports as connected, not just
                    // ConnectedDevice. It waits 250 ms only after a disconnect that returns true.
                    var LstConecttedDevices = App.Bluetooth.Adapter.ConnectedDevices;
                    for(int i = 0; i < LstConecttedDevices.Count; i++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(LstConecttedDevices[i]))
                            await System.Threading.Tasks.Task.Delay(250);
                        
                    }
                    
                }
            }
            catch (Exception)
            {
            }
        }
        private void CloseThis()
        {
            try
            {
                // The pop is not awaited, so this method returns before the page has closed.
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }
    }
}
