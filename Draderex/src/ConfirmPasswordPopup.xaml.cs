/*
 * Shows a password prompt as a popup page, with title and message supplied by the caller. The
 * close and OK taps each play a short scale animation, then report through App.RaiseEvent with
 * type EventPasswordPopup, carrying null on close or the entered text on OK, and then pop the
 * popup. The page has no other way to return a result.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConfirmPasswordPopup : PopupPage
	{
        /// <summary>
        /// Created anew on each tap and kept here; holds the arguments most recently raised.
        /// </summary>
        private App.EndOperationEventArgs Event;

        public ConfirmPasswordPopup(string strTitle, string strMessage)
		{
			InitializeComponent();
            // Non-phone idioms get 150-unit side margins instead of 50, so the popup stays
            // narrower on large screens.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }
            this.lblTitle.Text = strTitle;

            this.lblMessage.Text = strMessage;

            this.txtPasswordEntry.Placeholder = AppResources.txtPassword;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }


        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Grows to 1.3x over 50 ms, holds for 100 ms, then shrinks back over 50 ms, about
                // 200 ms before the event fires.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventPasswordPopup);
                Event.Data = null;
                // The event is raised before the pop, so handlers run while the popup is still on
                // the navigation stack.
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {

            }
        }

        private async void BoxImgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventPasswordPopup);
                // Passes the entry's text as typed; no check is made here.
                Event.Data = this.txtPasswordEntry.Text;
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {

            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want it to close when clicked outside
            return false;
        }
    }
}
