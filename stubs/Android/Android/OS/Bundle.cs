// Stand-in for Android.OS.Bundle (Mono.Android): the saved state handed to OnCreate; the device always starts fresh (null).
namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}
