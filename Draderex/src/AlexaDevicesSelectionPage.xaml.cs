/*
 * Lists the lamps of one network so the user can choose which ones are flagged for Alexa
 * management, then sends the resulting configuration to the server through a chain of requests.
 * The chain depends on IsEditMode. A first setup runs account enable, then local file save, then
 * database save, then gateway association insert, then file upload. Edit mode runs local file
 * save, then database update, then association update, then file upload. Each request is sent with
 * a new Guid, stored in lstIdRequest with a text tag. App_EndOperation matches each
 * App.EndOperation response by that ID and calls the handler that sends the next request. Lamp
 * choices live in the shared App.lstItemsSelected list, and the JSON text in
 * FileConfigurazioneAlexa is reused by every later step.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Xml;

using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaDevicesSelectionPage : ContentPage
    {
        //POPUP
        private AlertPopup Alert;
        /// <summary>
        /// Holds the loading popup while it is shown. OpenLoadingPopup pushes only when this is
        /// null, and CloseLoadingPopup pops only when it is set. Repeated open or close calls
        /// therefore push or pop at most one loading popup.
        /// </summary>
        private LoadingPopupPage Loading;

        //VIEW MODEL
        private AlexaDevicesSelectionViewModel MyDevicesList;

        //PROPERTIES FROM PAGES
        private NetworkInfo SelectedNetwork;
        /// <summary>
        /// Set to true only after the server confirms the upload. It decides whether an OK on the
        /// alert popup reloads the lamp list or ends the flow.
        /// </summary>
        private bool IsOperationCompleted = false;
        /// <summary>
        /// Second stage of the end of the flow. Once it is set, the next OK closes every popup and
        /// returns to the root page instead of doing anything else.
        /// </summary>
        private bool ClosePages = false;
        /// <summary>
        /// Chooses between the update chain and the first-setup chain. In OnAppearing it also
        /// decides whether the lamp list loads at once or only after the user accepts the intro
        /// popup.
        /// </summary>
        private bool IsEditMode = false;
        /// <summary>
        /// Passed unchanged to both association requests, the insert and the update.
        /// </summary>
        private string strMiniGwIpZeroTier;
        /// <summary>
        /// JSON text from CreateAlexaConfigurationFile, set by SaveAlexaConfigurationFileOnLocal.
        /// The database save, the update, the upload and the check of the update response all read
        /// this same value, so it must be built before any of them runs.
        /// </summary>
        private string FileConfigurazioneAlexa;

        //DICTIONARY WITH KEY VALUE OF THE REQUEST
        Dictionary<string, string> lstIdRequest = new Dictionary<string, string>();

        /// <summary>
        /// Only stores the arguments and prepares the controls; the lamp list itself is loaded
        /// later in OnAppearing or after the intro popup.
        /// </summary>
        public AlexaDevicesSelectionPage(NetworkInfo _SelectedNetwork, string _strMiniGwIpZeroTier, bool _IsEditMode = false)
        {
            this.InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                //SAVE PROPERTY FROM PAGE
                this.SelectedNetwork = _SelectedNetwork;
                this.strMiniGwIpZeroTier = _strMiniGwIpZeroTier;
                this.IsEditMode = _IsEditMode;

                // A network already set up starts with Confirm enabled, and its current selection
                // is kept. Otherwise the shared selection is emptied and Confirm stays disabled
                // until a lamp is added.
                if (this.SelectedNetwork.IsAlexaConfigured)
                {
                    SetControlEditMode(true);
                }
                else
                {
                    // App.lstItemsSelected is static and shared between pages, so choices left by
                    // an earlier page would otherwise show up here.
                    App.lstItemsSelected.Clear();
                    SetControl();
                }

                //RETURN TO SELECTION MODE FOR NEXT OPERATIONS
                App.bChangeSelectionMode = true;

                SetFooterGridRowHeight();
                SetNavBarProperty();
                SetLabelText();
            }
            catch (Exception ex)
            {
                // An exception is reported only when App.CurrentConfiguration is null; in every
                // other case it is swallowed.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Subscribes to the app events each time the page appears, balanced by OnDisappearing.
        /// This means responses are handled only while the page is visible. The list is built only
        /// on the first appearance, while BindingContext or MyDevicesList is still null.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                // Returning from a popup or a child page also raises OnAppearing. This guard keeps
                // those returns from rebuilding the list and from showing the intro popup again.
                if (this.BindingContext == null || MyDevicesList == null)
                {
                    if (!IsEditMode)
                    {
                        //ADD LAMPS IF YOU HAD ADDED PREVIOUSLY
                        if (this.SelectedNetwork.IsAlexaConfigured)
                        {
                            // Puts lamps already flagged IsAlexaManagement into the shared
                            // selection, so they count as chosen from the start.
                            AddLampAlreadyConfigured();
                        }

                        // ReturnValue is true, so the user's OK comes back through
                        // App.EndOperation as EventChoosePopup. The first-setup list is loaded
                        // there, not here.
                        await OpenAlertPopup(AppResources.titleAlexa, AppResources.txtAlexaConfigurationStep2, false, true);
                    }
                    else
                    {
                        //LOAD LAMPS ALREADY ADDED
                        MyDevicesList = new AlexaDevicesSelectionViewModel(this.SelectedNetwork, IsDetail: false, IsUpdating: true);
                        this.BindingContext = MyDevicesList;

                        await Task.Delay(500);    //NECESSARY TO AVOID BLACK ROW IN THE DASHBOARD

                        // With no lamps to show, Confirm is locked and a message takes the place
                        // of the list.
                        if (MyDevicesList.IsEmpty())
                        {
                            lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                            lbl_UserMsg.IsVisible = true;
                            DisableAllControl();
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Without this, a response arriving after the page is gone could still drive
                // navigation and popups from this instance.
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception ex)
            {

            }

            base.OnDisappearing();
        }

        //Subscription - Received a response from request to Server
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // Single entry point for every App.EndOperation event. The event type selects the
            // branch, and for web responses the tag stored under e.IDRequest selects the next step
            // of the chain. Any exception closes the loading popup so the user is not left
            // waiting.
            try
            {
                //Converto l'IDRequest in string
                string KeyParameter = e.IDRequest.ToString();
                // Stays true, so after the branch runs the request entry is removed. A second
                // response with the same ID then finds no tag and is ignored.
                bool RemoveKey = true;

                // A device was added in the list. The shared selection is copied onto the
                // network's lamps, and Confirm is enabled, but only when the event data text is
                // neither empty nor "0".
                if (e.Type == App.EnumEventType.EventAddDeviceForAlexa)
                {
                    if(e.Data.ToString() != "" && e.Data != null && e.Data.ToString() != "0")
                    {
                        SelectLampForAlexaManagement();

                        //ENABLE CONTROL 
                        lblConfirm.IsEnabled = true;
                        btnConfirm.IsEnabled = true;
                        BoxConfirm.IsEnabled = true;
                        lblConfirm.Opacity = 1;
                        btnConfirm.Opacity = 1;
                    }
                }
                else if (e.Type == App.EnumEventType.EventRemoveDeviceForAlexa)
                {
                    // A device was removed. The lamp passed as event data is dropped from the
                    // selection and unflagged on the network.
                    if(e.Data.ToString() != "" && e.Data != null)
                    {
                        if((LampDetails) e.Data != null)
                        {
                            LampDetails LampRemoved = (LampDetails)e.Data;

                            RemoveLampForAlexaManagement(LampRemoved);

                            //DISABLE CONTROLS IF YOU REMOVE ALL DEVICES FROM THE SELECTED DEVICES
                            if (App.lstItemsSelected.Count == 0)
                            {
                                // Once the selection becomes empty, Confirm is locked again,
                                // because saving with no chosen lamp is not allowed from this
                                // page.
                                SetControlEditMode(false);
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    //ACTIVATE WHEN THE OPTION OF THE POPUP IS OK
                    if (e.Data.ToString() == AppResources.txtOK)
                    {
                        // Three cases, decided by the two flags. Both false (the intro popup): the
                        // list is reloaded. IsOperationCompleted true (the completion popup): the
                        // flow ends, either with a pop in edit mode or with the step 3 popup.
                        // ClosePages true (the step 3 popup): everything is closed.
                        if (!ClosePages)
                        {
                            //REFRESH IF YOU DIDN'T COMPLETE THE OPERATION YET
                            if (!IsOperationCompleted)
                            {
                                // IsUpdating is true here, as in the edit-mode load in
                                // OnAppearing.
                                MyDevicesList = new AlexaDevicesSelectionViewModel(this.SelectedNetwork, IsDetail: false, IsUpdating: true);
                                this.BindingContext = MyDevicesList;

                                await Task.Delay(500);    //NECESSARY TO AVOID BLACK ROW IN THE DASHBOARD

                                if (MyDevicesList.IsEmpty())
                                {
                                    lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                                    lbl_UserMsg.IsVisible = true;
                                    DisableAllControl();
                                }

                                //ADD LAMPS IF YOU HAD ADDED PREVIOUSLY
                                if (this.SelectedNetwork.IsAlexaConfigured)
                                {
                                    // Runs after the list is rebuilt, so lamps flagged on an
                                    // earlier setup are selected again.
                                    AddLampAlreadyConfigured();
                                }
                            }
                            else
                            {
                                //CLOSE ALL PAGE AND RETURN TO CONFIGURATION ALEXA PAGE
                                IsOperationCompleted = false;
                                ClosePages = true;

                                // In edit mode one pop returns to the previous page. In first
                                // setup, the step 3 popup is shown first, and its OK comes back
                                // here with ClosePages set.
                                if (IsEditMode)
                                {
                                    await this.Navigation.PopAsync();    //RETURN TO PREVIOUS PAGE
                                }
                                else
                                {
                                    await OpenAlertPopup(AppResources.titleAlexa, AppResources.txtAlexaConfigurationStep3, false, true);
                                }
                            }
                        }
                        else
                        {
                            //RESET FLAG                            
                            ClosePages = false;

                            // Popups are closed first so none stays on screen over the root page
                            // after the navigation stack is cleared.
                            await Navigation.PopAllPopupAsync();      //CHIUDO TUTTE LE POPUP
                            await Navigation.PopToRootAsync();        //CHIUDO TUTTE LE PAGINE NAVIGATION
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.WsDownload)
                {
                    // Only IDs registered by this page are handled. Responses to requests made
                    // elsewhere carry IDs that are not in lstIdRequest and pass through untouched.
                    if(lstIdRequest.Keys.Contains(KeyParameter))
                    {
                        if(lstIdRequest[KeyParameter] == "SetEnableAlexaForThisAccount")
                        {
                            // Account enable answered. The next step saves the file locally, then
                            // saves or updates it in the database.
                            ManageSetEnableAlexaForThisAccountEventResponse(e.Data);
                        }
                        else if(lstIdRequest[KeyParameter] == "SaveAlexaConfigurationOnDB")
                        {
                            // Database save answered (first setup). The next step inserts the
                            // gateway association.
                            ManageSaveAlexaConfigurationOnDBEventResponse(e.Data);
                        }                        
                        else if(lstIdRequest[KeyParameter] == "InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa")
                        {
                            // Association insert answered. The next step uploads the file.
                            ManageInsertRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(e.Data);
                        }
                        else if (lstIdRequest[KeyParameter] == "UpdateAlexaConfigurationOnDB")
                        {
                            // Database update answered (edit mode). The next step updates the
                            // gateway association.
                            ManageUpdateAlexaConfigurationOnDBEventResponse(e.Data);
                        }
                        else if (lstIdRequest[KeyParameter] == "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa")
                        {
                            // Association update answered. The next step uploads the file.
                            ManageUpdateRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(e.Data);
                        }
                    }
                }
                else if(e.Type == App.EnumEventType.WsUpload)
                {
                    if(lstIdRequest.Keys.Contains(KeyParameter))
                    {
                        // True unless e.Data is exactly the boolean true. Null, false or a value
                        // of any other type all count as a failed upload.
                        if(lstIdRequest[KeyParameter] == "LoadAlexaConfigurationFileOnServer" && !(e.Data is bool && (bool)e.Data))
                        {
                            // The server refused the upload (or gave no answer).
                            await CloseLoadingPopup();
                            await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                        }
                        else if(lstIdRequest[KeyParameter] == "LoadAlexaConfigurationFileOnServer")
                        {                            
                            // The network is marked and saved locally only after the server
                            // confirms the upload. A failure earlier in the chain or of the
                            // upload leaves IsAlexaConfigured unchanged.
                            await SaveAlexaNetworkConfiguration();
                            await CloseLoadingPopup();

                            // From now on, OK on the completion popup ends the flow instead of
                            // reloading the list.
                            IsOperationCompleted = true;

                            if (IsEditMode)
                            {
                                await OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtAlexaConfigurationUpdated, false, true);
                            }
                            else
                            {
                                await OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtAlexaInitialConfigurationCompleted, false, true);
                            }                            
                        }
                    }
                }

                // Removal comes after dispatch because the handlers read the tag through
                // lstIdRequest[KeyParameter].
                if(RemoveKey)
                {
                    //REMOVE THE PAIR KEY VALUE FOR THAT REQUEST
                    if (lstIdRequest.ContainsKey(e.IDRequest.ToString()))
                    {
                        lstIdRequest.Remove(e.IDRequest.ToString());
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure in a step closes the loading popup, so the UI is not blocked. No
                // error message is shown in this case.
                await CloseLoadingPopup();
            }
        }

        /// <summary>
        /// Back navigation clears the shared selection, so the next page that uses
        /// App.lstItemsSelected starts empty.
        /// </summary>
        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {                
                App.lstItemsSelected.Clear();
                await this.Navigation.PopAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Starts the save chain. Edit mode writes the local file and then sends the database
        /// update. First setup starts with the account enable request, and the local file is
        /// written only once that request succeeds.
        /// </summary>
        private async void btnConfirm_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Short pulse as tap feedback: scale up over 50 ms, hold 100 ms, scale back over
                // 50 ms, about 200 ms in all, before the loading popup opens.
                await btnConfirm.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnConfirm.ScaleTo(1.0, 50, Easing.Linear);

                //SHOW LOADING POPUP
                await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtSavingData, false);

                // In edit mode, SaveAlexaConfigurationFileOnLocal has to succeed before the update
                // request is sent, because that request carries the FileConfigurazioneAlexa it
                // sets.
                if (IsEditMode)
                {
                    //UPDATE CONFIGURATION FILE ON DATABASE
                    if (await SaveAlexaConfigurationFileOnLocal())
                    {
                        UpdateAlexaConfigurationFileOnDatabase();
                    }
                }
                else
                {
                    //INITIAL CONFIGURATION FILE ON DATABASE
                    EnableAlexaForThisAccount();
                }
            }
            catch (Exception ex)
            {

            }
        }

        #region SET CONTROLS

        /// <summary>
        /// Set Footer Grid row Height with inizial configuration
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                // The extra footer space is 20 only on iOS when App.IosModel is Iphone_X. Android
                // and every other iOS model get 0.
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Set Nav Bar Property
        /// </summary>
        private void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleDevicesSelection;

                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;

                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;

                // Falls back to the error text when there is no network or its name is empty.
                if (this.SelectedNetwork != null && this.SelectedNetwork.NetworkName != "")
                {
                    NavigationBar.Subtitle = this.SelectedNetwork.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Set Label Text Control
        /// </summary>
        private void SetLabelText()
        {
            try
            {
                // Upper-cased at run time from the localized resource, so every language shows the
                // label in capitals.
                lblConfirm.Text = AppResources.txtConfirm.ToUpper();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Disable all controls when load page
        /// </summary>
        private void SetControl()
        {
            // Sets the same disabled state as SetControlEditMode(false): the three Confirm
            // elements are not enabled, and label and button drop to half opacity.
            try
            {
                lblConfirm.IsEnabled = false;
                btnConfirm.IsEnabled = false;
                BoxConfirm.IsEnabled = false;

                lblConfirm.Opacity = 0.5;
                btnConfirm.Opacity = 0.5;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Disale all control
        /// </summary>
        private void DisableAllControl()
        {
            // Same state as SetControl. Used when the loaded list turns out to be empty.
            try
            {
                lblConfirm.IsEnabled = false;
                btnConfirm.IsEnabled = false;
                BoxConfirm.IsEnabled = false;

                lblConfirm.Opacity = 0.5;
                btnConfirm.Opacity = 0.5;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Set Control When EditMode is Enabled
        /// </summary>
        /// <param name="EnableButtons"></param>
        private void SetControlEditMode(bool EnableButtons)
        {
            try
            {
                // True enables Confirm at full opacity. False disables it at half opacity.
                if (EnableButtons)
                {
                    lblConfirm.IsEnabled = true;
                    btnConfirm.IsEnabled = true;
                    BoxConfirm.IsEnabled = true;

                    lblConfirm.Opacity = 1;
                    btnConfirm.Opacity = 1;
                }
                else
                {
                    lblConfirm.IsEnabled = false;
                    btnConfirm.IsEnabled = false;
                    BoxConfirm.IsEnabled = false;

                    lblConfirm.Opacity = 0.5;
                    btnConfirm.Opacity = 0.5;
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        #region LAMPS

        /// <summary>
        /// Add selected lamp in Lamp Details of the network
        /// </summary>
        private void SelectLampForAlexaManagement()
        {
            try
            {
                // First flags the selected objects themselves, so their own state matches the
                // network list.
                foreach (var item in App.lstItemsSelected)
                {
                    ((LampDetails)item).IsAlexaManagement = true;
                }

                // Selected items and network lamps are matched by LampName, not by reference. A
                // lamp in the network list is flagged when any selected item has the same name, so
                // lamps that share a name are flagged together.
                foreach (var ItemSelected in App.lstItemsSelected)
                {
                    foreach (LampDetails Item in this.SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (((LampDetails)ItemSelected).LampName == Item.LampName)
                        {
                            Item.IsAlexaManagement = true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Remove lamp selected in Lamp Details of the network
        /// </summary>
        /// <param name="LampToRemove"></param>
        private void RemoveLampForAlexaManagement(LampDetails LampToRemove)
        {
            try
            {
                // Removes selected items whose LampName equals the removed lamp's name.
                for (int i = 0; i < App.lstItemsSelected.Count; i++)
                {
                    if (((LampDetails)App.lstItemsSelected[i]).LampName == LampToRemove.LampName)
                    {
                        App.lstItemsSelected.RemoveAt(i);
                    }
                }

                // Only the first network lamp with that name is unflagged, then the loop stops.
                foreach (LampDetails Item in this.SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (Item.LampName == LampToRemove.LampName)
                    {
                        Item.IsAlexaManagement = false;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        #endregion

        //UPDATE VIEW MODEL AND NETWORK CONFIGURATION
        private async void UpdateViewModel()
        {
            // Rebuilds the network configuration string before the view model, so the new list
            // reads the updated network. Unlike the other reloads it uses IsUpdating false and
            // does not lock the controls when the list is empty.
            try
            {
                //Aggiorno la stringa di configurazione del Gateway
                UpdateNetworkConfigurationSting();

                //Aggiorno il modello della vista
                MyDevicesList = new AlexaDevicesSelectionViewModel(this.SelectedNetwork, IsDetail: false, IsUpdating: false);
                this.BindingContext = MyDevicesList;

                await Task.Delay(500);    //Necessario, altrimenti non mi crea la riga nera nella dashboard

                if (MyDevicesList.IsEmpty())
                {
                    lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                    lbl_UserMsg.IsVisible = true;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Aggiorno la stringa di configurazione del gateway
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {
            try
            {
                // Every failure here is swallowed, so callers go on as if the string had been
                // updated.
                this.SelectedNetwork.UpdateConfigurationString();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Enable Alexa Management for Network Gateway
        /// </summary>
        /// <returns></returns>
        private async Task SaveAlexaNetworkConfiguration()
        {
            // Runs only after the server confirms the upload. The flag is set first, so the
            // configuration string rebuilt next and the files saved after it see IsAlexaConfigured
            // as true. The cloud refresh runs only for users with CloudEnabled. An exception skips
            // the remaining steps, and the caller still shows the completion popup.
            try
            {
                //ENABLE ALEXA FOR NETWORK
                SelectedNetwork.IsAlexaConfigured = true;

                //UPDATE CONFIGURATION STRING
                this.UpdateNetworkConfigurationSting();

                //SAVE CONFIGURATION STRING IN LOCAL FILE
                await App.Settings.SaveCompressionConfigurationFile(SelectedNetwork.IDNetwork, SelectedNetwork.ConfigurationString);

                //REFRESH ON CLOUD
                if(App.CurrentUser.CloudEnabled)
                {
                    SelectedNetwork.CheckForCloudRefresh();
                }

                //SAVE INFORMATION ON LOCAL FILE
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(SelectedNetwork.IDNetwork);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Add Lamps already configured before Alexa Management
        /// </summary>
        private void AddLampAlreadyConfigured()
        {
            try
            {
                // Adds every network lamp flagged IsAlexaManagement to the shared selection. Items
                // already in the list are not checked for, so each call adds them again.
                foreach (LampDetails Item in this.SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                {                    
                    if(Item.IsAlexaManagement)
                    {
                        App.lstItemsSelected.Add(Item);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Save Alexa configuration file on database
        /// </summary>
        private void SaveAlexaConfigurationFileOnDatabase()
        {
            try
            {
                // The tag is registered before the request is sent, so a response raised for this
                // ID is matched in App_EndOperation. Each request gets a new Guid, which keeps
                // dictionary keys distinct.
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "SaveAlexaConfigurationOnDB");

                //SEND SAVE COMMAND
                App.Settings.SaveAlexaConfigurationOnDB(UniqueID_Request, SelectedNetwork.IDNetwork, FileConfigurazioneAlexa);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Update Alexa configuration file on database
        /// </summary>
        private void UpdateAlexaConfigurationFileOnDatabase()
        {
            try
            {
                // Same pattern as the save, with the update tag. Its response is checked against
                // FileConfigurazioneAlexa, so that field must not change until the answer arrives.
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "UpdateAlexaConfigurationOnDB");

                //SEND SAVE COMMAND
                App.Settings.UpdateAlexaConfigurationOnDB(UniqueID_Request, SelectedNetwork.IDNetwork, FileConfigurazioneAlexa);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Save Alexa Configuration File on Local
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SaveAlexaConfigurationFileOnLocal()
        {
            // Builds the JSON, writes it as IDNetwork plus ".txt" (for example network "12" gives
            // "12.txt") in application data, and reports success only if that file exists
            // afterwards. Any exception returns false.
            FileManager fManager = new FileManager();

            try
            {
                // Stored in the field, not a local variable, because the database, upload and
                // update-check steps that follow read it from there.
                FileConfigurazioneAlexa = CreateAlexaConfigurationFile();

                //Salvo il file con le impostazioni Network in locale
                await fManager.SaveTextAsync(FileConfigurazioneAlexa, FolderType.ApplicationData, SelectedNetwork.IDNetwork + ".txt", false);

                if (fManager.FileExists(SelectedNetwork.IDNetwork + ".txt", FolderType.ApplicationData))
                {
                    fManager = null;
                    return true;
                }
                else
                {
                    fManager = null;
                    return false;
                }
            }
            catch (Exception Ex)
            {
                fManager = null;
                return false;
            }
        }

        /// <summary>
        /// Enable Alexa for this Account - Needed to enable only one time
        /// </summary>
        private void EnableAlexaForThisAccount()
        {
            try
            {
                // First step of first setup. The account ID is sent, and the reply is expected to
                // contain the text "true".
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "SetEnableAlexaForThisAccount");

                //SEND SET ALEXA ENABLED COMMAND
                App.Settings.SetEnableAlexaForThisAccount(UniqueID_Request, App.CurrentUser.IDAccount);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Insert Alexa configuration file - Gateway Ip association in database
        /// </summary>
        private void InsertAlexaConfAssociationWithGwIp()
        {
            try
            {
                // Sends the network ID, the account ID and strMiniGwIpZeroTier. Success is judged
                // only by whether the reply contains a Guid.
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa");

                //SEND SAVE ASSOCIATION COMMAND
                App.Settings.InsertRelazioneUtenteSkillGatewayConfigurazioneAlexa(UniqueID_Request, SelectedNetwork.IDNetwork, 
                                                                                  App.CurrentUser.IDAccount, "aaaa", strMiniGwIpZeroTier);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Update Alexa configuration file - Gateway Ip association in database
        /// </summary>
        private void UpdateAlexaConfAssociationWithGwIp()
        {
            try
            {
                // Edit-mode counterpart of the insert. Sends the network ID and
                // strMiniGwIpZeroTier, without the account ID.
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa");

                //SEND SAVE ASSOCIATION COMMAND
                App.Settings.UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa(UniqueID_Request, SelectedNetwork.IDNetwork,
                                                                                  "aaaa", strMiniGwIpZeroTier);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Load alexa configuration file for gateway on server
        /// </summary>
        private void LoadAlexaConfigurationFileOnServer()
        {
            try
            {
                // The upload uses the same file name as the local copy, IDNetwork plus ".txt". Its
                // answer arrives as a WsUpload event, not WsDownload.
                Guid UniqueID_Request = Guid.NewGuid();

                //ADD THE ID IN LOCAL DICTIONARY 
                lstIdRequest.Add(UniqueID_Request.ToString(), "LoadAlexaConfigurationFileOnServer");

                //SEND LOAD FILE ON SERVER COMMAND
                App.Settings.LoadAlexaConfigurationFileOnServer(UniqueID_Request, SelectedNetwork.IDNetwork + ".txt", FileConfigurazioneAlexa);
            }
            catch (Exception Ex)
            {

            }
        }

        /// <summary>
        /// Create Alexa Configuration File
        /// </summary>
        /// <returns></returns>
        private string CreateAlexaConfigurationFile()
        {
            try
            {
                // Creates one entry for each network lamp flagged IsAlexaManagement. The endpoint
                // comes from the lamp's first driver BllAddress, and the capabilities from that
                // driver's device type. A fixed extra entry is always added last. Any exception,
                // for example a lamp with no drivers, makes the whole result the empty string.
                List<AlexaDeviceConfigurationString> ListLamps = new List<AlexaDeviceConfigurationString>();

                foreach (LampDetails Item in SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (Item.IsAlexaManagement)
                    {
                        AlexaDeviceConfigurationString strLamps = new AlexaDeviceConfigurationString()
                        {
                            endpoint_id = Item.ListLampDrivers[0].BllAddress,   
                            friendly_name = Item.LampName
                        };

                        //ADD CAPABILITIES
                        switch (Item.ListLampDrivers[0].BllDeviceType)
                        {
                            // "W" and "TW" both get power and brightness. A type not listed in
                            // this switch leaves capabilities unset, and Json.NET writes it as
                            // null by default.
                            case "W":
                                {
                                    strLamps.capabilities = new string[] { "power", "brightness" };
                                }
                                break;

                            case "TW":
                                {
                                    strLamps.capabilities = new string[] { "power", "brightness" };
                                }
                                break;

                            // "RGB" and "RGBW" also get color. For example, one "W" lamp plus one
                            // "RGB" lamp gives three entries in the array, the fixed one included.
                            case "RGB":
                                {
                                    strLamps.capabilities = new string[] { "power", "brightness", "color" };
                                }
                                break;

                            case "RGBW":
                                {
                                    strLamps.capabilities = new string[] { "power", "brightness", "color" };
                                }
                                break;
                        }

                        ListLamps.Add(strLamps);
                    }
                }

                AlexaDeviceConfigurationString strTutteLampade;

                // Only the friendly name of the fixed entry depends on the language. When the
                // localized resource is "it" the Italian name is used, otherwise the English one;
                // the endpoint and capabilities are the same in both.
                if(AppResources.txtLocalizeLink == "it")
                {
                    strTutteLampade = new AlexaDeviceConfigurationString()
                    {
                        endpoint_id = "FFFF",
                        friendly_name = "Tutte le lampade",
                        capabilities = new string[] { "power", "brightness" }
                    };
                }
                else
                {
                    strTutteLampade = new AlexaDeviceConfigurationString()
                    {
                        endpoint_id = "FFFF",
                        friendly_name = "All the lamps",
                        capabilities = new string[] { "power", "brightness" }
                    };
                }
                
                ListLamps.Add(strTutteLampade);

                // Serialized as a JSON array of entries, in the order of the network lamp list,
                // with the fixed entry last.
                return JsonConvert.SerializeObject(ListLamps);
            }
            catch(Exception ex)
            {
                return "";
            }
        }
        
        /// <summary>
        /// Read Xml Results
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        private string ReadXmlResults(string strXml)
        {
            // Reads every element of the reply. For each of the four known element names it takes
            // the trimmed text of the node right after the start tag. If several appear, the last
            // one wins. Null, empty or single-space input, or a parse error, returns the empty
            // string. Example: <r><AccountAlexa> true </AccountAlexa></r> gives "true".
            try
            {
                string strValue = "";

                if (strXml != null && strXml != "" && strXml != " ")
                {
                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(strXml)))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                switch (reader.Name)
                                {
                                    case "AccountAlexa":

                                        // Moves to the element's content. For an empty element
                                        // such as <AccountAlexa/> the next node has no text, so
                                        // the value read is the empty string.
                                        if (reader.Read())
                                        {
                                            strValue = reader.Value.Trim();
                                        }

                                        break;

                                    case "IDConfigurazioneAlexa":

                                        if (reader.Read())
                                        {
                                            strValue = reader.Value.Trim();
                                        }

                                        break;

                                    case "IDRelazioneUtenteSkillGatewayConfigurazioneAlexa":

                                        if (reader.Read())
                                        {
                                            strValue = reader.Value.Trim();
                                        }

                                        break;

                                    case "FileConfigurazioneAlexa":

                                        if (reader.Read())
                                        {
                                            strValue = reader.Value.Trim();
                                        }

                                        break;
                                }
                            }
                        }
                    }
                }

                return strValue;
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        #region MANAGE EVENTS

        /// <summary>
        /// Manage Set Enable Alexa For This Account Event
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageSetEnableAlexaForThisAccountEventResponse(object Response)
        {
            // Next step after account enable. Each failure closes the loading popup and shows the
            // error alert, which ends the chain there.
            try
            {
                //IF RESPONSE IS NOT NULL
                if (Response != null)
                {
                    // The comparison is exact and case-sensitive after trimming, so "True" or "1"
                    // count as failure.
                    if (ReadXmlResults(Response.ToString()) == "true")
                    {
                        //SAVE LOCAL FILE WITH ALEXA CONFIGURATION
                        if (await SaveAlexaConfigurationFileOnLocal())
                        {
                            // Picks the insert or the update database request, based on
                            // IsEditMode.
                            if (!IsEditMode)
                            {
                                //SAVE ALEXA CONFIGURATION FILE ON DATABASE
                                SaveAlexaConfigurationFileOnDatabase();
                            }
                            else
                            {
                                UpdateAlexaConfigurationFileOnDatabase();
                            }
                        }
                        else
                        {
                            await CloseLoadingPopup();
                            await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingAlexaConfLocally);
                        }
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                }                
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Manage Save Alexa Configuration On DB Event
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageSaveAlexaConfigurationOnDBEventResponse(object Response)
        {
            try
            {
                //IF RESPONSE IS NOT NULL
                if (Response != null)
                {
                    // The save is accepted only when the reply value equals the network's own
                    // IDNetwork.
                    if(ReadXmlResults(Response.ToString()) == SelectedNetwork.IDNetwork)
                    {
                        //INSERT ASSOCIATION
                        InsertAlexaConfAssociationWithGwIp();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Manage Insert Alexa Conf Association With GwIp
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageInsertRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(object Response)
        {
            try
            {
                //IF RESPONSE IS NOT NULL
                if (Response != null)
                {
                    //CHECK IF IT ARRIVES A GUID
                    Guid IDResponse;

                    // Any text that parses as a Guid is accepted. Its value is not used beyond
                    // this check.
                    if(Guid.TryParse(ReadXmlResults(Response.ToString()), out IDResponse))
                    {                        
                       //LOAD FILE ON SERVER
                        LoadAlexaConfigurationFileOnServer();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingDataOnDB);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Manage Update Alexa Configuration On DB Event
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageUpdateAlexaConfigurationOnDBEventResponse(object Response)
        {
            try
            {
                //IF RESPONSE IS NOT NULL
                if (Response != null)
                {
                    // The update is accepted only when the server returns exactly the
                    // configuration text that was sent.
                    if (ReadXmlResults(Response.ToString()) == FileConfigurazioneAlexa)
                    {
                        //UPDATE ASSOCIATION
                        UpdateAlexaConfAssociationWithGwIp();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                }
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Manage Update Alexa Conf Association With GwIp
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageUpdateRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(object Response)
        {
            try
            {
                //IF RESPONSE IS NOT NULL
                if (Response != null)
                {
                    //CHECK IF IT ARRIVES A GUID
                    Guid IDResponse;

                    // Same Guid check as for the insert. On success the chain goes on to the
                    // upload, as in first setup.
                    if (Guid.TryParse(ReadXmlResults(Response.ToString()), out IDResponse))
                    {
                        //LOAD FILE ON SERVER
                        LoadAlexaConfigurationFileOnServer();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        /// <summary>
        /// Alert is cleared right after the push returns, so the null check only blocks a second
        /// alert while that push is being awaited. With ReturnValue true, the user's choice comes
        /// back as an EventChoosePopup event.
        /// </summary>
        async Task OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Does nothing while a loading popup is already shown, so pressing Confirm again does not
        /// stack a second one.
        /// </summary>
        async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading);
                }
            }
            catch(Exception ex)
            {

            }
        }

        /// <summary>
        /// Loading is cleared before the await, so a second call made during the pop returns
        /// without popping again. PopPopupAsync removes the top popup, which is the loading popup
        /// as long as nothing was pushed over it.
        /// </summary>
        async Task CloseLoadingPopup()
        {
            try
            {
                if(Loading != null)
                {
                    Loading = null;
                    await Navigation.PopPopupAsync();
                }
            }
            catch(Exception ex)
            {

            }
        }
    }
}
