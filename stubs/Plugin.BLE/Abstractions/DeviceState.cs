// Stand-in for Plugin.BLE: a device's connection state (only the state the app tests for).
namespace Plugin.BLE.Abstractions
{
    public enum DeviceState
    {
        Disconnected,
    }
}
