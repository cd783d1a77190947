// Stand-in for Android.OS.Build and BuildVersionCodes (Mono.Android): the simulated phone runs Android 10 (API 29).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Honeycomb = 11,
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        N = 24,
        O = 26,
        P = 28,
        Q = 29,
    }

    public class Build : Java.Lang.Object
    {
        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;

            public static string Release => "10";
        }
    }
}
