// Stand-in for the Grial UI kit: DeviceOrientations, the orientations IDeviceOrientation reports.
namespace UXDivers.Artina.Shared
{
    public enum DeviceOrientations
    {
        Portrait,
        Landscape,
        Undefined
    }
}
