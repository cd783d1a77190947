/*
 * Shows one DALI driver as a single-row grid tile and raises a tap event for it. The bindings read
 * ExtraBackgroundColor, Icon, Title and Body from the bound item. A tap fades the tile to half
 * opacity and back. Only after that does it send EventTouchItem through App.RaiseEvent, with the
 * BindingContext cast to LampDetails as the event's Data.
 */
using System;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Row of ConfigDaliBusInterfacePage: one DALI driver (state colour, icon, name, type). A tap
    /// raises EventTouchItem with the driver's LampDetails as Data.
    /// </summary>
    public class ConfigDaliBusInterfaceItemTemplate : ContentView
    {
        public ConfigDaliBusInterfaceItemTemplate()
        {
            BoxView boxColor = new BoxView();
            boxColor.SetBinding(BoxView.BackgroundColorProperty, "ExtraBackgroundColor");

            Image imgIcon = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            imgIcon.SetBinding(Image.SourceProperty, "Icon");

            Label lblName = new Label { TextColor = Color.Black, LineBreakMode = LineBreakMode.TailTruncation, VerticalTextAlignment = TextAlignment.Center };
            lblName.SetBinding(Label.TextProperty, "Title");

            Label lblType = new Label { TextColor = Color.Gray, VerticalTextAlignment = TextAlignment.Center };
            lblType.SetBinding(Label.TextProperty, "Body");

            Grid grid = new Grid { BackgroundColor = Color.WhiteSmoke, ColumnSpacing = 20, Margin = new Thickness(10, 5, 10, 5) };
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = 80 });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            // The colour box and the icon share cell (0,0), which is the 80-wide first column. The
            // icon is added later, so it is drawn above the box and the box acts as its coloured
            // backdrop.
            grid.Children.Add(boxColor, 0, 0);
            grid.Children.Add(imgIcon, 0, 0);
            grid.Children.Add(lblName, 1, 0);
            grid.Children.Add(lblType, 2, 0);

            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += OnTileTapped;
            GestureRecognizers.Add(tap);

            Content = grid;
        }

        async void OnTileTapped(object sender, EventArgs e)
        {
            // An exception from the fade, the cast or App.RaiseEvent is swallowed here, so a
            // failed tap ends silently after the fade.
            try
            {
                // Each fade is awaited, so the event is raised only after both 250 ms animations
                // finish, about half a second after the tap.
                await this.FadeTo(0.5, 250, Easing.CubicIn);
                await this.FadeTo(1, 250, Easing.CubicIn);

                App.EndOperationEventArgs Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                // A null BindingContext casts to null, and the event is then raised with null
                // Data. A context of any other type throws InvalidCastException, which the catch
                // swallows, so no event is raised.
                Event.Data = (LampDetails)BindingContext;
                App.RaiseEvent(this, Event);
            }
            catch (Exception)
            {
            }
        }
    }
}
