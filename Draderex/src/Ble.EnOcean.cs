using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// EnOcean switches paired with a device: configuration registers 640 (on/off), 641 (mode),
    /// 124 (destination), 642-645 (the four buttons), and the keys kept in the connected
    /// device's slots (SKE / RKE).
    /// </summary>
    public partial class Ble
    {
        private const int REG_ENOCEAN_DESTINATION = 124;
        private const int REG_ENOCEAN_STATUS = 640;
        private const int REG_ENOCEAN_MODE = 641;
        private const int REG_ENOCEAN_BUTTONS = 642;    // to 645

        public string strEnOceanStatus { get; set; }
        public string strEnOceanMode { get; set; }
        public string strEnOceanDestination { get; set; }
        /// <summary>The destination as shown in the failure message (same register as strEnOceanDestination).</summary>
        public string strDestination { get; set; }
        public string strEnOceanButton1Status { get; set; }
        public string strEnOceanButton2Status { get; set; }
        public string strEnOceanButton3Status { get; set; }
        public string strEnOceanButton4Status { get; set; }
        /// <summary>The answer to RKE: "RKE" + the key text of the slot.</summary>
        public string strEnOceanKey { get; set; }

        private void ResetEnOceanValues()
        {
            strEnOceanStatus = strEnOceanMode = strEnOceanDestination = strDestination = "";
            strEnOceanButton1Status = strEnOceanButton2Status = strEnOceanButton3Status = strEnOceanButton4Status = "";
            strEnOceanKey = "";
        }

        /// <summary>On/off, mode and destination, 5 digits each.</summary>
        public async Task<bool> GetEnOceanConfiguration(string Address)
        {
            try
            {
                string status = await ReadRegister(Address, REG_ENOCEAN_STATUS);
                string mode = status == null ? null : await ReadRegister(Address, REG_ENOCEAN_MODE);
                string destination = mode == null ? null : await ReadRegister(Address, REG_ENOCEAN_DESTINATION);
                if (destination == null)
                    return false;

                strEnOceanStatus = RawOrEmpty(status);
                strEnOceanMode = RawOrEmpty(mode);
                strEnOceanDestination = strDestination = RawOrEmpty(destination);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetEnOceanConfiguration Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>What each of the four buttons does (mode 2), 5 digits each.</summary>
        public async Task<bool> GetEnOceanButtonsStatus(string Address)
        {
            try
            {
                string[] buttons = await ReadRegisters(Address, REG_ENOCEAN_BUTTONS, 4);
                if (buttons == null)
                    return false;

                strEnOceanButton1Status = RawOrEmpty(buttons[0]);
                strEnOceanButton2Status = RawOrEmpty(buttons[1]);
                strEnOceanButton3Status = RawOrEmpty(buttons[2]);
                strEnOceanButton4Status = RawOrEmpty(buttons[3]);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetEnOceanButtonsStatus Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Stores a key in the connected device. Fields: "S", "K", "E", the slot, then the key in
        /// 2-character groups; sent as one text "SKE" + slot + key.
        /// </summary>
        public async Task SendCommandEnOceanKey(string[] Fields, bool Enabled)
        {
            try
            {
                if (Fields == null)
                    return;

                await SendCommand(string.Concat(Fields) + "\r", Enabled);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SendCommandEnOceanKey Exception: " + ex.Message);
            }
        }

        /// <summary>Reads a key slot of the connected device ("RKE" + slot) into strEnOceanKey.</summary>
        public async Task<bool> GetEnOceanKey(string Command)
        {
            try
            {
                string reply = await RequestAsync(Command + "\r", line => line.StartsWith("RKE"), REPLY_TIMEOUT_LOCAL);
                if (reply == null || !reply.StartsWith("RKE"))
                    return false;
                strEnOceanKey = reply;
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetEnOceanKey Exception: " + ex.Message);
                return false;
            }
        }
    }
}
