/*
 * A modal popup that shows a title, a message and one accept label, and closes only when that
 * label is tapped. Taps on the backdrop and the back button leave it open. Tapping the label
 * pulses it, raises an App event of type EventChoosePopup carrying the label's text, then pops the
 * popup.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertForcedPopup : PopupPage
    {
        App.EndOperationEventArgs Event;

        public AlertForcedPopup(string Title, string Message, string Accept)
        {
            InitializeComponent();
            // Phones get side margins of 50, other idioms 150, so the alert box is narrower on
            // larger screens.
            if (Device.Idiom == TargetIdiom.Phone)
                Alert.Margin = new Thickness(50, 0, 50, 0);
            else
                Alert.Margin = new Thickness(150, 0, 150, 0);
            lblTitle.Text = Title;
            lblMessage.Text = Message;
            lblAccept.Text = Accept;


        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void BoxAccept_Tapped(object sender, EventArgs e)
        {
            try
            {
                // IsEnabled is cleared before the first await, so taps during the animation skip
                // this block and the event is raised once.
                if (lblAccept.IsEnabled)
                {
                    lblAccept.IsEnabled = false;
                    await lblAccept.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await lblAccept.ScaleTo(1, 50, Easing.Linear);

                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
                    Event.Data = lblAccept.Text;
                    // Listeners get the accept text as Data before the popup is removed.
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returning false keeps the popup open when the backdrop is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            // Reporting the back button as handled stops it from closing the popup.
            return true;
        }
    }
}
