/*
 * Shows the lamps of one group in a popup and reports back the lamp the user touches. The
 * constructor stores the group id, and each appearance builds a GroupDetailsViewModel for it as
 * binding context and subscribes to App.EndOperation. A touch event carrying lamp data is
 * re-raised as a selected-item event before the popup closes.
 */
using System;

using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;


namespace Draderex
{
	public partial class SingleLampSettingsPopup
	{

		#region PROPERTIES

		public GroupDetailsViewModel MyDashboard;

		Group CurrentGroup = new Group();

		App.EndOperationEventArgs Event;
		#endregion

		#region CONSTRUCTORS

		public SingleLampSettingsPopup(char GroupIdParameter)
		{
			InitializeComponent();
			try {
				lblTitle.Text = AppResources.txtMenuSelectLamp.ToUpper();
				btnClose.Text = AppResources.txtClose;

				CurrentGroup.Id = GroupIdParameter;
			} catch (Exception) {
			}

		}
		#endregion

		#region METHODS

		protected override void OnAppearing()
		{
			base.OnAppearing();

			try {

				MyDashboard = new GroupDetailsViewModel(CurrentGroup.Id, true);

				BindingContext = MyDashboard;
				// With no lamps, the grid is hidden and the error label shown in its place.
				if(MyDashboard.IsEmpty())
				{
					LampsGrid.IsVisible = false;
					lblMsgError.Text = AppResources.txtNotAvaiableLamps;
					lblMsgError.IsVisible = true;

				}
				
				//Subscribe
				App.EndOperation += App_EndOperation;
			} catch (Exception) {
			}

		}

		protected override void OnDisappearing()
		{
			// Removing the handler here pairs with the subscription in OnAppearing, so repeated
			// appearances don't stack handlers.
			try {
				//UnSubscribe
				App.EndOperation -= App_EndOperation;
			} catch (Exception) {
			}

			base.OnDisappearing();
		}

		async void App_EndOperation(object sender, App.EndOperationEventArgs e)
		{
			try {
				if (e.Type == App.EnumEventType.EventTouchItem && (LampDetails)e.Data != null)
				{
					Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
					Event.Data = (LampDetails)e.Data;
					// Raised before popping, so listeners receive the chosen lamp while this popup
					// is still open.
					App.RaiseEvent(this, Event);
					await Navigation.PopPopupAsync();
				}
			} catch (Exception) {
			}
		}


		async void OnClose(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync();
		}


		#endregion
	}
}
