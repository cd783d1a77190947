/*
 * Shows a popup for picking a duration as hours, minutes and seconds, starting from a count of
 * seconds passed to the constructor. The three labels are the only state: each holds a number
 * followed by a one-letter unit suffix. Each tap handler strips the suffix, parses the number,
 * steps it by one within its bounds and writes it back. On confirm, the labels are combined into a
 * total of seconds, sent through App.RaiseEvent, and the popup closes.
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
    public partial class SensorTimePopup : PopupPage
    {
        /// <summary>
        /// Created anew on each confirm; keeps the last event raised.
        /// </summary>
        private App.EndOperationEventArgs Event;
        public SensorTimePopup(string ActualValue)
        {
            InitializeComponent();
            lblTitle.Text = AppResources.txtSelectSensorTime;
            btnConfirm.Text = AppResources.txtConfirm;
            btnClose.Text = AppResources.txtClose;

            // An empty value falls back to 10 seconds. A null value converts to 0. Other
            // non-numeric text throws from Convert.ToInt32, since the constructor has no try
            // block.
            if ( ActualValue == "")
            {
                ActualValue = "10";
            }
            // Example: 3725 gives 3725 / 3600 = 1h, 125 / 60 = 2m and 125 % 60 = 5s. Hours are not
            // capped here, so 90000 shows 25h, and the plus button then cannot raise it further.
            lblHH.Text = (Convert.ToInt32(ActualValue) / 3600).ToString()+"h";
            lblMM.Text = (Convert.ToInt32(ActualValue) % 3600 / 60).ToString()+"m";
            lblSS.Text = (Convert.ToInt32(ActualValue) % 3600 % 60).ToString()+"s";
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so only Confirm or Close dismiss the
        /// popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private async void OnConfirm(object sender, EventArgs e)
        {
            try
            {
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventPirSensorPopup);
                // The last character of each label, its unit suffix, is dropped before parsing.
                // For 1h 2m 5s this gives 3600 + 120 + 5 = 3725, followed by a space and the
                // localized seconds word. Data is therefore display text, not a bare number. If
                // parsing fails, the catch swallows the exception, no event is raised and the
                // popup stays open.
                Event.Data = (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) * 3600 + Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) * 60 + Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1))).ToString()+" "+AppResources.txtSeconds;
                // The event is raised before the popup is removed.
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Closes the popup without raising any event.
        /// </summary>
        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync(true);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void boxHHPlus_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Pulses the image over about 150 ms: 50 ms up to 1.3, a 50 ms pause, then 50 ms
                // back to 1. The value changes only after the pulse finishes.
                await imgHHPlus.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgHHPlus.ScaleTo(1, 50, Easing.Linear);
                // Hours stop at 23. Minutes and seconds stop at 59. No field carries over into the
                // next one.
                if (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) < 23)
                {
                    lblHH.Text = (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) + 1).ToString()+"h";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void boxHHLess_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgHHLess.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgHHLess.ScaleTo(1, 50, Easing.Linear);
                // The decrement handlers stop at 0, so no field goes negative.
                if (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) > 0)
                {
                    lblHH.Text = (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) - 1).ToString()+"h";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void boxMMPlus_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgMMPlus.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgMMPlus.ScaleTo(1, 50, Easing.Linear);
                if (Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) < 59)
                {
                    lblMM.Text = (Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) + 1).ToString()+"m";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void boxMMLess_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgMMLess.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgMMLess.ScaleTo(1, 50, Easing.Linear);
                if (Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) > 0)
                {
                    lblMM.Text = (Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) - 1).ToString()+"m";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void boxSSPlus_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgSSPlus.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgSSPlus.ScaleTo(1, 50, Easing.Linear);
                if (Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1)) < 59)
                {
                    lblSS.Text = (Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1)) + 1).ToString()+"s";
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async void boxSSLess_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgSSLess.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgSSLess.ScaleTo(1, 50, Easing.Linear);
                if (Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1)) > 0)
                {
                    lblSS.Text = (Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1)) - 1).ToString()+"s";
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
