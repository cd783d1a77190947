/*
 * Shows one lamp group of the current network and lets the user remove selected lamps from it or
 * delete it, once the phone is connected over Bluetooth LE to one of the network's lamp drivers.
 * Each time the page appears it subscribes to adapter, app and navigation-bar events, rebuilds the
 * group view model and runs InitApplication. InitApplication scans when no devices are known, then
 * either shows the group or calls TryToConnect to try the strongest matching drivers. Scan and
 * connect timeouts are counted by tick callbacks that share the page's ClassId as their timer key.
 * Group changes are sent to each driver as text commands, written back into
 * App.CurrentConfiguration and saved before the view is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    public partial class GroupDetails : ContentPage
    {
        /// <summary>
        /// View model bound to the page. It is rebuilt in OnAppearing and after lamps are removed,
        /// so the shown membership follows the saved configuration.
        /// </summary>
        private GroupDetailsViewModel MyCurrentGroup;
        /// <summary>
        /// Open delete-confirmation popup, or null. The delete button only opens a new popup while
        /// this is null, and App_EndOperation clears it when the popup reports back.
        /// </summary>
        private AlertChoosePopup AlertChoose;
        /// <summary>
        /// Loading popup shown while group commands are sent. It is nulled once removed so the
        /// error path does not try to remove it twice.
        /// </summary>
        private LoadingPopupPage WaitingPage;
        /// <summary>
        /// Set when the current connection attempt failed. After the TryToConnect loop, true means
        /// no candidate driver was accepted.
        /// </summary>
        private bool bRetryConnection;
        private int RetryConnectionCount;
        /// <summary>
        /// Number of scan-timer ticks seen since the scan started. CheckTimeoutScan compares it
        /// with TIMEOUT_SCAN_DEVICE_SEC.
        /// </summary>
        private int TimeoutScanDeviceCounter;
        /// <summary>
        /// Number of connect-timer ticks seen since the current connection attempt began.
        /// CheckTimeoutConnect compares it with TIMEOUT_CONNECT_DEVICE_SEC.
        /// </summary>
        private int TimeoutConnectDeviceCounter;
        /// <summary>
        /// Only Id and Name are filled, by the constructor. They are read by the view model, the
        /// title bar, the group-slot rewrites and the DALI delete value.
        /// </summary>
        private Group CurrentGroup = new Group();
        /// <summary>
        /// Candidate drivers found in the last scan, rebuilt on every TryToConnect call and indexed
        /// by its connect loop.
        /// </summary>
        private List<DeviceScan> ListDeviceScan = new List<DeviceScan>();
        /// <summary>
        /// With a maximum of 1, the do-while in TryToConnect runs once per device: the first
        /// failure raises RetryConnectionCount to 1, and 1 &lt; 1 ends the loop.
        /// </summary>
        private int CONNECTION_ATTEMPTS_MAX = 1;
        private int TIMEOUT_SCAN_DEVICE_SEC = 20;
        private int TIMEOUT_CONNECT_DEVICE_SEC = 3;
        /// <summary>
        /// Upper bound on how many scanned drivers TryToConnect tries, strongest signal first.
        /// </summary>
        private static int MAX_DEVICE_TRY_TO_CONNECT = 5;

        /// <summary>
        /// Builds the page for the group whose one-character id is given, taking the group name
        /// from the current configuration and the network name from its network details.
        /// </summary>
        public GroupDetails(char GroupIdParameter)
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                // The footer row only gets height, 20, on the iPhone X model. Every other platform
                // and model gets height 0.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = new GridLength(0);
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = new GridLength(20);
                }
                else
                {
                    FooterGridRow.Height = new GridLength(0);
                }
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                lblAddLamps.Text = AppResources.txtAdd;
                lblRemoveLamps.Text = AppResources.txtRemoveLamp;
                lblDeleteGroup.Text = AppResources.txtDeleteGroup;
                // GetGroupName is read before the Id is stored. Both fill CurrentGroup, which the
                // later view model and commands use.
                CurrentGroup.Name = App.CurrentConfiguration.GetGroupName(GroupIdParameter);
                CurrentGroup.Id = GroupIdParameter;
                NavigationBar.Title = CurrentGroup.Name;
                // With no network name, the subtitle shows the resource error text instead.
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
                // After a failure, the subtitle is only replaced when there is no configuration at
                // all. Otherwise whatever was set before the exception stays.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Handles app-wide events raised through App.RaiseEvent. EventSelectedItem carries the
        /// number of selected lamps as an int in Data. EventChoosePopup carries the chosen button
        /// text as a string.
        /// </summary>
        private void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            if (e.Type == App.EnumEventType.EventSelectedItem)
            {
                // A count above zero switches the header into selection mode: the title shows the
                // selected count, Cancel replaces Previous and the remove button becomes fully
                // opaque and enabled.
                if ((int)e.Data > 0)
                {
                    NavigationBar.Title = AppResources.txtLampsSelected + App.lstItemsSelected.Count.ToString();
                    NavigationBar.IsCancelVisible = true;
                    NavigationBar.IsPreviousVisible = false;
                    btnRemoveLamps.IsEnabled = true;
                    btnRemoveLamps.Opacity = 1;
                    BoxRemoveLamps.IsEnabled = true;
                    lblRemoveLamps.IsEnabled = true;
                    lblRemoveLamps.Opacity = 1;
                    return;
                }
                // Zero selected restores the normal header and dims the remove button to opacity
                // 0.1. BoxRemoveLamps is set enabled in both branches.
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.Title = CurrentGroup.Name;
                btnRemoveLamps.IsEnabled = false;
                btnRemoveLamps.Opacity = 0.1;
                BoxRemoveLamps.IsEnabled = true;
                lblRemoveLamps.IsEnabled = false;
                lblRemoveLamps.Opacity = 0.1;
                return;
            }
            if (e.Type == App.EnumEventType.EventChoosePopup)
            {
                // Clearing the popup reference first lets the delete button open a new popup,
                // whatever the user chose.
                AlertChoose = null;
                if ((string)e.Data != null)
                {
                    // The choice is matched by its text against the confirm resource string, so
                    // only the confirm button leads to DeleteGroup. Cancel or a null result does
                    // nothing.
                    if ((string)e.Data == AppResources.txtConfirm)
                    {
                        DeleteGroup();
                    }
                }
            }
        }

        /// <summary>
        /// Runs every time the page is shown, including on return from GroupUpdate. Handlers added
        /// here are removed in OnDisappearing so they do not pile up across visits.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            AlertChoose = null;
            if (App.Bluetooth != null)
            {
                App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                App.EndOperation += App_EndOperation;
            }
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
            NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;
            NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;
            // Add is only enabled when neither the user type nor the network permission is
            // Limited. Otherwise it keeps whatever state the page had.
            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
            {
                btnAddLamps.IsEnabled = true;
                BoxAddLamps.IsEnabled = true;
                btnAddLamps.Opacity = 1;
                lblAddLamps.IsEnabled = true;
                lblAddLamps.Opacity = 1;
            }
            // A new view model is built on each appearance so that lamps added on another page
            // show up.
            MyCurrentGroup = new GroupDetailsViewModel(CurrentGroup.Id, false);
            BindingContext = MyCurrentGroup;
            // Any previous selection is dropped and selection mode is switched on for the item
            // templates.
            App.lstItemsSelected.Clear();
            App.bChangeSelectionMode = true;
            InitApplication();
            // DashboardScanning is forced on when no device is connected, even if InitApplication
            // has already changed it.
            if (App.Bluetooth.ConnectedDevice == null)
            {
                App.Bluetooth.DashboardScanning = true;
            }
        }

        /// <summary>
        /// Reverses OnAppearing. It also stops any running timer for this page so that pending
        /// ticks see no subscriber. Failures are swallowed so base.OnDisappearing always runs.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                    App.EndOperation -= App_EndOperation;
                }
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;
                App.Bluetooth.DashboardScanning = false;
                WaitIndicator.IsRunning = false;
                App.bChangeSelectionMode = false;
                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception)
            {
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Timer callback for the scan timeout. The check is queued on the main thread because it
        /// may change the UI. The return value from App.CheckTimerEnd decides whether the timer
        /// keeps firing.
        /// </summary>
        public bool tick_TimeoutScanDevice()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => CheckTimeoutScan());
            }
            catch (Exception)
            {
            }
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Timer callback for the connect timeout, built the same way as the scan callback.
        /// </summary>
        public bool tick_TimeoutDriverConnect()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() => CheckTimeoutConnect());
            }
            catch (Exception)
            {
            }
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Counts connect-timer ticks while this page is still a timer subscriber. The check
        /// happens before the increment: starting from 0 with a limit of 3, the fifth tick sees 4
        /// &gt; 3, cancels the pending iOS connect through the Ble cancellation token, stops the
        /// timer and resets the counter. The counter is then incremented to 1.
        /// </summary>
        private void CheckTimeoutConnect()
        {
            // Ticks that are still queued after the timer stopped find no subscriber and change
            // nothing.
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutConnectDeviceCounter > TIMEOUT_CONNECT_DEVICE_SEC)
                    {
                        if (Device.RuntimePlatform == "iOS")
                        {
                            App.Bluetooth.CancellationTokenCancel();
                        }
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutConnectDeviceCounter = 0;
                    }
                    TimeoutConnectDeviceCounter++;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Counts scan-timer ticks. With the limit of 20 the 22nd tick sees 21 &gt; 20 and shows
        /// the Bluetooth error view, then stops the timer. The scan itself is not stopped here.
        /// </summary>
        private void CheckTimeoutScan()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        AlertErrorBLE();
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutScanDeviceCounter = 0;
                    }
                    TimeoutScanDeviceCounter++;
                }
                catch
                {
                }
            }
        }

        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Refresh restarts the whole connect sequence, but only when the adapter is not already
        /// scanning, so a second tap during a scan is ignored.
        /// </summary>
        private void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
            try
            {
                if (!App.Bluetooth.Adapter.IsScanning)
                {
                    InitApplication();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancel raises a zero-count selection event. This page's App_EndOperation handler
        /// restores the normal header from it, and other listeners may react too. A new item
        /// template is then created and Refresh is called on it.
        /// </summary>
        private void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                App.EndOperationEventArgs args = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                args.Data = 0;
                App.RaiseEvent(this, args);
                DashboardVariantItemTemplate template = new DashboardVariantItemTemplate();
                template.Refresh();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Main entry to the connect-and-show sequence. It is called on appear, on refresh, after a
        /// lost connection and again by TryToConnect once a driver is connected. It first awaits
        /// InitBluetooth, which may scan. It then chooses between showing the group, trying to
        /// connect, or showing the Bluetooth-off message. TryToConnect is started without being
        /// awaited.
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                await InitBluetooth();
                bool bleReady = false;
                // Android needs the Bluetooth state to be on. Other platforms also accept the
                // IsBleAvaiable flag.
                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn)
                    {
                        bleReady = true;
                    }
                }
                else if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                {
                    bleReady = true;
                }

                if (bleReady)
                {
                    // No connected device: try the network's drivers from the scan results.
                    if (App.Bluetooth.ConnectedDevice == null)
                    {
                        TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                        return;
                    }
                    // A device is connected but may belong to another network. Only a name match
                    // against this network's drivers counts; any other device leads to a new
                    // connection attempt.
                    if (IsAlreadyConnected())
                    {
                        // Empty group: the grid is hidden and the empty-group text is shown. In
                        // both branches the spinner stops and Refresh is hidden.
                        if (MyCurrentGroup.IsEmpty())
                        {
                            WaitIndicator.IsRunning = false;
                            App.Bluetooth.DashboardScanning = false;
                            lblMsgError.Text = AppResources.txtGroupEmpty;
                            lblMsgError.IsVisible = true;
                            DashboardGrid.IsVisible = false;
                            NavigationBar.IsRefreshVisible = false;
                        }
                        else
                        {
                            WaitIndicator.IsRunning = false;
                            App.Bluetooth.DashboardScanning = false;
                            DashboardGrid.IsVisible = true;
                            lblMsgError.Text = "";
                            lblMsgError.IsVisible = false;
                            NavigationBar.IsRefreshVisible = false;
                        }
                        // Delete is offered once connected, but only to users who are not Limited
                        // on a network whose permission is not Limited.
                        if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                        {
                            btnDeleteGroup.IsEnabled = true;
                            BoxDeleteGroup.IsEnabled = true;
                            btnDeleteGroup.Opacity = 1;
                            lblDeleteGroup.IsEnabled = true;
                            lblDeleteGroup.Opacity = 1;
                        }
                    }
                    else
                    {
                        TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                    }
                }
                else
                {
                    // Bluetooth not ready: the grid is hidden and Refresh is shown, so the user
                    // can retry after turning Bluetooth on.
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                    NavigationBar.IsRefreshVisible = true;
                    lblMsgError.Text = AppResources.txtError_002;
                    lblMsgError.IsVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// When the adapter's own scan timeout elapses, the page timer is stopped too. This keeps
        /// CheckTimeoutScan from later showing the error view for a scan that has already ended.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            try
            {
                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A dropped connection reruns the full sequence on the main thread. That sequence either
        /// reconnects or shows an error view.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => InitApplication());
        }

        /// <summary>
        /// Creates the shared Ble instance if needed and puts the page into its waiting state. It
        /// scans only when Bluetooth is ready and the device list is empty. Earlier scan results
        /// are therefore reused, and TryToConnect clears that list when none of them matched, so
        /// the next call scans again.
        /// </summary>
        private async Task InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    // A Ble created here did not exist when OnAppearing subscribed, so the same
                    // handlers are attached to it now.
                    App.Bluetooth = new Ble();
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
                }
                WaitIndicator.IsRunning = true;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                NavigationBar.IsRefreshVisible = false;
                App.Bluetooth.DashboardScanning = true;
                bool bleReady = false;
                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn)
                    {
                        bleReady = true;
                    }
                }
                else if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                {
                    bleReady = true;
                }
                if (bleReady && App.Bluetooth.DeviceList.Count == 0)
                {
                    // The tick counter is reset before the scan timer starts so that each scan
                    // gets the full timeout. The scan call is then awaited, so InitApplication
                    // resumes only after it returns.
                    TimeoutScanDeviceCounter = 0;
                    App.StartTimer(tick_TimeoutScanDevice, ClassId);
                    await App.Bluetooth.StartScanForDevices(false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Matches each driver of the given lamps to scanned devices by exact name. It sorts the
        /// matches by RSSI, strongest first, and tries up to MAX_DEVICE_TRY_TO_CONNECT of them in
        /// turn. A device matching several drivers appears once per match. Example: eight matches
        /// with RSSI -80 to -45 leave the five strongest, -45 first. The first accepted device
        /// stops the loop. If none is accepted, or nothing matched, the Bluetooth error view is
        /// shown.
        /// </summary>
        private async void TryToConnect(List<LampDetails> ListLamp)
        {
            try
            {
                ListDeviceScan = new List<DeviceScan>();
                int NumDeviceTryToConnect = MAX_DEVICE_TRY_TO_CONNECT;
                // Set before the search, so that with zero candidates the loop never runs and the
                // final check still reports the error.
                bRetryConnection = true;
                WaitIndicator.IsRunning = true;
                App.Bluetooth.DashboardScanning = true;
                foreach (LampDetails lamp in ListLamp)
                {
                    foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                    {
                        foreach (IDevice device in App.Bluetooth.DeviceList)
                        {
                            if (driver.BllSName == device.Name)
                            {
                                DeviceScan scan = new DeviceScan();
                                scan.PriorLampDriver = device;
                                scan.PriorLampDriverPassword = driver.BllHwPassword;
                                scan.PriorLampDriverAddress = driver.BllAddress;
                                scan.Rssi = device.Rssi;
                                ListDeviceScan.Add(scan);
                            }
                        }
                    }
                }
                // The comparer has item2 before item1, so larger RSSI values come first.
                ListDeviceScan.Sort((item1, item2) => item2.Rssi.CompareTo(item1.Rssi));
                if (ListDeviceScan.Count < MAX_DEVICE_TRY_TO_CONNECT)
                {
                    NumDeviceTryToConnect = ListDeviceScan.Count;
                }
                // No match: the scanned list is emptied so that the next InitBluetooth call starts
                // a new scan instead of reusing it.
                if (NumDeviceTryToConnect == 0)
                {
                    App.Bluetooth.DeviceList.Clear();
                }
                for (int i = 0; i < NumDeviceTryToConnect; i++)
                {
                    // Values found on a previous device are reset so that ResultCheckConnection
                    // only sees what this device reports.
                    App.Bluetooth.ResetFindValues();
                    RetryConnectionCount = 0;
                    bRetryConnection = false;
                    do
                    {
                        TimeoutConnectDeviceCounter = 0;
                        // The connect timer runs only while the connection and password steps are
                        // pending, and is stopped on either outcome.
                        App.StartTimer(tick_TimeoutDriverConnect, ClassId);
                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListDeviceScan[i].PriorLampDriver))
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListDeviceScan[i].PriorLampDriverPassword);
                            App.StopTimerForSubscriber(ClassId);
                            // A device is accepted only when connecting succeeds, the check for
                            // this driver's address succeeds and ResultCheckConnection finds a
                            // non-empty firmware version. Any failure marks a retry and waits 200
                            // ms before the next attempt or device.
                            if (await App.Bluetooth.GetDeviceCheckConnection(ListDeviceScan[i].PriorLampDriverAddress))
                            {
                                if (!ResultCheckConnection())
                                {
                                    bRetryConnection = true;
                                    RetryConnectionCount++;
                                    await Task.Delay(200);
                                }
                            }
                            else
                            {
                                bRetryConnection = true;
                                RetryConnectionCount++;
                                await Task.Delay(200);
                            }
                        }
                        else
                        {
                            App.StopTimerForSubscriber(ClassId);
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            await Task.Delay(200);
                        }
                    } while (RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && bRetryConnection);

                    // The first accepted device ends the search. The UI is put into its connected
                    // state before InitApplication recomputes the final view.
                    if (!bRetryConnection)
                    {
                        WaitIndicator.IsRunning = false;
                        App.Bluetooth.DashboardScanning = false;
                        lblMsgError.Text = "";
                        lblMsgError.IsVisible = false;
                        NavigationBar.IsRefreshVisible = false;
                        DashboardGrid.IsVisible = true;
                        // Connected now: shown as when the page opens already connected (empty
                        // group message, delete offered).
                        InitApplication();
                        break;
                    }
                }
                // Also reached when every candidate failed, or when there were none.
                if (bRetryConnection)
                {
                    AlertErrorBLE();
                }
            }
            catch (Exception)
            {
                AlertErrorBLE();
            }
        }

        /// <summary>
        /// True when the connected device's name and one of this network's driver names are equal
        /// from their ninth character on. A name shorter than eight characters, or no connected
        /// device, throws inside the try and gives false.
        /// </summary>
        private bool IsAlreadyConnected()
        {
            try
            {
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                    {
                        if (App.Bluetooth.ConnectedDevice.Name.Substring(8) == driver.BllSName.Substring(8))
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

        /// <summary>
        /// Final view when no driver could be used. For an empty group it shows the not-available
        /// text without Refresh and enables delete. Otherwise it shows the connection error with
        /// Refresh and disables delete. Delete is only changed for users who are not Limited on a
        /// network whose permission is not Limited. In both cases the spinner and scanning flag are
        /// turned off and the grid is hidden.
        /// </summary>
        public void AlertErrorBLE()
        {
            try
            {
                NavigationBar.Title = CurrentGroup.Name;
                if (MyCurrentGroup.IsEmpty())
                {
                    lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    lblMsgError.IsVisible = true;
                    NavigationBar.IsRefreshVisible = false;
                    NavigationBar.IsAddVisible = false;
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsHamburgerVisible = false;
                    NavigationBar.IsPreviousVisible = true;
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                    {
                        btnDeleteGroup.IsEnabled = true;
                        BoxDeleteGroup.IsEnabled = true;
                        btnDeleteGroup.Opacity = 1;
                        lblDeleteGroup.IsEnabled = true;
                        lblDeleteGroup.Opacity = 1;
                    }
                }
                else
                {
                    lblMsgError.Text = AppResources.txtError_003;
                    lblMsgError.IsVisible = true;
                    NavigationBar.IsRefreshVisible = true;
                    NavigationBar.IsAddVisible = false;
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsHamburgerVisible = false;
                    NavigationBar.IsPreviousVisible = true;
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                    if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                    {
                        btnDeleteGroup.IsEnabled = false;
                        BoxDeleteGroup.IsEnabled = false;
                        btnDeleteGroup.Opacity = 0.1;
                        lblDeleteGroup.IsEnabled = false;
                        lblDeleteGroup.Opacity = 0.1;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Treats the connection as valid when Ble has a non-empty firmware version string. A null
        /// string also counts as valid, and any exception counts as not valid.
        /// </summary>
        private bool ResultCheckConnection()
        {
            try
            {
                if (App.Bluetooth.strFwVer != "")
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Removes the group from every driver of each selected lamp, sends the new group data to
        /// it, mirrors the result into the stored configuration and saves that configuration. It
        /// then rebuilds the view model and puts the header and buttons back into the unselected
        /// state. The selected items are item templates whose BindingContext is the lamp.
        /// </summary>
        private async void RemoveLampsFromGroup()
        {
            try
            {
                LampDetails Lamp = new LampDetails();
                byte[] strIdGroup = new byte[4];
                WaitingPage = new LoadingPopupPage(false, "", "", false);
                await Navigation.PushPopupAsync(WaitingPage, true);
                NavigationBar.IsCancelVisible = false;
                NavigationBar.Title = CurrentGroup.Name;
                foreach (object item in App.lstItemsSelected)
                {
                    Lamp = (LampDetails)((DashboardVariantItemTemplate)item).BindingContext;
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        // Each driver holds four group slots, each a one-character string. When
                        // all four are this group, the fixed value 48 is written to every slot.
                        if (Driver.BllFirstGroupId[0] == CurrentGroup.Id && Driver.BllSecondGroupId[0] == CurrentGroup.Id && Driver.BllThirdGroupId[0] == CurrentGroup.Id && Driver.BllFourthGroupId[0] == CurrentGroup.Id)
                        {
                            strIdGroup[0] = 48;
                            strIdGroup[1] = 48;
                            strIdGroup[2] = 48;
                            strIdGroup[3] = 48;
                        }
                        else
                        {
                            strIdGroup[0] = (byte)Driver.BllFirstGroupId[0];
                            strIdGroup[1] = (byte)Driver.BllSecondGroupId[0];
                            strIdGroup[2] = (byte)Driver.BllThirdGroupId[0];
                            strIdGroup[3] = (byte)Driver.BllFourthGroupId[0];
                            // Otherwise the first slot holding another group is copied into every
                            // slot that holds this group. Example: slots 3,5,3,3 for group 3
                            // become 5,5,5,5. A driver with no slot in this group keeps its ids
                            // and still gets the command.
                            for (int other = 0; other < 4; other++)
                            {
                                if (strIdGroup[other] != (byte)CurrentGroup.Id)
                                {
                                    for (int slot = 0; slot < 4; slot++)
                                    {
                                        if (strIdGroup[slot] == (byte)CurrentGroup.Id)
                                        {
                                            strIdGroup[slot] = strIdGroup[other];
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        // A lamp whose first driver is named exactly "BLL DALI" gets a DALI-style
                        // command. That command is addressed through GetAddressBllDaliInterface
                        // and uses the group's DALI delete value. All other drivers get their four
                        // slot bytes, converted by BytesToString.
                        if (Lamp.ListLampDrivers[0].BllSName == "BLL DALI")
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(Lamp.IdLamp) + "DCa" + Lamp.ListLampDrivers[0].BllAddress + "c" + CurrentGroup.GetDaliDeleteGroupValue(CurrentGroup.Id), true);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WS105" + App.Bluetooth.BytesToString(strIdGroup) + " ", true);
                        }
                        // A 600 ms pause follows each command before the next driver or lamp.
                        await Task.Delay(600);

                        // The stored copy is found by lamp name, then by driver name. Only the
                        // first match of each is updated, and the new slots are stored as
                        // one-character strings.
                        List<LampDetails> lamps = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps;
                        for (int lampIndex = 0; lampIndex < lamps.Count; lampIndex++)
                        {
                            if (lamps[lampIndex].LampName == Lamp.LampName)
                            {
                                for (int driverIndex = 0; driverIndex < lamps[lampIndex].ListLampDrivers.Count; driverIndex++)
                                {
                                    LampDriverDetails stored = lamps[lampIndex].ListLampDrivers[driverIndex];
                                    if (stored.BllSName == Driver.BllSName)
                                    {
                                        stored.BllFirstGroupId = ((char)strIdGroup[0]).ToString();
                                        stored.BllSecondGroupId = ((char)strIdGroup[1]).ToString();
                                        stored.BllThirdGroupId = ((char)strIdGroup[2]).ToString();
                                        stored.BllFourthGroupId = ((char)strIdGroup[3]).ToString();
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                    }
                }
                // The configuration string is rebuilt before it is saved. The cloud refresh runs
                // only for cloud-enabled users, and the network list save and cloud check always
                // follow.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                MyCurrentGroup = new GroupDetailsViewModel(CurrentGroup.Id, false);
                BindingContext = MyCurrentGroup;
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage, true);
                    WaitingPage = null;
                }
                // The three buttons are enabled again, and remove is then set disabled and dimmed
                // to match the unselected header.
                btnAddLamps.IsEnabled = true;
                btnRemoveLamps.IsEnabled = true;
                btnDeleteGroup.IsEnabled = true;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.Title = CurrentGroup.Name;
                btnRemoveLamps.IsEnabled = false;
                btnRemoveLamps.Opacity = 0.1;
                BoxRemoveLamps.IsEnabled = true;
                lblRemoveLamps.IsEnabled = false;
                lblRemoveLamps.Opacity = 0.1;
            }
            catch (Exception)
            {
                // On failure the loading popup is still removed when possible, and the three
                // buttons are enabled again so the page stays usable.
                try
                {
                    if (WaitingPage != null)
                    {
                        await Navigation.RemovePopupPageAsync(WaitingPage, true);
                        WaitingPage = null;
                    }
                }
                catch (Exception)
                {
                }
                btnAddLamps.IsEnabled = true;
                btnRemoveLamps.IsEnabled = true;
                btnDeleteGroup.IsEnabled = true;
            }
        }

        /// <summary>
        /// Deletes the group from the whole network. Each driver with at least one slot in this
        /// group is rewritten with the same slot rule as RemoveLampsFromGroup and gets the command.
        /// The group's name is then cleared in the network details, the configuration is saved and
        /// the page is closed.
        /// </summary>
        private async void DeleteGroup()
        {
            try
            {
                byte[] strIdGroup = new byte[4];
                bool bSendCommand = false;
                WaitingPage = new LoadingPopupPage(false, "", "", false);
                await Navigation.PushPopupAsync(WaitingPage, true);
                NavigationBar.IsCancelVisible = false;
                NavigationBar.Title = CurrentGroup.Name;
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        // Same four-slot rule as removal. Here bSendCommand marks a driver as
                        // changed, so drivers outside the group get no command. The flag is reset
                        // after each driver.
                        if (Driver.BllFirstGroupId[0] == CurrentGroup.Id && Driver.BllSecondGroupId[0] == CurrentGroup.Id && Driver.BllThirdGroupId[0] == CurrentGroup.Id && Driver.BllFourthGroupId[0] == CurrentGroup.Id)
                        {
                            strIdGroup[0] = 48;
                            strIdGroup[1] = 48;
                            strIdGroup[2] = 48;
                            strIdGroup[3] = 48;
                            bSendCommand = true;
                        }
                        else
                        {
                            strIdGroup[0] = (byte)Driver.BllFirstGroupId[0];
                            strIdGroup[1] = (byte)Driver.BllSecondGroupId[0];
                            strIdGroup[2] = (byte)Driver.BllThirdGroupId[0];
                            strIdGroup[3] = (byte)Driver.BllFourthGroupId[0];
                            for (int other = 0; other < 4; other++)
                            {
                                if (strIdGroup[other] != (byte)CurrentGroup.Id)
                                {
                                    for (int slot = 0; slot < 4; slot++)
                                    {
                                        if (strIdGroup[slot] == (byte)CurrentGroup.Id)
                                        {
                                            strIdGroup[slot] = strIdGroup[other];
                                            bSendCommand = true;
                                        }
                                    }
                                    break;
                                }
                            }
                        }

                        if (bSendCommand)
                        {
                            // The DALI check is made on the lamp's first driver but repeats for
                            // every changed driver of that lamp.
                            if (Lamp.ListLampDrivers[0].BllSName == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(Lamp.IdLamp) + "DCa" + Lamp.ListLampDrivers[0].BllAddress + "c" + CurrentGroup.GetDaliDeleteGroupValue(CurrentGroup.Id), true);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WS105" + App.Bluetooth.BytesToString(strIdGroup) + " ", true);
                            }
                            await Task.Delay(600);

                            List<LampDetails> lamps = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps;
                            for (int lampIndex = 0; lampIndex < lamps.Count; lampIndex++)
                            {
                                if (lamps[lampIndex].LampName == Lamp.LampName)
                                {
                                    for (int driverIndex = 0; driverIndex < lamps[lampIndex].ListLampDrivers.Count; driverIndex++)
                                    {
                                        LampDriverDetails stored = lamps[lampIndex].ListLampDrivers[driverIndex];
                                        if (stored.BllSName == Driver.BllSName)
                                        {
                                            stored.BllFirstGroupId = ((char)strIdGroup[0]).ToString();
                                            stored.BllSecondGroupId = ((char)strIdGroup[1]).ToString();
                                            stored.BllThirdGroupId = ((char)strIdGroup[2]).ToString();
                                            stored.BllFourthGroupId = ((char)strIdGroup[3]).ToString();
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                        bSendCommand = false;
                    }
                }

                // The group id selects which name field to clear, for '1' to '9' and 'A' to 'F'.
                // Any other id leaves every name unchanged.
                switch (CurrentGroup.Id)
                {
                    case '1':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1 = "";
                        break;
                    case '2':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_2 = "";
                        break;
                    case '3':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_3 = "";
                        break;
                    case '4':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_4 = "";
                        break;
                    case '5':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_5 = "";
                        break;
                    case '6':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_6 = "";
                        break;
                    case '7':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_7 = "";
                        break;
                    case '8':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_8 = "";
                        break;
                    case '9':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_9 = "";
                        break;
                    case 'A':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_A = "";
                        break;
                    case 'B':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_B = "";
                        break;
                    case 'C':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_C = "";
                        break;
                    case 'D':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_D = "";
                        break;
                    case 'E':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_E = "";
                        break;
                    case 'F':
                        App.CurrentConfiguration.AppBllNetworkDetails.GroupName_F = "";
                        break;
                }
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage, true);
                    WaitingPage = null;
                }
                // The page closes only after saving and removing the popup. On failure the popup
                // is removed and the page stays open.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
                try
                {
                    if (WaitingPage != null)
                    {
                        await Navigation.RemovePopupPageAsync(WaitingPage, true);
                        WaitingPage = null;
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the address of the first driver of the first lamp that has this IdLamp and a
        /// non-empty BllMac on that first driver. It returns an empty string when no lamp qualifies
        /// or the lookup throws.
        /// </summary>
        private string GetAddressBllDaliInterface(string IdLamp)
        {
            try
            {
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (lamp.IdLamp == IdLamp && lamp.ListLampDrivers[0].BllMac != "")
                    {
                        return lamp.ListLampDrivers[0].BllAddress;
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// All three action buttons are disabled before the tap animation, so repeated taps cannot
        /// start a second navigation. Add is enabled again in OnAppearing, when the page is shown
        /// after GroupUpdate.
        /// </summary>
        private async void btnAddLamps_Tapped(object sender, EventArgs e)
        {
            if (btnAddLamps.IsEnabled)
            {
                btnAddLamps.IsEnabled = false;
                btnRemoveLamps.IsEnabled = false;
                btnDeleteGroup.IsEnabled = false;
                await btnAddLamps.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnAddLamps.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PushAsync(new GroupUpdate(CurrentGroup.Id));
            }
        }

        /// <summary>
        /// Buttons are disabled for the same reason. RemoveLampsFromGroup is started without being
        /// awaited and enables them again itself.
        /// </summary>
        private async void btnRemoveLamps_Tapped(object sender, EventArgs e)
        {
            if (btnRemoveLamps.IsEnabled)
            {
                btnAddLamps.IsEnabled = false;
                btnRemoveLamps.IsEnabled = false;
                btnDeleteGroup.IsEnabled = false;
                await btnRemoveLamps.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRemoveLamps.ScaleTo(1, 50, Easing.Linear);
                RemoveLampsFromGroup();
            }
        }

        /// <summary>
        /// Delete does not disable the buttons. The AlertChoose check alone keeps a second
        /// confirmation popup from opening, and the popup's result arrives through
        /// App_EndOperation.
        /// </summary>
        private async void btnDeleteGroup_Tapped(object sender, EventArgs e)
        {
            if (btnDeleteGroup.IsEnabled)
            {
                await btnDeleteGroup.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnDeleteGroup.ScaleTo(1, 50, Easing.Linear);
                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelGroup), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                    await Navigation.PushPopupAsync(AlertChoose, true);
                }
            }
        }

        /// <summary>
        /// One connection candidate: a scanned device paired with the matching driver's password
        /// and address, and the device's signal strength used for ordering.
        /// </summary>
        public class DeviceScan
        {
            public IDevice PriorLampDriver;
            /// <summary>
            /// Sent to the device after it connects.
            /// </summary>
            public string PriorLampDriverPassword;
            /// <summary>
            /// Passed to GetDeviceCheckConnection to check the connection.
            /// </summary>
            public string PriorLampDriverAddress;
            /// <summary>
            /// Taken from the scan result, and compared in descending order by TryToConnect.
            /// </summary>
            public int Rssi;
        }
    }
}
