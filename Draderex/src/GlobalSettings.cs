using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The app's settings and local store (App.Settings): credentials, networks and their
    /// configuration files, gateway configuration, channels; and the cloud calls through App.Ws
    /// (GlobalSettings.Cloud.cs). Files are kept through FileManager in ApplicationData, as JSON
    /// (a network's configuration XML is kept compressed, as the cloud exchanges it).
    /// </summary>
    public partial class GlobalSettings
    {
        #region Settings kept in the settings file (LoadGatewayConfiguration / SaveGatewayConfiguration)

        public const string SettingsFileName = "settings.json";

        /// <summary>
        /// Names of the settings written to and read from the settings file.
        /// </summary>
        static readonly string[] StoredSettings =
        {
            "IPAddressNewGateway", "IPAddressOldGateway", "IPAddressZeroTier", "UserGw", "PasswordGw", "SshPortGw",
            "WsAddress", "WsPassword", "SwUserName", "SwPassord",
            "ZeroTierApiAddress", "ZeroTierNetworkId", "ZeroTierApiToken",
            "strTopicMqttCircadianTx", "strTopicMqttCircadianRx", "strTopicMqttSchedulerTx", "strTopicMqttSchedulerRx"
        };

        // Gateway: the mini gateway's (MGW) address, the old gateway's (GTW) address, the
        // ZeroTier address of the mini gateway, and the SSH credentials of the gateway.
        public string IPAddressNewGateway { get; set; } = "192.168.3.200";
        public string IPAddressOldGateway { get; set; } = "192.168.5.1";
        public string IPAddressZeroTier { get; set; } = "";
        public string UserGw { get; set; } = "root";
        public string PasswordGw { get; set; } = "";
        public int SshPortGw { get; set; } = 22;

        // ZeroTier central API (authorisation of the gateway as network member)
        public string ZeroTierApiAddress { get; set; } = "https://my.zerotier.com/";
        public string ZeroTierNetworkId { get; set; } = "YOUR_NETWORK_ID";
        public string ZeroTierApiToken { get; set; } = "YOUR_API_TOKEN";

        // Cloud web service: address, service password and the application's own account
        public string WsAddress { get; set; } = "https://www.srv.service.example/AppBLLPlus/ws/AxGenericWebService/AxGenericWebService.svc";
        public string WsPassword { get; set; } = "DraderexWsPassword";
        public string SwUserName { get; set; } = "Draderex";
        public string SwPassord { get; set; } = "DraderexSwPassword";

        // MQTT topics of the gateway (Tx: the app publishes; Rx: the gateway answers)
        public string strTopicMqttCircadianTx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axcircadian/";
        public string strTopicMqttCircadianRx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axcircadian/rx/";
        public string strTopicMqttSchedulerTx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axms/";
        public string strTopicMqttSchedulerRx { get; set; } = "/axlight/f48e30d0-566f-4524-9130-1d65f17d8a53/cts/nde/8ee098b5-c24b-43c3-9bf3-869a4302adef/axms/rx/";

        #endregion

        #region Other settings

        // Data of this app sent with every web-service call
        public string DeviceCode { get; set; } = "Draderex";
        public string DeviceType { get; set; } = "Android";
        public string SwName { get; set; } = "Draderex";
        public string SwVersion { get; set; } = "1.0.0";

        // Web-service timeouts, in seconds
        public int SecCloseTimeout { get; set; } = 60;
        public int SecOpenTimeout { get; set; } = 60;
        public int SecReceiveTimeout { get; set; } = 60;
        public int SecSendTimeout { get; set; } = 60;

        /// <summary>
        /// Device password of the networks of Demo/Premium users ("" for local users: the user's
        /// own password is used)
        /// </summary>
        public string BleStaticPassword { get; set; } = "";
        /// <summary>
        /// Password sent to a device for a proximity reset
        /// </summary>
        public string BleProximityResetPassword { get; set; } = "STATIC_PASSWORD_PLACEHOLDER";

        public string LinkPrivacy { get; set; } = "https://www.firstlink.example/privacy";

        // News window: the start moves by DefaultSubctractDaysForNews, the end is the start plus
        // DefaultAddNewDaysforNews.
        public int DefaultSubctractDaysForNews { get; set; } = -7;
        public int DefaultAddNewDaysforNews { get; set; } = 7;

        // Heat map files: local file name and folder on the gateway
        public string Map_FileName { get; set; } = "map.png";
        public string Map_Path { get; set; } = "/www/Heatmap/images";
        public string Geomap_FileName { get; set; } = "Geomap.txt";
        public string Geomap_Path { get; set; } = "/www";
        public string AddressPir_FileName { get; set; } = "AddressPir.txt";
        public string AddressPir_Path { get; set; } = "/root";
        public string GeneralSummary_FileName { get; set; } = "GeneralSummary.txt";
        public string GeneralSummary_Path { get; set; } = "/tmp/";

        #endregion

        #region State of the session

        /// <summary>
        /// Messages RootPage shows (one alert each) on a DisplayAlert event
        /// </summary>
        public List<string> MessagesforUsers { get; set; }
        public bool isUserChanged { get; set; }
        public bool isNetworkChanged { get; set; }
        public bool requestsyncronization { get; set; }
        public bool forcerefreshnews { get; set; }
        /// <summary>
        /// The users of the networks are still to be read from the local store (once a session)
        /// </summary>
        public bool checkLocalNetworkUsers { get; set; }

        #endregion

        FileManager fManager = new FileManager();

        public GlobalSettings()
        {
            MessagesforUsers = new List<string>();
            isUserChanged = false;
            isNetworkChanged = false;
            requestsyncronization = false;
            forcerefreshnews = false;
            checkLocalNetworkUsers = true;
            try
            {
                SwUserName = AppResources.SwUserName;
                DeviceType = Device.RuntimePlatform;
            }
            catch (Exception)
            {
            }

            // Read before anything uses the addresses (WsCentral is built right after this).
            LoadGatewayConfiguration();

            // Replies of the cloud calls made here (GlobalSettings.Cloud.cs)
            App.EndOperation += Settings_EndOperation;
        }

        /// <summary>
        /// Reads the settings file; a setting missing from it keeps its current value.
        /// </summary>
        public void LoadGatewayConfiguration()
        {
            try
            {
                string text = ReadFile(SettingsFileName);
                if (text == "")
                    return;
                JObject stored = JObject.Parse(text);
                foreach (string name in StoredSettings)
                {
                    JToken value = stored[name];
                    PropertyInfo property = GetType().GetRuntimeProperty(name);
                    if (value != null && value.Type != JTokenType.Null && property != null)
                        property.SetValue(this, value.ToObject(property.PropertyType));
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the settings file with the current values. The mini gateway of the current
        /// network takes the gateway address too, so that reading the network's configuration
        /// again gives the same address.
        /// </summary>
        public void SaveGatewayConfiguration()
        {
            try
            {
                JObject stored = new JObject();
                foreach (string name in StoredSettings)
                {
                    object value = GetType().GetRuntimeProperty(name).GetValue(this);
                    stored[name] = value == null ? null : JToken.FromObject(value);
                }
                WriteFile(SettingsFileName, stored.ToString());
                SetGatewayAddressInCurrentNetwork();
            }
            catch (Exception)
            {
            }
        }

        void SetGatewayAddressInCurrentNetwork()
        {
            NetworkInfo network = App.CurrentConfiguration;
            if (network == null || network.IDNetwork == "")
                return;
            bool changed = false;
            foreach (LampDetails lamp in network.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                {
                    if (driver.BllSName.Contains("MGW") && lamp.DCHPIpAddress != IPAddressNewGateway)
                    {
                        lamp.DCHPIpAddress = IPAddressNewGateway;
                        changed = true;
                    }
                }
            }
            if (!changed)
                return;
            network.UpdateConfigurationString();
            WriteFile(ConfigurationFileName(network.IDNetwork), App.Compression.Zip(network.ConfigurationString));
            CheckIfRefreshcloud(network.IDNetwork);
        }

        #region Files

        /// <summary>
        /// Text of a file of the app's folder; "" when it does not exist or cannot be read.
        /// </summary>
        string ReadFile(string filename)
        {
            try
            {
                string text = fManager.LoadText(filename, FolderType.ApplicationData);
                return text ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes a file of the app's folder and returns when it is written, so that a read right
        /// after finds it. The write runs off the calling thread so that waiting cannot block it.
        /// </summary>
        void WriteFile(string filename, string text)
        {
            try
            {
                Task.Run(() => fManager.SaveTextAsync(text, FolderType.ApplicationData, filename, false)).Wait();
            }
            catch (Exception)
            {
            }
        }

        void DeleteFile(string filename)
        {
            try
            {
                if (fManager.FileExists(filename, FolderType.ApplicationData))
                    fManager.Deletefile(filename, FolderType.ApplicationData);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A name (user name, id) turned into a piece of file name.
        /// </summary>
        static string FileKey(string name)
        {
            if (string.IsNullOrEmpty(name))
                return "nouser";
            char[] chars = name.ToLowerInvariant().ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (!char.IsLetterOrDigit(chars[i]) && chars[i] != '@' && chars[i] != '.' && chars[i] != '-' && chars[i] != '_')
                    chars[i] = '_';
            }
            return new string(chars);
        }

        #endregion
    }
}
