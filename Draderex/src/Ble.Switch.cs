/*
 * Reads and writes the push-button registers of a switch at a mesh address and mirrors what it
 * reads into App.BllSwitch. Every register number comes from ButtonRegister. Every setter writes
 * with WriteRegister and then reads the same registers back, and success is judged only by that
 * read-back, because the write itself reports nothing. Model updates go through SwitchButton, so a
 * missing App.BllSwitch or an out-of-range button still lets a setter succeed without touching the
 * model. The readers return false as soon as one register goes unanswered.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace Draderex
{
    /// <summary>
    /// Push-button switches (PB3 and the buttons of a mini gateway): the button registers
    /// 800 + 20 b (b = button 0-4: +0 function, +1 destination, +2 long-push address, +3 long-push
    /// command, +4 + 2 c and +5 + 2 c the two parts of multi-click command c) and the input state
    /// register 790. Reads fill App.BllSwitch, which the switch pages show.
    /// </summary>
    public partial class Ble
    {
        private const int REG_BUTTON_INPUT_STATE = 790;
        private const int REG_BUTTONS = 800;
        /// <summary>
        /// Registers per button: button b starts at 800 + 20 b, so button 4 occupies 880 to 899.
        /// </summary>
        private const int BUTTON_REGISTERS = 20;
        /// <summary>
        /// Multi-click commands per button, each taking two registers (+4 to +13), so reading one
        /// button's table takes 10 registers.
        /// </summary>
        private const int TABLE_COMMANDS = 5;

        /// <summary>Register 790: 5 digits, not 0 once a button was pressed.</summary>
        public string strButtonInputState { get; set; }

        private void ResetSwitchValues()
        {
            strButtonInputState = "";
        }

        /// <summary>
        /// E.g. button 2, multi-click command 3 (Offset 4 + 2 × 3 = 10): 800 + 2 × 20 + 10 = 850.
        /// </summary>
        private static int ButtonRegister(int Button, int Offset)
        {
            return REG_BUTTONS + Button * BUTTON_REGISTERS + Offset;
        }

        private static SwitchBll.PushButton SwitchButton(int Button)
        {
            // Null when the model is missing or Button lies outside its array; callers treat that
            // as nothing to update, not as a failure.
            if (App.BllSwitch == null || Button < 0 || Button >= App.BllSwitch.Button.Length)
                return null;
            return App.BllSwitch.Button[Button];
        }

        /// <summary>Reads the input state (strButtonInputState) of the switch at Address.</summary>
        public async Task<bool> GetDeviceReadSwitchTapped(string Address)
        {
            try
            {
                string state = await ReadRegister(Address, REG_BUTTON_INPUT_STATE);
                // The property becomes "" when there is no answer, and the return value tells that
                // case apart from a register that answered.
                strButtonInputState = state ?? "";
                return state != null;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceReadSwitchTapped Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads function, destination and long-push address and command of every button of
        /// App.BllSwitch.
        /// </summary>
        public async Task<bool> GetDeviceReadSwitch(string Address)
        {
            try
            {
                if (App.BllSwitch == null)
                    return false;

                for (int b = 0; b < App.BllSwitch.Button.Length; b++)
                {
                    // Registers +0 to +3 of button b are read one by one; a single unanswered
                    // register ends the whole read with false, and the buttons before b stay
                    // updated.
                    string[] values = await ReadRegisters(Address, ButtonRegister(b, 0), 4);
                    if (values == null)
                        return false;

                    SwitchBll.PushButton button = App.BllSwitch.Button[b];
                    // Function and destination become plain numbers ("00002" → "2"), while the
                    // address and command keep their 5 raw characters, or "" when never written.
                    button.strButtonFunction = IntText(values[0]);
                    button.strButtonDestination = IntText(values[1]);
                    button.strButtonAddressLongPush = RawOrEmpty(values[2]);
                    button.strButtonCommandLongPush = RawOrEmpty(values[3]);
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceReadSwitch Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Reads the 5 multi-click commands of one button into its ButtonTableCommands.</summary>
        public async Task<bool> GetDeviceReadSwitchCommands(string Address, int Button)
        {
            try
            {
                SwitchBll.PushButton button = SwitchButton(Button);
                if (button == null)
                    return false;

                // The long-push address is read first, and the 10 table registers are read only
                // when it answered, so one missing answer skips the longer table read.
                string longPushAddress = await ReadRegister(Address, ButtonRegister(Button, 2));
                string[] values = longPushAddress == null ? null : await ReadRegisters(Address, ButtonRegister(Button, 4), 2 * TABLE_COMMANDS);
                if (values == null)
                    return false;

                button.strButtonAddressLongPush = RawOrEmpty(longPushAddress);
                // Bounded by both the command count and the table length, so a shorter
                // ButtonTableCommands array takes only its first commands.
                for (int c = 0; c < TABLE_COMMANDS && c < button.ButtonTableCommands.Length; c++)
                {
                    // Every command shares the button's long-push address; the two parts are
                    // stored as read, so a part never written stays 5 spaces.
                    button.ButtonTableCommands[c].strTableAddress = button.strButtonAddressLongPush;
                    button.ButtonTableCommands[c].strTableCommand_1 = values[2 * c];
                    button.ButtonTableCommands[c].strTableCommand_2 = values[2 * c + 1];
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - GetDeviceReadSwitchCommands Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Sets a button's function (ButtonFunction) and reads it back.</summary>
        public async Task<bool> SetSwitchFunction(string Address, int Function, int Button)
        {
            try
            {
                // WriteRegister clamps Function to 0-65535, so a value outside that range reads
                // back different and the call returns false; a blank or non-numeric read-back
                // becomes -1 and fails the check for any Function from 0 to 65535.
                await WriteRegister(Address, ButtonRegister(Button, 0), Function);
                string value = await ReadRegister(Address, ButtonRegister(Button, 0));
                if (value == null || IntValue(value, -1) != Function)
                    return false;

                SwitchBll.PushButton button = SwitchButton(Button);
                if (button != null)
                    button.strButtonFunction = IntText(value);
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SetSwitchFunction Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Sends a button to the whole network (Destination "FFFF") or to a group (its address
        /// "gggg") and reads the setting back.
        /// </summary>
        public async Task<bool> SetSwitchDestination(string Address, string Destination, int Button)
        {
            try
            {
                bool wholeNetwork = Destination == "FFFF";
                // E.g. Destination "AAAA" writes Group to +1 and "GAAAA" to +2; "FFFF" writes
                // WholeNetwork and "NFFFF".
                int destination = wholeNetwork ? (int)ButtonDestination.WholeNetwork : (int)ButtonDestination.Group;
                string longPushAddress = wholeNetwork ? "NFFFF" : "G" + Destination;

                await WriteRegister(Address, ButtonRegister(Button, 1), destination);
                await WriteRegister(Address, ButtonRegister(Button, 2), longPushAddress);

                // Both registers are read back. The address is compared through Fixed(…, 5)
                // because the WS write pads or cuts it to 5 characters, so a longer Destination is
                // judged by what was actually stored.
                string[] values = await ReadRegisters(Address, ButtonRegister(Button, 1), 2);
                if (values == null || IntValue(values[0], -1) != destination || values[1] != Fixed(longPushAddress, 5))
                    return false;

                SwitchBll.PushButton button = SwitchButton(Button);
                if (button != null)
                {
                    button.strButtonDestination = IntText(values[0]);
                    button.strButtonAddressLongPush = values[1];
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SetSwitchDestination Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>A new switch: every button to the whole network.</summary>
        public async Task<bool> SetSwitchDestinationDefault(string Address)
        {
            // Three buttons are assumed when no switch model is loaded.
            int buttons = App.BllSwitch != null ? App.BllSwitch.Button.Length : 3;
            bool result = true;
            for (int b = 0; b < buttons; b++)
            {
                // A failing button does not stop the loop: the remaining buttons are still set,
                // and the result only reports that at least one failed.
                if (!await SetSwitchDestination(Address, "FFFF", b))
                    result = false;
            }
            return result;
        }

        /// <summary>
        /// Writes multi-click command Command of a button (two 5-character parts, e.g. "GS003" and
        /// 5 spaces, "WI106" and "00500", "WF100" and "0    ") and reads it back.
        /// </summary>
        public async Task<bool> SetSwitchCommand(string Address, int Button, int Command, string Command_1, string Command_2)
        {
            try
            {
                // E.g. Button 1, Command 2: 800 + 20 + 4 + 2 × 2 = 828 for the first part and 829
                // for the second.
                int register = ButtonRegister(Button, 4 + 2 * Command);
                await WriteRegister(Address, register, Command_1);
                await WriteRegister(Address, register + 1, Command_2);

                string[] values = await ReadRegisters(Address, register, 2);
                // The parts are compared padded or cut to 5 characters, matching what
                // WriteRegister stored.
                if (values == null || values[0] != Fixed(Command_1, 5) || values[1] != Fixed(Command_2, 5))
                    return false;

                SwitchBll.PushButton button = SwitchButton(Button);
                // The model is updated only when Command lies within the button's table; the
                // device write happens either way.
                if (button != null && Command >= 0 && Command < button.ButtonTableCommands.Length)
                {
                    button.ButtonTableCommands[Command].strTableCommand_1 = values[0];
                    button.ButtonTableCommands[Command].strTableCommand_2 = values[1];
                }
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SetSwitchCommand Exception: " + ex.Message);
                return false;
            }
        }
    }
}
