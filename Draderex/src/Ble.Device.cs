using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// Identity and settings of a node: the find operation, the connection check, the network
    /// identity given when a device is added, the output type, power-on level and sensors.
    /// </summary>
    public partial class Ble
    {
        private const int REG_FW_VERSION = 1;
        private const int REG_MESH_VERSION = 2;
        private const int REG_MESH_BOOT = 3;
        private const int REG_BRAND = 4;            // and 5
        private const int REG_MODEL = 6;            // and 7
        private const int REG_ADDRESS = 11;
        private const int REG_UNIT = 12;
        private const int REG_PASSWORD = 100;       // and 101
        private const int REG_TYPE = 107;
        private const int REG_DALI_FUNCTION = 108;
        private const int REG_POWER_ON_LEVEL = 109;
        private const int REG_PUSH_MODE = 120;
        private const int REG_PUSH_DESTINATION = 121;
        private const int REG_PIR_SENSOR = 500;
        private const int REG_PIR_MODE = 501;
        private const int REG_PIR_TIME = 503;
        private const int REG_LIGHT_SENSOR_MODE = 560;
        private const int REG_LIGHT_SENSOR_THRESHOLD = 561;

        #region -----Read-back values-----

        public string strFwVer { get; set; }
        public string strMeshVer { get; set; }
        public string strMeshBoot { get; set; }
        public string strBrand { get; set; }
        public string strModel { get; set; }
        public string strType { get; set; }
        public string strDaliFunction { get; set; }
        public string strSensor { get; set; }
        public string strSensorMode { get; set; }
        public string strSensorTime { get; set; }
        public string strPowerOnLevel { get; set; }
        public string strPushMode { get; set; }
        public string strPushDestination { get; set; }
        public string strAddress { get; set; }
        public string strPassword { get; set; }
        public string strIdUnit { get; set; }
        public string strLightSensorMode { get; set; }
        public string strLightSensorThreshold { get; set; }

        /// <summary>Clears every read-back string to "" ("" = no answer) before a read.</summary>
        public void ResetFindValues()
        {
            strFwVer = strMeshVer = strMeshBoot = strBrand = strModel = strType = strDaliFunction = "";
            strSensor = strSensorMode = strSensorTime = strPowerOnLevel = strPushMode = strPushDestination = "";
            strAddress = strPassword = strIdUnit = strLightSensorMode = strLightSensorThreshold = "";
            ResetGatewayValues();
            ResetSwitchValues();
            ResetDaliValues();
            ResetPowerOnTxValues();
            ResetEnOceanValues();
            strIDGroup = "";
        }

        #endregion

        #region -----Connection check-----

        /// <summary>Probes the connected node: firmware version and address.</summary>
        public Task<bool> GetDeviceCheckConnection()
        {
            return GetDeviceCheckConnection(CONNECTED_NODE);
        }

        /// <summary>
        /// Probes the node at Address through the link: true when it answered; strFwVer and
        /// strAddress hold what it reported.
        /// </summary>
        public async Task<bool> GetDeviceCheckConnection(string Address)
        {
            try
            {
                string fw = await ReadRegister(Address, REG_FW_VERSION);
                if (fw == null)
                    return false;
                strFwVer = IntText(fw);

                string address = await ReadRegister(Address, REG_ADDRESS);
                if (address == null)
                    return false;
                strAddress = address.Trim();
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceCheckConnection Exception: " + ex.Message);
                return false;
            }
        }

        #endregion

        #region -----Find operation-----

        /// <summary>
        /// Reads what the device page shows: firmware, mesh version and boot, brand and model
        /// (10 characters each, as the device holds them), output type, the DALI function of a
        /// DALI interface, the PIR sensor (its register exists from firmware 110; older devices
        /// are taken as the catalog says, DefaultPir), power-on level and push-button settings.
        /// True when the node answered the identity reads.
        /// </summary>
        public async Task<bool> GetDeviceFindOperation(string Address, bool IsDali, bool DefaultPir)
        {
            try
            {
                string fw = await ReadRegister(Address, REG_FW_VERSION);
                string meshVer = fw == null ? null : await ReadRegister(Address, REG_MESH_VERSION);
                string meshBoot = meshVer == null ? null : await ReadRegister(Address, REG_MESH_BOOT);
                string brand1 = meshBoot == null ? null : await ReadRegister(Address, REG_BRAND);
                string brand2 = brand1 == null ? null : await ReadRegister(Address, REG_BRAND + 1);
                string model1 = brand2 == null ? null : await ReadRegister(Address, REG_MODEL);
                string model2 = model1 == null ? null : await ReadRegister(Address, REG_MODEL + 1);
                string type = model2 == null ? null : await ReadRegister(Address, REG_TYPE);
                if (type == null)
                    return false;

                strFwVer = IntText(fw);
                strMeshVer = RawOrEmpty(meshVer).Trim();
                strMeshBoot = RawOrEmpty(meshBoot).Trim();
                strBrand = IsBlank(brand1 + brand2) ? "" : brand1 + brand2;
                strModel = IsBlank(model1 + model2) ? "" : model1 + model2;
                strType = IntText(type);

                if (IsDali)
                {
                    string daliFunction = await ReadRegister(Address, REG_DALI_FUNCTION);
                    if (daliFunction == null)
                        return false;
                    strDaliFunction = IntText(daliFunction);
                }

                string sensor = await ReadRegister(Address, REG_PIR_SENSOR);
                if (sensor == null)
                    return false;
                if (IsBlank(sensor))
                    strSensor = DefaultPir ? "1" : "0";
                else
                    strSensor = IntText(sensor);

                if (strSensor == "1")
                {
                    string mode = await ReadRegister(Address, REG_PIR_MODE);
                    string time = mode == null ? null : await ReadRegister(Address, REG_PIR_TIME);
                    if (time == null)
                        return false;
                    strSensorMode = IsBlank(mode) ? "0" : IntText(mode);
                    strSensorTime = IsBlank(time) ? "10" : IntText(time);
                }

                string powerOnLevel = await ReadRegister(Address, REG_POWER_ON_LEVEL);
                string pushMode = powerOnLevel == null ? null : await ReadRegister(Address, REG_PUSH_MODE);
                string pushDestination = pushMode == null ? null : await ReadRegister(Address, REG_PUSH_DESTINATION);
                if (pushDestination == null)
                    return false;
                strPowerOnLevel = RawOrEmpty(powerOnLevel);
                strPushMode = IntText(pushMode);
                strPushDestination = RawOrEmpty(pushDestination);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceFindOperation Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Re-reads the output type (strType) and, when set, the DALI function.</summary>
        public async Task<bool> GetDeviceCheckTypeSetting(string Address)
        {
            try
            {
                string type = await ReadRegister(Address, REG_TYPE);
                if (type == null)
                    return false;
                strType = IntText(type);

                string daliFunction = await ReadRegister(Address, REG_DALI_FUNCTION);
                strDaliFunction = IntText(daliFunction);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceCheckTypeSetting Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Re-reads the power-on level (strPowerOnLevel, 5 digits).</summary>
        public async Task<bool> GetDeviceCheckPowerOnLevelSetting(string Address)
        {
            try
            {
                string level = await ReadRegister(Address, REG_POWER_ON_LEVEL);
                if (level == null)
                    return false;
                strPowerOnLevel = RawOrEmpty(level);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceCheckPowerOnLevelSetting Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Daylight sensor mode (0-2) and threshold in lux.</summary>
        public async Task<bool> GetDeviceLightSensorValues(string Address)
        {
            try
            {
                string mode = await ReadRegister(Address, REG_LIGHT_SENSOR_MODE);
                string threshold = mode == null ? null : await ReadRegister(Address, REG_LIGHT_SENSOR_THRESHOLD);
                if (threshold == null)
                    return false;
                strLightSensorMode = IntText(mode);
                strLightSensorThreshold = IntText(threshold);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceLightSensorValues Exception: " + ex.Message);
                return false;
            }
        }

        #endregion

        #region -----Network identity-----

        /// <summary>
        /// Gives the connected device its network identity: the 16 keys of the current network
        /// (SNK), so it joins the network's mesh, and its name prefix (SNM, "BLL*xxx "). The
        /// address, password and unit were sent before (SID, WS100/WS101, SIU); they are read back
        /// into strAddress, strPassword and strIdUnit. True when every step was confirmed and the
        /// device holds NewAddress, NewPassword and UnitId (gateways and switches have no unit).
        /// </summary>
        public async Task<bool> SetDeviceKey(string SNamePrefix, string NewAddress, string NewPassword, string UnitId, bool IsGwType, bool Enabled)
        {
            try
            {
                if (!Enabled || ConnectedDevice == null)
                    return false;

                BllNetworkDetails network = App.CurrentConfiguration?.AppBllNetworkDetails;
                if (network == null)
                    return false;

                string[] keys =
                {
                    network.BllKey_1, network.BllKey_2, network.BllKey_3, network.BllKey_4,
                    network.BllKey_5, network.BllKey_6, network.BllKey_7, network.BllKey_8,
                    network.BllKey_9, network.BllKey_10, network.BllKey_11, network.BllKey_12,
                    network.BllKey_13, network.BllKey_14, network.BllKey_15, network.BllKey_16
                };

                bool confirmed = true;
                for (int i = 0; i < keys.Length && confirmed; i++)
                {
                    string reply = await RequestAsync("SNK " + (i + 1).ToString("D2") + Fixed(keys[i], 16) + "\r", line => line.StartsWith("SNK "), REPLY_TIMEOUT_LOCAL);
                    confirmed = reply == "SNK OK";
                }

                if (confirmed)
                    confirmed = await SetName(SNamePrefix);

                string address = await ReadRegister(CONNECTED_NODE, REG_ADDRESS);
                string unit = address == null ? null : await ReadRegister(CONNECTED_NODE, REG_UNIT);
                string password1 = unit == null ? null : await ReadRegister(CONNECTED_NODE, REG_PASSWORD);
                string password2 = password1 == null ? null : await ReadRegister(CONNECTED_NODE, REG_PASSWORD + 1);
                if (password2 == null)
                    return false;

                strAddress = address.Trim();
                strIdUnit = unit.Trim();
                strPassword = password1 + password2;

                return confirmed &&
                    strAddress == NewAddress &&
                    strPassword == NewPassword &&
                    (IsGwType || strIdUnit == (UnitId ?? ""));
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SetDeviceKey Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Renames the connected device (SName prefix, e.g. the factory "BLL LV4 " after a reset)
        /// and, when ResetDestination, puts its push-button destination back to the default.
        /// </summary>
        public async Task<bool> SetDeviceSNameAndDestination(string SNamePrefix, bool ResetDestination)
        {
            try
            {
                if (ConnectedDevice == null)
                    return false;

                if (!await SetName(SNamePrefix))
                    return false;

                if (ResetDestination)
                {
                    // Option 1 is 00001, except with firmware 110 where it is 00000.
                    string fw = await ReadRegister(CONNECTED_NODE, REG_FW_VERSION);
                    await WriteRegister(CONNECTED_NODE, REG_PUSH_DESTINATION, IntText(fw) == "110" ? 0 : 1);
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SetDeviceSNameAndDestination Exception: " + ex.Message);
                return false;
            }
        }

        private async Task<bool> SetName(string SNamePrefix)
        {
            string reply = await RequestAsync("SNM " + Fixed(SNamePrefix, 8) + "\r", line => line.StartsWith("SNM "), REPLY_TIMEOUT_LOCAL);
            return reply == "SNM OK";
        }

        #endregion
    }
}
