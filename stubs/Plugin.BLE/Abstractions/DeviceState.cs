// Stand-in for Plugin.BLE: a device's connection state.
namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
        Connecting,
        Connected,
    }
}
