// Stand-in for Plugin.BLE: the argument of the adapter's device events.
namespace Plugin.BLE.Abstractions.EventArgs
{
    public class DeviceEventArgs : System.EventArgs
    {
    }
}
