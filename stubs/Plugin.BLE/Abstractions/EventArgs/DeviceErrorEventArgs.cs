// Stand-in for Plugin.BLE: the argument of DeviceConnectionLost.
namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceErrorEventArgs : DeviceEventArgs
    {
    }
}
