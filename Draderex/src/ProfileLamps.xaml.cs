/*
 * Shows a network's lamps and groups as check tiles and removes the unchecked ones once the user
 * confirms and re-enters their password. The constructor loads the network from its current
 * configuration. OnAppearing builds and binds the dashboard view model and subscribes to
 * App.EndOperation and the navigation bar events, and OnDisappearing unsubscribes them. Tile
 * touches arrive through EndOperation and enable Save. Save opens a confirm popup, confirming
 * opens a password popup, and a matching password runs AcceptChanges and pops the page.
 * Cancelling, or any password result, re-checks all tiles and disables Save.
 */
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileLamps : ContentPage
    {
        #region Private properties

        /// <summary>
        /// Holds the open confirm popup; null means none is open, which stops btnDone_Tapped from
        /// pushing a second one, and it is cleared when the popup's result arrives.
        /// </summary>
        AlertChoosePopup AlertChoose;
        

        public DashboardMutipleTilesViewModel MyDashboard;

        readonly NetworkInfo netToConfigure;
        /// <summary>
        /// Set by a tile touch and cleared after the confirm or password flow; together with the
        /// availability flag it decides whether Save is enabled.
        /// </summary>
        bool hascanged = false;
        #endregion

        #region Contructor /override

        public ProfileLamps(NetworkInfo NetSelected)
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // The footer row is 20 high only on iOS when the model is iPhone_X, otherwise 0.
                if (Device.RuntimePlatform == "Android")
                {
                    this.FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        this.FooterGridRow.Height = 20;
                    }
                    else
                    {
                        this.FooterGridRow.Height = 0;
                    }
                }

                //This Network
                netToConfigure = NetSelected;
                // Loads the stored configuration into the network object; AcceptChanges writes it
                // back with SetConfigFormCurrentNetwork before saving.
                netToConfigure.SetNetworkFromCurrentConfig();


                NavigationBar.Title = AppResources.titleCurrentDevices;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;

                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                lblUsers.Text = AppResources.txtUsers;


            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                CheckButtonState(true);


                // The view model is rebuilt and rebound on every appearance, including when coming
                // back from ListUsers.
                MyDashboard = new DashboardMutipleTilesViewModel(netToConfigure, true, true);
                BindingContext = MyDashboard;


                // Empties the app-wide lstItemsSelected before the tiles are shown.
                App.lstItemsSelected.Clear();

                // A null network name means the details are unavailable, so the grid is hidden, an
                // error message is shown and Save is hidden.
                if (netToConfigure.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = netToConfigure.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                    DashboardGrid.IsVisible = false;
                    lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    lblMsgError.IsVisible = true;
                    CheckButtonState(false);
                }

                // These subscriptions are removed in OnDisappearing; without that, each new
                // appearance would add another handler and every event would run it more than
                // once.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick += btnDone_Tapped;
            }
            catch (Exception)
            {
                // Failures are swallowed; only a missing network changes the subtitle.
                if (netToConfigure == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick -= btnDone_Tapped;
            }
            catch (Exception)
            {
            }

            base.OnDisappearing();
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            if (e.Type == App.EnumEventType.EventTouchItem)
            {
                hascanged = true;
                CheckButtonState(true);
            }
            else if (e.Type == App.EnumEventType.EventPasswordPopup)
            {
                // Null data means the password popup returned no input, so only the reset below
                // runs.
                if ((string)e.Data != null)
                {
                    // The entered text is compared as a plain string with the current user's
                    // password.
                    if (App.CurrentUser.pwd == (string)e.Data)
                    {
                        await AcceptChanges();
                        await CloseThis();
                    }
                    else
                    {
                        AlertPopup AlertPopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadPassword, false, false, false);
                        await Navigation.PushPopupAsync(AlertPopup, true);
                    }
                }

                // Runs after a match, after a mismatch and after CloseThis alike, so the tiles
                // always return to checked with Save disabled.
                SetCheckForAll(true);
                hascanged = false;
                CheckButtonState(true);
            }
            else if (e.Type == App.EnumEventType.EventChoosePopup)
            {
                AlertChoose = null; //set to null to know if it's open
                // The popup result is matched against the same localized button texts it was
                // created with.
                if ((string)e.Data == AppResources.txtConfirm)
                {
                    ConfirmPasswordPopup AlertPopup = new ConfirmPasswordPopup(AppResources.txtAttention, AppResources.txtTitleConfirmPassword);
                    await Navigation.PushPopupAsync(AlertPopup, true);
                }

                else if ((string)e.Data == AppResources.txtCancel)
                {
                    SetCheckForAll(true);
                    hascanged = false;
                    CheckButtonState(true);
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Only tiles with a non-null IdLamp get the new check state.
        /// </summary>
        private void SetCheckForAll(bool check)
        {
            foreach (LampDetails cl in MyDashboard.DashboardMutipleTilesList)
                if (cl.IdLamp != null)
                    cl.IsChecked = check;
            // Rebinding rebuilds the tiles, so their check marks follow.
            BindingContext = null;
            BindingContext = MyDashboard;
        }
        private async Task AcceptChanges()
        {

            try
            {
                // Every unchecked tile is removed from the network. A group tile with id "B" calls
                // RemoveGroupFromNet('B', true), using only the first character of its id. A lamp
                // tile calls RemoveLamp with its id. Group tiles with a null or empty id are
                // skipped.
                for (int i = 0; i < MyDashboard.DashboardMutipleTilesList.Count; i++)
                {
                    LampDetails cl = MyDashboard.DashboardMutipleTilesList[i];
                    if (!cl.IsChecked)
                    {
                        if (cl.IsGroup)
                        {

                            if (cl.IdLamp != null)
                            {
                                if (cl.IdLamp.ToString() != "")
                                {
                                    char[] Idgroup = cl.IdLamp.ToCharArray();
                                    netToConfigure.RemoveGroupFromNet(Idgroup[0], true); //to refresh
                                }
                            }
                        }
                        else  //is a lamp
                        {
                            netToConfigure.AppBllNetworkDetails.RemoveLamp(cl.IdLamp);
                        }

                    }
                }
                // The configuration string must be rebuilt from the edited network before it is
                // saved as the compressed file for this network ID. After that come the cloud
                // refresh (only if the user has cloud enabled), the network list save and the
                // cloud check. An exception at any step skips the rest without notice.
                netToConfigure.SetConfigFormCurrentNetwork(); //refresh before save to file
                await App.Settings.SaveCompressionConfigurationFile(netToConfigure.IDNetwork, netToConfigure.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    netToConfigure.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(netToConfigure.IDNetwork);

            }

            catch (Exception)
            {
            }

        }
        private void CheckButtonState(bool IsButtonAvaiable = true)
        {
            // Save asks for confirmation; it is offered once a tile has been changed.
            NavigationBar.IsSaveVisible = IsButtonAvaiable;
            // For example, CheckButtonState(true) with hascanged false shows Save but leaves it
            // disabled.
            NavigationBar.IsSaveEnabled = IsButtonAvaiable && hascanged;
        }


        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            await CloseThis();
        }
        private async Task CloseThis()
        {
            try
            {
                // Navigation errors are swallowed, so a failed pop leaves the page open with no
                // message.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Events form view
        private async void btnAllNullLamps_Tapped(object sender, EventArgs e)
        {
        }

        private async void btnUsers_Tapped(object sender, EventArgs e)
        {
            // Scales the button to 1.3 over 50 ms, waits 100 ms and scales it back before opening
            // the users list for the same network.
            if (btnUsers.IsEnabled)
            {
                await btnUsers.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnUsers.ScaleTo(1, 50, Easing.Linear);

                await Navigation.PushAsync(new ListUsers(netToConfigure));
            }
        }

        private async void btnDone_Tapped(object sender, EventArgs e)
        {
            // A tap while the confirm popup is open does nothing.
            if (AlertChoose == null)
            {
                AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtConfirmUpdateNwk, AppResources.txtConfirm, AppResources.txtCancel);
                await Navigation.PushPopupAsync(AlertChoose, true);
            }
        }

        #endregion
    }
}
