/*
 * Drives the remote-control page that sets up a gateway's zerotier configuration when the user
 * turns a switch on. The switch handler connects and logs in over SSH, downloads the gateway's
 * zerotier file into local app data, rewrites its secret line, saves it back locally, and uploads
 * it again. It then counts mini gateways in the current network configuration and either sends a
 * Bluetooth status command to the single one, opens a selection popup when there are several, or
 * warns when there are none. A selection popup or a choice popup reports back through
 * App.EndOperation, which the page listens to only while visible. Loading and alert popups are
 * tracked in fields so that only one of each is pushed at a time.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class RemoteControlPage : ContentPage
	{
        #region Variables
        /// <summary>
        /// Alert is non-null only while an alert push is awaiting, because OpenAlertPopup clears it
        /// as soon as the push completes.
        /// </summary>
        AlertPopup Alert;
        LoadingPopupPage LoadingPopup;
        MiniGatewaySelectionPopup MiniGwSelectionPopup;
        FileManager fManager;


        /// <summary>
        /// Lamp picked from a selection popup; the choice-popup branch of App_EndOperation reads
        /// its first driver's address, so it must be set before an OK choice arrives.
        /// </summary>
        LampDetails LampSelected;
        #endregion

        #region 1. COSTRUTTORE --------------------------------------------------------------
        public RemoteControlPage()
        {
            // Must run before the next calls, which touch named XAML elements such as
            // FooterGridRow, NavigationBar and the label.
            InitializeComponent();

            //Nacondo la navigation Bar di deafualt perchè andremo a "ridisegnenarne" una personalizzata
            NavigationPage.SetHasNavigationBar(this, false);

            SetFooterGridRowHeight();
            SetNavBarProperty();

            lblEnableDisableRemoteControl.Text = AppResources.titleRemoteControl;

            // The SSH manager lives on App and is shared, so it is created only the first time any
            // page finds it missing.
            if (App.SshManager == null)
                App.SshManager = new sshManager();

            // fManager is always null in a fresh instance, so this always creates one.
            if (fManager == null)
                fManager = new FileManager();
        }
        #endregion

        #region 2. EVENTI PAGINA Overridde -------------------------------------------------
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // aggiunta eventi
            try
            {
                // Subscribing here and unsubscribing in OnDisappearing means popup results are
                // handled only while this page is on screen, and a page shown twice is not
                // subscribed twice.
                App.EndOperation += App_EndOperation;
            }
            catch (Exception ex)
            {
                string strErr = ex.Message;
            }
        }

        protected override void OnDisappearing()
        {
            // rimozione eventi
            try
            {
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception ex)
            {
                string strErr = ex.Message;
            }
            base.OnDisappearing();
        }
        #endregion

        #region 3. EVENTI --------------------------------------------------------------
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // A cast of null data gives null and is skipped; data of another type throws
                // InvalidCastException, which the catch swallows.
                if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if (((LampDetails)(e.Data)) != null)
                    {
                        // Assumes the lamp has at least one driver; with an empty driver list the
                        // index throws and the rest of this branch is skipped.
                        LampSelected = ((LampDetails)(e.Data));

                        //Stato Connessione Gateway attesa IP
                        await SetStaus(1, LampSelected.ListLampDrivers[0].BllAddress);
                        // Closes the loading popup before the success alert, so the alert is not
                        // under it.
                        await CloseLoadingPopup();

                        await OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtConnectionConfigurationCompleted, false, true);
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Only an OK answer opens the waiting popup; any other answer is ignored.
                    if (e.Data.ToString() == AppResources.txtOK)
                    {
                        MiniGwWaitingStatePopup Popup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, LampSelected.ListLampDrivers[0].BllAddress, false, true);
                        await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, Popup);                        
                        // Clearing the local only drops this reference; the popup stays on the
                        // popup stack.
                        Popup = null;
                    }
                }
            }
            catch (Exception ex)
            {
                var messaggioErrore = ex.Message;                
            }
        }
        #endregion

        #region 4. METODI --------------------------------------------------------------
        void SetFooterGridRowHeight()
        {
            try
            {
                if (Device.RuntimePlatform == Device.Android)
                {
                    // Android gets no footer space; every other platform falls through to the iOS
                    // model check.
                    this.FooterGridRow.Height = 0;
                }
                else
                {
                    switch (App.IosModel)
                    {
                        case App.ModelsIos.Iphone_X:
                            // Only the Iphone_X model gets a 20-unit footer row; every other model
                            // gets 0.
                            this.FooterGridRow.Height = 20;
                            break;
                        default:
                            this.FooterGridRow.Height = 0;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                var messaggioErrore = ex.Message;
            }
        }

        void SetNavBarProperty()
        {
            try
            {
                this.NavigationBar.Title = AppResources.titleRemoteControl;
                this.NavigationBar.IsTitleVisible = true;
                this.NavigationBar.IsHamburgerVisible = true;
                // An empty or null network name shows the error text as subtitle instead; if
                // CurrentConfiguration is missing, the exception stops here and the subtitle stays
                // unset.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                    this.NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                else
                    this.NavigationBar.Subtitle = AppResources.txtError_006;
            }
            catch (Exception ex)
            {
                var messaggioErrore = ex.Message;
            }
        }

        async void swEnableDisable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // PropertyChanged fires for every switch property (size, place, ...), so this check
                // starts the flow only when IsToggled turns on; switching off does nothing here.
                if (e.PropertyName == Switch.IsToggledProperty.PropertyName && swEnableDisable.IsToggled)
                {
                    //Apertura popUp
                    await OpenLoadingPopup(AppResources.txtConnectingToGateway);

                    // Each later step runs only when the earlier one succeeded; every failure
                    // shows one alert naming the failed step, then the loading popup is closed at
                    // the end.
                    bool bReturn = await ConnectAndLoginToGateway();

                    if (bReturn)
                    {
                        string strFilezerotier = await DownloadFile();

                        // An empty string is the failure signal for both the download and the
                        // parse below.
                        if (strFilezerotier != "")
                        {
                            string strNewFilezerotier = ParseZeroTierFile(strFilezerotier);
                            if (strNewFilezerotier != "")
                            {
                                // Save failures are swallowed, so the upload that follows may send
                                // a stale or missing local file.
                                await RemoveLocalZeroTierFileAndSaveNew(strNewFilezerotier);

                                if (await UploadOnGatewayNewFileZeroTier())
                                {
                                    // CountMiniGw walks the whole network list again on each of
                                    // these three checks.
                                    if (CountMiniGw() == 1)
                                    {
                                        // GetMiniGw returns the first lamp with a matching driver,
                                        // the same one the count found.
                                        await SetStaus(1, GetMiniGw().ListLampDrivers[0].BllAddress);
                                        await CloseLoadingPopup();

                                        await OpenAlertPopup(AppResources.txtOperationComplete, AppResources.txtConnectionConfigurationCompleted, false, true);
                                    }
                                    else if (CountMiniGw() > 1)
                                    {
                                        // The field is non-null only while the push is awaiting,
                                        // so this guard blocks a second selection popup during
                                        // that time.
                                        if (MiniGwSelectionPopup == null)
                                        {
                                            MiniGwSelectionPopup = new MiniGatewaySelectionPopup("title", false);
                                            await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, MiniGwSelectionPopup);
                                            MiniGwSelectionPopup = null;
                                        }
                                    }
                                    else if (CountMiniGw() == 0)
                                    {
                                        // This alert and the error alerts open on top of the
                                        // loading popup, which CloseLoadingPopup below then
                                        // removes on its own.
                                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoMiniGwInTheNetwork);
                                    }
                                }
                                else
                                {
                                    await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUploadingZeroTierFileToGw);
                                }
                            }
                            else
                            {
                                await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorParsingZeroTierFile);
                            }
                        }
                        else
                        {
                            await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDownloadingZeroTierFileFromGw);
                        }
                    }
                    else
                    {
                        await OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingToGw);
                    }

                    //Chiudo PopUp
                    await CloseLoadingPopup();
                }
            }
            catch (Exception ex)
            {
                var messaggioErrore = ex.Message;
                // Ensures the loading popup is not left open when an exception escapes the flow.
                await CloseLoadingPopup();
            }
        }

        //Metodi Operativi
        async Task<bool> ConnectAndLoginToGateway()
        {
            try
            {
                //Connessione
                bool bReturn = await App.SshManager.Connect1(App.Settings.IPAddressNewGateway);
                if (bReturn)
                {
                    // Connect1, Connect, Login1 and Login run in that order, each only if every
                    // earlier call returned true; any exception gives false.
                    bReturn = await App.SshManager.Connect(App.Settings.IPAddressNewGateway);
                }
                //Login
                if (bReturn)
                {
                    bReturn = await App.SshManager.Login1(App.Settings.UserGw, App.Settings.PasswordGw);
                    if (bReturn)
                        bReturn = await App.SshManager.Login(App.Settings.UserGw, App.Settings.PasswordGw);
                }

                if (bReturn)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return false;
            }
        }

        async Task<string> DownloadFile()
        {
            try
            {
                string strFileZeroTier = "";

                //Download file zerotier
                await App.SshManager.DownloadFile("zerotier", "/etc/config/", FolderType.ApplicationData);
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    strFileZeroTier = fManager.LoadText("zerotier", FolderType.ApplicationData);
                }

                return strFileZeroTier;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return "";
            }
        }

        string ParseZeroTierFile(string strFileZeroTier)
        {
            try
            {
                string strNewFilezerotier = "";
                // Example: "a\n\toption secret 'x'\n" splits into ["a", "\toption secret 'x'",
                // ""].
                string[] strRes = strFileZeroTier.Split('\n');

                for (int i = 0; i < strRes.Length; i++)
                {
                    if (strRes[i] != "")
                    {
                        // Any line containing this text is replaced whole by a tab-indented line
                        // with the value 'generate', so the example becomes "a\n\toption secret
                        // 'generate'\n".
                        if (strRes[i].Contains("option secret"))
                            strRes[i] = "\toption secret 'generate'";
                    }

                    // The last split segment is never appended, so text without a trailing newline
                    // loses its final line; single-line text with no newline yields "", which the
                    // caller treats as a parse error.
                    if (i != (strRes.Length - 1))
                        strNewFilezerotier = strNewFilezerotier + strRes[i] + "\n";
                }

                return strNewFilezerotier;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return "";
            }
        }

        async Task RemoveLocalZeroTierFileAndSaveNew(string strNewFileZeroTier)
        {
            try
            {
                // Deleting first leaves only the rewritten text under the name "zerotier" that
                // UploadOnGatewayNewFileZeroTier sends.
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    fManager.Deletefile("zerotier", FolderType.ApplicationData);
                }

                await fManager.SaveTextAsync(strNewFileZeroTier, FolderType.ApplicationData, "zerotier", false);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        async Task<bool> UploadOnGatewayNewFileZeroTier()
        {
            try
            {
                //Upload del file zerotier sul Gateway
                bool bRet = await App.SshManager.UploadFile(FolderType.ApplicationData, "/etc/config/zerotier", "/etc/config/", "zerotier");
                if (bRet == true)
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return false;
            }
        }

        int CountMiniGw()
        {
            try
            {
                int iCount = 0;
                // Counts matching drivers, not lamps: a lamp with two drivers whose BllSName
                // contains "MGW" counts as 2, so the single-gateway branch needs exactly one such
                // driver.
                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ldd in ld.ListLampDrivers)
                    {
                        if (ldd.BllSName.Contains("MGW"))
                        {
                            iCount++;
                        }
                    }
                }

                return iCount;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return 0;
            }
        }

        LampDetails GetMiniGw()
        {
            try
            {
                // Same match rule as CountMiniGw; returns null when none match or on any
                // exception.
                foreach (LampDetails ld in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ldd in ld.ListLampDrivers)
                    {
                        if (ldd.BllSName.Contains("MGW"))
                        {
                            return ld;
                        }
                    }
                }

                return null;
            }
            catch (Exception ex)
            {
                var message = ex.Message;
                return null;
            }
        }

        async Task SetStaus(int Stato, string strBLLAddress)
        {
            try
            {
                string strParametri;
                string operationCode = "SMS ";
                string strSeriale = "LN";
                string strWi = "WI";
                string strWiStato = "4920000";

                // Plain concatenation: for address "ABC" and Stato 1 the command is "SMS
                // LNABCWI49200001".
                strParametri = operationCode + strSeriale + strBLLAddress + strWi + strWiStato + Stato;
                await App.Bluetooth.SendCommand(strParametri, true);
                // Waits 200 ms after sending, so any step that follows starts after this pause.
                await Task.Delay(200);
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }
        #endregion

        #region PopUp
        async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                // A loading popup already open is kept and the new text is not applied to it.
                if (LoadingPopup == null)
                {
                    if (strText != "")
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText);  //Popup attesa connessione Gateway
                    else
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "");  //Popup attesa connessione Gateway

                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, LoadingPopup);                   
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        async Task CloseLoadingPopup()
        {
            try
            {
                if (LoadingPopup != null)
                {                    
                    // Removes LoadingPopup itself, so an alert or selection popup pushed on top of
                    // it stays open.
                    await Rg.Plugins.Popup.Extensions.NavigationExtension.RemovePopupPageAsync(Navigation, LoadingPopup);
                    // Clearing the field lets a later OpenLoadingPopup push a new one and makes
                    // repeated close calls do nothing.
                    LoadingPopup = null;                
                }

            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }
        
        async Task OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                // Only one alert at a time; while Alert is being pushed, later alerts are dropped
                // silently.
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue);  //Popup Allert
                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, Alert);
                    // Cleared right after the push, not when the alert is dismissed, so another
                    // alert can be pushed while this one is still visible.
                    Alert = null;
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }

        async Task CloseAlertPopup()
        {
            try
            {
                if (Alert != null)
                {
                    // Pops the top popup of the stack, which is not necessarily the alert.
                    Alert = null;
                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
                }
            }
            catch (Exception ex)
            {
                var message = ex.Message;
            }
        }
        #endregion
    }
}
