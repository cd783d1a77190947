// Stand-in for Plugin.Media: which camera the app asks for (only the value it uses).
namespace Plugin.Media.Abstractions
{
    public enum CameraDevice
    {
        Rear,
    }
}
