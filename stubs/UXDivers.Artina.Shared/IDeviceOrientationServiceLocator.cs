// Stand-in for the Grial UI kit: IDeviceOrientationServiceLocator, gives the platform's IDeviceOrientation (UXDivers.Artina.Shared.Droid's DeviceOrientationLocator).
namespace UXDivers.Artina.Shared
{
    public interface IDeviceOrientationServiceLocator
    {
        IDeviceOrientation Service { get; }
    }
}
