/*
 * Shows a small label inside a rounded Frame; its text, text colour and background colour are
 * bindable properties. Each property's change callback copies the new value straight onto the
 * inner Label or Frame. The constructor seeds those controls from the properties' current values,
 * which at that point are the defaults: empty text, white on red.
 */
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// A small round badge showing a text (a count) on a coloured background.
    /// </summary>
    public class Badge : ContentView
    {
        /// <summary>
        /// The callback runs only when the value actually changes, so setting the same text again
        /// does nothing.
        /// </summary>
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge), string.Empty,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).label.Text = (string)newValue);

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.White,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).label.TextColor = (Color)newValue);

        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(Badge), Color.Red,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).frame.BackgroundColor = (Color)newValue);

        private readonly Label label;
        private readonly Frame frame;

        public Badge()
        {
            // The change callbacks use label and frame, but they do not run for the defaults, so
            // nothing touches these fields before they are built here.
            label = new Label
            {
                Text = BadgeText,
                TextColor = BadgeTextColor,
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            // Padding 6,2, a minimum size of 20 and a corner radius of 10 keep a one-digit badge
            // roughly round.
            frame = new Frame
            {
                Content = label,
                BackgroundColor = BadgeBackgroundColor,
                CornerRadius = 10,
                HasShadow = false,
                Padding = new Thickness(6, 2),
                MinimumHeightRequest = 20,
                MinimumWidthRequest = 20
            };
            Content = frame;
            // InputTransparent lets taps pass through the badge to the view underneath.
            InputTransparent = true;
        }

        public string BadgeText
        {
            get { return (string)GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

        public Color BadgeTextColor
        {
            get { return (Color)GetValue(BadgeTextColorProperty); }
            set { SetValue(BadgeTextColorProperty, value); }
        }

        public Color BadgeBackgroundColor
        {
            get { return (Color)GetValue(BadgeBackgroundColorProperty); }
            set { SetValue(BadgeBackgroundColorProperty, value); }
        }
    }
}
