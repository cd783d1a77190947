// Stand-in for Plugin.BLE: the radio's state (here always on).
namespace Plugin.BLE.Abstractions
{
    public enum BluetoothState
    {
        On,
    }
}
