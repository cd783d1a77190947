/*
 * Shows the user's networks and runs network creation and deletion as a chain of popups. Each
 * popup or background step ends by raising App.EndOperation, and App_EndOperation switches on the
 * event type to start the next step, so it must stay subscribed while the page is visible.
 * Creation asks for a name, and for local users also a password. AddNetwork then builds an XML
 * configuration holding sixteen random keys from CreateTemplateFileConfig, saves it, makes it
 * current and opens the scan page. Deletion runs from selection to confirm, password check and
 * cloud removal request, and ends with a completion event that marks the network and reloads the
 * list.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.NetworkInfo;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkList : ContentPage
    {
        #region Private Members
        /// <summary>
        /// View model bound to the page. It is replaced with a fresh instance whenever the network
        /// list may have changed, and the list height is recomputed from its count each time.
        /// </summary>
        NetworkListViewModel MyNetworkList;
        /// <summary>
        /// Network picked for deletion. It is kept across the confirm and password popups because
        /// their events carry only the user's answer, and it is cleared when deletion is refused or
        /// the password is wrong.
        /// </summary>
        NetworkInfo SelectedNetwork;
        /// <summary>
        /// Also acts as a guard in AddNetwork, where an error alert is pushed only while this is
        /// null.
        /// </summary>
        AlertPopup Alert;
        InputPopup Popup;
        InputPopupPassword PopupPsw;
        /// <summary>
        /// Loading popup. App_EndOperation removes it before handling any event, so one pushed
        /// before a long operation is closed by that operation's completion event.
        /// </summary>
        LoadingPopupPage WaitingPage = null;
        /// <summary>
        /// Non-null while the delete confirmation is on screen, so repeated selections cannot stack
        /// a second one. It is reset when the EventChoosePopup answer arrives.
        /// </summary>
        AlertChoosePopup AlertChoose = null;
        /// <summary>
        /// Name from the first input popup. It is kept until the password answer arrives and is
        /// read by AddNetwork.
        /// </summary>
        string strNewNwkName;
        /// <summary>
        /// Tells the EventInputPopup branch which question the input popup answered: false means a
        /// network name, true means the local user's password.
        /// </summary>
        bool isPasswdSet = false;
        Dictionary<String, string> lstIdRequest;
        public XmlParse Parse = new XmlParse();
        #endregion


        #region Constructor

        public NetworkList()
        {
            InitializeComponent();

            // The system bar is hidden because the page draws its own NavigationBar control.
            NavigationPage.SetHasNavigationBar(this, false);

            // The footer gets 20 units of spacing only on non-Android devices whose model is
            // Iphone_X. Every other device gets 0.
            if (Device.RuntimePlatform == "Android")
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



            NavigationBar.Title = AppResources.titleNetworks;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = false;
            NavigationBar.IsHamburgerVisible = true;
            NavigationBar.IsCancelVisible = false;

            // Demo and Premium users get the add button and a fixed BLE password. Local users have
            // that password cleared, and other user types are left unchanged.
            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Demo) || (App.CurrentUser.Usertype == AppUser.Typeusr.Premium))
            {
                NavigationBar.IsAddVisible = true;
                App.Settings.BleStaticPassword = @"STATIC_PASSWORD_PLACEHOLDER";
            }
            else if (App.CurrentUser.Usertype == AppUser.Typeusr.Local)
            {
                App.Settings.BleStaticPassword = "";
            }
        }

        #endregion

        #region Override Events Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {

                // Rebuilt on every appearance so that networks changed on other pages show up
                // here.
                MyNetworkList = new NetworkListViewModel();


                // The list is sized to its rows. For example, a row height of 50 with 4 networks
                // requests a height of 200.
                listNetwork.HeightRequest = (int)ListViewRowHeight * MyNetworkList.NetworksAvaiable.Count();

                BindingContext = MyNetworkList;

                // Subscribed here and removed in OnDisappearing. This pairing keeps a single
                // subscription while the page is shown; otherwise the handler would run once more
                // for each earlier appearance.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;


                if ((App.CurrentUser.Usertype == AppUser.Typeusr.Demo) || (App.CurrentUser.Usertype == AppUser.Typeusr.Premium))
                {
                    if (App.CurrentUser.CloudEnabled == true)
                    {
                        // The empty-list message is shown only to cloud-enabled Demo and Premium
                        // users.
                        if (MyNetworkList.IsEmpty())
                        {
                            lbl_UserMsg.IsVisible = true;
                            lbl_UserMsg.Text = AppResources.txtNoNetworkAvailable;
                        }
                        else
                        {
                            lbl_UserMsg.IsVisible = false;
                        }
                    }
                   
                  

                }
                else if (App.CurrentUser.Usertype == AppUser.Typeusr.Local)
                {
                    if (App.CurrentUser.CloudEnabled == false)
                    {
                        // A local, non-cloud user with no networks is asked for a name at once,
                        // which starts creation.
                        if (App.Networks.ListNetwork.Count == 0)
                        {
                            ShowPopup(AppResources.txtNewNwk2, AppResources.txtNewNwkName2);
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
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
                // Closes any popups still open so they do not outlive the page.
                ClosePopup();
            }
            catch (Exception ex)
            {

            }
            base.OnDisappearing();
        }

        #endregion


        #region Events Handler

        /// <summary>
        /// Single dispatcher for every App.EndOperation event. It closes the loading popup, then
        /// acts on e.Type, with e.Data carrying the payload for that type. It is async void, so its
        /// awaits do not block the caller.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            if (WaitingPage != null)
            {
                await Navigation.RemovePopupPageAsync(WaitingPage, true);
                WaitingPage = null;
            }




            // This check stands apart from the else-if chain below. The chain still runs, but
            // because each test compares a different event type, at most one branch acts per
            // event.
            if (e.Type == App.EnumEventType.receivenewlistnetwork)
            {
                MyNetworkList = new NetworkListViewModel();

                listNetwork.HeightRequest = (int)ListViewRowHeight * MyNetworkList.NetworksAvaiable.Count();
                BindingContext = MyNetworkList;

                if ((App.CurrentUser.Usertype == AppUser.Typeusr.Demo) || (App.CurrentUser.Usertype == AppUser.Typeusr.Premium))
                {
                    if (MyNetworkList.IsEmpty())
                    {
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoNetworkAvailable;
                    }
                    else
                    {
                        lbl_UserMsg.IsVisible = false;
                    }
                }
                else
                {
                    // For user types other than Demo and Premium, open popups such as the name
                    // prompt are closed once the new list arrives.
                    ClosePopup();
                }


            }



            if (e.Type == App.EnumEventType.EventTouchItem)
            {
                // Before the dashboard opens, each device in the adapter's connected list is
                // disconnected in turn, awaiting each one.
                if ((App.Bluetooth != null) && (App.Bluetooth.ConnectedDevice != null))
                {
                    for (int i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
                    {
                        await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]);
                    }
                }
                await Navigation.PushAsync(new DashboardMultipleTilesPage());
            }
            else if (e.Type == App.EnumEventType.EventSelectedItem)
            {
                if ((NetworkInfo)e.Data != null)
                {
                    SelectedNetwork = (NetworkInfo)e.Data;
                    // The stored configuration is parsed into SelectedNetwork so its lamps can be
                    // counted. If parsing returns false, nothing further happens.
                    if (Parse.ReadXmlResults(SelectedNetwork.ConfigurationString, SelectedNetwork))
                    {
                        // A network that still has lamps cannot be deleted here. The alert names
                        // the scan list page, and the selection is dropped.
                        if (SelectedNetwork.AppBllNetworkDetails.ListNwkLamps.Count > 0)
                        {
                            AlertPopup myAlert = new AlertPopup(AppResources.txtAttention, AppResources.txtDeleteNwkDisabled + "'"+AppResources.titleScanList+"'.", false, false);
                            await Navigation.PushPopupAsync(myAlert, true);
                            SelectedNetwork = null;
                        }

                        else
                        {
                            // The confirmation is pushed only when none is already showing.
                            if (AlertChoose == null)
                            {
                                AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelNwk), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                                await Navigation.PushPopupAsync(AlertChoose, true);
                            }
                        }

                    }
                }
            }
            else if (e.Type == App.EnumEventType.EventPasswordPopup)
            {
                if ((String)e.Data != null)
                {

                    // The typed text is compared with the stored user password. A match sends the
                    // removal request through DeleteNetwork, and its completion is handled below
                    // under EventRemoveUserNetwork.
                    if (App.CurrentUser.pwd == (string)e.Data)
                    {
                        DeleteNetwork(SelectedNetwork.IDNetwork);
                    }
                    else
                    {
                        SelectedNetwork = null;
                        AlertPopup myAlert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadPassword, false, false);
                        await Navigation.PushPopupAsync(myAlert, true);
                    }

                }
            }
            else if (e.Type == App.EnumEventType.EventChoosePopup)
            {
                // Cleared for any answer, including cancel, so the next selection can ask again.
                AlertChoose = null;
                if ((String)e.Data != null)
                {
                    // Only the confirm text continues to the password check. Any other answer ends
                    // deletion with SelectedNetwork still set.
                    if ((String)e.Data == AppResources.txtConfirm)
                    {
                        ConfirmPasswordPopup myPopup = new ConfirmPasswordPopup(AppResources.txtAttention, AppResources.txtTitleConfirmPassword);
                        await Navigation.PushPopupAsync(myPopup, true);
                    }
                }

            }
            else if (e.Type == App.EnumEventType.EventInputPopup)
            {
                if ((String)e.Data != null)
                {
                    // First answer of the two-step flow: the network name.
                    if (isPasswdSet == false)
                    {
                        strNewNwkName = (String)e.Data;
                        // An empty name reopens the name prompt instead of creating anything.
                        if (strNewNwkName != "")
                        {
                            // Local users must set a password before the network is created. Every
                            // other user type goes straight to AddNetwork.
                            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && (strNewNwkName != ""))
                            {
                                PopupPsw = new InputPopupPassword(AppResources.txtNewNwkPasswd, AppResources.txtPassDefault, false);
                                await Navigation.PushPopupAsync(PopupPsw, true);
                                isPasswdSet = true;
                            }
                            else
                            {
                                AddNetwork();
                            }
                        }
                        else
                        {
                            ShowPopup(AppResources.txtNewNwk2, AppResources.txtNewNwkName2);
                        }

                    }
                    else
                    {
                        // The password is answered: the next input popup asks for a network name again.
                        isPasswdSet = false;
                        // An empty password stores a built-in default, saves the credentials and
                        // creates the network.
                        if (((String)e.Data) == "")
                        {
                            App.CurrentUser.pwd = "STATIC_PASSWORD_PLACEHOLDER";
                            App.Settings.SaveCredentials();
                            AddNetwork();
                        }
                        else if (e.Data.ToString().Length > 10)
                        {
                            // Passwords longer than 10 characters are refused and no network is
                            // created. Because isPasswdSet is already false, the next input answer
                            // is read as a name.
                            Alert = new AlertPopup(AppResources.txtAlert, AppResources.txtMaxTenChar, false, true);
                            await Navigation.PushPopupAsync(Alert, true);
                        }
                        else
                        {
                            // A password of 1 to 10 characters is stored and saved before the
                            // network is created.
                            App.CurrentUser.pwd = (String)e.Data;
                            App.Settings.SaveCredentials();
                            AddNetwork();
                        }
                    }


                }
            }
            else if (e.Type == App.EnumEventType.EventMenuPopup)
            {
                // The chosen menu text is compared with the two option texts offered by the add
                // button handler.
                string str1 = (string)e.Data;
                if (str1 == AppResources.txtImportFromLocalUser)
                {
                    // After the import, the list is rebuilt and resized the same way as in
                    // OnAppearing.
                    App.Settings.ImportNetworkFromLocalUser();
                    MyNetworkList = new NetworkListViewModel();
                    listNetwork.HeightRequest = (int)ListViewRowHeight * MyNetworkList.NetworksAvaiable.Count();
                    this.BindingContext = MyNetworkList;
                }
                if (str1 == AppResources.txtCreateNewNetwork)
                {
                    ShowPopup(AppResources.txtNewNwk, AppResources.txtNewNwkName);
                }
            }
            else if (e.Type == App.EnumEventType.EventRemoveUserNetwork)
            {
                // Only the OperationComplete status acts here. Other statuses only close the
                // loading popup, which was done at the top.
                if (((int)e.Data) == (int)EnumRemoveUserNetwork.OperationComplete)
                {
                    // The matching network is marked with IDParent "Deleted" rather than removed
                    // from the list. The loop stops at the first ID match.
                    foreach (NetworkInfo network in App.Networks.ListNetwork)
                    {
                        if (SelectedNetwork.IDNetwork ==network.IDNetwork)
                        {
                            network.IDParent = @"Deleted";
                            break;
                        }
                    }
                    // If the deleted network was the current configuration, the current one is
                    // replaced with an empty NetworkInfo.
                    if (SelectedNetwork.IDNetwork == App.CurrentConfiguration.IDNetwork)
                    {
                        App.CurrentConfiguration = new NetworkInfo();
                    }

                    // The list is saved and then reloaded, so App.Networks is rebuilt from the
                    // saved state before the view model reads it.
                    App.Settings.SaveListNetworks();
                    App.Settings.LoadListNetwork();
                    MyNetworkList = new NetworkListViewModel();
                    listNetwork.HeightRequest = (int)ListViewRowHeight * MyNetworkList.NetworksAvaiable.Count();
                    BindingContext = MyNetworkList;
                    AlertPopup myAlert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtNetworkDeleted, false);
                    await Navigation.PushPopupAsync(myAlert, true);
                }
            }
        }


        /// <summary>
        /// Add button handler. It offers a two-item menu when importing is possible; otherwise it
        /// goes straight to the name prompt.
        /// </summary>
        private async void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            try
            {
                if (App.Settings.CheckEnableImportNwk())
                {
                    List<string> lstMenuOption = new List<string>();
                    lstMenuOption.Add(AppResources.txtImportFromLocalUser);
                    lstMenuOption.Add(AppResources.txtCreateNewNetwork);

                    OptionsMenuPopup myPopup = new OptionsMenuPopup(lstMenuOption, AppResources.txtOptions, AppResources.txtCancel);
                    await Navigation.PushPopupAsync(myPopup, true);
                }
                else
                {
                    ShowPopup(AppResources.txtNewNwk, AppResources.txtNewNwkName);
                }
                
            }
            catch (Exception ex)
            {
            }
        }
        #endregion


        #region Private Methods
        /// <summary>
        /// Shows the loading popup unless one is already up, then asks the settings layer to remove
        /// the network for the current user. The popup stays until the next EndOperation event
        /// closes it.
        /// </summary>
        private async void DeleteNetwork(string IdNetwork) {
            try
            {
                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(false);
                    await Navigation.PushPopupAsync(WaitingPage, true);
                }

                // REMOVE NETWORK FROM CLOUD SERVER
                Guid idRequest = new Guid();
                // The result is not returned here. The page reacts to it in App_EndOperation under
                // EventRemoveUserNetwork.
                App.Settings.RemoveNetworkforUser(idRequest, App.CurrentUser, IdNetwork);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Resets isPasswdSet so the answer is read as a name, which makes every name prompt
        /// restart the two-step flow. Nothing is shown when the user is not logged in.
        /// </summary>
        private async void ShowPopup(string title, string msg)
        {
            try
            {
                isPasswdSet = false;
                if (App.CurrentUser.IsLogged)
                {
                    Popup = new InputPopup(title, msg, false);
                    await Navigation.PushPopupAsync(Popup, true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Pops every open popup, ignoring errors. Because it is async void, callers continue
        /// without waiting for the pops to finish.
        /// </summary>
        private async void ClosePopup()
        {
            try
            {

                await Navigation.PopAllPopupAsync(true);
            }
            catch (Exception ex)
            {

            }
        }




        /// <summary>
        /// Validates the pending name, rejects duplicates, then creates, saves and activates the
        /// network and opens the scan page. All exceptions are swallowed.
        /// </summary>
        private async void AddNetwork()
        {
            try
            {
                // Names of 1 to 25 characters pass. For example, a 26-character name goes to the
                // alert at the bottom.
                if ((strNewNwkName != null) && (strNewNwkName != "") && strNewNwkName.Length <= 25)
                {
                    
                    // Names must be unique across App.Networks, compared by NetworkName.
                    if(App.Networks.ExistNetworkinList(strNewNwkName, lstNetworkinfo.searchtype.NetworkName))
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadNwkName, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            // Cleared right after the push so that a later error can show again.
                            Alert = null;
                            return;
                        }
                    }
                    else
                    {
                        // The loading popup covers key generation, which takes at least 16 × 50
                        // ms.
                        WaitingPage = new LoadingPopupPage(false);
                        await Navigation.PushPopupAsync(WaitingPage, true);


                        NetworkInfo network = new NetworkInfo();
                        // A new GUID string becomes the ID. The icon and colour are fixed
                        // defaults.
                        network.IDNetwork = Guid.NewGuid().ToString();
                        network.NetworkName = strNewNwkName;
                        network.Icon = "Network.png";
                        network.BackgroundColor = Color.FromHex("#2AB200");


                        // The template is built before Add, so the entry added to the list already
                        // carries its configuration.
                        string strTemplateConfigurationString = await CreateTemplateFileConfig(network.NetworkName);
                        network.PermissionType = Typeusr.Owner;
                        network.ConfigurationString = strTemplateConfigurationString;
                        App.Networks.Add(network);

                        network.CloudEnabled = App.CurrentUser.CloudEnabled;

                        // The steps run in order: the list is saved, the configuration file is
                        // saved under the new ID, and then that ID is made current. The cloud
                        // refresh and parsing that follow act on App.CurrentConfiguration.
                        App.Settings.SaveListNetworks();
                        await App.Settings.SaveCompressionConfigurationFile(network.IDNetwork, network.ConfigurationString);
                        App.Settings.SetCurrentConfiguration(network.IDNetwork, true, "");
                        if (App.CurrentUser.CloudEnabled == true)
                        {
                            App.CurrentConfiguration.CheckForCloudRefresh();
                        }
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                        if (App.CurrentConfiguration != null)
                        {
                            // Parsing fills the current configuration's details before the scan
                            // page opens.
                            Parse.ReadXmlResults(App.CurrentConfiguration.ConfigurationString, App.CurrentConfiguration);
                        }

                        NavigationBar.IsAddVisible = true;
                        // The loading popup is removed directly here before the scan page is
                        // pushed; this path does not wait for an EndOperation event.
                        await Navigation.RemovePopupPageAsync(WaitingPage, true);
                        await Navigation.PushAsync(new DeviceScanListPage());
                        return;
                    }

                }
                else if (Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadNwkName, false, false);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }


            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the starting XML configuration for a new network: the name, sixteen fresh keys,
        /// sixteen empty group names, a broadcast flag and an empty lamp list. Any exception
        /// returns "", which AddNetwork would store as the configuration.
        /// </summary>
        public async Task<String> CreateTemplateFileConfig(string strNameNwk)
        {
            try
            {
                // Only the name passes through Parse.CorrectXmlOnCreate. The keys and fixed
                // elements are inserted as they are.
                string strNameNwkSupport = Parse.CorrectXmlOnCreate(strNameNwk);

                // The sixteen keys are generated one after another. Each call waits at least 50
                // ms, so this part takes at least 800 ms.
                string key01 = await GetNewSecutiryKey();
                string key02 = await GetNewSecutiryKey();
                string key03 = await GetNewSecutiryKey();
                string key04 = await GetNewSecutiryKey();
                string key05 = await GetNewSecutiryKey();
                string key06 = await GetNewSecutiryKey();
                string key07 = await GetNewSecutiryKey();
                string key08 = await GetNewSecutiryKey();
                string key09 = await GetNewSecutiryKey();
                string key10 = await GetNewSecutiryKey();
                string key11 = await GetNewSecutiryKey();
                string key12 = await GetNewSecutiryKey();
                string key13 = await GetNewSecutiryKey();
                string key14 = await GetNewSecutiryKey();
                string key15 = await GetNewSecutiryKey();
                string key16 = await GetNewSecutiryKey();

                string strTemplateConfigurationString = @"<?xml version=""1.0"" encoding=""UTF-8""?>";
                strTemplateConfigurationString += @"<root version =""BLL_1.0.0"" xmlns:bll=""www.bluelightlink.com/"" xmlns:cloud=""www.srv.lighting.example"">";

                strTemplateConfigurationString += @"<cloud:network>";


                strTemplateConfigurationString += @"<cloud:networkname>" + strNameNwkSupport + "</cloud:networkname>";
                // Key N goes into element bllkeyN, for N from 1 to 16.
                strTemplateConfigurationString += @"<bll:bllkey1>" + key01 + "</bll:bllkey1>";
                strTemplateConfigurationString += @"<bll:bllkey2>" + key02 + "</bll:bllkey2>";
                strTemplateConfigurationString += @"<bll:bllkey3>" + key03 + "</bll:bllkey3>";
                strTemplateConfigurationString += @"<bll:bllkey4>" + key04 + "</bll:bllkey4>";
                strTemplateConfigurationString += @"<bll:bllkey5>" + key05 + "</bll:bllkey5>";
                strTemplateConfigurationString += @"<bll:bllkey6>" + key06 + "</bll:bllkey6>";
                strTemplateConfigurationString += @"<bll:bllkey7>" + key07 + "</bll:bllkey7>";
                strTemplateConfigurationString += @"<bll:bllkey8>" + key08 + "</bll:bllkey8>";
                strTemplateConfigurationString += @"<bll:bllkey9>" + key09 + "</bll:bllkey9>";
                strTemplateConfigurationString += @"<bll:bllkey10>" + key10 + "</bll:bllkey10>";
                strTemplateConfigurationString += @"<bll:bllkey11>" + key11 + "</bll:bllkey11>";
                strTemplateConfigurationString += @"<bll:bllkey12>" + key12 + "</bll:bllkey12>";
                strTemplateConfigurationString += @"<bll:bllkey13>" + key13 + "</bll:bllkey13>";
                strTemplateConfigurationString += @"<bll:bllkey14>" + key14 + "</bll:bllkey14>";
                strTemplateConfigurationString += @"<bll:bllkey15>" + key15 + "</bll:bllkey15>";
                strTemplateConfigurationString += @"<bll:bllkey16>" + key16 + "</bll:bllkey16>";

                
                // Sixteen empty group-name elements follow, suffixed with the hex digits 0 through
                // f.
                strTemplateConfigurationString += @"<cloud:groupname0></cloud:groupname0>";
                strTemplateConfigurationString += @"<cloud:groupname1></cloud:groupname1>";
                strTemplateConfigurationString += @"<cloud:groupname2></cloud:groupname2>";
                strTemplateConfigurationString += @"<cloud:groupname3></cloud:groupname3>";
                strTemplateConfigurationString += @"<cloud:groupname4></cloud:groupname4>";
                strTemplateConfigurationString += @"<cloud:groupname5></cloud:groupname5>";
                strTemplateConfigurationString += @"<cloud:groupname6></cloud:groupname6>";
                strTemplateConfigurationString += @"<cloud:groupname7></cloud:groupname7>";
                strTemplateConfigurationString += @"<cloud:groupname8></cloud:groupname8>";
                strTemplateConfigurationString += @"<cloud:groupname9></cloud:groupname9>";
                strTemplateConfigurationString += @"<cloud:groupnamea></cloud:groupnamea>";
                strTemplateConfigurationString += @"<cloud:groupnameb></cloud:groupnameb>";
                strTemplateConfigurationString += @"<cloud:groupnamec></cloud:groupnamec>";
                strTemplateConfigurationString += @"<cloud:groupnamed></cloud:groupnamed>";
                strTemplateConfigurationString += @"<cloud:groupnamee></cloud:groupnamee>";
                strTemplateConfigurationString += @"<cloud:groupnamef></cloud:groupnamef>";
                // Broadcast use starts at 1, and the lamps element is left empty for the scan page
                // to fill.
                strTemplateConfigurationString += @"<cloud:usebroadcast>1</cloud:usebroadcast>";

                strTemplateConfigurationString += @"</cloud:network>";

                strTemplateConfigurationString += @"<cloud:lamps></cloud:lamps>";


                strTemplateConfigurationString += @"</root>";

                return strTemplateConfigurationString;
            }
            catch (Exception)
            {
                return "";
            }
        }



        /// <summary>
        /// Returns a 16-character key made of random bytes from a fresh cryptographic generator,
        /// converted one to one into characters.
        /// </summary>
        private async Task<String> GetNewSecutiryKey()
        {
            try
            {
                Byte[] SecurityKey = new Byte[16];
                RandomNumberGenerator rnd = RandomNumberGenerator.Create();

                // Each key waits at least 50 ms here before drawing any bytes.
                await Task.Delay(50);

                for (int i = 0; i < SecurityKey.Length; i++)
                {
                    // Each byte falls in 33..125, because NextSecureInt excludes its max.
                    SecurityKey[i] = (Byte)NextSecureInt(rnd, 33, 126);
                    // The four listed byte values are each raised by one, so they never appear in
                    // the key text that CreateTemplateFileConfig inserts into XML as it is. The
                    // raised values stay at 63 or below, well inside the range.
                    if ((SecurityKey[i] == 60) || (SecurityKey[i] == 62) || (SecurityKey[i] == 34) || (SecurityKey[i] == 38))
                    {
                        SecurityKey[i] = ++SecurityKey[i];
                    }
                }

                return ConvertKeyToString(SecurityKey);

            }
            catch (Exception ex)
            {
                // On any failure, a fixed 16-character string is returned instead of random bytes.
                return "0123456789ABCDEF";
            }


        }

        /// <summary>
        /// Returns a value with min ≤ value &lt; max by rejection sampling. With min 33 and max
        /// 126, range is 93 and uint.MaxValue % 93 is 3, so limit is 4294967292. The four draws at
        /// or above it are redrawn, leaving every remainder 0..92 equally likely. For example, v =
        /// 100 gives 100 % 93 = 7, which returns 40. min must be less than max: equal bounds give a
        /// range of 0, and the modulo throws DivideByZeroException.
        /// </summary>
        private static int NextSecureInt(RandomNumberGenerator rng, int min, int max)
        {
            byte[] b = new byte[4];
            uint range = (uint)(max - min);
            uint limit = uint.MaxValue - (uint.MaxValue % range);
            uint v;
            do
            {
                rng.GetBytes(b);
                v = BitConverter.ToUInt32(b, 0);
            } while (v >= limit);
            return (int)(min + v % range);
        }

        /// <summary>
        /// Maps each byte to the char with the same code, so the string length equals the array
        /// length. For example, byte 65 becomes 'A'.
        /// </summary>
        public String ConvertKeyToString(byte[] Bytes)
        {
            char[] chars = new char[Bytes.Length];
            for (int i = 0; i < Bytes.Length; i++)
                chars[i] = Convert.ToChar(Bytes[i]);
            return new string(chars);
        }


        #endregion


    }
}
