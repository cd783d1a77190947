/*
 * Declares four bindable display options for dashboard tiles, each with a default. Each CLR
 * property only wraps GetValue and SetValue on its BindableProperty. Bindings, styles and direct
 * assignments therefore read and write one stored value, which the derived tile templates can
 * read. None of the defaults is null.
 */
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Base of the dashboard tile templates: what a tile shows (background image, background colour,
    /// coloured icon circle) and the colour of its text, set by the page that lays the tiles out.
    /// </summary>
    public class DashboardItemTemplateBase : ContentView
    {
        /// <summary>
        /// Out of the box a tile shows its background image and its icon circle, with no background
        /// colour. ShowBackgroundImage and ShowBackgroundColor start with opposite values.
        /// </summary>
        public static readonly BindableProperty ShowBackgroundImageProperty =
            BindableProperty.Create(nameof(ShowBackgroundImage), typeof(bool), typeof(DashboardItemTemplateBase), true);

        public static readonly BindableProperty ShowBackgroundColorProperty =
            BindableProperty.Create(nameof(ShowBackgroundColor), typeof(bool), typeof(DashboardItemTemplateBase), false);

        public static readonly BindableProperty ShowiconColoredCircleBackgroundProperty =
            BindableProperty.Create(nameof(ShowiconColoredCircleBackground), typeof(bool), typeof(DashboardItemTemplateBase), true);

        /// <summary>
        /// Text defaults to Color.White until the page sets or binds another colour.
        /// </summary>
        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(DashboardItemTemplateBase), Color.White);

        public bool ShowBackgroundImage
        {
            // The unboxing cast cannot fail on the default, because the property is created with
            // typeof(bool) and a bool default.
            get { return (bool)GetValue(ShowBackgroundImageProperty); }
            set { SetValue(ShowBackgroundImageProperty, value); }
        }

        public bool ShowBackgroundColor
        {
            get { return (bool)GetValue(ShowBackgroundColorProperty); }
            set { SetValue(ShowBackgroundColorProperty, value); }
        }

        public bool ShowiconColoredCircleBackground
        {
            get { return (bool)GetValue(ShowiconColoredCircleBackgroundProperty); }
            set { SetValue(ShowiconColoredCircleBackgroundProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}
