/*
 * Shows a modal alert popup with two choices and reports which one was tapped. The constructor
 * fills four labels and sets the side margins by device idiom. Both tap handlers share one flag,
 * so only the first choice counts; the handler animates the tapped label, raises an app event
 * carrying that label's text, then closes the popup.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.WindowsSpecific;
using Application = Xamarin.Forms.Application;

namespace Draderex
{
    public partial class AlertChoosePopup : PopupPage
    {
        #region -------Attributes-------

        App.EndOperationEventArgs Event;
        /// <summary>
        /// Set by whichever handler runs first and never cleared, so any later tap on either label
        /// is ignored.
        /// </summary>
        bool choiceHandled;
        #endregion

        #region------Constructor------

        public AlertChoosePopup(string Title, string Message, string Accept, string Cancel)
        {
            InitializeComponent();
            // Phones get side margins of 50 and other idioms 150, which keeps the alert narrower
            // on wide screens.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Alert.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Alert.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitle.Text = Title;
            lblMessage.Text = Message;
            lblAccept.Text = Accept;
            lblCancel.Text = Cancel;

            
        }
        #endregion

        #region -------Overrides-------

        protected override void OnAppearing()
        {
           

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }      

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {

            return false;

        }

        /// <summary>
        /// Returning true marks the back press as handled, so it does not dismiss the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        #endregion
        private async void BoxAccept_Tapped(object sender, EventArgs e)
        {
            // The flag is set before the first await, so a second tap during the animation returns
            // here.
            if (choiceHandled)
                return;
            choiceHandled = true;
            try
            {
                // The label grows to 1.3 over 50 ms, holds for 100 ms and shrinks back over 50 ms,
                // about 200 ms before the event is raised.
                await lblAccept.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblAccept.ScaleTo(1, 50, Easing.Linear);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
                Event.Data = lblAccept.Text;
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);               
            }
            catch (Exception ex)
            {

            }
        }

        private async void BoxCancel_Tapped(object sender, EventArgs e)
        {
            try
            {
                // If the cancel text is empty, taps here do nothing and the flag stays unset.
                if(lblCancel.Text != "" && !choiceHandled)
                {
                    choiceHandled = true;
                    await lblCancel.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await lblCancel.ScaleTo(1, 50, Easing.Linear);

                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
                    Event.Data = lblCancel.Text;
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync(true);
                }
                
            }
            catch (Exception ex)
            {

            }
        }
    }
}
