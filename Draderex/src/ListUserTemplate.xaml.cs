/*
 * Code-behind for a list-item view bound to an AppUser: tapping the visible delete button pulses
 * it larger and back, then raises an app-wide selected-item event carrying that user.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListUserTemplate : ContentView
    {
        App.EndOperationEventArgs Event;

        public ListUserTemplate()
        {
            InitializeComponent();
        }

        async void btnDelete_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Taps while the button is hidden do nothing.
                if (this.btnDelete.IsVisible)
                {
                    await this.btnDelete.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnDelete.ScaleTo(1, 50, Easing.Linear);

                    // A BindingContext that is not an AppUser throws here, and the catch below
                    // drops it, so no event is raised.
                    var selected = (AppUser)BindingContext;
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    Event.Data = selected;
                    App.RaiseEvent(selected, Event);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
