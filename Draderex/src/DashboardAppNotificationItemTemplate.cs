/*
 * Builds a notification tile: a bold, one-line, white title above a smaller white body, both
 * centred. They sit in a padded StackLayout that is centred vertically and coloured by the item's
 * BackgroundColor.
 */
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Tile of a dashboard item flagged IsNotification (BoolMemberTemplateSelector's true template):
    /// its title and body on its background colour.
    /// </summary>
    public class DashboardAppNotificationItemTemplate : ContentView
    {
        public DashboardAppNotificationItemTemplate()
        {
            Label lblTitle = new Label { TextColor = Color.White, FontAttributes = FontAttributes.Bold, HorizontalTextAlignment = TextAlignment.Center, LineBreakMode = LineBreakMode.TailTruncation };
            lblTitle.SetBinding(Label.TextProperty, "Title");

            Label lblBody = new Label { TextColor = Color.White, FontSize = 12, HorizontalTextAlignment = TextAlignment.Center };
            lblBody.SetBinding(Label.TextProperty, "Body");

            StackLayout tile = new StackLayout
            {
                Padding = new Thickness(10),
                VerticalOptions = LayoutOptions.Center,
                Children = { lblTitle, lblBody }
            };
            // The colour is bound on the inner StackLayout rather than on this view. The 10-unit
            // padding is coloured, but any space outside the stack keeps this view's own
            // background.
            tile.SetBinding(VisualElement.BackgroundColorProperty, "BackgroundColor");

            Content = tile;
        }
    }
}
