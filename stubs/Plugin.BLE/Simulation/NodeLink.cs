// Stand-in for the BLE link between the phone (Plugin.BLE) and a simulated BLL node.
using System;

namespace Plugin.BLE.Simulation
{
    /// <summary>The phone's open link to a node: authenticated once PSW was accepted.</summary>
    internal sealed class NodeLink
    {
        public NodeLink(Action dropped)
        {
            Dropped = dropped;
        }

        public bool Authenticated { get; set; }

        /// <summary>Called (off the caller's thread) when the node drops the link.</summary>
        public Action Dropped { get; private set; }
    }
}
