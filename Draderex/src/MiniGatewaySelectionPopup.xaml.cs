/*
 * Shows a popup that lists lamps or groups from a view model and passes the user's pick back
 * through the app-wide event channel before closing. The constructor sets the title and the mode.
 * OnAppearing builds the view model, shows an error label when it is empty, and subscribes to
 * App.EndOperation. OnDisappearing unsubscribes. A touched item arrives as an EventTouchItem event
 * and is raised again as EventSelectedGroup or EventSelectedItem, depending on the mode.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

namespace Draderex
{
	public partial class MiniGatewaySelectionPopup : PopupPage
	{
		public MiniGatewaySelectionViewModel MyDashboard;
		App.EndOperationEventArgs Event;
		string strFwLimit = "";
		bool ShowGroups;
		bool IsDestinationSelection;
		LampDetails LampMaster;

		public MiniGatewaySelectionPopup(string strTitle, bool IsGroup = false)
		{
			InitializeComponent();

			try
			{
				// In group mode the title comes from a fixed resource, and strTitle is ignored.
				if (IsGroup)
				{
					lblTitle.Text = AppResources.txtMenuSelectGroup.ToUpper();
				}
				else
				{
					lblTitle.Text = strTitle.ToUpper();
				}

				btnClose.Text = AppResources.txtClose;

				ShowGroups = IsGroup;

				lblMsgError.FontSize = 12;
			}
			catch (Exception)
			{
			}
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			try
			{
				// Empties the shared selection list each time the popup appears.
				App.lstItemsSelected.Clear();

				MyDashboard = new MiniGatewaySelectionViewModel();
				this.BindingContext = MyDashboard;
				
				if (MyDashboard.IsEmpty())
				{
					Dashboard.IsVisible = false;
					
					if (strFwLimit == "")
					{
						if(ShowGroups)
						{
							lblMsgError.Text = AppResources.txtNotAvaiableGroups;
						}
						else
						{
							lblMsgError.Text = AppResources.txtNotAvaiableLamps;
						}
					}
					else
					{
						lblMsgError.Text = AppResources.txtEnOceanNoFwSupportedMsg;
					}

					lblMsgError.IsVisible = true;
				}

				// Each appearance adds one subscription, and OnDisappearing removes it, so the
				// handler runs only while the popup is shown.
				App.EndOperation += App_EndOperationDraderex;
			}
			catch (Exception)
			{
			}
		}


		protected override void OnDisappearing()
		{
			try
			{
				App.EndOperation -= App_EndOperationDraderex;
			}
			catch (Exception)
			{
			}
			base.OnDisappearing();
		}

		async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
		{
			try
			{
				// If e.Data holds another type, the cast throws, the catch swallows it, and the
				// popup stays open.
				if (e.Type == App.EnumEventType.EventTouchItem && (LampDetails)e.Data != null)
				{
					if (ShowGroups)
					{
						Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedGroup);
						Event.Data = (LampDetails)e.Data;
						App.RaiseEvent(this, Event);
					}
					else
					{
						Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
						Event.Data = (LampDetails)e.Data;
						App.RaiseEvent(this, Event);
					}

					// Closing the popup triggers OnDisappearing, which drops this handler.
					await Navigation.PopPopupAsync();
				}
				
			}
			catch (Exception)
			{
			}
		}
		

		async void OnClose(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync();
		}


	}


}
