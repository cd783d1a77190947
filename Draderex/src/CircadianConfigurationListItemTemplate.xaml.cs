/*
 * Shows one CircadianCycle as a list item. Tapping the tile, the delete button or the options
 * button plays a short animation, then raises an App event whose Data is the bound CircadianCycle.
 * A static flag, shared by every instance, drops further taps on any item while one handler runs;
 * each handler clears it when done.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircadianConfigurationListItemTemplate : ContentView
    {
        ////*************************************
        ////  Variables
        ////*************************************
        private static bool WaitTouchItem;
        /// <summary>
        /// Reused by all three handlers; holds the last event this instance raised.
        /// </summary>
        private App.EndOperationEventArgs Event;

        ////*************************************
        ////  Constructor
        ////*************************************
        public CircadianConfigurationListItemTemplate()
        {
            InitializeComponent();
            // Because the flag is static, constructing any new item clears it for every instance,
            // even one still animating.
            WaitTouchItem = false;
        }

        ////*************************************
        ////  Methods
        ////*************************************
        private async void OnTileTappeded(object sender, EventArgs e)
        {
            if (WaitTouchItem) return;
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;

                    // The handler casts sender to this view type. A different sender throws, the
                    // catch discards it, and the flag is still cleared.
                    CircadianCycle CircadianSelected = (CircadianCycle)((CircadianConfigurationListItemTemplate)sender).BindingContext;

                    // Awaited before raising the event, so the fade finishes first; 500 ms becomes
                    // two 250 ms halves.
                    await AnimateItem(this, 500);

                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                    Event.Data = CircadianSelected;
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception) { }
            // Runs after success or a caught exception, so taps are accepted again.
            WaitTouchItem = false;
        }
        private async Task AnimateItem(View uiElement, uint duration)
        {
            // The starting opacity is saved so the fade returns to it rather than to 1.
            double originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }
        private async void btnDelete_Tapped(object sender, EventArgs e)
        {
            if (WaitTouchItem) return;
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;

                    // A hidden button raises no event, but the flag is still cleared below.
                    if (btnDelete.IsVisible)
                    {
                        // The pulse is 50 ms up to 1.3, a 100 ms hold and 50 ms back, about 200 ms
                        // before the event.
                        await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);

                        await btnDelete.ScaleTo(1, 50, Easing.Linear);

                        // Reads this view's BindingContext, not the sender's.
                        CircadianCycle CircadianSelected = (CircadianCycle)this.BindingContext;

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventDeleteItem);
                        Event.Data = CircadianSelected;
                        App.RaiseEvent(this, Event);
                    }
                }
            }
            catch (Exception) { }
            WaitTouchItem = false;
        }
        private async void btnOptions_Tapped(object sender, EventArgs e)
        {
            if (WaitTouchItem) return;
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;

                    if (btnOptions.IsVisible)
                    {
                        await btnOptions.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);

                        await btnOptions.ScaleTo(1, 50, Easing.Linear);

                        CircadianCycle CircadianSelected = (CircadianCycle)this.BindingContext;

                        // The options button raises EventSelectedItem, not a separate options
                        // event.
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                        Event.Data = CircadianSelected;
                        App.RaiseEvent(this, Event);
                    }
                }
            }
            catch (Exception) { }
            WaitTouchItem = false;
        }
    }
}
