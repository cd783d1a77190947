using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;


using System.Threading.Tasks;
using System.Xml;

using Newtonsoft.Json;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    /// <summary>
    /// Chow the Alexa Configurations availables for the network in use
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaConfigurationListPage : ContentPage
    {

        /// <summary>
        /// Non-null only while OpenAlertPopup or SaveMiniGwIpAddressZeroTier is pushing an alert;
        /// it is cleared again once the push completes.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Set while the delete confirmation is on screen and cleared by CloseAlertChoosePopup,
        /// which stops a second confirmation from opening meanwhile.
        /// </summary>
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Set from OpenLoadingPopup until CloseLoadingPopup; because closing clears it first,
        /// extra close calls later in the same flow do nothing.
        /// </summary>
        LoadingPopupPage Loading;

        InputGatewayWiFiParameterPopup DoubleInputPopup;

        /// <summary>
        /// Rebuilt on every UpdateViewModel call and used as the page's binding context.
        /// </summary>
        AlexaConfigurationListViewModel MyAlexaConfList;
        /// <summary>
        /// Network that the touch and delete flows act on; set by the touch handler and by
        /// DisableAlexa, then read by the save and by every delete request, so it has to stay
        /// unchanged while a delete chain is running.
        /// </summary>
        NetworkInfo SelectedNetwork;

        /// <summary>
        /// Configuration picked by a long selection; kept until the user confirms, so the confirm
        /// branch knows which network name to disable.
        /// </summary>
        AlexaConfiguration ConfToDelete;

        /// <summary>
        /// Maps the GUID string of each outgoing web-service request to the name of the step that
        /// sent it. App_EndOperation only acts on replies whose ID is a key here and removes the
        /// key after handling, so replies meant for other pages, and a second reply with the same
        /// ID, are ignored.
        /// </summary>
        Dictionary<string, string> lstIdRequest = new Dictionary<string, string>();

        /// <summary>
        /// Alternates on each OK press that is not the end of ZeroTier setup: false shows the add
        /// message, true opens network selection.
        /// </summary>
        bool IsAlexaAccountRequest = false;
        /// <summary>
        /// Raised just before the save-completed alert is shown, so the next OK event is treated as
        /// the end of ZeroTier setup and not as part of the add sequence.
        /// </summary>
        bool IsZeroTierIpAddressRetrieved = false;
        /// <summary>
        /// ZeroTier address of the touched network's mini gateway, or empty when none is found;
        /// passed on to the details page.
        /// </summary>
        string strMiniGwIpZeroTier = "";

        /// <summary>
        /// Created on the first add press; DownloadFile and RemoveLocalZeroTierFileAndSaveNew
        /// depend on it already being set.
        /// </summary>
        FileManager fManager;

        /// <summary>
        /// Holds a client only inside AuthorizeMember's using block.
        /// </summary>
        HttpClient _client;

        /// <summary>
        /// Constructor
        /// </summary>
        public AlexaConfigurationListPage()
        {
            // Runs outside the try, so a failure while loading the XAML reaches the caller.
            InitializeComponent();
            try
            {
                // The page shows its own NavigationBar control, so the platform bar is hidden.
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
        /// <summary>
        /// Called before Appearing
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Handlers are attached on each appearance and detached in OnDisappearing; without
                // the matching removal, a page shown twice would run each handler twice and keep
                // reacting to replies while hidden.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;

                // The checks go from broadest to narrowest: no current network, no MGW driver, MGW
                // without a usable DHCP address, MGW with an address but no ZeroTier address, and
                // finally the full list. Only the last two leave the add button visible.
                if (App.CurrentConfiguration != null)
                {
                    if (CheckMGWDevice())
                    {
                        if (CheckMGWWifiSettings())
                        {
                            // True when a mini gateway has a DHCP address but no ZeroTier address;
                            // the list stays hidden and the add button then starts the ZeroTier
                            // setup.
                            if (CheckIfShowButtonIPZtConfigure())
                            {
                                lbl_UserMsg.IsVisible = true;
                                lbl_UserMsg.Text = AppResources.txtNoAlexaConfigurationAvailable;

                                listAlexaConfiguration.IsVisible = false;
                                listAlexaConfiguration.IsEnabled = false;

                                NavigationBar.IsAddVisible = true;
                            }
                            else
                            {
                                // Here every MGW lamp with a usable DHCP address already has a
                                // ZeroTier address, so an add press takes the already-configured
                                // branch and shows the requirements.
                                NavigationBar.IsAddVisible = true;
                                UpdateViewModel();
                            }
                        }
                        else
                        {
                            NavigationBar.IsAddVisible = false;
                            lbl_UserMsg.IsVisible = true;
                            lbl_UserMsg.Text = AppResources.txtNoMGWWifiSettingsFound;
                        }
                    }
                    else
                    {
                        NavigationBar.IsAddVisible = false;
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoMGWDeviceInNetwork;
                    }
                }
                else
                {
                    NavigationBar.IsAddVisible = false;
                    lbl_UserMsg.IsVisible = true;
                    lbl_UserMsg.Text = AppResources.txtNoNetworkSelected;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Called before Disappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                // Mirrors the subscriptions in OnAppearing; removing a handler that is not
                // attached does nothing in C#.
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
            }
            catch (Exception)
            {
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Handle the end operation events
        /// </summary>
        /// <param name="sender"> parameter required for event handling </param>
        /// <param name="e"> parameter required for event handling </param>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Compared as a string because the keys in lstIdRequest are GUID strings.
                string strResponseID = e.IDRequest.ToString();
                bool removekey = true;
                if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    // Casting a null Data gives null, so events without a configuration are
                    // skipped; a Data of any other type throws and is swallowed by the outer
                    // catch.
                    if (((AlexaConfiguration)e.Data) != null)
                    {
                        ConfToDelete = (AlexaConfiguration)e.Data;
                        // The confirm and cancel labels are upper-cased here, which matches the
                        // comparisons in the EventChoosePopup branch.
                        OpenAlertChoosePopup(AppResources.txtAttention, AppResources.txtDisabledAlexaConfigurationMsg, AppResources.txtConfirm.ToUpper(), AppResources.txtCancel.ToUpper());
                    }
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    if (((AlexaConfiguration)e.Data) != null)
                    {
                        // The touched configuration is matched to a network by name, and the first
                        // network with that name is used.
                        SelectedNetwork = GetNetworkByNetworkName(((AlexaConfiguration)e.Data).NetworkName);
                        if (SelectedNetwork != null)
                        {
                            strMiniGwIpZeroTier = GetMiniGwIpZeroTierByNetwork(SelectedNetwork);
                            // The details page gets the network and its mini gateway ZeroTier
                            // address, which may be empty.
                            await Navigation.PushAsync(new AlexaDevicesSelectionDetailsPage(SelectedNetwork, strMiniGwIpZeroTier));
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Popup results arrive as the pressed button's text, so they are compared with
                    // the same resource strings, upper-cased where the popup was opened with
                    // upper-cased labels.
                    if (e.Data.ToString() == AppResources.txtOK)
                    {
                        // This OK belongs to the save-completed alert from
                        // SaveMiniGwIpAddressZeroTier; the flag is reset so later OK presses go
                        // back to the add sequence.
                        if (IsZeroTierIpAddressRetrieved)
                        {
                            IsZeroTierIpAddressRetrieved = false;

                            // Re-checks the stored configuration: if the mini gateway still has no
                            // ZeroTier address the page stays in its setup state, otherwise the
                            // requirements alert is shown and the list is loaded.
                            if (CheckIfShowButtonIPZtConfigure())
                            {
                                NavigationBar.IsAddVisible = true;

                                lbl_UserMsg.IsVisible = true;
                                lbl_UserMsg.Text = AppResources.txtNoAlexaConfigurationAvailable;

                                listAlexaConfiguration.IsVisible = false;
                                listAlexaConfiguration.IsEnabled = false;
                            }
                            else
                            {
                                OpenAlertPopup(AppResources.txtAlexaConfigurationRequirementsTitle, AppResources.txtAlexaConfigurationRequirementsMsg, false, true);

                                NavigationBar.IsAddVisible = false;

                                UpdateViewModel();
                            }
                        }
                        else
                        {
                            // Two OK presses in a row are needed to reach network selection: the
                            // first shows the add message, the second pushes the page and resets
                            // the flag.
                            if (IsAlexaAccountRequest == false)
                            {
                                IsAlexaAccountRequest = true;
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtAlexaConfigurationAddMsg, false, true);
                            }
                            else
                            {
                                IsAlexaAccountRequest = false;
                                await Navigation.PushAsync(new AlexaNetworksSelectionPage());
                            }
                        }
                    }

                    else if (e.Data.ToString() == AppResources.txtConfirm.ToUpper())
                    {
                        // The confirmation is popped before the loading popup is pushed, so the
                        // later CloseLoadingPopup calls remove the loading popup and not the
                        // confirmation.
                        CloseAlertChoosePopup();

                        await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtDeletingData, false);

                        // Clears the Alexa flags in memory and points SelectedNetwork at the
                        // matching network; the save that follows writes that state before any
                        // server request is sent.
                        DisableAlexa(ConfToDelete.NetworkName);

                        await SaveAlexaNetworkConfiguration();

                        await Task.Delay(500);

                        // Starts the four-step server chain; each reply handled below sends the
                        // next request, and any failure closes the loading popup and shows an
                        // error.
                        DisableAlexaForThisAccount();
                    }

                    else if (e.Data.ToString() == AppResources.txtCancel.ToUpper())
                    {
                        CloseAlertChoosePopup();
                    }
                }

                else if (e.Type == App.EnumEventType.WsDownload)
                {
                    // Only replies to requests sent from this page are handled; other IDs fall
                    // through to the key removal, which finds nothing for them.
                    if (lstIdRequest.Keys.Contains(strResponseID))
                    {
                        if (lstIdRequest[strResponseID] == "SetDisableAlexaForThisAccount")
                        {
                            if (e.Data != null)
                            {
                                // Step one reply: the account value read from the XML must be the
                                // text false before the local file is deleted. Any other value,
                                // including the empty result for a missing element or unreadable
                                // XML, is shown as a database error.
                                if (ReadXmlResults(e.Data.ToString()) == "false")
                                {
                                    // Local deletion is judged by file existence; if it fails the
                                    // chain stops here and no database request is sent.
                                    if (false == DeleteAlexaConfigurationFileOnLocal())
                                    {
                                        await CloseLoadingPopup();
                                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingAlexaConfLocally, false);
                                    }
                                    else
                                    {
                                        DeleteAlexaConfigurationFileOnDatabase();
                                    }
                                }
                                else
                                {
                                    await CloseLoadingPopup();
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                                }
                            }
                            else
                            {
                                await CloseLoadingPopup();
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                            }
                        }
                        else if (lstIdRequest[strResponseID] == "DeleteAlexaConfigurationOnDB")
                        {
                            if (e.Data != null)
                            {
                                // Here success is the opposite of step one: ReadXmlResults must
                                // return an empty string, which is also what it returns when the
                                // reply has none of its three elements.
                                if (ReadXmlResults(e.Data.ToString()) == "")
                                {
                                    DeleteAlexaConfAssociationWithGwIp();
                                }
                                else
                                {
                                    await CloseLoadingPopup();
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                                }
                            }
                            else
                            {
                                await CloseLoadingPopup();
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                            }
                        }
                        else if (lstIdRequest[strResponseID] == "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa")
                        {
                            if (e.Data != null)
                            {
                                // Same empty-result rule as the previous step; success sends the
                                // last request, which removes the server copy of the file.
                                if (ReadXmlResults(e.Data.ToString()) == "")
                                {
                                    DeleteAlexaConfigurationFileOnServer();
                                }
                                else
                                {
                                    await CloseLoadingPopup();
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                                }
                            }
                            else
                            {
                                await CloseLoadingPopup();
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false);
                            }
                        }
                    }
                }


                else if (e.Type == App.EnumEventType.WsUpload)
                {
                    // The server file deletion replies as an upload event; it ends the chain by
                    // closing the loading popup and rebuilding the list.
                    if (lstIdRequest.Keys.Contains(strResponseID))
                    {
                        if (lstIdRequest[strResponseID] == "DeleteAlexaConfigurationFileOnServer")
                        {
                            await CloseLoadingPopup();

                            UpdateViewModel();
                        }
                    }
                }

                // Every handled event ends by dropping its request ID, so each request's reply is
                // acted on once.
                if (removekey)
                {
                    if (lstIdRequest.ContainsKey(e.IDRequest.ToString()))
                    {
                        lstIdRequest.Remove(e.IDRequest.ToString());
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Called if there are some operations on events
        /// </summary>
        /// <param name="sender"> parameter required for event handling </param>
        /// <param name="e"> parameter required for event handling </param>
        private async void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            try
            {
                string strResponse = "";

                // The SSH manager is shared through App and created on first use.
                if (App.SshManager == null)
                {
                    App.SshManager = new sshManager();
                }

                if (fManager == null)
                {
                    fManager = new FileManager();
                }

                // If a mini gateway already has both a usable DHCP address and a ZeroTier address,
                // the gateway is not contacted and the list is shown instead.
                if (false == CheckIfIPZerotierIsAlreadyConfig())
                {
                    await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtConnectingToGateway, false);

                    // Connection and login use the gateway address, user and password held in
                    // App.Settings.
                    if (await ConnectAndLoginToGateway())
                    {
                        string strFileZeroTier = await DownloadFile();

                        if (strFileZeroTier != "")
                        {
                            // When the first secret line is longer than 250 characters, the
                            // address is queried at once; otherwise, or when that query yields no
                            // usable address, GetIPZeroTier rewrites the file and sets up the
                            // gateway.
                            if (CheckIDRequestForZeroTier(strFileZeroTier))
                            {
                                // The sed expression keeps only the dotted IPv4 address from each
                                // inet line of the ip output, giving one address per line for
                                // GetAndSetMiniGwIPAddressZeroTier to filter.
                                strResponse = await App.SshManager.SendCommandAndReturnResponse("ip -4 addr show ${link_name} | sed -Ene 's/^.*inet ([0-9.]+)\\/.*$/\\1/p'", App.Settings.IPAddressNewGateway);

                                if (GetAndSetMiniGwIPAddressZeroTier(strResponse))
                                {
                                    await SaveMiniGwIpAddressZeroTier();
                                }
                                else
                                {
                                    await GetIPZeroTier(strFileZeroTier);
                                }
                            }
                            else
                            {
                                await GetIPZeroTier(strFileZeroTier);
                            }
                        }
                        else
                        {
                            await CloseLoadingPopup();
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDownloadingZeroTierFileFromGw, false);
                        }
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingToGw, false);
                    }

                    // Makes sure the wait popup is gone on every path; it does nothing when an
                    // inner step has already closed it.
                    await CloseLoadingPopup();
                }
                else
                {
                    // Already configured: show the requirements, hide add and load the list, the
                    // same end state as the OK after a completed setup.
                    OpenAlertPopup(AppResources.txtAlexaConfigurationRequirementsTitle, AppResources.txtAlexaConfigurationRequirementsMsg, false, true);
                    NavigationBar.IsAddVisible = false;

                    UpdateViewModel();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Save the configuration selected
        /// </summary>
        /// <returns> nothing </returns>
        private async Task SaveAlexaNetworkConfiguration()
        {
            try
            {
                // The configuration string is rebuilt from SelectedNetwork's in-memory data before
                // it is written, so the changes made by DisableAlexa reach the saved file.
                UpdateNetworkConfigurationSting();
                // Throws when SelectedNetwork is null, in which case nothing is saved and the
                // catch ends the method quietly.
                await App.Settings.SaveCompressionConfigurationFile(SelectedNetwork.IDNetwork, SelectedNetwork.ConfigurationString);

                //se la rete selezionata e la rete corrente, rinfresca quella (se cloud)
                if (App.CurrentUser.CloudEnabled)
                {
                    SelectedNetwork.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks(); //va salvata la lista in tutti i casi

                //se la rete selezionata e la rete corrente, rinfresca quella
                App.Settings.CheckIfRefreshcloud(SelectedNetwork.IDNetwork);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Update the configuration string if a configuration is selected
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {
            try
            {
                // Errors here are swallowed, so the caller goes on to save whatever
                // ConfigurationString already held.
                SelectedNetwork.UpdateConfigurationString();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update model and data binding for this page
        /// </summary>
        private void UpdateViewModel()
        {
            try
            {
                // A new view model replaces the binding context on each call, so the list shows
                // the data as it is at the moment of the call.
                MyAlexaConfList = new AlexaConfigurationListViewModel();

                // The list height is fixed to row height times item count; with rows of 60 and
                // three configurations it would be 180, and with none it is 0.
                listAlexaConfiguration.HeightRequest = ((int)ListViewRowHeight * MyAlexaConfList.AlexaConfigurationList.Count());

                //assegna il contesto dati comprensivo di binding delle proprieta
                this.BindingContext = MyAlexaConfList;

                // The empty message and the add button are only set here for Standard or Premium
                // users with cloud enabled; for other users only the binding changes.
                if (App.CurrentUser.Usertype == AppUser.Typeusr.Standard || App.CurrentUser.Usertype == AppUser.Typeusr.Premium)
                {
                    if (App.CurrentUser.CloudEnabled)
                    {
                        if (MyAlexaConfList.IsEmpty())
                        {
                            lbl_UserMsg.IsVisible = true;
                            lbl_UserMsg.Text = AppResources.txtNoAlexaConfigurationAvailable;
                            NavigationBar.IsAddVisible = true;
                        }
                        else
                        {
                            lbl_UserMsg.IsVisible = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Set the height of the footer grid if a iphone x ipad 10.5" is detect
        /// </summary>
        void SetFooterGridRowHeight()
        {
            try
            {
                // Only the iPhone X model gets a 20-unit footer row; Android and every other iOS
                // model get none.
                if (Device.RuntimePlatform == Device.Android) //android
                {
                    FooterGridRow.Height = 0;
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Define the custom navbar property.
        /// </summary>
        private void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleAlexa;
                NavigationBar.IsTitleVisible = true;

                NavigationBar.IsSubtitleVisible = true;

                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;

                // Falls back to the error text when the current network has no name; with no
                // current configuration this lookup throws after the title and buttons are already
                // set, and the subtitle is left as it was.
                if ((App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null) && (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != ""))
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
        /// Disable Alexa on the selected network
        /// </summary>
        /// <param name="strNetworkName"></param>
        private void DisableAlexa(string strNetworkName)
        {
            try
            {
                // Every network with the given name is processed; SelectedNetwork ends up as the
                // last one that still had Alexa configured, and keeps its earlier value if none
                // did.
                foreach (NetworkInfo nwk in App.Networks.ListNetwork)
                {
                    if (nwk.NetworkName == strNetworkName)
                    {
                        if (nwk.IsAlexaConfigured)
                        {
                            for (int i = 0; i < nwk.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                            {
                                // Each lamp's Alexa management flag is cleared before the network
                                // flag, so the saved configuration no longer marks any lamp for
                                // Alexa.
                                if (nwk.AppBllNetworkDetails.ListNwkLamps[i].IsAlexaManagement)
                                {
                                    nwk.AppBllNetworkDetails.ListNwkLamps[i].IsAlexaManagement = false;
                                }
                            }

                            nwk.IsAlexaConfigured = false;
                            SelectedNetwork = nwk;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Disable Alexa for this account on database
        /// </summary>
        private void DisableAlexaForThisAccount()
        {
            try
            {
                // A fresh GUID is recorded in lstIdRequest before the call, so the reply can be
                // matched to this step whenever it arrives.
                Guid g = System.Guid.NewGuid();
                lstIdRequest.Add(g.ToString(), "SetDisableAlexaForThisAccount");
                // Sent for the whole account by IDAccount, not just for SelectedNetwork.
                App.Settings.SetDisableAlexaForThisAccount(g, App.CurrentUser.IDAccount);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delete the alexa configuration file on local as result operation on disable alexa for this account between answers from webservice download
        /// </summary>
        /// <returns> return the response for operation </returns>
        private bool DeleteAlexaConfigurationFileOnLocal()
        {
            FileManager fm = new FileManager();

            try
            {
                // The file is named after the network ID plus .txt in the application data folder.
                if (fm.FileExists(SelectedNetwork.IDNetwork + ".txt", FolderType.ApplicationData))
                {
                    fm.Deletefile(SelectedNetwork.IDNetwork + ".txt", FolderType.ApplicationData);
                }

                // Success means the file is absent afterwards, so a file that never existed also
                // gives true; any exception gives false.
                if (fm.FileExists(SelectedNetwork.IDNetwork + ".txt", FolderType.ApplicationData))
                {
                    fm = null;
                    return false;
                }
                else
                {
                    fm = null;
                    return true;
                }
            }
            catch (Exception)
            {
                fm = null;
                return false;
            }
        }

        /// <summary>
        /// Delete the alexa configuration file on database asa result operation on disable alexa for this account between answers from webservice download
        /// </summary>
        /// <returns> return the response for operation </returns>
        private void DeleteAlexaConfigurationFileOnDatabase()
        {
            try
            {
                // Second server step, keyed by network ID; its reply is handled under
                // DeleteAlexaConfigurationOnDB.
                Guid g = System.Guid.NewGuid();
                lstIdRequest.Add(g.ToString(), "DeleteAlexaConfigurationOnDB");

                App.Settings.DeleteAlexaConfigurationOnDB(g, SelectedNetwork.IDNetwork);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delete the alexa configuration association with gwip on database as result operation on the file on database deleted between answers from webservice download
        /// </summary>
        /// <returns> return the response for operation </returns>
        private void DeleteAlexaConfAssociationWithGwIp()
        {
            try
            {
                // Third server step, also keyed by network ID.
                Guid g = System.Guid.NewGuid();
                lstIdRequest.Add(g.ToString(), "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa");
                App.Settings.DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa(g, SelectedNetwork.IDNetwork);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Delete the alexa configuration file on server as result operation on the file deleted on the databas between answers from webservice download
        /// </summary>
        /// <returns> return the response for operation </returns>
        private void DeleteAlexaConfigurationFileOnServer()
        {
            try
            {
                Guid g = System.Guid.NewGuid();
                lstIdRequest.Add(g.ToString(), "DeleteAlexaConfigurationFileOnServer");
                // The last step names the file the same way as the local copy, network ID plus
                // .txt; its reply arrives as a WsUpload event.
                App.Settings.DeleteAlexaConfigurationFileOnServer(g, SelectedNetwork.IDNetwork + ".txt");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Read xml results from download file
        /// </summary>
        /// <param name="strXml"> receiving response from worker </param>
        /// <returns> return datas called </returns>
        private string ReadXmlResults(string strXml)
        {
            try
            {
                string strResponse = "";

                // Null, empty and single-space input all return an empty string without any
                // parsing.
                if ((strXml != null) && (strXml != "") && (strXml != " "))
                {
                    using (XmlReader reader = XmlReader.Create(new System.IO.StringReader(strXml)))
                    {
                        while (reader.Read())
                        {
                            if (reader.IsStartElement())
                            {
                                // For each of the three known elements the next node is read and
                                // its trimmed value kept, and a later match overwrites an earlier
                                // one. For example, an AccountAlexa element holding " false "
                                // yields false.
                                switch (reader.Name)
                                {
                                    case "AccountAlexa":
                                        if (reader.Read())
                                        {
                                            strResponse = (reader.Value).Trim();
                                        }
                                        break;
                                    case "IDConfigurazioneAlexa":
                                        if (reader.Read())
                                        {
                                            strResponse = (reader.Value).Trim();
                                        }
                                        break;
                                    case "IDRelazioneUtenteSkillGatewayConfigurazioneAlexa":
                                        if (reader.Read())
                                        {
                                            strResponse = (reader.Value).Trim();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                return strResponse;
            }
            catch (Exception)
            {
                // Malformed XML gives an empty string, the same result as a reply without any
                // matching element.
                return "";
            }
        }

        /// <summary>
        /// Returns the first network whose name matches exactly, or null.
        /// </summary>
        private NetworkInfo GetNetworkByNetworkName(string strNetworkName)
        {
            try
            {
                foreach (NetworkInfo nwk in App.Networks.ListNetwork)
                {
                    if (nwk.NetworkName == strNetworkName)
                    {
                        return nwk;
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        private string GetMiniGwIpZeroTierByNetwork(NetworkInfo _SelectedNetwork)
        {
            try
            {
                if (_SelectedNetwork != null)
                {
                    _SelectedNetwork.SetNetworkFromCurrentConfig();

                    foreach (LampDetails lamp in _SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (lamp.Icon == "gateway_mini.png" && lamp.BackgroundImage == "gateway_mini_dashboard.png")
                        {
                            if (lamp.ZeroTierIpAddress != "" && lamp.ZeroTierIpAddress != "0.0.0.0" && lamp.ZeroTierIpAddress != null)
                            {
                                foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                                {
                                    if (driver.BllSName.Contains("MGW"))
                                    {
                                        return lamp.ZeroTierIpAddress;
                                    }
                                }
                            }
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
        private bool CheckIfShowButtonIPZtConfigure()
        {
            try
            {
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        if (driver.BllSName.Contains("MGW") && d.DCHPIpAddress != "" && d.DCHPIpAddress != "192.168.3.200" && d.DCHPIpAddress != "0.0.0.0" && d.DCHPIpAddress != "192.168.5.1" && d.DCHPIpAddress != null)
                        {
                            if (d.ZeroTierIpAddress == "" || d.ZeroTierIpAddress == "0.0.0.0" || d.ZeroTierIpAddress == null)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false; ;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private bool CheckIfIPZerotierIsAlreadyConfig()
        {
            try
            {
                // Mirrors CheckIfShowButtonIPZtConfigure for the ZeroTier address: with one
                // qualifying MGW lamp exactly one of the two returns true, but with several lamps
                // both can.
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        if (driver.BllSName.Contains("MGW") && d.DCHPIpAddress != "" && d.DCHPIpAddress != "192.168.3.200" && d.DCHPIpAddress != "0.0.0.0" && d.DCHPIpAddress != "192.168.5.1" && d.DCHPIpAddress != null)
                        {
                            if (d.ZeroTierIpAddress != "" && d.ZeroTierIpAddress != "0.0.0.0" && d.ZeroTierIpAddress != null)
                            {
                                return true;
                            }
                        }
                    }
                }
                return false; ;
            }
            catch (Exception)
            {
                return false; ;
            }

        }

        private bool CheckMGWDevice()
        {
            try
            {
                // True if any driver of any lamp in the current configuration has MGW in its name;
                // a null configuration throws and gives false.
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        if (driver.BllSName.Contains("MGW"))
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
        private bool CheckMGWWifiSettings()
        {
            try
            {
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        // Applies only the DHCP address test, without looking at ZeroTier.
                        if (driver.BllSName.Contains("MGW") && d.DCHPIpAddress != "" && d.DCHPIpAddress != "192.168.3.200" && d.DCHPIpAddress != "0.0.0.0" && d.DCHPIpAddress != "192.168.5.1" && d.DCHPIpAddress != null)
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
        private async Task<bool> ConnectAndLoginToGateway()
        {
            try
            {
                // The four calls run in order, each only if the previous one succeeded, and the
                // result is true only when all four do.
                bool bRes = await App.SshManager.Connect1(App.Settings.IPAddressNewGateway);

                if (bRes)
                {
                    bRes = await App.SshManager.Connect(App.Settings.IPAddressNewGateway);
                }

                if (bRes)
                {
                    bRes = await App.SshManager.Login1(App.Settings.UserGw, App.Settings.PasswordGw);

                    if (bRes)
                    {
                        bRes = await App.SshManager.Login(App.Settings.UserGw, App.Settings.PasswordGw);
                    }

                    if (bRes)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        private async Task<string> DownloadFile()
        {
            try
            {
                string strFileZeroTier = "";
                // Fetches the gateway's /etc/config/zerotier into the application data folder
                // under the name zerotier, then reads it back through fManager.
                await App.SshManager.DownloadFile("zerotier", "/etc/config/", FolderType.ApplicationData);

                // A missing local copy after the download, or any exception, gives an empty
                // string, which the caller reports as a download error.
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    strFileZeroTier = fManager.LoadText("zerotier", FolderType.ApplicationData);
                }

                return strFileZeroTier;
            }
            catch (Exception)
            {
                return "";
            }
        }
        private bool CheckIDRequestForZeroTier(string strFileZeroTier)
        {
            try
            {
                // Only the first line containing option secret is checked, and the method returns
                // at that line either way. For example, a 300-character secret line gives true, a
                // 40-character one false, and a file without such a line false.
                string[] strLines = strFileZeroTier.Split('\n');

                for (int i = 0; i < strLines.Length; i++)
                {
                    if (strLines[i] != "" && strLines[i].Contains("option secret"))
                    {
                        if (strLines[i].Length > 250)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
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
        private bool GetAndSetMiniGwIPAddressZeroTier(string response)
        {
            try
            {
                string[] list = response.Split('\n');
                if (list.Length != 0)
                {
                    foreach (string item in list)
                    {
                        // The excluded values carry the carriage return that ends each line of the
                        // remote output: loopback, a fixed address, the gateway's own address, the
                        // tail of the sed command text and the empty trailing piece are skipped,
                        // and Trim strips the carriage return from the kept value.
                        if (item != "127.0.0.1\r" && item != "192.168.3.200\r" && item != (App.Settings.IPAddressNewGateway + "\r") && item != "/\\1/p'\r" && item != "")
                        {
                            App.Settings.IPAddressZeroTier = item.Trim();
                        }
                    }

                    // If no line passed, the setting keeps whatever value it had before this call.
                    // The mini gateway lamp gets the value in both branches; with no such lamp
                    // GetMiniGw returns null, the assignment throws and the result is false.
                    if (App.Settings.IPAddressZeroTier != "0.0.0.0" && App.Settings.IPAddressZeroTier != "" && App.Settings.IPAddressZeroTier != null)
                    {
                        GetMiniGw().ZeroTierIpAddress = App.Settings.IPAddressZeroTier;
                        return true;
                    }
                    else
                    {
                        GetMiniGw().ZeroTierIpAddress = App.Settings.IPAddressZeroTier;
                        return false;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        private async Task SaveMiniGwIpAddressZeroTier()
        {
            try
            {
                // Rebuilds and saves the current configuration, which now holds the ZeroTier
                // address set on the mini gateway lamp, then follows the same cloud and list steps
                // as SaveAlexaNetworkConfiguration.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                //se la rete selezionata e la rete corrente, rinfresca quella (se cloud)
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks(); //va salvata la lista in tutti i casi

                //se la rete selezionata e la rete corrente, rinfresca quella
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // The loading popup is closed before the completion alert is pushed over the page.
                await CloseLoadingPopup();

                if (Alert == null)
                {
                    // The flag is raised only when the alert is actually opened, so
                    // App_EndOperation treats that alert's OK as the end of setup.
                    IsZeroTierIpAddressRetrieved = true;
                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtConfigurationSavingCompleted, false, true);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
            }
            catch (Exception)
            {
            }
        }
        private async Task GetIPZeroTier(string strFileZeroTier)
        {
            try
            {
                string strResponse = "";

                // The secret line is replaced before upload; an empty result, as from empty or
                // single-line input, stops here with a parse error.
                string strNewFileZeroTier = ParseZeroTierFile(strFileZeroTier);

                if (strNewFileZeroTier != "")
                {
                    await RemoveLocalZeroTierFileAndSaveNew(strNewFileZeroTier);

                    if (await UploadOnGatewayNewFileZeroTier())
                    {
                        // The gateway is restarted only when exactly one MGW driver exists in the
                        // current configuration; with none an error is shown, and with more than
                        // one nothing further happens here.
                        if (CountMiniGw() == 1)
                        {
                            await App.SshManager.SendCommand("/etc/init.d/zerotier restart", App.Settings.IPAddressNewGateway);

                            await Task.Delay(500);

                            // After the restart the file is read again over SSH, and its secret
                            // line gives the ID used to authorize the gateway as a member.
                            strResponse = await App.SshManager.SendCommandAndReturnResponse("cat /etc/config/zerotier", App.Settings.IPAddressNewGateway);

                            await AuthorizeMember(GetDeviceRequestID(strResponse));

                            // Waits 25 seconds after authorization before the first address check.
                            await Task.Delay(25000);

                            strResponse = "";
                            // At most four probes are made: the first after 1 ms and each later
                            // one after 7.5 seconds, so up to about 22.5 seconds of polling after
                            // the 25-second wait. The loop ends early on the first probe that
                            // yields a usable address.
                            int nOfTries = 0;
                            int nDelay = 1;
                            bool retryCheckIP = false;
                            do
                            {
                                await Task.Delay(nDelay);

                                strResponse = await App.SshManager.SendCommandAndReturnResponse("ip -4 addr show ${link_name} | sed -Ene 's/^.*inet ([0-9.]+)\\/.*$/\\1/p'", App.Settings.IPAddressNewGateway);
                                nDelay = 7500;
                                nOfTries++;
                                retryCheckIP = GetAndSetMiniGwIPAddressZeroTier(strResponse);
                                // After the fourth probe the loop ends whatever its result.
                                if (nOfTries > 3)
                                {
                                    retryCheckIP = true;
                                }

                            } while (!retryCheckIP);

                            // The fourth probe without a usable address is reported as failure.
                            if (nOfTries > 3 && !GetAndSetMiniGwIPAddressZeroTier(strResponse))
                            {
                                await CloseLoadingPopup();
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorRetrievingIpZeroTier, false);
                                return;
                            }

                            // Parsing the same response again repeats the last probe's outcome and
                            // sets the same address again.
                            if (GetAndSetMiniGwIPAddressZeroTier(strResponse))
                            {

                                await SaveMiniGwIpAddressZeroTier();
                            }
                            else
                            {
                                await SaveMiniGwIpAddressZeroTier();
                            }
                        }
                        else if (CountMiniGw() == 0)
                        {
                            await CloseLoadingPopup();
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoMiniGwInTheNetwork, false);
                        }
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUploadingZeroTierFileToGw, false);
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorParsingZeroTierFile, false);
                }
            }
            catch (Exception)
            {
            }
        }

        private string ParseZeroTierFile(string strFileZeroTier)
        {
            try
            {
                string strNewFileZeroTier = "";

                // Every line containing option secret becomes a tab-indented secret line with the
                // value generate. For example, a file of a, then option secret 'x', then a final
                // newline splits into three pieces and returns a and the replaced line, each
                // followed by a newline.
                string[] strLines = strFileZeroTier.Split('\n');

                for (int i = 0; i < strLines.Length; i++)
                {
                    if (strLines[i] != "" && strLines[i].Contains("option secret"))
                    {
                        strLines[i] = "\toption secret 'generate'";
                    }

                    // For text ending in a newline the last piece is empty, so leaving it out
                    // avoids an extra blank line.
                    if (i != strLines.Length - 1)
                    {
                        strNewFileZeroTier = strNewFileZeroTier + strLines[i] + "\n";
                    }
                }

                return strNewFileZeroTier;
            }
            catch (Exception)
            {
                return "";
            }
        }
        private async Task RemoveLocalZeroTierFileAndSaveNew(string strNewFileZeroTier)
        {
            try
            {
                // The old local copy is deleted first, so the saved file holds only the new text.
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    fManager.Deletefile("zerotier", FolderType.ApplicationData);
                }
                await fManager.SaveTextAsync(strNewFileZeroTier, FolderType.ApplicationData, "zerotier", false);
            }
            catch (Exception)
            {

            }

        }
        private async Task<bool> UploadOnGatewayNewFileZeroTier()
        {
            try
            {
                // The call names the application data folder and the zerotier file, the same place
                // RemoveLocalZeroTierFileAndSaveNew writes to, so that rewrite is awaited before
                // this upload.
                bool bRes = await App.SshManager.UploadFile(FolderType.ApplicationData, "/etc/config/zerotier", "/etc/config/", "zerotier");
                if (bRes)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        private int CountMiniGw()
        {
            try
            {
                // Counts matching drivers, not lamps: a lamp with two drivers whose names contain
                // MGW adds two.
                int count = 0;
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        if (driver.BllSName.Contains("MGW"))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        private int CountGatewaysInNetwork()
        {
            try
            {
                // Counts drivers whose names contain MGW or GTW, per driver in the same way as
                // CountMiniGw.
                int count = 0;
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in d.ListLampDrivers)
                    {
                        if (driver.BllSName.Contains("MGW") || (driver.BllSName.Contains("GTW")))
                        {
                            count++;
                        }
                    }
                }
                return count;
            }
            catch (Exception)
            {
                return 0;
            }
        }
        private async Task AuthorizeMember(string strMemberRequestID)
        {
            try
            {
                // Builds a one-off client for the ZeroTier API address from App.Settings,
                // authorized with the bearer token held there.
                Uri baseAddress = new Uri(App.Settings.ZeroTierApiAddress);

                using (_client = new HttpClient())
                {
                    _client.BaseAddress = baseAddress;
                    // A response larger than 256000 bytes makes the read fail instead of being
                    // buffered.
                    _client.MaxResponseContentBufferSize = 256000;

                    _client.DefaultRequestHeaders.Accept.Clear();
                    _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", App.Settings.ZeroTierApiToken);

                    ZeroTierAuthorization zeroTierAuthorization = new ZeroTierAuthorization();

                    // The body is a default ZeroTierAuthorization serialized to JSON and sent as
                    // UTF-8 bytes.
                    string strJson = JsonConvert.SerializeObject(zeroTierAuthorization);

                    ByteArrayContent byteContent = new ByteArrayContent(System.Text.Encoding.UTF8.GetBytes(strJson));
                    byteContent.Headers.ContentType = new MediaTypeHeaderValue("application/json");

                    // Posts to api/network/{network ID}/member/{member ID} relative to the base
                    // address; a failed status or an exception is not passed back, so
                    // GetIPZeroTier goes on to poll for the address either way.
                    HttpResponseMessage response = await _client.PostAsync("api/network/" + App.Settings.ZeroTierNetworkId + "/member/" + strMemberRequestID, byteContent);
                    if (response.IsSuccessStatusCode)
                    {
                        string strJsonResult = response.Content.ReadAsStringAsync().Result;
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        private string GetDeviceRequestID(string strFileZeroTier)
        {
            try
            {
                string strReturnID = "";
                string[] strLines = strFileZeroTier.Split('\n');

                for (int i = 0; i < strLines.Length; i++)
                {
                    if (strLines[i] != "" && strLines[i].Contains("option secret"))
                    {
                        // Takes the third space-separated token and keeps the 10 characters after
                        // its first one, and the last secret line wins. For example, a tab then
                        // option secret 'abcdefghijkl' gives abcdefghij; fewer than three tokens
                        // or a shorter token throws and gives an empty string.
                        strReturnID = (strLines[i].Split(' '))[2].Substring(1, 10);
                    }
                }

                return strReturnID;
            }
            catch (Exception)
            {
                return "";
            }
        }

        private LampDetails GetMiniGw()
        {
            try
            {
                // Returns the first lamp with an MGW driver, or null when there is no current
                // configuration or no such lamp.
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails driver in d.ListLampDrivers)
                        {
                            if (driver.BllSName.Contains("MGW"))
                            {
                                return d;
                            }
                        }
                    }
                    return null;
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Open the alert popup
        /// </summary>
        /// <param name="strTitle">Title for header</param>
        /// <param name="strMessage">Message to display</param>
        /// <param name="ShowImage"> True to show the head image</param>
        private async void OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                // The field is cleared as soon as the push completes, so it only blocks a second
                // alert while one is being pushed.
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Open the alert popup with the choice Option
        /// </summary>
        /// <param name="strTitle">Title for header</param>
        /// <param name="strMessage">Message to display</param>
        /// <param name="strAccept">Title on the first button</param>
        /// <param name="strCancel">Title on the first button</param>
        private async void OpenAlertChoosePopup(string strTitle, string strMessage, string strAccept, string strCancel)
        {
            try
            {
                // AlertChoose stays set until CloseAlertChoosePopup, so a second confirmation
                // cannot open while one is shown.
                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(strTitle, strMessage, strAccept, strCancel);
                    await Navigation.PushPopupAsync(AlertChoose, true);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Close the alert popup
        /// </summary>
        private async void CloseAlertChoosePopup()
        {
            try
            {
                // Clears the field before popping, and does nothing when no confirmation is open.
                if (AlertChoose != null)
                {
                    AlertChoose = null;
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Open the loading popup
        /// </summary>
        private async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                // While a loading popup is shown, further open calls are ignored and do not change
                // its text.
                if (Loading == null)
                {
                    //open loading popup
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading, true);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Close the loading popup
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                // Clears the field before popping, so repeated close calls in one flow pop only
                // once.
                if (Loading != null)
                {
                    Loading = null;
                    // PopPopupAsync removes the most recently pushed popup, so callers close the
                    // loading popup before pushing an alert over it.
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Called if the "GetIPZeroTier" is clicked
        /// </summary>
        private async void btnConfigureIpZeroTier_Clicked(object sender, EventArgs e)
        {
        }
    }
}
