using System;
using System.Threading.Tasks;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOnTxCommandListItemTemplate : ContentView
    {
        App.EndOperationEventArgs Event;

        public PowerOnTxCommandListItemTemplate()
    {
        InitializeComponent();

        // The XAML titles are empty; their text comes from resources here.
        this.TitleDelayTime.Text = AppResources.txtDelayTime;
        this.titleDestination.Text = AppResources.txtDestination;
        this.titleEffect.Text = AppResources.txtEffect;
        this.titleMaster.Text = AppResources.titleMaster;

    }

    /// <summary>
    /// Evento que se lanza cuando se pulsa sobre alguna opción de la Lista de TX.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void OnTileTappeded(object sender, EventArgs e)
    {
        try
        {
                await AnimateItem(this, 500);
                // The recognizer sits on this view, so sender is this template. A context that is
                // not a PowerOnTxCommand throws, and the catch drops the touch.
                PowerOnTxCommand tmp = (PowerOnTxCommand)((PowerOnTxCommandListItemTemplate)sender).BindingContext;
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                Event.Data = tmp;
                App.RaiseEvent(this, Event);
        }
        catch (Exception){ }
    }

        /// <summary>
        /// Animación de parpadeo cuando se pulsa sobre una opción de la Lista de TX.
        /// </summary>
        /// <param name="uiElement"></param>
        /// <param name="duration"></param>
        /// <returns></returns>
        private async Task AnimateItem(View uiElement, uint duration)
    {
        var originalOpacity = uiElement.Opacity;
        // Each half takes duration / 2, so 500 gives 250 ms down to half opacity and 250 ms back.
        await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
        await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);

    }

    /// <summary>
    /// Evento que se lanza cuando se pulsa sobre el icono de borrado.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private async void btnDelete_Tapped(object sender, EventArgs e)
    {
        try
            {
                // Taps land on the transparent BoxDelete over the icon, so a hidden icon must not
                // report a removal.
                if (this.btnDelete.IsVisible)
                {
                    // The 200 ms pulse finishes before the entry is reported.
                    await btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnDelete.ScaleTo(1, 50, Easing.Linear);
                    PowerOnTxCommand tmp = (PowerOnTxCommand)this.BindingContext;
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    Event.Data = tmp;
                    App.RaiseEvent(this, Event);
                }
            }
        catch (Exception){}
    }
    }
}
