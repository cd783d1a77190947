// Stand-in for Plugin.BLE: the entry point, CrossBluetoothLE.Current, the phone's radio.
using Plugin.BLE.Abstractions.Contracts;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        public static IBluetoothLE Current { get; } = new SimulatedBluetoothLE();
    }
}
