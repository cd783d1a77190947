// Stand-in for Plugin.BLE: the adapter that scans for devices and holds the connected ones.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IAdapter
    {
        bool IsScanning { get; }

        IReadOnlyList<IDevice> DiscoveredDevices { get; }

        IReadOnlyList<IDevice> ConnectedDevices { get; }

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        event EventHandler ScanTimeoutElapsed;

        Task StartScanningForDevicesAsync(CancellationToken cancellationToken = default);
    }
}
