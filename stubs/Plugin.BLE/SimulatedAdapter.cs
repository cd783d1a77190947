// Stand-in for Plugin.BLE: the adapter. For now there are no nodes: a scan finds nothing and ends at once.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public class SimulatedAdapter : IAdapter
    {
        public bool IsScanning { get; private set; }

        public IReadOnlyList<IDevice> DiscoveredDevices { get; } = Array.Empty<IDevice>();

        public IReadOnlyList<IDevice> ConnectedDevices { get; } = Array.Empty<IDevice>();

#pragma warning disable CS0067 // raised once there are simulated nodes to find and lose
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;
#pragma warning restore CS0067

        public event EventHandler ScanTimeoutElapsed;

        /// <summary>Scans: finds nothing, then reports the scan's end through ScanTimeoutElapsed.</summary>
        public Task StartScanningForDevicesAsync(CancellationToken cancellationToken = default)
        {
            ScanTimeoutElapsed?.Invoke(this, EventArgs.Empty);
            return Task.CompletedTask;
        }
    }
}
