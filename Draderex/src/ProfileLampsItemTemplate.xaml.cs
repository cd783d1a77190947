/*
 * Code-behind for a dashboard tile bound to a LampDetails: OnTileTappeded flips the lamp's
 * IsChecked, shows or hides CheckFlag to match, then raises an app-wide touch event carrying the
 * count of App.lstItemsSelected.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileLampsItemTemplate : DashboardItemTemplateBase
    {
        private LampDetails detail;
        private App.EndOperationEventArgs Event;
        public ProfileLampsItemTemplate()
        {
            InitializeComponent();
            
        }

        /// <summary>
        /// Fades to half opacity and back, each half taking duration / 2 (integer division), so 300
        /// gives two 150 ms fades.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            // Saved first so the view returns to its own opacity rather than to 1.
            double originalOpacity = uiElement.Opacity;

            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);

            // Fade back to original opacity
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);

        }

        private async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                // Reads the tapped tile's bound LampDetails through the sender, which must be this
                // template type.
                detail = (LampDetails)((ProfileLampsItemTemplate)sender).BindingContext;
                // A checked tile stays in the network, an unchecked one is removed on save. An
                // empty padding tile (no id) is not toggled.
                if (detail.IdLamp == null)
                    return;
                detail.IsChecked = !detail.IsChecked;
                CheckFlag.IsVisible = detail.IsChecked;

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                // The count is read after the toggle, at the moment the event is raised.
                Event.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, Event);
            }
            catch (Exception ex)
            { }
        }
    }
}
