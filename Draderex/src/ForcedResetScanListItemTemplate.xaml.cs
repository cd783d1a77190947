/*
 * Handles taps on a list tile. A tap on a fully opaque, unselected tile pulses it and raises a
 * touch event carrying its bound SampleCategory. If a double touch is flagged instead, or the tile
 * is faded and selected, the tap toggles delete selection through OpacityItem. The flags are
 * static, so all tiles share them.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    public partial class ForcedResetScanListItemTemplate : ContentView
    {
        private App.EndOperationEventArgs Event;
        public static bool bItemToDeleteSelected;
        public static bool bDoubleTouch;

        public ForcedResetScanListItemTemplate()
        {
            InitializeComponent();
            bItemToDeleteSelected = false;
        }

        async Task AnimateItem(View uiElement, uint duration)
        {
            // The opacity read here is restored instead of 1. Each half takes duration/2, for
            // example 250 ms of 500.
            double originalOpacity = uiElement.Opacity;

            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }


        async Task OpacityItem(View uiElement)
        {
            // If the item is faded (transparent < 1), deselect it
            if (uiElement.Opacity < 1)
            {
                // The flag is published before the tile scales back and fades in, so listeners see
                // the deselection first.
                bItemToDeleteSelected = false;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = bItemToDeleteSelected;
                App.RaiseEvent(this, Event);

                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                await uiElement.ScaleTo(1, 250, Easing.Linear);
                await uiElement.FadeTo(1, 250, Easing.CubicIn);
            }
            // If it is selected mark to delete and reduce the transparency
            else
            {
                bItemToDeleteSelected = true;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = bItemToDeleteSelected;
                App.RaiseEvent(this, Event);

                // A selected tile ends at 0.25 opacity and 0.75 scale, which the Opacity < 1
                // checks later detect.
                await uiElement.FadeTo((float)0.25, 250, Easing.CubicIn);
                await uiElement.ScaleTo(0.75, 250, Easing.Linear);

                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }
        }





        private async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                // Cleared before the 500 ms pulse. If it is true afterwards, it was set during the
                // await, and the tap toggles selection instead of sending a touch.
                bDoubleTouch = false;

                // Only when there is opacity and nothing selected (a simple touch)
                if (this.Opacity == 1 && !bItemToDeleteSelected)
                {

                    await AnimateItem(this, 500);

                    if (!bDoubleTouch)
                    {
                        // Send an event relisted to the element touched (work at regular look)
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                        Event.Data = (SampleCategory)((ForcedResetScanListItemTemplate)sender).BindingContext;
                        App.RaiseEvent(this, Event);
                        return;
                    }

                    // Selection happens only while Bluetooth is not scanning.
                    if (!App.Bluetooth.Adapter.IsScanning && !bItemToDeleteSelected)
                    {
                        await OpacityItem(this);
                        return;
                    }
                }
                else if (this.Opacity < 1 && bItemToDeleteSelected)
                {
                    // A tap on a faded, selected tile deselects it.
                    await OpacityItem(this);
                }
                
            }
            catch(Exception)
            {
            }
        }
    }
}
