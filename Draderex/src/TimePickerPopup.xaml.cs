/*
 * Shows a titled time picker popup prefilled from a time string. Tapping OK animates the button,
 * sends the chosen TimeSpan through App.RaiseEvent as a time-picker event, then closes the popup.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex {
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class TimePickerPopup : global::Rg.Plugins.Popup.Pages.PopupPage {
		App.EndOperationEventArgs Event;

		public TimePickerPopup (string Title, string strTime = "") {
			InitializeComponent ();
			// Phones get narrower side margins than other device types.
			if (Device.Idiom == TargetIdiom.Phone) {
				Alert.Margin = new Thickness (50, 0, 50, 0);
			} else {
				Alert.Margin = new Thickness (150, 0, 150, 0);
			}
			lblTitle.Text = Title;
			TimeSpan ts;
			// An empty or unparsable string leaves the picker at its default time.
			if (TimeSpan.TryParse (strTime, out ts)) {
				Timer.Time = ts;
			}
		}

		async void BoxOk_Tapped (object sender, EventArgs e) {
			try {
				await imgOk.ScaleTo (1.3, 50);
				await System.Threading.Tasks.Task.Delay (100);
				await imgOk.ScaleTo (1, 50);
				Event = new App.EndOperationEventArgs (App.EnumEventType.EventTimePickerPopup);
				Event.Data = Timer.Time;
				// The event is raised before the popup is removed.
				App.RaiseEvent (this, Event);
				await Navigation.PopPopupAsync ();
			}catch (Exception) {

			}
		}

		protected override bool OnBackgroundClicked () {
			// Prevent close when clicked on background 
			return false;
		}
	}
}
