/*
 * Lets the user take lamps out of the Alexa-managed set of one network, then publishes the rebuilt
 * Alexa device list through a chain of web service calls. Tapping remove clears the queued lamps
 * from the shared App.lstItemsSelected and their network flags, serializes the remaining Alexa
 * lamps to JSON, and saves that locally. It then asks the service to store that JSON, links the
 * user, skill and gateway IP, and uploads the file. Each reply comes back through App.EndOperation
 * and is matched to its step by request id in lstIdRequest. The handlers are hooked in OnAppearing
 * and unhooked in OnDisappearing, so replies only advance the chain while the page is shown.
 */
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Xml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaDevicesSelectionDetailsPage : ContentPage
    {
        #region Private declaration
        /// <summary>
        /// Popup guard: non-null only while an alert push is being awaited, so a second alert
        /// requested in that time is dropped.
        /// </summary>
        AlertPopup Alert = null;
        /// <summary>
        /// Holds the loading popup currently shown; OpenLoadingPopup sets it and CloseLoadingPopup
        /// clears it, so the loading popup is never stacked twice.
        /// </summary>
        LoadingPopupPage Loading = null;
        AlexaDevicesSelectionViewModel MyDevicesList = null;
        NetworkInfo SelectedNetwork = null;

        /// <summary>
        /// Gateway IP passed to the association call and to the add-lamps page.
        /// </summary>
        string strMiniGwIpZeroTier;
        /// <summary>
        /// JSON built by CreateAlexaConfigurationFile; the same text is saved locally, sent to the
        /// database, compared against the database reply and uploaded, so it must not change while
        /// a chain is running.
        /// </summary>
        string FileConfigurazioneAlexa;
        /// <summary>
        /// Lamps queued for removal from Alexa management, filled and emptied by EndOperation
        /// events and drained when remove is tapped.
        /// </summary>
        List<LampDetails> DeviceToRemoveList = null;
        #endregion

        #region Request Dictionary
        /// <summary>
        /// Maps each pending request id (Guid as string) to the name of the chain step that sent
        /// it, so App_EndOperation can route a reply; entries are removed once their reply is
        /// handled.
        /// </summary>
        private Dictionary<string, string> lstIdRequest =
            new Dictionary<string, string>();
        #endregion

        #region Constructor
        /// <summary>
        /// The network decides the starting mode: a network already set up for Alexa enables the
        /// add controls, otherwise the shared selection is emptied so no earlier choices carry
        /// over.
        /// </summary>
        public AlexaDevicesSelectionDetailsPage(NetworkInfo _SelectedNetwork, string _strMiniGwIpZeroTier)
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                SelectedNetwork = _SelectedNetwork;
                strMiniGwIpZeroTier = _strMiniGwIpZeroTier;
                if (SelectedNetwork.IsAlexaConfigured)
                {
                    SetControlEditMode(true);
                }
                else
                {
                    App.lstItemsSelected.Clear();
                }
                App.bChangeSelectionMode = true;
                SetFooterGridRowHeight();
                SetNavBarProperty();
                SetLabelText();
                // Created last, after the controls are set up; if an earlier step throws, the list
                // stays null and later Count calls would fail.
                DeviceToRemoveList = new List<LampDetails>();
            }
            catch (Exception)
            {
                // The error subtitle is shown only when no app configuration is loaded; other
                // setup failures leave the page as it is.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Runs on every appearance, including the return from the add-lamps page, so the view
        /// model is rebuilt from the current network state each time.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Subscribed here and removed in OnDisappearing, so replies that arrive while
                // another page is on top are not handled by this page.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                MyDevicesList = new AlexaDevicesSelectionViewModel(SelectedNetwork, true, false);
                BindingContext = MyDevicesList;
                // With no lamps, the remove controls are disabled and a message is shown; with
                // lamps but nothing queued, remove is still disabled until a lamp is queued.
                if (MyDevicesList.IsEmpty())
                {
                    lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                    lbl_UserMsg.IsVisible = true;
                    DisableBtnRemoveControl();
                }
                else if (DeviceToRemoveList.Count == 0)
                {
                    DisableBtnRemoveControl();
                }
                if (SelectedNetwork.IsAlexaConfigured)
                {
                    // Adds each Alexa-managed lamp to the shared selection, so the list shows the
                    // lamps that are already configured.
                    AddLampAlreadyConfigured();
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Unhooks both handlers before the base call so this page stops reacting to app-wide
        /// events once hidden.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception)
            {
            }
            base.OnDisappearing();
        }
        /// <summary>
        /// Single entry point for app-wide events: selection events change the removal queue, and
        /// service replies are routed by request id to the next step of the save chain.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                string strEventId = e.IDRequest.ToString();
                bool removekey = true;
                // A choose-popup answer of OK reloads the lamp list from the network.
                if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    if (e.Data.ToString() == AppResources.txtOK)
                    {
                        UpdateViewModel();
                    }
                }
                else if (e.Type == App.EnumEventType.EventRemoveDeviceForAlexa)
                {
                    if (e.Data != null)
                    {
                        btnRemoveLamps.IsVisible = true;
                        btnRemoveLamps.IsEnabled = true;
                        btnRemoveLamps.Opacity = 1;
                        lblRemoveLamps.IsVisible = true;
                        lblRemoveLamps.IsEnabled = true;
                        lblRemoveLamps.Opacity = 1;
                        BoxRemoveLamps.IsEnabled = true;

                        DeviceToRemoveList.Add((LampDetails)e.Data);
                    }
                }
                else if (e.Type == App.EnumEventType.EventAddDeviceForAlexa)
                {
                    if (e.Data != null)
                    {
                        if (DeviceToRemoveList.Contains((LampDetails)e.Data))
                        {
                            DeviceToRemoveList.Remove((LampDetails)e.Data);

                            if (DeviceToRemoveList.Count == 0)
                            {
                                btnRemoveLamps.IsEnabled = false;
                                btnRemoveLamps.Opacity = 0.1;
                                lblRemoveLamps.IsEnabled = false;
                                lblRemoveLamps.Opacity = 0.1;
                                BoxRemoveLamps.IsEnabled = false;
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.WsDownload)
                {
                    if (lstIdRequest.Keys.Contains(strEventId))
                    {
                        if (lstIdRequest[strEventId] == "UpdateAlexaConfigurationOnDB")
                        {
                            ManageUpdateAlexaConfigurationOnDBEventResponse(e.Data);
                        }
                        else if (lstIdRequest[strEventId] == "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa")
                        {
                            ManageUpdateRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(e.Data);
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.WsUpload)
                {
                    if (lstIdRequest.Keys.Contains(strEventId))
                    {
                        // An upload reply counts as success only when Data is a boxed bool true;
                        // null, false or any other type takes the error branch.
                        if (lstIdRequest[strEventId] == "LoadAlexaConfigurationFileOnServer" && !(e.Data is bool && (bool)e.Data))
                        {
                            // The server refused the upload (or gave no answer).
                            await CloseLoadingPopup();
                            await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUpdatingDataOnDB);
                        }
                        else if (lstIdRequest[strEventId] == "LoadAlexaConfigurationFileOnServer")
                        {
                            // The last step of the chain, once the server confirmed the upload:
                            // persist the network settings, then close the loading popup, then
                            // show the completion alert.
                            await SaveAlexaNetworkConfiguration();
                            await CloseLoadingPopup();
                            await OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtAlexaConfigurationUpdated, false, true);
                        }
                    }
                }
                // Removing the id after handling means a repeated reply with the same id is
                // ignored.
                if (removekey)
                {
                    if (lstIdRequest.ContainsKey(e.IDRequest.ToString()))
                    {
                        lstIdRequest.Remove(e.IDRequest.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                // On any failure the loading popup is closed so the page is not left blocked.
                await CloseLoadingPopup();
            }
        }
        #endregion

        #region Controls Events
        /// <summary>
        /// Clears the removal queue before opening the selection page, so lamps queued here do not
        /// remain queued after the user adds lamps there.
        /// </summary>
        private async void btnAddLamps_Tapped(object sender, EventArgs e)
        {
            try
            {
                // animazione click
                await btnAddLamps.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnAddLamps.ScaleTo(1, 50, Easing.Linear);

                DeviceToRemoveList.Clear();
                await Navigation.PushAsync(new AlexaDevicesSelectionPage(SelectedNetwork, strMiniGwIpZeroTier, true));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Starts the save chain: update the selection and the network flags, write the JSON
        /// locally, then send it to the database; the loading popup stays open until a reply
        /// handler closes it.
        /// </summary>
        private async void btnRemoveLamps_Tapped(object sender, EventArgs e)
        {
            try
            {
                // clicking animation
                await btnRemoveLamps.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRemoveLamps.ScaleTo(1, 50, Easing.Linear);

                // With nothing queued the tap only plays the animation.
                if (DeviceToRemoveList.Count > 0)
                {
                    await OpenLoadingPopup(true, AppResources.txtPleaseWait, AppResources.txtSavingData, false);

                    //elimino dalla lista degli elementi selezionati
                    foreach (LampDetails DestLamp in DeviceToRemoveList)
                    {
                        // Iterates a copy because items are removed from the shared list inside
                        // the loop; matching is by LampName, so every selected entry with that
                        // name is removed.
                        foreach (Object obj in App.lstItemsSelected.ToList())
                        {
                            if (DestLamp.LampName == ((LampDetails)obj).LampName)
                            {
                                App.lstItemsSelected.Remove(obj);
                            }
                        }
                    }

                    //elimino dalla configurazione di Noa
                    foreach (LampDetails DestLamp in DeviceToRemoveList.ToList())
                    {
                        foreach (LampDetails OrgLamp in SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                        {
                            if (DestLamp.LampName == OrgLamp.LampName)
                            {
                                OrgLamp.IsAlexaManagement = false;
                                DeviceToRemoveList.Remove(DestLamp);
                            }
                        }
                    }

                    // Only a confirmed local file leads to the database call; the reply then
                    // arrives via App_EndOperation as a WsDownload event.
                    if (await SaveAlexaConfigurationFileOnLocal())
                    {
                        UpdateAlexaConfigurationFileOnDatabase();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingAlexaConfLocally);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Empties the shared selection before going back so the previous page does not see this
        /// page's choices.
        /// </summary>
        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // pulizia della lista lampade selezionate
                App.lstItemsSelected.Clear();
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The footer row is 20 units high only on iOS when the model is Iphone_X, and 0 on Android
        /// and on any other iOS model.
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        // per iphone x settiamo un margine inferiore per la pagella iferiore
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        ///  imposta la grafica della navigation bar
        /// </summary>
        private void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleConfigurationDetail;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                // The subtitle falls back to the error text when there is no network or its name
                // is an empty string.
                if (SelectedNetwork != null && SelectedNetwork.NetworkName != "")
                {
                    NavigationBar.Subtitle = SelectedNetwork.NetworkName;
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
        /// The labels are upper-cased copies of the localized texts.
        /// </summary>
        private void SetLabelText()
        {
            try
            {
                lblAddLamps.Text = AppResources.txtAddDeviceForAlexa.ToUpper();
                lblRemoveLamps.Text = AppResources.txtRemoveDeviceForAlexa.ToUpper();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// abilita o disabilita i bottoni di gestione nel caso di rete gia configurata
        /// </summary>
        /// <param name="EnableButtons"></param>
        private void SetControlEditMode(bool EnableButtons)
        {
            try
            {
                if (EnableButtons)
                {
                    btnAddLamps.IsVisible = true;
                    btnAddLamps.IsEnabled = true;
                    btnAddLamps.Opacity = 1;
                    lblAddLamps.IsVisible = true;
                    lblAddLamps.IsEnabled = true;
                    lblAddLamps.Opacity = 1;
                    BoxAddLamps.IsEnabled = true;
                }
                else
                {
                    btnAddLamps.IsVisible = false;
                    btnAddLamps.IsEnabled = false;
                    btnAddLamps.Opacity = 0.1;
                    lblAddLamps.IsVisible = false;
                    lblAddLamps.IsEnabled = false;
                    lblAddLamps.Opacity = 0.1;
                    BoxAddLamps.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Dims the remove controls but leaves their visibility as it is.
        /// </summary>
        private void DisableBtnRemoveControl()
        {
            try
            {
                btnRemoveLamps.IsEnabled = false;
                btnRemoveLamps.Opacity = 0.1;
                lblRemoveLamps.IsEnabled = false;
                lblRemoveLamps.Opacity = 0.1;
                BoxRemoveLamps.IsEnabled = false;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// popola la lista degli elementi selezionati in caso di rete precedentemente configurata
        /// </summary>
        private void AddLampAlreadyConfigured()
        {
            try
            {
                foreach (LampDetails OrgLamp in SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (OrgLamp.IsAlexaManagement)
                    {
                        App.lstItemsSelected.Add(OrgLamp);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // File configurazione Alexa e server
        /// <summary>
        /// Salva il file di configurazione Alexa nel disco
        /// </summary>
        /// <returns></returns>
        private async Task<bool> SaveAlexaConfigurationFileOnLocal()
        {
            // The file is named after the network id plus ".txt" in application data (network 42
            // gives "42.txt"), so each network has one configuration file that a new save
            // replaces.
            FileManager fManager = new FileManager();
            try
            {
                FileConfigurazioneAlexa = CreateAlexaConfigurationFile();
                await fManager.SaveTextAsync(FileConfigurazioneAlexa, FolderType.ApplicationData, SelectedNetwork.IDNetwork + ".txt", false);
                // Success is judged by whether the file exists after the write, not by the write
                // call; any exception also gives false.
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
            catch (Exception)
            {
                fManager = null;
                return false;
            }
        }
        /// <summary>
        /// crea il file di configurazione da salvare sul db
        /// </summary>
        /// <returns></returns>
        private string CreateAlexaConfigurationFile()
        {
            try
            {
                List<AlexaDeviceConfigurationString> AlexDevConfigurationList = new List<AlexaDeviceConfigurationString>();

                foreach (LampDetails OrgLamp in SelectedNetwork.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (OrgLamp.IsAlexaManagement)
                    {
                        AlexaDeviceConfigurationString AlexDevconfiguration1 = new AlexaDeviceConfigurationString();
                        // Only driver 0 is read, so the lamp's endpoint and capabilities come from
                        // its first driver.
                        AlexDevconfiguration1.endpoint_id = OrgLamp.ListLampDrivers[0].BllAddress;
                        AlexDevconfiguration1.friendly_name = OrgLamp.LampName;
                        // Type decides capabilities: W and TW get power and brightness, RGB and
                        // RGBW also get color; for a lamp "Desk" of type RGB the entry is
                        // {"endpoint_id": its address, "friendly_name":"Desk",
                        // "capabilities":["power","brightness","color"]}. Other types leave
                        // capabilities unassigned.
                        if (OrgLamp.ListLampDrivers[0].BllDeviceType == "W")
                        {
                            AlexDevconfiguration1.capabilities = new string[] { "power", "brightness" };
                        }
                        else if (OrgLamp.ListLampDrivers[0].BllDeviceType == "TW")
                        {
                            AlexDevconfiguration1.capabilities = new string[] { "power", "brightness" };
                        }
                        else if (OrgLamp.ListLampDrivers[0].BllDeviceType == "RGB")
                        {
                            AlexDevconfiguration1.capabilities = new string[] { "power", "brightness", "color" };
                        }
                        else if (OrgLamp.ListLampDrivers[0].BllDeviceType == "RGBW")
                        {
                            AlexDevconfiguration1.capabilities = new string[] { "power", "brightness", "color" };
                        }

                        AlexDevConfigurationList.Add(AlexDevconfiguration1);
                    }
                }

                AlexaDeviceConfigurationString AlexDevconfiguration;
                // The all-lamps entry always has the same endpoint id and capabilities; only its
                // friendly name changes, Italian when the localized link code is "it", English
                // otherwise.
                if (AppResources.txtLocalizeLink == "it")
                {
                    AlexDevconfiguration = new AlexaDeviceConfigurationString();
                    AlexDevconfiguration.endpoint_id = "FFFF";
                    AlexDevconfiguration.friendly_name = "Tutte le lampade";
                    AlexDevconfiguration.capabilities = new string[] { "power", "brightness" };
                }
                else
                {
                    AlexDevconfiguration = new AlexaDeviceConfigurationString();
                    AlexDevconfiguration.endpoint_id = "FFFF";
                    AlexDevconfiguration.friendly_name = "All the lamps";
                    AlexDevconfiguration.capabilities = new string[] { "power", "brightness" };
                }

                AlexDevConfigurationList.Add(AlexDevconfiguration);
                return JsonConvert.SerializeObject(AlexDevConfigurationList);
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// salva il file di configurazione Alexa sul db
        /// </summary>
        private void UpdateAlexaConfigurationFileOnDatabase()
        {
            try
            {
                // chiamata servizio per trasferimento dati
                Guid reqId = Guid.NewGuid();
                // The id is registered before the call so a reply that arrives at once can still
                // be matched.
                lstIdRequest.Add(reqId.ToString(), "UpdateAlexaConfigurationOnDB");
                App.Settings.UpdateAlexaConfigurationOnDB(reqId, SelectedNetwork.IDNetwork, FileConfigurazioneAlexa);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// inserisce l'associazione unica utente-Skill-IpZeroTier Gateway
        /// </summary>
        private void UpdateAlexaConfAssociationWithGwIp()
        {
            try
            {
                // chiamata servizio per inserimento dati
                Guid reqId = Guid.NewGuid();
                lstIdRequest.Add(reqId.ToString(), "UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa");
                App.Settings.UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa(reqId, SelectedNetwork.IDNetwork, "aaaa", strMiniGwIpZeroTier);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// risposta ws UpdateAlexaConfigurationOnDB(IDNetwork, strJSON)
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageUpdateAlexaConfigurationOnDBEventResponse(object Response)
        {
            try
            {
                if (Response != null)
                {
                    string strResult = ReadXmlResults(Response.ToString());
                    //esito oparazione a buon fine
                    if (strResult == FileConfigurazioneAlexa)
                    {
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
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// risposta ws UpdateRelazioneUtenteSkillGatewayConfigurazioneAlexa()
        /// </summary>
        /// <param name="Response"></param>
        private async void ManageUpdateRelazioneUtenteSkillGatewayConfigurazioneAlexaEventResponse(object Response)
        {
            try
            {
                if (Response != null)
                {
                    Guid IdAssociazione = Guid.Empty;
                    //esito oparazione a buon fine
                    if (Guid.TryParse(ReadXmlResults(Response.ToString()), out IdAssociazione))
                    {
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
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Invia il file di configurazione Alexa sul server
        /// </summary>
        private void LoadAlexaConfigurationFileOnServer()
        {
            try
            {
                Guid reqId = Guid.NewGuid();
                lstIdRequest.Add(reqId.ToString(), "LoadAlexaConfigurationFileOnServer");
                App.Settings.LoadAlexaConfigurationFileOnServer(reqId, SelectedNetwork.IDNetwork + ".txt", FileConfigurazioneAlexa);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// legge la risposta xml da ws
        /// </summary>
        /// <param name="strXml"></param>
        /// <returns></returns>
        private string ReadXmlResults(string strXml)
        {
            try
            {
                string strResult = string.Empty;
                // Parsiamo il file XML di risposta dal ws
                if (strXml != null && strXml != "" && strXml != " ")
                {
                    using (XmlReader reader = XmlReader.Create(new StringReader(strXml)))
                    {
                        while (reader.Read())
                        {
                            // Only detect start elements.
                            if (reader.IsStartElement())
                            {
                                // Get element name and switch on it.
                                switch (reader.Name)
                                {
                                    case "AccountAlexa":
                                        // strResult = AccountAlexa registrato
                                        if (reader.Read())
                                        {
                                            strResult = reader.Value.Trim();
                                        }
                                        break;
                                    case "IDConfigurazioneAlexa":
                                        // strResult = IDConfigurazioneAlexa
                                        if (reader.Read())
                                        {
                                            strResult = reader.Value.Trim();
                                        }
                                        break;
                                    case "IDRelazioneUtenteSkillGatewayConfigurazioneAlexa":
                                        // strResult = IDRelazioneUtenteSkillGatewayConfigurazioneAlexa
                                        if (reader.Read())
                                        {
                                            strResult = reader.Value.Trim();
                                        }
                                        break;
                                    case "FileConfigurazioneAlexa":
                                        // strResult = File di configurazione stringa json
                                        if (reader.Read())
                                        {
                                            strResult = reader.Value.Trim();
                                        }
                                        break;
                                }
                            }
                        }
                    }
                }
                return strResult;
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// Salva le impostazioni dell'associazione Alexa
        /// </summary>
        /// <returns></returns>
        private async Task SaveAlexaNetworkConfiguration()
        {
            try
            {
                // Aggiorna stato
                SelectedNetwork.IsAlexaConfigured = true;

                // Aggiorna l'attuale configurazione del network
                UpdateNetworkConfigurationSting();

                // Salvataggio su disco dell'associazione Alexa
                await App.Settings.SaveCompressionConfigurationFile(SelectedNetwork.IDNetwork, SelectedNetwork.ConfigurationString);

                // Aggiorna refreshcloud del network se necessario
                if (App.CurrentUser.CloudEnabled)
                {
                    SelectedNetwork.CheckForCloudRefresh();
                }

                //salva on disk setting file app
                App.Settings.SaveListNetworks();

                // aggiorno variabili di stato dell'app per il salvataggio della configurazione della rete 
                // con lo stato delle associazioni Alexa/Google
                App.Settings.CheckIfRefreshcloud(SelectedNetwork.IDNetwork);
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Aggiorna la stringa di configurazione della rete
        /// </summary>
        private void UpdateNetworkConfigurationSting()
        {
            try
            {
                SelectedNetwork.UpdateConfigurationString();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Aggiorna la lista di apparecchi nel caso di cambio rete in fase di selezione
        /// apparecchi
        /// </summary>
        private async void UpdateViewModel()
        {
            try
            {
                // refresh delle lampade della rete all'atto di cambio rete in Disconnetti opzioni di menu
                MyDevicesList = new AlexaDevicesSelectionViewModel(SelectedNetwork, true, false);
                BindingContext = MyDevicesList;
                await Task.Delay(500);
                if (MyDevicesList.IsEmpty())
                {
                    lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                    lbl_UserMsg.IsVisible = true;
                    btnRemoveLamps.Opacity = 0.1;
                    btnRemoveLamps.IsEnabled = false;
                    lblRemoveLamps.Opacity = 0.1;
                    lblRemoveLamps.IsEnabled = false;
                    BoxRemoveLamps.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Alert is set back to null as soon as the push finishes, so the guard only blocks a
        /// second alert while the push is running.
        /// </summary>
        private async Task OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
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
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Does nothing while a loading popup is already tracked, so repeated calls do not stack
        /// popups.
        /// </summary>
        private async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);
                    await Navigation.PushPopupAsync(Loading);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Clears the field before popping, so a second close call made while the pop is running
        /// does nothing; the pop removes whichever popup is on top.
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                if (Loading != null)
                {
                    Loading = null;
                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
