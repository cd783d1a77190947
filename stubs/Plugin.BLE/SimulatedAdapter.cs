// Stand-in for Plugin.BLE: the adapter, scanning for and connecting to the simulated BLL nodes (Simulation/SimulatedNodes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Simulation;

namespace Plugin.BLE
{
    /// <summary>
    /// Scans find the simulated nodes in range (DeviceDiscovered, then ScanTimeoutElapsed when
    /// ScanTimeout has run out); connects open a link to a node; a link the node drops (reset,
    /// out of range) raises DeviceConnectionLost.
    /// </summary>
    public class SimulatedAdapter : IAdapter
    {
        private readonly object gate = new object();
        private readonly Dictionary<SimulatedNode, SimulatedDevice> devices = new Dictionary<SimulatedNode, SimulatedDevice>();
        private readonly List<IDevice> discovered = new List<IDevice>();
        private readonly List<IDevice> connected = new List<IDevice>();
        private CancellationTokenSource scanCancellation;

        public int ScanTimeout { get; set; } = 10000;

        public bool IsScanning { get; private set; }

        public IReadOnlyList<IDevice> DiscoveredDevices
        {
            get
            {
                lock (gate)
                {
                    return discovered.ToList();
                }
            }
        }

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get
            {
                lock (gate)
                {
                    return connected.ToList();
                }
            }
        }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public event EventHandler ScanTimeoutElapsed;

        #region -----Scan-----

        /// <summary>
        /// Clears DiscoveredDevices, finds the nodes in range (shortly after the start), and ends
        /// after ScanTimeout with ScanTimeoutElapsed; stopped early, it ends without the event.
        /// Events are raised on the caller's context, as the library does.
        /// </summary>
        public async Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default)
        {
            CancellationTokenSource cancellation;
            lock (gate)
            {
                if (IsScanning)
                    return;
                IsScanning = true;
                discovered.Clear();
                cancellation = scanCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            }

            try
            {
                // Unlike Plugin.BLE, which reports each device as its advertisement arrives, every
                // node in range is found in one batch after DISCOVERY_MS, capped to ScanTimeout. A
                // node that comes into range later in the same scan is not found.
                int discovery = Math.Min(SimulatedNodes.DISCOVERY_MS, Math.Max(0, ScanTimeout));
                await Task.Delay(discovery, cancellation.Token);

                foreach (SimulatedNode node in SimulatedNodes.All.Where(n => n.InRange))
                {
                    IDevice device = DeviceOf(node);
                    // serviceUuids is ignored here, unlike Plugin.BLE, which reports only devices
                    // advertising those services; only deviceFilter narrows what is reported.
                    if (deviceFilter != null && !deviceFilter(device))
                        continue;
                    lock (gate)
                    {
                        if (discovered.Contains(device))
                            continue;
                        discovered.Add(device);
                    }
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = device });
                }

                await Task.Delay(Math.Max(0, ScanTimeout - discovery), cancellation.Token);
                EndScan(cancellation);
                ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            }
            catch (OperationCanceledException)
            {
                EndScan(cancellation);
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            CancellationTokenSource cancellation;
            lock (gate)
            {
                cancellation = scanCancellation;
                cancellation?.Cancel();
            }
            // Stopped at once, as the library does, even when the scan's own continuation waits
            // for a main loop that no longer runs.
            if (cancellation != null)
                EndScan(cancellation);
            return Task.CompletedTask;
        }

        private void EndScan(CancellationTokenSource cancellation)
        {
            lock (gate)
            {
                if (scanCancellation != cancellation)
                    return;
                scanCancellation = null;
                IsScanning = false;
            }
        }

        private SimulatedDevice DeviceOf(SimulatedNode node)
        {
            lock (gate)
            {
                SimulatedDevice device;
                if (!devices.TryGetValue(node, out device))
                {
                    device = new SimulatedDevice(this, node);
                    devices[node] = device;
                }
                return device;
            }
        }

        #endregion

        #region -----Connection-----

        public async Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default)
        {
            SimulatedDevice simulated = device as SimulatedDevice;
            // A null device ends here with a plain ArgumentException, while Plugin.BLE throws
            // ArgumentNullException for it.
            if (simulated == null)
                throw new ArgumentException("Not a device of this adapter.", nameof(device));

            if (simulated.State == DeviceState.Connected)
                return;

            simulated.State = DeviceState.Connecting;
            try
            {
                await Task.Delay(SimulatedNodes.CONNECT_MS, cancellationToken);
            }
            catch (OperationCanceledException)
            {
                simulated.State = DeviceState.Disconnected;
                throw;
            }

            bool opened;
            lock (SimulatedNodes.SyncRoot)
            {
                opened = SimulatedNodes.Nodes.Contains(simulated.Node) && simulated.Open();
            }
            if (!opened)
            {
                simulated.State = DeviceState.Disconnected;
                throw new DeviceConnectionException(simulated.Id, simulated.Name, "The device did not answer the connection.");
            }

            lock (gate)
            {
                if (!connected.Contains(simulated))
                    connected.Add(simulated);
            }
        }

        public async Task DisconnectDeviceAsync(IDevice device)
        {
            SimulatedDevice simulated = device as SimulatedDevice;
            if (simulated == null)
                return;

            lock (SimulatedNodes.SyncRoot)
            {
                simulated.Close();
            }
            lock (gate)
            {
                connected.Remove(simulated);
            }
            await Task.Delay(SimulatedNodes.REPLY_MS);
        }

        /// <summary>The node dropped the link (reset, out of range): DeviceConnectionLost.</summary>
        internal void LinkLost(SimulatedDevice device, NodeLink link)
        {
            lock (SimulatedNodes.SyncRoot)
            {
                if (!device.Close(link))
                    return;
            }
            lock (gate)
            {
                connected.Remove(device);
            }
            DeviceConnectionLost?.Invoke(this, new DeviceErrorEventArgs { Device = device });
        }

        #endregion
    }
}
