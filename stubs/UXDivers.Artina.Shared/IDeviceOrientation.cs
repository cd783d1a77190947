// Stand-in for the Grial UI kit: IDeviceOrientation, the orientation a platform part reports (UXDivers.Artina.Shared.Droid's DeviceOrientation).
using System;

namespace UXDivers.Artina.Shared
{
    public interface IDeviceOrientation
    {
        DeviceOrientations Orientation { get; }

        bool IsPortrait { get; }

        bool IsLandscape { get; }

        event EventHandler OrientationChanged;
    }
}
