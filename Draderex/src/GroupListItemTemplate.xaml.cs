/*
 * Handles a tap on a list tile by dimming the view briefly and then raising an app-wide touch-item
 * event that carries the tile's bound Group, so a parent view can react.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupListItemTemplate : ContentView
    {
        /// <summary>
        /// Replaced with a new event object on each tap.
        /// </summary>
        App.EndOperationEventArgs Event;

        public GroupListItemTemplate()
        {
            InitializeComponent();
        }


        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                //Animate item
                await AnimateItem(this, 500);

                //Pass the command to the parent view
                Event = new App.EndOperationEventArgs
                    (App.EnumEventType.EventTouchItem);
                // Needs the sender to be this template bound to a Group; otherwise the cast throws
                // and no event is raised.
                Event.Data = (Group)((GroupListItemTemplate)sender).BindingContext;
                App.RaiseEvent(this, Event);
            }
            catch (Exception)
            {

            }

        }


        /// <summary>
        /// Splits the duration between the two fades, so 500 gives 250 ms down to half opacity and
        /// 250 ms back.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;

            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

    }
}
