/*
 * Builds a list row in code. An 80-unit first column holds a coloured box with an icon on top, and
 * the network name fills the rest; all of it is bound to the row's BindingContext. A tap fades the
 * row out and back, then reports the network through App.RaiseEvent, so the page reacts through
 * App's event and not through the list's selection.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Row of AlexaNetworksSelectionPage: one network (colour, icon, name). A tap raises
    /// EventTouchItem with the network as Data.
    /// </summary>
    public class AlexaNetworksSelectionItemTemplate : ContentView
    {
        public AlexaNetworksSelectionItemTemplate()
        {
            BoxView boxColor = new BoxView();
            boxColor.SetBinding(BoxView.BackgroundColorProperty, "BackgroundColor");

            Image imgIcon = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            imgIcon.SetBinding(Image.SourceProperty, "Icon");

            Label lblName = new Label { TextColor = Color.Black, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center };
            lblName.SetBinding(Label.TextProperty, "NetworkName");

            Grid grid = new Grid { BackgroundColor = Color.WhiteSmoke, ColumnSpacing = 20, Margin = new Thickness(10, 5, 10, 5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The box and the icon share cell 0,0; the icon is added second, so it is drawn over
            // the coloured box.
            grid.Children.Add(boxColor, 0, 0);
            grid.Children.Add(imgIcon, 0, 0);
            grid.Children.Add(lblName, 1, 0);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += OnTileTapped;
            GestureRecognizers.Add(tap);

            Content = grid;
        }

        /// <summary>
        /// The handler is async void so it fits the Tapped event, and the catch stops any exception
        /// from escaping to the UI thread.
        /// </summary>
        async void OnTileTapped(object sender, EventArgs e)
        {
            try
            {
                await this.FadeTo(0.5, 250, Easing.CubicIn);
                await this.FadeTo(1, 250, Easing.CubicIn);

                // The event fires only after both fades finish, about 500 ms after the tap. If
                // BindingContext is not a NetworkInfo, the cast throws and no event is raised.
                App.EndOperationEventArgs Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                Event.Data = (NetworkInfo)BindingContext;
                App.RaiseEvent(this, Event);
            }
            catch (Exception)
            {
            }
        }
    }
}
