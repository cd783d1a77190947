/*
 * Shows one news channel bound as the BindingContext: a tap plays a short fade, then, for
 * non-default channels, flips the subscription, refreshes the tile's color and icon, marks the
 * channel changed and raises an app-wide selected-item event carrying it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChannelListItemTemplate : ContentView
    {
        App.EndOperationEventArgs Event;

        public ChannelListItemTemplate()
        {
            InitializeComponent();
        }

        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {

                // The toggle runs only after the fade finishes.
                await AnimateItem(this, 500);
                var channel = (NewsChannel)BindingContext;
                // Default channels stay unchanged and raise no event.
                if(!channel.isdefault)
                {
                    channel.IsSubscribed = !channel.IsSubscribed;
                    bkgChannel.BackgroundColor = channel.BackgroundColor;
                    imgChannel.Source = channel.Icon;
                    channel.ischanged = true;
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    Event.Data = channel;
                    App.RaiseEvent(channel, Event);
                }
               

            }
            catch (Exception)
            { }
        }
        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;
            // Each half takes half the duration: 500 gives 250 ms dimming to 0.5 and 250 ms back
            // to the starting opacity.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

    }
}
