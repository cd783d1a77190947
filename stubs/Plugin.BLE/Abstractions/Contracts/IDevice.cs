// Stand-in for Plugin.BLE: a Bluetooth LE device as the app sees it.
namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IDevice
    {
        string Name { get; }

        int Rssi { get; }

        DeviceState State { get; }
    }
}
