/*
 * Shows a modal popup with a title, a message and an optional alert image, then polls a Bluetooth
 * switch at the given address until it reports a press or the popup is closed. OnAppearing runs
 * the polling loop. The close-image tap and OnDisappearing only set the shared IsClose flag, which
 * the loop checks after each read. On a press, it raises an EventSwitchAlertPopup event with Data
 * set to true and pops itself.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SwitchAlertPopup : PopupPage
    {
        App.EndOperationEventArgs Event;
        string SwitchAddress;
        /// <summary>
        /// The loop checks this only between reads, so a close takes effect after the current read
        /// and the 200 ms wait.
        /// </summary>
        bool IsClose = false;

        public SwitchAlertPopup(string Title, string Message, string Address, bool ShowImage = false)
        {
            InitializeComponent();            

            // Phones get side margins of 50; other idioms get 150.
            if (Device.Idiom == TargetIdiom.Phone)
                Alert.Margin = new Thickness(50, 0, 50, 0);
            else
                Alert.Margin = new Thickness(150, 0, 150, 0);

            if (ShowImage)
            {
                imgAlert.Source = "alert_push.png";                
                imgAlert.IsVisible = true;
            }
            lblTitle.Text = Title;
            lblMessage.Text = Message;
            SwitchAddress = Address;           
        }
        

        protected override async void OnAppearing()
        {
            base.OnAppearing();          

            try
            {
                int ButtonState;
                do
                {
                    ButtonState = 0;

                    await App.Bluetooth.GetDeviceReadSwitchTapped(SwitchAddress);
                    // Waits 200 ms after the read request before strButtonInputState is inspected,
                    // so each poll cycle takes at least that long.
                    await Task.Delay(200);

                    // An empty, five-space or unreadable reading counts as not pressed. Only a
                    // nonzero integer ends polling.
                    if (App.Bluetooth.strButtonInputState != "" && App.Bluetooth.strButtonInputState != "     ")
                    {
                        int.TryParse(App.Bluetooth.strButtonInputState, out ButtonState);
                    }
                } while (IsClose == false && ButtonState == 0);

                // On the close path, the popup is popped without raising any event.
                if (IsClose)
                {
                    await Navigation.PopPopupAsync();
                }

                if (ButtonState != 0)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSwitchAlertPopup);
                    // True tells listeners the switch was actually pressed, not dismissed.
                    Event.Data = true;
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync();                    
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                IsClose = true;
            }
            catch (Exception ex)
            {
            }
            
            base.OnDisappearing();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false stops a tap outside the popup from dismissing it.
            return false;
        }

        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await System.Threading.Tasks.Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);

                // The polling loop picks this up on its next check and pops the popup.
                IsClose = true;

            }
            catch (Exception ex)
            {

            }

        }
    }
}
