/*
 * Runs the dashboard page that lists the lamps of the current network, makes sure the phone holds
 * a Bluetooth LE connection to one lamp driver of that network, and sends scene commands from the
 * four scene buttons. OnAppearing rebuilds the view model, subscribes to adapter and App events,
 * and calls InitApplication. InitApplication starts a scan through InitBluetooth, then either
 * calls TryToConnect or just updates the UI if a driver of this network is already connected. A
 * scan that ends while App.Bluetooth.DashboardScanning is still set triggers TryToConnect again.
 * Timers registered under this page's ClassId act as scan and connect watchdogs, and
 * DashboardScanning gates the scene buttons.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using UXDivers.Artina.Shared;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System.Threading.Tasks;



namespace Draderex
{
    //=============================================================================================================
    public partial class DashboardCurrentDeviceList : ContentPage
    {
        #region declarations
        //---------------------------------------------------------------------------------------------------------
        public DashboardCurrentDeviceListViewModel MyDashboard;
        /// <summary>
        /// TryToConnect's do-while ends once the count of failed attempts reaches this value, so a
        /// connection is tried at most five times before AlertErrorBLE is shown.
        /// </summary>
        const int CONNECTION_ATTEMPTS_MAX = 5;
        /// <summary>
        /// CheckTimeoutScan tests the counter with "&gt;" before incrementing it, so starting from
        /// 0 the alert fires on the 22nd tick (the 21 earlier ticks raised the counter to 21).
        /// </summary>
        const int TIMEOUT_SCAN_DEVICE_SEC = 20;
        /// <summary>
        /// CheckTimeoutConnect also tests with "&gt;" before incrementing, so starting from 0 the
        /// connect watchdog fires on the 5th tick of an attempt.
        /// </summary>
        const int TIMEOUT_CONNECT_DEVICE_SEC = 3;
        /// <summary>
        /// Set only while the network-changed popup is being pushed in App_EndOperation and cleared
        /// right after, so a second event arriving during that await does not push another popup.
        /// </summary>
        private AlertPopup Alert;

        /// <summary>
        /// Candidate driver chosen by TryToConnect, reset to null at the start of each call. Its
        /// password and address are always copied from the same LampDriverDetails entry, so the
        /// three fields describe one driver.
        /// </summary>
        private Plugin.BLE.Abstractions.Contracts.IDevice PriorLampDriver;
        private string PriorLampDriverPassword;
        private string PriorLampDriverAddress;
        /// <summary>
        /// Set to true by any failed attempt inside TryToConnect; its value after the loop decides
        /// between showing the lamp list and calling AlertErrorBLE.
        /// </summary>
        private bool bRetryConnection;
        private int RetryConnectionCount;

        /// <summary>
        /// Both counters advance once per timer tick and are reset to 0 when their timer is started
        /// or stopped for this page.
        /// </summary>
        private int TimeoutScanDeviceCounter;
        private int TimeoutConnectDeviceCounter;
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region init
        public DashboardCurrentDeviceList()
		{
			// Must run before the try block, because the named controls used below are only
			// created by InitializeComponent.
			InitializeComponent();
			try
			{
                NavigationPage.SetHasNavigationBar(this, false);
                lblScene_1.Text = AppResources.txtScene_1;
                lblScene_2.Text = AppResources.txtScene_2;
                lblScene_3.Text = AppResources.txtScene_3;
                lblScene_4.Text = AppResources.txtScene_4_OFF;

                // The footer row takes no height on Android; on iOS it is 20 only when
                // App.IosModel is Iphone_X, otherwise 0.
                if (Device.RuntimePlatform == Device.Android)
                { 
                    FooterGridRow.Height = 0; 
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                        FooterGridRow.Height = 20;
                    else
                        FooterGridRow.Height = 0;
                }
            }
			catch(Exception ex)
			{
			}
		}
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region event

        private async void App_EndOperation(object sender,App.EndOperationEventArgs e)
        {
            try
            {
                // The meaning of e.Data depends on e.Type: a LampDetails for a touched item, an
                // int selection count for a selection change, and it is not read for a
                // configuration change.
                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // A lamp that has its own drivers opens LampsControl for that lamp directly;
                    // otherwise the entry is treated as a group whose id is the first IdLamp
                    // value, with its members looked up in the current configuration.
                    if (((LampDetails)e.Data).ListLampDrivers.Count > 0)
                    {
                        await Navigation.PushModalAsync(new LampsControl((LampDetails)e.Data));
                    }
                    else
                    {
                        // Failures while building the group, such as an IdLamp with no elements,
                        // are swallowed here, so nothing opens for that tap.
                        try
                        {
                            Group objGroup = new Group();
                            objGroup.Name = ((LampDetails)e.Data).Title;
                            objGroup.Id = ((LampDetails)e.Data).IdLamp[0];
                            objGroup.DevicesInGroup = App.CurrentConfiguration.GetLampsInGroup(objGroup.Id);
                            await Navigation.PushModalAsync(new LampsControl(objGroup));
                        }
                        catch
                        { }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    // A positive count switches the bar into selection mode, showing the number of
                    // items in App.lstItemsSelected with add and cancel buttons; 0 (sent by the
                    // cancel button) restores the normal title and the hamburger.
                    if ((int)e.Data > 0)
                    {
                        NavigationBar.Title = AppResources.txtLampsSelected + App.lstItemsSelected.Count.ToString();
                        NavigationBar.IsAddVisible = true;
                        NavigationBar.IsHamburgerVisible = false;
                        NavigationBar.IsCancelVisible = true;
                    }
                    else
                    {
                        NavigationBar.IsAddVisible = false;
                        NavigationBar.IsHamburgerVisible = true;
                        NavigationBar.IsCancelVisible = false;
                        NavigationBar.Title = AppResources.titleCurrentDevices;
                    }
                }
                else if (e.Type == App.EnumEventType.receivenewconfigurationstring)
                {
                    // On a new configuration the popup is pushed, then a fresh view model is bound
                    // so the list reflects the new network, and the subtitle shows the network
                    // name or the error text when there is no name or no configuration.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup
                        (
                            AppResources.txtAttention,
                            AppResources.txtNetworkChanged,
                            false,
                            false,
                            false
                        );
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                    MyDashboard = new DashboardCurrentDeviceListViewModel();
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
            catch (Exception ex)
            { }
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region page override
        protected override void OnAppearing()
		{
			base.OnAppearing();
            try
            {
                NavigationBar.Title = AppResources.titleCurrentDevices;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;

                // Selection is cleared on every appearance so it matches the non-selection bar
                // state set just above.
                App.lstItemsSelected.Clear();

                // A new view model is built and bound each time the page appears, so the list is
                // reloaded from the current configuration.
                MyDashboard = new DashboardCurrentDeviceListViewModel();
                this.BindingContext = MyDashboard;

                // These subscriptions are made only when App.Bluetooth already exists;
                // InitBluetooth makes the same three subscriptions when it has to create Ble
                // itself, and OnDisappearing removes them.
                if (App.Bluetooth != null)
				{
					App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
					App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
				}
                NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;

                // If App.CurrentConfiguration is null this line throws, and the catch below then
                // shows the error subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                    { NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName; }
                else
                    { NavigationBar.Subtitle = AppResources.txtError_006; }
                InitApplication();

                // With no connected device the flag that the scene buttons check is set, keeping
                // them inert until a connection finishes.
                if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count == 0)
                { 
                    
                    App.Bluetooth.DashboardScanning = true;
                }
            }
            catch (Exception e)
            {
                if (App.CurrentConfiguration == null)
                { NavigationBar.Subtitle = AppResources.txtError_006; }
            }
        }
        //---------------------------------------------------------------------------------------------------------
        protected override void OnDisappearing()
		{
            #region unsubscribe
			try
			{
				// Undoes the subscriptions made in OnAppearing and InitBluetooth, then clears
				// DashboardScanning and the spinner.
				if (App.Bluetooth != null)
				{
					App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
					App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                    App.EndOperation -= App_EndOperation;
                }
                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;
                NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;
                App.Bluetooth.DashboardScanning = false;
                WaitIndicator.IsRunning = false;
                // Stops any watchdog timer still registered under this page's ClassId and resets
                // the scan counter, so no tick alters the page after it has left.
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    this.TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception e)
            { }
            #endregion
            base.OnDisappearing();
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region timers
        public bool tick_TimeoutScanDevice()
        {
            try
            {
                // The check touches UI controls, so it is marshalled onto the main thread; the
                // value from App.CheckTimerEnd() is passed back to the timer started by
                // App.StartTimer.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutScan();
                });
            }
            catch (Exception ex)
            { }
            return App.CheckTimerEnd();
        }
        //---------------------------------------------------------------------------------------------------------
        private void CheckTimeoutScan()
       {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // Trace: the counter goes 0, 1, … 21 over the first 21 ticks; on tick 22 the
                    // value 21 is greater than 20, so the error UI appears, the timer stops and
                    // the counter is reset, after which the increment below leaves it at 1.
                    if (this.TimeoutScanDeviceCounter > TIMEOUT_SCAN_DEVICE_SEC)
                    {
                        this.AlertErrorBLE();
                        App.StopTimerForSubscriber(this.ClassId);
                        this.TimeoutScanDeviceCounter = 0;
                    }
                    this.TimeoutScanDeviceCounter++;
                }
                catch
                { }
            }
        }
        //---------------------------------------------------------------------------------------------------------
        public bool tick_TimeoutDriverConnect()
        {
            try
            {
                // Same marshalling as the scan tick; App.CheckTimerEnd() again supplies the return
                // value.
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckTimeoutConnect();
                });
            }
            catch (Exception ex)
            { }
            return App.CheckTimerEnd();
        }
        //---------------------------------------------------------------------------------------------------------
        private void CheckTimeoutConnect()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // On tick 5 (counter 4 > 3) the timer stops; only on iOS is the pending
                    // connect cancelled through App.Bluetooth.CancellationTokenCancel, while on
                    // other platforms the attempt is left to finish by itself.
                    if (this.TimeoutConnectDeviceCounter > TIMEOUT_CONNECT_DEVICE_SEC)
                    {
                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            App.Bluetooth.CancellationTokenCancel();
                        }
                        App.StopTimerForSubscriber(this.ClassId);
                        this.TimeoutConnectDeviceCounter = 0;
                    }
                    this.TimeoutConnectDeviceCounter++;
                }
                catch
                { }
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region section
        private void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Refresh is ignored while the adapter is scanning, so no second scan and connect
                // sequence starts on top of a running one.
                if (!App.Bluetooth.Adapter.IsScanning)
                { InitApplication(); }
            }
            catch (Exception ex)
            { }
        }
        //---------------------------------------------------------------------------------------------------------
        private void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Raises EventSelectedItem with Data 0, which App_EndOperation handles by
                // restoring the normal bar, then calls Refresh on a new
                // DashboardVariantItemTemplate.
                App.EndOperationEventArgs eve = null;
                eve = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                eve.Data = 0;
                App.RaiseEvent(this, eve);
                DashboardVariantItemTemplate obj = new DashboardVariantItemTemplate();
                obj.Refresh();
            }
            catch (Exception ex)
            { }
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region methods
        public void InitApplication()
		{
            try
            {
                // InitBluetooth is async void and not awaited, so the rest of this method runs
                // once InitBluetooth reaches its first await (the scan start), and the adapter may
                // therefore still be scanning during the checks below.
                InitBluetooth();
                bool IsBLEOn = false;
                // Android needs IsBleStateOn; other platforms accept either IsBleStateOn or
                // IsBleAvaiable. InitBluetooth applies the same rule.
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.Bluetooth.IsBleStateOn)
                        IsBLEOn = true;
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                        IsBLEOn = true;
                }

                if (IsBLEOn)
                {

                    // With no connection, TryToConnect runs only when no scan is in progress; if a
                    // scan is running, Adapter_ScanTimeoutElapsed calls TryToConnect when it ends,
                    // as long as DashboardScanning is still true.
                    if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count == 0)
                    { 
                        if (!App.Bluetooth.Adapter.IsScanning)
                        {
                            TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                        }
                    }
                    else
                    { 
                        // If the connected device belongs to this network, no reconnection is made
                        // and the page only shows either the list or the no-lamps message; a
                        // connected device of another network leads to a connect attempt instead.
                        if (IsAlreadyConnected())
                        {
                            if (MyDashboard.IsEmpty())
                            {
                                WaitIndicator.IsRunning = false;
                                App.Bluetooth.DashboardScanning = false;
                                lblMsgError.Text = AppResources.txtNotAvaiableLamps;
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
                        }
                        else
                        {
                            if (!App.Bluetooth.Adapter.IsScanning)
                            {
                                TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps);
                            }
                        }
                    }
                }
                else
                {
                    // With Bluetooth off the list is hidden and the refresh button is shown, so
                    // the user can call InitApplication again after turning Bluetooth on.
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                    NavigationBar.IsRefreshVisible = true;
                    lblMsgError.Text = AppResources.txtError_002;
                    lblMsgError.IsVisible = true;
                }
            }
            catch (Exception ex)
            { }
        }
        //---------------------------------------------------------------------------------------------------------
        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
		{
            try
            {
                // The scan ended on its own, so the scan watchdog is stopped before it can report
                // an error, and its counter is reset.
                if (App.Timersubscribers.Contains(this.ClassId))
                {
                    App.StopTimerForSubscriber(this.ClassId);
                    this.TimeoutScanDeviceCounter = 0;
                }
                // Only connects while the dashboard is still waiting; handlers that cleared
                // DashboardScanning (success, alert, disappearing) prevent a late reconnect.
                if (App.Bluetooth.DashboardScanning)
                { 
                    TryToConnect(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps); 
                }
            }
            catch (Exception ex)
            { }
        }

        //---------------------------------------------------------------------------------------------------------
        private void OnDeviceConnectionLost(object sender, EventArgs e)
		{
                // Runs InitApplication on the main thread after a lost connection, which starts a
                // new scan and, depending on the scan state, a new connect attempt.
                Device.BeginInvokeOnMainThread(() =>
                {
                    InitApplication();
                });
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region bluetooth
        private async void InitBluetooth()
		{
			try
			{
				// Ble is created lazily on first use, and the page subscribes to its adapter
				// events at that moment because OnAppearing skipped them while App.Bluetooth was
				// null.
				if (App.Bluetooth == null)
				{
					App.Bluetooth = new Ble();
					App.Bluetooth.Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
					App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
				}
                // Puts the page into its busy state: spinner on, error text hidden, refresh
                // hidden, and scene buttons blocked through DashboardScanning.
                WaitIndicator.IsRunning = true;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                NavigationBar.IsRefreshVisible = false;
                App.Bluetooth.DashboardScanning = true;
                bool IsBLEOn = false;
                if (Device.RuntimePlatform == Device.Android)
                {
                    if (App.Bluetooth.IsBleStateOn)
                        IsBLEOn = true;
                }
                else
                {
                    if (App.Bluetooth.IsBleStateOn || App.Bluetooth.IsBleAvaiable)
                        IsBLEOn = true;
                }

                if (IsBLEOn)
                {
                    // The scan counter is reset before the watchdog timer starts, so every scan
                    // gets the full number of ticks set by TIMEOUT_SCAN_DEVICE_SEC.
                    this.TimeoutScanDeviceCounter = 0;
                    App.StartTimer(this.tick_TimeoutScanDevice, this.ClassId);
                    await App.Bluetooth.StartScanForDevices(false);
                }
           }
            catch (Exception ex)
			{

            }
		}
        //---------------------------------------------------------------------------------------------------------
        private async void TryToConnect(List<LampDetails> ListLamp)
        {
            try
            {
                // Picks the discovered, disconnected device with the strongest RSSI whose name
                // equals some driver's BllSName. Example: matching devices at RSSI -80 and -60
                // give -60, because -80 < -60 replaces the first choice. Connected devices and
                // devices with non-matching names are skipped.
                PriorLampDriver = null;
                WaitIndicator.IsRunning = true;
                App.Bluetooth.DashboardScanning = true;

                
                foreach (LampDetails LampDet in ListLamp)
                {
                        foreach (LampDriverDetails LampDriverDet in LampDet.ListLampDrivers)
                        {
                            foreach (var dev in App.Bluetooth.Adapter.DiscoveredDevices)
                            {
                            if (LampDriverDet.BllSName == dev.Name)
                            {
                                if (dev.State == Plugin.BLE.Abstractions.DeviceState.Disconnected)
                                {
                                    if (PriorLampDriver == null)
                                    {
                                        PriorLampDriver = dev;
                                        PriorLampDriverPassword = LampDriverDet.BllHwPassword;
                                        PriorLampDriverAddress = LampDriverDet.BllAddress;
                                    }
                                    else
                                    {
                                        if (PriorLampDriver.Rssi < dev.Rssi)
                                        {
                                            PriorLampDriver = dev;
                                            PriorLampDriverPassword = LampDriverDet.BllHwPassword;
                                            PriorLampDriverAddress = LampDriverDet.BllAddress;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Find values are reset once before the attempts, not between retries.
                App.Bluetooth.ResetFindValues();
                RetryConnectionCount = 0;
                // Each pass tries one connection. A pass counts as a success only when the connect
                // succeeds, the connection check returns true and ResultCheckConnection agrees;
                // every other outcome counts a failure and waits 200 ms.
                do
                {
                    bRetryConnection = false;
                    TimeoutConnectDeviceCounter = 0;
                    // The connect watchdog restarts at 0 on every attempt, so each attempt gets
                    // its own five-tick limit.
                    App.StartTimer(this.tick_TimeoutDriverConnect, this.ClassId);
                    if (await App.Bluetooth.ConnectToKnownDeviceAsync(PriorLampDriver))
                    {
                        // The password is sent before the watchdog is stopped, so the watchdog
                        // covers both the connect and the password send, but not the check that
                        // follows.
                        await App.Bluetooth.SendPasswordToConnectedDevice(PriorLampDriverPassword);
                        App.StopTimerForSubscriber(this.ClassId);

                        if (await App.Bluetooth.GetDeviceCheckConnection(PriorLampDriverAddress))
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
                        App.StopTimerForSubscriber(this.ClassId);
                        bRetryConnection = true;
                        RetryConnectionCount++;
                        await Task.Delay(200);
                    }
                } while (RetryConnectionCount != CONNECTION_ATTEMPTS_MAX && bRetryConnection == true);
                // On success the list or the no-lamps message is shown and DashboardScanning is
                // cleared, which allows scene taps again.
                if (!bRetryConnection)
                {
                    if (MyDashboard.IsEmpty())
                    {
                        WaitIndicator.IsRunning = false;
                        App.Bluetooth.DashboardScanning = false;
                        lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                        lblMsgError.IsVisible = true;
                        DashboardGrid.IsVisible = false;
                        NavigationBar.IsRefreshVisible = false;
                    }
                    else
                    {
                        WaitIndicator.IsRunning = false;
                        App.Bluetooth.DashboardScanning = false;
                        lblMsgError.Text = "";
                        lblMsgError.IsVisible = false;
                        NavigationBar.IsRefreshVisible = false;
                        DashboardGrid.IsVisible = true;
                    }
                }
                else
                { this.AlertErrorBLE(); }

            }
            catch (Exception ex)
            { }
        }
        //---------------------------------------------------------------------------------------------------------
        private async void SendSingleScene(string strScene)
        {
            try
            {
                // Sends "SMS LN" + BllAddress + scene code to every driver of every lamp, one
                // after another and 600 ms apart, so n drivers take about n × 600 ms. An exception
                // stops the remaining sends.
                foreach (LampDetails objLampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails objLampDriverDetails in objLampDetails.ListLampDrivers)
                    {
                        await App.Bluetooth.SendCommand("SMS LN" + objLampDriverDetails.BllAddress + strScene, true);
                        await Task.Delay(600);
                    }
                }
            }
            catch (Exception ex)
            { }
        }
        //---------------------------------------------------------------------------------------------------------
        private bool IsAlreadyConnected()
        {
            // Names are compared from character 8 onward, so their first eight characters are
            // ignored; the first driver that matches returns true.
            foreach (LampDetails objLampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (LampDriverDetails objLampDriverDetails in objLampDetails.ListLampDrivers)
                {
                    if (App.Bluetooth.ConnectedDevice.Name.Substring(8) == objLampDriverDetails.BllSName.Substring(8))
                        return true;
                }
            }
            return false;
        }
        //---------------------------------------------------------------------------------------------------------
        public void AlertErrorBLE()
        {
            try
            {
                // The subtitle is restored to the network name, because the page is leaving its
                // connecting state.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                { NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName; }
                else
                { NavigationBar.Subtitle = AppResources.txtError_006; }
                // An empty list shows the no-lamps message with no refresh button; otherwise the
                // list is hidden behind txtError_003 and refresh is offered. Both paths close
                // selection mode, stop the spinner and clear DashboardScanning.
                if (MyDashboard.IsEmpty())
                {
                    lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    lblMsgError.IsVisible = true;
                    NavigationBar.IsRefreshVisible = false;
                    NavigationBar.IsAddVisible = false;
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsHamburgerVisible = true;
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
                    NavigationBar.IsHamburgerVisible = true;
                    WaitIndicator.IsRunning = false;
                    App.Bluetooth.DashboardScanning = false;
                    DashboardGrid.IsVisible = false;
                }
            }
            catch (Exception exc)
            { }
        }
        //---------------------------------------------------------------------------------------------------------
        private bool ResultCheckConnection()
        {
            try
            {
                // Counts the connection as verified only when App.Bluetooth.strFwVer is not the
                // empty string; any exception counts as not verified.
                if (App.Bluetooth.strFwVer != "")
                    return true;
                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        //---------------------------------------------------------------------------------------------------------
        #endregion
        //---------------------------------------------------------------------------------------------------------
        #region images
        private async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            // The bounce animation always plays; the command is sent only when no scan or connect
            // is running, NetworkName is not empty and at least one device is connected.
            await this.btnScene_1.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.btnScene_1.ScaleTo(1, 50, Easing.Linear);
            if (!App.Bluetooth.DashboardScanning && App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
            {
               // With UseCmdBroadcast "1" two fixed command strings are sent 500 ms apart; with
               // any other value the codes are sent to each driver through SendSingleScene.
               if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                {
                    await App.Bluetooth.SendCommand("SMS LNFFFFGS001", true);
                    await Task.Delay(500);
                    await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                }
                else
                {
                    // SendSingleScene is async void and not awaited, so it returns at its first
                    // await and the 500 ms delay runs alongside its 600 ms-spaced sends instead of
                    // after them.
                    this.SendSingleScene("GS001");
                    await Task.Delay(500);
                    this.SendSingleScene("WI99900000");
                }
            }
        }
        //---------------------------------------------------------------------------------------------------------
        private async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            await this.btnScene_2.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.btnScene_2.ScaleTo(1, 50, Easing.Linear);
            // Same guard and two-step sequence as scene 1, with code 002 in place of 001.
            if (!App.Bluetooth.DashboardScanning && App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
            {
                if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                {
                    await App.Bluetooth.SendCommand("SMS LNFFFFGS002", true);
                    await Task.Delay(500);
                    await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                }
                else
                {
                    this.SendSingleScene("GS002");
                    await Task.Delay(500);
                    this.SendSingleScene("WI99900000");
                }
            }
        }
        //---------------------------------------------------------------------------------------------------------
        private async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            await this.btnScene_3.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.btnScene_3.ScaleTo(1, 50, Easing.Linear);
            // Same guard and two-step sequence as scene 1, with code 003.
            if (!App.Bluetooth.DashboardScanning && App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
            {
                if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                {
                    await App.Bluetooth.SendCommand("SMS LNFFFFGS003", true);
                    await Task.Delay(500);
                    await App.Bluetooth.SendCommand("SMS LNFFFFWI99900000", true);
                }
                else
                {
                    this.SendSingleScene("GS003");
                    await Task.Delay(500);
                    this.SendSingleScene("WI99900000");
                }
            }
        }
        //---------------------------------------------------------------------------------------------------------
        private async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            await this.btnScene_4.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.btnScene_4.ScaleTo(1, 50, Easing.Linear);
            // Same guard as the other scenes, but only one command is sent in each branch, with no
            // second follow-up command.
            if (!App.Bluetooth.DashboardScanning && App.CurrentConfiguration.NetworkName != "" && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
            {
                if (App.CurrentConfiguration.AppBllNetworkDetails.UseCmdBroadcast == "1")
                    await App.Bluetooth.SendCommand("SMS LNFFFFWF1000", true);
                else
                    this.SendSingleScene("WF1000");
            }
        }
        #endregion
        //---------------------------------------------------------------------------------------------------------
    }
    //---------------------------------------------------------------------------------------------------------
}
