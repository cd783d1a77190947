/*
 * Shows one AlexaConfiguration as a tappable list tile. A tap on the tile fades it and a tap on
 * the delete button pulses it; each then hands the bound item to the static RaiseEvent from App,
 * with an event type telling the two apart. The Event field is replaced on each tap.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.App;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaConfigurationListItemTemplate : ContentView
    {

        EndOperationEventArgs Event;
        public AlexaConfigurationListItemTemplate()
        {
            InitializeComponent();
        }
        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                await AnimateItem(this, 500);
                // The sender must be this template type, or the cast throws, the catch swallows it
                // and no event is raised.
                var theitem = (AlexaConfiguration)((AlexaConfigurationListItemTemplate)sender).BindingContext;
                Event = new EndOperationEventArgs(EnumEventType.EventTouchItem);
                Event.Data = theitem;
                RaiseEvent(this, Event);
            }
            catch (Exception)
            {
            }
        }
        private async Task AnimateItem(Xamarin.Forms.View uiElement, UInt32 duration)
        {
            double originalOpacity = uiElement.Opacity;

            // Integer halving splits the duration evenly, so 500 gives 250 ms down to half opacity
            // and 250 ms back.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }
        async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A hidden button raises nothing.
                if (btnDelete.IsVisible == true)
                {
                    await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnDelete.ScaleTo(1, 50, Easing.Linear);
                    // Reads this view's own BindingContext rather than the sender's.
                    var thepage = (AlexaConfiguration)BindingContext;

                    Event = new EndOperationEventArgs(EnumEventType.EventSelectedItem);
                    Event.Data = thepage;
                    RaiseEvent(this, Event);
                }
            }
            catch (Exception)
            {
            }
        }


    }
}
