/*
 * Changes the app's theme by setting the resource dictionary type that the application resources
 * merge with. The change is posted to the main thread because it touches UI resources.
 */
using Xamarin.Forms;

namespace Draderex
{
    public static class Settings
    {
        public static void SetTheme(Theme theme)
        {
            Device.BeginInvokeOnMainThread(() =>
            {

                switch (theme)
                {
                    case Theme.Dark:
                        Application.Current.Resources.MergedWith = typeof(GrialDarkTheme);
                        break;

                    case Theme.Enterprise:
                        Application.Current.Resources.MergedWith = typeof(GrialEnterpriseTheme);
                        break;

                    case Theme.Light:
                        Application.Current.Resources.MergedWith = typeof(GrialLightTheme);
                        break;

                    // Any other Theme value falls back to MyAppTheme.
                    default:
                        Application.Current.Resources.MergedWith = typeof(MyAppTheme);
                        break;
                }


            });
        }
    }
}
