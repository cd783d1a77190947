using Xamarin.Forms;

namespace Draderex
{
    public static class NavigationPageHelper
    {
        /// <summary>
        /// Wraps a page in a navigation page without the system bar: every page draws its own
        /// CustomNavBar.
        /// </summary>
        public static NavigationPage Create(Page page)
        {
            NavigationPage.SetHasNavigationBar(page, false);
            return new NavigationPage(page);
        }
    }
}
