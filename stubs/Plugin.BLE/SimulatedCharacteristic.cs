// Stand-in for Plugin.BLE: a characteristic of a simulated BLL node: the write one (commands) or the notify one (replies).
using System;
using System.Threading;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    internal sealed class SimulatedCharacteristic : ICharacteristic
    {
        private readonly SimulatedDevice device;

        public SimulatedCharacteristic(SimulatedDevice device, Guid id, bool notifies)
        {
            this.device = device;
            Id = id;
            CanUpdate = notifies;
            CanWrite = !notifies;
            Value = new byte[0];
        }

        public Guid Id { get; }

        public bool CanWrite { get; }

        public bool CanUpdate { get; }

        public byte[] Value { get; private set; }

        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>The node runs what was written at once; its answers come later through the notify characteristic.</summary>
        public Task<bool> WriteAsync(byte[] data, CancellationToken cancellationToken = default)
        {
            if (!CanWrite || data == null)
                return Task.FromResult(false);
            Value = data;
            return Task.FromResult(device.Write(data));
        }

        public Task StartUpdatesAsync()
        {
            if (CanUpdate)
                device.Notifying = true;
            return Task.CompletedTask;
        }

        /// <summary>A notification from the node.</summary>
        internal void Notify(byte[] data)
        {
            Value = data;
            ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
        }
    }
}
