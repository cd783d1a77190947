// Stand-in for a BLL node (the hardware behind Plugin.BLE here): its registers and the text protocol it runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Plugin.BLE.Simulation
{
    /// <summary>
    /// One simulated BLL node: its advertised name, register store, network keys, EnOcean key slots
    /// and (DALI interface) bus. It runs the protocol of the app's Ble (Ble.cs): the commands of the
    /// phone linked to it, and the mesh commands it relays to the nodes of its mesh. Its state lives
    /// as long as the process (or until SimulatedNodes.Load replaces the nodes); SimulatedNodes.Save
    /// keeps it for the next start.
    /// </summary>
    public sealed class SimulatedNode
    {
        public const string FactoryAddress = "0000";
        public const string FactoryPassword = "0000000000";
        public const string FactoryGroups = "0000 ";

        /// <summary>A register never written.</summary>
        public const string Blank = "     ";

        private const int REG_ADDRESS = 11;
        private const int REG_UNIT = 12;
        private const int REG_PASSWORD = 100;
        private const int REG_GROUPS = 105;
        private const int REG_WHITE = 106;
        private const int REG_RED = 114;
        private const int REG_SCENE_WHITE = 200;
        private const int REG_SCENE_RED = 220;
        private const int REG_SCENE_GREEN = 240;
        private const int REG_SCENE_BLUE = 260;
        private const int SCENES = 20;
        private const int FLAG_OUTPUT = 100;
        private const int REG_GW_NETWORK = 491;
        private const int REG_GW_REMOTE = 492;
        private const int REG_DALI_ACTION = 700;
        private const int REG_DALI_DRIVERS = 701;
        private const int REG_DALI_INDEX = 702;
        private const int REG_DALI_INFO = 703;
        private const int REG_DALI_TYPES_DRIVER = 704;
        private const int REG_DALI_TYPES = 710;
        private const int DALI_TYPES = 10;
        private const int REG_BUTTON_INPUT = 790;
        private const int REG_WIFI_SSID = 900;
        private const int WIFI_SSID_REGISTERS = 7;

        private bool inRange = true;
        private List<SimulatedDaliDriver> daliFound = new List<SimulatedDaliDriver>();

        internal SimulatedNode(string name)
        {
            Name = name;
            Mac = name.Length > 8 ? name.Substring(8) : name;
        }

        #region -----What a test can look at and change-----

        /// <summary>The advertised name (SName): 8-character prefix + MAC.</summary>
        public string Name { get; private set; }

        /// <summary>The MAC, the part of the name that never changes.</summary>
        public string Mac { get; }

        public int Rssi { get; set; }

        /// <summary>
        /// False: the node is out of reach (off or far): a scan does not find it, a link to it
        /// drops and fails, mesh commands do not reach it.
        /// </summary>
        public bool InRange
        {
            get { return inRange; }
            set
            {
                inRange = value;
                if (!value)
                    DropLink();
            }
        }

        /// <summary>True: the node takes links but runs nothing and answers nothing.</summary>
        public bool Mute { get; set; }

        /// <summary>The node also accepts SimulatedNodes.ProximityResetPassword in PSW.</summary>
        public bool ProximityReset { get; set; }

        /// <summary>A mini gateway: writing an action to 491/492 runs the network / remote-access request.</summary>
        public bool MiniGateway { get; set; }

        /// <summary>DALI interface: a bus action ends in a bus error (701 = 1000).</summary>
        public bool DaliBusError { get; set; }

        /// <summary>The registers written so far, 5 characters each (an absent one reads 5 spaces).</summary>
        public IDictionary<int, string> Registers { get; } = new SortedDictionary<int, string>();

        /// <summary>The flags (F100 = output), 0 or 1 (an absent one reads 0).</summary>
        public IDictionary<int, int> Flags { get; } = new SortedDictionary<int, int>();

        /// <summary>Network keys 01-16 (SNK); null = not set. Nodes with the same 16 keys form a mesh.</summary>
        public string[] Keys { get; } = new string[16];

        /// <summary>EnOcean key slots 1-3 (SKE); null = empty.</summary>
        public string[] EnOceanKeys { get; } = new string[3];

        /// <summary>Blinking to be identified (FON / FOF).</summary>
        public bool Identifying { get; private set; }

        /// <summary>DALI interface: the drivers on its bus.</summary>
        public IList<SimulatedDaliDriver> DaliDrivers { get; } = new List<SimulatedDaliDriver>();

        /// <summary>DALI interface: the driver selected by the last DAa&lt;NN&gt; (null after DAaff).</summary>
        public string SelectedDaliDriver { get; private set; }

        /// <summary>DALI interface: every DA / DC command received, in order (trailing spaces cut).</summary>
        public IList<string> DaliCommands { get; } = new List<string>();

        /// <summary>A phone holds a link to the node.</summary>
        public bool IsConnected
        {
            get { return Link != null; }
        }

        /// <summary>The 5 characters of a register (5 spaces when never written).</summary>
        public string Register(int number)
        {
            string value;
            return Registers.TryGetValue(number, out value) ? value : Blank;
        }

        public int Flag(int number)
        {
            int value;
            return Flags.TryGetValue(number, out value) ? value : 0;
        }

        /// <summary>Node address (register 011), 4 hex.</summary>
        public string Address
        {
            get { return Register(REG_ADDRESS).Trim(); }
        }

        /// <summary>Unit address (register 012), "" when none.</summary>
        public string Unit
        {
            get { return Register(REG_UNIT).Trim(); }
        }

        /// <summary>Password (registers 100-101), 10 characters.</summary>
        public string Password
        {
            get { return Register(REG_PASSWORD) + Register(REG_PASSWORD + 1); }
        }

        /// <summary>The 4 group slots (register 105), "0" = empty.</summary>
        public string Groups
        {
            get { return Register(REG_GROUPS).Substring(0, 4); }
        }

        /// <summary>A push button of the switch is pressed: the input state (790) turns non-zero.</summary>
        public void PressButton(int button)
        {
            lock (SimulatedNodes.SyncRoot)
            {
                Registers[REG_BUTTON_INPUT] = (button + 1).ToString("D5");
            }
        }

        /// <summary>An EnOcean switch paired with the node is pressed: the output (F100) turns over.</summary>
        public void PressEnOceanSwitch()
        {
            lock (SimulatedNodes.SyncRoot)
            {
                Flags[FLAG_OUTPUT] = 1 - Flag(FLAG_OUTPUT);
            }
        }

        #endregion

        #region -----Link-----

        /// <summary>The phone's link to this node, null when none.</summary>
        internal NodeLink Link { get; set; }

        internal void DropLink()
        {
            NodeLink link = Link;
            Link = null;
            if (link != null)
                Task.Run(() => link.Dropped());
        }

        private bool HasKeys
        {
            get { return Keys.Any(k => k != null); }
        }

        private bool SameMesh(SimulatedNode other)
        {
            return HasKeys && other.HasKeys && Keys.SequenceEqual(other.Keys);
        }

        #endregion

        #region -----Commands of the linked phone-----

        /// <summary>Runs one text the phone wrote; the answers go into replies (in order).</summary>
        internal void Execute(string command, List<NodeReply> replies)
        {
            if (Mute)
                return;

            command = command.TrimEnd('\r', '\n', '\0');

            if (command.StartsWith("PSW "))
            {
                string password = command.Substring(4);
                bool ok = password == Password ||
                    (ProximityReset && !string.IsNullOrEmpty(SimulatedNodes.ProximityResetPassword) && password == SimulatedNodes.ProximityResetPassword);
                Link.Authenticated = ok;
                replies.Add(NodeReply.Local(ok ? "PSW OK" : "PSW KO"));
                return;
            }

            if (!Link.Authenticated)
            {
                replies.Add(NodeReply.Local("ERR PSW"));
                return;
            }

            if (command.StartsWith("SMS "))
            {
                ExecuteMesh(command, replies);
            }
            else if (command.StartsWith("SID ") && IsHex4(command.Substring(4)))
            {
                Store(REG_ADDRESS, Fixed(command.Substring(4), 5));
                replies.Add(NodeReply.Local("SID OK"));
            }
            else if (command.StartsWith("SIU ") && IsHex4(command.Substring(4)))
            {
                Store(REG_UNIT, Fixed(command.Substring(4), 5));
                replies.Add(NodeReply.Local("SIU OK"));
            }
            else if (command.StartsWith("SNM ") && command.Length > 4)
            {
                Name = Fixed(command.Substring(4), 8) + Mac;
                replies.Add(NodeReply.Local("SNM OK"));
            }
            else if (command.StartsWith("SNK ") && command.Length > 6 && KeyNumber(command.Substring(4, 2)) > 0)
            {
                Keys[KeyNumber(command.Substring(4, 2)) - 1] = command.Substring(6);
                replies.Add(NodeReply.Local("SNK OK"));
            }
            else if (command == "RST")
            {
                replies.Add(NodeReply.Local("RST OK"));
                FactoryReset();
                replies.Add(NodeReply.Drop());
            }
            else if (command.StartsWith("SKE") && command.Length > 4 && EnOceanSlot(command[3]) > 0)
            {
                EnOceanKeys[EnOceanSlot(command[3]) - 1] = command.Substring(4);
                replies.Add(NodeReply.Local("SKE OK"));
            }
            else if (command.StartsWith("RKE") && command.Length == 4 && EnOceanSlot(command[3]) > 0)
            {
                replies.Add(NodeReply.Local("RKE" + EnOceanKeys[EnOceanSlot(command[3]) - 1]));
            }
            else
            {
                replies.Add(NodeReply.Local("ERR CMD"));
            }
        }

        /// <summary>Factory identity: address 0000, no unit, factory password, no keys, empty group slots.</summary>
        private void FactoryReset()
        {
            Store(REG_ADDRESS, Fixed(FactoryAddress, 5));
            Store(REG_UNIT, Blank);
            Store(REG_PASSWORD, FactoryPassword.Substring(0, 5));
            Store(REG_PASSWORD + 1, FactoryPassword.Substring(5, 5));
            Store(REG_GROUPS, FactoryGroups);
            for (int i = 0; i < Keys.Length; i++)
            {
                Keys[i] = null;
            }
        }

        private static bool IsHex4(string text)
        {
            return text.Length == 4 && text.All(Uri.IsHexDigit);
        }

        private static int KeyNumber(string text)
        {
            int n;
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out n) && n >= 1 && n <= 16 ? n : 0;
        }

        private static int EnOceanSlot(char c)
        {
            return c >= '1' && c <= '3' ? c - '0' : 0;
        }

        #endregion

        #region -----Mesh-----

        /// <summary>"SMS L" + scope N/U/G + address 4 + payload: run by every node of the mesh it selects.</summary>
        private void ExecuteMesh(string command, List<NodeReply> replies)
        {
            if (command.Length < 10 || command[4] != 'L' || "NUG".IndexOf(command[5]) < 0)
            {
                replies.Add(NodeReply.Local("ERR CMD"));
                return;
            }

            char scope = command[5];
            string address = command.Substring(6, 4);
            string payload = command.Substring(10);

            List<SimulatedNode> mesh = new List<SimulatedNode> { this };
            mesh.AddRange(SimulatedNodes.Nodes.Where(n => n != this && n.InRange && SameMesh(n)));

            foreach (SimulatedNode node in mesh)
            {
                if (node.IsSelected(scope, address, node == this))
                    node.ExecutePayload(payload, node == this, replies);
            }
        }

        private bool IsSelected(char scope, string address, bool connected)
        {
            if (string.Equals(address, "FFFF", StringComparison.OrdinalIgnoreCase))
                return true;

            switch (scope)
            {
                case 'N':
                    return address == FactoryAddress ? connected : string.Equals(address, Address, StringComparison.OrdinalIgnoreCase);
                case 'U':
                    return Unit != "" && string.Equals(address, Unit, StringComparison.OrdinalIgnoreCase);
                default:
                    return address[0] != '0' && Groups.IndexOf(char.ToUpperInvariant(address[0])) >= 0;
            }
        }

        private void ExecutePayload(string payload, bool connected, List<NodeReply> replies)
        {
            if (Mute)
                return;

            int register = payload.Length >= 5 ? Number(payload.Substring(2, 3)) : -1;

            if (payload.StartsWith("WI") && register >= 0)
            {
                string value = payload.Substring(5);
                int n = Number(value.Trim());
                Write(register, n >= 0 ? Math.Min(n, 65535).ToString("D5") : Fixed(value, 5));
            }
            else if (payload.StartsWith("WS") && register >= 0)
            {
                Write(register, Fixed(payload.Substring(5), 5));
            }
            else if (payload.StartsWith("WF") && register >= 0)
            {
                Flags[register] = payload.Substring(5).Trim() == "1" ? 1 : 0;
            }
            else if (payload.StartsWith("GS"))
            {
                RecallScene(Number(payload.Substring(2).Trim()));
            }
            else if (payload.StartsWith("FON"))
            {
                Identifying = true;
            }
            else if (payload.StartsWith("FOF"))
            {
                Identifying = false;
            }
            else if (payload.StartsWith("RESET!"))
            {
                FactoryReset();
                if (connected)
                    replies.Add(NodeReply.Drop());
            }
            else if (payload.StartsWith("DA") || payload.StartsWith("DC"))
            {
                DaliCommand(payload);
            }
            else if (payload.StartsWith("RR") && register >= 0)
            {
                replies.Add(new NodeReply("VAL " + Fixed(Address, 4) + " R" + register.ToString("D3") + " " + Register(register), !connected));
            }
            else if (payload.StartsWith("RF") && register >= 0)
            {
                replies.Add(new NodeReply("VAL " + Fixed(Address, 4) + " F" + register.ToString("D3") + " " + Flag(register), !connected));
            }
        }

        /// <summary>Static scene n (1-20): its W to 106, its R/G/B x 255 / 1000 to 114-116 (65535 or unset: as is), output on.</summary>
        private void RecallScene(int scene)
        {
            if (scene < 1 || scene > SCENES)
                return;

            int white = Number(Register(REG_SCENE_WHITE + scene - 1));
            if (white >= 0 && white != 65535)
                Store(REG_WHITE, white.ToString("D5"));

            int[] scenes = { REG_SCENE_RED, REG_SCENE_GREEN, REG_SCENE_BLUE };
            for (int i = 0; i < scenes.Length; i++)
            {
                int level = Number(Register(scenes[i] + scene - 1));
                if (level >= 0 && level != 65535)
                    Store(REG_RED + i, (level * 255 / 1000).ToString("D5"));
            }
            Flags[FLAG_OUTPUT] = 1;
        }

        #endregion

        #region -----Registers-----

        internal void Store(int register, string value)
        {
            Registers[register] = value;
        }

        /// <summary>A register written by a command, with what the write sets going.</summary>
        private void Write(int register, string value)
        {
            Store(register, value);

            switch (register)
            {
                case REG_DALI_ACTION:
                    StartDaliAction(Number(value));
                    break;
                case REG_DALI_INDEX:
                    ReportDaliDriver(Number(value));
                    break;
                case REG_DALI_TYPES_DRIVER:
                    ReportDaliDeviceTypes(Number(value));
                    break;
                case REG_GW_NETWORK:
                case REG_GW_REMOTE:
                    if (MiniGateway)
                        StartGatewayAction(register, value);
                    break;
            }
        }

        /// <summary>
        /// 491 (network) / 492 (remote access): an action 1, 2 or 5 is in progress until the gateway
        /// is done: 0 (connected), or 3 for 491 when no Wi-Fi SSID was given.
        /// </summary>
        private void StartGatewayAction(int register, string value)
        {
            int action = Number(value);
            if (action != 1 && action != 2 && action != 5)
                return;

            After(SimulatedNodes.GATEWAY_ACTION_MS, () =>
            {
                if (Register(register) != value)
                    return;
                bool noSsid = Enumerable.Range(REG_WIFI_SSID, WIFI_SSID_REGISTERS).All(r => Register(r).Trim() == "");
                Store(register, register == REG_GW_NETWORK && noSsid ? "00003" : "00000");
            });
        }

        /// <summary>Runs action on this node after ms, unless the node was replaced meanwhile.</summary>
        private void After(int ms, Action action)
        {
            Task.Delay(ms).ContinueWith(t =>
            {
                lock (SimulatedNodes.SyncRoot)
                {
                    if (SimulatedNodes.Nodes.Contains(this))
                        action();
                }
            }, TaskScheduler.Default);
        }

        /// <summary>A number of digits only (leading zeros allowed), else -1.</summary>
        private static int Number(string text)
        {
            int n;
            return int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out n) ? n : -1;
        }

        internal static string Fixed(string value, int length)
        {
            value = value ?? "";
            return value.Length >= length ? value.Substring(0, length) : value.PadRight(length);
        }

        #endregion

        #region -----DALI interface-----

        /// <summary>
        /// 700 = 1 discover, 2 give addresses to the drivers without one, 3 readdress every driver:
        /// 701 reads 65535 while the bus is busy, then the drivers found (1000 = bus error).
        /// </summary>
        private void StartDaliAction(int action)
        {
            if (action < 1 || action > 3)
                return;

            Store(REG_DALI_DRIVERS, "65535");
            After(SimulatedNodes.DALI_ACTION_MS, () =>
            {
                if (DaliBusError)
                {
                    daliFound = new List<SimulatedDaliDriver>();
                    Store(REG_DALI_DRIVERS, "01000");
                    return;
                }

                if (action == 3)
                {
                    for (int i = 0; i < DaliDrivers.Count; i++)
                    {
                        DaliDrivers[i].ShortAddress = i;
                    }
                }
                else if (action == 2)
                {
                    foreach (SimulatedDaliDriver driver in DaliDrivers.Where(d => d.ShortAddress == null))
                    {
                        int free = 0;
                        while (DaliDrivers.Any(d => d.ShortAddress == free))
                            free++;
                        driver.ShortAddress = free;
                    }
                }

                daliFound = DaliDrivers.Where(d => d.ShortAddress != null).OrderBy(d => d.ShortAddress).ToList();
                Store(REG_DALI_DRIVERS, daliFound.Count.ToString("D5"));
            });
        }

        /// <summary>702 = index (1..found): 703 = "NN TT" (short address, device type), else blank.</summary>
        private void ReportDaliDriver(int index)
        {
            if (index < 1 || index > daliFound.Count)
            {
                Store(REG_DALI_INFO, Blank);
                return;
            }
            SimulatedDaliDriver driver = daliFound[index - 1];
            int type = driver.DeviceTypes.Count > 0 ? driver.DeviceTypes[0] : 0;
            Store(REG_DALI_INFO, driver.ShortAddress.Value.ToString("D2") + " " + type.ToString("D2"));
        }

        /// <summary>704 = index (1..found), as 702: 710-719 = its device types (65535 = none).</summary>
        private void ReportDaliDeviceTypes(int index)
        {
            SimulatedDaliDriver driver = index < 1 || index > daliFound.Count ? null : daliFound[index - 1];
            for (int i = 0; i < DALI_TYPES; i++)
            {
                bool has = driver != null && i < driver.DeviceTypes.Count;
                Store(REG_DALI_TYPES + i, has ? driver.DeviceTypes[i].ToString("D5") : "65535");
            }
        }

        /// <summary>DAa&lt;NN&gt; selects a driver (ff: none); DCa&lt;NN&gt;d&lt;level&gt; / t&lt;value&gt; set its level / colour temperature.</summary>
        private void DaliCommand(string payload)
        {
            DaliCommands.Add(payload.TrimEnd());

            if (payload.StartsWith("DAa"))
            {
                string driver = payload.Substring(3).Trim();
                SelectedDaliDriver = string.Equals(driver, "ff", StringComparison.OrdinalIgnoreCase) ? null : driver;
            }
            else if (payload.StartsWith("DCa") && payload.Length > 6)
            {
                int shortAddress = Number(payload.Substring(3, 2));
                SimulatedDaliDriver driver = DaliDrivers.FirstOrDefault(d => d.ShortAddress == shortAddress);
                int value = Number(payload.Substring(6).Trim());
                if (driver == null || value < 0)
                    return;
                if (payload[5] == 'd')
                    driver.Level = value;
                else if (payload[5] == 't')
                    driver.ColourTemperature = value;
            }
        }

        #endregion
    }
}
