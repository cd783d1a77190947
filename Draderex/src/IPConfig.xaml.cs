/*
 * Shows the gateway address saved in the app settings for the selected network and lets the user
 * replace it through an input popup. On each appearance the page subscribes to App.EndOperation
 * and the navigation bar's add button, and it unsubscribes on disappearing. If the network has a
 * lamp driver whose short name contains "MGW" or "GTW", the address labels are shown; for "MGW"
 * the ZeroTier address is also shown. Otherwise a message takes their place. When the popup
 * returns text, it is saved as the new gateway address and the page pops back to the root.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{

    /// <summary>
    /// This page shows the IP address of the gateway in the current network
    /// and lets the user set a new one.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IPConfig : ContentPage
    {
        /// <summary>
        /// Set by GetGatewayIpAddress and read in OnAppearing; it stays empty until a matching
        /// driver is found.
        /// </summary>
        string strMyGatewayModel = "";
        public IPConfig()
        {
            try
            {
                this.InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);

                // The footer row gets a height of 20 only on an iPhone X model; on Android and
                // every other iOS model it is 0.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {

                    if (App.IosModel == App.ModelsIos.Iphone_X)
                        FooterGridRow.Height = 20;
                    else
                        FooterGridRow.Height = 0;
                }

                //Navigation Bar Apperance
                NavigationBar.Title = AppResources.titleConfigGateway;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;

                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsRefreshVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsAddVisible = true;

                // When CurrentConfiguration is null, this line throws, and the catch block below
                // shows the error subtitle instead.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                else NavigationBar.Subtitle = AppResources.txtError_006;
            }
            catch (Exception)
            {
                if (App.CurrentConfiguration == null)
                    NavigationBar.Subtitle = AppResources.txtError_006;
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Handlers are attached on every appearance and removed in OnDisappearing. Without the
            // removal, each new appearance would add another copy of each handler.
            App.EndOperation += App_EndOperation;
            NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;

            if (App.CurrentConfiguration != null)
            {
                // CheckGatewayDevice must run first: GetGatewayIpAddress assumes a gateway driver
                // exists and only sets the model string.
                if (CheckGatewayDevice())
                {
                    GetGatewayIpAddress();
                    if (strMyGatewayModel == "MGW")
                    {
                        Box_Line.IsVisible = true;
                        lblCurrentIP.IsVisible = true;
                        lblIPZeroTier.IsVisible = true;

                        lblCurrentIP.Text = AppResources.txtCurrentGwIp + App.Settings.IPAddressNewGateway;
                        lblIPZeroTier.Text = AppResources.txtCurrentGwIpZeroTier + " " + App.Settings.IPAddressZeroTier;

                    }
                    else
                    {
                        Box_Line.IsVisible = true;
                        lblCurrentIP.IsVisible = true;
                        lblCurrentIP.Text = AppResources.txtCurrentGwIp + App.Settings.IPAddressNewGateway;
                        lblIPZeroTier.IsVisible = false;
                    }
                }
                else
                {
                    // With no gateway driver there is nothing to edit, so the add button is hidden
                    // along with the address labels.
                    NavigationBar.IsAddVisible = false;
                    Box_Line.IsVisible = false;
                    lblCurrentIP.IsVisible = false;
                    lblIPZeroTier.IsVisible = false;
                    lbl_UserMsg.IsVisible = true;
                    lbl_UserMsg.Text = AppResources.txtNoGatewayDeviceInNetwork;
                }
            }
            else
            {
                NavigationBar.IsAddVisible = false;
                Box_Line.IsVisible = false;
                lblCurrentIP.IsVisible = false;
                lblIPZeroTier.IsVisible = false;

                lbl_UserMsg.IsVisible = true;
                lbl_UserMsg.Text = AppResources.txtNoNetworkSelected;
            }
        }

        protected override void OnDisappearing()
        {
            App.EndOperation -= App_EndOperation;
            NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
            base.OnDisappearing();
        }

        /// <summary>
        /// Other event types are ignored, as are popups that return null Data. Data must be a
        /// string, or the cast throws.
        /// </summary>
        void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {

            if (e.Type == App.EnumEventType.EventInputPopup)
                if (e.Data != null)
                {
                    App.Settings.IPAddressNewGateway = (string)e.Data;
                    // The address is saved before the page closes, so the settings hold it even
                    // though the label update is visible only briefly.
                    App.Settings.SaveGatewayConfiguration();
                    lblCurrentIP.Text = AppResources.txtCurrentGwIp + App.Settings.IPAddressNewGateway;
                    CloseThis();
                }
        }

        #region Functions

        async void ShowPopup()
        {
            try
            {
                // The popup reports its result through App.EndOperation, which App_EndOperation
                // handles, not through this await.
                InputPopup _thisView = new InputPopup(AppResources.txtNewGateway, AppResources.txtIpGw, false);
                // Any exception while pushing the popup is swallowed, so a failure leaves the page
                // unchanged.
                await Navigation.PushPopupAsync(_thisView);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        #region Control Events
        void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            ShowPopup();
        }
        void CloseThis()
        {
            try
            {
                // Opens the master menu and returns to the root page. The pop is not awaited, so
                // only exceptions thrown synchronously are caught.
                App.MasterDetailPage.IsPresented = true;
                Navigation.PopToRootAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        bool CheckGatewayDevice()
        {
            try
            {
                // Stops at the first driver whose short name contains either tag. Any exception,
                // such as a null list or name, is treated as "no gateway".
                foreach (LampDetails _row in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails _myRow in _row.ListLampDrivers)
                    {

                        if (_myRow.BllSName.Contains("MGW") || _myRow.BllSName.Contains("GTW"))
                        {
                            return true;
                        }

                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        void GetGatewayIpAddress()
        {
            try
            {
                foreach (LampDetails _row in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails _myRow in _row.ListLampDrivers)
                    {

                        // The loop does not stop early, so the last matching driver decides the
                        // model. A name containing both tags, for example "MGW-GTW", counts as
                        // "MGW" because that test comes first.
                        if (_myRow.BllSName.Contains("MGW"))
                        {
                            strMyGatewayModel = "MGW";
                        }
                        else if (_myRow.BllSName.Contains("GTW"))
                        {
                            strMyGatewayModel = "GTW";
                        }
                    }
                }

            }
            catch (Exception)
            {

            }
        }
    }
}
