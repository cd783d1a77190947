// Stand-in for a DALI driver on the bus of a simulated BLL DALI interface (hardware behind Plugin.BLE here).
using System.Collections.Generic;

namespace Plugin.BLE.Simulation
{
    /// <summary>A driver on a DALI interface's bus: its short address, device types and levels.</summary>
    public sealed class SimulatedDaliDriver
    {
        /// <summary>DALI short address 0-63; null while the driver has none.</summary>
        public int? ShortAddress { get; set; }

        /// <summary>The DALI device types it supports (6 = LED/W, 8 = colour control/TW), the first being its own.</summary>
        public IList<int> DeviceTypes { get; } = new List<int>();

        /// <summary>Last direct level (DCa&lt;NN&gt;d&lt;level&gt;); null until one was sent.</summary>
        public int? Level { get; set; }

        /// <summary>Last colour temperature (DCa&lt;NN&gt;t&lt;value&gt;); null until one was sent.</summary>
        public int? ColourTemperature { get; set; }
    }
}
