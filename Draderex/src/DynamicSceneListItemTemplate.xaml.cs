/*
 * Displays one DynamicScene as a list tile and turns taps into app-wide events. A tile tap plays a
 * fade, and a play or stop tap plays a scale pulse. Each handler awaits its animation, then passes
 * an App.EndOperationEventArgs carrying the bound DynamicScene to App.RaiseEvent.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DynamicSceneListItemTemplate : ContentView
    {
        /// <summary>
        /// All three tap handlers share this field, and each replaces it with a new instance before
        /// raising, so it holds only the latest event.
        /// </summary>
        private App.EndOperationEventArgs Event;

        public DynamicSceneListItemTemplate()
        {
            try
            {
                InitializeComponent();

                lblPlayScene.Text = AppResources.txtPlay;
                lblStopScene.Text = AppResources.txtStop;

            }
            catch (Exception ex)
            {

            }
        }

        private async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                await AnimateItem(this, 500);
                this.Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                // The sender is cast to this view type, so this handler works only when it is
                // attached to the view itself.
                this.Event.Data = (DynamicScene)((DynamicSceneListItemTemplate)sender).BindingContext;
                App.RaiseEvent(this, Event);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// The duration is split between fading to half opacity and fading back, so 500 gives 250
        /// ms each way. It returns to the starting opacity rather than to 1.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        private async void btnPlayScene_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A hidden button raises no event.
                if (btnPlayScene.IsVisible)
                {
                    // The pulse takes about 200 ms before the event is raised: 50 ms up to 1.3
                    // scale, a 100 ms hold, then 50 ms back.
                    await btnPlayScene.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnPlayScene.ScaleTo(1, 50, Easing.Linear);
                    DynamicScene a = (DynamicScene)this.BindingContext;

                    this.Event = new App.EndOperationEventArgs(App.EnumEventType.EventPlayScene);
                    this.Event.Data = a;
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception ex)
            {

            }
        }
        private async void btnStopScene_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (btnStopScene.IsVisible)
                {
                    await btnStopScene.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnStopScene.ScaleTo(1, 50, Easing.Linear);
                    DynamicScene a = (DynamicScene)this.BindingContext;

                    this.Event = new App.EndOperationEventArgs(App.EnumEventType.EventStopScene);
                    this.Event.Data = a;
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
