/*
 * A popup that, once shown, polls a gateway's state over Bluetooth every 30 seconds, using the 492
 * or 491 read call as chosen by a constructor flag. Polling continues while the parsed state is 1,
 * 2 or 5 and the popup has not been closed. The close image and OnDisappearing both set a shared
 * flag that the loop checks after each wait. When polling stops on a state other than 1 or 2, the
 * raw state string is passed to App.RaiseEvent and the popup is removed. Tapping the background
 * does not dismiss it.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Rg.Plugins.Popup.Extensions.NavigationExtension;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MiniGwWaitingStatePopup : PopupPage
    {
        /// <summary>
        /// Created only when polling stops on a reportable state; its Data holds the raw state
        /// string for App.RaiseEvent listeners.
        /// </summary>
        App.EndOperationEventArgs Event = null;
        string GatewayAddress = null;
        /// <summary>
        /// The loop reads this only after each 30-second delay, so a close can take up to that long
        /// to stop polling.
        /// </summary>
        bool IsClose = false;
        /// <summary>
        /// Selects both the read call and the state string used; fixed at construction.
        /// </summary>
        bool IsIPZeroTierRequest = false;


        public MiniGwWaitingStatePopup(string Title, string Message, string Address, bool ShowImage = false, bool _IsIPZeroTierRequest=false)
        {
            InitializeComponent();

            // Phones get narrower side margins than other idioms.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Alert.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Alert.Margin = new Thickness(150, 0, 150, 0);
            }

            if (ShowImage)
            {
                imgAlert.Source = "alert_push.png";
                imgAlert.IsVisible = true;
            }
            lblTitle.Text = Title;
            lblMessage.Text = Message;
            GatewayAddress = Address;

            IsIPZeroTierRequest = _IsIPZeroTierRequest;
        }



        protected override async void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                int MiniGwState;
                // Example: replies "1", then "2", then "3" keep polling for two rounds and stop
                // after about 90 seconds with state 3.
                do
                {
                    await Task.Delay(30000);

                    // Reset each round so an empty or five-space reply counts as 0, which ends the
                    // loop.
                    MiniGwState = 0;
                    if (IsIPZeroTierRequest)
                    {
                        await App.Bluetooth.GetMiniGwReadState492(GatewayAddress);
                    }
                    else
                    {
                        await App.Bluetooth.GetMiniGwReadState491(GatewayAddress);
                    }

                    if (IsIPZeroTierRequest)
                    {
                        if (App.Bluetooth.strMiniGwState492 != "" && App.Bluetooth.strMiniGwState492 != "     ")
                        {
                            // A non-numeric string throws here; the catch below then ends polling
                            // without raising an event or closing.
                            MiniGwState = Convert.ToInt32(App.Bluetooth.strMiniGwState492);
                        }
                    }
                    else
                    {
                        if (App.Bluetooth.strMiniGwState491 != "" && App.Bluetooth.strMiniGwState491 != "     ")
                        {
                            MiniGwState = Convert.ToInt32(App.Bluetooth.strMiniGwState491);
                        }
                    }
                } while (IsClose == false && (MiniGwState == 1 || MiniGwState == 2 || MiniGwState == 5));


                if (IsClose)
                    await Navigation.PopPopupAsync(true);


                // Any state except 1 and 2, including 0 and 5, is reported here.
                if (MiniGwState != 1 && MiniGwState != 2)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventMiniGwStatePopup);
                    Event.Data = IsIPZeroTierRequest ? App.Bluetooth.strMiniGwState492 : App.Bluetooth.strMiniGwState491;
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync(true);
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
            catch (Exception e)
            {
            }
            base.OnDisappearing();
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open when the background is tapped.
            return false;
        }


        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The pulse animation finishes before the close flag is set.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1.0, 50, Easing.Linear);

                IsClose = true;
            }
            catch (Exception ex)
            {
            }
        }

    }
}
