/*
 * Reads a gateway node's network state, IPv4 address and stored Wi-Fi credentials into public
 * string properties that callers read once a method returns. Each Get method reads registers of
 * the node at Address through ReadRegister or ReadRegisters. It returns false when a read goes
 * unanswered (null) or throws, and true once the values are written. Register 491 has two readers
 * that fill different properties. ResetGatewayValues, called from ResetFindValues, clears every
 * property here to "" before a new round of reads.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// The mini gateway (MGW): its Wi-Fi network (registers 900-906 SSID, 910-922 password, 5
    /// characters each), the network action/state registers 491 and 492 and its IPv4 address
    /// (493-496).
    /// </summary>
    public partial class Ble
    {
        private const int REG_GW_NETWORK_STATE = 491;
        private const int REG_GW_REMOTE_STATE = 492;
        /// <summary>
        /// The four address parts sit in consecutive registers, so register 493 + i holds part i +
        /// 1, from 493 for the first to 496 for the fourth.
        /// </summary>
        private const int REG_GW_IPV4 = 493;        // to 496
        /// <summary>
        /// At 5 characters per register, the 7 SSID registers hold at most 35 characters and the 13
        /// password registers (910-922) at most 65.
        /// </summary>
        private const int REG_WIFI_SSID = 900;      // to 906
        private const int REG_WIFI_PASSWORD = 910;  // to 922

        /// <summary>Register 491 as read after a network action was written (e.g. "00002").</summary>
        public string strStatusConfigGwNetwork { get; set; }
        /// <summary>Register 491: 1, 2, 5 in progress, 0 connected, 3 Wi-Fi failed, 4 timeout.</summary>
        public string strMiniGwState491 { get; set; }
        /// <summary>Register 492: state of the remote access (ZeroTier) request.</summary>
        public string strMiniGwState492 { get; set; }
        public string strIpV4AddressPart1 { get; set; }
        public string strIpV4AddressPart2 { get; set; }
        public string strIpV4AddressPart3 { get; set; }
        public string strIpV4AddressPart4 { get; set; }

        // The Wi-Fi SSID and password as the gateway holds them, in the 5-character chunks the
        // device page writes (WS900-WS906, WS910-WS922).
        public string strWiFiSSID1 { get; set; }
        public string strWiFiSSID2 { get; set; }
        public string strWiFiSSID3 { get; set; }
        public string strWiFiSSID4 { get; set; }
        public string strWiFiSSID5 { get; set; }
        public string strWiFiSSID6 { get; set; }
        public string strWiFiSSID7 { get; set; }
        public string strWiFiPsw1 { get; set; }
        public string strWiFiPsw2 { get; set; }
        public string strWiFiPsw3 { get; set; }
        public string strWiFiPsw4 { get; set; }
        public string strWiFiPsw5 { get; set; }
        public string strWiFiPsw6 { get; set; }
        public string strWiFiPsw7 { get; set; }
        public string strWiFiPsw8 { get; set; }
        public string strWiFiPsw9 { get; set; }
        public string strWiFiPsw10 { get; set; }
        public string strWiFiPsw11 { get; set; }
        public string strWiFiPsw12 { get; set; }
        public string strWiFiPsw13 { get; set; }

        /// <summary>
        /// This leaves "" (no answer) in every property, so a read that fails later shows nothing
        /// rather than values left from another device.
        /// </summary>
        private void ResetGatewayValues()
        {
            strStatusConfigGwNetwork = strMiniGwState491 = strMiniGwState492 = "";
            strIpV4AddressPart1 = strIpV4AddressPart2 = strIpV4AddressPart3 = strIpV4AddressPart4 = "";
            strWiFiSSID1 = strWiFiSSID2 = strWiFiSSID3 = strWiFiSSID4 = strWiFiSSID5 = strWiFiSSID6 = strWiFiSSID7 = "";
            strWiFiPsw1 = strWiFiPsw2 = strWiFiPsw3 = strWiFiPsw4 = strWiFiPsw5 = strWiFiPsw6 = strWiFiPsw7 = "";
            strWiFiPsw8 = strWiFiPsw9 = strWiFiPsw10 = strWiFiPsw11 = strWiFiPsw12 = strWiFiPsw13 = "";
        }

        /// <summary>Reads register 491 into strStatusConfigGwNetwork.</summary>
        public async Task<bool> GetStatusConfigGwNetwork(string Address)
        {
            try
            {
                string state = await ReadRegister(Address, REG_GW_NETWORK_STATE);
                // The assignment comes before the null check, so an unanswered read still
                // overwrites the previous status with RawOrEmpty's result while the method returns
                // false.
                strStatusConfigGwNetwork = RawOrEmpty(state);
                return state != null;
            }
            catch (Exception ex)
            {
                // Debug.WriteLine writes only in builds with DEBUG defined; otherwise the
                // exception is dropped and the caller sees only false.
                Debug.WriteLine("BLE - GetStatusConfigGwNetwork Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads register 491 into strMiniGwState491 (5 digits, 5 spaces when never set).</summary>
        public async Task<bool> GetMiniGwReadState491(string Address)
        {
            try
            {
                string state = await ReadRegister(Address, REG_GW_NETWORK_STATE);
                // The reply is kept as read, without RawOrEmpty or IntText, so padding such as the
                // spaces of an unset register is still there when the caller compares it. An
                // unanswered read stores "".
                strMiniGwState491 = state ?? "";
                return state != null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetMiniGwReadState491 Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads register 492 into strMiniGwState492 (5 digits, 5 spaces when never set).</summary>
        public async Task<bool> GetMiniGwReadState492(string Address)
        {
            try
            {
                string state = await ReadRegister(Address, REG_GW_REMOTE_STATE);
                // This is handled the same way as register 491: raw text on success and "" when
                // unanswered, with the return value telling the two apart.
                strMiniGwState492 = state ?? "";
                return state != null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetMiniGwReadState492 Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>The gateway's IPv4 address, one decimal part each; "" when it has none.</summary>
        public async Task<bool> GetMiniGatewayIPV4Address(string Address)
        {
            try
            {
                string[] parts = new string[4];
                for (int i = 0; i < parts.Length; i++)
                {
                    // One register is read per pass; for example, i = 2 reads 495, the third part.
                    // The first unanswered read returns before any property is assigned, so the
                    // four parts are updated together or not at all.
                    parts[i] = await ReadRegister(Address, REG_GW_IPV4 + i);
                    if (parts[i] == null)
                        return false;
                }
                strIpV4AddressPart1 = IntText(parts[0]);
                strIpV4AddressPart2 = IntText(parts[1]);
                strIpV4AddressPart3 = IntText(parts[2]);
                strIpV4AddressPart4 = IntText(parts[3]);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetMiniGatewayIPV4Address Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads the SSID chunks into strWiFiSSID1-7.</summary>
        public async Task<bool> GetMiniGwWiFiSSID(string Address)
        {
            try
            {
                // Registers 900 to 906 are fetched in one call. Indexing chunks[0] to chunks[6]
                // relies on ReadRegisters returning exactly Count values whenever it does not
                // return null.
                string[] chunks = await ReadRegisters(Address, REG_WIFI_SSID, 7);
                if (chunks == null)
                    return false;
                // The chunks are stored as read, without trimming, and each property matches one
                // register: strWiFiSSID1 holds 900 and strWiFiSSID7 holds 906.
                strWiFiSSID1 = chunks[0]; strWiFiSSID2 = chunks[1]; strWiFiSSID3 = chunks[2]; strWiFiSSID4 = chunks[3];
                strWiFiSSID5 = chunks[4]; strWiFiSSID6 = chunks[5]; strWiFiSSID7 = chunks[6];
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetMiniGwWiFiSSID Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads the password chunks into strWiFiPsw1-13.</summary>
        public async Task<bool> GetMiniGwWiFiPassword(string Address)
        {
            try
            {
                // Thirteen registers starting at 910 end at 922. As with the SSID, a null reply
                // leaves all thirteen properties unchanged.
                string[] chunks = await ReadRegisters(Address, REG_WIFI_PASSWORD, 13);
                if (chunks == null)
                    return false;
                strWiFiPsw1 = chunks[0]; strWiFiPsw2 = chunks[1]; strWiFiPsw3 = chunks[2]; strWiFiPsw4 = chunks[3];
                strWiFiPsw5 = chunks[4]; strWiFiPsw6 = chunks[5]; strWiFiPsw7 = chunks[6]; strWiFiPsw8 = chunks[7];
                strWiFiPsw9 = chunks[8]; strWiFiPsw10 = chunks[9]; strWiFiPsw11 = chunks[10]; strWiFiPsw12 = chunks[11];
                strWiFiPsw13 = chunks[12];
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetMiniGwWiFiPassword Exception: " + ex.Message);
                return false;
            }
        }
    }
}
