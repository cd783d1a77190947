#region

using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.Media;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using ZXing;
using ZXing.Mobile;

#endregion

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnOceansListPage : ContentPage
    {
        /// <summary>
        /// Popup references used as guards: code creates a popup only while its field is null.
        /// Alert, OptionsPopup, MasterSelectionPopup and SwitchAlert are set back to null once
        /// their push returns. LoadingPopup stays set until CloseLoadingPopup or an explicit pop
        /// clears it, and Input stays set until its reply arrives. AlertChoose is kept after some
        /// pushes, such as the one in AlertErrorBLE, so it blocks other questions until a reply
        /// branch clears it.
        /// </summary>
        private AlertPopup Alert;
        private AlertChoosePopup AlertChoose;
        private LoadingPopupPage LoadingPopup;
        private OptionsMenuPopup OptionsPopup;
        private InputPopup Input;
        private DestinationDynamicSceneSelectionPopup MasterSelectionPopup;
        private SwitchAlertPopup SwitchAlert;

        /// <summary>
        /// Set by GetMasterForEnOceanByName once a matching lamp is found; the lamp loop tests it,
        /// so later lamps with the same name are skipped.
        /// </summary>
        private bool isMasterAvailable;

        /// <summary>
        /// Brand text picked in the brand menu. It is compared with the AppResources brand strings
        /// to choose the slice of the key that is sent, the minimum length in
        /// CheckIfEnOceanKeyIsValid and the comparison in CheckEnOceanKeySetting.
        /// ResetAllBooleanAndPopup does not clear it.
        /// </summary>
        private string strEnOceanBrand = "";
        /// <summary>
        /// Master lamp of the current flow, set from the lamp-selection reply or by
        /// GetMasterForEnOceanByName. Nearly all device work reads its first driver,
        /// ListLampDrivers[0], for the name, address, firmware version and stored configuration. A
        /// null value makes InitApplication throw internally and return false.
        /// </summary>
        private LampDetails LampMaster;

        /// <summary>
        /// TryToConnect stops looping once RetryConnectionCount equals this value, so with 1 a
        /// single failed attempt ends the loop.
        /// </summary>
        private int CONNECTION_ATTEMPTS_MAX = 1;
        private int TIMEOUT_SCAN_DEVICE_SEC = 20;
        /// <summary>
        /// CheckTimeoutConnect stops the timer once TimeoutConnectDeviceCounter is above this
        /// value: starting from 0, the counter reaches 4 after four ticks, so the fifth tick stops
        /// it.
        /// </summary>
        private int TIMEOUT_CONNECT_DEVICE_SEC = 3;
        /// <summary>
        /// Set to false at the start of each attempt in TryToConnect and to true by each failed
        /// attempt; its value after the loop is the failure result.
        /// </summary>
        bool bRetryConnection = false;
        private int RetryConnectionCount;
        private int TimeoutScanDeviceCounter;
        private int TimeoutConnectDeviceCounter;
        /// <summary>
        /// Cleared by CheckConnectTimer when a connect attempt runs past its tick limit on iOS.
        /// </summary>
        private bool biOSCmdEnable = true;

        /// <summary>
        /// True while the connect loop of TryToConnect runs.
        /// </summary>
        private bool bConnectOperation;
        /// <summary>
        /// Ticks counted by CheckConnectTimer during one connect attempt; TryToConnect resets it
        /// before each attempt. Starting from 0, the twelfth tick finds it at 11, which is above
        /// TIMEOUT_TRY_CONNECT_SEC, and stops the timer.
        /// </summary>
        private int TimeoutConnectCounter;
        private int TIMEOUT_TRY_CONNECT_SEC = 10;
        /// <summary>
        /// When true, TryToConnect shows AlertErrorBLE after a failed connection. TryToDisconnect
        /// flags a failed disconnection only when it is false.
        /// </summary>
        private bool bManageUI = true;

        public const int PWD_SENT_WITHOUT_CONFIRM = 1;
        public const int PWD_SENT_AND_CONFIRMED = 2;
        /// <summary>
        /// When true, TryToConnect sends the same fixed ten-character string that FindPwdDevice
        /// falls back to, instead of the driver's stored password.
        /// </summary>
        private bool bCheckOperation = false;
        /// <summary>
        /// Set by TryToConnect after a good check: the first flag when the driver's stored password
        /// equals App.Settings.BleStaticPassword, the second when it equals the padded user
        /// password.
        /// </summary>
        private bool bLampUseStaticPassword = false;
        private bool bLampUseUserPassword = false;
        /// <summary>
        /// CheckConnection gives up once RetryCheckResetCount is above this value: with 3, the
        /// fourth failed round ends the loop.
        /// </summary>
        private int CHECKRESET_ATTEMPTS_MAX = 3;
        bool bRetryCheckReset = false;
        int RetryCheckResetCount;

        /// <summary>
        /// Raw key text as scanned or typed. The whole text is used for the duplicate check and is
        /// saved as ConfigurationKey; only a brand-dependent slice of it is sent to the device.
        /// </summary>
        private string strEnOceanKey = "";
        private string strNewEnOceanName = "";
        /// <summary>
        /// Taken from the touched configuration's EnOceanConfigurationName when a delete is asked
        /// for. DeleteEnOceanConfiguration matches it against entry names, and
        /// GetFakeEnOceanKeyToConvert uses it to find the slot id.
        /// </summary>
        private string strEnOceanNameToDelete = "";
        /// <summary>
        /// Address reported by the device during the connection check, stored by
        /// ResultCheckConnection.
        /// </summary>
        private string strAddressMaster = "";

        /// <summary>
        /// Button count for the switch save; it starts at 4 and is overwritten by the user's answer
        /// before SaveAndManageEnOceanConfigurationForSwitch or EnOceanSettingsPage uses it.
        /// </summary>
        private int NumberOfButtons = 4;

        /// <summary>
        /// Created at the start of each scan; only the iOS path reads it, and it is dropped again
        /// after the scan.
        /// </summary>
        private QrCodeScanningService ScanManager;

        /// <summary>
        /// Set by the constructor so the first OnAppearing runs the one-time setup, which clears
        /// it.
        /// </summary>
        private bool FirstOnApppearing = false;

        /// <summary>
        /// Set by the first OnAppearing when any driver already holds an EnOcean entry; it chooses
        /// between binding the list and showing the empty-list message.
        /// </summary>
        private bool IsThereAlreadyEnOcean = false;

        /// <summary>
        /// View model rebuilt on each BindingViewModel call and used as the page's BindingContext.
        /// </summary>
        private EnOceansListViewModel MyEnOceansList;
        /// <summary>
        /// Configuration touched or chosen for deletion. The delete and edit paths read it, and a
        /// Cancel reply clears it.
        /// </summary>
        private EnOceanConfiguration SelectedEnOcean;
        /// <summary>
        /// When true, the next EventChoosePopup reply only rebinds the list.
        /// DeleteEnOceanConfiguration sets it after a successful delete, and BindingViewModel uses
        /// it to show the empty-list message.
        /// </summary>
        private bool IsDeletingOperation = false;
        /// <summary>
        /// True from the start of OpenQrCodeScan until the camera reply has been read; OnAppearing
        /// skips rebinding the list while it is set, so a reappearance during the scan does not
        /// rebuild the list.
        /// </summary>
        private bool IsScanningMode = false;
        /// <summary>
        /// Mode flags that tell App_EndOperation which prompt a popup reply answers: typed key,
        /// edited key, button count, existing configuration, edit of a gateway entry or switch
        /// save. EventCloseInputPopup and ResetAllBooleanAndPopup clear all of them.
        /// </summary>
        private bool IsQrCodeTypingMode = false;
        private bool IsEditKeyMode = false;
        private bool IsNumberOfButtonsTyping = false;
        private bool IsEnOceanConfigurationAlreadyPresent = false;
        private bool IsEditMode = false;
        private bool IsManagingEnOceanForSwitch = false;
        /// <summary>
        /// Set when a first- or fourth-brand key is sent. RetryConnection resends the key only
        /// while it is set, and the OK, Retry and No replies clear it.
        /// </summary>
        private bool IsEnOceanKeySending = false;
        /// <summary>
        /// Set by AlertErrorBLE; while it is true, ManageEnableAndMode skips its success popups. A
        /// No reply or a successful RetryConnection clears it.
        /// </summary>
        private bool IsAlertErrorBLE = false;
        /// <summary>
        /// Keeps AlertErrorBLE from popping the stack and pushing a second retry question. Callers
        /// clear it right before InitApplication, and VerifyCorrectSettingOfEnOceanKey sets it
        /// before its own Retry question.
        /// </summary>
        private bool IsAlertShown = false;

        /// <summary>
        /// Dimmer and colour values read by GetAndSetDimmerStatus before the key is sent; -5 in any
        /// of them marks a failed read, which makes CheckDimmerStatus return false.
        /// </summary>
        private int OriginalOutputValue;
        private int OriginalBllWhiteValue;
        private int OriginalWhiteValue;
        private int OriginalRedValue;
        private int OriginalGreenValue;
        private int OriginalBlueValue;

        /// <summary>
        /// Built by SaveEnOceanConfigurationForSwitch and copied into the master driver by
        /// AssignEnOceanToDriver.
        /// </summary>
        private EnOceanConfiguration EnOceanConfigurationToSave_tmp;
        private EnOcean EnOceanToSave_tmp;

        /// <summary>
        /// Sets up the navigation bar and footer. FirstOnApppearing is set after those steps, so if
        /// one of them throws, the first OnAppearing takes the later-appearance branch. The catch
        /// sets the error subtitle only when there is no current configuration.
        /// </summary>
        public EnOceansListPage()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                SetFooterGridRowHeight();
                SetNavBarProperty();
                FirstOnApppearing = true;
            }
            catch (Exception)
            {
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Subscribes the page's handlers on each appearance, and OnDisappearing removes them, so
        /// replies are handled only while the page is shown. The first appearance also checks
        /// whether any driver holds an entry, binds the list or shows the empty message, and
        /// creates the Bluetooth object. Later appearances rebind unless a scan is in progress.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                if (FirstOnApppearing)
                {
                    FirstOnApppearing = false;

                    // The break leaves only the driver loop and the lamp loop keeps going; the
                    // flag is only set to true, so the result is the same.
                    foreach (LampDetails _LampDetail in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails _LampDriverDetail in _LampDetail.ListLampDrivers)
                        {
                            if (_LampDriverDetail.EnOceansConfiguration.EnOceanList.Count > 0)
                            {
                                IsThereAlreadyEnOcean = true;
                                break;
                            }
                        }
                    }

                    // Both branches show the add button and subscribe its handler; they differ
                    // only in binding the list versus showing the empty-list message.
                    if (IsThereAlreadyEnOcean)
                    {
                        NavigationBar.IsAddVisible = true;
                        NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                        BindingViewModel();
                    }
                    else
                    {
                        NavigationBar.IsAddVisible = true;
                        NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoEnOceanAvailable;
                    }

                    // InitBluetooth subscribes OnDeviceConnectionLost when it creates
                    // App.Bluetooth; the remove-then-add below keeps a single subscription in
                    // either case.
                    await InitBluetooth();
                }
                else
                {
                    // GetEnOceanCount counts entries over the whole network; with none, the list
                    // is left as it is.
                    if (!IsScanningMode)
                    {
                        if (GetEnOceanCount() > 0)
                        {
                            BindingViewModel();
                        }
                    }

                    // Subscribed on every later appearance, while OnDisappearing removes it only
                    // when the add button is visible.
                    NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                }
                
                // Popup replies reach App_EndOperation only between this subscription and the
                // matching removal in OnDisappearing.
                App.EndOperation += App_EndOperation;

                NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;

                //add connection lost event handler (InitBluetooth may have added it on the first appearance)
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                }
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Removes the handlers added in OnAppearing and stops this page's timer. DashboardScanning
        /// is set outside the null check, so with no Bluetooth object it throws, and the catch then
        /// returns before the timer step and before base.OnDisappearing.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;

                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;

                if (NavigationBar.IsAddVisible)
                {
                    NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
                }

                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.ScanTimeoutElapsed -= Adapter_ScanTimeoutElapsed;
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                }

                App.Bluetooth.DashboardScanning = false;

                // Timers are shared through App and keyed by the page's ClassId; the scan counter
                // is reset together with the stop.
                if (App.Timersubscribers.Contains(ClassId))
                {
                    App.StopTimerForSubscriber(ClassId);
                    TimeoutScanDeviceCounter = 0;
                }
            }
            catch (Exception)
            {
                return;
            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Central reply handler for every popup of the page. It branches first on e.Type and then
        /// on the mode flags and on e.Data, which holds the reply text or, for item events, the
        /// item object. Branches that push a popup return right after it, so the next step of a
        /// flow starts only when the next reply arrives here. An exception with no device connected
        /// ends in the Bluetooth retry question, except for touch events.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // Cleared so OpenInputPopup can push the next input popup.
                    Input = null;

                    // Button count typed into the input popup that the OK and Retry replies open.
                    // Any value from 1 to 4 is accepted here, while the menu path further down
                    // accepts only 2 or 4.
                    if (IsNumberOfButtonsTyping)
                    {
                        IsNumberOfButtonsTyping = false;

                        // Empty or non-numeric answers set IsNumberOfButtonsTyping back to true,
                        // so the next input reply is again read as a button count; an out-of-range
                        // number leaves it false.
                        if (e.Data.ToString() != "") //2 or 4 is ready
                        {
                            int value;

                            if (int.TryParse((string) e.Data, out value)) //is an integer
                            {
                                if (value <= 4 && value > 0) //Check buttons number
                                {
                                    // Drivers whose name contains PB3 save directly. Any other
                                    // driver goes to EnOceanMiniGatewaySettingsPage here, with the
                                    // stored configuration when one was already present.
                                    if (LampMaster.ListLampDrivers[0].BllSName.Contains("PB3")) //is Switch
                                    {
                                        NumberOfButtons = value;
                                        await SaveAndManageEnOceanConfigurationForSwitch();
                                        return;
                                    }

                                    if (IsEnOceanConfigurationAlreadyPresent)
                                    {
                                        IsEnOceanConfigurationAlreadyPresent = false;
                                        await Navigation.PushAsync(new EnOceanMiniGatewaySettingsPage(LampMaster, LampMaster.ListLampDrivers[0].EnOceansConfiguration, strEnOceanKey, value, strNewEnOceanName, true));
                                        return;
                                    }
                                    else
                                    {
                                        await Navigation.PushAsync(new EnOceanMiniGatewaySettingsPage(LampMaster, strEnOceanKey, value, strNewEnOceanName));
                                        return;
                                    }
                                }
                                else
                                {
                                    IsNumberOfButtonsTyping = false;

                                    // Alert is null whenever no alert push is running, so this
                                    // guard normally passes; it is cleared again once the push
                                    // returns.
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention,
                                            AppResources.txtNotValidValue,
                                            false, true);

                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                IsNumberOfButtonsTyping = true;
                                
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention,
                                        AppResources.txtNotValidValue,
                                        false, true);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            IsNumberOfButtonsTyping = true;

                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention,
                                    AppResources.txtNotValidValue,
                                    false, true);

                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                                return;
                            }
                        }
                    }
                    else if (!IsQrCodeTypingMode) //Name insert
                    {
                        // Edited key, from the input popup that the other-brand path opens
                        // prefilled with the scanned or typed text. The whole edited text is sent,
                        // with no brand slice.
                        if (IsEditKeyMode) //Edit Key
                        {
                            if (e.Data != null)
                            {
                                if ((string) e.Data != "")
                                {
                                    IsEditKeyMode = false;
                                    strEnOceanKey = e.Data.ToString();

                                    if (strEnOceanKey != "")
                                    {
                                        // The duplicate check compares the whole text,
                                        // case-sensitive, with every stored ConfigurationKey in
                                        // the network.
                                        if (!CheckIfEnOceanConfKeyHasAlreadyUsed(strEnOceanKey))
                                        {
                                            // Names are compared from the fifth character on, so
                                            // they may differ in their first four. When they
                                            // differ nothing is sent and no popup is shown; with
                                            // no connected device the access throws and the catch
                                            // shows the Bluetooth retry question.
                                            if (App.Bluetooth.ConnectedDevice.Name.Substring(4) == LampMaster.ListLampDrivers[0].BllSName.Substring(4)) //check lamp
                                            {
                                                // Order matters: the loading popup is up before the
                                                // send, the 500 ms pause separates the key from the
                                                // follow-up commands, and ManageEnableAndMode closes
                                                // the popup and shows the outcome.
                                                await OpenLoadingPopup(AppResources.txtSetKeySending);
                                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey), true);
                                                await System.Threading.Tasks.Task.Delay(500);
                                                await ManageEnableAndMode();
                                            }
                                        }
                                        else
                                        {
                                            if (Alert == null)
                                            {
                                                Alert = new AlertPopup(AppResources.txtAttention,
                                                    AppResources.txtEnOceanConfKeyAlreadyUsed,
                                                    false);

                                                await Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else //Name
                        {
                            // New name from the add prompt. A name that is non-blank and not used
                            // by any entry in the network, compared trimmed and case-insensitive,
                            // is kept, and the brand menu opens; its reply arrives as
                            // EventMenuPopup.
                            if ((string) e.Data != null && ((string) e.Data).Trim() != "")
                            {
                                if (CheckIfNameIsAvailable(e.Data.ToString()))
                                {
                                    strNewEnOceanName = e.Data.ToString();
                                    // The reply is compared with the resource strings, not by
                                    // position, so the order of this list only sets the order
                                    // shown.
                                    OpenOptionsPopup(new List<string>
                                            {
                                                AppResources.txtEnOceanBrand1,
                                                AppResources.txtEnOceanBrand4,
                                                AppResources.txtEnOceanBrand2,
                                                AppResources.txtEnOceanBrand3,
                                                AppResources.txtEnOceanBrandOther
                                            },
                                        AppResources.txtSelectAnEnOceanBrand,
                                        AppResources.txtClose);

                                    return;
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention,
                                            AppResources.txtEnOceanNameAlreadyExist,
                                            false);

                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtError_000,
                                        AppResources.txtBadEnOceanName,
                                        false);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                    }
                    else //qr code typed
                    {
                        // Typed key. IsQrCodeTypingMode is cleared only for non-blank input; blank
                        // input leaves it set, so the next input reply is again read as a key.
                        if (((string) e.Data) != null && ((string) e.Data).Trim() != "")
                        {
                            IsQrCodeTypingMode = false;
                            strEnOceanKey = e.Data.ToString();

                            if (CheckIfEnOceanKeyIsValid(strEnOceanKey)) //is valid enocean key lenght
                            {
                                // A key already saved on any driver in the network is refused
                                // before anything is sent.
                                if (!CheckIfEnOceanConfKeyHasAlreadyUsed(strEnOceanKey))
                                {
                                    if (App.Bluetooth.ConnectedDevice.Name.Substring(4) == LampMaster.ListLampDrivers[0].BllSName.Substring(4)) //check lamp
                                    {
                                        await OpenLoadingPopup(AppResources.txtSetKeySending);

                                        // A dimmer snapshot is taken only for drivers whose name
                                        // has none of these four markers;
                                        // VerifyCorrectSettingOfEnOceanKey later compares against
                                        // it for the same set of drivers.
                                        if (!LampMaster.ListLampDrivers[0].BllSName.Contains("PB3") &&
                                            !LampMaster.ListLampDrivers[0].BllSName.Contains("MGW") &&
                                            !LampMaster.ListLampDrivers[0].BllSName.Contains("USK") &&
                                            !LampMaster.ListLampDrivers[0].BllSName.Contains("SE4"))
                                        {
                                            await GetAndSetDimmerStatus();
                                        }

                                        if (strEnOceanBrand == AppResources.txtEnOceanBrand1)
                                        {
                                            // Only the first and fourth brands set
                                            // IsEnOceanKeySending, which lets RetryConnection act
                                            // after a dropped link. RetryConnection resends the
                                            // key for these two brands.
                                            IsEnOceanKeySending = true;
                                            // The first brand sends everything from index 5 on: a
                                            // 40-character text sends 35 characters, and the
                                            // length check, more than 30, leaves at least 26.
                                            await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(5)), true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await ManageEnableAndMode();
                                        }
                                        else if (strEnOceanBrand == AppResources.txtEnOceanBrand2)
                                        {
                                            // Sends the 32 characters starting at index 17, so the
                                            // text needs at least 49 characters
                                            // (CheckIfEnOceanKeyIsValid).
                                            await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                            await System.Threading.Tasks.Task.Delay(500);

                                            // The second and third brands follow the key with one
                                            // command to the master driver's address and, for
                                            // names whose first seven characters match none of the
                                            // listed prefixes, a second one. Substring(0, 7)
                                            // throws on shorter names, which leads to the catch.
                                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true);
                                            await System.Threading.Tasks.Task.Delay(500);

                                            if (LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*GTW" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*MGW" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*PB3" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*USK" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*SE4")
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100001", true);
                                            }
                                            await System.Threading.Tasks.Task.Delay(500);

                                            // These brands end with the check message instead of
                                            // ManageEnableAndMode, and IsEnOceanKeySending stays
                                            // false, so RetryConnection does not resend their key.
                                            if (Alert == null)
                                            {
                                                Alert = new AlertPopup(AppResources.txtAttention,
                                                    AppResources.txtCheckSendEnOceanKeyMsg,
                                                    false, true);

                                                await Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                                return;
                                            }
                                        }
                                        else if (strEnOceanBrand == AppResources.txtEnOceanBrand3)
                                        {
                                            // Same steps and slice as the second brand.
                                            await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                            await System.Threading.Tasks.Task.Delay(500);

                                            await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true);
                                            await System.Threading.Tasks.Task.Delay(500);

                                            if (LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*GTW" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*MGW" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*PB3" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*USK" &&
                                                LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*SE4")
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100001", true);
                                            }
                                            await System.Threading.Tasks.Task.Delay(500);

                                            if (Alert == null)
                                            {
                                                Alert = new AlertPopup(AppResources.txtAttention,
                                                    AppResources.txtCheckSendEnOceanKeyMsg,
                                                    false, true);

                                                await Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                                return;
                                            }
                                        }
                                        else if (strEnOceanBrand == AppResources.txtEnOceanBrand4)
                                        {
                                            // The fourth brand sends the same 32-character slice
                                            // from index 17 as the second and third, but its text
                                            // must be longer than 80, and it ends through
                                            // ManageEnableAndMode like the first brand.
                                            IsEnOceanKeySending = true;
                                            await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await ManageEnableAndMode();
                                        }
                                        else //Other
                                        {
                                            // Any other brand lets the user edit the text by hand.
                                            // The reply comes back with IsEditKeyMode set and
                                            // IsQrCodeTypingMode cleared, so it reaches the
                                            // edited-key branch above.
                                            IsEditKeyMode = true;
                                            InputPopup _InputPopup = new InputPopup(AppResources.txtEditManuallyEnOceanKeyMsg,
                                                strEnOceanKey, true, true);

                                            await Navigation.PushPopupAsync(_InputPopup);
                                        }
                                    }
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention,
                                            AppResources.txtEnOceanConfKeyAlreadyUsed,
                                            false);

                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention,
                                        AppResources.txtEnOceanKeyNotValid,
                                        false);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention,
                                    AppResources.txtEnOceanKeyNotValid,
                                    false);

                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                                return;
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // Replies from AlertChoosePopup. After a successful delete IsDeletingOperation
                    // is true, and the reply only rebinds the list.
                    if (!IsDeletingOperation)
                    {
                        // Camera choice. OpenQrCodeScan empties strEnOceanKey before scanning, so
                        // a cancelled scan leaves it empty and ends in the not-valid QR alert. The
                        // rest follows the typed-key checks, except that a device-name mismatch
                        // here shows a lost-connection alert.
                        if (e.Data.ToString() != "" && e.Data.ToString() == AppResources.txtCamera)
                        {
                            // OpenQrCodeScan closes this loading popup itself, which frees
                            // LoadingPopup, so the key-sending popup below can be pushed.
                            await OpenLoadingPopup(AppResources.txtQrScannerOpening);
                            await OpenQrCodeScan();
                            // Cleared as soon as the scanner returns, so later appearances of the
                            // page rebind the list again.
                            IsScanningMode = false;

                            if (strEnOceanKey.Trim() != "")
                            {
                                if (CheckIfEnOceanKeyIsValid(strEnOceanKey)) //is valid enocean key lenght
                                {
                                    if (!CheckIfEnOceanConfKeyHasAlreadyUsed(strEnOceanKey))
                                    {
                                        if (App.Bluetooth.ConnectedDevice.Name.Substring(4) == LampMaster.ListLampDrivers[0].BllSName.Substring(4)) //check lamp
                                        {
                                            await OpenLoadingPopup(AppResources.txtSetKeySending);

                                            if (!LampMaster.ListLampDrivers[0].BllSName.Contains("PB3") &&
                                                !LampMaster.ListLampDrivers[0].BllSName.Contains("MGW") &&
                                                !LampMaster.ListLampDrivers[0].BllSName.Contains("USK") &&
                                                !LampMaster.ListLampDrivers[0].BllSName.Contains("SE4"))
                                            {
                                                await GetAndSetDimmerStatus();
                                            }

                                            if (strEnOceanBrand == AppResources.txtEnOceanBrand1)
                                            {
                                                IsEnOceanKeySending = true;
                                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(5)), true);
                                                await System.Threading.Tasks.Task.Delay(500);
                                                await ManageEnableAndMode();
                                            }
                                            else if (strEnOceanBrand == AppResources.txtEnOceanBrand2)
                                            {
                                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                                await System.Threading.Tasks.Task.Delay(500);

                                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true);
                                                await System.Threading.Tasks.Task.Delay(500);

                                                if (LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*GTW" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*MGW" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*PB3" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*USK" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*SE4")
                                                {
                                                    await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100001", true);
                                                }
                                                await System.Threading.Tasks.Task.Delay(500);

                                                if (Alert == null)
                                                {
                                                    Alert = new AlertPopup(AppResources.txtAttention,
                                                        AppResources.txtCheckSendEnOceanKeyMsg,
                                                        false, true);

                                                    await Navigation.PushPopupAsync(Alert);
                                                    Alert = null;
                                                    return;
                                                }
                                            }
                                            else if (strEnOceanBrand == AppResources.txtEnOceanBrand3)
                                            {
                                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                                await System.Threading.Tasks.Task.Delay(500);

                                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true);
                                                await System.Threading.Tasks.Task.Delay(500);

                                                if (LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*GTW" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*MGW" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*PB3" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*USK" &&
                                                    LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*SE4")
                                                {
                                                    await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100001", true);
                                                }
                                                await System.Threading.Tasks.Task.Delay(500);

                                                if (Alert == null)
                                                {
                                                    Alert = new AlertPopup(AppResources.txtAttention,
                                                        AppResources.txtCheckSendEnOceanKeyMsg,
                                                        false, true);

                                                    await Navigation.PushPopupAsync(Alert);
                                                    Alert = null;
                                                    return;
                                                }
                                            }
                                            else if (strEnOceanBrand == AppResources.txtEnOceanBrand4)
                                            {
                                                IsEnOceanKeySending = true;
                                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                                await System.Threading.Tasks.Task.Delay(500);
                                                await ManageEnableAndMode();
                                            }
                                            else //Other
                                            {
                                                IsEditKeyMode = true;
                                                InputPopup _InputPopup = new InputPopup(AppResources.txtEditManuallyEnOceanKeyMsg,
                                                    strEnOceanKey, true, true);

                                                await Navigation.PushPopupAsync(_InputPopup);
                                            }
                                        }
                                        else
                                        {
                                            if (Alert == null)
                                            {
                                                Alert = new AlertPopup(AppResources.txtAttention,
                                                    AppResources.txtMasterDeviceLostConnectionError,
                                                    false);

                                                await Navigation.PushPopupAsync(Alert);
                                                Alert = null;
                                                return;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtAttention,
                                                AppResources.txtEnOceanConfKeyAlreadyUsed,
                                                false);

                                            await Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention,
                                            AppResources.txtEnOceanKeyNotValid,
                                            false);

                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                IsScanningMode = false;
                                await CloseLoadingPopup();

                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention,
                                        AppResources.txtScannedQrCodeNotValid,
                                        false);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                        else //manually
                        {
                            // Manual choice: IsQrCodeTypingMode is set before the input popup is
                            // pushed, so its reply is read as a typed key.
                            if (e.Data.ToString() == AppResources.txtManually)
                            {
                                IsQrCodeTypingMode = true;
                                InputPopup _InputPopup = new InputPopup(AppResources.txtEnterEnOceanKey,
                                    AppResources.txtEnOceanKey);

                                await Navigation.PushPopupAsync(_InputPopup);
                                _InputPopup = null;
                                return;
                            }

                            // Confirm answers two questions: an existing configuration on the
                            // chosen lamp, when IsEnOceanConfigurationAlreadyPresent is set, or a
                            // delete request when it is clear.
                            if (e.Data.ToString() == AppResources.txtConfirm)
                            {
                                AlertChoose = null;

                                if (IsEnOceanConfigurationAlreadyPresent)
                                {
                                    await OpenLoadingPopup(AppResources.txtConnectingBll);
                                    IsAlertShown = false;

                                    // When the connection fails, TryToConnect has already shown
                                    // the retry question through AlertErrorBLE, so nothing more is
                                    // shown here.
                                    if (await InitApplication(true))
                                    {
                                        // AlertChoose is cleared right before the check, so the
                                        // camera or manual choice is pushed on every successful
                                        // connection.
                                        AlertChoose = null;

                                        if (AlertChoose == null)
                                        {
                                            AlertChoose = new AlertChoosePopup(AppResources.txtOperationComplete,
                                                AppResources.txtDeviceConnectedAndScanEnOceanQrCodeMsg,
                                                "" + AppResources.txtCamera, "" + AppResources.txtManually);

                                            await Navigation.PushPopupAsync(AlertChoose);
                                            AlertChoose = null;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    DeleteEnOceanConfiguration();
                                }
                            }
                            else if (e.Data.ToString() == AppResources.txtCancel || e.Data.ToString() == AppResources.txtCancel.ToUpper())
                            {
                                IsEnOceanConfigurationAlreadyPresent = false;
                                SelectedEnOcean = null;
                                AlertChoose = null;
                                return;
                            }
                            else if (e.Data.ToString() == AppResources.txtOK)
                            {
                                IsEnOceanKeySending = false;
                                await OpenLoadingPopup(AppResources.txtEnOceanKeyChecking);

                                if (IsNumberOfButtonsTyping)
                                {
                                    await CloseLoadingPopup();
                                    await OpenInputPopup(AppResources.txtEnterNumberOfButtons, "");
                                }
                                else
                                {
                                    await VerifyCorrectSettingOfEnOceanKey();
                                }
                            }
                            else if (e.Data.ToString() == AppResources.txtYes)
                            {
                                AlertChoose = null;
                                await RetryConnection();
                            }
                            else if (e.Data.ToString() == AppResources.txtNo)
                            {
                                AlertChoose = null;
                                IsEnOceanKeySending = false;
                                IsAlertErrorBLE = false;
                                return;
                            }
                            else if (e.Data.ToString() == AppResources.txtRetry)
                            {
                                AlertChoose = null;
                                IsEnOceanKeySending = false;
                                await OpenLoadingPopup(AppResources.txtEnOceanKeyChecking);

                                if (IsNumberOfButtonsTyping)
                                {
                                    await CloseLoadingPopup();
                                    await OpenInputPopup(AppResources.txtEnterNumberOfButtons, "");
                                }
                                else
                                {
                                    await VerifyCorrectSettingOfEnOceanKey();
                                }
                            }
                        }
                    }
                    else
                    {
                        // LoadingPopup is dropped here because DeleteEnOceanConfiguration pops its
                        // loading popup without clearing the reference.
                        BindingViewModel();
                        LoadingPopup = null;
                        IsDeletingOperation = false;
                    }
                }
                else if (e.Type == App.EnumEventType.EventDeleteItem)
                {
                    if ((EnOceanConfiguration)e.Data != null)
                    {
                        SelectedEnOcean = ((EnOceanConfiguration)e.Data);

                        IsDeletingOperation = true;

                        if (IsDeletingOperation)
                        {
                            IsDeletingOperation = false;
                            strEnOceanNameToDelete = SelectedEnOcean.EnOceanConfigurationName;

                            if (AlertChoose == null)
                            {
                                AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                AppResources.txtEnOceanDeleteMsg,
                                AppResources.txtConfirm, AppResources.txtCancel.ToUpper());

                                await Navigation.PushPopupAsync(AlertChoose);
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    if ((EnOceanConfiguration)e.Data != null)
                    {
                        if (IsMasterEnOceanSwitch(((EnOceanConfiguration)e.Data).MasterSname))
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention,
                                AppResources.txtConfigEnOceanSwitchBll,
                                false);

                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                                return;
                            }
                        }
                        else
                        {
                            await OpenLoadingPopup(AppResources.txtConnectingBll);
                            SelectedEnOcean = (EnOceanConfiguration)e.Data;
                            // GetMasterForEnOceanByName replaces LampMaster, or sets it to null
                            // when no lamp with that name has a driver at firmware 188 or higher.
                            GetMasterForEnOceanByName(SelectedEnOcean.MasterSname);

                            if (LampMaster != null)
                            {
                                IsAlertShown = false;
                                if (await InitApplication(true))
                                {
                                    if (!LampMaster.ListLampDrivers[0].BllSName.Contains("MGW") &&
                                        !LampMaster.ListLampDrivers[0].BllSName.Contains("USK") &&
                                        !LampMaster.ListLampDrivers[0].BllSName.Contains("SE4"))
                                    {
                                        await CloseLoadingPopup();

                                        // The stored button count is used only when
                                        // CheckEnOceanNumberOfButtonsValue finds one driver
                                        // holding exactly one entry; otherwise 4 is passed.
                                        if (CheckEnOceanNumberOfButtonsValue())
                                        {
                                            await Navigation.PushAsync(new EnOceanSettingsPage(LampMaster, SelectedEnOcean, LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList[0].NumberOfButtonsOnEnOcean, true));
                                        }
                                        else
                                        {
                                            await Navigation.PushAsync(new EnOceanSettingsPage(LampMaster, SelectedEnOcean, 4, true));
                                        }
                                    }
                                    else
                                    {
                                        await CloseLoadingPopup();
                                        IsEditMode = true;
                                        OpenOptionsPopup(GetEnOceanButtonsNames(SelectedEnOcean), AppResources.txtSelectEnOceanButtonToEdit, AppResources.txtClose);
                                    }

                                }
                                else
                                {
                                    // AlertErrorBLE keeps AlertChoose set after pushing its
                                    // question, so when TryToConnect already showed one, this
                                    // second question is skipped. It appears when InitApplication
                                    // failed without AlertErrorBLE, such as with Bluetooth off.
                                    if (AlertChoose == null)
                                    {
                                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                            AppResources.txtError_003 + "\r\n" + AppResources.txtError_014 + "\r\n" + AppResources.txtRetryMsg,
                                            AppResources.txtYes.ToUpper(), AppResources.txtNo.ToUpper());

                                        await Navigation.PushPopupAsync(AlertChoose);
                                        AlertChoose = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention,
                                    AppResources.txtErrorFindingEnOceanPreviousMasterLamp,
                                    false);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    if (((string)e.Data) != "" && e.Data != null)
                    {
                        if (IsEditMode)
                        {
                            IsEditMode = false;

                            // The reply is an entry name; GetNumberOfButtonsOnEnOceanByEnOceanName
                            // returns the count of the first entry in the network with that name.
                            await Navigation.PushAsync(new EnOceanMiniGatewaySettingsPage(LampMaster, SelectedEnOcean, GetNumberOfButtonsOnEnOceanByEnOceanName((string)e.Data), true));
                        }
                        else if (IsNumberOfButtonsTyping)
                        {
                            IsNumberOfButtonsTyping = false;

                            if (e.Data.ToString() != "")
                            {
                                int value;

                                if (int.TryParse((string)e.Data, out value)) //is an integer
                                {
                                    // Only 2 or 4 pass. PB3 drivers save directly, MGW drivers
                                    // open the gateway page with or without the existing
                                    // configuration, and every other driver, USK and SE4 included,
                                    // opens EnOceanSettingsPage with the chosen count.
                                    if (value == 2 || value == 4) //Check buttons number
                                    {
                                        if (LampMaster.ListLampDrivers[0].BllSName.Contains("PB3")) //is Switch
                                        {
                                            NumberOfButtons = value;
                                            await SaveAndManageEnOceanConfigurationForSwitch();
                                            return;
                                        }
                                        else if (LampMaster.ListLampDrivers[0].BllSName.Contains("MGW")) //is MWG
                                        {
                                            if (IsEnOceanConfigurationAlreadyPresent)
                                            {
                                                IsEnOceanConfigurationAlreadyPresent = false;
                                                await Navigation.PushAsync(new EnOceanMiniGatewaySettingsPage(LampMaster, LampMaster.ListLampDrivers[0].EnOceansConfiguration, strEnOceanKey, value, strNewEnOceanName, true));
                                                return;
                                            }
                                            else
                                            {
                                                await Navigation.PushAsync(new EnOceanMiniGatewaySettingsPage(LampMaster, strEnOceanKey, value, strNewEnOceanName));
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            NumberOfButtons = value;
                                            await Navigation.PushAsync(new EnOceanSettingsPage(LampMaster, strEnOceanKey, strNewEnOceanName, NumberOfButtons));
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        IsNumberOfButtonsTyping = false;

                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtAttention,
                                                AppResources.txtNotValidValue,
                                                false, true);

                                            await Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                            return;
                                        }
                                    }
                                }
                                else
                                {
                                    IsNumberOfButtonsTyping = true;

                                    if (Alert == null)
                                    {
                                        Alert = new AlertPopup(AppResources.txtAttention,
                                            AppResources.txtNotValidValue,
                                            false, true);

                                        await Navigation.PushPopupAsync(Alert);
                                        Alert = null;
                                        return;
                                    }
                                }
                            }
                            else
                            {
                                IsNumberOfButtonsTyping = true;

                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention,
                                        AppResources.txtNotValidValue,
                                        false, true);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                    return;
                                }
                            }
                        }
                        else
                        {
                            // Brand reply: the brand is stored and the master-lamp selection opens
                            // with 188 as its firmware limit, the same threshold that
                            // GetMasterForEnOceanByName and ManageEnableAndMode apply.
                            strEnOceanBrand = ((string)e.Data).ToString();
                            OpenDestinationSelectionPopup("188");
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if ((LampDetails)e.Data != null)
                    {
                        LampMaster = ((LampDetails)e.Data);

                        if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 0)
                        {
                            await OpenLoadingPopup(AppResources.txtConnectingBll);
                            IsAlertShown = false;
                            if (await InitApplication(true))
                            {
                                AlertChoose = null;

                                if (AlertChoose == null)
                                {
                                    AlertChoose = new AlertChoosePopup(AppResources.txtOperationComplete,
                                        AppResources.txtDeviceConnectedAndScanEnOceanQrCodeMsg,
                                        "" + AppResources.txtCamera, "" + AppResources.txtManually);

                                    await Navigation.PushPopupAsync(AlertChoose);
                                    AlertChoose = null;
                                    return;
                                }
                            }
                        }
                        else //Already Has An EnOcean Configuarion
                        { 
                            // This flag makes the Confirm reply reconnect instead of deleting, and
                            // makes later steps pass the stored configuration on to the settings
                            // pages.
                            IsEnOceanConfigurationAlreadyPresent = true;

                            if (AlertChoose == null)
                            {
                                AlertChoose = new AlertChoosePopup(AppResources.txtAttention, 
                                    AppResources.txtEnOceanConfigurationAlreadyPresent, 
                                    AppResources.txtConfirm, 
                                    AppResources.txtCancel.ToUpper());

                                await Navigation.PushPopupAsync(AlertChoose);
                                AlertChoose = null;
                                return;
                            }

                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSwitchAlertPopup)
                {
                    if (Convert.ToBoolean(e.Data))
                    {
                        await Navigation.PopAllPopupAsync(true);
                        LoadingPopup = null;

                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtEnOceanKeyCorrectlySent + "\r\n" + AppResources.txtConfigEnOceanSwitchBll,
                                    false, true);

                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventCloseInputPopup)
                {
                    IsDeletingOperation = false;
                    IsScanningMode = false;
                    IsQrCodeTypingMode = false;
                    IsEditKeyMode = false;
                    IsNumberOfButtonsTyping = false;
                    IsEnOceanConfigurationAlreadyPresent = false;
                    IsEditMode = false;
                    IsManagingEnOceanForSwitch = false;
                    IsEnOceanKeySending = false;
                    IsAlertErrorBLE = false;
                    IsAlertShown = false;
                    await CloseLoadingPopup();
                }



            }
            catch (Exception func)
            {
                func.ToString();

                // OpenLoadingPopup runs first because AlertErrorBLE pops the top popup before
                // pushing its question. Touch events are left out since their branch has its own
                // failure question.
                if (App.Bluetooth.ConnectedDevice == null && e.Type != App.EnumEventType.EventTouchItem)
                {
                    await OpenLoadingPopup("");
                    await AlertErrorBLE();
                }
            }
        }

        /// <summary>
        /// unexpected device connection lost event
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                InitApplication(true);
            });
        }

        /// <summary>
        /// Clears the flags and popup references before the name prompt, so a new add flow starts
        /// without a previous flow's state.
        /// </summary>
        private void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            ResetAllBooleanAndPopup();
            ShowPopup();
        }

        private async void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reconnects after a Yes reply. With a pending key send, it resends the key of its brand.
        /// Otherwise it restarts at the scan choice. On success, the navigation bar and the
        /// empty-list message are reset.
        /// </summary>
        private async System.Threading.Tasks.Task RetryConnection()
        {
            try
            {
                await OpenLoadingPopup(AppResources.txtConnectingBll);
                IsAlertShown = false;
                if (await InitApplication(true))
                {
                    IsAlertErrorBLE = false;
                    await CloseLoadingPopup();

                    // Only the first and fourth brands are resent here, and only when the
                    // connected name matches the master from the fifth character on; other brands
                    // and a mismatch send nothing.
                    if (IsEnOceanKeySending)
                    {
                        if (App.Bluetooth.ConnectedDevice.Name.Substring(4) == LampMaster.ListLampDrivers[0].BllSName.Substring(4)) //check lamp
                        {
                            await OpenLoadingPopup(AppResources.txtSetKeySending);

                            if (!LampMaster.ListLampDrivers[0].BllSName.Contains("PB3") &&
                                !LampMaster.ListLampDrivers[0].BllSName.Contains("MGW") &&
                                !LampMaster.ListLampDrivers[0].BllSName.Contains("USK") &&
                                !LampMaster.ListLampDrivers[0].BllSName.Contains("SE4"))
                            {
                                await GetAndSetDimmerStatus();
                            }

                            if (strEnOceanBrand == AppResources.txtEnOceanBrand1)
                            {
                                IsEnOceanKeySending = true;
                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(5)), true);
                                await System.Threading.Tasks.Task.Delay(500);
                                await ManageEnableAndMode();
                            }
                            else if (strEnOceanBrand == AppResources.txtEnOceanBrand4)
                            {
                                IsEnOceanKeySending = true;
                                await App.Bluetooth.SendCommandEnOceanKey(GetEnOceanKeyToConvert(strEnOceanKey.Substring(17, 32)), true);
                                await System.Threading.Tasks.Task.Delay(500);
                                await ManageEnableAndMode();
                            }
                        }
                    }
                    else
                    {
                        // With no key pending, the flow restarts at the camera or manual choice.
                        if (AlertChoose == null)
                        {
                            AlertChoose = new AlertChoosePopup(AppResources.txtOperationComplete,
                                AppResources.txtDeviceConnectedAndScanEnOceanQrCodeMsg,
                                "" + AppResources.txtCamera, "" + AppResources.txtManually);

                            await Navigation.PushPopupAsync(AlertChoose);
                            AlertChoose = null;
                        }
                    }

                    // The navigation bar returns to its normal buttons after a successful
                    // reconnect.
                    NavigationBar.IsRefreshVisible = false;
                    NavigationBar.IsAddVisible = true;
                    NavigationBar.IsCancelVisible = false;
                    NavigationBar.IsHamburgerVisible = true;

                    // GetEnOceanConfigurationCount counts drivers with a non-empty MasterSname;
                    // with none, only the message text is reset and its visibility is left as it
                    // is.
                    if (GetEnOceanConfigurationCount() == 0)
                    {
                        lbl_UserMsg.Text = AppResources.txtNoEnOceanAvailable;
                    }
                    else
                    {
                        lbl_UserMsg.IsVisible = false;
                        return;
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    return;
                }

            }
            catch (Exception func)
            {
                func.ToString();
            }
        }


        /// <summary>
        /// Makes sure the master's first driver is the one connected device and returns true when
        /// it is. With Bluetooth off it shows an alert and returns false. With no device connected
        /// it calls TryToConnect; with more than one it disconnects them and starts over; with one
        /// it keeps it if IsAlreadyConnected matches, else disconnects and connects again. Any
        /// exception, such as a null LampMaster, gives false. IsClosePopupNeeded false leaves the
        /// loading popup open for the caller.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> InitApplication(bool IsClosePopupNeeded = true)
        {
            try
            {
                if (App.Bluetooth.IsBleStateOn) //bluetooth on

                {
                    if (App.Bluetooth.ConnectedDevice == null) //no device connected
                    {
                        if (await TryToConnect(LampMaster.ListLampDrivers[0].BllSName)) //find device with name
                        {
                            if (IsClosePopupNeeded)
                            {
                                await CloseLoadingPopup();
                            }
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else //a device is already connected
                    {
                        // More than one connected device is not accepted: all are disconnected and
                        // the whole check starts again.
                        if (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 1) //Check Number Of Devices Connected
                        {
                            await TryToDisconnect();
                            // The nested call passes true, so on success the loading popup is
                            // closed even when the caller asked to keep it open.
                            return await InitApplication(true);
                        }
                        else
                        {
                            // With one device, IsAlreadyConnected compares names from the ninth
                            // character on to decide whether it is the master.
                            if (IsAlreadyConnected(LampMaster.ListLampDrivers[0].BllSName))
                            {
                                if (IsClosePopupNeeded)
                                {
                                    await CloseLoadingPopup();
                                }
                                return true;
                            }
                            else
                            {
                                await TryToDisconnect();
                                if (await TryToConnect(LampMaster.ListLampDrivers[0].BllSName)) //find device with name
                                {
                                    if (IsClosePopupNeeded)
                                    {
                                        await CloseLoadingPopup();
                                    }
                                    return true;
                                }
                            }
                        }
                    }
                }
                else //bluetooth off
                {
                    if (IsClosePopupNeeded)
                    {
                        await CloseLoadingPopup();
                    }
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention,
                            AppResources.txtError_002,
                            false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                    return false;
                }

                // Reached when the connection made after a disconnect fails.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fills strEnOceanKey from a QR scan and closes the loading popup. Android scans with a
        /// ZXing MobileBarcodeScanner set to try harder and to try inverted codes; iOS uses
        /// QrCodeScanningService.ScanAsync; on any other platform the key stays empty.
        /// </summary>
        private async System.Threading.Tasks.Task OpenQrCodeScan()
        {
            try
            {
                IsScanningMode = true;
                ScanManager = new QrCodeScanningService();
                strEnOceanKey = "";

                if (Device.RuntimePlatform == "Android")
                {
                    MobileBarcodeScanningOptions options = new MobileBarcodeScanningOptions();
                    options.TryHarder = true;
                    options.TryInverted = true;
                    var scanner = new MobileBarcodeScanner();
                    // A null result or empty text leaves strEnOceanKey empty, which callers treat
                    // as an invalid scan.
                    Result result = await scanner.Scan(options);

                    if (result != null && result.ToString() != "")
                    {
                        strEnOceanKey = result.ToString();
                    }

                    ScanManager = null;
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    MobileBarcodeScanner scanner = new MobileBarcodeScanner();
                    string _strEnOceanKey = await ScanManager.ScanAsync();

                    if (_strEnOceanKey != null && _strEnOceanKey.ToString() != "")
                    {
                        strEnOceanKey = _strEnOceanKey.ToString();
                    }
                    else
                    {
                        // The close after this branch runs again; it then does nothing, since
                        // LoadingPopup is already null.
                        await CloseLoadingPopup();
                    }

                    ScanManager = null;

                }
                await CloseLoadingPopup();
            }
            catch (Exception func)
            {
                func.ToString();
                await CloseLoadingPopup();
            }
        }

        /// <summary>
        /// Creates the shared Bluetooth object only when none exists and subscribes the
        /// connection-lost handler to it.
        /// </summary>
        private async System.Threading.Tasks.Task InitBluetooth()
        {
            try
            {
                await OpenLoadingPopup();

                if (App.Bluetooth == null) //bluetooth device not initialized
                {
                    App.Bluetooth = new Ble();
                    //add connection lost event handler
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                }

                await CloseLoadingPopup();
            }
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// Connects to the driver named Driver and checks the link. Each attempt clears the device
        /// list, starts the connect timer, connects, sends a password, stops the timer and runs
        /// CheckConnection; a failure at any step counts as a failed attempt. The loop repeats only
        /// while the count is below CONNECTION_ATTEMPTS_MAX, the device list is non-empty and the
        /// last attempt failed. With the limit of 1, one failure ends the loop, shows AlertErrorBLE
        /// when bManageUI is set, and returns false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> TryToConnect(string Driver)
        {
            try
            {
                bConnectOperation = true;
                RetryConnectionCount = 0;

                do
                {
                    //Init
                    bRetryConnection = false;
                    TimeoutConnectCounter = 0;
                    // tick_TimeoutConnectRequest is the timer callback; it runs CheckConnectTimer,
                    // which on iOS cancels the pending connection after enough ticks.
                    App.StartTimer(tick_TimeoutConnectRequest, ClassId);

                    //Clear DeviceList
                    App.Bluetooth.DeviceList.Clear();

                    // The device list is cleared just before this call, so it is non-empty
                    // afterwards only if the connect call fills it; an empty list also ends the
                    // loop.
                    if (await App.Bluetooth.ConnectToKnownDeviceAsync(Driver))
                    {
                        if (bCheckOperation) //Check Pwd
                        {
                            // A check operation sends the fixed default password; a normal
                            // connection sends the one stored for the matching driver.
                            await App.Bluetooth.SendPasswordToConnectedDevice("0000000000");
                        }
                        else //Connecting Normally
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(FindPwdDevice(Driver));
                        }

                        App.StopTimerForSubscriber(ClassId);

                        // On iOS the check waits 500 ms after the password is sent.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await System.Threading.Tasks.Task.Delay(500);
                        }

                        // A failed check counts as a failed attempt even though the connect call
                        // itself succeeded.
                        if (!(await CheckConnection()))
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                        }
                        else
                        {
                            // FindPwdDevice is called again to tell which password the driver
                            // uses; the user password is compared after CheckDeviceStringFormat
                            // pads it to ten characters.
                            if (FindPwdDevice(Driver) == App.Settings.BleStaticPassword)
                            {
                                bLampUseStaticPassword = true;
                            }
                            else if (FindPwdDevice(Driver) == CheckDeviceStringFormat(App.CurrentUser.pwd))
                            {
                                bLampUseUserPassword = true;
                            }
                        }
                    }
                    else
                    {
                        App.StopTimerForSubscriber(ClassId);
                        bRetryConnection = true;
                        RetryConnectionCount++;
                        await System.Threading.Tasks.Task.Delay(500);
                    }

                } while ((RetryConnectionCount != CONNECTION_ATTEMPTS_MAX) && (App.Bluetooth.DeviceList.Count != 0) && bRetryConnection);

                bConnectOperation = false;


                // bRetryConnection still true after the loop means the last attempt failed.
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
            catch (Exception func)
            {
                func.ToString();
                if (bManageUI)
                {
                    await AlertErrorBLE();
                }
                return false;
            }
        }

        /// <summary>
        /// Disconnects each device in the adapter's connected list, pausing 250 ms after each
        /// success. A failed disconnection marks failure only when bManageUI is false, and only
        /// then does AlertErrorBLE show; an exception shows it in any case.
        /// </summary>
        private async System.Threading.Tasks.Task TryToDisconnect()
        {
            try
            {
                bool bDisconnectionOk = true;

                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (int iteration = 0; iteration < App.Bluetooth.Adapter.ConnectedDevices.Count; iteration++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[iteration]))
                        {
                            await System.Threading.Tasks.Task.Delay(250);
                        }
                        else
                        {
                            if (!bManageUI)
                            {
                                bDisconnectionOk = false;
                            }
                        }
                    }

                    if (!bDisconnectionOk)
                    {
                        await AlertErrorBLE();
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                await AlertErrorBLE();
            }
        }

        /// <summary>
        /// Stops this page's timer and resets the scan counter when the adapter reports a scan
        /// timeout.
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
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Reports a Bluetooth failure. It sets IsAlertErrorBLE and the subtitle and, with lamps in
        /// the network, pops the top popup and pushes a Yes/No retry question, at most once until
        /// IsAlertShown is cleared. Yes runs RetryConnection and No clears the flags. It then sets
        /// the empty-message visibility and the navigation bar and stops dashboard scanning.
        /// </summary>
        public async System.Threading.Tasks.Task AlertErrorBLE()
        {
            try
            {
                IsAlertErrorBLE = true;

                // A null network name shows the error text, while an empty one is shown as is;
                // SetNavBarProperty treats both as missing.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }


                // With no lamps in the network, the loading popup is closed and a message replaces
                // the retry question.
                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 0)
                {
                    await CloseLoadingPopup();
                    lbl_UserMsg.Text = AppResources.txtNotAvaiableLamps;
                    NavigationBar.IsRefreshVisible = false;
                }
                else
                {
                    if (!IsAlertShown)
                    {
                        // PopPopupAsync removes whatever popup is on top, so callers push a
                        // loading popup before calling here; LoadingPopup is cleared to match.
                        await Navigation.PopPopupAsync(true);
                        LoadingPopup = null;

                        // AlertChoose is not cleared after this push, so code that checks
                        // AlertChoose == null skips its own question until a reply branch clears
                        // it.
                        if (AlertChoose == null && !IsAlertShown)
                        {
                            IsAlertShown = true;
                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                AppResources.txtError_003 + "\r\n" + AppResources.txtError_014 + "\r\n" + AppResources.txtRetryMsg,
                                AppResources.txtYes.ToUpper(), AppResources.txtNo.ToUpper());
                            
                            await Navigation.PushPopupAsync(AlertChoose);
                        }
                    }
                }

                // The empty-list message follows the count of configured drivers, not the count of
                // entries.
                if (GetEnOceanConfigurationCount() == 0)
                {
                    lbl_UserMsg.IsVisible = true;
                }
                else
                {
                    lbl_UserMsg.IsVisible = false;
                }

                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsHamburgerVisible = true;

                App.Bluetooth.DashboardScanning = false;
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Timer callback that runs CheckTimeoutConnect on the main thread; its return value comes
        /// from App.CheckTimerEnd.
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
            catch (Exception func)
            {
                func.ToString();
            }

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Counts ticks while this page's timer subscription is active; past
        /// TIMEOUT_CONNECT_DEVICE_SEC it cancels the pending operation on iOS, stops the timer and
        /// resets the count. The increment after the reset leaves the counter at 1.
        /// </summary>
        private void CheckTimeoutConnect()
        {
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
                    return;
                }
            }
        }

        /// <summary>
        /// A check passes when the device reported a firmware version or an address;
        /// CheckConnection calls ResetFindValues before each round. The address is kept in
        /// strAddressMaster.
        /// </summary>
        private bool ResultCheckConnection()
        {
            try
            {
                if (App.Bluetooth.strFwVer != "" || App.Bluetooth.strAddress != "")
                {
                    strAddressMaster = App.Bluetooth.strAddress;
                    return true;
                }

                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }

        }

        /// <summary>
        /// Compares names from the ninth character on, so two names that differ only in their first
        /// eight characters match. A name shorter than eight characters throws and gives false.
        /// </summary>
        private bool IsAlreadyConnected(string SName)
        {
            try
            {
                foreach (Plugin.BLE.Abstractions.Contracts.IDevice connectDevice in App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices) //Driver already Connected
                {
                    if (connectDevice.Name.Substring(8) == SName.Substring(8))
                    {
                        return true;
                    }
                }

                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Timer callback started by TryToConnect; it runs CheckConnectTimer on the main thread and
        /// returns App.CheckTimerEnd().
        /// </summary>
        public bool tick_TimeoutConnectRequest()
        {
            try
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    CheckConnectTimer();
                });
            }
            catch (Exception func)
            {
                func.ToString();
            }

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Counts connect ticks. Past TIMEOUT_TRY_CONNECT_SEC it stops the timer, and on iOS it
        /// also clears biOSCmdEnable, cancels the pending Bluetooth operation and shows
        /// AlertErrorBLE; on other platforms only the timer stops.
        /// </summary>
        private async void CheckConnectTimer()
        {
            if (App.Timersubscribers.Contains(ClassId))
            {
                try
                {
                    if (TimeoutConnectCounter > TIMEOUT_TRY_CONNECT_SEC)
                    {
                        App.StopTimerForSubscriber(ClassId);
                        TimeoutConnectCounter = 0;

                        if (Device.RuntimePlatform == "iOS")
                        {
                            biOSCmdEnable = false;
                            App.Bluetooth.CancellationTokenCancel();
                            await AlertErrorBLE();
                        }
                    }

                    TimeoutConnectCounter++;
                }
                catch (Exception func)
                {
                    func.ToString();
                }
            }
        }

        /// <summary>
        /// Returns the stored hardware password of the first driver in the network whose name
        /// matches SName from the ninth character on. When none matches or a name is too short, it
        /// returns the fixed ten-character default.
        /// </summary>
        private string FindPwdDevice(string SName)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        if (SName.Substring(8) == ld.BllSName.Substring(8))
                        {
                            return ld.BllHwPassword;
                        }
                    }
                }

                return "0000000000";
            }
            catch (Exception func)
            {
                func.ToString();
                return "0000000000";
            }
        }

        /// <summary>
        /// Runs check rounds until one passes: each round resets the found values, asks the device,
        /// and needs ResultCheckConnection to pass, waiting 200 ms after a failed round. Over four
        /// failures the count goes 1, 2, 3, 4, and 4 is above CHECKRESET_ATTEMPTS_MAX, so the
        /// fourth failure ends with false. No connected device gives false at once.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckConnection()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    RetryCheckResetCount = 0;
                    do
                    {
                        App.Bluetooth.ResetFindValues();
                        bRetryCheckReset = false;
                        if (await App.Bluetooth.GetDeviceCheckConnection())
                        {
                            if (!ResultCheckConnection())
                            {
                                bRetryCheckReset = true;
                                RetryCheckResetCount++;
                                await System.Threading.Tasks.Task.Delay(200);
                            }
                        }
                        else
                        {
                            bRetryCheckReset = true;
                            RetryCheckResetCount++;
                            await System.Threading.Tasks.Task.Delay(200);
                        }

                        // The count is reset on giving up, and the break leaves bRetryCheckReset
                        // true, which becomes the false result.
                        if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                        {
                            RetryCheckResetCount = 0;
                            break;
                        }

                    } while (bRetryCheckReset);

                    if (bRetryCheckReset)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// On iOS the footer row is 20 on the iPhone X model and 0 otherwise; Android always gets
        /// 0.
        /// </summary>
        private void SetFooterGridRowHeight()
        {
            try
            {
                //BottomGrid Layout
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
            catch (Exception)
            {
                return;
            }
        }

        /// <summary>
        /// A null or empty network name shows the error text as the subtitle.
        /// </summary>
        private void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleEnOcean;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;

                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null && App.CurrentConfiguration.AppBllNetworkDetails.NwkName != "")
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Both branches push the same name prompt prefilled with EnOcean; its reply reaches the
        /// name branch of App_EndOperation.
        /// </summary>
        private async void ShowPopup()
        {
            try
            {
                if (GetEnOceanCount() > 0)
                {
                    InputPopup _InputPopup = new InputPopup(AppResources.txtNewEnOceanConfiguration, "EnOcean", false);
                    await Navigation.PushPopupAsync(_InputPopup);
                }
                else
                {
                    InputPopup _InputPopup = new InputPopup(AppResources.txtNewEnOceanConfiguration, "EnOcean", false);
                    await Navigation.PushPopupAsync(_InputPopup);
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Pushes a loading popup only when none is tracked, so a call while one is open keeps the
        /// first popup and its text; an empty strText gives an empty detail text.
        /// </summary>
        private async System.Threading.Tasks.Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                if (LoadingPopup == null)
                {
                    if (strText != "")
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText);
                    }
                    else
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "");
                    }
                    await Navigation.PushPopupAsync(LoadingPopup);
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Pops the top popup only when a loading popup is tracked; if another popup was pushed
        /// after the loading one, that other popup is the one removed.
        /// </summary>
        private async System.Threading.Tasks.Task CloseLoadingPopup()
        {
            try
            {
                if (LoadingPopup != null)
                {
                    await Navigation.PopPopupAsync(true);
                    LoadingPopup = null;
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Fits a password into exactly ten bytes: longer text is cut after ten characters and
        /// shorter text is padded with '!', so abc becomes abc followed by seven '!' before
        /// BytesToString. Each char is cast to a byte, which keeps its low eight bits. A null
        /// string throws and gives an empty result.
        /// </summary>
        private string CheckDeviceStringFormat(string NewString)
        {
            try
            {
                byte[] hAddress = new byte[10];
                for (int ii = 0; ii < 10; ii++)
                {
                    if (ii < NewString.Length)
                    {
                        hAddress[ii] = (byte)NewString[ii];
                    }
                    else
                    {
                        hAddress[ii] = 33; //33 is '!'
                    }
                }

                return App.Bluetooth.BytesToString(hAddress);
            }
            catch (Exception func)
            {
                func.ToString();
                return "";
            }
        }

        /// <summary>
        /// Builds the argument list for SendCommandEnOceanKey: S, K, E, the free slot id from
        /// GetAvailableIDEnOcean, then the key cut into two-character pieces. For key A1B2C3 and
        /// slot 1 the string is S;K;E;1;A1;B2;C3, which splits into seven elements; an odd-length
        /// key ends with a one-character piece. Any exception returns null.
        /// </summary>
        private string[] GetEnOceanKeyToConvert(string strEnOceanKey)
        {
            try
            {
                string strKeyToConvert = "S;K;E;" + GetAvailableIDEnOcean() + ";";

                char[] s = strEnOceanKey.ToCharArray();
                for (int i = 0; i < s.Length; i++)
                {
                    strKeyToConvert = strKeyToConvert + s[i].ToString();
                    if (i != s.Length - 1 && i % 2 != 0)
                    {
                        strKeyToConvert += ";";
                    }
                }

                return strKeyToConvert.Split(';');
            }
            catch (Exception func)
            {
                func.ToString();
                return null;
            }
        }

        /// <summary>
        /// Builds the same layout as GetEnOceanKeyToConvert, but with a fixed 32-character filler
        /// in place of a key, giving 16 pieces, and with the slot id of the entry named
        /// _strEnOceanName in SelectedEnOcean.
        /// </summary>
        private string[] GetFakeEnOceanKeyToConvert(string _strEnOceanName)
        {
            try
            {
                string strKeyToConvert = "00000000000000000000000000000000";
                string strCommandToConvert = "S;K;E;";

                // Only entries with that name add their id, and only ids 1 to 3 add one. With no
                // match the pieces follow E directly, giving 19 elements instead of 20; two
                // matching entries add two ids.
                foreach (EnOcean _EnOcean in SelectedEnOcean.EnOceanList)
                {
                    if (_EnOcean.EnOceanName == _strEnOceanName)
                    {
                        switch (_EnOcean.IDEnOcean)
                        {
                            case 1:
                                strCommandToConvert += "1;";
                                break;

                            case 2:
                                strCommandToConvert += "2;";
                                break;

                            case 3:
                                strCommandToConvert += "3;";
                                break;
                        }
                    }
                }

                var s = strKeyToConvert.ToCharArray();
                for (int i = 0; i < s.Length; i++)
                {
                    strCommandToConvert = strCommandToConvert + s[i].ToString();
                    if (i != s.Length - 1 && i % 2 != 0)
                    {
                        strCommandToConvert += ";";
                    }
                }

                return strCommandToConvert.Split(';');
            }
            catch (Exception func)
            {
                func.ToString();
                return null;
            }
        }

        /// <summary>
        /// Picks the slot id, 1 to 3, for a new entry on the master's first driver. With two
        /// entries it returns the missing id: ids 3 and 1 give 31, so 2. With one entry it takes
        /// the next id in the cycle 1, 2, 3, 1. With none, or three or more, it returns 1. Two
        /// entries with the same id, such as 11, match no case and are returned as is. The result
        /// depends on the list at call time, so it has to be read before a new entry is saved.
        /// </summary>
        private string GetAvailableIDEnOcean()
        {
            try
            {
                string strKeyID = "";

                if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 2)
                {
                    foreach (EnOcean _EnOcean in LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList)
                    {
                        if (strKeyID.Length < 2)
                        {
                            strKeyID += _EnOcean.IDEnOcean.ToString();
                        }
                    }

                    switch (strKeyID)
                    {
                        case "12":
                        case "21":
                            strKeyID = "3";
                            break;

                        case "13":
                        case "31":
                            strKeyID = "2";
                            break;

                        case "23":
                        case "32":
                            strKeyID = "1";
                            break;
                    }
                }
                else if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 1)
                {
                    switch (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList[0].IDEnOcean.ToString())
                    {
                        case "1":
                            strKeyID = "2";
                            break;

                        case "2":
                            strKeyID = "3";
                            break;

                        case "3":
                            strKeyID = "1";
                            break;
                    }
                }
                else
                {
                    strKeyID = "1";
                }

                return strKeyID.Trim();

            }
            catch (Exception func)
            {
                func.ToString();
                return "";
            }
        }

        /// <summary>
        /// Sets LampMaster to the first lamp named strLampName that has a driver with firmware 188
        /// or higher, or to null when there is none. Non-numeric firmware text throws, and the
        /// catch returns before the null assignment, leaving LampMaster as it was. Entries store
        /// their master's LampName as MasterSname, which is what callers pass in.
        /// </summary>
        private void GetMasterForEnOceanByName(string strLampName)
        {
            try
            {
                isMasterAvailable = false;
                foreach (LampDetails _LampDetail in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (_LampDetail.LampName == strLampName && !isMasterAvailable)
                    {
                        foreach (LampDriverDetails _LampDriverDetail in _LampDetail.ListLampDrivers)
                        {
                            // One driver of the lamp at firmware 188 or higher is enough.
                            if (Convert.ToInt32(_LampDriverDetail.BllFwVersion) >= 188)
                            {
                                LampMaster = _LampDetail;
                                isMasterAvailable = true;
                                break;
                            }
                        }
                    }
                }

                if (!isMasterAvailable)
                {
                    LampMaster = null;
                }

            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Rebuilds the view model, sizes the list to row height times entry count, and hides the
        /// empty message when there are entries.
        /// </summary>
        private void BindingViewModel()
        {
            try
            {
                MyEnOceansList = new EnOceansListViewModel();

                //Setting The HeightRequest Of ListView
                listEnOceans.HeightRequest = (int)ListViewRowHeight * MyEnOceansList.EnOceansList.Count();

                //Hiding Label To Help Setting Infos
                if (MyEnOceansList.EnOceansList.Count() > 0)
                {
                    lbl_UserMsg.IsVisible = false;
                }
                else
                {
                    // With no entries, the message is turned on only after a delete; otherwise its
                    // visibility is left as it was.
                    if (IsDeletingOperation)
                    {
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoEnOceanAvailable;
                    }
                }

                BindingContext = MyEnOceansList;

            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Counts entries over every driver in the network, unlike GetEnOceanConfigurationCount,
        /// which counts drivers with a master name set. Any exception gives 0.
        /// </summary>
        private int GetEnOceanCount()
        {
            try
            {
                int Count = 0;

                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        foreach (EnOcean _EnOcean in ld.EnOceansConfiguration.EnOceanList)
                        {
                            Count++;
                        }
                    }
                }

                return Count;
            }
            catch (Exception func)
            {
                func.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Counts drivers whose configuration has a non-empty MasterSname; any exception gives 0.
        /// </summary>
        private int GetEnOceanConfigurationCount()
        {
            try
            {
                int Count = 0;

                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        if (ld.EnOceansConfiguration.MasterSname != "")
                        {
                            Count++;
                        }
                    }
                }

                return Count;
            }
            catch (Exception func)
            {
                func.ToString();
                return 0;
            }
        }

        /// <summary>
        /// Deletes the entry named strEnOceanNameToDelete from the selected configuration. It
        /// connects to the master while keeping its own loading popup, sends the filler key for the
        /// entry's slot, removes the first matching entry in the network and saves. It is async
        /// void and called without await, so the Confirm reply branch returns before the delete
        /// ends.
        /// </summary>
        private async void DeleteEnOceanConfiguration()
        {
            try
            {
                if (LoadingPopup == null)
                {
                    LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtDeletingEnOceanConfiguration);
                    await Navigation.PushPopupAsync(LoadingPopup);
                }

                // LampMaster is switched to the selected configuration's master before connecting.
                GetMasterForEnOceanByName(SelectedEnOcean.MasterSname);

                if (LampMaster != null)
                {
                    // false keeps the loading popup open across the connection.
                    if (await InitApplication(false))
                    {
                        #region Fake Set EnOcean

                        // The filler key needs SelectedEnOcean to still hold the entry for its
                        // slot id, so it is sent before the entry is removed below.
                        await App.Bluetooth.SendCommandEnOceanKey(GetFakeEnOceanKeyToConvert(strEnOceanNameToDelete), true);
                        await System.Threading.Tasks.Task.Delay(500);

                        #endregion

                        if (App.Bluetooth.ConnectedDevice != null)
                        {
                            bool bGetOut = false;
                            int i, k, j;
                            // bGetOut ends the lamp loop and the entry loop after the first
                            // removal; the driver loop keeps running, but its inner loop then does
                            // nothing.
                            for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count && !bGetOut; i++)
                            {
                                for (j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                {
                                    for (k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].EnOceansConfiguration.EnOceanList.Count && !bGetOut; k++)
                                    {
                                        // An entry is removed only when its driver's MasterSname
                                        // equals the selected configuration's and its name equals
                                        // the one being deleted.
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].EnOceansConfiguration.MasterSname == SelectedEnOcean.MasterSname &&
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].EnOceansConfiguration.EnOceanList[k].EnOceanName == strEnOceanNameToDelete) // if (i, j, k are the correct drivers)
                                        {
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].EnOceansConfiguration.EnOceanList.RemoveAt(k);
                                            bGetOut = true;
                                        }
                                    }
                                }
                            }

                            // Persist order: rebuild the configuration string, write the
                            // compressed file for this network id, refresh the cloud copy when
                            // enabled, then save the network list and check the cloud refresh. The
                            // switch save uses the same sequence.
                            App.CurrentConfiguration.UpdateConfigurationString();
                            await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                            //Update Cloud config
                            if (App.CurrentUser.CloudEnabled)
                            {
                                App.CurrentConfiguration.CheckForCloudRefresh();
                            }

                            App.Settings.SaveListNetworks();
                            App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                            if (LoadingPopup != null)
                            {
                                // The popup is popped but LoadingPopup keeps its reference; the
                                // post-delete branch of App_EndOperation clears it.
                                await Navigation.PopPopupAsync(true);
                            }

                            // Set so the next choose-popup reply rebinds the list instead of being
                            // read as a choice.
                            IsDeletingOperation = true;

                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtEnOceanDeletedCorrectly,
                                    false, true);

                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                        else
                        {
                            if (LoadingPopup != null)
                            {
                                await Navigation.PopPopupAsync(true);
                            }

                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention,
                                    AppResources.txtConnectionBleNotFound,
                                    false);

                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                    else
                    {
                        if (LoadingPopup != null)
                        {
                            await Navigation.PopPopupAsync(true);
                        }

                        // A failed connection asks Yes or No; AlertChoose is cleared right after
                        // the push, unlike in AlertErrorBLE.
                        if (AlertChoose == null)
                        {
                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                AppResources.txtError_003 + "\r\n" + AppResources.txtError_014 + "\r\n" + AppResources.txtRetryMsg,
                                AppResources.txtYes.ToUpper(), AppResources.txtNo.ToUpper());

                            await Navigation.PushPopupAsync(AlertChoose);
                            AlertChoose = null;
                        }
                    }
                }
                else
                {
                    if (LoadingPopup != null)
                    {
                        await Navigation.PopPopupAsync(true);
                    }

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention,
                            AppResources.txtErrorFindingEnOceanPreviousMasterLamp,
                            false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();

                if (LoadingPopup != null)
                {
                    await Navigation.PopPopupAsync(true);
                }
            }
        }

        /// <summary>
        /// True when any stored entry in the network has exactly this ConfigurationKey, compared
        /// case-sensitive. Callers pass the raw text, the same text that is saved as
        /// ConfigurationKey. A failure during the search counts as not used.
        /// </summary>
        private bool CheckIfEnOceanConfKeyHasAlreadyUsed(string strKey)
        {
            try
            {
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails _LampDetail in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails _LampDriverDetail in _LampDetail.ListLampDrivers)
                        {
                            foreach (EnOcean _EnOcean in _LampDriverDetail.EnOceansConfiguration.EnOceanList)
                            {
                                if (_EnOcean.ConfigurationKey == strKey)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Shows the options menu only for a non-empty list; a null list, which
        /// GetEnOceanButtonsNames returns on error, shows nothing. The choice comes back as
        /// EventMenuPopup.
        /// </summary>
        private async void OpenOptionsPopup(List<string> OptionsList, string strTitle,string strCloseText)
        {
            try
            {
                if (OptionsPopup == null)
                {
                    if (OptionsList != null && OptionsList.Count > 0)
                    {
                        OptionsPopup = new OptionsMenuPopup(OptionsList, strTitle, strCloseText);
                        await Navigation.PushPopupAsync(OptionsPopup);
                        OptionsPopup = null;
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Opens the master-lamp selection with strFwLimit as its firmware limit;
        /// MasterSelectionPopup guards it only while the push runs.
        /// </summary>
        private async void OpenDestinationSelectionPopup(string strFwLimit)
        {
            try
            {
                if (MasterSelectionPopup == null)
                {
                    MasterSelectionPopup = new DestinationDynamicSceneSelectionPopup(strFwLimit, AppResources.txtSelecteMasterDeviceForEnOcean);
                    await Navigation.PushPopupAsync(MasterSelectionPopup);
                    MasterSelectionPopup = null;
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Resets the colour values, then reads the dimmer state of the master's first driver; it
        /// returns true when the read call succeeds.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> GetLampDimmerStatus()
        {
            try
            {
                App.Bluetooth.ResetColorValues();

                if (await App.Bluetooth.GetDeviceReadColor(LampMaster.ListLampDrivers[0].BllAddress))
                {
                    return true;
                }

                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Stores the state read before a key is sent, for CheckDimmerStatus to compare later. A
        /// failed read stores -5 in all six values; on success the 500 ms pause comes before the
        /// values are copied.
        /// </summary>
        private async System.Threading.Tasks.Task GetAndSetDimmerStatus()
        {
            try
            {
                if (await GetLampDimmerStatus())
                {
                    await System.Threading.Tasks.Task.Delay(500);
                    OriginalOutputValue = App.Bluetooth.Output;
                    OriginalBllWhiteValue = App.Bluetooth.BllWhiteValue;
                    OriginalWhiteValue = App.Bluetooth.WhiteValue;
                    OriginalRedValue = App.Bluetooth.RedValue;
                    OriginalGreenValue = App.Bluetooth.GreenValue;
                    OriginalBlueValue = App.Bluetooth.BlueValue;
                }
                else
                {
                    OriginalOutputValue = -5;
                    OriginalBllWhiteValue = -5;
                    OriginalWhiteValue = -5;
                    OriginalRedValue = -5;
                    OriginalGreenValue = -5;
                    OriginalBlueValue = -5;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// True only when all six stored values were read, so none is -5, and at least one differs
        /// from the latest read. For example, an output of 100 before the key and 0 after gives
        /// true, and no change gives false. VerifyCorrectSettingOfEnOceanKey reads again right
        /// before calling this.
        /// </summary>
        private bool CheckDimmerStatus()
        {
            try
            {
                if (OriginalOutputValue != -5 && OriginalBllWhiteValue != -5 && OriginalWhiteValue != -5 && OriginalRedValue != -5 && OriginalBlueValue != -5 && OriginalGreenValue != -5)
                {
                    if (OriginalOutputValue != App.Bluetooth.Output ||
                        OriginalBllWhiteValue != App.Bluetooth.BllWhiteValue ||
                        OriginalWhiteValue != App.Bluetooth.WhiteValue ||
                        OriginalRedValue != App.Bluetooth.RedValue ||
                        OriginalBlueValue != App.Bluetooth.BlueValue ||
                        OriginalGreenValue != App.Bluetooth.GreenValue)
                    {
                       
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Reads the key stored in slot KeyNumber back from the device and compares it, from its
        /// fourth character on, with the part of strEnOceanKey that was sent: from index 5 for the
        /// first brand, 32 characters from index 17 for the fourth, and the whole text otherwise. A
        /// reply shorter than three characters throws and gives false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckEnOceanKeySetting(string KeyNumber)
        {
            try
            {
                // The read-back runs only on an exact full-name match; otherwise
                // App.Bluetooth.strEnOceanKey keeps whatever it held before.
                if (App.Bluetooth.ConnectedDevice.Name == LampMaster.ListLampDrivers[0].BllSName)
                {
                    await App.Bluetooth.GetEnOceanKey("RKE" + KeyNumber);
                    await System.Threading.Tasks.Task.Delay(500);
                }

                if (strEnOceanBrand == AppResources.txtEnOceanBrand1)
                {
                    if (strEnOceanKey.Substring(5) == App.Bluetooth.strEnOceanKey.Substring(3))
                    {
                        return true;
                    }

                    return false;
                }
                else if (strEnOceanBrand == AppResources.txtEnOceanBrand4)
                {
                    if (strEnOceanKey.Substring(17, 32) == App.Bluetooth.strEnOceanKey.Substring(3))
                    {
                        return true;
                    }

                    return false;
                }
                else
                {
                    if (strEnOceanKey == App.Bluetooth.strEnOceanKey.Substring(3))
                    {
                        return true;
                    }

                    return false;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Guarded by Input, which the input reply branch clears, so this method pushes no second
        /// input popup until the first one has replied.
        /// </summary>
        private async System.Threading.Tasks.Task OpenInputPopup(string strTitle,string strMessage)
        {
            try
            {
                if (Input == null)
                {
                    Input = new InputPopup(strTitle, strMessage);
                    await Navigation.PushPopupAsync(Input);
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Resends a stored configuration to the driver at strAddress, with a 500 ms pause after
        /// each group: enabled or disabled, then mode 1 or the mode-two command with its button
        /// setup, then the destination. Destinations are tested with Contains in the order 2, 3, 4,
        /// 5, 1, and the first match is sent; no match sends nothing. A null Destination throws and
        /// the catch skips the rest.
        /// </summary>
        private async System.Threading.Tasks.Task RestoreConfiguration(string strAddress, EnOceanConfiguration _EnOceanConfiguration)
        {
            try
            {
                if (_EnOceanConfiguration.IsEnabled)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI64000001", true);
                }
                else
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI64000000", true);
                }
                await System.Threading.Tasks.Task.Delay(500);

                if (_EnOceanConfiguration.Mode == 1)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI64100001", true);
                }
                else //Mode 2
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI64100002", true);

                    // Without braces, the if covers only the next call, so a null ButtonsConfig
                    // skips only the button setup.
                    if(_EnOceanConfiguration.ButtonsConfig != null)
                    await SendCommandToSetModeTwo(_EnOceanConfiguration.ButtonsConfig, strAddress);

                }
                await System.Threading.Tasks.Task.Delay(500);

                if (_EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination2))
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI12400002", true);
                }
                else if (_EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination3))
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI12400003", true);
                }
                else if (_EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination4))
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI12400004", true);
                }
                else if (_EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination5))
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI12400005", true);
                }
                else if (_EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination1)) //Destination 1
                {
                    await App.Bluetooth.SendCommand("SMS LN" + strAddress + "WI12400001", true);
                }
                await System.Threading.Tasks.Task.Delay(500);

            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Sets the four buttons in order with 500 ms between them. Each button method catches its
        /// own errors, so a failure on one does not stop the rest.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommandToSetModeTwo(EnOceanModeTwoConfiguration ModeTwo, string strAddress)
        {
            try
            {
                await SendCommandToSetButton1ModeTwo(ModeTwo, strAddress);
                await System.Threading.Tasks.Task.Delay(500);
                await SendCommandToSetButton2ModeTwo(ModeTwo, strAddress);
                await System.Threading.Tasks.Task.Delay(500);
                await SendCommandToSetButton3ModeTwo(ModeTwo, strAddress);
                await System.Threading.Tasks.Task.Delay(500);
                await SendCommandToSetButton4ModeTwo(ModeTwo, strAddress);

            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Sends button 1's mode-two setting from text of the form option|value. Option 1 sends a
        /// fixed command. Option 2 looks the scene up by name, using 0 when it is missing, and
        /// sends it as five digits, so scene 7 gives 00007. Option 3 with the first timed option
        /// parses a time and sends two commands, or a single fallback command when no time can be
        /// used. Text matching no option sends nothing.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommandToSetButton1ModeTwo(EnOceanModeTwoConfiguration ModeTwo, string _strAddress)
        {
            try
            {
                if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption1)) //Open Scene Selection
                {
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200255", true);
                }
                else if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    string[] strSplitted = ModeTwo.Button1.Split('|');
                    int SceneID = 0;

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            SceneID = GetSceneIdFromName(strSplitted[1]);
                        }
                    }
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI642" + SceneID.ToString("D5"), true);


                }
                else if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption3))//Timed ON
                {
                    string[] strSplitted = ModeTwo.Button1.Split('|');

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt1)) //Timed On Selection
                            {
                                string[] TimedOnSplitted = strSplitted[1].Split(':');

                                if (TimedOnSplitted.Length > 1)
                                {
                                    if (TimedOnSplitted[1] != "")
                                    {
                                        int time;
                                        // The text after the first ':' loses its last eight
                                        // characters before parsing: for " 45" followed by eight
                                        // more characters, the trim leaves 45, which is sent as
                                        // 00045. Text shorter than eight characters throws, and
                                        // the catch ends this button with nothing sent.
                                        if (int.TryParse(TimedOnSplitted[1].Remove(TimedOnSplitted[1].Length-8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200253", true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI551" + time.ToString("D5"), true);

                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200254", true);
                                        }

                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200254", true);
                                    }
                                }
                                else //No Time Value
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200254", true);
                                }

                            }
                            else if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt2)) //Build 188 Dimmer
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64200254", true);
                            }
                        }
                    }
                }
            }

            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Same rules as button 1; only the Button2 text and the button digit in each command
        /// differ.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommandToSetButton2ModeTwo(EnOceanModeTwoConfiguration ModeTwo, string _strAddress)
        {
            try
            {
                if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption1)) //Open Scene Selection
                {
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300255", true);

                }
                else if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    string[] strSplitted = ModeTwo.Button2.Split('|');
                    int SceneID = 0;

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            SceneID = GetSceneIdFromName(strSplitted[1]);
                        }
                    }
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI643" + SceneID.ToString("D5"), true);

                }
                else if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption3)) //Timed ON
                {
                    string[] strSplitted = ModeTwo.Button2.Split('|');

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt1)) //Timed On Selection
                            {
                                string[] TimedOnSplitted = strSplitted[1].Split(':');

                                if (TimedOnSplitted.Length > 1)
                                {
                                    if (TimedOnSplitted[1] != "")
                                    {
                                        int time;
                                        if (int.TryParse(TimedOnSplitted[1].Remove(TimedOnSplitted[1].Length-8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300253", true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI551" + time.ToString("D5"), true);

                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300254", true);
                                        }

                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300254", true);
                                    }
                                }
                                else //No Time Value
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300254", true);
                                }

                            }
                            else if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt2)) //Build 188 Dimmer
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64300254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Same rules as button 1; only the Button3 text and the button digit in each command
        /// differ.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommandToSetButton3ModeTwo(EnOceanModeTwoConfiguration ModeTwo, string _strAddress)
        {
            try
            {
                if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption1)) //Open Scene Selection
                {
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400255", true);

                }
                else if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    string[] strSplitted = ModeTwo.Button3.Split('|');
                    int SceneID = 0;

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            SceneID = GetSceneIdFromName(strSplitted[1]);
                        }
                    }
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI644" + SceneID.ToString("D5"), true);


                }
                else if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption3)) //Timed ON
                {
                    string[] strSplitted = ModeTwo.Button3.Split('|');

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt1)) //Timed On Selection
                            {
                                string[] TimedOnSplitted = strSplitted[1].Split(':');

                                if (TimedOnSplitted.Length > 1)
                                {
                                    if (TimedOnSplitted[1] != "")
                                    {
                                        int time;
                                        if (int.TryParse(TimedOnSplitted[1].Remove(TimedOnSplitted[1].Length - 8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400253", true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI551" + time.ToString("D5"), true);

                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400254", true);
                                        }

                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400254", true);
                                    }
                                }
                                else //No Time Value
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400254", true);
                                }

                            }
                            else if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt2)) //Build 188 Dimmer
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64400254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Same rules as button 1; only the Button4 text and the button digit in each command
        /// differ.
        /// </summary>
        private async System.Threading.Tasks.Task SendCommandToSetButton4ModeTwo(EnOceanModeTwoConfiguration ModeTwo, string _strAddress)
        {
            try
            {
                if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption1)) //Open Scene Selection
                {
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500255", true);

                }
                else if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    string[] strSplitted = ModeTwo.Button4.Split('|');
                    int SceneID = 0;

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            SceneID = GetSceneIdFromName(strSplitted[1]);
                        }
                    }
                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI645" + SceneID.ToString("D5"), true);

                }
                else if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption3)) //Timed ON
                {
                    string[] strSplitted = ModeTwo.Button4.Split('|');

                    if (strSplitted.Length > 1)
                    {
                        if (strSplitted[1] != "")
                        {
                            if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt1)) //Timed On Selection
                            {
                                string[] TimedOnSplitted = strSplitted[1].Split(':');

                                if (TimedOnSplitted.Length > 1)
                                {
                                    if (TimedOnSplitted[1] != "")
                                    {
                                        int time;
                                        if (int.TryParse(TimedOnSplitted[1].Remove(TimedOnSplitted[1].Length -8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500253", true);
                                            await System.Threading.Tasks.Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI551" + time.ToString("D5"), true);

                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500254", true);
                                        }

                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500254", true);
                                    }
                                }
                                else //No Time Value
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500254", true);
                                }

                            }
                            else if (strSplitted[1].Contains(AppResources.txtEnOceanTimedONOpt2)) //Build 188 Dimmer
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + _strAddress + "WI64500254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Maps a scene name to its id from 1 to 10. For each id the name starts as txtStaticScene
        /// plus the number; if the first driver of every lamp in the network has a scene with that
        /// id and all of them carry the same name, that shared name replaces it. The first id whose
        /// name equals SceneSelected is returned, else 0. Example: if every lamp has scene 2 named
        /// Relax, Relax maps to 2; if one lamp lacks scene 2, only the default name matches.
        /// </summary>
        private int GetSceneIdFromName(string SceneSelected)
        {
            try
            {
                int NumStaticScene = 10;
                string SceneName;
                int i, j;
                bool bOk;

                for (i = 1; i <= NumStaticScene; i++)
                {
                    switch (i)
                    {
                        case 1:
                            SceneName = AppResources.txtStaticScene + " 1";
                            break;

                        case 2:
                            SceneName = AppResources.txtStaticScene + " 2";
                            break;

                        case 3:
                            SceneName = AppResources.txtStaticScene + " 3";
                            break;

                        default:
                            SceneName = AppResources.txtStaticScene + " " + i.ToString();
                            break;
                    }
                    string strPrecSceneFound = "";
                    bOk = true;
                    bool bSceneFound = false;

                    foreach (LampDetails NwkLamp in App.CurrentConfiguration.GetLampsInNetwork())
                    {
                        bSceneFound = false;

                        for (j = 0; j < NwkLamp.ListLampDrivers[0].ListDriverScenes.Count; j++)
                        {
                            if (NwkLamp.ListLampDrivers[0].ListDriverScenes[j].BllIdScene == i)
                            {
                                bSceneFound = true;

                                if (strPrecSceneFound != "")
                                {
                                    //determina se scena dopo è uguale a scena precedente
                                    if (strPrecSceneFound != NwkLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
                                    {
                                        bOk = false;
                                        break;
                                    }
                                    break;
                                }
                                else
                                {
                                    strPrecSceneFound = NwkLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene;
                                    break;
                                }


                            }
                        }

                        // After a break, j still points at the found scene, so its name is
                        // compared with the first lamp's; when no scene was found, j equals the
                        // count and is not read.
                        if (bSceneFound)
                        {
                            if (strPrecSceneFound == NwkLamp.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
                            {
                                continue;
                            }
                            else
                            {
                                bOk = false;
                                break;
                            }
                        }
                        else
                        {
                            bOk = false;
                        }
                    }

                    if (bOk)
                    {
                        if (strPrecSceneFound != "")
                        {
                            SceneName = strPrecSceneFound;
                        }
                    }

                    if (SceneName == SceneSelected)
                    {
                        return i;
                    }
                }


            }
            catch (Exception func)
            {
                func.ToString();
            }

            return 0;
        }

        /// <summary>
        /// A name is available when no entry in the network has it, compared trimmed and
        /// case-insensitive; any failure counts as taken.
        /// </summary>
        private bool CheckIfNameIsAvailable(string strNewName)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        foreach (EnOcean _EnOcean in ld.EnOceansConfiguration.EnOceanList)
                        {
                            if (_EnOcean.EnOceanName.ToLower().Trim() == strNewName.ToLower().Trim())
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Lists a configuration's entry names as menu options for editing; it returns null on
        /// error, which OpenOptionsPopup ignores.
        /// </summary>
        private List<string> GetEnOceanButtonsNames(EnOceanConfiguration _EnOceanConfiguration)
        {
            try
            {
                List<string> ButtonsName = new List<string>();

                foreach (EnOcean _EnOcean in _EnOceanConfiguration.EnOceanList)
                {
                    ButtonsName.Add(_EnOcean.EnOceanName);
                }

                return ButtonsName;
            }
            catch (Exception func)
            {
                func.ToString();
                return null;
            }
        }

        /// <summary>
        /// Returns the button count of the first entry in the network with that exact name, or 0
        /// when there is none.
        /// </summary>
        private int GetNumberOfButtonsOnEnOceanByEnOceanName(string strEnOceanName)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        foreach (EnOcean _EnOcean in ld.EnOceansConfiguration.EnOceanList)
                        {
                            if (_EnOcean.EnOceanName == strEnOceanName)
                            {
                                return _EnOcean.NumberOfButtonsOnEnOcean;
                            }
                        }
                    }
                }

                return 0;
            }
            catch (Exception func)
            {
                func.ToString();
                return 0;
            }

        }

        /// <summary>
        /// Builds a configuration for a switch master: one entry with the raw key, the new name,
        /// the button count and the free slot id, marked enabled with mode 0 and the master's
        /// LampName as MasterSname. The result is also kept in the _tmp fields.
        /// AssignEnOceanToDriver reads EnOceanList[0], so it needs the entry added, which happens
        /// only when IsEditMode is false.
        /// </summary>
        private EnOceanConfiguration SaveEnOceanConfigurationForSwitch()
        {
            try
            {
                EnOceanConfigurationToSave_tmp = new EnOceanConfiguration();
                EnOceanToSave_tmp = new EnOcean();

                #region EnOcean

                //1 Key
                EnOceanToSave_tmp.ConfigurationKey = strEnOceanKey;

                //2 Name
                EnOceanToSave_tmp.EnOceanName = strNewEnOceanName;

                //3 NumberOfButtons
                EnOceanToSave_tmp.NumberOfButtonsOnEnOcean = NumberOfButtons;

                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        if (ld.BllSName == LampMaster.ListLampDrivers[0].BllSName) //Select Lamp Driver
                        {
                            // Assigned once for each driver named like the master's first driver;
                            // each call gives the same value, since the list does not change here.
                            EnOceanToSave_tmp.IDEnOcean = Convert.ToInt32(GetAvailableIDEnOcean());
                        }
                    }
                }

                #endregion

                #region EnOceanConfiguration

                //1 Enabled
                EnOceanConfigurationToSave_tmp.IsEnabled = true;

                // IsEnabled was just set, so the first colour is the one used. The mode set below,
                // 0, is the value ReadEnOceanConfigurationForSwitch requires from the device
                // before saving.
                if (EnOceanConfigurationToSave_tmp.IsEnabled)
                {
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "#2AB200";
                }
                else
                {
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "Red";
                }

                //2 Mode
                EnOceanConfigurationToSave_tmp.Mode = 0;

                //3 Master Sname
                EnOceanConfigurationToSave_tmp.MasterSname = LampMaster.LampName;

                if (!IsEditMode)
                {
                    EnOceanConfigurationToSave_tmp.EnOceanList.Add(EnOceanToSave_tmp);
                }

                #endregion EnOceanConfiguration

                return EnOceanConfigurationToSave_tmp;
            }
            catch (Exception func)
            {
                func.ToString();
                return null;
            }
        }

        /// <summary>
        /// True only when the device read succeeds, its status text parses to 1 and its mode text
        /// parses to 0; empty texts and non-numeric values give false.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> ReadEnOceanConfigurationForSwitch()
        {
            try
            {
                if (await App.Bluetooth.GetEnOceanConfiguration(LampMaster.ListLampDrivers[0].BllAddress))
                {
                    if (App.Bluetooth.strEnOceanStatus != null && App.Bluetooth.strEnOceanStatus != "")
                    {
                        if (GetStatusValue(App.Bluetooth.strEnOceanStatus))
                        {
                            if (App.Bluetooth.strEnOceanMode != null && App.Bluetooth.strEnOceanMode != "")
                            {
                                if (Convert.ToInt32(App.Bluetooth.strEnOceanMode) == 0)
                                {
                                    return true;
                                }
                            }
                        }
                    }

                }
                return false;

            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// True when the text parses to 1; other numbers give false, and non-numeric text throws
        /// and gives false.
        /// </summary>
        private bool GetStatusValue(string strStatus)
        {
            try
            {
                if (Convert.ToInt32(strStatus) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Copies the fields into the first driver named like the master's first driver and appends
        /// the new entry to its list instead of replacing the list. The break leaves only the
        /// driver loop, so later lamps are still checked.
        /// </summary>
        private void AssignEnOceanToDriver(EnOceanConfiguration EnOceanToSave)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        if (ld.BllSName == LampMaster.ListLampDrivers[0].BllSName)
                        {
                            ld.EnOceansConfiguration.BackgroundColor = EnOceanToSave.BackgroundColor;
                            ld.EnOceansConfiguration.ButtonsConfig = EnOceanToSave.ButtonsConfig;
                            ld.EnOceansConfiguration.Destination = EnOceanToSave.Destination;
                            ld.EnOceansConfiguration.IsEnabled = EnOceanToSave.IsEnabled;
                            ld.EnOceansConfiguration.MasterSname = EnOceanToSave.MasterSname;
                            ld.EnOceansConfiguration.Mode = EnOceanToSave.Mode;
                            ld.EnOceansConfiguration.NumberOfEnOcean = EnOceanToSave.NumberOfEnOcean;
                            // EnOceanList[0] is the entry built by
                            // SaveEnOceanConfigurationForSwitch.
                            ld.EnOceansConfiguration.EnOceanList.Add(EnOceanToSave.EnOceanList[0]);
                            break;
                        }
                    }

                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// Saves a switch master's entry only after the device reports status 1 and mode 0. It
        /// builds the configuration, assigns it to the driver, persists it, and sets
        /// IsManagingEnOceanForSwitch before the success popup, so the next verification rebinds
        /// the list instead of asking for a button count.
        /// </summary>
        private async System.Threading.Tasks.Task SaveAndManageEnOceanConfigurationForSwitch()
        {
            try
            {
                await OpenLoadingPopup(AppResources.txtEnOceanConfigurationSavingInProgress);
                if (await ReadEnOceanConfigurationForSwitch())
                {
                    SaveEnOceanConfigurationForSwitch();
                    AssignEnOceanToDriver(EnOceanConfigurationToSave_tmp);

                    App.CurrentConfiguration.UpdateConfigurationString();
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                    //Update Cloud config
                    if (App.CurrentUser.CloudEnabled)
                    {
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }

                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                    await CloseLoadingPopup();

                    if (Alert == null)
                    {
                        IsManagingEnOceanForSwitch = true;
                        Alert = new AlertPopup(AppResources.txtOperationComplete,
                            AppResources.txtEnOceanConfigurationSavedCorrectly,
                            false, true);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
                else
                {
                    await CloseLoadingPopup();

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtOperationFailed,
                                AppResources.txtEnOceanConfigurationSavedFailed,
                                false);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// True when a lamp with that name has a driver whose name contains PB3.
        /// </summary>
        private bool IsMasterEnOceanSwitch(string strMasterName)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails ld in l.ListLampDrivers)
                    {
                        if (l.LampName == strMasterName)
                        {
                            if (ld.BllSName.Contains("PB3")) //is Switch
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Finishes a key send according to driver type. PB3 drivers at firmware 188 or higher get
        /// two commands and a SwitchAlertPopup, whose true reply shows the completion message. MGW
        /// or USK drivers at 188 or higher first get their key read back for the same slot: on a
        /// match they get two commands and a success popup, otherwise a failure popup, and the
        /// method returns. All other drivers, and these types below 188, get one command, two more
        /// when the name starts with none of the listed prefixes, and then the check message.
        /// </summary>
        private async System.Threading.Tasks.Task ManageEnableAndMode()
        {
            try
            {
                // Non-numeric firmware text throws here, and the catch ends the method with the
                // loading popup still open.
                if (LampMaster.ListLampDrivers[0].BllSName.Contains("PB3") && Convert.ToInt32(LampMaster.ListLampDrivers[0].BllFwVersion) >=188) //is Switch
                {
                    await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true); //Enable = 1
                    await System.Threading.Tasks.Task.Delay(500);
                    await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100000", true);
                    await System.Threading.Tasks.Task.Delay(500);
                    
                    await CloseLoadingPopup();
                    if (SwitchAlert == null && !IsAlertErrorBLE)
                    {
                        SwitchAlert = new SwitchAlertPopup(AppResources.txtAttention, AppResources.txtAlertSwitchConfigWithEnOcean, LampMaster.ListLampDrivers[0].BllAddress, true);
                        await Navigation.PushPopupAsync(SwitchAlert);
                        SwitchAlert = null;
                    }
                }
                else
                {
                    if (LampMaster.ListLampDrivers[0].BllSName.Contains("MGW")||LampMaster.ListLampDrivers[0].BllSName.Contains("USK"))
                    {
                        if (Convert.ToInt32(LampMaster.ListLampDrivers[0].BllFwVersion) >= 188)
                        {
                            // GetAvailableIDEnOcean is read before any new entry is saved, so it
                            // gives the same slot the key was sent to.
                            if ((await CheckEnOceanKeySetting(GetAvailableIDEnOcean())))
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true); //Enable = 1
                                await System.Threading.Tasks.Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100000", true);
                                await System.Threading.Tasks.Task.Delay(500);

                                await CloseLoadingPopup();
                                // Success popups are skipped while IsAlertErrorBLE is set; the
                                // failure popup below is not.
                                if (Alert == null && !IsAlertErrorBLE)
                                {
                                    Alert = new AlertPopup(AppResources.txtOperationComplete,
                                        AppResources.txtEnOceanKeyCorrectlySent,
                                       false, true);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            else
                            {
                                await CloseLoadingPopup();
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtOperationFailed,
                                        AppResources.txtErrorSendingEnOceanKey,
                                       false);

                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            return;
                        }
                    }

                    await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001", true); //Enable = 1
                    await System.Threading.Tasks.Task.Delay(500);

                    // This list has four prefixes and no SE4, so SE4 drivers get the two follow-up
                    // commands here.
                    if (LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*GTW" &&
                        LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*MGW" &&
                        LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*PB3"&&
                        LampMaster.ListLampDrivers[0].BllSName.Substring(0, 7) != "BLL*USK")
                    {
                        //mode
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64100001", true); //Mode = 1
                        await System.Threading.Tasks.Task.Delay(500);

                        //destination
                        await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI12400001", true); //Destination = 1
                        await System.Threading.Tasks.Task.Delay(500);
                    }

                    await CloseLoadingPopup();
                    if (Alert == null && !IsAlertErrorBLE)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention,
                            AppResources.txtCheckSendEnOceanKeyMsg,
                            false, true);

                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
            }
        }

        /// <summary>
        /// Drops the popup references without popping anything, so popups already on the stack
        /// stay; Input, SwitchAlert and MasterSelectionPopup keep their references.
        /// </summary>
        private void ResetAllBooleanAndPopup()
        {
            try
            {
                IsDeletingOperation = false;
                IsScanningMode = false;
                IsQrCodeTypingMode = false;
                IsEditKeyMode = false;
                IsNumberOfButtonsTyping = false;
                IsEnOceanConfigurationAlreadyPresent = false;
                IsEditMode = false;
                IsManagingEnOceanForSwitch = false;
                IsEnOceanKeySending = false;
                IsAlertErrorBLE = false;
                IsAlertShown = false;

                Alert = null;
                AlertChoose = null;
                LoadingPopup = null;
                OptionsPopup = null;
            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// The brand must be chosen before this runs, since strEnOceanBrand sets the length limit.
        /// </summary>
        private bool CheckIfEnOceanKeyIsValid(string strEnOceanKey)
        {
            try
            {
                // Minimum lengths by brand: more than 30 for the first (its key is read from index
                // 5), more than 80 for the fourth and more than 48 for the second and third (32
                // characters from index 17 fit), and more than 10 otherwise. A null key throws and
                // counts as invalid.
                if (strEnOceanBrand == AppResources.txtEnOceanBrand1)
                {
                    if (strEnOceanKey.Length > 30)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (strEnOceanBrand == AppResources.txtEnOceanBrand2)
                {
                    if (strEnOceanKey.Length > 48)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (strEnOceanBrand == AppResources.txtEnOceanBrand3)
                {
                    if (strEnOceanKey.Length > 48)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if(strEnOceanBrand == AppResources.txtEnOceanBrand4)
                {
                    if (strEnOceanKey.Length > 80)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    if (strEnOceanKey.Length > 10)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }

        /// <summary>
        /// Checks that a sent key took effect. Drivers without the four markers read the dimmer
        /// again: a change since the snapshot counts as success and leads to the restore and
        /// settings page for an existing configuration, or to the 2-or-4 button menu for a new one.
        /// No change, or a failed read, asks Retry or Cancel. Marked drivers skip the check: after
        /// a switch save the list is rebound, otherwise every popup is closed and the button menu
        /// opens.
        /// </summary>
        private async System.Threading.Tasks.Task VerifyCorrectSettingOfEnOceanKey()
        {
            try
            {
                if (!LampMaster.ListLampDrivers[0].BllSName.Contains("MGW") &&
                    !LampMaster.ListLampDrivers[0].BllSName.Contains("USK") && 
                    !LampMaster.ListLampDrivers[0].BllSName.Contains("SE4") &&
                    !LampMaster.ListLampDrivers[0].BllSName.Contains("PB3") )
                {
                    if (await GetLampDimmerStatus())
                    {
                        await System.Threading.Tasks.Task.Delay(500);

                        if (CheckDimmerStatus())
                        {
                            await CloseLoadingPopup();
                            if (IsEnOceanConfigurationAlreadyPresent)
                            {
                                IsEnOceanConfigurationAlreadyPresent = false;
                                await OpenLoadingPopup(AppResources.txtRestoreEnOceanConfiguration);
                                // The stored configuration is resent before its settings page
                                // opens.
                                await RestoreConfiguration(LampMaster.ListLampDrivers[0].BllAddress, LampMaster.ListLampDrivers[0].EnOceansConfiguration);
                                await CloseLoadingPopup();
                                await Navigation.PushAsync(new EnOceanSettingsPage(LampMaster, LampMaster.ListLampDrivers[0].EnOceansConfiguration, strEnOceanKey, strNewEnOceanName, true));
                            }
                            else
                            {
                                IsNumberOfButtonsTyping = true;
                                OpenOptionsPopup(new List<string> { "2", "4" }, AppResources.txtEnterNumberOfButtons, AppResources.txtClose);
                            }
                        }
                        else
                        {
                            IsEnOceanConfigurationAlreadyPresent = false;
                            await CloseLoadingPopup();

                            if (AlertChoose == null)
                            {
                                AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                AppResources.txtErrorVerifyingCorrecteEnOceanKeySending,
                                "" + AppResources.txtRetry, "" + AppResources.txtCancel.ToUpper());

                                await Navigation.PushPopupAsync(AlertChoose);
                            }
                        }
                    }
                    else
                    {
                        IsEnOceanConfigurationAlreadyPresent = false;
                        // IsAlertShown is set so that a later AlertErrorBLE does not pop this
                        // Retry question off the stack.
                        IsAlertShown = true;
                        await CloseLoadingPopup();

                        if (AlertChoose == null)
                        {
                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention,
                                AppResources.txtErrorReadingStatusDimmer,
                                "" + AppResources.txtRetry, "" + AppResources.txtCancel.ToUpper());

                            await Navigation.PushPopupAsync(AlertChoose);
                        }
                    }
                }
                else
                {
                    if (IsManagingEnOceanForSwitch)
                    {
                        await CloseLoadingPopup();
                        IsManagingEnOceanForSwitch = false;
                        BindingViewModel();
                    }
                    else
                    {
                        // PopAllPopupAsync closes every popup, so LoadingPopup is cleared to match
                        // before the menu opens.
                        await Navigation.PopAllPopupAsync(true);
                        LoadingPopup = null;

                        IsNumberOfButtonsTyping = true;
                        OpenOptionsPopup(new List<string> { "2", "4" }, AppResources.txtEnterNumberOfButtons, AppResources.txtClose);
                    }
                }

            }
            catch (Exception func)
            {
                func.ToString();
                return;
            }
        }

        /// <summary>
        /// True when LampMaster has exactly one driver whose configuration and list are non-null
        /// and hold exactly one entry. The parse of the stored count's text succeeds for a whole
        /// number, so the result depends on these null checks and counts.
        /// </summary>
        private bool CheckEnOceanNumberOfButtonsValue()
        {
            try
            {
                if (LampMaster != null)
                {
                    if (LampMaster.ListLampDrivers != null)
                    {
                        if (LampMaster.ListLampDrivers.Count == 1)
                        {
                            if (LampMaster.ListLampDrivers[0].EnOceansConfiguration != null)
                            {
                                if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList != null)
                                {
                                    if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 1)
                                    {
                                        int thisIntTemp;

                                        if (int.TryParse(LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList[0].NumberOfButtonsOnEnOcean.ToString(), out thisIntTemp))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                return false;
            }
            catch (Exception func)
            {
                func.ToString();
                return false;
            }
        }
    }
}
