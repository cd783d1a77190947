/*
 * Turns taps on a scheduler slot tile and on its delete and enable/disable buttons into app-wide
 * events carrying the bound SlotScheduler, sent through App.RaiseEvent. A static flag lets only
 * one tap handler run at a time across all items. Each handler plays a short animation, raises its
 * event, then clears the flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Threading.Tasks;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SchedulingNetworkItemTemplate : ContentView
    {
        /// <summary>
        /// Static, so one flag is shared by every item instance rather than one per tile.
        /// </summary>
        static bool WaitTouchItem;
        App.EndOperationEventArgs Event;
        public SchedulingNetworkItemTemplate()
        {
            InitializeComponent();
            // Runs for each new item, so creating one clears the flag even while another item's
            // handler is still animating.
            WaitTouchItem = false;
        }

        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;
                    // If the BindingContext is not a SlotScheduler the cast throws, the catch
                    // below ignores it and no event is raised.
                    SlotScheduler SlotSelected = (SlotScheduler)((SchedulingNetworkItemTemplate)sender).BindingContext;
                    // The fade lasts 500 ms in total: 250 ms down to half opacity, then 250 ms
                    // back.
                    await AnimateItem(this, 500);
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                    Event.Data = SlotSelected;
                    App.RaiseEvent(this, Event);
                }
                else return;
            }
            catch (Exception) { }
            // Reached after success or a caught exception; the early return skips it so the
            // running handler keeps the flag.
            WaitTouchItem = false;
        }

        async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;
                    // A tap on a hidden button raises nothing, but the flag is still cleared
                    // below.
                    if (btnDelete.IsVisible)
                    {
                        // The pulse takes about 200 ms: 50 ms to grow to 1.3, a 100 ms pause, then
                        // 50 ms to shrink back.
                        await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await btnDelete.ScaleTo(1.0, 50, Easing.Linear);
                        var Item = (SlotScheduler)BindingContext;
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventDeleteItem);
                        Event.Data = Item;
                        App.RaiseEvent(this, Event);
                    }
                }
                else return;
            }
            catch (Exception) { }
            WaitTouchItem = false;
        }

        async void btnEnableDisable_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;
                    if (btnEnableDisable.IsVisible)
                    {
                        await btnEnableDisable.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await btnEnableDisable.ScaleTo(1.0, 50, Easing.Linear);
                        var Item = (SlotScheduler)BindingContext;
                        // This button's tap is reported as EventSelectedItem, with the bound slot
                        // as data.
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                        Event.Data = Item;
                        App.RaiseEvent(this, Event);
                    }
                }
                else return;

            }
            catch (Exception) { }
            WaitTouchItem = false;

        }

    }

}
