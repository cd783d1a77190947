// Stand-in for Plugin.BLE: the radio, always on, with the simulated adapter.
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    internal sealed class SimulatedBluetoothLE : IBluetoothLE
    {
        public BluetoothState State => BluetoothState.On;

        public IAdapter Adapter { get; } = new SimulatedAdapter();
    }
}
