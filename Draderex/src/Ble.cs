/*
 * Ble: the app's Bluetooth LE layer (App.Bluetooth), over Plugin.BLE.
 *
 * The phone connects to one BLL node at a time. The node's service has one write characteristic
 * and one notify characteristic. Every command is one ASCII text written to the write
 * characteristic; every answer is one text notified back (trailing CR/LF ignored). Commands the
 * pages build themselves go through SendCommand unchanged; the structured calls below build the
 * same commands.
 *
 * COMMANDS TO THE CONNECTED NODE (CR-terminated)                   REPLY
 *   PSW <password 10 chars>     authenticate the link with the node PSW OK | PSW KO
 *                               password (factory "0000000000") or the proximity-reset password;
 *                               until PSW OK every other command is answered ERR PSW, not run
 *   SID <addr 4 hex>            set the node address                SID OK
 *   SIU <unit 4 hex>            set the unit address (multi-driver) SIU OK
 *   SNM <prefix 8 chars>        set the advertised name: prefix +   SNM OK
 *                               MAC, e.g. "BLL*LV4 " + "AA:BB:CC:DD:EE:FF"
 *   SNK <nn 2 digits><key 16>   set network key nn (01..16); nodes  SNK OK
 *                               with the same 16 keys form a mesh
 *   RST                         factory reset, then the link drops  RST OK
 *                               (address 0000, no unit, password "0000000000", keys and group
 *                               slots cleared; the name stays until SNM gives the factory one)
 *   SKE<slot><key hex text>     store EnOcean key in slot 1..3      SKE OK
 *   RKE<slot>                   read EnOcean key of slot 1..3       RKE<key hex text> (RKE alone when empty)
 *   anything else                                                   ERR CMD
 *
 * MESH COMMANDS (no CR): "SMS L" + scope + address 4 + payload, relayed by the connected node to
 * every node of its mesh that the address selects, itself included:
 *   scope N: node address (FFFF = every node; 0000 = the connected node itself, which is how a
 *            factory node, address 0000, is reached: it takes no part in the mesh);
 *   scope U: unit address (SIU); scope G: group gggg = a group slot char repeated 4 times, the
 *            nodes having that char in one of their 4 group slots (register 105; FFFF = all).
 *   Payloads (no reply unless stated):
 *   WI<reg 3><value 5 digits>   write a register (the value is the rest of the payload)
 *   WS<reg 3><value 5 chars>    write a register
 *   WF<reg 3><0|1>              write a flag (F100 = output off/on)
 *   GS<nnn>                     recall static scene nnn: 106 = its W, 114-116 = its R/G/B
 *                               x 255 / 1000 (65535 = leave as is), output on
 *   FON / FOF                   identify (blink) on / off
 *   RESET!                      factory reset, as RST
 *   DA... / DC...               DALI bus commands of a DALI interface (DAa<NN> select driver,
 *                               DCa<NN><cmd> command to driver NN)
 *   RR<reg 3>                   read a register: every addressed node answers
 *                                 VAL <its addr 4> R<reg 3> <value 5 chars>   e.g. "VAL 0005 R001 00186"
 *   RF<reg 3>                   read a flag: VAL <addr 4> F<reg 3> <0|1>
 *
 * REGISTERS: 5 characters each, numbers as 5 decimal digits, never written = 5 spaces.
 *   001 firmware version   002 mesh version   003 mesh boot   004-005 brand (10 chars)
 *   006-007 model (10 chars)   011 node address (4 hex + space)   012 unit address
 *   100-101 password (10 chars)   102 power-on TX delay s (65535 = off)   105 group slots (4 chars)
 *   106 white / dimmer level 0-1000   107 output type 1 W, 2 TW, 3 RGB, 4 RGBW
 *   108 DALI function (DALI interface: 1 BUS DALI, 0 single output)
 *   109 power-on level (0, 1-1000 per mille, 1001, 65535)   111 power-on TX destination
 *   112 power-on TX command   113 power-on TX value   114-116 red, green, blue 0-255
 *       (TW: 114/115 the two channels, 116 colour temperature 0-1000)
 *   120 push-button mode   121 push-button destination   124 EnOcean destination
 *   130-179 dynamic scenes   200-219 / 220-239 / 240-259 / 260-279 static scenes 1-20 W/R/G/B
 *   491 mini-gateway network action/state   492 remote access (ZeroTier) action/state
 *   493-496 mini-gateway IPv4 address, one part each
 *   500 PIR sensor fitted (0/1)   501 PIR mode   503 PIR hold time s
 *   551 EnOcean time   560 daylight sensor mode   561 daylight threshold lux
 *   640 EnOcean on/off   641 EnOcean mode   642-645 EnOcean buttons 1-4
 *   700 DALI bus action (write 1 discover, 2 configure drivers without address, 3 configure all)
 *   701 DALI drivers found (65535 while busy, 1000 bus error)   702 DALI driver index to report
 *   703 that driver's info "NN TT" (short address, device type)   704 DALI driver index (as 702) whose
 *       device types to report   710-719 its device types (65535 = none)
 *   790 push-button input state (not 0 = a button was pressed)
 *   800-899 push buttons: button b (0-4) at 800 + 20 b: +0 function, +1 destination,
 *       +2 long-push address (N<addr>/G<gggg>), +3 long-push command,
 *       +4 + 2 c / +5 + 2 c multi-click command c (0-4): first / second part
 *   900-906 Wi-Fi SSID (35 chars)   910-922 Wi-Fi password (65 chars)   999 stop dynamic scene
 *
 * READS go to the node's address with RR (the connected node: 0000) and wait for the VAL answer;
 * no answer within the timeout leaves the read-back property "" and the call returns false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Draderex
{
    /// <summary>
    /// The BLE link to one BLL node at a time, used by every page through App.Bluetooth. Commands
    /// go out as text (protocol above); reads fill the str* and colour properties the pages read.
    /// </summary>
    public partial class Ble
    {
        /// <summary>Address that selects the connected node itself.</summary>
        private const string CONNECTED_NODE = "0000";

        private const int REPLY_TIMEOUT_LOCAL = 1000;
        private const int REPLY_TIMEOUT_MESH = 1500;

        private readonly SemaphoreSlim WriteLock = new SemaphoreSlim(1, 1);
        private readonly SemaphoreSlim RequestLock = new SemaphoreSlim(1, 1);
        private readonly object PendingLock = new object();
        private PendingReply Pending;
        private CancellationTokenSource ConnectCancellation;

        private class PendingReply
        {
            public Func<string, bool> Match;
            public TaskCompletionSource<string> Done;
        }

        public Ble()
        {
            BluetoothLE = CrossBluetoothLE.Current;
            Adapter = BluetoothLE.Adapter;
            DeviceList = new List<IDevice>();

            // Subscribed before any page can subscribe, so DeviceList and ConnectedDevice are
            // up to date when the pages' handlers run.
            Adapter.ScanTimeoutElapsed += Adapter_ScanTimeoutElapsed;
            Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;

            ResetFindValues();
            ResetColorValues();
        }

        #region -----State-----

        public IBluetoothLE BluetoothLE { get; private set; }

        public IAdapter Adapter { get; private set; }

        /// <summary>The node the link is open to, null when none.</summary>
        public IDevice ConnectedDevice { get; private set; }

        /// <summary>BLL devices ("BLL..." names) seen by the last scans.</summary>
        public List<IDevice> DeviceList { get; private set; }

        public bool IsBleStateOn
        {
            get
            {
                try
                {
                    return BluetoothLE.State == BluetoothState.On;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool IsBleAvaiable
        {
            get { return BluetoothLE != null && Adapter != null; }
        }

        /// <summary>Set by the dashboards while they scan and connect; tiles ignore taps meanwhile.</summary>
        public bool DashboardScanning { get; set; }

        #endregion

        #region -----Scan-----

        /// <summary>
        /// Scans for devices; DeviceList holds the BLL devices found when the adapter raises
        /// ScanTimeoutElapsed. Does nothing while a scan runs.
        /// </summary>
        public async Task StartScanForDevices(bool allowDuplicates)
        {
            try
            {
                if (Adapter.IsScanning)
                    return;

                DeviceList.Clear();

                Task scan = null;
                RadioStartScan(allowDuplicates, ref scan);
                if (scan == null)
                    scan = Adapter.StartScanningForDevicesAsync();
                await scan;

                CollectDiscoveredDevices();
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - StartScanForDevices Exception: " + ex.Message);
            }
        }

        private void Adapter_ScanTimeoutElapsed(object sender, EventArgs e)
        {
            CollectDiscoveredDevices();
        }

        private void CollectDiscoveredDevices()
        {
            try
            {
                foreach (IDevice device in Adapter.DiscoveredDevices)
                {
                    AddToDeviceList(device);
                }
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - CollectDiscoveredDevices Exception: " + ex.Message);
            }
        }

        private void AddToDeviceList(IDevice device)
        {
            if (device != null && device.Name != null && device.Name.StartsWith("BLL") && !DeviceList.Contains(device))
            {
                DeviceList.Add(device);
            }
        }

        private IDevice FindDeviceByName(string SName)
        {
            IDevice device = DeviceList.FirstOrDefault(d => d.Name == SName);
            if (device == null)
                device = Adapter.DiscoveredDevices.FirstOrDefault(d => d.Name == SName);
            return device;
        }

        #endregion

        #region -----Connection-----

        /// <summary>
        /// Connects to the device advertising SName, scanning for it first when it has not been
        /// seen. DeviceList holds the BLL devices of that scan.
        /// </summary>
        public async Task<bool> ConnectToKnownDeviceAsync(string SName)
        {
            try
            {
                if (string.IsNullOrEmpty(SName))
                    return false;

                IDevice device = FindDeviceByName(SName);
                if (device == null)
                {
                    await StartScanForDevices(false);
                    // Not seen under SName: the device of the same MAC (from index 8) that advertises another name.
                    device = FindDeviceByName(SName) ?? DeviceList.FirstOrDefault(d => d.Name.Substring(8) == SName.Substring(8));
                }

                if (device == null)
                    return false;

                AddToDeviceList(device);
                return await ConnectToKnownDeviceAsync(device);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - ConnectToKnownDeviceAsync Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens the link to the device: connects, finds the service with a write and a notify
        /// characteristic and subscribes to the notifications. The password follows with
        /// SendPasswordToConnectedDevice.
        /// </summary>
        public async Task<bool> ConnectToKnownDeviceAsync(IDevice device)
        {
            try
            {
                if (device == null)
                    return false;

                if (ConnectedDevice == device)
                    return true;

                if (ConnectedDevice != null)
                    await DisconnectToKnownDeviceAsync(ConnectedDevice);

                if (Adapter.IsScanning)
                {
                    Task stop = null;
                    RadioStopScan(ref stop);
                    if (stop != null)
                        await stop;
                }

                ConnectCancellation = new CancellationTokenSource();
                Task<bool> connect = null;
                RadioConnect(device, ConnectCancellation.Token, ref connect);
                if (connect == null || !await connect)
                    return false;

                ConnectedDevice = device;
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - ConnectToKnownDeviceAsync Exception: " + ex.Message);
                return false;
            }
            finally
            {
                ConnectCancellation = null;
            }
        }

        public async Task<bool> DisconnectToKnownDeviceAsync(IDevice device)
        {
            try
            {
                if (device == null)
                    return false;

                if (device == ConnectedDevice)
                    DropLink();

                Task<bool> disconnect = null;
                RadioDisconnect(device, ref disconnect);
                if (disconnect != null)
                    return await disconnect;
                return true;
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - DisconnectToKnownDeviceAsync Exception: " + ex.Message);
                return false;
            }
        }

        /// <summary>Abandons a connect still pending.</summary>
        public void CancellationTokenCancel()
        {
            try
            {
                ConnectCancellation?.Cancel();
            }
            catch (Exception) { }
        }

        private void Adapter_DeviceConnectionLost(object sender, DeviceErrorEventArgs e)
        {
            try
            {
                if (ConnectedDevice != null && !Adapter.ConnectedDevices.Contains(ConnectedDevice))
                    DropLink();
            }
            catch (Exception) { }
        }

        private void DropLink()
        {
            ConnectedDevice = null;
            RadioDropLink();
            lock (PendingLock)
            {
                Pending?.Done.TrySetResult(null);
            }
        }

        /// <summary>
        /// Authenticates the link with the node's 10-character password ("0000000000" for a
        /// factory node). A refused password leaves the link open but every read fails.
        /// </summary>
        public async Task<bool> SendPasswordToConnectedDevice(string Password)
        {
            try
            {
                string reply = await RequestAsync("PSW " + Password + "\r", line => line.StartsWith("PSW "), REPLY_TIMEOUT_LOCAL);
                return reply == "PSW OK";
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SendPasswordToConnectedDevice Exception: " + ex.Message);
                return false;
            }
        }

        #endregion

        #region -----Commands and replies-----

        /// <summary>
        /// Sends one text command as the pages build it; nothing is sent when Enabled is false
        /// (the pages clear it when an iOS connect timed out) or no node is connected.
        /// </summary>
        public async Task SendCommand(string Command, bool Enabled = true)
        {
            try
            {
                if (!Enabled || string.IsNullOrEmpty(Command))
                    return;

                await WriteAsync(Command);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - SendCommand Exception: " + ex.Message);
            }
        }

        private async Task<bool> WriteAsync(string Command)
        {
            if (ConnectedDevice == null)
                return false;

            byte[] data = new byte[Command.Length];
            for (int i = 0; i < Command.Length; i++)
            {
                data[i] = (byte)Command[i];
            }

            await WriteLock.WaitAsync();
            try
            {
                Task<bool> write = null;
                RadioWrite(data, ref write);
                if (write == null)
                    return false;
                return await write;
            }
            finally
            {
                WriteLock.Release();
            }
        }

        /// <summary>
        /// Sends a command and waits for the first notified line that Match accepts (or an ERR
        /// line). Returns null when nothing came within Timeout.
        /// </summary>
        private async Task<string> RequestAsync(string Command, Func<string, bool> Match, int Timeout)
        {
            if (ConnectedDevice == null)
                return null;

            await RequestLock.WaitAsync();
            try
            {
                TaskCompletionSource<string> done = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                lock (PendingLock)
                {
                    Pending = new PendingReply { Match = Match, Done = done };
                }

                if (!await WriteAsync(Command))
                    return null;

                Task winner = await Task.WhenAny(done.Task, Task.Delay(Timeout));
                if (winner != done.Task)
                {
                    Debug.WriteLine("BLE - no reply to " + Command.TrimEnd('\r'));
                    return null;
                }
                return done.Task.Result;
            }
            finally
            {
                lock (PendingLock)
                {
                    Pending = null;
                }
                RequestLock.Release();
            }
        }

        /// <summary>A notification from the node: completes the request waiting for it.</summary>
        private void OnReply(byte[] data)
        {
            try
            {
                if (data == null)
                    return;

                string line = BytesToString(data).TrimEnd('\r', '\n', '\0');
                lock (PendingLock)
                {
                    if (Pending != null && (line.StartsWith("ERR") || Pending.Match(line)))
                    {
                        Pending.Done.TrySetResult(line);
                        return;
                    }
                }
                Debug.WriteLine("BLE - reply not awaited: " + line);
            }
            catch (Exception ex)
            {
                Debug.WriteLine("BLE - OnReply Exception: " + ex.Message);
            }
        }

        /// <summary>
        /// Reads a register of the node at Address (CONNECTED_NODE: the connected node); the 5
        /// characters it holds, or null when it did not answer.
        /// </summary>
        private async Task<string> ReadRegister(string Address, int Register)
        {
            string reg = "R" + Register.ToString("D3");
            string reply = await RequestAsync("SMS LN" + Address + "R" + reg, line => IsValueOf(line, Address, reg), Address == CONNECTED_NODE ? REPLY_TIMEOUT_LOCAL : REPLY_TIMEOUT_MESH);
            if (reply == null || !reply.StartsWith("VAL "))
                return null;
            return reply.Substring(14).PadRight(5).Substring(0, 5);
        }

        /// <summary>Reads a flag (F100: output); its value 0/1, or null.</summary>
        private async Task<string> ReadFlag(string Address, int Flag)
        {
            string reg = "F" + Flag.ToString("D3");
            string reply = await RequestAsync("SMS LN" + Address + "R" + reg, line => IsValueOf(line, Address, reg), Address == CONNECTED_NODE ? REPLY_TIMEOUT_LOCAL : REPLY_TIMEOUT_MESH);
            if (reply == null || !reply.StartsWith("VAL ") || reply.Length < 15)
                return null;
            return reply.Substring(14, 1);
        }

        /// <summary>Count consecutive registers from First, as held; null when one did not answer.</summary>
        private async Task<string[]> ReadRegisters(string Address, int First, int Count)
        {
            string[] values = new string[Count];
            for (int i = 0; i < Count; i++)
            {
                values[i] = await ReadRegister(Address, First + i);
                if (values[i] == null)
                    return null;
            }
            return values;
        }

        // "VAL aaaa Rrrr vvvvv": the answer to a read of reg by the node at Address (any node for
        // the connected node or a broadcast).
        private static bool IsValueOf(string line, string Address, string reg)
        {
            if (line.Length < 15 || !line.StartsWith("VAL ") || line.Substring(9, 4) != reg)
                return false;
            return Address == CONNECTED_NODE || Address == "FFFF" || string.Equals(line.Substring(4, 4), Address, StringComparison.OrdinalIgnoreCase);
        }

        private Task WriteRegister(string Address, int Register, int Value)
        {
            return SendCommand("SMS LN" + Address + "WI" + Register.ToString("D3") + Math.Max(0, Math.Min(65535, Value)).ToString("D5"));
        }

        private Task WriteRegister(string Address, int Register, string Value)
        {
            return SendCommand("SMS LN" + Address + "WS" + Register.ToString("D3") + Fixed(Value, 5));
        }

        /// <summary>Value cut or space-padded to Length.</summary>
        private static string Fixed(string Value, int Length)
        {
            Value = Value ?? "";
            return Value.Length >= Length ? Value.Substring(0, Length) : Value.PadRight(Length);
        }

        private static bool IsBlank(string Value)
        {
            return Value == null || Value.Trim() == "";
        }

        /// <summary>A register as read: "" when unanswered or never written.</summary>
        private static string RawOrEmpty(string Value)
        {
            return IsBlank(Value) ? "" : Value;
        }

        /// <summary>A numeric register as plain decimal text ("00186" → "186"); "" when blank.</summary>
        private static string IntText(string Value)
        {
            if (IsBlank(Value))
                return "";
            int n;
            return int.TryParse(Value.Trim(), out n) ? n.ToString() : Value.Trim();
        }

        private static int IntValue(string Value, int Default)
        {
            int n;
            return !IsBlank(Value) && int.TryParse(Value.Trim(), out n) ? n : Default;
        }

        /// <summary>Bytes as characters, one each (the inverse of the pages' (byte)char casts).</summary>
        public string BytesToString(byte[] Bytes)
        {
            return Bytes == null ? "" : BytesToString(Bytes, Bytes.Length);
        }

        /// <summary>The first Count bytes as characters.</summary>
        public string BytesToString(byte[] Bytes, int Count)
        {
            if (Bytes == null)
                return "";
            Count = Math.Max(0, Math.Min(Count, Bytes.Length));
            char[] chars = new char[Count];
            for (int i = 0; i < Count; i++)
            {
                chars[i] = (char)Bytes[i];
            }
            return new string(chars);
        }

        #endregion

        #region -----Radio (Plugin.BLE)-----

        // Implemented in Ble.Radio.cs over Plugin.BLE's connect, services and characteristics.
        // Without it the link never opens: connects return false and nothing is written.
        partial void RadioStartScan(bool allowDuplicates, ref Task scan);
        partial void RadioStopScan(ref Task stop);
        partial void RadioConnect(IDevice device, CancellationToken token, ref Task<bool> connect);
        partial void RadioDisconnect(IDevice device, ref Task<bool> disconnect);
        partial void RadioWrite(byte[] data, ref Task<bool> write);
        partial void RadioDropLink();

        #endregion
    }
}
