/*
 * Drives the page that shows one stage of a dynamic scene: it builds the dashboard view model, and
 * before revealing the dashboard it makes sure the phone is linked over Bluetooth LE to one of the
 * network's lamp drivers. On appearing, the page subscribes to adapter, app and navigation-bar
 * events and starts InitDraderex. InitDraderex awaits InitBluetooth, which scans only when the
 * shared App.Bluetooth device list is empty. It then reuses the current link, drops surplus links
 * and starts over, or calls TryToConnect to try the strongest matching drivers. Two tick counters,
 * both registered under this page's ClassId, turn a stalled scan into an error banner and, on iOS,
 * cancel a stalled connect. OnDisappearing undoes the subscriptions and stops the timer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Plugin.BLE.Abstractions.Contracts;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneDashboardPage : ContentPage
    {
        /// <summary>
        /// Rebuilt on every appearance and after each configuration-change event, then set as the
        /// page's BindingContext.
        /// </summary>
        public DynamicSceneDashboardViewModel MyDashboard;
        /// <summary>
        /// Non-null only while the network-changed popup push is being awaited, so a second event
        /// arriving during that await shows no second popup.
        /// </summary>
        private AlertPopup Alert;
        /// <summary>
        /// True means the current connect attempt failed. TryToConnect sets it to true before
        /// building the candidate list, so an empty list ends in AlertErrorBLE.
        /// </summary>
        private bool bRetryConnection = false;
        private int RetryConnectionCount = 0;
        /// <summary>
        /// Advanced once per tick by CheckTimeoutScan and reset to 0 before each scan starts.
        /// </summary>
        private int TimeoutScanDeviceCounter = 0;
        /// <summary>
        /// Advanced once per tick by CheckTimeoutConnect and reset to 0 before each connect
        /// attempt.
        /// </summary>
        private int TimeoutConnectDeviceCounter = 0;
        /// <summary>
        /// One candidate for TryToConnect: a scanned BLE device whose name matched a driver, paired
        /// with that driver's password and address and the signal strength read at scan time.
        /// </summary>
        public class DeviceScan
        {
            public IDevice PriorLampDriver;
            public string PriorLampDriverPassword;
            public string PriorLampDriverAddress;
            public int Rssi;
        }
        private List<DeviceScan> ListDeviceScan = new List<DeviceScan>();
        /// <summary>
        /// With a value of 1, the retry loop in TryToConnect runs once per candidate: the first
        /// failure makes RetryConnectionCount 1, which is not below 1.
        /// </summary>
        private int CONNECTION_ATTEMPTS_MAX = 1;
        /// <summary>
        /// Upper bound on how many of the strongest-signal candidates TryToConnect will try.
        /// </summary>
        private static int MAX_DEVICE_TRY_TO_CONNECT = 5;
        /// <summary>
        /// Scan alarm threshold: the counter must exceed 20, so the error shows on the 22nd tick
        /// after a reset to 0.
        /// </summary>
        private int TIMEOUT_SCAN_DEVICE_SEC = 20;
        /// <summary>
        /// Connect threshold: the counter must exceed 3, so the stop happens on the 5th tick after
        /// a reset to 0.
        /// </summary>
        private int TIMEOUT_CONNECT_DEVICE_SEC = 3;

        private DynamicScene SelecetedScene;
        private int SelectedPhase;

        /// <summary>
        /// Stores the scene and stage for later view model and navigation use. Hides the built-in
        /// navigation bar, because the page's own NavigationBar control is used instead, and sets a
        /// 20-unit footer only on the iPhone X model; every other device gets 0. Any exception is
        /// swallowed.
        /// </summary>
        public DynamicSceneDashboardPage(DynamicScene Scene, int ScenePhase)
        {
            InitializeComponent();
            try
            {
                SelecetedScene = Scene;
                SelectedPhase = ScenePhase;
                NavigationPage.SetHasNavigationBar(this, false);
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = 0; ;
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
            catch { }
        }

        /// <summary>
        /// Answer to View/Vm events 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // A touched item is matched to a network lamp by name. The first match opens its
                // colour settings for the current stage as a modal page, and an item with no
                // matching lamp does nothing.
                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    foreach (LampDetails MyLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (  MyLamp.LampName == ((LampSceneDetails)e.Data).LampName)
                        {
                            await Navigation.PushModalAsync(new DynamicSceneSettingsColorPage(MyLamp, true, SelectedPhase));
                            return;
                        }
                    }
                    return;
                }
                else if (e.Type == App.EnumEventType.receivenewconfigurationstring)
                {
                    // Alert Network Changed
                    if (Alert == null)
                    {
                        // The Alert field is cleared only after the popup push completes.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNetworkChanged);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }

                    // The dashboard is rebuilt from the same scene and stage so it reflects the
                    // new configuration. Unlike OnAppearing, this handler puts the network name in
                    // the subtitle, not the stage.
                    MyDashboard = new DynamicSceneDashboardViewModel(MasterName: SelecetedScene.BllMasterName, SceneDestination: SelecetedScene.BllSceneDestionation, ScedeId: SelectedPhase, Checked: true);
                    this.BindingContext = MyDashboard;

                    if (App.CurrentConfiguration != null)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                        {
                            NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                        }
                        else
                        {
                            NavigationBar.Subtitle = AppResources.txtError_006;
                        }
                    }
                    else
                    {
                        NavigationBar.Subtitle = AppResources.txtError_006;
                    }
                }
            }
            catch (Exception)
            {

            }
        }
        #region OVERRIDE EVENT
        /// <summary>
        /// Each appearance resets the selection, rebuilds the dashboard and subscribes the handlers
        /// that OnDisappearing removes. It then starts the connection sequence without awaiting it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                NavigationBar.Title = SelecetedScene.BllNameScene;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;

                // Clears the shared selection so that items picked on a previous page do not carry
                // over.
                App.lstItemsSelected.Clear();
                // Display List
                MyDashboard = new DynamicSceneDashboardViewModel(MasterName: SelecetedScene.BllMasterName, SceneDestination: SelecetedScene.BllSceneDestionation, ScedeId: SelectedPhase, Checked: true);
                this.BindingContext = MyDashboard;

                // Display scene stage in navigation bar
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    // Subtitle reads as the stage label, a space and the phase number, e.g. phase
                    // 2 gives the label followed by " 2".
                    NavigationBar.Subtitle = AppResources.txtDynamicSceneStage + " "+ SelectedPhase.ToString();
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
                // When App.Bluetooth is still null, these three subscriptions are skipped here and
                // InitBluetooth makes them instead when it creates the instance. Either way, each
                // handler is attached once per appearance.
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperationDraderex;
                }



                NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                InitDraderex();

                // InitDraderex returns at its first await, so this line runs while scanning or
                // connecting is still under way. App.Bluetooth is set by then, because
                // InitBluetooth creates it before awaiting anything.
                if (App.Bluetooth.ConnectedDevice ==null)
                {
                    // Flags a scan in progress for the shared Ble object while no device is linked
                    // yet.
                    App.Bluetooth.DashboardScanning = true;
                }



            }
            catch (Exception)
            {
                // Only a missing configuration changes the subtitle. Other failures leave the page
                // as far as it got.
                if (App.CurrentConfiguration ==  null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Raised when page removed from view.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Mirrors the subscriptions made in OnAppearing and InitBluetooth, so a page that is
            // no longer shown does not react to adapter or app events.
            try
            {
                if (App.Bluetooth != null)
                {
                   
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                    App.EndOperation -= App_EndOperationDraderex;
                }

                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
                NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;

                App.Bluetooth.DashboardScanning = false;
                WaitIndicator.IsRunning = false;
                // StopTimerForSubscriber takes only this page's ClassId, so this stops whichever
                // timeout timer the page last started.
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception)
            {

            }
            // Kept outside the try block so the base call runs even when a cleanup step throws.
            base.OnDisappearing();
        }
        #endregion

        #region Timers
        /// <summary>
        /// Timer callback for the scan timeout. The counter check runs on the UI thread because it
        /// may update controls through AlertErrorBLE. App.CheckTimerEnd decides whether the timer
        /// keeps running.
        /// </summary>
        public bool tick_TimeoutScanDevice()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutScan();
                });
            }
            catch (Exception)
            {
            }

            return (App.CheckTimerEnd()); // true = Repeat again, False = Stop the timer
        }
        void CheckTimeoutScan()
        {
            // Both timeout timers register under the same ClassId, so this check only tells
            // whether some timer of this page is still subscribed.
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    if (TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        //Alert Error BLE
                        AlertErrorBLE();

                        App.StopTimerForSubscriber(this.ClassId);
                        TimeoutScanDeviceCounter = 0;
                    }
                    // Runs after the reset as well, so the counter is 1 after an alarm. Callers
                    // reset it to 0 again before starting a new scan timer.
                    TimeoutScanDeviceCounter = TimeoutScanDeviceCounter + 1;
                }
                catch
                {
                }
            }

        }

        /// <summary>
        /// Timer callback for the per-device connect timeout. It mirrors tick_TimeoutScanDevice but
        /// drives CheckTimeoutConnect.
        /// </summary>
        public bool tick_TimeoutDriverConnect()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutConnect();
                });
            }
            catch (Exception)
            {
            }

            return (App.CheckTimerEnd()); // true = Repeat again, False = Stop the timer
        }
        void CheckTimeoutConnect()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // On iOS the pending connect is cancelled through the Ble cancellation token,
                    // so ConnectToKnownDeviceAsync can return and TryToConnect can move on. On
                    // other platforms only the timer stops.
                    if (TimeoutConnectDeviceCounter > TIMEOUT_CONNECT_DEVICE_SEC)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            App.Bluetooth.CancellationTokenCancel();
                        }
                        App.StopTimerForSubscriber(this.ClassId);
                        TimeoutConnectDeviceCounter = 0;
                    }
                    TimeoutConnectDeviceCounter = TimeoutConnectDeviceCounter + 1;
                }
                catch
                {
                }
            }

        }
        #endregion

       #region BUTTONS EVENTS
        /// <summary>
        /// View command raised by btnRefresh_EventClick event.
        /// This method is refresh the view.
        /// </summary>
        private void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Starting over only when the adapter is idle avoids launching a second scan on
                // top of one already in progress.
                if (App.Bluetooth.Adapter.IsScanning == false)
                {
                    InitDraderex();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// View command raised by btnAdd_EventClick event.
        /// This method is adding a new group.
        /// </summary>
        private async void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            try
            {
                //Show alert input popup
                var popupPage = new InputPopup(AppResources.txtNewGroup, AppResources.txtGroupName);
                await Navigation.PushPopupAsync(popupPage);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// View command raised by  btnCancel_EventClick event.
        /// This method clears the selected item and refreshes the item template.
        /// </summary>
        private void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                App.EndOperationEventArgs MyArgs = null;
                // Broadcasts an EventSelectedItem event with Data 0 to every App.EndOperation
                // listener, then calls Refresh on a newly built item template.
                MyArgs = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                MyArgs.Data = 0;
                App.RaiseEvent(this, MyArgs);

                DashboardVariantItemTemplate MyTemplate = new DashboardVariantItemTemplate();
                MyTemplate.Refresh();
            }
            catch (Exception)
            {
            }
        }
        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region FUNCTIONS
        /// <summary>
        /// init bluetooth, event and check connection 
        /// </summary>
        public async void InitDraderex()
        {
            try
            {
                // InitBluetooth may await a full device scan before the connection checks below
                // run.
                await InitBluetooth();

                bool BleOk = false;
                // Android needs the BLE state reported as on. Other platforms also accept the
                // adapter being merely available.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.Bluetooth.IsBleStateOn == true)
                    {
                        BleOk = true;
                    }
                }
                else
                {
                    if ((App.Bluetooth.IsBleStateOn == true)
                        || (App.Bluetooth.IsBleAvaiable == true))
                    {
                        BleOk = true;
                    }
                }

                if (BleOk)
                {
                    //Try to Connect.
                    if (App.Bluetooth.ConnectedDevice == null)
                    {
                        TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                    }
                    else
                    {
                        if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 1)
                        {
                            bool bDisconnectionOk = true;
                            // Iterates over a ToList copy because disconnecting changes the
                            // adapter's ConnectedDevices collection. Each successful disconnect is
                            // followed by a 250 ms pause.
                            foreach (IDevice MyBleDevice in App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.ToList())
                            {
                                if (await App.Bluetooth.DisconnectToKnownDeviceAsync(MyBleDevice))
                                {
                                    await Task.Delay(250);
                                }
                                else
                                {
                                    bDisconnectionOk = false;
                                }
                            }
                            //Reconnect
                            if (bDisconnectionOk)
                            {
                                // After every link has been dropped, the method calls itself to go
                                // through the scan and connect path again with a clean state.
                                InitDraderex();
                            }
                            else
                            {
                                AlertErrorBLE();
                            }
                        }
                        else
                        {
                            //Check if already connected to device.
                            if (IsAlreadyConnected())
                            {
                                // The existing link already belongs to this network, so the
                                // dashboard is shown without reconnecting.
                                WaitIndicator.IsRunning = false;
                                App.Bluetooth.DashboardScanning = false;
                                DashboardGrid.IsVisible = true;

                                lblMsgError.Text = "";
                                lblMsgError.IsVisible = false;
                                NavigationBar.IsRefreshVisible = false;
                            }
                            else
                            {
                                TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                            }
                        }
                    }
                }
                else
                {
                    // Bluetooth is off or unusable: the dashboard is hidden, the BLE error text
                    // from txtError_002 is shown and the refresh button lets the user retry.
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
        /// The adapter ended its own scan. Stopping this page's timer and zeroing the counter keeps
        /// the tick-based timeout from counting on after the scan has finished.
        /// </summary>
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            try
            {
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception)
            {
            }
        }

        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            // The event may arrive off the UI thread, so reconnection is started on the main
            // thread, where InitDraderex can update controls.
            Device.BeginInvokeOnMainThread(() =>
            {
                InitDraderex();
            });
        }

        /// <summary>
        /// init Bluetoth
        /// </summary>
        private async Task InitBluetooth()
        {
            try
            {
                //Check if bluetooth exist.
                if (App.Bluetooth == null)
                {
                    // Created once and stored on App, so later pages reuse the same Ble object and
                    // its DeviceList.
                    App.Bluetooth = new Ble();

                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperationDraderex;
                }

                WaitIndicator.IsRunning = true;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                NavigationBar.IsRefreshVisible = false;

                // Marks the shared Ble object as scanning for the dashboard. TryToConnect,
                // AlertErrorBLE and OnDisappearing clear this flag again.
                App.Bluetooth.DashboardScanning = true;

                bool BleOk = false;
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.Bluetooth.IsBleStateOn == true)
                    {
                        BleOk = true;
                    }
                }
                else
                {
                    if ((App.Bluetooth.IsBleStateOn == true)
                        || (App.Bluetooth.IsBleAvaiable == true))
                    {
                        BleOk = true;
                    }
                }
                if (BleOk)
                {
                    // Scans only when no devices are cached. TryToConnect clears the cache when
                    // nothing matched, so the next call scans afresh. The scan timeout timer
                    // starts before the awaited scan so that a scan which never finishes still
                    // raises the error.
                    if (App.Bluetooth.DeviceList.Count == 0)
                    {
                        TimeoutScanDeviceCounter = 0;
                        App.StartTimer(tick_TimeoutScanDevice, this.ClassId);

                        await App.Bluetooth.StartScanForDevices(false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sort list. Connection to prior device lamp driver.
        /// Get MAX_DEVICE_TRY_TO_CONNECT closest device in BluetoothList,
        /// then try to connect peer device list.
        /// If failed, alert error connection.
        /// </summary>
        /// <returns>No return</returns>
        private async void TryToConnect(List<LampDetails> ListLamp)
        {
            try
            {
                // Matching is by exact name equality between a driver's BllSName and a scanned
                // device name. A device that matches drivers in several lamps gets one entry per
                // match.
                ListDeviceScan = new List<DeviceScan>();
                int NumDeviceTryToConnect = MAX_DEVICE_TRY_TO_CONNECT;

                bRetryConnection = true;

                WaitIndicator.IsRunning = true;
                App.Bluetooth.DashboardScanning = true;

                foreach (LampDetails Lamp in ListLamp)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        // find bluetooh device
                        foreach (IDevice device in App.Bluetooth.DeviceList)
                        {
                            if (Driver.BllSName == device.Name)
                            {
                                DeviceScan ScanDevice = new DeviceScan();
                                ScanDevice.PriorLampDriver = device;
                                ScanDevice.PriorLampDriverPassword = Driver.BllHwPassword;
                                ScanDevice.PriorLampDriverAddress = Driver.BllAddress;
                                ScanDevice.Rssi = device.Rssi;
                                ListDeviceScan.Add(ScanDevice);
                            }
                        }
                    }
                }

                // Sorts by RSSI in descending order, strongest first. For example, -70, -40 and
                // -55 become -40, -55 and -70.
                ListDeviceScan.Sort(delegate (DeviceScan item1, DeviceScan item2)
                {
                    return item2.Rssi.CompareTo(item1.Rssi);
                });

                // Caps the attempts at the number of candidates. With 3 candidates, 3 are tried;
                // with 8, only the first 5.
                if (ListDeviceScan.Count < MAX_DEVICE_TRY_TO_CONNECT)
                {
                    NumDeviceTryToConnect = ListDeviceScan.Count;
                }

                if (NumDeviceTryToConnect == 0)
                {
                    // With no candidates, the cached scan results are dropped so the next
                    // InitBluetooth performs a new scan.
                    App.Bluetooth.DeviceList.Clear();
                }

                // TRY TO CONNECT on max perior device.
                for (int iDevice = 0; iDevice < NumDeviceTryToConnect; iDevice++)
                {
                    // Each candidate starts from fresh lookup values and a zero retry count. The
                    // flag is cleared here and set again only on failure.
                    App.Bluetooth.ResetFindValues();
                    RetryConnectionCount = 0;
                    bRetryConnection = false;
                    do
                    {
                        TimeoutConnectDeviceCounter = 0;
                        // The connect timer guards only the connection call and is stopped as soon
                        // as that call returns.
                        App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);

                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListDeviceScan[iDevice].PriorLampDriver))
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListDeviceScan[iDevice].PriorLampDriverPassword);
                            App.StopTimerForSubscriber(this.ClassId);

                            // A link counts as working only if the address check succeeds and
                            // ResultCheckConnection then sees a firmware version string. Either
                            // failure marks a retry and waits 200 ms.
                            if (await App.Bluetooth.GetDeviceCheckConnection(ListDeviceScan[iDevice].PriorLampDriverAddress))
                            {
                                if (!ResultCheckConnection())
                                {
                                    bRetryConnection = true;
                                    RetryConnectionCount++;
                                    await Task.Delay(200);
                                }

                                // Conection BLE OK.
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
                            App.StopTimerForSubscriber(this.ClassId);
                            //TRY ANOTHER DRIVER
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            await Task.Delay(200);
                        }
                    }
                    while ((RetryConnectionCount < CONNECTION_ATTEMPTS_MAX) && (bRetryConnection == true));

                    // The flag is false only when a candidate passed every check. The first such
                    // device ends the loop and the dashboard is shown.
                    if (bRetryConnection == false) // if connect -> end
                    {
                        WaitIndicator.IsRunning = false;
                        App.Bluetooth.DashboardScanning = false;

                        //Disable Error
                        lblMsgError.Text = "";
                        lblMsgError.IsVisible = false;
                        NavigationBar.IsRefreshVisible = false;

                        DashboardGrid.IsVisible = true;
                        break;
                    }
                }

                // Still true when no candidate passed or when the list was empty.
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
        /// Disconnection to connected lamp drivers.
        /// Try to disconnect each connected device,
        /// or Alert Error connection.
        /// </summary>
        /// <returns>No return</returns>
        private async void TryToDisconnect(IDevice BleDevice)
        {

            // Walks ConnectedDevices by index, reading Count again on each pass. A failed
            // disconnect does not stop the loop, but after all devices have been tried it leads to
            // one alert.
            try
            {
                bool bDisconnectionOk = true;
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (int iDevice = 0; iDevice < App.Bluetooth.Adapter.ConnectedDevices.Count; iDevice++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[iDevice]))
                        {
                            await Task.Delay(250);
                        }
                        else
                        {
                            bDisconnectionOk = false;
                        }
                    }

                    if (bDisconnectionOk == false)
                    {
                        AlertErrorBLE();
                    }
                }
            }
            catch (Exception)
            {
                AlertErrorBLE();
            }
        }

        /// <summary>
        /// Check if already connected.
        /// Check if connected device name is includes in network list.
        /// </summary>
        /// <returns>
        /// return TRUE : if connected device name exit
        /// return FALSE : if conntectd device doesn't exist
        /// </returns>
        private bool IsAlreadyConnected()
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        // Compares names from the ninth character onward, so two names that differ
                        // only in their first 8 characters count as a match. A name shorter than 8
                        // characters, or no connected device, throws, and the catch returns false.
                        if (App.Bluetooth.ConnectedDevice.Name.Substring(8) == Driver.BllSName.Substring(8))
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
        /// Alert view with error on BLUETOOTH or BLE
        /// </summary>
        /// <returns></returns>
        public void AlertErrorBLE()
        {
            try
            {
                // Restores the network name as subtitle, replacing the stage label, or shows the
                // txtError_006 text when no name is set.
                if(App.CurrentConfiguration.AppBllNetworkDetails.NwkName !=null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                // Leaves refresh as the only active navigation-bar action and hides the dashboard
                // grid until a later connection succeeds.
                lblMsgError.Text = AppResources.txtError_003;
                lblMsgError.IsVisible = true;

                NavigationBar.IsRefreshVisible = true;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsCancelVisible     = false;
                NavigationBar.IsHamburgerVisible = false;

                WaitIndicator.IsRunning = false;
                App.Bluetooth.DashboardScanning = false;

                DashboardGrid.IsVisible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Check if connected device is ready
        /// </summary>
        /// <returns>
        /// return TRUE : if connected device FWVer exit
        /// return FALSE : if conntectd device FWVer doesn't exist
        /// </returns>
        private bool ResultCheckConnection()
        {
            try
            {
                // A non-empty firmware version string on the Ble object is taken as proof that the
                // driver answered after the password was sent.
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
        /// Close this view.
        /// </summary>
        private async void Closethis()
        {
            try
            {
                // Pops this page from the navigation stack. OnDisappearing then removes the
                // subscriptions.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
