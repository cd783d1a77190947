using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Base of pages that draw their own navigation bar; the root page pushes them above a blank
    /// page so that they can go back.
    /// </summary>
    public class CustomNavBarPage : ContentPage
    {
    }
}
