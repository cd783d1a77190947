/*
 * Drives the dashboard page that shows the current network's lamp tiles, keeps one Bluetooth LE
 * link to a lamp driver of that network, and sends scene and grouping commands over it.
 * OnAppearing rebuilds the view model, wires the adapter, navigation-bar and App.EndOperation
 * handlers, and calls InitApplication. InitApplication scans through InitBluetooth and then either
 * keeps the existing link or calls TryToConnect to try the strongest matching drivers.
 * App.Bluetooth.DashboardScanning is the shared busy flag: it is raised while scanning or
 * connecting and lowered on success or in AlertErrorBLE, and no scene command is sent or scene
 * popup opened while it is raised. Tile taps and popup results come back through App_EndOperation,
 * which routes them to navigation, selection mode or AddNewGroup.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class DashboardMultipleTilesPage : ContentPage
    {
        /// <summary>
        /// View model bound as BindingContext. It is replaced with a new instance on each
        /// appearance and whenever a new configuration string arrives, so it reflects
        /// App.CurrentConfiguration as of the last rebuild.
        /// </summary>
        public DashboardMutipleTilesViewModel MyDashboard;

        /// <summary>
        /// Popup currently tracked by this page. Most pushes set it, await the push and reset it to
        /// null, so the null check keeps an overlapping call from pushing a second popup during
        /// that await. The network-changed alert instead stays assigned until the EventChoosePopup
        /// branch clears it.
        /// </summary>
        private AlertPopup Alert = null;
        private StaticSceneSettingsPopup ScenePopup = null;

        /// <summary>
        /// Group name typed in the input popup, stored by App_EndOperation just before AddNewGroup
        /// reads it.
        /// </summary>
        private string strNewGroupName;
        /// <summary>
        /// True while at least one tile is selected; only then is an input-popup result treated as
        /// a new group name. It is cleared when the selection drops to zero or once AddNewGroup has
        /// been started.
        /// </summary>
        private bool IsNewGroup = false;
        /// <summary>
        /// Outcome flag of TryToConnect: true means the current candidate failed, or there was
        /// none, and AlertErrorBLE is shown at the end.
        /// </summary>
        private bool bRetryConnection;

        /// <summary>
        /// Attempts made on the current candidate driver; reset to 0 for each candidate and
        /// compared with CONNECTION_ATTEMPTS_MAX.
        /// </summary>
        private int RetryConnectionCount = 0;
        /// <summary>
        /// Ticks counted by CheckTimeoutScan since the scan timer started; reset to 0 when that
        /// timer starts or is stopped.
        /// </summary>
        private int TimeoutScanDeviceCounter = 0;
        /// <summary>
        /// Ticks counted by CheckTimeoutConnect for the current connection attempt; reset before
        /// each ConnectToKnownDeviceAsync call.
        /// </summary>
        private int TimeoutConnectDeviceCounter = 0;

        /// <summary>
        /// Upper bound on how many of the strongest matching drivers TryToConnect tries in one
        /// pass.
        /// </summary>
        private static int MAX_DEVICE_TRY_TO_CONNECT = 5;

        /// <summary>
        /// Pairs a device found in the scan with the password and address that the network
        /// configuration holds for the driver of the same name, plus the signal strength used to
        /// order the candidates.
        /// </summary>
        public class DeviceScan
        {
            public Plugin.BLE.Abstractions.Contracts.IDevice PriorLampDriver;
            public string PriorLampDriverPassword;
            public string PriorLampDriverAddress;
            /// <summary>
            /// Signal strength copied when the entry is built; higher values sort first, e.g. -55
            /// before -70.
            /// </summary>
            public int Rssi;
        }

        /// <summary>
        /// Candidate list rebuilt on every TryToConnect call and ordered strongest signal first.
        /// </summary>
        List<DeviceScan> ListDeviceScan = new List<DeviceScan>();

        /// <summary>
        /// With a value of 1 the do-while in TryToConnect runs exactly once per candidate: a
        /// failure raises RetryConnectionCount to 1, which ends the loop.
        /// </summary>
        private int CONNECTION_ATTEMPTS_MAX = 1;
        /// <summary>
        /// Threshold for CheckTimeoutScan. The check compares before incrementing, so with 20 the
        /// error fires on the 22nd tick after a reset, when the counter holds 21.
        /// </summary>
        private int TIMEOUT_SCAN_DEVICE_SEC = 20;
        /// <summary>
        /// Threshold for CheckTimeoutConnect: with 3 the attempt is stopped on the 5th tick, when
        /// the counter holds 4.
        /// </summary>
        private int TIMEOUT_CONNECT_DEVICE_SEC = 3;


        /// <summary>
        /// Hides the platform navigation bar; titles and buttons come from the page's own
        /// NavigationBar element. The footer row gets 20 units only when the platform is not
        /// Android and App.IosModel reports Iphone_X, and 0 otherwise. Any exception from this
        /// layout setup is ignored.
        /// </summary>
        public DashboardMultipleTilesPage()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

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
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Central handler for App.EndOperation, subscribed while the page is shown. It branches on
        /// e.Type and casts e.Data to match: a LampDetails for a tile tap, an int selection count,
        /// and a string for the input, scene and choose popups. Any exception, including a failed
        /// cast, is swallowed, so an unexpected payload leaves the page unchanged.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventTouchItem)
                {

                    LampDetails Lamp = (LampDetails)e.Data;

                    // A tile with drivers is a single device, and its first driver decides which
                    // screen opens. If that driver is neither a lamp nor a button, nothing is
                    // opened.
                    if (Lamp.ListLampDrivers.Count > 0)
                    {
                        if (Lamp.ListLampDrivers[0].IsLamp == true)
                        {
                            await Navigation.PushModalAsync(new LampsControl(Lamp));

                            return;

                        }
                        else if (Lamp.ListLampDrivers[0].IsButton == true)
                        {
                            // The extra true argument is passed only when the matching driver in
                            // the live configuration has EnOcean entries.
                            if (HasDeviceEnOceanConfiguration(Lamp))
                            {
                                await Navigation.PushModalAsync(new DeviceControl(Lamp, true));
                            }
                            else
                            {
                                await Navigation.PushModalAsync(new DeviceControl(Lamp));
                            }
                            return;
                        }
                    }
                    else
                    {
                        // A tile without drivers stands for a group. The group id is the first
                        // character of IdLamp (IdLamp "B" gives 'B'), and the members are looked
                        // up from the current configuration by that id. An empty IdLamp throws
                        // here, and the tap is ignored.
                        Group Group = new Group();

                        Group.Name = Lamp.Title;
                        Group.Id = Lamp.IdLamp.ToCharArray()[0];
                        Group.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Group.Id);

                        await Navigation.PushModalAsync(new LampsControl(Group));

                        return;
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    // Data is the selection count. A positive count switches the bar to selection
                    // mode, with the count of App.lstItemsSelected appended to the title (3
                    // selected tiles give txtLampsSelected + "3"). It also arms IsNewGroup so the
                    // next input result creates a group; zero restores the normal bar.
                    if ((int)e.Data > 0)
                    {
                        IsNewGroup = true;
                        NavigationBar.Title = AppResources.txtLampsSelected + App.lstItemsSelected.Count.ToString();
                        NavigationBar.IsAddVisible = true;
                        NavigationBar.IsHamburgerVisible = false;
                        NavigationBar.IsCancelVisible = true;
                    }
                    else
                    {
                        IsNewGroup = false;
                        NavigationBar.IsAddVisible = false;
                        NavigationBar.IsHamburgerVisible = true;
                        NavigationBar.IsCancelVisible = false;
                        NavigationBar.Title = AppResources.titleCurrentNetwork;
                    }
                }
                else if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // Input Popup
                    if ((string)e.Data != null)
                    {
                        // Honoured only in selection mode. AddNewGroup is async void and runs on
                        // its own, so IsNewGroup is cleared right after the call starts, not after
                        // it finishes.
                        if (IsNewGroup)
                        {
                            strNewGroupName = (string)e.Data;
                            AddNewGroup();
                            IsNewGroup = false;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.receivenewconfigurationstring)
                {
                    // The network-changed alert is pushed only if no popup is tracked. It stays in
                    // Alert until the EventChoosePopup branch resets it, so repeated configuration
                    // events do not stack alerts.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNetworkChanged, false, true, false);
                        await Navigation.PushPopupAsync(Alert, true);
                    }

                    // Rebuilds the tiles from the new configuration and refreshes the subtitle.
                    // The subtitle falls back to txtError_006 when there is no configuration or no
                    // network name.
                    MyDashboard = new DashboardMutipleTilesViewModel(App.CurrentConfiguration, true, true);

                    BindingContext = MyDashboard;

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
                else if (e.Type == App.EnumEventType.EventScenePopup)
                {
                    // Scene Popup
                    if ((string)e.Data != null)
                    {
                        // The scene popup's string is the chosen static scene name, which
                        // PlayStasticScene looks up and broadcasts.
                        PlayStasticScene((string)e.Data);

                    }

                    //Adjust scene button
                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Choose Popup
                    Alert = null;

                    // The tracked popup is cleared first, so any answer releases the guard. Only
                    // an OK answer restarts the connection flow, and only when the adapter is not
                    // already scanning.
                    if ((string)e.Data != null)
                    {
                        if ((string)e.Data == AppResources.txtOK)
                        {
                            if (!App.Bluetooth.Adapter.IsScanning)
                            {
                                InitApplication();
                            }

                        }
                    }
                }

                
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Plays a static scene by name as a broadcast. It requires no dashboard scan in progress,
        /// a non-empty network name and a connected device; if UseCmdBroadcast is anything but "1",
        /// the permits-denied alert is shown instead. The scene id is appended as three digits
        /// (BllIdScene 7 gives "007"), and a second fixed command follows 500 ms later.
        /// </summary>
        private async void PlayStasticScene(string StaticSceneName)
        {
            try
            {
                if (!App.Bluetooth.DashboardScanning)
                {
                    if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.ConnectedDevice != null)
                    {
                        StaticScene ReproduceStaticScene = GetCurrentStaticScene(StaticSceneName);

                        if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                        {
                            await App.Bluetooth.SendCommand("SMS LNFFFFGS" + ReproduceStaticScene.BllIdScene.ToString("D3"), true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Linear search of App.DefaultGroupStaticSceneList. It returns the first scene whose
        /// BllNameScene equals the name exactly, with case counting, or null when none matches or
        /// the list cannot be read.
        /// </summary>
        private StaticScene GetCurrentStaticScene(string StaticSceneName, int CurrentDriver = 0)
        {
            try
            {
                foreach (StaticScene CurrentStaticScene in App.DefaultGroupStaticSceneList)
                {
                    if (CurrentStaticScene.BllNameScene == StaticSceneName)
                    {
                        return CurrentStaticScene;
                    }
                }

            }
            catch (Exception) { }
            return null;
        }

        /// <summary>
        /// Runs each time the page becomes visible. It resets the bar to its normal state, labels
        /// the five scene buttons with scene 4 starting in its OFF text, clears any tile selection
        /// and rebuilds the view model before starting the Bluetooth flow.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                NavigationBar.Title = AppResources.titleCurrentNetwork;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;

                lblScene_1.Text = AppResources.txtStaticScene + " " + (1).ToString();
                lblScene_2.Text = AppResources.txtStaticScene + " " + (2).ToString();
                lblScene_3.Text = AppResources.txtStaticScene + " " + (3).ToString();
                lblScene_4.Text = AppResources.txtScene_4_OFF;
                lblScene_5.Text = AppResources.txtOther;

                //Create Dashboard Layout
                App.lstItemsSelected.Clear();
                MyDashboard = new DashboardMutipleTilesViewModel(App.CurrentConfiguration, true, true);
                BindingContext = MyDashboard;

                //Application Title Setup
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                //Subscribe Events 
                if (App.Bluetooth != null)
                {
                    // Handlers are added here only when Ble already exists. When it does not,
                    // InitBluetooth creates it and adds the same three handlers, so each
                    // appearance subscribes once; OnDisappearing removes them.
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
                }

                // Bar button handlers are added every time and removed in OnDisappearing, keeping
                // one subscription per visible period.
                NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;

                // InitApplication is async void and runs synchronously up to its first await.
                // InitBluetooth assigns App.Bluetooth before awaiting anything, so the next line
                // can read it even on the first appearance.
                InitApplication();

                // Marks the dashboard as busy while no device is linked, which keeps scene
                // commands from being sent until a connection succeeds or AlertErrorBLE clears the
                // flag.
                if (App.Bluetooth.ConnectedDevice == null)
                {
                    App.Bluetooth.DashboardScanning = true;
                }   
            }
            catch (Exception)
            {
                // Failures in the steps above land here. Only the subtitle is updated, and only
                // when there is no configuration.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Undoes OnAppearing: it removes the same handlers, clears the busy flag and stops the
        /// spinner. If a timer is still registered under this page's ClassId, it is stopped and the
        /// scan counter is reset.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                if (App.Bluetooth != null)
                {
                    //UnSubscribe Events 
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                    App.EndOperation -= App_EndOperation;
                }

                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
                NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;

                App.Bluetooth.DashboardScanning = false;

                WaitIndicator.IsRunning = false;

                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutScanDeviceCounter = 0;
                }

            }
            catch (Exception) { }

            base.OnDisappearing();
        }

        /// <summary>
        /// Process Every wake up Time for scanning timeout
        /// </summary>
        /// <returns>True to rearm timer.</returns>
        public bool tick_TimeoutScanDevice()
        {
            // Called by the App timer registered in InitBluetooth. The check touches UI elements,
            // so it is queued to the main thread. The return value comes straight from
            // App.CheckTimerEnd and is computed before the queued check has run.
            try
            {
                //To solve Thread problems we invoke the method throug device
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    //Process Every wake up
                    CheckTimeoutScan();

                });

            }
            catch (Exception) { }

            //Check if we need rearm timer
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Check Timeout Scan Device. If Expire Launch event Error Scan
        /// </summary>

        private void CheckTimeoutScan()
        {
            // Acts only while this page's ClassId is still registered, so a tick already queued
            // when the timer stopped does nothing. With the threshold of 20, the counter climbs
            // from 0 to 21 over 21 ticks. On the 22nd tick, 21 > 20 raises AlertErrorBLE, stops
            // the timer and resets the counter to 0, and the increment below then leaves it at 1.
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

        /// <summary>
        /// Process Every wake up Time for connection timeout
        /// </summary>
        /// <returns>True to rearm timer.</returns>
        public bool tick_TimeoutDriverConnect()
        {
            // Same pattern as the scan tick, for the timer started before each connection attempt
            // in TryToConnect.
            try
            {
                //To solve Thread problems we invoke the method throug device
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    //Process Every wake up
                    CheckTimeoutConnect();

                });

            }
            catch (Exception) { }

            //Check if we need rearm timer
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Check Timeout Connect Device. If Expire Launch event Error Connection
        /// </summary>

        private void CheckTimeoutConnect()
        {
            // With the threshold of 3, the 5th tick exceeds it. On iOS the pending Bluetooth
            // operation is cancelled through App.Bluetooth.CancellationTokenCancel; on other
            // platforms only the timer is stopped. No alert is shown here, because TryToConnect
            // reports failed attempts itself.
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
        /// Refresh restarts the whole connection flow, but it is skipped while the adapter is still
        /// scanning.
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
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the group-name input popup. The entered text returns through App_EndOperation as
        /// EventInputPopup and is used only if IsNewGroup is still set.
        /// </summary>
        private async void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            try
            {
                InputPopup Input = new InputPopup(AppResources.txtNewGroup, AppResources.txtGroupName, false);
                await Navigation.PushPopupAsync(Input, true);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Leaves selection mode by raising the same EventSelectedItem, with a count of 0, that
        /// App_EndOperation handles. It then calls Refresh on a newly created tile template.
        /// </summary>
        private void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                App.EndOperationEventArgs Item = null;
                Item = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Item.Data = 0;
                App.RaiseEvent(this, Item);

                DashboardVariantItemTemplate o = new DashboardVariantItemTemplate();
                o.Refresh();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Chooses between reusing the current link and connecting anew. It awaits InitBluetooth
        /// and then checks that Bluetooth is usable: Android needs IsBleStateOn, while other
        /// platforms accept IsBleStateOn or IsBleAvaiable. It is re-entered from refresh,
        /// connection loss, the choose popup and from itself.
        /// </summary>
        public async void InitApplication()
        {


            try
            {

                //Inicialize if needed
                await InitBluetooth();

                bool BluetoothFeature = false;
                //Check Bluetooth is Enabled or is avaiable

                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn)
                    {
                        BluetoothFeature = true;
                    }
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                    {
                        BluetoothFeature = true;
                    }
                }

                if (BluetoothFeature)
                {
                    //If not connected device try to connect, else have already connection

                    if (App.Bluetooth.ConnectedDevice == null)
                    {
                        // TryToConnect is started without awaiting. It matches against whatever
                        // App.Bluetooth.DeviceList holds at that moment.
                        TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                    }
                    else
                    {

                        // More than one live link: each listed device is disconnected, with a 250
                        // ms pause after each. The loop runs over a ToList copy, so disconnections
                        // do not change the collection being looped. If more than one link remains
                        // afterwards, the error is shown; otherwise the method runs again from the
                        // top.
                        if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 1)
                        {

                            foreach (Plugin.BLE.Abstractions.Contracts.IDevice ble in App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.ToList())
                            {
                                await App.Bluetooth.DisconnectToKnownDeviceAsync(ble);
                                await Task.Delay(250);
                            }

                            if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 1)
                            {
                                AlertErrorBLE();
                            }
                            else
                            {
                                InitApplication();
                            }

                        }
                        else
                        {

                            // One link or none in ConnectedDevices: the link is kept only if
                            // IsAlreadyConnected says it belongs to this network, otherwise
                            // TryToConnect looks for a driver of this network.
                            if (IsAlreadyConnected())
                            {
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
                    // Bluetooth is off or unavailable: the tiles are hidden and txtError_002 is
                    // shown, together with the refresh button that reruns this method.
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                    NavigationBar.IsRefreshVisible = true;
                    lblMsgError.Text = AppResources.txtError_002;
                    lblMsgError.IsVisible = true;
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// The adapter's own scan timeout stops this page's scan timer, so CheckTimeoutScan no
        /// longer counts toward its error threshold for that scan.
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
            catch (Exception) { }
        }



        /// <summary>
        /// The restart is marshalled to the main thread because InitApplication updates UI
        /// elements.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                InitApplication();

            });
        }


        /// <summary>
        /// Creates App.Bluetooth on first use and subscribes the page's handlers to it, shows the
        /// spinner and marks the dashboard busy. A scan starts only when Bluetooth is usable and
        /// App.Bluetooth.DeviceList is empty, so a non-empty list from an earlier scan is reused as
        /// is. TryToConnect clears the list when none of its devices match, which makes the next
        /// call scan again.
        /// </summary>
        private async Task InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();

                    //Subscribe Events 
                    App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
                }


                //Init Scan
                WaitIndicator.IsRunning = true;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                NavigationBar.IsRefreshVisible = false;
                App.Bluetooth.DashboardScanning = true;

                bool BluetoothFeature = false;

                //Check Bluetooth is Enabled or is avaiable

                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn)
                    {
                        BluetoothFeature = true;
                    }
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                    {
                        BluetoothFeature = true;
                    }
                }

                if (BluetoothFeature)
                {
                    if (App.Bluetooth.DeviceList.Count == 0)
                    {
                        TimeoutScanDeviceCounter = 0;
                        // The timeout timer is registered under ClassId before the scan begins, so
                        // CheckTimeoutScan can raise AlertErrorBLE if the scan outlasts the
                        // threshold.
                        App.StartTimer(tick_TimeoutScanDevice, ClassId);

                        await App.Bluetooth.StartScanForDevices(false);
                    }
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Connects to a driver of the given lamps. Each scanned device whose Name equals a
        /// driver's BllSName becomes a candidate, so a device matching two drivers appears twice.
        /// Candidates are sorted by RSSI, strongest first, and at most MAX_DEVICE_TRY_TO_CONNECT
        /// are tried in that order, one attempt each. The first one that connects, takes the
        /// password, passes GetDeviceCheckConnection and reports a firmware version ends the search
        /// and shows the dashboard.
        /// </summary>
        private async void TryToConnect(List<LampDetails> ListLamp)
        {
            try
            {

                ListDeviceScan = new List<DeviceScan>();
                int NumDeviceTryToConnect = MAX_DEVICE_TRY_TO_CONNECT;

                // Starts as true, so an empty candidate list skips the loop and still ends in
                // AlertErrorBLE.
                bRetryConnection = true;

                WaitIndicator.IsRunning = true;
                App.Bluetooth.DashboardScanning = true;

                foreach (LampDetails Lamp in ListLamp)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        foreach (Plugin.BLE.Abstractions.Contracts.IDevice CurrentDevice in App.Bluetooth.DeviceList)
                        {
                            if (Driver.BllSName == CurrentDevice.Name)
                            {
                                //Adapt find the correct values
                                DeviceScan Dev = new DeviceScan();
                                Dev.PriorLampDriver = CurrentDevice;
                                Dev.PriorLampDriverPassword = Driver.BllHwPassword;
                                Dev.PriorLampDriverAddress = Driver.BllAddress;
                                Dev.Rssi = CurrentDevice.Rssi;

                                ListDeviceScan.Add(Dev);
                            }
                        }
                    }
                }

                // Comparing item2 with item1 gives descending order: RSSI values -48, -80 and -62
                // are tried as -48, -62, -80.
                ListDeviceScan.Sort((item1, item2) => item2.Rssi.CompareTo(item1.Rssi));

                //If the device is not avaiable to try priority device, try all available
                if (ListDeviceScan.Count < MAX_DEVICE_TRY_TO_CONNECT)
                {
                    // With 3 candidates all 3 are tried; with 8, only the first 5.
                    NumDeviceTryToConnect = ListDeviceScan.Count;
                }

                // No scanned device belongs to this network, so the cached scan results are
                // dropped and the next InitBluetooth call starts a fresh scan instead of reusing
                // them.
                if (NumDeviceTryToConnect == 0)
                {
                    //Clean List Device, to get new devices
                    App.Bluetooth.DeviceList.Clear();
                }

                for (int i = 0; i < NumDeviceTryToConnect; i++)
                {

                    App.Bluetooth.ResetFindValues();

                    RetryConnectionCount = 0;
                    bRetryConnection = false;

                    do
                    {
                        // The connect timer covers only ConnectToKnownDeviceAsync and
                        // SendPasswordToConnectedDevice. It is stopped before the connection
                        // check, so the iOS cancellation in CheckTimeoutConnect cannot interrupt
                        // that check.
                        TimeoutConnectDeviceCounter = 0;
                        App.StartTimer(tick_TimeoutDriverConnect, ClassId);

                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListDeviceScan[i].PriorLampDriver))
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListDeviceScan[i].PriorLampDriverPassword);

                            App.StopTimerForSubscriber(ClassId);

                            // Success needs GetDeviceCheckConnection to return true for the stored
                            // address and ResultCheckConnection to see a firmware version. Either
                            // failure counts as one attempt, with a 200 ms pause before the loop
                            // condition is tested.
                            if (await App.Bluetooth.GetDeviceCheckConnection(ListDeviceScan[i].PriorLampDriverAddress))
                            {
                                if (ResultCheckConnection() == false)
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

                    // bRetryConnection still false means this candidate passed every check. The
                    // busy state is cleared, the dashboard is shown and the remaining candidates
                    // are skipped.
                    if (bRetryConnection == false)
                    {
                        //Hide Wait Indicator
                        WaitIndicator.IsRunning = false;
                        App.Bluetooth.DashboardScanning = false;
                        lblMsgError.Text = "";
                        lblMsgError.IsVisible = false;
                        NavigationBar.IsRefreshVisible = false;
                        DashboardGrid.IsVisible = true;
                        break;
                    }
                }

                // The flag is still true here when the last tried candidate failed or no candidate
                // existed.
                if (bRetryConnection == true)
                {
                    AlertErrorBLE();
                }
            }
            catch (Exception)
            {
                // An exception during the attempts is reported the same way as a failed
                // connection.
                AlertErrorBLE();
            }
        }

        /// <summary>
        /// Walks App.Bluetooth.Adapter.ConnectedDevices by index and asks for a disconnect of the
        /// entry at each index, pausing 250 ms after each success. A disconnect that reports false,
        /// or any exception, shows AlertErrorBLE. Nothing happens when
        /// App.Bluetooth.ConnectedDevice is null.
        /// </summary>
        private async void TryToDisconnect(Plugin.BLE.Abstractions.Contracts.IDevice BleDevice)
        {
            try
            {
                bool bDisconnectionOk = true;

                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (int i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]))
                        {
                            await Task.Delay(250);
                        }
                        else
                        {
                            bDisconnectionOk = false;
                        }
                    }

                    if (!bDisconnectionOk)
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

        private async void SendSingleScene(string strScene)
        {
        }

        /// <summary>
        /// Tells whether the current link belongs to this network. It compares the connected
        /// device's name with each driver's BllSName from character 8 onward, so the first eight
        /// characters are ignored: "ABCDEFGH1234" matches "ZZZZZZZZ1234". Both names must be at
        /// least eight characters long, since Substring(8) throws for shorter ones, and
        /// InitApplication's catch absorbs that exception.
        /// </summary>
        private bool IsAlreadyConnected()
        {
            foreach (LampDetails Lampada in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (LampDriverDetails Driver in Lampada.ListLampDrivers)
                {
                    if (App.Bluetooth.ConnectedDevice.Name.Substring(8) == Driver.BllSName.Substring(8))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Shows the connection error state: it restores the subtitle, leaves selection mode, hides
        /// the tiles and stops the spinner. With no lamps in the network it shows
        /// txtNotAvaiableLamps without a refresh button; otherwise it shows txtError_003 with
        /// refresh. Clearing DashboardScanning opens the scene buttons' gate, but those buttons
        /// still require a connected device.
        /// </summary>
        public void AlertErrorBLE()
        {
            try
            {
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 0)
                {
                    lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    NavigationBar.IsRefreshVisible = false;
                }
                else
                {
                    lblMsgError.Text = AppResources.txtError_003;
                    NavigationBar.IsRefreshVisible = true;
                }

                lblMsgError.IsVisible = true;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                WaitIndicator.IsRunning = false;
                App.Bluetooth.DashboardScanning = false;
                DashboardGrid.IsVisible = false;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// A link is judged valid when App.Bluetooth.strFwVer is not the empty string after
        /// GetDeviceCheckConnection has run; any exception counts as invalid.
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
        /// Creates a group from the selected tiles and writes it to each of their drivers. The name
        /// must be non-null, non-empty and at most 25 characters, and InsertNewGroup must not
        /// return 32; otherwise the bad-group-name alert is shown. Each driver then gets a write
        /// command with its four group slots, and the same slots are mirrored into
        /// App.CurrentConfiguration. Afterwards the configuration is rebuilt and saved, cloud
        /// refresh is requested when the user has it enabled, and the new group opens in
        /// LampsControl.
        /// </summary>
        private async void AddNewGroup()
        {
            try
            {
                LampDetails Lamp = new LampDetails();

                byte[] strIdGroup = new byte[4];

                if (strNewGroupName != null && strNewGroupName != "" && strNewGroupName.Length <= 25)
                {
                    byte cNewGroupId = (byte)App.CurrentConfiguration.InsertNewGroup(strNewGroupName);

                    if (cNewGroupId == 32)
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName, false, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            Alert = null;
                        }
                    }
                    else
                    {
                        DashboardGrid.IsVisible = false;
                        WaitIndicator.IsRunning = true;
                        NavigationBar.IsAddVisible = false;
                        NavigationBar.IsCancelVisible = false;
                        NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;

                        foreach (DashboardVariantItemTemplate Item in App.lstItemsSelected)
                        {
                            Lamp = (LampDetails)Item.BindingContext;

                            foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                            {
                                // A driver in no group has all four slots set to "0", and each
                                // slot then takes the new id: with new id G the slots become G, G,
                                // G, G.
                                if (Driver.BllFirstGroupId == "0" && Driver.BllSecondGroupId == "0" && Driver.BllThirdGroupId == "0" && Driver.BllFourthGroupId == "0")
                                {
                                    strIdGroup[0] = cNewGroupId;
                                    strIdGroup[1] = cNewGroupId;
                                    strIdGroup[2] = cNewGroupId;
                                    strIdGroup[3] = cNewGroupId;
                                }
                                else
                                {
                                    // Otherwise the first character of each slot string is taken
                                    // as a byte, so "A" becomes 65.
                                    strIdGroup[0] = (byte)Driver.BllFirstGroupId[0];
                                    strIdGroup[1] = (byte)Driver.BllSecondGroupId[0];
                                    strIdGroup[2] = (byte)Driver.BllThirdGroupId[0];
                                    strIdGroup[3] = (byte)Driver.BllFourthGroupId[0];

                                    // Finds the first slot that repeats an earlier one and gives
                                    // it the new id. Setting index and m to 4, together with the
                                    // break, ends both loops after one replacement. With new id G,
                                    // slots A, B, A, C become A, B, G, C, and slots 0, 0, 0, A
                                    // become 0, G, 0, A. When all four slots differ, nothing
                                    // changes and the new id is not written.
                                    for (int index = 0; index < 4; index++)
                                    {
                                        for (int m = index + 1; m < 4; m++)
                                        {
                                            if (strIdGroup[index] == strIdGroup[m])
                                            {
                                                strIdGroup[m] = cNewGroupId;
                                                index = m = 4;
                                                break;
                                            }
                                        }
                                    }
                                }

                                // BytesToString turns the four slot bytes into text, which is
                                // placed after the driver's BllAddress. The 600 ms pause follows
                                // every write before the next driver.
                                await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WS105" + App.Bluetooth.BytesToString(strIdGroup) + " ", true);

                                await Task.Delay(600);

                                // The selected tile's lamp is matched to the live configuration by
                                // LampName, then the driver by BllSName, and the slots are written
                                // back as one-character strings. Only the first match of each is
                                // updated.
                                for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; k++)
                                {
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].LampName == Lamp.LampName)
                                    {
                                        //Find Driver
                                        for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers.Count; j++)
                                        {
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers[j].BllSName == Driver.BllSName)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers[j].BllFirstGroupId = ((Char)strIdGroup[0]).ToString();
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers[j].BllSecondGroupId = ((Char)strIdGroup[1]).ToString();
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers[j].BllThirdGroupId = ((Char)strIdGroup[2]).ToString();
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[k].ListLampDrivers[j].BllFourthGroupId = ((Char)strIdGroup[3]).ToString();
                                                break;
                                            }
                                        }
                                        break;
                                    }
                                }
                            }
                        }

                        // Runs after all drivers are written, so the configuration string is
                        // rebuilt from the updated slots before it is saved.
                        App.CurrentConfiguration.UpdateConfigurationString();
                        await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                        if (App.CurrentUser.CloudEnabled)
                        {
                            App.CurrentConfiguration.CheckForCloudRefresh();
                        }

                        App.Settings.SaveListNetworks();
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                        // The group screen is built the same way as for a tapped group tile, with
                        // the new id as its character and the members looked up from the
                        // just-updated configuration.
                        Group Group = new Group();
                        Group.Name = strNewGroupName;
                        Group.Id = (char)cNewGroupId;
                        Group.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(Group.Id);

                        await Navigation.PushModalAsync(new LampsControl(Group));
                    }
                }
                else
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Scenes 1 to 3 share one pattern. A short tap animation (scale to 1.3 in 50 ms, hold 100
        /// ms, back in 50 ms) runs first, and the scene-4 label resets to its OFF text. The scene
        /// command is then sent only when no scan is running, the network has a name and a device
        /// is connected; without broadcast permission, the permits-denied alert is shown instead.
        /// </summary>
        private async void BoxScene_1_Tapped(object sender, EventArgs e)
        {
            await btnScene_1.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await btnScene_1.ScaleTo(1, 50);

            try
            {
                if (lblScene_4.Text == AppResources.txtScene_4_ON)
                {
                    lblScene_4.Text = AppResources.txtScene_4_OFF;
                }

                if (!App.Bluetooth.DashboardScanning)
                {
                    if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.ConnectedDevice != null)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                        {
                            // The scene number is fixed in the command text; the second command
                            // follows 500 ms later, as in PlayStasticScene.
                            await App.Bluetooth.SendCommand("SMS LNFFFFGS001", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Same flow as scene 1, sending scene 002.
        /// </summary>
        private async void BoxScene_2_Tapped(object sender, EventArgs e)
        {
            await btnScene_2.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await btnScene_2.ScaleTo(1, 50);
            
            if (lblScene_4.Text == AppResources.txtScene_4_ON)
            {
                lblScene_4.Text = AppResources.txtScene_4_OFF;
            }

            if (!App.Bluetooth.DashboardScanning)
            {
                if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.ConnectedDevice != null)
                {
                    if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                    {
                        await App.Bluetooth.SendCommand("SMS LNFFFFGS002", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                    }
                    else
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            Alert = null;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as scene 1, sending scene 003.
        /// </summary>
        private async void BoxScene_3_Tapped(object sender, EventArgs e)
        {
            await btnScene_3.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await btnScene_3.ScaleTo(1, 50);

            try
            {
                if (lblScene_4.Text == AppResources.txtScene_4_ON)
                {
                    lblScene_4.Text = AppResources.txtScene_4_OFF;
                }

                if (!App.Bluetooth.DashboardScanning)
                {
                    if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.ConnectedDevice != null)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                        {
                            await App.Bluetooth.SendCommand("SMS LNFFFFGS003", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses lblScene_4.Text as its on/off state. In the OFF state it sends the WF1000 command
        /// and switches to the ON text; in the ON state it sends WF1001 and switches back. The
        /// label changes even when no command was sent because of scanning, no connection or
        /// missing permission. The ON branch tests that the adapter lists at least one connected
        /// device instead of checking App.Bluetooth.ConnectedDevice.
        /// </summary>
        private async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            await btnScene_4.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await btnScene_4.ScaleTo(1, 50);

            try
            {
                if (lblScene_4.Text == AppResources.txtScene_4_OFF)
                {
                    if (!App.Bluetooth.DashboardScanning)
                    {
                        if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.ConnectedDevice != null)
                        {
                            if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                            {
                                await App.Bluetooth.SendCommand("SMS LNFFFFWF1000", true);

                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                        }
                    }

                    lblScene_4.Text = AppResources.txtScene_4_ON;

                }
                else if (lblScene_4.Text == AppResources.txtScene_4_ON)
                {
                    if (!App.Bluetooth.DashboardScanning)
                    {
                        if (App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
                        {
                            if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                            {
                                await App.Bluetooth.SendCommand("SMS LNFFFFWF1001", true);
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                        }
                    }
                    lblScene_4.Text = AppResources.txtScene_4_OFF;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Opens the static scene settings popup for the first lamp of the network. Nothing happens
        /// while a scan is running or when the network has no lamps.
        /// </summary>
        private async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            await btnScene_5.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await btnScene_5.ScaleTo(1, 50);

            if (!App.Bluetooth.DashboardScanning)
            {
                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count > 0)
                {
                    ScenePopup = new StaticSceneSettingsPopup(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0], true, false, false);
                    await Navigation.PushPopupAsync(ScenePopup, true);
                }
            }
        }

        /// <summary>
        /// Looks the tile up in the live configuration, first by LampName and then by the BllSName
        /// of the tile's first driver. It returns true as soon as a matching driver has a non-empty
        /// EnOcean list. No match, or any exception along the way, gives false.
        /// </summary>
        private bool HasDeviceEnOceanConfiguration(LampDetails LampSelected)
        {
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (Lamp.LampName == LampSelected.LampName)
                    {
                        foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                        {
                            if (Driver.BllSName == LampSelected.ListLampDrivers[0].BllSName)
                            {
                                if (Driver.EnOceansConfiguration.EnOceanList.Count > 0)
                                {
                                    return true;
                                }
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
    }
}
