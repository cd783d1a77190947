// Stand-in for the Grial UI kit: IDeviceSize, the screen size a platform part reports (003's DeviceSize).
namespace UXDivers.Artina.Shared
{
    public interface IDeviceSize
    {
        int ScreenWidth { get; }

        int ScreenHeight { get; }
    }
}
