/*
 * A tile view bound to a SampleDynamicScene that raises app-wide events through App.RaiseEvent,
 * with the bound item as Data. Tapping the tile fades it and sends EventTouchItem; tapping the
 * visible delete button pulses it and sends EventSelectedItem.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.App;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneSettingsItemTemplate : ContentView
    {
        #region Local Properties

        /// <summary>
        /// Shared by both handlers and replaced on every tap.
        /// </summary>
        EndOperationEventArgs Event;

        #endregion Local Properties


        public DynamicSceneSettingsItemTemplate()
        {
            try
            {
                // A failed layout load is swallowed, leaving the view empty.
                InitializeComponent();
            }
            catch (Exception)
            {

            }
        }

        async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                //play animation
                await AnimateItem(this, 500);

                // A null BindingContext casts to null and is still sent as Data; any other type
                // throws and is swallowed, so no event is raised.
                SampleDynamicScene Item = (SampleDynamicScene)this.BindingContext;
                this.Event = new App.EndOperationEventArgs(EnumEventType.EventTouchItem);
                this.Event.Data = Item;
                App.RaiseEvent(this, this.Event);

            }
            catch (Exception)
            {

            }
        }

        async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            // Each half gets duration / 2, so 500 gives 250 ms down to 0.5 and 250 ms back.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.btnDelete.IsVisible)
                {
                    Double ScaleFactor = 1.3;
                    uint AnimationSpeed = 50;
                    // Up in 50 ms, hold 100 ms, back in 50 ms, so the event fires about 200 ms
                    // after the tap.
                    await btnDelete.ScaleTo(ScaleFactor, AnimationSpeed, Easing.Linear);
                    await Task.Delay(100);
                    await btnDelete.ScaleTo(1, AnimationSpeed, Easing.Linear);



                    SampleDynamicScene Item = (SampleDynamicScene)this.BindingContext;
                    this.Event = new App.EndOperationEventArgs(EnumEventType.EventSelectedItem);
                    this.Event.Data = Item;
                    App.RaiseEvent(this, this.Event);
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
