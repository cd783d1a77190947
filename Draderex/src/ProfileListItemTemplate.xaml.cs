/*
 * Acts as a list row bound to a NetworkInfo. Tapping the row pulses its opacity, deselects every
 * network in App.Networks.ListNetwork with a different IDNetwork, toggles this one, then raises a
 * selected-item event carrying the owner flag. Tapping the clone button pulses that button and
 * raises a touch-item event the same way.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.App;

namespace Draderex
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileListItemTemplate : ContentView
    {
        /// <summary>
        /// Shared by both handlers; each tap replaces it before passing it to RaiseEvent.
        /// </summary>
        private EndOperationEventArgs Event;
        public ProfileListItemTemplate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Compares by IDNetwork, so the current item and any entry sharing its ID keep their flag.
        /// </summary>
        private void RemoveOtheSelection(NetworkInfo current)
        {
            try
            {
                foreach (NetworkInfo netInfo in App.Networks.ListNetwork)
                {
                    if (netInfo.IDNetwork != current.IDNetwork)
                        netInfo.IsSelected = false;
                }
            }
            catch (Exception)
            {
               
            }
        }

        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;
            // Each fade takes half the duration: 500 gives 250 ms down to 0.5 and 250 ms back to
            // the starting opacity.
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }
        async void BoxNwkName_Tapped(object sender, EventArgs e)
        {
            try
            {
                await AnimateItem(this, 500);
                var data = (NetworkInfo)BindingContext;
                RemoveOtheSelection(data);
                // Others are cleared first, so tapping an already selected row leaves none of them
                // selected.
                data.IsSelected = (!data.IsSelected);
                Event = new EndOperationEventArgs(EnumEventType.EventSelectedItem)
                {
                    Data = data.IsOwner
                };
                // RaiseEvent comes from App through the static using.
                RaiseEvent(data, Event);
            }
            catch (Exception)
            {
            
            }
        }
        async void btnClone_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Asks ProfileNetwork for a copy of this network under a new name.
                await AnimateItem(btnClone, 500);
                var data = (NetworkInfo)BindingContext;
                Event = new EndOperationEventArgs(EnumEventType.EventTouchItem)
                {
                    Data = data.IsOwner
                };
                RaiseEvent(data, Event);
            }
            catch (Exception)
            {
            }
        }
    }
}
