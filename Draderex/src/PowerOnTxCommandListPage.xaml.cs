/*
 * Lists the power-on commands stored on the drivers of the lamps in the current network, and lets
 * the user add one or delete one. The page wires its handlers to the app-wide App.EndOperation
 * event and the navigation bar's Add button only while it is visible. Popups report back through
 * that event: lamp choices, command selections, confirm or cancel answers and item touches are
 * routed to the settings page, to the delete flow or to a list refresh. Deleting edits the shared
 * App.CurrentConfiguration lamp tree in place, then rebuilds and saves the configuration and flags
 * it for cloud refresh. The Alert, AlertChoose and LoadingPopup fields are set while a popup is
 * open, which keeps the same kind of popup from being pushed twice.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;


namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOnTxCommandListPage : ContentPage
    {

        #region PrivateVariables


        //Pop-up
        AlertPopup Alert;
        /// <summary>
        /// Kept until the user confirms or cancels in App_EndOperation, so a new delete
        /// confirmation is not stacked on an open one.
        /// </summary>
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Non-null only while the delete flow shows its spinner; DeletePowerOnTxCommand clears it
        /// when it pops the popup.
        /// </summary>
        LoadingPopupPage LoadingPopup;

        /// <summary>
        /// Rebuilt on every BindingViewModel call and used as the page's BindingContext.
        /// </summary>
        PowerOnTxCommandListViewModel MyPowerOnTxCommandList;

        /// <summary>
        /// Command picked for deletion; DeletePowerOnTxCommand matches lamp commands against its
        /// IDPowerOnTxCommand.
        /// </summary>
        PowerOnTxCommand SelectedPowerOnTxCommand;
        /// <summary>
        /// Set when the Add button opens the lamp-selection popup, so the next EventSelectedItem is
        /// read as a lamp choice, not a command choice; cleared as soon as that event arrives.
        /// </summary>
        bool IsPowerOnTxCreationMode;


        #endregion


        #region PublicFunctions

        public PowerOnTxCommandListPage()
        {
            InitializeComponent();

            // If setup throws while no network configuration exists, the subtitle falls back to
            // the error text.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                SetFooterGridRowHeight();

                SetNavBarProperty();


            }
            catch (Exception)
            {
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;

                }

            }

        }


        #endregion


        #region ProtectedFunctions

        protected override void OnAppearing()
        {
           base.OnAppearing();
           // Handlers are attached here and detached in OnDisappearing, so events raised while
           // another page is on top are not handled by this page, and returning to it does not
           // attach them a second time.
           try
           {

               //Button functions
               App.EndOperation += App_EndOperation;
               this.NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;

               // Without a configuration there is nothing to list, so only the no-network message
               // is shown.
               if (App.CurrentConfiguration != null)
               {
                   BindingViewModel();

               }
               else
               {
                   lbl_UserMsg.Text = AppResources.txtNoNetworkSelected;

               }

           }
           catch (Exception)
           {
           }

       }


        protected override void OnDisappearing()
        {
           try
           {
               //Button functions
               App.EndOperation -= App_EndOperation;
               this.NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;

           }
           catch (Exception)
           {
           }
           base.OnDisappearing();

       }
        #endregion


        #region PrivateFunctions

        /// <summary>
        /// Option selection response.
        /// This is where we are receiving the response from the option selected and only managing the ones from this page.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
       {
           // Events arrive from several popups, so the event type, the creation-mode flag and
           // e.Data together pick the branch; events of other types are ignored.
           try
           {
               //Manage response from option selection depending on event
               if (e.Type == App.EnumEventType.EventSelectedItem && IsPowerOnTxCreationMode)
               {
                   IsPowerOnTxCreationMode = false;
                   LampDetails MyLampDetails = null;
                   bool IsFwModelVaild = false;
                   // A null payload from the lamp-selection popup is treated as no lamp with
                   // supported firmware, and the firmware alert is shown.
                   if (e.Data != null)
                   {
                       IsFwModelVaild = true;
                       MyLampDetails = (LampDetails)e.Data;
                   }

                   if (IsFwModelVaild)
                   {
                       await Navigation.PushAsync(new PowerOnTxCommandSettingsPage(MyLampDetails));

                   }
                   else
                   {
                       if (Alert == null)
                       {
                           Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoFwSupportPowerOnTxCommand, false, false, false);
                           await Navigation.PushPopupAsync(Alert);
                           // The guard covers only the push itself, since the field is cleared as
                           // soon as PushPopupAsync returns.
                           Alert = null;

                       }
                   }


               }
               else if (e.Type == App.EnumEventType.EventSelectedItem && !IsPowerOnTxCreationMode && e.Data != null)
               {
                   // A selection outside creation mode is a command from the list; it is kept so
                   // the confirm answer can delete it later.
                   SelectedPowerOnTxCommand = (PowerOnTxCommand)e.Data;

                   if (AlertChoose == null)
                   {
                       AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtPowerOnTxCommandDeleteMsg, AppResources.txtConfirm, AppResources.txtCancel);

                       await Navigation.PushPopupAsync(AlertChoose);

                   }

               }
               else if (e.Type == App.EnumEventType.EventChoosePopup)
               {

                   // OK reloads the view model so the list reflects any change; Confirm runs the
                   // deletion of SelectedPowerOnTxCommand, and Cancel only releases the confirm
                   // popup guard.
                   if (e.Data.ToString() == AppResources.txtOK)
                   {
                       BindingViewModel();

                   }
                   else if (e.Data.ToString() == AppResources.txtConfirm)
                   {
                       AlertChoose = null;

                       DeletePowerOnTxCommand();
                   }
                   else if (e.Data.ToString() == AppResources.txtCancel)
                   {
                       AlertChoose = null;

                       return;
                   }

               }
               else if (e.Type == App.EnumEventType.EventTouchItem)
               {
                    // Touching a command opens its settings page for editing, while lamp choices
                    // open the same page with a LampDetails to create a new one.
                    if (e.Data != null)
                     await Navigation.PushAsync(new PowerOnTxCommandSettingsPage((PowerOnTxCommand)e.Data));

               }

           }
           catch (Exception)
           {
           }
       }


        /// <summary>
        /// Creation of new power on command from NavigationBar
        /// </summary>
        private async void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
       {
           try
           {
               // The lamp count picks the path: none shows an alert, exactly one skips the picker
               // and goes straight to settings, and more than one opens the lamp picker. A missing
               // configuration throws here and is swallowed.
               if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 0)
               {
                   if (Alert == null)
                   {
                       Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotAvaiableLamps, false, false, false);

                       await Navigation.PushPopupAsync(Alert);
                       Alert = null;

                   }

               }
               else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
               {
                    // With a single lamp, the firmware check decides whether a command can be
                    // created on it.
                    if (CheckLampFwVersion())
                    {

                        await Navigation.PushAsync(new PowerOnTxCommandSettingsPage(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0]));

                    }
                    else
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNoFwSupportPowerOnTxCommand, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;

                        }

                    }

                }
                else
               {
                   // The flag is set before the picker is pushed so the lamp choice it reports
                   // through App_EndOperation is handled as creation.
                   IsPowerOnTxCreationMode = true;
                   // This popup is a local that shadows the Alert field, so the field guard does
                   // not apply to it.
                   DestinationSelectionPopup Alert = new DestinationSelectionPopup(false, true, false, AppResources.txtSelecteMasterDeviceForEnOcean);
                   await Navigation.PushPopupAsync(Alert);

               }
           }
           catch (Exception)
           {
           }
       }

        /// <summary>
        /// Removes the first stored command whose ID matches SelectedPowerOnTxCommand, then
        /// rebuilds and saves the configuration and refreshes cloud state. A connected Bluetooth
        /// device is required before anything is changed.
        /// </summary>
        private async void DeletePowerOnTxCommand()
        {
            try
            {
                // Declared outside the loops because the innermost for reuses it as its counter.
                int PowerOnTxCommandIndex = 0;


                if (App.Bluetooth.ConnectedDevice != null)
                {
                    if (LoadingPopup == null)
                    {
                        LoadingPopup = new LoadingPopupPage(false, "", "", false);
                        await Navigation.PushPopupAsync(LoadingPopup);
                    }

                    //This var is to check when to exit the fors
                    bool SuspectDeviceIndex = false;

                    // Both loop conditions test SuspectDeviceIndex, so once the break leaves the
                    // innermost loop the driver and lamp loops stop too, and at most one command
                    // is removed. If nothing matches, nothing is removed, but the save and success
                    // steps below still run.
                    int i = 0, I = 0;
                    //Search for the selected command in all Lamps
                    for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count && !SuspectDeviceIndex; i++)
                    {
                        for (I = 0; I < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count && !SuspectDeviceIndex; I++)
                        {
                            int PowerOnTxCommandsAmount = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[I].ListDriverPowerOnTxCommands.Count;
                            // The count is read before the loop; this is consistent only because
                            // the loop breaks right after RemoveAt.
                            for (PowerOnTxCommandIndex = 0; PowerOnTxCommandIndex < PowerOnTxCommandsAmount; PowerOnTxCommandIndex++)
                            {
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[I].ListDriverPowerOnTxCommands[PowerOnTxCommandIndex].IDPowerOnTxCommand == SelectedPowerOnTxCommand.IDPowerOnTxCommand)
                                {
                                    SuspectDeviceIndex = true;
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[I].ListDriverPowerOnTxCommands.RemoveAt(PowerOnTxCommandIndex);
                                    break;
                                }

                            }

                        }

                    }

                    // The saved file is written from ConfigurationString, so it must be rebuilt
                    // from the edited lamp tree first.
                    App.CurrentConfiguration.UpdateConfigurationString();

                    //Save the list in a file
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                    //Refresh Cloud even if there is not connection
                    if (App.CurrentUser.CloudEnabled)
                    {
                        // Runs only when the user has cloud enabled; the refresh flag below is set
                        // either way.
                        App.CurrentConfiguration.CheckForCloudRefresh();

                    }

                    //Save the list of networks
                    App.Settings.SaveListNetworks();

                    //Update Boolean to Refresh the Cloud
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);


                    if (LoadingPopup != null)
                    {
                        // Pops the top popup, which is expected to be the loading popup pushed
                        // above.
                        await Navigation.PopPopupAsync(true);
                        LoadingPopup = null;

                    }

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtPowerOnTxCommandDeletedCorrectly, false, true, false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;

                    }

                }
                else
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;

                    }

                }

            }
            catch (Exception)
            {
                // Cleanup has its own try because this is an async void method, and an exception
                // escaping it would not be caught by any caller.
                try
                {
                    if (LoadingPopup != null)
                    {
                        LoadingPopup = null;
                        await Navigation.PopPopupAsync(true);

                    }

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;

                    }
                }
                catch (Exception)
                {
                    Alert = null;
                }
            }
        }

        #endregion

        #region Common Functions

        /// <summary>
        /// Set Content Bar properties. Image on the left side, Title or Subtitle to show or not show on the Hamburger Menu.
        /// </summary>
        private void SetNavBarProperty()
        {

            // The title and visibility flags are set before the subtitle, so they stay applied
            // even if reading a missing configuration throws below.
            try
            {
                NavigationBar.Title = AppResources.titlePowerOnTxCommand;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;
                // A network with no name shows the error text as the subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;

                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Sets the Footer Grid Row Height. 
        /// If it's an Android device the height has to be "0", but if not, it has to has margin at the bottom due to the Home Button.
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // The double 0 is converted to a GridLength of absolute height, so the footer
                    // row collapses.
                    FooterGridRow.Height = (GridLength)0;

                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    // Only the iPhone X model gets a 20-unit footer row; every other device gets
                    // zero.
                    FooterGridRow.Height = 20;

                }
                else
                {
                    FooterGridRow.Height = (GridLength)0;

                }

            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Based on configuration ViewModel do all the logic depending on the received parameter data
        /// </summary>
        private void BindingViewModel()
        {
            // Exceptions are swallowed, so a failure leaves the previous BindingContext in place.
            try
            {
                //Create a new viewmodel to refresh data when coming back
                MyPowerOnTxCommandList = new PowerOnTxCommandListViewModel();

                //Listview size
                listScenes.HeightRequest = (int)ListViewRowHeight * MyPowerOnTxCommandList.PowerOnTxCommandList.Count();

                // Limited users, or limited permission on the network, leave the message label and
                // Add button as they were.
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                {
                    if (MyPowerOnTxCommandList.PowerOnTxCommandList.Count() == 0)
                    {
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoPowerOnTxCommandAvailable;

                    }
                    else
                    {
                        lbl_UserMsg.IsVisible = false;
                    }

                    //Only show the option to add a command when there is none yet
                    if (MyPowerOnTxCommandList.PowerOnTxCommandList.Count() < 1)
                    {
                        NavigationBar.IsAddVisible = true;

                    }
                    else
                    {
                        NavigationBar.IsAddVisible = false;
                    }

                }

                // Assigned even for limited users, so the list always shows the current commands.
                BindingContext = MyPowerOnTxCommandList;

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Walks the lamps' drivers in order, and the first driver whose BllFwVersion parses as an
        /// integer decides the result. For example, "182" or higher gives true and "181" gives
        /// false. Drivers whose version does not parse are skipped, and if none parses the result
        /// is false.
        /// </summary>
        private bool CheckLampFwVersion()
        {
            Int32 FwVersion;
            try
            {
                foreach (LampDetails MyLampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails MyLampBllLampDriver in MyLampDetails.ListLampDrivers)
                    {
                        if (Int32.TryParse(MyLampBllLampDriver.BllFwVersion, out FwVersion))
                        {
                            if (FwVersion >= 182)
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }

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

        #endregion




    }
}
