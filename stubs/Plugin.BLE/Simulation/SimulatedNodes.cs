// Stand-in for the BLL nodes around the phone (hardware behind Plugin.BLE here), read from the file named by DRADEREX_BLE_NODES
// or, once the device has stopped, from the state they were left in (ble-nodes.json in $DRADEREX_HOME).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Plugin.BLE.Simulation
{
    /// <summary>
    /// The simulated BLL nodes, loaded once from the JSON file named by DRADEREX_BLE_NODES (none
    /// when it is unset), or from StateFile when an earlier run kept their state there, and kept in
    /// memory for the life of the process. Tests find a node here to read or set its state.
    /// <code>
    /// { "ProximityResetPassword": "STATIC_PAS",
    ///   "Nodes": [ { "Name": "BLL LV4 D0:4B:11:00:00:03", "Rssi": -58, "Address": "0000", "Unit": "",
    ///                "Password": "0000000000", "Keys": [ ...16 ], "InRange": true, "Mute": false,
    ///                "ProximityReset": false, "MiniGateway": false, "DaliBusError": false,
    ///                "Registers": { "001": 190, "004": "EVDARIA   LV4 RGBW  ", ... },
    ///                "Flags": { "100": 1 }, "EnOceanKeys": [ ...3 ],
    ///                "DaliDrivers": [ { "ShortAddress": 0, "DeviceTypes": [ 6 ] } ] } ] }
    /// </code>
    /// A register given a number holds it as 5 digits; a string fills 5 characters a register,
    /// running on into the next ones ("004": 20 characters fills 004-007).
    /// Save writes the nodes as they are, in the same shape, to StateFile; Restore loads them back.
    /// </summary>
    public static class SimulatedNodes
    {
        public const string NodesFileVariable = "DRADEREX_BLE_NODES";

        /// <summary>The nodes' state kept across starts: ble-nodes.json in the app's folder ($DRADEREX_HOME, default ~/.draderex).</summary>
        public static string StateFile
        {
            get
            {
                string home = Environment.GetEnvironmentVariable("DRADEREX_HOME");
                return Path.Combine(string.IsNullOrEmpty(home) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".draderex") : home, "ble-nodes.json");
            }
        }

        // Timing of the simulated hardware, in milliseconds.
        internal const int REPLY_MS = 20;
        internal const int MESH_REPLY_MS = 60;
        internal const int CONNECT_MS = 100;
        internal const int DISCOVERY_MS = 200;
        internal const int DALI_ACTION_MS = 2000;
        internal const int GATEWAY_ACTION_MS = 3000;

        /// <summary>Held while a node runs a command; tests need not take it.</summary>
        internal static readonly object SyncRoot = new object();

        private static List<SimulatedNode> nodes;

        /// <summary>The 10-character password the nodes with ProximityReset also accept; null = none.</summary>
        public static string ProximityResetPassword { get; set; }

        /// <summary>Every node, in the file's order.</summary>
        public static IReadOnlyList<SimulatedNode> All
        {
            get
            {
                lock (SyncRoot)
                {
                    return Nodes.ToList();
                }
            }
        }

        /// <summary>The node advertising Name, or with that MAC; null when none.</summary>
        public static SimulatedNode Find(string nameOrMac)
        {
            lock (SyncRoot)
            {
                return Nodes.FirstOrDefault(n => n.Name == nameOrMac) ??
                    Nodes.FirstOrDefault(n => string.Equals(n.Mac, nameOrMac, StringComparison.OrdinalIgnoreCase));
            }
        }

        /// <summary>The nodes holding node address Address (a factory one: "0000").</summary>
        public static IReadOnlyList<SimulatedNode> FindByAddress(string Address)
        {
            lock (SyncRoot)
            {
                return Nodes.Where(n => string.Equals(n.Address, Address, StringComparison.OrdinalIgnoreCase)).ToList();
            }
        }

        /// <summary>
        /// Replaces the nodes by those of the file at Path (none when null or empty). Links to the
        /// nodes replaced drop.
        /// </summary>
        public static void Load(string Path)
        {
            List<SimulatedNode> loaded = new List<SimulatedNode>();
            string proximityPassword = null;

            if (!string.IsNullOrEmpty(Path))
            {
                JObject file = JObject.Parse(File.ReadAllText(Path));
                proximityPassword = (string)file["ProximityResetPassword"];
                foreach (JObject node in (file["Nodes"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    loaded.Add(ReadNode(node));
                }
            }

            lock (SyncRoot)
            {
                if (nodes != null)
                {
                    foreach (SimulatedNode old in nodes)
                    {
                        old.DropLink();
                    }
                }
                nodes = loaded;
                ProximityResetPassword = proximityPassword;
            }
        }

        /// <summary>Loads the file named by DRADEREX_BLE_NODES again: every node back to its first state.</summary>
        public static void Reload()
        {
            Load(Environment.GetEnvironmentVariable(NodesFileVariable));
        }

        /// <summary>At the device's start: the nodes as the last stop left them, when it kept them.</summary>
        public static void Restore()
        {
            if (File.Exists(StateFile))
                Load(StateFile);
        }

        /// <summary>At the device's stop: the nodes' state (when there were any) to StateFile.</summary>
        public static void Save()
        {
            JObject file;
            lock (SyncRoot)
            {
                if (nodes == null || nodes.Count == 0)
                    return;
                file = new JObject(new JProperty("ProximityResetPassword", ProximityResetPassword), new JProperty("Nodes", new JArray(nodes.Select(WriteNode))));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(StateFile));
            File.WriteAllText(StateFile, file.ToString());
        }

        /// <summary>The nodes, loaded on first use; callers hold SyncRoot.</summary>
        internal static List<SimulatedNode> Nodes
        {
            get
            {
                if (nodes == null)
                    Reload();
                return nodes;
            }
        }

        private static SimulatedNode ReadNode(JObject json)
        {
            string name = (string)json["Name"];
            if (string.IsNullOrEmpty(name))
                throw new InvalidDataException("A node of " + NodesFileVariable + " has no Name.");

            SimulatedNode node = new SimulatedNode(name);
            node.Rssi = (int?)json["Rssi"] ?? -60;
            node.InRange = (bool?)json["InRange"] ?? true;
            node.Mute = (bool?)json["Mute"] ?? false;
            node.ProximityReset = (bool?)json["ProximityReset"] ?? false;
            node.MiniGateway = (bool?)json["MiniGateway"] ?? false;
            node.DaliBusError = (bool?)json["DaliBusError"] ?? false;

            string password = SimulatedNode.Fixed((string)json["Password"] ?? SimulatedNode.FactoryPassword, 10);
            node.Store(11, SimulatedNode.Fixed((string)json["Address"] ?? SimulatedNode.FactoryAddress, 5));
            node.Store(12, SimulatedNode.Fixed((string)json["Unit"], 5));
            node.Store(100, password.Substring(0, 5));
            node.Store(101, password.Substring(5, 5));
            node.Store(105, SimulatedNode.FactoryGroups);

            JObject registers = json["Registers"] as JObject;
            if (registers != null)
            {
                foreach (JProperty register in registers.Properties())
                {
                    int number = int.Parse(register.Name, NumberStyles.None, CultureInfo.InvariantCulture);
                    if (register.Value.Type == JTokenType.Integer)
                    {
                        node.Store(number, Math.Max(0, Math.Min(65535, (int)register.Value)).ToString("D5"));
                        continue;
                    }
                    string text = (string)register.Value ?? "";
                    for (int i = 0; i == 0 || i < text.Length; i += 5)
                    {
                        node.Store(number + i / 5, SimulatedNode.Fixed(i < text.Length ? text.Substring(i) : "", 5));
                    }
                }
            }

            JObject flags = json["Flags"] as JObject;
            if (flags != null)
            {
                foreach (JProperty flag in flags.Properties())
                {
                    node.Flags[int.Parse(flag.Name, NumberStyles.None, CultureInfo.InvariantCulture)] = (int)flag.Value == 0 ? 0 : 1;
                }
            }

            ReadStrings(json["Keys"], node.Keys);
            ReadStrings(json["EnOceanKeys"], node.EnOceanKeys);

            foreach (JObject driver in (json["DaliDrivers"] as JArray ?? new JArray()).OfType<JObject>())
            {
                SimulatedDaliDriver dali = new SimulatedDaliDriver { ShortAddress = (int?)driver["ShortAddress"] };
                foreach (JToken type in driver["DeviceTypes"] as JArray ?? new JArray())
                {
                    dali.DeviceTypes.Add((int)type);
                }
                node.DaliDrivers.Add(dali);
            }

            return node;
        }

        private static JObject WriteNode(SimulatedNode node)
        {
            return new JObject(
                new JProperty("Name", node.Name), new JProperty("Rssi", node.Rssi), new JProperty("InRange", node.InRange), new JProperty("Mute", node.Mute),
                new JProperty("ProximityReset", node.ProximityReset), new JProperty("MiniGateway", node.MiniGateway), new JProperty("DaliBusError", node.DaliBusError),
                new JProperty("Registers", new JObject(node.Registers.Select(r => new JProperty(r.Key.ToString("D3"), r.Value)))),
                new JProperty("Flags", new JObject(node.Flags.Select(f => new JProperty(f.Key.ToString("D3"), f.Value)))),
                new JProperty("Keys", new JArray(node.Keys)), new JProperty("EnOceanKeys", new JArray(node.EnOceanKeys)),
                new JProperty("DaliDrivers", new JArray(node.DaliDrivers.Select(d => new JObject(new JProperty("ShortAddress", d.ShortAddress), new JProperty("DeviceTypes", new JArray(d.DeviceTypes)))))));
        }

        private static void ReadStrings(JToken json, string[] into)
        {
            JArray values = json as JArray;
            if (values == null)
                return;
            for (int i = 0; i < values.Count && i < into.Length; i++)
            {
                into[i] = (string)values[i];
            }
        }
    }
}
