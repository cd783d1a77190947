// Stand-in for the Grial UI kit: IDeviceOrientationServiceLocator, gives the platform's IDeviceOrientation (003's DeviceOrientationLocator).
namespace UXDivers.Artina.Shared
{
    public interface IDeviceOrientationServiceLocator
    {
        IDeviceOrientation Service { get; }
    }
}
