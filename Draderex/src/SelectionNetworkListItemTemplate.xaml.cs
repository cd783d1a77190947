/*
 * Handles a tap on a lamp list item by fading the item briefly and then raising an app-wide touch
 * event that carries the item's bound lamp. A shared flag drops taps that arrive while one is
 * still being handled.
 */
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectionNetworkListItemTemplate : DashboardItemTemplateBase
	{
		/// <summary>
		/// Static, so a pending tap blocks taps on every item, and each new template clears it for
		/// all of them.
		/// </summary>
		private static bool WaitTouchItem;
		private LampDetails ItemSelected;
		private App.EndOperationEventArgs Event;

		public SelectionNetworkListItemTemplate()
		{
			InitializeComponent();
			WaitTouchItem = false;
		}

		private async System.Threading.Tasks.Task AnimateItem(View uiElement, uint duration)
		{
			var originalOpacity = uiElement.Opacity;
			// With duration 400, each fade lasts 200 ms, so the whole pulse takes 400 ms.
			await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
			await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
		}

		private async void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
			try
			{
				// waiting touch isn't active
				if (!WaitTouchItem)
				{
					WaitTouchItem = true;
					ItemSelected = (LampDetails)((SelectionNetworkListItemTemplate)sender).BindingContext;
					
					// An item with no lamp name releases the guard at once and raises no event.
					if(ItemSelected.LampName != null)
					{
						await AnimateItem(this, 400);
						Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
						Event.Data = ItemSelected;
						App.RaiseEvent(this, Event);
					}
					else { WaitTouchItem = false; }
				}
				else { return; }
			}
			catch (System.Exception)
			{
			}
			// Runs after every accepted tap, even a swallowed exception, so the guard always reopens.
			WaitTouchItem = false;
		}
	}
}
