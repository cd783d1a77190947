// Stand-in for Plugin.BLE: the radio.
namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        BluetoothState State { get; }

        IAdapter Adapter { get; }
    }
}
