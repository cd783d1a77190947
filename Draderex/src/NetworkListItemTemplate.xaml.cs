/*
 * Shows one network tile: tapping it fades the view, makes its bound NetworkInfo the current
 * configuration and raises a touch event via App.RaiseEvent. Tapping the visible delete button
 * pulses it and raises a selected-item event carrying that NetworkInfo as Data.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NetworkListItemTemplate : ContentView
    {
        /// <summary>
        /// Reused by both handlers; each tap overwrites it before raising.
        /// </summary>
        App.EndOperationEventArgs Event = null;

        public NetworkListItemTemplate()
        {

            

            try
            {

            InitializeComponent();
            }
            catch (Exception ex)
            {
            }

        }

        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {

                await AnimateItem(this, 500);
                // Casts the sender to this template, so the handler must be wired to this view
                // bound to a NetworkInfo.
                NetworkInfo Network = (NetworkInfo)((NetworkListItemTemplate)sender).BindingContext;
                App.Settings.SetCurrentConfiguration(Network.IDNetwork, true, "");  //aggiorno la scelta
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                App.RaiseEvent(this, Event);
            }
            catch (Exception ex)
            {
            }
        }
         /// <summary>
         /// With 500 ms, fades to 0.5 in 250 ms then back to the starting opacity in 250 ms.
         /// </summary>
         async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }


          async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try { 
                if (btnDelete.IsVisible == true )
                {
                    // Grows to 1.3, pauses, shrinks back: about 200 ms before the event fires.
                    await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnDelete.ScaleTo(1, 50, Easing.Linear);

                    NetworkInfo Network = (NetworkInfo) base.BindingContext;
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    Event.Data = Network;
                    App.RaiseEvent(this, Event);
                }

            }
            catch (Exception ex)
            {
            }
        }
    }
}
