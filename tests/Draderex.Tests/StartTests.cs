/*
 * Drives the app through a Phone object with text commands and checks the screen text that Screen
 * and Do return, each starting with a "== PageName" header. Every test opens its own Phone in a
 * using block and also reads static App state.
 */
using Xunit;

namespace Draderex.Tests
{
    /// <summary>
    /// Build, start and CI: the app starts through the head to its first page.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsAccessModesAndTheirHelp()
        {
            using (var phone = new Phone())
            {
                Assert.StartsWith("== SelectionAccessModePage", phone.Screen);
                Assert.Contains("Label lblBasic \"Basic\"", phone.Screen);
                Assert.Contains("Label lblAdvanced \"Advanced\"", phone.Screen);

                // A popup is marked "(popup)" after its name, and closing it should bring the
                // access mode page back to the head of the screen.
                var help = phone.Do("tap imgHelpAdvanced");
                Assert.Contains("== WelcomePagePopup (popup)", help);
                Assert.Contains("Advanced mode", help);

                Assert.StartsWith("== SelectionAccessModePage", phone.Do("tap imgClose"));
            }
        }

        [Fact]
        public void BasicModeSavesTheLocalUserAndAsksForAFirstNetwork()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap lblBasic");
                // The popup and the user state are checked on the text returned by the wait
                // command, not by the tap.
                var screen = phone.Do("wait 1");

                // The cast fails the test if the detail page is not a NavigationPage.
                Assert.IsType<NetworkList>(((Xamarin.Forms.NavigationPage)App.MasterDetailPage.Detail).CurrentPage);
                Assert.StartsWith("== InputPopup (popup)", screen);
                Assert.Contains("Entry txtInputEntry", screen);
                Assert.True(App.CurrentUser.IsLogged);
                Assert.Equal(AppUser.Typeusr.Local, App.CurrentUser.Usertype);

                var menu = SamplesDefinition.SamplesGroupedByCategory;
                // Passes if any category group holds the switch-to-advanced page.
                Assert.Contains(menu, group => group.Exists(sample => sample.PageType == typeof(SwitchToAdvancedModePage)));
            }
        }

        [Fact]
        public void AdvancedModeOpensAnEmptyLoginWhoseHomeGoesBack()
        {
            using (var phone = new Phone())
            {
                var login = phone.Do("tap lblAdvanced");
                Assert.StartsWith("== SimpleLoginPage", login);
                // An empty entry dumps as its placeholder in brackets, then "= " and nothing
                // before the newline.
                Assert.Contains("Entry txtUserName [E-mail] = \n", login);
                phone.Do("wait 1");
                // Takes the footer from the topmost modal page, and the failure message reports
                // its measured width.
                var footer = (Xamarin.Forms.View)System.Linq.Enumerable.Last(App.Current.MainPage.Navigation.ModalStack).FindByName("rowFoother");
                Assert.True(footer.Width > 100, "the footer is " + footer.Width + " wide");

                Assert.StartsWith("== SelectionAccessModePage", phone.Do("tap imgHomePage"));
            }
        }

        [Fact]
        public void SecondStartFindsTheSavedUser()
        {
            using (var phone = new Phone())
            {
                phone.Do("tap lblBasic");
                // Restart keeps the user saved by the basic mode tap, so the next start opens the
                // login with it filled in.
                phone.Restart();
                var screen = phone.Do("wait 1");

                Assert.False(App.CurrentUser.UserUnknown);
                Assert.StartsWith("== SimpleLoginPage", screen);
                Assert.Contains("Entry txtUserName [E-mail] = LocalUser", screen);
            }
        }
    }
}
