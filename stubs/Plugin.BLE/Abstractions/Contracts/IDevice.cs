// Stand-in for Plugin.BLE: a Bluetooth LE device as the app sees it.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IDevice
    {
        Guid Id { get; }

        /// <summary>The advertised name.</summary>
        string Name { get; }

        int Rssi { get; }

        DeviceState State { get; }

        /// <summary>The services of a connected device.</summary>
        Task<IReadOnlyList<IService>> GetServicesAsync(CancellationToken cancellationToken = default);
    }
}
