// Stand-in for Xamarin.Forms' Android DeviceInfo: the simulated phone's screen, 1080x1920 pixels at density 3, portrait.
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    sealed class HeadlessDeviceInfo : DeviceInfo
    {
        const double Density = global::Android.Views.Display.PixelDensity;

        public HeadlessDeviceInfo()
        {
            // Always starts portrait; the real Android DeviceInfo reads the device's orientation.
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(global::Android.Views.Display.PixelWidth, global::Android.Views.Display.PixelHeight);

        public override Size ScaledScreenSize => new Size(PixelScreenSize.Width / Density, PixelScreenSize.Height / Density);

        public override double ScalingFactor => Density;
    }
}
