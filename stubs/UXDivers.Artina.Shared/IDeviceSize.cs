// Stand-in for the Grial UI kit: IDeviceSize, the screen size a platform part reports (UXDivers.Artina.Shared.Droid's DeviceSize).
namespace UXDivers.Artina.Shared
{
    public interface IDeviceSize
    {
        int ScreenWidth { get; }

        int ScreenHeight { get; }
    }
}
