/*
 * Shows one EnOcean configuration as a Xamarin.Forms list tile, filling its title labels from
 * localized resources. Tapping the tile or its delete button plays a short animation, then raises
 * an app-wide event that carries the bound configuration, with one event type for touch and
 * another for delete. Exceptions in the constructor and handlers are caught, and only their
 * message is kept.
 */
using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EnOceansListItemTemplate : ContentView
    {
        /// <summary>
        /// Replaced on every tap before it is passed to App.RaiseEvent.
        /// </summary>
        App.EndOperationEventArgs Event;

        public EnOceansListItemTemplate ()
		{
            try
            {
                InitializeComponent();

                TitleMode.Text = AppResources.txtOperatingMode;
                titleDestination.Text = AppResources.txtTitleDestination + ":";
                titleMaster.Text = AppResources.titleMaster + ":";
                TitleEnOceanConfigurationName.Text = AppResources.txtEnOceanConfigurationName;

            }
            catch(Exception ex)
            {
                var trace = ex.Message;
            }
        }

        private async void OnTileTapped(object sender, EventArgs e)
        {
            try
            {
                await AnimateItem(this, 500);
                // The sender's BindingContext must be an EnOceanConfiguration: a null context
                // gives null Data, and any other type throws, which the catch swallows.
                var configuration = (EnOceanConfiguration)((EnOceansListItemTemplate)sender).BindingContext;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                Event.Data = configuration;
                App.RaiseEvent(this, Event);
            }
            catch (Exception ex)
            {
                var trace = ex.Message;
            }
        }

        private async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            // The item fades to half opacity and then back, and each fade takes half the duration,
            // so 500 gives two 250 ms fades.
            await uiElement.FadeTo(1.0 / 2, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        private async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Only a visible button raises the delete event.
                if (btnDelete.IsVisible == true)
                {
                    await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnDelete.ScaleTo(1, 50, Easing.Linear);
                    var configuration = (EnOceanConfiguration)BindingContext;
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventDeleteItem);
                    Event.Data = configuration;
                    App.RaiseEvent(this, Event);
                }
            }
            catch (Exception ex)
            {
                var trace = ex.Message;
            }
        }

    }
}
