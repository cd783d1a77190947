// Stand-in for Plugin.BLE: a GATT characteristic (written to, or notifying its value).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface ICharacteristic
    {
        Guid Id { get; }

        bool CanWrite { get; }

        /// <summary>The characteristic notifies (StartUpdatesAsync, ValueUpdated).</summary>
        bool CanUpdate { get; }

        /// <summary>The last value written or notified.</summary>
        byte[] Value { get; }

        /// <summary>Raised for each notification once StartUpdatesAsync was called.</summary>
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>Writes data; false when the write failed (no link).</summary>
        Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default);

        Task StartUpdatesAsync();
    }
}
