/*
 * Lets the user pick lamps from the current network and add them to one group over Bluetooth LE.
 * When the page appears it subscribes to adapter, selection and navigation-bar events, then calls
 * InitApplication. InitApplication makes sure a scan has run (InitBluetooth) and, unless a driver
 * from this network is already connected, connects to the strongest matching scanned driver
 * (TryToConnect). Selection changes arrive through App_EndOperation and enable the add button. A
 * tap runs AddLampsInGroup, which sends group commands, reads the groups back, and saves the
 * configuration only if every checked lamp confirms. Both timeout timers share the page's ClassId
 * as subscriber key, so stopping one stops whichever is running.
 */
using System;
using Xamarin.Forms;
using System.Collections.Generic;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Extensions;
using System.Threading.Tasks;
using Syncfusion.SfCalendar.XForms;
using System.Linq;

namespace Draderex
{ 
    public partial class GroupUpdate : ContentPage
    {
         
        /// <summary>
        /// Bound as the page's BindingContext; its IsEmpty() decides whether the "no lamps
        /// available" message replaces the list.
        /// </summary>
        GroupUpdateViewModel ListLampAvaiable;
         
        /// <summary>
        /// Loading popup shown while AddLampsInGroup runs; non-null means it is still on screen,
        /// and it is set back to null once removed.
        /// </summary>
        LoadingPopupPage WaitingPage;
        /// <summary>
        /// Non-null only while OpenAlertPopup is pushing a popup, which keeps a second alert from
        /// being stacked on top.
        /// </summary>
        AlertPopup Alert;

        

        /// <summary>
        /// Upper bound on how many scanned drivers TryToConnect tries, taken strongest signal
        /// first.
        /// </summary>
        static int MAX_DEVICE_TRY_TO_CONNECT = 5;

        /// <summary>
        /// Pairs a scanned BLE device with the password and address its driver has in the
        /// configuration, plus the RSSI used to order connection attempts.
        /// </summary>
        public class DeviceScan
        {
            public IDevice PriorLampDriver;
            public string PriorLampDriverPassword;
            public string PriorLampDriverAddress;
            public int Rssi;

        }

        /// <summary>
        /// Rebuilt from scratch on every TryToConnect call.
        /// </summary>
        List<DeviceScan> ListDeviceScan = new List<DeviceScan>();

        IDevice PriorLampDriver;

        string PriorLampDriverPassword;

        string PriorLampDriverAddress;

        /// <summary>
        /// True while the driver being tried has failed. If it is still true after the loop in
        /// TryToConnect, no driver connected and AlertErrorBLE is shown.
        /// </summary>
        bool bRetryConnection;

        /// <summary>
        /// Attempts made on the current driver; reset to 0 before each driver.
        /// </summary>
        int RetryConnectionCount;

        /// <summary>
        /// With a value of 1, the do-while in TryToConnect makes exactly one attempt per driver.
        /// </summary>
        int CONNECTION_ATTEMPTS_MAX = 1;

        /// <summary>
        /// Compared with '&gt;' before the counter is incremented. Counting from 0, the scan alert
        /// fires on the 22nd tick, when the counter reads 21.
        /// </summary>
        int TIMEOUT_SCAN_DEVICE_SEC = 20;

        /// <summary>
        /// Same pattern as the scan limit: ticks read 0,1,2,3 and the connect timeout fires on the
        /// 5th tick, when the counter reads 4.
        /// </summary>
        int TIMEOUT_CONNECT_DEVICE_SEC = 3;

        /// <summary>
        /// Reset before the scan timer is started and whenever that timer is stopped.
        /// </summary>
        int TimeoutScanDeviceCounter = 0;

        int TimeoutConnectDeviceCounter = 0;

        /// <summary>
        /// Holds the target group. Its char Id is cast to a byte for device commands and compared
        /// directly with group characters read back from drivers.
        /// </summary>
        Group CurrentGroup = new Group();


        /// <summary>
        /// Sets up the layout, builds the view model for the group, clears any earlier selection
        /// and fills the navigation bar.
        /// </summary>
        public GroupUpdate(char GroupIdParameter)
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);


                // Bottom footer is 20 units only on iOS devices reported as iPhone X; it is zero
                // everywhere else.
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

                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;

                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                lblAddLamps.Text = AppResources.txtAddLamp;

                 

                ListLampAvaiable = new GroupUpdateViewModel(GroupIdParameter);
                BindingContext = ListLampAvaiable;


                CurrentGroup.Name = App.CurrentConfiguration.GetGroupName(GroupIdParameter);
                CurrentGroup.Id = GroupIdParameter;
                // The selection list is cleared so the add button state, driven by its count,
                // starts from nothing selected.
                App.GroupSelected = App.CurrentConfiguration.GetGroup(CurrentGroup.Id);
                App.lstItemsSelected.Clear();

                NavigationBar.Title = AppResources.txtAddLampsMsg + CurrentGroup.Name;

                // The subtitle shows the network name, or an error text when none is set.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                else
                    NavigationBar.Subtitle = AppResources.txtError_006;



            }
            catch (Exception)
            {
                // On any setup failure, the error subtitle is set only when there is no
                // configuration at all.
                if (App.CurrentConfiguration == null)
                    NavigationBar.Subtitle = AppResources.txtError_006;
            }

         
        }

        /// <summary>
        /// Handles EventSelectedItem, which NavigationBar_btnCancel_EventClick also raises. e.Data
        /// is the selection count as a boxed int. A positive count shows "lamps selected N", swaps
        /// Previous for Cancel and enables the add button. Zero restores the group title and
        /// disables the button.
        /// </summary>
        void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            if (e.Type == App.EnumEventType.EventSelectedItem)
            {
                if ((int)e.Data > 0)
                {
                    NavigationBar.Title = AppResources.txtLampsSelected + App.lstItemsSelected.Count.ToString();

                    NavigationBar.IsCancelVisible = true;
                    NavigationBar.IsPreviousVisible = false;

                    btnAddLamps.IsEnabled = true;
                    btnAddLamps.Opacity = 1;

                    lblAddLamps.IsEnabled = true;
                    lblAddLamps.Opacity = 1;
                }
                else
                {
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsPreviousVisible = true;

                    NavigationBar.Title = AppResources.txtAddLampsMsg + CurrentGroup.Name;

                    btnAddLamps.IsEnabled = false;
                    // An opacity of 0.1 marks the disabled button and label visually.
                    // btnAddLamps_Tapped also checks IsEnabled, so taps are ignored while it is
                    // off.
                    btnAddLamps.Opacity = 0.1;

                    lblAddLamps.IsEnabled = false;
                    lblAddLamps.Opacity = 0.1;

                }

            }

        }

        /// <summary>
        /// Event subscriptions here are matched one for one by removals in OnDisappearing. If
        /// App.Bluetooth does not exist yet, InitBluetooth subscribes when it creates it.
        /// </summary>
        protected override void OnAppearing()
        {
          
            base.OnAppearing();

            if (App.Bluetooth != null)
            {
                App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
                App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                App.EndOperation += App_EndOperation;
            }

            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
            NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;
            NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;   
              

            bool bIsAdmin = (App.CurrentUser.Usertype == User.UserType.ADMIN);

          
            // Stays true while this page is visible; OnDisappearing sets it back to false.
            App.bChangeSelectionMode = true;


            // InitApplication is async void and not awaited. It returns at its first pending
            // await, so the check below can run before scanning or connecting finish.
            InitApplication();

            if(App.Bluetooth.ConnectedDevice == null)
            {
                App.Bluetooth.DashboardScanning = true;
            }
             
           
        }

         

        /// <summary>
        /// Undoes the subscriptions and state from OnAppearing and stops any running timeout timer.
        /// Any exception is swallowed so navigating away cannot fail.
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
               

                bool bIsAdmin = (App.CurrentUser.Usertype == User.UserType.ADMIN); 

                App.Bluetooth.DashboardScanning = false;
                WaitIndicator.IsRunning = false;
                App.bChangeSelectionMode = false;

              
                    // Scan and connect timers share this ClassId, so whichever one is active is
                    // stopped here.
                    if (App.Timersubscribers.Contains(this.ClassId))
                    {
                        App.StopTimerForSubscriber(this.ClassId);
                        TimeoutScanDeviceCounter = 0;
                    }





            }
            catch (System.Exception)
            {

            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Timer callback for the scan timeout. CheckTimeoutScan touches UI, so it is queued to the
        /// main thread. The callback itself returns App.CheckTimerEnd() right away as its result.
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

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Does nothing once the page is no longer a timer subscriber, so callbacks already queued
        /// after a stop have no effect. Past the limit it shows the BLE error and stops the timer.
        /// </summary>
        private void CheckTimeoutScan()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {

                try
                {

                    if (TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        AlertErrorBLE();

                        App.StopTimerForSubscriber(this.ClassId);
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
        /// Timer callback for the per-driver connect timeout; works like tick_TimeoutScanDevice.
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

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Past the limit, iOS cancels the pending connect through the Bluetooth cancellation
        /// token, which lets the awaited ConnectToKnownDeviceAsync in TryToConnect return. On other
        /// platforms only the timer is stopped.
        /// </summary>
        private void CheckTimeoutConnect()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {

                try
                {

                    if (TimeoutConnectDeviceCounter > TIMEOUT_CONNECT_DEVICE_SEC)
                    {
                        if (Device.RuntimePlatform == "iOS")
                        {
                            App.Bluetooth.CancellationTokenCancel();
                        }


                        App.StopTimerForSubscriber(this.ClassId);
                        TimeoutConnectDeviceCounter = 0;
                    }

                    TimeoutConnectDeviceCounter++;

                }
                catch
                {

                }

            }
        }

        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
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
        /// Restarts the scan-and-connect sequence only while the adapter is idle, so two scans
        /// never overlap.
        /// </summary>
        void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
            try
            {

                if (App.Bluetooth.Adapter.IsScanning==false)
                    InitApplication();
            }
       
                
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Raises a selection event with a count of 0, which App_EndOperation treats as an empty
        /// selection: the title is restored and the add button is disabled.
        /// </summary>
        void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                App.EndOperationEventArgs endoperationEvent = null;

                endoperationEvent = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                endoperationEvent.Data = 0;
                App.RaiseEvent(this, endoperationEvent);



                
                GroupUpdateDashboardItemTemplate el = new GroupUpdateDashboardItemTemplate();
                el.Refresh();


            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Entry point for scanning and connecting, run on appearing, on refresh and after a lost
        /// connection. BLE counts as available on Android only when IsBleStateOn is true; on other
        /// platforms either IsBleStateOn or IsBleAvaiable is enough. Exceptions are swallowed.
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                await InitBluetooth();

                var isBleAvaiable = false;

                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn == true)
                    {
                        isBleAvaiable = true;
                    }
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn == true || App.Bluetooth.IsBleAvaiable == true)
                    {
                        isBleAvaiable = true;
                    }
                }
                     

                if (isBleAvaiable == true)
                {
                      // With no connection, TryToConnect is tried against every lamp configured in
                      // the network.
                      if (App.Bluetooth.ConnectedDevice == null )
                    {
                       
                        TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                    }
                    else
                    {
                        // A connection to a driver of this network is reused. The view then shows
                        // either the lamp list or the no-lamps message.
                        if (IsAlreadyConnected())
                        {
                            if (ListLampAvaiable.IsEmpty())
                            {
                                WaitIndicator.IsRunning = false;
                                App.Bluetooth.DashboardScanning = false;
                                lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                                lblMsgError.IsVisible = true;
                                DashboardGrid.IsVisible = false;
                                NavigationBar.IsRefreshVisible = false;
                                return;
                            }

                            WaitIndicator.IsRunning = false;
                            App.Bluetooth.DashboardScanning = false;
                            
                            DashboardGrid.IsVisible = true;
                            lblMsgError.Text = "";
                            lblMsgError.IsVisible = false;
                            NavigationBar.IsRefreshVisible = false;
                        }
                        else
                        {
                           
                            // Connected, but to a driver that is not in this network, so
                            // connecting starts again with the configured lamps.
                            TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                        }
                    }
                }
                else
                {
                    // BLE is off: show the error and offer refresh so the user can retry after
                    // turning it on.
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
        /// When the adapter's own scan timeout fires, the page's scan timer is stopped, so
        /// CheckTimeoutScan never raises its BLE error for that scan.
        /// </summary>
        void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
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

        /// <summary>
        /// InitApplication updates UI, so it is rerun on the main thread to reconnect.
        /// </summary>
        void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => InitApplication());
        }

        /// <summary>
        /// Creates the shared Ble object the first time and subscribes to its events, since
        /// OnAppearing skipped that when it was null. It then shows the busy state and, if BLE is
        /// available and no devices are known yet, starts the scan timeout and awaits a scan.
        /// </summary>
        private async Task InitBluetooth()
        {

            try
            {
                if (App.Bluetooth == null)
                {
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
                var isBleAvaiable = false;

                if (Device.RuntimePlatform == "Android")
                {
                    if (App.Bluetooth.IsBleStateOn == true)
                    {
                        isBleAvaiable = true;
                    }
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn == true || App.Bluetooth.IsBleAvaiable == true)
                    {
                        isBleAvaiable = true;
                    }
                }


                if (isBleAvaiable == true)
                {
                    // A scan runs only when DeviceList is empty. TryToConnect clears the list when
                    // nothing matches, so the next call rescans.
                    if (App.Bluetooth.DeviceList.Count == 0)
                    {

                        // The counter is reset before the timer starts, so the timeout is measured
                        // from this scan.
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
        /// Matches each configured driver to scanned devices by BLE name, orders matches by signal
        /// strength, and tries up to MAX_DEVICE_TRY_TO_CONNECT of them until one passes the checks.
        /// A driver whose name matches several scanned devices adds one entry per device. Any
        /// exception shows the BLE error.
        /// </summary>
        private async void TryToConnect(List<LampDetails> ListLamp)
        {
            int NumDeviceTryToConnect = MAX_DEVICE_TRY_TO_CONNECT;

            try
            {

                ListDeviceScan = new List<DeviceScan>();


                // Starts as true so that, if no device matches and the loop never runs, the final
                // check still shows AlertErrorBLE.
                bRetryConnection = true;

                WaitIndicator.IsRunning = true;

                App.Bluetooth.DashboardScanning = true;

                foreach (var item in ListLamp)
                {
                    foreach (var drv in item.ListLampDrivers)
                    {
                        foreach (var d in App.Bluetooth.DeviceList)
                        {
                            if (drv.BllSName == d.Name)
                            {
                                DeviceScan ds = new DeviceScan();
                                ds.PriorLampDriver = d;
                                ds.PriorLampDriverPassword = drv.BllHwPassword;
                                ds.PriorLampDriverAddress = drv.BllAddress;
                                ds.Rssi = d.Rssi;
                                ListDeviceScan.Add(ds);
                            }
                        }
                    }
                }

                


                // Sorts in descending RSSI order; for example -40 dBm is tried before -70 dBm.
                ListDeviceScan.Sort(delegate (DeviceScan item1, DeviceScan item2) { return item2.Rssi.CompareTo(item1.Rssi); });

                // Tries min(matches, 5) drivers. For example, 3 matches gives 3 attempts and 8
                // matches gives 5.
                if (ListDeviceScan.Count < MAX_DEVICE_TRY_TO_CONNECT)
                    NumDeviceTryToConnect = ListDeviceScan.Count;

                // No matches: DeviceList is emptied so InitBluetooth scans again on the next
                // InitApplication.
                if(NumDeviceTryToConnect == 0)
                    App.Bluetooth.DeviceList.Clear();

                for (int j = 0; j < NumDeviceTryToConnect; j++)
                {
                    App.Bluetooth.ResetFindValues();
                    RetryConnectionCount = 0;
                    // Cleared per driver; only a failure branch below sets it back to true.
                    bRetryConnection = false;

                    do
                    {
                        TimeoutConnectDeviceCounter = 0;

                        // Each connect attempt is covered by the connect timeout, which on iOS
                        // cancels the connect when it takes too long.
                        App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);

                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListDeviceScan[j].PriorLampDriver))

                        {
                            // The password is sent right after connecting. The timer is then
                            // stopped, so the timeout covers only the connect and password steps.
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListDeviceScan[j].PriorLampDriverPassword);

                            App.StopTimerForSubscriber(this.ClassId);

                            // A driver counts as connected only when the address check returns
                            // true and ResultCheckConnection then finds a firmware version. Either
                            // failure marks the driver for retry and waits App.WaitTime200 first.
                            if (true == await App.Bluetooth.GetDeviceCheckConnection(ListDeviceScan[j].PriorLampDriverAddress))
                            {
                                if (ResultCheckConnection() == false)
                                {
                                    bRetryConnection = true;

                                    RetryConnectionCount++;
                                    await Task.Delay(App.WaitTime200);
                                }

                            }
                            else
                            {

                                bRetryConnection = true;

                                RetryConnectionCount++;

                                await Task.Delay(App.WaitTime200);

                            }

                        }

                        else
                        {
                          App.StopTimerForSubscriber(this.ClassId);

                            bRetryConnection = true;

                            RetryConnectionCount++;

                            await Task.Delay(App.WaitTime200);

                        }

                    } while (RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && bRetryConnection == true);


                    // The first driver that passes ends the loop and shows the list. Remaining
                    // candidates are not tried.
                    if (bRetryConnection == false )
                    {
                        WaitIndicator.IsRunning = false;

                        App.Bluetooth.DashboardScanning = false;
                        lblMsgError.Text = "";
                        lblMsgError.IsVisible = false;

                        NavigationBar.IsRefreshVisible = false;
                        DashboardGrid.IsVisible = true;

                        break;

                    }

                }

                if (bRetryConnection == true)
                    AlertErrorBLE();

            }



            catch (Exception)
            {
                AlertErrorBLE();
            }

        }

        /// <summary>
        /// True when the connected device's name, from the 9th character on, equals that part of
        /// any configured driver's name; the first 8 characters are ignored. A null connected
        /// device, or a name shorter than 8 characters, throws, and the catch returns false.
        /// </summary>
        private bool IsAlreadyConnected()
        {
            try
            {
                foreach (var l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var d in l.ListLampDrivers)
                    {
                        if (App.Bluetooth.ConnectedDevice.Name.Substring(8) == (d.BllSName.Substring(8)))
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
        /// Restores the group title, stops the busy state and hides the list. With no lamps
        /// available it shows that message without refresh; otherwise it shows a connection error
        /// with refresh enabled.
        /// </summary>
        public void AlertErrorBLE()
        {

            try
            {
                NavigationBar.Title = AppResources.txtAddLampsMsg + CurrentGroup.Name;

                if (ListLampAvaiable.IsEmpty())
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

                }
            }

            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Judges the connection by the firmware version string that the preceding
        /// GetDeviceCheckConnection call leaves on the Bluetooth object. An empty string means
        /// failure.
        /// </summary>
        private bool ResultCheckConnection()
        {
            try
            {
                if (App.Bluetooth.strFwVer != "" )
                    return true;
                else
                return false;

            }

            catch (Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Works in two passes over the selected items. Pass one sends the group command for each
        /// lamp and, for lamps that are not "BLL DALI", reads the groups back. Any lamp without the
        /// group blocks saving and is listed in an alert. Pass two writes the new group slots into
        /// every driver of each lamp in the configuration. That configuration is then saved
        /// locally, refreshed to the cloud if enabled, and the page is popped.
        /// </summary>
        private async void AddLampsInGroup()
        {
            try
            {
                LampDetails TemporaryLamp = new LampDetails();

                bool IsConfNeedToSave = true;
                string strDeviceNameNotPoweredDevices = "";

                // The loading popup covers the whole command sequence and is removed on every
                // path, including the catch.
                WaitingPage = new LoadingPopupPage(false, "", "", false);
                await Navigation.PushPopupAsync (WaitingPage);

                NavigationBar.IsCancelVisible = false;

                NavigationBar.Title = AppResources.txtAddLampsMsg+CurrentGroup.Name;

                foreach (var item in App.lstItemsSelected)
                {

                    TemporaryLamp = (LampDetails)((GroupUpdateDashboardItemTemplate)item).BindingContext;

                    await ManageGroupIDAndSendCommandToSet (TemporaryLamp);

                    // DALI lamps are only sent the command; they are not checked by reading back
                    // their groups.
                    if (TemporaryLamp.ListLampDrivers[0].BllSName != "BLL DALI")
                    {
                        if (await CheckIfDriverIsPowered(TemporaryLamp.ListLampDrivers[0].BllAddress, CurrentGroup.Id)==false)
                        {
                            strDeviceNameNotPoweredDevices += ("- " + TemporaryLamp.LampName + "\r\n");
                            IsConfNeedToSave = false;
                        }
                    }
                }


                LampDetails LampDetailSelected = new LampDetails();

                if (IsConfNeedToSave == true)
                {
                    foreach (var item in App.lstItemsSelected)
                    {

                        LampDetailSelected = (LampDetails)((GroupUpdateDashboardItemTemplate)item).BindingContext;

                        byte[] strIdGroup = new byte[4];

                        

                        foreach (LampDriverDetails TemporaryDriver in LampDetailSelected.ListLampDrivers)
                        {
                            // A driver holds up to four group slots. If all are "0", every slot
                            // becomes the group id. Otherwise the first duplicate slot is replaced
                            // with it. For example, A,B,A,C becomes A,B,G,C for group G. With four
                            // distinct values, no slot changes.
                            if ((TemporaryDriver.BllFirstGroupId == "0") &&
                                (TemporaryDriver.BllSecondGroupId == "0") &&
                                (TemporaryDriver.BllThirdGroupId == "0") &&
                                (TemporaryDriver.BllFourthGroupId == "0"))
                            {
                                strIdGroup[0] = (byte)(CurrentGroup.Id);
                                strIdGroup[1] = (byte)(CurrentGroup.Id);
                                strIdGroup[2] = (byte)(CurrentGroup.Id);
                                strIdGroup[3] = (byte)(CurrentGroup.Id);

                            }



                            else
                            {
                                strIdGroup[0] = (byte)(TemporaryDriver.BllFirstGroupId[0]);
                                strIdGroup[1] = (byte)(TemporaryDriver.BllSecondGroupId[0]);
                                strIdGroup[2] = (byte)(TemporaryDriver.BllThirdGroupId[0]);
                                strIdGroup[3] = (byte)(TemporaryDriver.BllFourthGroupId[0]);

                                for (int i = 0; i < 4; i++)
                                {
                                    for (int j = i + 1; j < 4; j++)
                                    {
                                        if (strIdGroup[i] == strIdGroup[j])
                                        {
                                            strIdGroup[j] = (byte)(CurrentGroup.Id);
                                            // Setting i and j to 4 and breaking leaves both loops,
                                            // so only the first duplicate pair found is replaced.
                                            i = 4;
                                            j = 4;
                                            break;

                                        }

                                    }
                                }

                            }
                            
                            // Finds the configured lamp by name, then the driver by BLE name, and
                            // writes the slots back as one-character strings. Both searches stop
                            // at the first match.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                            {
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == LampDetailSelected.LampName)
                                {
                                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                    {
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName == TemporaryDriver.BllSName)
                                        {
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFirstGroupId = ((char)(strIdGroup[0])).ToString();
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSecondGroupId = ((char)(strIdGroup[1])).ToString();
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllThirdGroupId = ((char)(strIdGroup[2])).ToString();
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFourthGroupId = ((char)(strIdGroup[3])).ToString();
                                            break;
                                        }
                                    }
                                    break;
                                }
                            }
                        }
                    }
                }
                // Re-enabled here because btnAddLamps_Tapped disabled it before calling this
                // method.
                btnAddLamps.IsEnabled = true;

                if (IsConfNeedToSave == true)
                {
                    App.CurrentConfiguration.UpdateConfigurationString();
                    

                    
                    await App.Settings.SaveCompressionConfigurationFile (App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                    if (App.CurrentUser.CloudEnabled == true)
                        App.CurrentConfiguration.CheckForCloudRefresh();

                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                    if (WaitingPage != null)
                    {
                        await Navigation.RemovePopupPageAsync(WaitingPage);
                        WaitingPage = null;
                    }

                    await Navigation.PopAsync();
                }
                else
                {
                    NavigationBar.IsCancelVisible = true;

                    if (WaitingPage != null)
                    {
                        await Navigation.RemovePopupPageAsync(WaitingPage);
                        WaitingPage = null;
                    }
                    // The alert lists each unconfirmed lamp as "- name" on its own line, between
                    // two fixed message parts. The configuration is left unchanged.
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtNotPoweredDevicesErrorAddingGroupMsg1+"\r\n"+ strDeviceNameNotPoweredDevices + AppResources.txtNotPoweredDevicesErrorAddingGroupMsg2,  false, false);

                }   
            }
            catch (Exception)
            {
                // On failure the button and Cancel are restored and the loading popup is removed.
                // A failure while removing it is ignored.
                btnAddLamps.IsEnabled = true;
                NavigationBar.IsCancelVisible = true;
                try
                {
                    if (WaitingPage != null)
                    {
                        await Navigation.RemovePopupPageAsync(WaitingPage);
                        WaitingPage = null;
                    }
                }
                catch (Exception)
                {

                }
            }
        }


        

        /// <summary>
        /// Returns the first driver's address of the lamp whose IdLamp matches, but only if that
        /// driver has a non-empty BllMac. Otherwise it keeps searching and returns "" when nothing
        /// qualifies or on error.
        /// </summary>
        private string GetAddressBllDaliInterface(string IdLamp)
        {
            try
            {
                foreach (LampDetails TemporaryLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (TemporaryLamp.IdLamp == IdLamp)
                    {
                        if (TemporaryLamp.ListLampDrivers[0].BllMac != "")
                        {
                            return TemporaryLamp.ListLampDrivers[0].BllAddress;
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

      

        /// <summary>
        /// The button is disabled before the short scale-up/scale-down animation, so repeated taps
        /// cannot start a second add. AddLampsInGroup is not awaited and re-enables the button
        /// itself.
        /// </summary>
        private async void btnAddLamps_Tapped(object sender, EventArgs e)
        {
            if (btnAddLamps.IsEnabled == true)
            {
                
                    btnAddLamps.IsEnabled = false;

                    await btnAddLamps.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(App.WaitTime100);
                    await btnAddLamps.ScaleTo(1, 50, Easing.Linear);

                    AddLampsInGroup();
            }
        }

        /// <summary>
        /// Reads the driver's group ids and returns true when any of the first four characters
        /// equals the group id. An empty reply, a read error, or a reply shorter than four
        /// characters without an earlier match all give false.
        /// </summary>
        async Task<bool> CheckIfDriverIsPowered(string strBllAddress, char SingleIdGroup)
        {
            try
            {
                App.Bluetooth.ResetFindValues();
                await App.Bluetooth.GetIDGroup(strBllAddress);

                if (App.Bluetooth.strIDGroup != "")
                {
                    if (App.Bluetooth.strIDGroup[0] == SingleIdGroup)
                        return true;

                    if (App.Bluetooth.strIDGroup[1] == SingleIdGroup)
                        return true;

                    if (App.Bluetooth.strIDGroup[2] == SingleIdGroup)
                        return true;

                    if (App.Bluetooth.strIDGroup[3] == SingleIdGroup)
                        return true;

                    return false;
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

        /// <summary>
        /// Builds the four group slots from the lamp's first driver, using the same rule as in
        /// AddLampsInGroup. It then sends a DALI group command through the interface address, or a
        /// write of the four slot bytes for other drivers. After each command it waits
        /// App.WaitTime500 before returning. Errors are swallowed.
        /// </summary>
        private async Task  ManageGroupIDAndSendCommandToSet(LampDetails Lamp)
        {
            try
            {
                byte[] strIdGroup = new byte[4];
              

                if ((Lamp.ListLampDrivers[0].BllFirstGroupId == "0") &&
                    (Lamp.ListLampDrivers[0].BllSecondGroupId == "0") &&
                    (Lamp.ListLampDrivers[0].BllThirdGroupId == "0") &&
                    (Lamp.ListLampDrivers[0].BllFourthGroupId == "0"))
                {
                    strIdGroup[0] = (byte)(CurrentGroup.Id);
                    strIdGroup[1] = (byte)(CurrentGroup.Id);
                    strIdGroup[2] = (byte)(CurrentGroup.Id);
                    strIdGroup[3] = (byte)(CurrentGroup.Id);

                }


                else
                {
                    strIdGroup[0] = (byte)(Lamp.ListLampDrivers[0].BllFirstGroupId[0]);
                    strIdGroup[1] = (byte)(Lamp.ListLampDrivers[0].BllSecondGroupId[0]);
                    strIdGroup[2] = (byte)(Lamp.ListLampDrivers[0].BllThirdGroupId[0]);
                    strIdGroup[3] = (byte)(Lamp.ListLampDrivers[0].BllFourthGroupId[0]);

                    for (int i = 0; i < 4; i++)
                    {
                        for (int j = i + 1; j < 4; j++)
                        {
                            if (strIdGroup[i] == strIdGroup[j])
                            {
                                strIdGroup[j] = (byte)(CurrentGroup.Id);
                                i = 4;
                                j = 4;
                                break;

                            }

                        }
                    }

                }

                if (Lamp.ListLampDrivers[0].BllSName == "BLL DALI")
                {
                    // For DALI lamps, the command uses the value from GetDaliSetGroupValue instead
                    // of the computed slot bytes.
                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(Lamp.IdLamp) + "DCa" + Lamp.ListLampDrivers[0].BllAddress + "c"+ CurrentGroup.GetDaliSetGroupValue (CurrentGroup.Id),true);
                }
                else
                {
                    await App.Bluetooth.SendCommand("SMS LN" + Lamp.ListLampDrivers[0].BllAddress + "WS105" + App.Bluetooth.BytesToString(strIdGroup) + " ",true);
                }

                await Task.Delay(App.WaitTime500);



            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Alert is non-null only while the push is awaited, so a call made during that time is
        /// dropped rather than stacking another popup.
        /// </summary>
        private async void OpenAlertPopup(string strTitle, string strMessage,  bool ShowImage = false, bool ReturnValue = false)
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
            catch (System.Exception)
            {

            }

        }





    }
}
