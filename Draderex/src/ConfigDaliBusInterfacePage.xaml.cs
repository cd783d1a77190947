/*
 * Shows the DALI drivers behind one selected lamp interface and runs discovery or configuration
 * commands against it over Bluetooth. Each command goes to the interface's first driver address.
 * The page then polls every 10 seconds until the reported driver count is no longer 65535, reads
 * each driver's info, merges new drivers into the bound list and colours every entry by whether it
 * answered. Popup choices, loading-popup endings and list taps arrive through App.EndOperation,
 * which OnAppearing subscribes and OnDisappearing unsubscribes, so only the visible page reacts.
 * The list view model is built once on first appearing and refreshed from the saved network
 * configuration on later appearances.
 */
using System;
using System.Timers;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Draderex;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Syncfusion.SfCalendar.XForms;
using Rg.Plugins.Popup.Extensions;
using System.Net.Http;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConfigDaliBusInterfacePage : ContentPage
    {
        
        /// <summary>
        /// Command codes passed to DALIDiscoveryDevicesOperations; each one chooses which Bluetooth
        /// request is sent and which loading text is shown.
        /// </summary>
        const int CMD_DALI_DISCOVERY_DEVICES = 1;
        const int CMD_DALI_CONFIGURE_DEVICES_NO_ADDR = 2;
        const int CMD_DALI_CONFIGURE_ALL_DEVICES = 3;

        #region Variabili Locali
     
        /// <summary>
        /// Set while the configure-all confirmation is on screen, so a second tap cannot stack
        /// another one; App_EndOperation clears it when the choice comes back.
        /// </summary>
        AlertChoosePopup AlertChoose;
        /// <summary>
        /// Every use checks it for null, pushes the alert, then resets it to null as soon as the
        /// push returns.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Kept so DALIDiscoveryDevicesOperations can tell whether a loading popup still has to be
        /// popped; it is set to null once removed.
        /// </summary>
        LoadingPopupPage LoadingWaitIndicatorPage;

        /// <summary>
        /// Bound as the page's BindingContext; its DaliDriverItemsList is the list that the
        /// commands add to, recolour and prune.
        /// </summary>
        DaliBusInterfaceViewModel MyDaliItemList;
        /// <summary>
        /// The interface lamp. The BllAddress of its first driver is the target of every Bluetooth
        /// command, and new driver entries copy its ids, group ids and firmware fields.
        /// </summary>
        LampDetails SelectedDaliInterface;
        Boolean DiscoveryDevicesEnabled = false;
        #endregion

        #region Costruttore
        /// <summary>
        /// Fills the static texts and the navigation bar; the list itself is loaded later, in
        /// OnAppearing.
        /// </summary>
        public ConfigDaliBusInterfacePage(LampDetails SelectedLamp, Boolean IsNew = false)
        {
            InitializeComponent();

            try
            {
                SelectedDaliInterface = SelectedLamp;         

                lblDiscovery.Text       = AppResources.txtDiscoveryDevice;
                btnConfigDevicesNoAddr.Text = " " + AppResources.txtConfigDevicesNoAddr.ToUpper() + " ";
                btnConfigAllDevices.Text = " " + AppResources.txtConfigAllDevices.ToUpper() + " ";

                NavigationPage.SetHasNavigationBar(this, false);


                // Only the iPhone X model gets a 20-unit footer row; Android and every other iOS
                // model get none.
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


                NavigationBar.Title = AppResources.txtConfigDali;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = false;

                // The subtitle pairs the lamp name with the current network name; with no network
                // name, the txtError_006 text is shown instead.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = SelectedLamp.LampName + " - " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

            }
            catch (System.Exception)
            {
                // A null CurrentConfiguration throws at the subtitle step above; this catch still
                // ends with the error subtitle in that case.
                if (App.CurrentConfiguration == null) NavigationBar.Subtitle = AppResources.txtError_006;
            }
            
        }
        #endregion

        #region Events

        /// <summary>
        /// Shows a "please wait" popup, hooks the Bluetooth, app-wide and back-button events, then
        /// builds or refreshes the list.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, "", false);
                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

                // The connection-lost hook is skipped when no Bluetooth service exists;
                // OnDisappearing makes the same check before unhooking.
                if (App.Bluetooth != null) App.Bluetooth.Adapter.DeviceConnectionLost   += Adapter_DeviceConnectionLost;
                
                // These subscriptions are paired with the removals in OnDisappearing. OnAppearing
                // runs again after returning from a pushed page, so keeping the pair balanced
                // stops handlers from firing twice.
                App.EndOperation                                                        += App_EndOperation;

                NavigationBar.btnPrevious_EventClick                                    += NavigationBar_btnPrevious_EventClick;
                

                LoadDaliListItems();
                // The list is loaded: the "please wait" goes.
                await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage);
                LoadingWaitIndicatorPage = null;
            }
            catch (Exception ex)
            { }
            
        }

        /// <summary>
        /// Dispatches the app-wide completion event by its type: popup choices, loading-popup
        /// endings and taps on list items.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Clearing the field lets btnConfigAllDevices_Clicked show the confirmation
                    // again later.
                    AlertChoose = null;

                    if ((string)e.Data != null)
                    {
                        // Confirm runs the configure-all command. Cancel is compared in upper case
                        // because the popup was built with txtCancel.ToUpper(), and choosing it
                        // does nothing.
                        if ((string)e.Data == AppResources.txtConfirm)
                        {
                            await DALIDiscoveryDevicesOperations(CMD_DALI_CONFIGURE_ALL_DEVICES); 
                        }
                        else if ((string)e.Data == AppResources.txtCancel.ToUpper())
                        {
                            
                        }
                        else if ((string)e.Data == AppResources.txtOK)
                        {
                            // OK leaves the page through Closethis, which also stops any polling
                            // loop.
                            Closethis();
                        }
                    }                
                }
                else if (e.Type == App.EnumEventType.EventLoadingPopup)
                {
                    // When a loading popup ends, the flag is cleared so a running poll loop stops
                    // at its next wake-up and reports no count; then every popup is removed.
                    DiscoveryDevicesEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // A tapped driver opens its configuration page, which is told whether the last
                    // discovery marked that driver unreachable.
                    if ((LampDetails)e.Data != null)
                    {
                        if (((LampDetails)e.Data).isNotReachable)
                        {
                            await Navigation.PushAsync(new DaliItemConfigPage((LampDetails)e.Data, true));
                        }
                        else
                        {
                            await Navigation.PushAsync(new DaliItemConfigPage((LampDetails)e.Data, false));
                        }
                    }
                }
            }
            catch (System.Exception ex)
            { }
        }

        /// <summary>
        /// The BLE event is handed to the main thread, because the alert it leads to is UI work.
        /// </summary>
        private void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                CheckConnectionLost();
            });
        }

        private async void CheckConnectionLost()
        {
            try
            {
                await AlertErrorBLE();
            }
            catch (System.Exception ex)
            { }
        }

        /// <summary>
        /// Back goes to the root page, not just one level up, through Closethis.
        /// </summary>
        void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (System.Exception ex)
            { }
        }

        /// <summary>
        /// Runs one of the three commands against the interface, waits for the driver count,
        /// rebuilds the list and shows the result. A rejected command shows the BLE error. A
        /// cancelled wait (count -1) only recolours the list. A count of 1000 shows the bus error.
        /// Any other count reads that many drivers and reports the number.
        /// </summary>
        private async Task DALIDiscoveryDevicesOperations(int TypeOperations)
        {
            try
            {

                int NumDaliDrivers = 0;
                Boolean CmdStatus = false;
                // Every operation polls while this is set.
                DiscoveryDevicesEnabled = true;

                if (TypeOperations == CMD_DALI_DISCOVERY_DEVICES)
                {
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtDiscoveringDaliDevice, "", true);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    // ListLampDrivers[0] must exist; otherwise the index throws and the outer
                    // catch ends the operation without any message.
                    CmdStatus = await App.Bluetooth.StartDiscoverDevices(SelectedDaliInterface.ListLampDrivers[0].BllAddress);
                }
                else if (TypeOperations == CMD_DALI_CONFIGURE_DEVICES_NO_ADDR)
                {
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtConfiguringDaliDevices, "", true);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    CmdStatus = await App.Bluetooth.ConfigDaliDevicesNoAddr(SelectedDaliInterface.ListLampDrivers[0].BllAddress);
                }
                else if (TypeOperations == CMD_DALI_CONFIGURE_ALL_DEVICES)
                {
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtDiscoveringDaliDevice, "", true);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    // Configure-all first removes the current drivers from the saved network and
                    // empties the list, so the rebuild starts from nothing.
                    await DeleteActualDaliItemList();
                    CmdStatus = await App.Bluetooth.ConfigAllDaliDevices(SelectedDaliInterface.ListLampDrivers[0].BllAddress);
                }


                if (CmdStatus)
                {
                    // Waits 10 seconds before each count request. The loop has no count limit:
                    // besides a reply other than 65535, only clearing DiscoveryDevicesEnabled ends
                    // it.
                    while (true)
                    {
                        await Task.Delay(10000);
                        if (!DiscoveryDevicesEnabled)
                        {
                            // -1 marks a cancelled wait, so driver reading is skipped and no
                            // result alert is shown.
                            NumDaliDrivers = -1;
                            break;
                        }
                        if (await App.Bluetooth.GetDaliDriversFromDiscover(SelectedDaliInterface.ListLampDrivers[0].BllAddress) != 65535 || !DiscoveryDevicesEnabled)
                            break;
                    }

                    if (NumDaliDrivers != -1)
                    {
                        // The count is read back from App.Bluetooth.strDaliDrivers after the poll,
                        // not from the poll's return value; a non-numeric string throws into the
                        // outer catch.
                        NumDaliDrivers = Convert.ToInt16(App.Bluetooth.strDaliDrivers);
                        if (NumDaliDrivers != 1000)
                        {
                            // Every existing entry is first marked unseen. CheckDaliDriver marks
                            // it seen again when the same address answers, and the sweep below
                            // acts on the entries that stay unseen.
                            foreach (var item in MyDaliItemList.DaliDriverItemsList) item.IsNotification = false;

                            for (int i = 1; i <= NumDaliDrivers; i++)
                            {
                                // Drivers are queried by 1-based index formatted to five digits;
                                // for example, i = 3 sends "00003". An empty reply skips that
                                // index.
                                string DaliDriverInfo = await App.Bluetooth.GetDaliDriverInfo(SelectedDaliInterface.ListLampDrivers[0].BllAddress, i.ToString("D5"));
                                if (DaliDriverInfo != "")
                                {
                                    LampDetails DaliDevice = new LampDetails();
                                    DaliDevice.IdLamp = SelectedDaliInterface.IdLamp;
                                    DaliDevice.IdLampMasterUser = SelectedDaliInterface.IdLampMasterUser;
                                    // The first two characters of the reply are the driver
                                    // address; for example, "07" gives the name suffix 07 and,
                                    // further down, BllAddress "07".
                                    DaliDevice.LampName = "DALI Driver (" + AppResources.txtTitleAddressMaster + " " + Convert.ToInt32(DaliDriverInfo.Substring(0, 2)).ToString("D2") + ")";
                                    DaliDevice.Title = DaliDevice.LampName;
                                    DaliDevice.BackgroundColor = "#33FFFFFF";
                                    DaliDevice.ShowBackgroundColor = true;
                                    DaliDevice.IsNotification = true;
                                    DaliDevice.BackgroundImage = "suspension_white_dashboard.png";
                                    DaliDevice.Icon = "suspension_white.png";
                                    DaliDevice.Badge = 0;

                                    LampDriverDetails CurrentLampd = new LampDriverDetails();
                                    CurrentLampd.BllCompanyName = SelectedDaliInterface.ListLampDrivers[0].BllCompanyName;
                                    CurrentLampd.BllDeviceModel = SelectedDaliInterface.ListLampDrivers[0].BllDeviceModel;

                                    // The characters at index 3 and 4 of the reply pick the driver
                                    // type: "06" gives W, anything else gives TW.
                                    if (DaliDriverInfo.Substring(3, 2) == "06")
                                    {
                                        CurrentLampd.BllDeviceType = ControlDriver.W.ToString();
                                        DaliDevice.Body = CurrentLampd.BllDeviceType;
                                    }
                                    else
                                    {
                                        CurrentLampd.BllDeviceType = ControlDriver.TW.ToString();
                                        DaliDevice.Body = CurrentLampd.BllDeviceType;
                                    }

                                    CurrentLampd.BllFwVersion       = SelectedDaliInterface.ListLampDrivers[0].BllFwVersion;
                                    CurrentLampd.BllMeshVersion     = SelectedDaliInterface.ListLampDrivers[0].BllMeshVersion;
                                    CurrentLampd.BllUnitId          = SelectedDaliInterface.ListLampDrivers[0].BllUnitId;
                                    CurrentLampd.BllHwPassword      = SelectedDaliInterface.ListLampDrivers[0].BllHwPassword;
                                    CurrentLampd.BllFirstGroupId    = SelectedDaliInterface.ListLampDrivers[0].BllFirstGroupId;
                                    CurrentLampd.BllSecondGroupId   = SelectedDaliInterface.ListLampDrivers[0].BllSecondGroupId;
                                    CurrentLampd.BllThirdGroupId    = SelectedDaliInterface.ListLampDrivers[0].BllThirdGroupId;
                                    CurrentLampd.BllFourthGroupId   = SelectedDaliInterface.ListLampDrivers[0].BllFourthGroupId;
                                    // New entries carry BllSName "DALI" and a red marker. The
                                    // sweep below uses red to delete a discovered entry that is no
                                    // longer seen, instead of flagging it unreachable.
                                    CurrentLampd.BllMac             = "";
                                    CurrentLampd.BllSName = "DALI";
                                    DaliDevice.ExtraBackgroundColor = Color.Red;

                                    CurrentLampd.BllCmdType             = SelectedDaliInterface.ListLampDrivers[0].BllCmdType;
                                    CurrentLampd.BllAddress             = DaliDriverInfo.Substring(0, 2);
                                    CurrentLampd.DaliDriverNumber       = i;

                                    DaliDevice.ListLampDrivers.Add(CurrentLampd);

                                    // The entry is added only when no listed entry has the same
                                    // address; a match is marked seen instead, so repeated
                                    // discoveries do not duplicate entries.
                                    if (CheckDaliDriver(DaliDevice)) MyDaliItemList.DaliDriverItemsList.Add(DaliDevice);
                                }
                            }
                        }
                    }

                    // Walks backwards so RemoveAt does not shift entries still to be visited.
                    // Unseen red entries are dropped, and other unseen entries turn yellow and
                    // unreachable. Seen entries whose BllSName is "BLL DALI" turn green and
                    // reachable, while seen new "DALI" entries stay red.
                    for (int i = MyDaliItemList.DaliDriverItemsList.Count() - 1; i >= 0; i--)
                    {
                        if (!MyDaliItemList.DaliDriverItemsList[i].IsNotification)
                        {
                            if (MyDaliItemList.DaliDriverItemsList[i].ExtraBackgroundColor == Color.Red)
                            {
                                MyDaliItemList.DaliDriverItemsList.RemoveAt(i);
                            }
                            else
                            {
                                MyDaliItemList.DaliDriverItemsList[i].ExtraBackgroundColor = Color.FromHex("#f5ef42");
                                MyDaliItemList.DaliDriverItemsList[i].isNotReachable = true;
                            }
                        }
                        else if (MyDaliItemList.DaliDriverItemsList[i].ListLampDrivers[0].BllSName == "BLL DALI")
                        {
                            MyDaliItemList.DaliDriverItemsList[i].ExtraBackgroundColor = Color.FromHex("#2AB200");
                            MyDaliItemList.DaliDriverItemsList[i].isNotReachable = false;
                        }
                    }

                    // Pops every popup, the loading one included, before the result alert is
                    // pushed.
                    if (LoadingWaitIndicatorPage != null)
                    {
                        LoadingWaitIndicatorPage = null;
                        await Navigation.PopAllPopupAsync(true);
                    }

                    // After a real count, the list is refreshed and both configuration buttons are
                    // shown; their click handlers do nothing until the buttons are visible.
                    if (NumDaliDrivers != -1 && NumDaliDrivers != 1000)
                    {
                        ReLoadDaliListItems();
                        btnConfigDevicesNoAddr.IsVisible = true;
                        btnConfigAllDevices.IsVisible = true;
                        if (Alert == null)
                        {
                            // The message appends the count; for example, a count of 4 ends the
                            // text with "4".
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtDaliDriverDiscovered + NumDaliDrivers.ToString(), false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    else if (NumDaliDrivers == 1000)
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtDaliBusError, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        btnConfigDevicesNoAddr.IsVisible = true;
                        btnConfigAllDevices.IsVisible = true;
                    }
                }
                else
                {
                    // A command that was not accepted shows the BLE connection error.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, true, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }



            }
            catch (Exception ex)
            { }
        }



        /// <summary>
        /// Returns true only when no listed entry shares the candidate's first-driver address, so
        /// an empty list gives true. On a match it marks that entry seen and returns false. Any
        /// exception also yields false, so nothing is added.
        /// </summary>
        Boolean CheckDaliDriver(LampDetails DaliDriver)
        {
            try
            {
                foreach (LampDetails item in MyDaliItemList.DaliDriverItemsList)
                {
                    if (item.ListLampDrivers[0].BllAddress == DaliDriver.ListLampDrivers[0].BllAddress)
                    {
                        item.IsNotification = true;
                        return false;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }          
        }

        /// <summary>
        /// The first call builds the view model from the interface lamp and binds it. Later calls
        /// only refresh it, so entries found by discovery survive a return from a driver page.
        /// </summary>
        void LoadDaliListItems()
        {
            try
            {
                if (MyDaliItemList == null)
                {
                    MyDaliItemList = new DaliBusInterfaceViewModel(SelectedDaliInterface);
                    // The list view is sized to fit every row; for example, a row height of 60 and
                    // 4 entries request 240.
                    listDaliDriverItems.HeightRequest = (int)ListViewRowHeight * MyDaliItemList.DaliDriverItemsList.Count();
                    BindingContext = MyDaliItemList;
                }
                else
                {
                    ReLoadDaliListItems();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Syncs the entries with the saved network, resizes the list for the new count and rebinds
        /// the same view model.
        /// </summary>
        void ReLoadDaliListItems()
        {
            try
            {
                CheckIfConfigFileIsChanged();
                listDaliDriverItems.HeightRequest = (int)ListViewRowHeight * MyDaliItemList.DaliDriverItemsList.Count();
                BindingContext = MyDaliItemList;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Removes from the saved network each lamp that matches a listed entry by IdLamp and
        /// first-driver address. It then empties the list and saves the configuration file, the
        /// network list and the cloud state. Only the configure-all path calls it.
        /// </summary>
        async Task DeleteActualDaliItemList()
        {
            try
            {
                for (int i = MyDaliItemList.DaliDriverItemsList.Count - 1; i >= 0; i--)
                {
                    for (int j = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count - 1; j >= 0; j--)
                    {
                        // Only the first match for each entry is removed before the inner loop
                        // stops; both loops run backwards so RemoveAt does not disturb indexes
                        // still to be read.
                        if (MyDaliItemList.DaliDriverItemsList[i].IdLamp == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].IdLamp && MyDaliItemList.DaliDriverItemsList[i].ListLampDrivers[0].BllAddress == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[0].BllAddress)
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(j);

                            break;
                        }
                    }
                }

                MyDaliItemList.DaliDriverItemsList.Clear();

                // The configuration string is rebuilt before saving, so the compressed file
                // reflects the removals.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                // The cloud refresh check runs only for users with cloud enabled.
                if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Replaces each entry that has a matching saved lamp (same IdLamp and first-driver
        /// address) with that saved object, so edits made on other pages show up here. Entries with
        /// no drivers are removed; unmatched entries that have drivers stay as they are.
        /// </summary>
        void CheckIfConfigFileIsChanged()
        {
            try
            {
                for (int j = MyDaliItemList.DaliDriverItemsList.Count - 1; j >= 0; j--)
                {
                    bool RemoveItem = false;

                    if (MyDaliItemList.DaliDriverItemsList[j].ListLampDrivers.Count > 0)
                    {
                        for (int i = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count - 1; i >= 0; i--)
                        {
                            if (MyDaliItemList.DaliDriverItemsList[j].IdLamp == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].IdLamp && (MyDaliItemList.DaliDriverItemsList[j].ListLampDrivers[0].BllAddress == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress))
                            {
                                // RemoveItem set to true here means the entry was matched and
                                // replaced, which keeps it in the list.
                                MyDaliItemList.DaliDriverItemsList[j] = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i];
                                RemoveItem = true;
                                break;
                            }
                        }
                    }
                    else
                    {
                        RemoveItem = false;
                    }

                    if (!RemoveItem)
                    {
                        if (MyDaliItemList.DaliDriverItemsList[j].ListLampDrivers.Count == 0) MyDaliItemList.DaliDriverItemsList.RemoveAt(j);
                    }
                }
            }
            catch (Exception ex)
            { }
        }


        /// <summary>
        /// Clears every popup, loading ones included, then shows the BLE connection error.
        /// </summary>
        public async Task AlertErrorBLE()
        {
            try
            {
                await Navigation.PopAllPopupAsync(true);

                if (Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, true, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Unhooks exactly what OnAppearing hooked, so App.EndOperation reaches only the visible
        /// page.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                if (App.Bluetooth != null) App.Bluetooth.Adapter.DeviceConnectionLost -= Adapter_DeviceConnectionLost;
                App.EndOperation                                                        -= App_EndOperation;

                NavigationBar.btnPrevious_EventClick                                    -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception ex)
            { }


            base.OnDisappearing();
        }

        /// <summary>
        /// Stops any polling loop before popping to the root page; the loop notices on its next
        /// wake-up, up to 10 seconds later.
        /// </summary>
        async void Closethis()
        {
            try
            {
                DiscoveryDevicesEnabled = false;
                await Navigation.PopToRootAsync();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// The tap plays a short pulse (scale to 1.1 and back, 50 ms each, with a 100 ms pause)
        /// before discovery starts.
        /// </summary>
        async void btnDiscovery_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnDiscovery.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnDiscovery.ScaleTo(1, 50, Easing.Linear);

                await DALIDiscoveryDevicesOperations(CMD_DALI_DISCOVERY_DEVICES);
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Acts only once a discovery has made the button visible; this button pulses larger, to
        /// 1.3.
        /// </summary>
        async void btnConfigDevicesNoAddr_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (btnConfigDevicesNoAddr.IsVisible)
                {
                    await btnConfigDevicesNoAddr.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnConfigDevicesNoAddr.ScaleTo(1, 50, Easing.Linear);
                    await DALIDiscoveryDevicesOperations(CMD_DALI_CONFIGURE_DEVICES_NO_ADDR);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Configure-all needs confirmation: this handler only pushes the choice popup, and the
        /// command runs from App_EndOperation when Confirm comes back.
        /// </summary>
        async void btnConfigAllDevices_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (btnConfigAllDevices.IsVisible)
                {
                    await btnConfigAllDevices.ScaleTo(1.1, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnConfigAllDevices.ScaleTo(1, 50, Easing.Linear);

                    // The cast to object makes this a reference comparison, bypassing any
                    // overloaded == on the popup type.
                    if ((object)AlertChoose == null)
                    {
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, String.Format(AppResources.txtConfirmConfigAllDaliDevices), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                        await Navigation.PushPopupAsync(AlertChoose);
                    }
                }
            }
            catch (Exception ex)
            { }
        }

        #endregion
    }
}
