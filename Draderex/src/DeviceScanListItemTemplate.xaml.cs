/*
 * Draws a tile in the scanned-device list and turns taps on it into app-wide events. A tap on a
 * fully opaque tile fades it briefly, then either raises a touch event carrying its bound
 * SampleCategory or, if the double-touch flag is set and no Bluetooth scan is running, toggles the
 * tile into delete selection. Selection state lives in static flags shared by every tile. Each
 * toggle raises a selected-item event with the new flag value.
 */
using System;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using System.Threading.Tasks;
using Syncfusion.SfCalendar.XForms;
using System.Net.NetworkInformation;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceScanListItemTemplate : ContentView
	{
        private App.EndOperationEventArgs Event;
		/// <summary>
		/// These flags are static, so every tile shares them. While one tile is selected, taps on
		/// other opaque tiles do nothing.
		/// </summary>
		public static bool bItemToDeleteSelected, bDoubleTouch;

		public DeviceScanListItemTemplate ()
		{
			InitializeComponent ();
        }
                       
        #region ANIMATION AND INTERACTION
        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;
            // Each half gets duration / 2, so 500u gives 250 ms fading down to 0.5 and 250 ms
            // fading back.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        async Task OpacityItem(View uiElement)
        {
            // Opacity below 1 means the tile is already selected. The event is raised before the
            // animation, so listeners get the new state first.
            if (uiElement.Opacity < 1)
            {
                bItemToDeleteSelected = false;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = bItemToDeleteSelected;
                // Start An Event
                App.RaiseEvent(this, Event);
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                await uiElement.ScaleTo(1, 250, Easing.Linear);
                await uiElement.FadeTo(1, 250, Easing.CubicIn);
            }
            else
            {
                bItemToDeleteSelected = true;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = bItemToDeleteSelected;
                // Start An Event
                App.RaiseEvent(this, Event);
                // Selected tiles are shown at 0.25 opacity and 0.75 scale. Deselecting reverses
                // the order: scale first, then fade.
                await uiElement.FadeTo(0.25, 250, Easing.CubicIn);
                await uiElement.ScaleTo(0.75, 250, Easing.Linear);
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }
        }        

        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                bDoubleTouch = false;
                if (this.Opacity == 1 && !bItemToDeleteSelected)
				{	
					await AnimateItem(this, 500u);
					// The flag is cleared at the start of each tap and read only after the 500 ms
					// animation, so true here means something set it during that window.
					if (!bDoubleTouch)
					{
						Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                        Event.Data = (SampleCategory)((DeviceScanListItemTemplate)sender).BindingContext;
                        // Start An Event
                        App.RaiseEvent(this, Event);
					}
					else if (!App.Bluetooth.Adapter.IsScanning && !bItemToDeleteSelected)
					    await OpacityItem(this);
				} else if (this.Opacity < 1 && bItemToDeleteSelected)
					await OpacityItem(this);	
            }
            catch (Exception)
            {

            }
        }
        #endregion
    }
}
