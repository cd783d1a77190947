// Stand-in for Android.Views.Display (Mono.Android): the simulated phone's screen, 1080x1920 pixels at density 3 (360x640 dp).
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public class Display : Java.Lang.Object
    {
        internal const int PixelWidth = 1080;
        internal const int PixelHeight = 1920;
        internal const float PixelDensity = 3f;

        /// <summary>
        /// These are fixed full-screen sizes. On Android, Width, Height and GetMetrics leave out
        /// the system bars, and only GetRealSize includes them.
        /// </summary>
        public int Width => PixelWidth;

        public int Height => PixelHeight;

        public void GetRealSize(Point outSize)
        {
            outSize.X = PixelWidth;
            outSize.Y = PixelHeight;
        }

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            Fill(outMetrics);
        }

        internal static DisplayMetrics CreateMetrics()
        {
            var metrics = new DisplayMetrics();
            Fill(metrics);
            return metrics;
        }

        static void Fill(DisplayMetrics metrics)
        {
            metrics.WidthPixels = PixelWidth;
            metrics.HeightPixels = PixelHeight;
            metrics.Density = PixelDensity;
            metrics.DensityDpi = (int)(160 * PixelDensity);
            metrics.ScaledDensity = PixelDensity;
            metrics.Xdpi = 160 * PixelDensity;
            metrics.Ydpi = 160 * PixelDensity;
        }
    }
}
