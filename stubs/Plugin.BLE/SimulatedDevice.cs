// Stand-in for Plugin.BLE: a device as found by the simulated adapter, one per simulated BLL node.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Simulation;

namespace Plugin.BLE
{
    /// <summary>
    /// A simulated BLL node seen over the radio. Connected, it offers one service with a write
    /// characteristic (bytes written go to the node) and a notify characteristic (the node's
    /// answers, one text a notification, in order, shortly after the write).
    /// </summary>
    internal sealed class SimulatedDevice : IDevice
    {
        // The UART-like service: commands in through the write characteristic, answers out through the notify one.
        private static readonly Guid ServiceId = Guid.Parse("6e400001-b5a3-f393-e0a9-e50e24dcca9e");
        private static readonly Guid WriteId = Guid.Parse("6e400002-b5a3-f393-e0a9-e50e24dcca9e");
        private static readonly Guid NotifyId = Guid.Parse("6e400003-b5a3-f393-e0a9-e50e24dcca9e");

        private readonly SimulatedAdapter adapter;
        private readonly SimulatedService service;
        private readonly SimulatedCharacteristic notifyCharacteristic;
        private readonly object deliveryLock = new object();
        private Task deliveries = Task.CompletedTask;
        private NodeLink link;

        public SimulatedDevice(SimulatedAdapter adapter, SimulatedNode node)
        {
            this.adapter = adapter;
            Node = node;
            Id = Guid.Parse("00000000-0000-0000-0000-" + new string(node.Mac.Where(Uri.IsHexDigit).ToArray()).PadLeft(12, '0').Substring(0, 12));
            notifyCharacteristic = new SimulatedCharacteristic(this, NotifyId, true);
            service = new SimulatedService(ServiceId, new SimulatedCharacteristic(this, WriteId, false), notifyCharacteristic);
        }

        public SimulatedNode Node { get; }

        public Guid Id { get; }

        public string Name
        {
            get { return Node.Name; }
        }

        public int Rssi
        {
            get { return Node.Rssi; }
        }

        public DeviceState State { get; internal set; }

        /// <summary>StartUpdatesAsync was called on the notify characteristic during this link.</summary>
        internal bool Notifying { get; set; }

        public async Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default)
        {
            await Task.Delay(SimulatedNodes.REPLY_MS, cancellationToken).ConfigureAwait(false);
            if (State != DeviceState.Connected)
                throw new InvalidOperationException("Device " + Name + " is not connected.");
            return new IService[] { service };
        }

        #region -----Link (under SimulatedNodes.SyncRoot)-----

        /// <summary>Opens the link to the node; false when it is out of range.</summary>
        internal bool Open()
        {
            if (!Node.InRange)
                return false;

            NodeLink opened = null;
            opened = new NodeLink(() => adapter.LinkLost(this, opened));
            link = opened;
            Node.Link = opened;
            Notifying = false;
            State = DeviceState.Connected;
            return true;
        }

        /// <summary>Closes the link if it is still Which (any link when null); true when it closed one.</summary>
        internal bool Close(NodeLink Which = null)
        {
            if (link == null || (Which != null && link != Which))
                return false;

            if (Node.Link == link)
                Node.Link = null;
            link = null;
            Notifying = false;
            State = DeviceState.Disconnected;
            return true;
        }

        #endregion

        #region -----Commands and answers-----

        /// <summary>The node runs the written text now; its answers are queued. False when there is no link.</summary>
        internal bool Write(byte[] data)
        {
            List<NodeReply> replies = new List<NodeReply>();
            NodeLink current;
            lock (SimulatedNodes.SyncRoot)
            {
                current = link;
                if (current == null || Node.Link != current)
                    return false;
                Node.Execute(new string(data.Select(b => (char)b).ToArray()), replies);
            }

            if (replies.Count > 0)
            {
                lock (deliveryLock)
                {
                    deliveries = deliveries.ContinueWith(t => DeliverAsync(current, replies), TaskScheduler.Default).Unwrap();
                }
            }
            return true;
        }

        /// <summary>Notifies the answers one by one, after the node's reply time, while the link lasts.</summary>
        private async Task DeliverAsync(NodeLink from, List<NodeReply> replies)
        {
            foreach (NodeReply reply in replies)
            {
                await Task.Delay(reply.FromMesh ? SimulatedNodes.MESH_REPLY_MS : SimulatedNodes.REPLY_MS).ConfigureAwait(false);
                if (link != from)
                    return;

                if (reply.DropsLink)
                {
                    adapter.LinkLost(this, from);
                    return;
                }

                if (!Notifying)
                    continue;

                try
                {
                    notifyCharacteristic.Notify((reply.Text + "\r\n").Select(c => (byte)c).ToArray());
                }
                catch (Exception ex)
                {
                    Debug.WriteLine("Plugin.BLE - ValueUpdated handler threw: " + ex.Message);
                }
            }
        }

        #endregion
    }
}
