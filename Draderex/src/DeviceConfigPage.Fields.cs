using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The state the pieces of DeviceConfigPage share: the device shown, what was read from it,
    /// the operation in progress with its retry counters, and the popups the page has open.
    /// </summary>
    public partial class DeviceConfigPage : ContentPage
    {
        // Retry limits. A read or check is tried limit + 1 times; an add, delete or reset pass
        // that leaves a driver unfinished shows the error alert (with Retry) at once.
        private const int FIND_ATTEMPTS_MAX = 3;
        private const int CHECKRESET_ATTEMPTS_MAX = 3;
        private const int CONFIG_ATTEMPTS_MAX = 3;
        private const int ADD_OPERATION_ATTEMPTS_MAX = 1;
        private const int DELETE_OPERATION_ATTEMPTS_MAX = 1;
        private const int CONNECTION_ATTEMPTS_MAX = 3;
        private const int TIMEOUT_TRY_CONNECT_SEC = 10;
        private const int TIMEOUT_MSG_SEC = 10;
        private int WAIT_NEXT_COMMAND = 500;

        // The device: the scanned entry, its master driver and whether it was opened from
        // another network (its password is then unknown and a proximity reset is offered).
        private SampleCategory SelectedLamp;
        private string PrioritySName = "";
        private bool ConnectionForced = false;

        // Values read from the device
        private string strFwVer = "";
        private string strMeshVer = "";
        private string strMeshBoot = "";
        private string strBllModel = "";
        private string strBllType = "";
        private string strBrand = "";
        private string strAddressMaster = "";
        private string strGroupID = "";
        private string strIdUnit = "";
        private string strPowerOnLevel = "";
        private string strPowerOnLevelDimmer = "100";
        private string strPushDestination = "";
        private string strPushMode = "";
        private string strWiFiInfo = "";
        private string strNewLampName = "";
        private string IconSelectedLamp = "";
        private string IconDashboardSelectedLamp = "";

        // Wi-Fi parameters of a mini gateway, in the 5-character chunks they are sent in
        private string strSSID1, strSSID2, strSSID3, strSSID4, strSSID5, strSSID6, strSSID7;
        private string strPsw1, strPsw2, strPsw3, strPsw4, strPsw5, strPsw6, strPsw7, strPsw8, strPsw9, strPsw10, strPsw11, strPsw12, strPsw13;

        // Operations in progress
        private bool bAddOperation = false;
        private bool bDeleteOperation = false;
        private bool bResetOperation = false;
        private bool bCheckOperation = false;
        private bool bConnectOperation = false;
        private bool bLastDriver = false;
        private bool bSingleDriver = false;
        private bool bManageUI = true;
        private bool bLoadingPopupEnabled = false;
        private bool biOSCmdEnable = true;
        private bool bRetryConnection = false;
        private bool bRetryAddOperation = false;
        private bool bRetryCheckReset = false;
        private bool bRetryDeleteOperation = false;
        private bool bRetryFindOperation = false;
        private bool bRetryResetOperation = false;
        private bool bRetrySendConfiguration = false;
        private string DeviceToDelete = "";
        private string DriverMasterToConnect = "";
        private int DeviceToDeletePos;
        private int DriverToAddPos;
        private int CountBllError;
        private int TimeoutConnectCounter;
        private int TimeoutMsgCounter;
        private int RetryConnectionCount;
        private int RetryAddOperationCount;
        private int RetryCheckResetCount;
        private int RetryDeleteOpreationCount;
        private int RetryFindOperationCount;
        private int RetryResetOpreationCount;
        private int bRetrySendConfigurationCount;

        /// <summary>
        /// A failed add offers a reset (instead of a retry) once a driver has been given new
        /// parameters: it no longer answers to its factory identity.
        /// </summary>
        private bool biOSResetCmdEnable
        {
            get { return SelectedLamp != null && SelectedLamp.SamplesList != null && SelectedLamp.SamplesList.Any(s => s.StateCmdSent > 0); }
        }

        // Page state
        private bool IsBusDali = false;
        private bool IsMiniGw = false;
        private bool IsWiFiSetting = false;
        private bool IsIpAddressUpdating = false;
        private bool IsIpAddressWaiting = false;
        private bool IsConfigurationGwTimedOut = false;
        private bool IsNotReachableDeviceDeleted = false;
        private bool IsPowerOnLevelSetting = false;
        private bool IsPushDestinationSetting = false;
        private bool IsPushModeSetting = false;
        private bool ProximityReset = false;

        private List<string> PowerOnLevelOptionsList = new List<string>();
        private List<string> PushOptionsList = new List<string>();
        // Model codes (SName characters 4-6) of the devices that have no push-button input
        private readonly List<string> ListDevicesWithNoPushInput = new List<string> { "PB3", "SP1", "SN1", "MGW", "GTW", "GWD", "SPF" };
        // Firmware versions up to 186 that have a push-button input (every later one has)
        private readonly List<int> ListFwVersionsCompatibleWithPush = new List<int> { 110, 114, 182, 184, 186 };

        // Popups
        private AlertPopup Alert;
        private AlertChoosePopup AlertChoose;
        private AlertForcedPopup AlertForced;
        private OptionsMenuPopup OptionsPopup;
        private LoadingPopupPage LoadingWaitIndicatorPage;
        private LoadingPopupPage LoadingPopup;
        private MiniGwWaitingStatePopup MiniGwPopup;
        private SwitchAlertPopup SwitchAlert;
        private ProximityResetAlertPopup ProxResetAlert;
        private QrCodeScanningService ScanManager;

        // Cloud requests in flight (id -> what was asked), gateway files, ZeroTier
        private Dictionary<string, string> lstIdRequest = new Dictionary<string, string>();
        private FileManager fManager = new FileManager();
        private HttpClient _client;
    }
}
