using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// The command a device sends to others when it powers up: delay (register 102), command
    /// (112), value (113) and destination (111), read back as the device holds them.
    /// </summary>
    public partial class Ble
    {
        private const int REG_POWER_ON_TX_DELAY = 102;
        private const int REG_POWER_ON_TX_DESTINATION = 111;
        private const int REG_POWER_ON_TX_COMMAND = 112;
        private const int REG_POWER_ON_TX_VALUE = 113;

        /// <summary>Register 102: delay in seconds, 5 digits (65535 = off).</summary>
        public string strPowerOnTxCommandTime { get; set; }
        /// <summary>Register 112: "WF100", "WI106" or "GS" + scene.</summary>
        public string strPowerOnTxCommandEffect1 { get; set; }
        /// <summary>Register 113: "1    ", "0    ", a dimmer level or 5 spaces.</summary>
        public string strPowerOnTxCommandEffect2 { get; set; }
        /// <summary>Register 111: "N" + node address or "G" + group address.</summary>
        public string strPowerOnTxCommandDestination { get; set; }

        private void ResetPowerOnTxValues()
        {
            strPowerOnTxCommandTime = strPowerOnTxCommandEffect1 = strPowerOnTxCommandEffect2 = strPowerOnTxCommandDestination = "";
        }

        public async Task GetDelayTimePowerOnTxCommandFindOperation(string Address)
        {
            strPowerOnTxCommandTime = await ReadPowerOnTx(Address, REG_POWER_ON_TX_DELAY);
        }

        public async Task GetEffect1PowerOnTxCommandFindOperation(string Address)
        {
            strPowerOnTxCommandEffect1 = await ReadPowerOnTx(Address, REG_POWER_ON_TX_COMMAND);
        }

        public async Task GetEffect2PowerOnTxCommandFindOperation(string Address)
        {
            strPowerOnTxCommandEffect2 = await ReadPowerOnTx(Address, REG_POWER_ON_TX_VALUE);
        }

        public async Task GetDestinationPowerOnTxCommandFindOperation(string Address)
        {
            strPowerOnTxCommandDestination = await ReadPowerOnTx(Address, REG_POWER_ON_TX_DESTINATION);
        }

        /// <summary>The register as held (5 spaces when never written), "" when unanswered.</summary>
        private async Task<string> ReadPowerOnTx(string Address, int Register)
        {
            try
            {
                return await ReadRegister(Address, Register) ?? "";
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - ReadPowerOnTx Exception: " + ex.Message);
                return "";
            }
        }
    }
}
