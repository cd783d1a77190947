// Stand-in for Android.Util.DisplayMetrics (Mono.Android): size and density of the display, filled in by Display.GetMetrics.
namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public int WidthPixels { get; set; }

        public int HeightPixels { get; set; }

        public float Density { get; set; }

        public int DensityDpi { get; set; }

        public float ScaledDensity { get; set; }

        public float Xdpi { get; set; }

        public float Ydpi { get; set; }
    }
}
