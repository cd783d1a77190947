using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// A theme Settings.SetTheme merges into the application's resources; the app's own
    /// resources live in App.xaml, so it adds none.
    /// </summary>
    public class GrialDarkTheme : ResourceDictionary
    {
    }
}
