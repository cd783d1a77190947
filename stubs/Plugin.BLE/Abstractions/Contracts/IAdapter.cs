// Stand-in for Plugin.BLE: the adapter that scans for devices, connects and holds the connected ones.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IAdapter
    {
        /// <summary>How long a scan runs, in milliseconds.</summary>
        int ScanTimeout { get; set; }

        bool IsScanning { get; }

        /// <summary>The devices seen by the current or last scan (a snapshot).</summary>
        IReadOnlyList<IDevice> DiscoveredDevices { get; }

        /// <summary>The devices with an open link (a snapshot).</summary>
        IReadOnlyList<IDevice> ConnectedDevices { get; }

        event EventHandler<DeviceEventArgs> DeviceDiscovered;

        /// <summary>A link dropped without DisconnectDeviceAsync (the device reset, went out of range).</summary>
        event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        /// <summary>A scan ran its ScanTimeout to the end (not raised when it was stopped).</summary>
        event EventHandler ScanTimeoutElapsed;

        /// <summary>Scans for ScanTimeout ms; the task ends with the scan.</summary>
        Task StartScanningForDevicesAsync(Guid[] serviceUuids = null, Func<IDevice, bool> deviceFilter = null, bool allowDuplicatesKey = false, CancellationToken cancellationToken = default);

        Task StopScanningForDevicesAsync();

        /// <summary>Opens a link; throws DeviceConnectionException when the device cannot be reached.</summary>
        Task ConnectToDeviceAsync(IDevice device, CancellationToken cancellationToken = default);

        Task DisconnectDeviceAsync(IDevice device);
    }
}
