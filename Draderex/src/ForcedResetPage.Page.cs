/*
 * Performs a forced reset, or an SName change, on a BLE lighting device chosen from a scan list.
 * The constructor sets the labels and works out the name and icon from the SName, falling back to
 * the values of the SampleCategory. On the first appearance, InitApplication shows a loading
 * popup, connects or re-checks an existing connection, and reads the device. App_EndOperation
 * routes popup answers: a confirmed alert leads to the name prompt or to the reset, an input leads
 * to SetNewSName, and Retry or Cancel leads to another try or back. TryToConnect and
 * tick_TimeoutConnectRequest share TimeoutConnectCounter and biOSCmdEnable, and the timer is keyed
 * by ClassId.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page's state and wiring: the constructor the forced-reset scan list calls, connecting
    /// to the device and reading it (TryToReadInfo), and the answers of its popups: the "bring the
    /// phone near" alert leads to the reset, or, after "change SName", to the new name prompt.
    /// </summary>
    public partial class ForcedResetPage : ContentPage
    {
        private const int FIND_ATTEMPTS_MAX = 3;
        private const int CHECKRESET_ATTEMPTS_MAX = 3;
        private const int DELETE_OPERATION_ATTEMPTS_MAX = 1;
        /// <summary>
        /// TryToConnect makes at most this many connect attempts before giving up.
        /// </summary>
        private const int CONNECTION_ATTEMPTS_MAX = 3;
        /// <summary>
        /// The counter is reset at each attempt. Ticks 1 to 11 raise it to 11, and the 12th tick
        /// sees 11 &gt; 10 and stops the timer.
        /// </summary>
        private const int TIMEOUT_TRY_CONNECT_SEC = 10;

        private SampleCategory SelectedLamp;
        /// <summary>
        /// The SName used for connecting and for the name, icon and password lookups.
        /// </summary>
        private string PrioritySName = "";

        // Values read from the device
        private string strFwVer = "";
        private string strMeshVer = "";
        private string strMeshBoot = "";
        private string strBllModel = "";
        private string strBllType = "";
        private string strBrand = "";
        private string strAddressMaster = "";
        private string strGroupID = "";
        private string strPowerOnLevel = "";
        private string strPushDestination = "";
        private string strPushMode = "";
        private string IconSelectedLamp = "";
        private string IconDashboardSelectedLamp = "";
        private bool IsBusDali = false;

        // The reset in progress
        private bool bResetOperation = false;
        private bool bCheckOperation = false;
        /// <summary>
        /// When false, TryToConnect returns false without showing the BLE error alert.
        /// </summary>
        private bool bManageUI = true;
        private bool bLoadingPopupEnabled = false;
        /// <summary>
        /// Once the watchdog clears this on iOS, the connect loop ends after its current attempt.
        /// </summary>
        private bool biOSCmdEnable = true;
        private bool bRetryConnection = false;
        private bool bRetryCheckReset = false;
        private bool bRetryFindOperation = false;
        private bool bRetryResetOperation = false;
        /// <summary>
        /// Decides whether a confirmed alert opens the new-name prompt or starts the reset. Every
        /// input result and every close of the prompt clears it.
        /// </summary>
        private bool ChangeSNameClicked = false;
        private string DeviceToDelete = "";
        private int DeviceToDeletePos;
        private int CountBllError;
        private int TimeoutConnectCounter;
        private int RetryConnectionCount;
        private int RetryCheckResetCount;
        private int RetryFindOperationCount;
        private int RetryResetOpreationCount;
        private bool IsPageInitialized = false;

        // Model codes (SName characters 4-6) of the devices that have no push-button input
        private readonly List<string> ListDevicesWithNoPushInput = new List<string> { "PB3", "SP1", "SN1", "MGW", "GTW", "GWD", "SPF" };
        // Firmware versions up to 186 that have a push-button input (every later one has)
        private readonly List<int> ListFwVersionsCompatibleWithPush = new List<int> { 110, 114, 182, 184, 186 };

        private AlertPopup Alert;
        private AlertChoosePopup AlertChoose;
        private AlertForcedPopup AlertForced;
        private LoadingPopupPage LoadingWaitIndicatorPage;

        public ForcedResetPage(SampleCategory Lamp)
        {
            InitializeComponent();

            try
            {
                // Header and footer rows are collapsed to zero height.
                HeaderGridRow.Height = 0;
                FooterGridRow.Height = 0;
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);

                lblInfo.Text = AppResources.txtTitleInfo;
                lblTitleBrand.Text = AppResources.txtTitleCompany;
                lblTitleModel.Text = AppResources.txtTitleModel;
                lblTitleIcon.Text = AppResources.txtIcon;
                lblSettings.Text = AppResources.txtTitleSettings;
                lblTitleType.Text = AppResources.txtTitleType;
                lblTitlePirSensor.Text = AppResources.txtTitlePirSensor;
                lblTitlePirSensorMode.Text = AppResources.txtTitleSensorMode;
                lblTitlePirSensorTime.Text = AppResources.txtSensorTime;

                SelectedLamp = Lamp;
                PrioritySName = SelectedLamp.SName;

                // An empty lookup result falls back to the category's Name. The icon below falls
                // back the same way, to its Icon.
                lblLampName.Text = FindNameDevice(SelectedLamp.SName, true);
                if (lblLampName.Text == "")
                    lblLampName.Text = SelectedLamp.Name;
                IconSelectedLamp = FindIconDevice(SelectedLamp.SName);
                if (IconSelectedLamp == "")
                    IconSelectedLamp = SelectedLamp.Icon;
                // The dashboard icon comes from the catalog id of the icon chosen above, so it
                // follows whichever fallback was taken.
                IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog(IconSelectedLamp));
                imgLamp.Source = IconSelectedLamp;
            }
            catch (Exception) { }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Stale popup references are cleared, since App_EndOperation shows a result alert
                // only while Alert is null.
                Alert = null;
                AlertChoose = null;
                AlertForced = null;
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }
                App.EndOperation += App_EndOperation;

                // Connecting and reading run only on the first appearance; later appearances only
                // subscribe the handler again.
                if (!IsPageInitialized)
                {
                    IsPageInitialized = true;
                    InitApplication();
                }
            }
            catch (Exception) { }
        }

        protected override async void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                // Stops the watchdog for this page before the popups are closed.
                App.StopTimerForSubscriber(ClassId);
                await Navigation.PopAllPopupAsync(true);
            }
            catch (Exception) { }
            base.OnDisappearing();
        }

        /// <summary>
        /// Connects to the device and reads it; TryToReadInfo shows the forced-reset button.
        /// </summary>
        private async void InitApplication()
        {
            try
            {
                // The loading popup is pushed once. A Retry that calls InitApplication again does
                // not push a second one.
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }

                bool bConnected = IsAlreadyConnected(PrioritySName);
                if (!bConnected)
                {
                    // Another device is disconnected first, with a short pause, before connecting
                    // to PrioritySName.
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        await TryToDisconnect();
                        await Task.Delay(200);
                    }
                    bConnected = await TryToConnect(PrioritySName);
                }
                else
                {
                    // An existing link is re-checked rather than reconnected. If the check fails,
                    // the error alert is shown and the read is skipped.
                    bConnected = await CheckConnection();
                    if (!bConnected)
                        await AlertErrorBLE();
                }

                // A failed TryToConnect has already shown its own alert when bManageUI is set, so
                // only read failures alert here.
                if (bConnected && !await TryToReadInfo())
                {
                    await AlertErrorBLE();
                }
            }
            catch (Exception)
            {
                await AlertErrorBLE();
            }
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventAlertPopup)
                {
                    // The "bring the phone near the device" alert of the two buttons
                    Alert = null;
                    // A true Data is the confirmation. Any other answer only clears Alert.
                    if (e.Data != null && Convert.ToBoolean(e.Data))
                    {
                        if (ChangeSNameClicked)
                        {
                            InputPopup p = new InputPopup(AppResources.txtChangeSName, AppResources.txtNewSName, false);
                            await Navigation.PushPopupAsync(p, true);
                        }
                        else
                        {
                            await TryToResetDevice();
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // An empty entry cancels the name change. Otherwise the text goes through
                    // CheckSNameStringFormat before being written.
                    if (ChangeSNameClicked && e.Data != null && e.Data.ToString() != "")
                    {
                        ChangeSNameClicked = false;
                        bool bOk = await SetNewSName(CheckSNameStringFormat(e.Data.ToString()));
                        if (Alert == null)
                        {
                            // One alert serves both outcomes: its title and text switch on bOk.
                            Alert = new AlertPopup(bOk ? AppResources.txtOperationComplete : AppResources.txtAttention, bOk ? AppResources.txtSNameUpdated : AppResources.txtSNameError, false, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            Alert = null;
                        }
                    }
                    else
                        ChangeSNameClicked = false;
                }
                else if (e.Type == App.EnumEventType.EventCloseInputPopup)
                {
                    ChangeSNameClicked = false;
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Both choose-style popups report through this event, so both references are
                    // cleared.
                    AlertChoose = null;
                    AlertForced = null;
                    if (e.Data == null)
                        return;

                    if (e.Data.ToString() == AppResources.txtRetry)
                    {
                        // Retry repeats the step that failed: the reset if one was in progress,
                        // otherwise the whole connect-and-read.
                        if (bResetOperation)
                            await TryToResetDevice();
                        else
                            InitApplication();
                    }
                    else if (e.Data.ToString() == AppResources.txtCancel.ToUpper() || e.Data.ToString() == AppResources.txtOK)
                    {
                        // Cancel after an error, or OK of "device restored": back to the list
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Connects to the driver named Driver and checks that it answers (CheckConnection fills
        /// strAddressMaster). After a reset (bCheckOperation) the device has its factory password.
        /// </summary>
        private async Task<bool> TryToConnect(string Driver)
        {
            try
            {
                // Example: three failed connects leave RetryConnectionCount at 3 and
                // bRetryConnection true. The loop then ends, the alert is shown and false is
                // returned.
                RetryConnectionCount = 0;
                do
                {
                    bRetryConnection = false;
                    TimeoutConnectCounter = 0;
                    // Each attempt gets a fresh watchdog window, which is stopped as soon as the
                    // connect call returns.
                    App.StartTimer(tick_TimeoutConnectRequest, ClassId);

                    if (await App.Bluetooth.ConnectToKnownDeviceAsync(Driver))
                    {
                        // The password is sent before CheckConnection, so the check runs on an
                        // authenticated link.
                        await App.Bluetooth.SendPasswordToConnectedDevice(bCheckOperation ? "0000000000" : FindPwdDevice(Driver));
                        App.StopTimerForSubscriber(ClassId);

                        if (Device.RuntimePlatform == Device.iOS)
                        {
                            // On iOS there is a pause between sending the password and checking
                            // the link.
                            await Task.Delay(500);
                        }

                        if (!await CheckConnection())
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                        }
                    }
                    else
                    {
                        App.StopTimerForSubscriber(ClassId);
                        bRetryConnection = true;
                        RetryConnectionCount++;
                        // Short pause before the next connect attempt.
                        await Task.Delay(500);
                    }
                } while (bRetryConnection && RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && biOSCmdEnable);

                if (bRetryConnection)
                {
                    if (bManageUI)
                    {
                        await AlertErrorBLE();
                    }
                    return false;
                }
                return true;
            }
            catch (Exception)
            {
                // The catch path stops the watchdog too, so it does not keep ticking after the
                // exception.
                App.StopTimerForSubscriber(ClassId);
                if (bManageUI)
                {
                    await AlertErrorBLE();
                }
                return false;
            }
        }

        private async Task TryToDisconnect()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // Walks the list backwards, so entries not yet visited keep their index if a
                    // disconnect removes one. The pause follows only successful disconnects.
                    for (int i = App.Bluetooth.Adapter.ConnectedDevices.Count - 1; i >= 0; i--)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]))
                        {
                            await Task.Delay(250);
                        }
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Watchdog of a connection or reset command, one tick a second. After
        /// TIMEOUT_TRY_CONNECT_SEC ticks it stops; on iOS it also cancels the pending operation and
        /// blocks further commands (biOSCmdEnable).
        /// </summary>
        public bool tick_TimeoutConnectRequest()
        {
            // The counter and the cancel run on the main thread, where the connect code also runs.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    // A tick after StopTimerForSubscriber finds ClassId gone and changes nothing.
                    if (App.Timersubscribers.Contains(ClassId))
                    {
                        if (TimeoutConnectCounter > TIMEOUT_TRY_CONNECT_SEC)
                        {
                            App.StopTimerForSubscriber(ClassId);
                            TimeoutConnectCounter = 0;
                            if (Device.RuntimePlatform == Device.iOS)
                            {
                                biOSCmdEnable = false;
                                App.Bluetooth.CancellationTokenCancel();
                            }
                            return;
                        }
                        TimeoutConnectCounter++;
                    }
                }
                catch (Exception) { }
            });
            // The return value comes from App.CheckTimerEnd, not from this page's counter.
            return App.CheckTimerEnd();
        }
    }
}
