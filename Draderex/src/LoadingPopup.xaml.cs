/*
 * Shows a loading popup that can also show a title, a message and a cancel label. Tapping cancel
 * pulses the label, raises an app-wide loading-popup event with Data set to true, then closes the
 * popup.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingPopupPage : Rg.Plugins.Popup.Pages.PopupPage
    {
        private App.EndOperationEventArgs Event;

        /// <summary>
        /// Title and Message are ignored unless ShowText is true, and the cancel label is shown
        /// only when Cancel is true.
        /// </summary>
        public LoadingPopupPage(bool ShowText = false, String Title = "", String Message = "", bool Cancel = false)
        {
            InitializeComponent();

            if (ShowText)
            {
                lblTitle.Text = Title;
                lblTitle.IsVisible = true;
                lblMessage.Text = Message;
                lblMessage.IsVisible = true;
            }

            if (Cancel)
            {
                lblCancel.Text = AppResources.txtCancel.ToUpper();
                lblCancel.IsVisible = true;
            }
        }

        async void boxCancel_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Taps only act when the constructor enabled cancelling.
                if (lblCancel.IsVisible)
                {
                    await lblCancel.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await lblCancel.ScaleTo(1, 50, Easing.Linear);


                    // The event is raised before the popup is popped, so listeners hear about the
                    // cancel while the popup is still on the navigation stack.
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventLoadingPopup);
                    Event.Data = true;
                    App.RaiseEvent(this, Event);
                    await this.Navigation.PopPopupAsync();
                }

            }
            catch (Exception ex)
            {

            }



        }
        protected override bool OnBackButtonPressed()
        {

            // Returning true handles the back press itself, so the back button does not close the
            // popup.
            return true;
        }

    }
}
