/*
 * Builds the side menu as a scrollable stack: for each category a bold caption followed by one
 * tappable label per entry, and a tap hands that entry to the NavigationService given to the
 * constructor.
 */
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The side menu: the entries of SamplesDefinition for the current user, grouped by category.
    /// </summary>
    public class MainMenuPage : ContentPage
    {
        readonly NavigationService _navigationService;

        public MainMenuPage(NavigationService navigationService)
        {
            _navigationService = navigationService;
            Title = AppResources.txtAppName;

            var menu = new StackLayout();
            foreach (var group in SamplesDefinition.SamplesGroupedByCategory)
            {
                menu.Children.Add(new Label { Text = group.Name, FontAttributes = FontAttributes.Bold });
                foreach (var sample in group)
                {
                    var entry = new Label { Text = sample.Name };
                    var tap = new TapGestureRecognizer();
                    // The foreach variable is new on each pass, so each handler opens its own
                    // entry, not the last one.
                    tap.Tapped += async (sender, e) => await _navigationService.NavigateToSampleAsync(sample);
                    entry.GestureRecognizers.Add(tap);
                    menu.Children.Add(entry);
                }
            }
            Content = new ScrollView { Content = menu };
        }
    }
}
