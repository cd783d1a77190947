/*
 * Shows one circadian cycle slot as a tappable tile, with translated labels, and reports taps on
 * the tile or its delete button through App.RaiseEvent, passing the bound CircadianCycleSlot as
 * event data. Both handlers share a static busy flag, so while one item is animating, taps on
 * every item are ignored.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CircadianSettingsItemTemplate : ContentView
    {
        /// <summary>
        /// Static, so a single flag covers all instances. Each handler sets it before awaiting and
        /// clears it at the end, even when an exception was swallowed.
        /// </summary>
        static bool WaitTouchItem;
        App.EndOperationEventArgs Event;

        public CircadianSettingsItemTemplate()
        {
            InitializeComponent();

            lblTitleTimeStart.Text = AppResources.txtTimeStart;
            lblTitleTimeEnd.Text = AppResources.txtTimeEnd;
            lblTitleLightIntensity.Text = AppResources.txtTitleLightIntensity.ToUpper();
            lblTitleTemperatureColor.Text = AppResources.txtTitleTemperatureColor.ToUpper();

            // Building any new item clears the shared flag, including one set by another item's
            // tap that is still in progress.
            WaitTouchItem = false;
        }

        async void OnTileTappeded(object sender, EventArgs e)
        {
            if (WaitTouchItem)
                return;

            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem = true;

                    // The tile's handler expects the sender to be this template. A different
                    // sender makes the cast throw, and the catch below ends the tap without
                    // raising an event.
                    CircadianSettingsItemTemplate tappedItem = (CircadianSettingsItemTemplate)sender;
                    CircadianCycleSlot SlotSelected = (CircadianCycleSlot)tappedItem.BindingContext;

                    // The event is raised only after the fade finishes, about 500 ms later.
                    await AnimateItem(this, 500);

                    //send event
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                    Event.Data = SlotSelected;
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception ex)
            {
            }

            WaitTouchItem = false;
        }

        private async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;

            // The duration is split evenly, so 500 gives a 250 ms fade to half opacity and a 250
            // ms fade back to the starting opacity.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }


        async void btnDelete_Tapped(object sender, EventArgs e)
        {
            if (WaitTouchItem)
                return;

            try
            {
                if (!WaitTouchItem)
                {
                    WaitTouchItem= true;

                    //check isVisible property
                    if (btnDelete.IsVisible)
                    {
                        // A pulse of 50 ms grow, 100 ms hold and 50 ms shrink runs before the
                        // delete event is sent.
                        await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await btnDelete.ScaleTo(1, 50, Easing.Linear);

                        CircadianCycleSlot SlotSelected = (CircadianCycleSlot)this.BindingContext;

                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventDeleteItem);
                        Event.Data = SlotSelected;
                        App.RaiseEvent(this, Event);
                    }
                }

            }
            catch (Exception ex)
            {
            }

            WaitTouchItem = false;
        }


    }





}
