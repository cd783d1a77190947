/*
 * Modal popup that collects a gateway Wi-Fi SSID and password and reports the outcome through
 * App.RaiseEvent. Each constructor sets the title, the side margins by device idiom, and either
 * hint text or prefilled values. Outside taps and the back button are both ignored, so only the
 * close and OK images dismiss it. Each image pulses, raises its event type and then pops the
 * popup.
 */
using System;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using Xamarin.Forms.Xaml;
using System.Threading.Tasks;






namespace Draderex
{
    public partial class InputGatewayWiFiParameterPopup : PopupPage
    {
        /// <summary>
        /// Shared by both tap handlers and replaced on every tap.
        /// </summary>
        App.EndOperationEventArgs Event;

        public InputGatewayWiFiParameterPopup(string strTitle, string strMessage1, string strMessage2, Boolean CopyText = false)
        {
            InitializeComponent();
            // Phones get 50-unit side margins; tablets and desktops get 150.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }

            lblTitleInput.Text = strTitle;
            // CopyText decides whether the strings are hints or editable prefilled values.
            if (!CopyText)
            {
                txtInputEntrySSID.Placeholder = strMessage1;
                txtInputEntryPSW.Placeholder = strMessage2;
            }
            else
            {
                txtInputEntrySSID.Text = strMessage1;
                txtInputEntryPSW.Text = strMessage2;
            }

            // A local user with no saved networks gets no close image, so OK is the only way out.
            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && (App.Networks.ListNetwork.Count == 0))
            {
                imgClose.IsVisible = false;
            }
        }
        /// <summary>
        /// A call with exactly four arguments binds to the first constructor, because C# prefers
        /// the candidate that needs no default. Reaching IsCustom takes five arguments or a named
        /// IsCustom argument.
        /// </summary>
        public InputGatewayWiFiParameterPopup(string strTitle, string strMessage1, string strMessage2, Boolean IsCustom, Boolean CopyText = false)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }

            lblTitleInput.Text = strTitle;
            if (!CopyText)
            {
                txtInputEntrySSID.Placeholder = strMessage1;
                txtInputEntryPSW.Placeholder = strMessage2;
            }
            else
            {
                txtInputEntrySSID.Text = strMessage1;
                txtInputEntryPSW.Text = strMessage2;
            }

            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && (App.Networks.ListNetwork.Count == 0))
            {
                imgClose.IsVisible = false;
            }

            if(IsCustom)
            {
                lblTitleInput.FontSize = 14;
                lblTitleInput.HorizontalTextAlignment = TextAlignment.Center;
                txtInputEntrySSID.FontSize = 12;
                txtInputEntryPSW.FontSize = 12;
                lblTitleInput.Margin = new Thickness(25, 0, 25, 0);
            }            
        }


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
            // Return false if you don't want to close this popup when you click out of this popup's content
            return false;
        }

        /// <summary>
        /// Returning true consumes the hardware back press.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup when you press back button
            return true;
        }

        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The scale pulse takes about 200 ms before the event is raised.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventCloseInputPopup);
                Event.Data = "";
                // The event is raised before the pop, so listeners run while the popup is still on
                // the stack.
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
            }
        }
        private async void imgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventInputPopup);
                // Only the SSID is trimmed: " Home " with "ab c" gives "Home|ab c". If either Text
                // is null, the exception is caught, no event is raised and the popup stays open.
                Event.Data = txtInputEntrySSID.Text.Trim() + "|" + txtInputEntryPSW.Text;
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
            }
        }
    }
}
