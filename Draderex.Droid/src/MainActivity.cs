/*
 * Starts the Android activity: it initialises Xamarin.Forms, stores screen width, height and
 * density in App's static fields, then loads the shared App. The sizes are set first so they are
 * already in place when App is constructed.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using UXDivers.Artina.Shared.Droid;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Draderex.Droid
{
    /// <summary>
    /// ConfigurationChanges keeps the activity alive across rotation and screen-size changes, so
    /// OnCreate does not run again for those.
    /// </summary>
    [Activity(Label = "Draderex", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Forms.Init(this, bundle);

            var size = new DeviceSize();
            App.ScreenWidth = size.ScreenWidth;
            App.ScreenHeight = size.ScreenHeight;
            App.ScreenDensity = Resources.DisplayMetrics.Density;

            LoadApplication(new App());
        }
    }
}
