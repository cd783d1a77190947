/*
 * Acts as a tappable dashboard item bound to a LampDetails. Each tap on a named lamp flips its
 * IsChecked flag and fades the view to quarter opacity and back while showing or hiding the check
 * image. It then adds or removes the lamp in the shared App.lstItemsSelected collection and raises
 * an EventTouchItem event carrying the selection count.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class SlotSchedulerDestinationItemTemplate : DashboardItemTemplateBase
    {
        #region Private declarations

        private LampDetails ItemSelected;

        private App.EndOperationEventArgs Event;

        #endregion

        #region Public Constructors & Declarations

        /// <summary>
        /// Constructor
        /// </summary>
        public SlotSchedulerDestinationItemTemplate()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Splits duration between fading to half opacity and fading back to the starting opacity;
        /// integer division turns 501 into two 250 steps.
        /// </summary>
        private async Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        #endregion

        #region Events        

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            { 
             
            // The sender must be this template with a LampDetails BindingContext; otherwise the
            // cast throws and is caught below.
            ItemSelected = (LampDetails)((SlotSchedulerDestinationItemTemplate)sender).BindingContext;

            // Lamps without a name are left untouched.
            if (ItemSelected.LampName != null)
            {

                ItemSelected.IsChecked = !ItemSelected.IsChecked;

                if (ItemSelected.IsChecked)
                {
                    await this.FadeTo(0.25, 250, Easing.CubicIn);
                    imgChecked.IsVisible = true;
                    await this.FadeTo(1, 250, Easing.CubicIn);
                    App.lstItemsSelected.Add(ItemSelected);

                }
                else
                {

                    await this.FadeTo(0.25, 250, Easing.CubicIn);
                    imgChecked.IsVisible = false;
                    await this.FadeTo(1, 250, Easing.CubicIn);
                    App.lstItemsSelected.Remove(ItemSelected);
                }

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);

                // Listeners get the selection size after this tap's add or remove.
                Event.Data = App.lstItemsSelected.Count;

                App.RaiseEvent(this, Event);

            }
            }
            catch(Exception)
            {

            }
        }

        #endregion
    }
}
