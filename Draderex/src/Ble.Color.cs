using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// Output levels: the colour writes of the lamp pages (registers 106 white 0-1000 and
    /// 114-116 red, green, blue) and their read-back, and the group slots of a node.
    /// </summary>
    public partial class Ble
    {
        private const int FLAG_OUTPUT = 100;
        private const int REG_GROUPS = 105;
        private const int REG_WHITE = 106;
        private const int REG_RED = 114;
        private const int REG_GREEN = 115;
        private const int REG_BLUE = 116;

        /// <summary>Output on (1) or off (0) as read by GetDeviceReadColor; -1 unknown.</summary>
        public int Output { get; set; }
        public int RedValue { get; set; }
        public int GreenValue { get; set; }
        public int BlueValue { get; set; }
        /// <summary>White on the 0-255 scale of the colour controls.</summary>
        public int WhiteValue { get; set; }
        /// <summary>White / dimmer level 0-1000 as the node holds it.</summary>
        public int BllWhiteValue { get; set; }

        /// <summary>The node's 4 group slots ("0" = empty), from GetIDGroup.</summary>
        public string strIDGroup { get; set; }

        public void ResetColorValues()
        {
            Output = RedValue = GreenValue = BlueValue = WhiteValue = BllWhiteValue = -1;
        }

        /// <summary>
        /// Writes the levels of one driver. RGB/RGBW values are 0-255 (white included);
        /// with IsTw the white is the intensity 0-1000, red/green the two channels and blue the
        /// colour temperature 0-1000; with IsWhiteOnly only the white level 0-1000 is written.
        /// </summary>
        public async void CmdWriteColor(string Address, int White, int Red, int Green, int Blue, bool IsTw, bool IsWhiteOnly = false)
        {
            await WriteColor("SMS LN" + Address, White, Red, Green, Blue, IsTw, IsWhiteOnly);
        }

        /// <summary>
        /// As above, for the circadian page: with IsGroup the levels go to the group
        /// DestinationAddress instead of the driver.
        /// </summary>
        public async void CmdWriteColor(string Address, int White, int Red, int Green, int Blue, string DestinationAddress, bool IsGroup, bool IsTw, bool IsWhiteOnly)
        {
            if (IsGroup && !string.IsNullOrEmpty(DestinationAddress))
                await WriteColor("SMS LG" + DestinationAddress, White, Red, Green, Blue, IsTw, IsWhiteOnly);
            else
                await WriteColor("SMS LN" + Address, White, Red, Green, Blue, IsTw, IsWhiteOnly);
        }

        /// <summary>
        /// Writes the levels to every node of a group (GroupAddress "gggg"). CommandType names the
        /// kind of driver the page means ("a" white, "b" direct, "c" indirect, or the drivers'
        /// type); every node of the group applies the same levels.
        /// </summary>
        public async void CmdWriteGroupColor(string GroupAddress, string CommandType, int White, int Red, int Green, int Blue, bool IsTw = false, bool IsGroup = true, bool IsWhiteOnly = false)
        {
            await WriteColor((IsGroup ? "SMS LG" : "SMS LN") + GroupAddress, White, Red, Green, Blue, IsTw, IsWhiteOnly);
        }

        private async Task WriteColor(string Target, int White, int Red, int Green, int Blue, bool IsTw, bool IsWhiteOnly)
        {
            try
            {
                // The white register always holds 0-1000; RGB/RGBW pages give it on 0-255.
                int white = (IsTw || IsWhiteOnly) ? White : White * 1000 / 255;
                await SendCommand(Target + "WI" + REG_WHITE.ToString("D3") + Level(white));
                if (!IsWhiteOnly)
                {
                    await SendCommand(Target + "WI" + REG_RED.ToString("D3") + Level(Red));
                    await SendCommand(Target + "WI" + REG_GREEN.ToString("D3") + Level(Green));
                    await SendCommand(Target + "WI" + REG_BLUE.ToString("D3") + Level(Blue));
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - WriteColor Exception: " + ex.Message);
            }
        }

        private static string Level(int Value)
        {
            return Math.Max(0, Math.Min(65535, Value)).ToString("D5");
        }

        /// <summary>
        /// Reads the output state and levels of one driver into Output, BllWhiteValue,
        /// WhiteValue, RedValue, GreenValue and BlueValue.
        /// </summary>
        public async Task<bool> GetDeviceReadColor(string Address)
        {
            try
            {
                string output = await ReadFlag(Address, FLAG_OUTPUT);
                string white = output == null ? null : await ReadRegister(Address, REG_WHITE);
                string red = white == null ? null : await ReadRegister(Address, REG_RED);
                string green = red == null ? null : await ReadRegister(Address, REG_GREEN);
                string blue = green == null ? null : await ReadRegister(Address, REG_BLUE);
                if (blue == null)
                    return false;

                Output = IntValue(output, 0);
                BllWhiteValue = IntValue(white, 0);
                WhiteValue = BllWhiteValue * 255 / 1000;
                RedValue = IntValue(red, 0);
                GreenValue = IntValue(green, 0);
                BlueValue = IntValue(blue, 0);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceReadColor Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads the node's 4 group slots into strIDGroup.</summary>
        public async Task<bool> GetIDGroup(string Address)
        {
            try
            {
                string groups = await ReadRegister(Address, REG_GROUPS);
                if (groups == null)
                    return false;
                strIDGroup = IsBlank(groups) ? "" : groups.Substring(0, 4);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetIDGroup Exception: " + ex.Message);
                return false;
            }
        }
    }
}
