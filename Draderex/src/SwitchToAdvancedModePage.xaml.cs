/*
 * Asks the user to confirm switching to advanced mode, using localized texts and a custom bar that
 * shows only the logo. Cancel just closes the modal page. Confirm replaces the current user with
 * an empty one, saves credentials, requests synchronization, clears networks and configuration,
 * disconnects connected Bluetooth devices and routes the root to simple login before closing.
 * Exceptions in these paths are swallowed.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SwitchToAdvancedModePage : ContentPage
	{
		public SwitchToAdvancedModePage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
			NavigationBar.IsTitleVisible = false;
			NavigationBar.IsSubtitleVisible = false;
			NavigationBar.IsLogoVisible = true;
			NavigationBar.IsHamburgerVisible = false;
			NavigationBar.IsRefreshVisible = false;
			NavigationBar.IsCancelVisible = false;

			initinterface();

		}

		void initinterface()
		{
			txtTitle.Text=AppResources.txtSwitchTo;
			txtlogoff.Text = AppResources.txtSwitchToMsg;
			lblLogOff.Text = AppResources.txtConfirm;
			lblCancel.Text = AppResources.txtCancel.ToUpper();
		}

		void CloseThis()
		{
			try
			{
				// The pop is not awaited, so the caller goes on at once.
				Navigation.PopModalAsync();
			}
			catch (Exception)
			{
			}
		}

		async Task TryToDisconnect()
		{
			try
			{
				for (int i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
				{
					var result = await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]);
					if (result)
					{
						// Waits 250 ms only after a disconnect that reported success, before
						// trying the next device.
						await Task.Delay(250);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		async void lblCancel_Tapped(object sender, EventArgs e)
		{
			// Tap pulse: scale to 1.3 over 50 ms, hold 100 ms, return over 50 ms, so about 200 ms
			// pass before acting.
			await lblCancel.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await lblCancel.ScaleTo(1, 50, Easing.Linear);
			CloseThis();
		}

		async void lblLogOff_Tapped(object sender, EventArgs e)
		{
			try
			{
				await lblLogOff.ScaleTo(1.3, 50, Easing.Linear);
				await Task.Delay(100);
				await lblLogOff.ScaleTo(1, 50, Easing.Linear);
				// The user is reset before SaveCredentials, so the saved state reflects the empty
				// user.
				App.CurrentUser = new AppUser();
				App.Settings.SaveCredentials();
				App.Settings.requestsyncronization = true;
				App.Networks = new lstNetworkinfo();
				App.CurrentConfiguration = null;
				if (App.Bluetooth != null && App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices.Count > 0)
				{
					await TryToDisconnect();
				}
				// Tells the root which detail page to show once this modal has closed.
				App.pageOnRoot = App.DetailPageRequestOnRoot.SimpleLogin;
				CloseThis();
			}
			catch (Exception)
			{
			}
		}

	}
}
