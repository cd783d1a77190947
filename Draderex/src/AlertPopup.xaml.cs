using System;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
	#region CLASS AlertPopup
	// AlertPopup
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertPopup : PopupPage
	{
		#region PRIVATE FIELDS
		private App.EndOperationEventArgs Event;
		private bool bReturnValue;
		private bool bIsConnectionToGwPopup;
		#endregion

		#region CONSTRUCTOR + INITIALIZATION
		/// <summary>
		/// If ShowImage, ReturnValue and IsConnectionToGwPopup are all false, OK closes the popup
		/// without raising any event.
		/// </summary>
		public AlertPopup(string Title, string Message, bool ShowImage = false, bool ReturnValue = false, bool IsConnectionToGwPopup = false)		// Initialize popup
		{
			// Initialization
			InitializeComponent();

            if (Device.Idiom == TargetIdiom.Phone)
            {
                Alert.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Alert.Margin = new Thickness(150, 0, 150, 0);        // ( Left, Top, Right, Bottom )
            }

            if (ShowImage)
            {
                imgAlert.Source = "phone_near.png";
                imgAlert.IsVisible = true;
            }

			bReturnValue = ReturnValue;
			lblTitle.Text = Title;
			lblMessage.Text = Message;
			bIsConnectionToGwPopup = IsConnectionToGwPopup;
		}
		#endregion

		#region PRIVATE METHODS
		// Page OnAppearing
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		// Page OnDisappearing
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}
	
		// Tap Gesture on ok button ( close popup )
		private async void BoxOk_Tapped(object sender, EventArgs e)
		{
			// If the animation, a subscriber or the pop throws, the exception is dropped and the
			// popup stays open.
			try
			{
				// Animation
				await imgOk.ScaleTo(1.3, 50, Xamarin.Forms.Easing.Linear);
				// The press feedback takes about 200 ms before any event is raised.
				await Task.Delay(100);
				await imgOk.ScaleTo(1.0, 50, Xamarin.Forms.Easing.Linear);

                // The image check comes first, so a popup with a picture always raises
                // EventAlertPopup, even when ReturnValue or IsConnectionToGwPopup is also set;
                // only one event is ever raised per tap.
                if (imgAlert.IsVisible)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventAlertPopup);
                    Event.Data = true;
                    App.RaiseEvent(this, Event);            // Raise event for differents subscribers
                }
				else if (bReturnValue)
				{
					// Here Data is a localized string, whereas the image case sends a bool.
					Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
					Event.Data = AppResources.txtOK;
					App.RaiseEvent(this, Event);            // Raise event for differents subscribers
				}
				else if (bIsConnectionToGwPopup)
				{
					Event = new App.EndOperationEventArgs(App.EnumEventType.EventChoosePopup);
					Event.Data = AppResources.txtBeforeConnectingToGwNewGw;
					App.RaiseEvent(this, Event);            // Raise event for differents subscribers
				}

				// Pop popup page
				await Navigation.PopPopupAsync();
			}
			catch(Exception)
			{
				// Handle exception generated
			}
		}

		// Background tap
		protected override bool OnBackgroundClicked()
		{
			// return true if you want to close the popup. Return false used mainly during animation ( avoid wrong use of popup )
			return false;
		}
		#endregion
	}
	#endregion
}
