/*
 * A reusable header bar view. When it gets a new width, it decides whether the device is in
 * landscape and sizes its status-bar and title rows for the platform and device model. Each icon's
 * tap handler plays a short pulse animation and then raises its matching public event. The left
 * and right tap boxes forward a tap to the first visible icon on their side, in a fixed order. The
 * properties map straight onto the visibility, text and enabled state of the label and image
 * controls.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomNavBar : ContentView
	{
		/// <summary>
		/// Last width handled by OnSizeAllocated; it starts at 0, so the first nonzero allocation
		/// always triggers a layout pass.
		/// </summary>
		double ScreenW;
		/// <summary>
		/// Written by OnSizeAllocated and read by InitSreen, so InitSreen relies on OnSizeAllocated
		/// having set it first.
		/// </summary>
		bool LandScape;

		/// <summary>
		/// One delegate type shared by every button event; handlers get the tapped sender, and e is
		/// always passed as null.
		/// </summary>
		public delegate void btnOnTapped(object sender, EventArgs e);
		public event btnOnTapped btnRefresh_EventClick;
		public event btnOnTapped btnPrevious_EventClick;
		public event btnOnTapped btnAdd_EventClick;
		public event btnOnTapped btnCancel_EventClick;
		public event btnOnTapped btnSave_EventClick;
		public event btnOnTapped btnSetting_EventClick;
		public event btnOnTapped btnHomePage_EventClick;
		public event btnOnTapped btnCheck_EventClick;
		public event btnOnTapped btnDelete_EventClick;


		public CustomNavBar()
		{
			InitializeComponent();

			lblTitle.FontSize = 20;

		}

		protected override void OnSizeAllocated(double width, double height)
		{
			try
			{
				base.OnSizeAllocated(width, height);
				// Layout is recomputed only when the width changes; a change in height alone
				// leaves the rows as they are.
				if (width != ScreenW)
				{
					ScreenW = width;

					// The width is scaled by ScreenDensity and compared with both App screen
					// sizes; if it is closer to ScreenWidth, the view is treated as portrait. For
					// example, 375 × 2 = 750, with ScreenWidth 750 and ScreenHeight 1334:
					// |750−1334| = 584 is greater than 0, so LandScape is false.
					if ((Math.Abs((ScreenW * App.ScreenDensity) - App.ScreenHeight) > Math.Abs((ScreenW * App.ScreenDensity) - App.ScreenWidth)))
					{
						LandScape = false;
					}
					else
					{
						LandScape = true;
					}
					InitSreen();

				}
			}
			catch (Exception) { }
		}

		public void InitSreen()
		{
			try
			{
				// Android has no status-bar row. iPhone X reserves 40 in portrait and 0 in
				// landscape, other phones reserve 20 in portrait and 0 in landscape, and tablets
				// always reserve 20; the title row is 60 in every case.
				if (Device.RuntimePlatform == Device.Android)
				{
					rowStatusBar.Height = 0;
					rowHeaderTitle.Height = 60;
				}
				else if (App.IosModel == App.ModelsIos.Iphone_X)
				{
					if (LandScape)
					{
						rowStatusBar.Height = 0;
					}
					else
					{
						rowStatusBar.Height = 40;
					}
					rowHeaderTitle.Height = 60;
				}
				else
				{
					if (Device.Idiom == TargetIdiom.Phone)
					{
						if (LandScape)
						{
							rowStatusBar.Height = 0;
						}
						else
						{
							rowStatusBar.Height = 20;
						}
					}
					else
					{
						rowStatusBar.Height = 20;
					}
					rowHeaderTitle.Height = 60;
				}

				// With no subtitle, the title row takes all the star space and Row3 shrinks to 1.
				// Showing the subtitle later does not undo this, because the IsSubtitleVisible
				// setter only resizes rowHeaderSpace.
				if (!IsSubtitleVisible)
				{

					Row1.Height = GridLength.Star;
					lblTitle.HorizontalOptions = LayoutOptions.Center;
					Row3.Height = 1;

				}
			}
			catch (Exception) { }
		}
		/// <summary>
		/// Pulses the icon, then opens the side menu by setting IsPresented on the application's
		/// main page.
		/// </summary>
		private async Task imgHamburger_Clicked()
		{
			await imgHamburger.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgHamburger.ScaleTo(1.0, 50, Easing.Linear);

			FlyoutPage master = (Application.Current.MainPage as MasterDetailPage);
			master.IsPresented = true;
		}
		/// <summary>
		/// Same pulse as the other icons: scale up to 1.3 over 50 ms, hold for 100 ms, scale back
		/// over 50 ms, so the event fires about 200 ms after the tap.
		/// </summary>
		private async Task imgPrevious_Clicked(object sender, EventArgs e)
		{
			await imgPrevious.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgPrevious.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnPrevious_EventClick(sender, null);
			}
			catch
			{

			}
		}
		public async Task imgRefresh_Clicked(object sender, EventArgs e)
		{
			await imgRefresh.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgRefresh.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnRefresh_EventClick(sender, null);
			}
			catch
			{

			}
		}
		public async Task imgAdd_Clicked(object sender, EventArgs e)
		{
			await imgAdd.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgAdd.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnAdd_EventClick(sender, null);
			}
			catch
			{

			}
		}
		public async Task imgCancel_Clicked(object sender, EventArgs e)
		{
			await imgCancel.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgCancel.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnCancel_EventClick(sender, null);
			}
			catch
			{

			}
		}
		/// <summary>
		/// A disabled save icon does nothing at all, with no animation and no event; IsSaveEnabled
		/// dims it to show that state.
		/// </summary>
		public async Task imgSave_Clicked(object sender, EventArgs e)
		{
			if (imgSave.IsEnabled==true)
			{
				await imgSave.ScaleTo(1.3, 50, Easing.Linear);
				await Task.Delay(100);
				await imgSave.ScaleTo(1.0, 50, Easing.Linear);
				try
				{
					btnSave_EventClick(sender, null);
				}
				catch
				{

				}
			}
		}
		public async Task imgSetting_Clicked(object sender, EventArgs e)
		{
			await imgSetting.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgSetting.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnSetting_EventClick(sender, null);
			}
			catch
			{

			}
		}

		public async Task imgCheck_Clicked(object sender, EventArgs e)
		{
			await imgCheck.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgCheck.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnCheck_EventClick(sender, null);
			}
			catch
			{

			}
		}

		public async Task imgHomePage_Clicked(object sender, EventArgs e)
		{
			await imgHomePage.ScaleTo(1.3, 50, Easing.Linear);
			await Task.Delay(100);
			await imgHomePage.ScaleTo(1.0, 50, Easing.Linear);
			try
			{
				btnHomePage_EventClick(sender, null);
			}
			catch
			{

			}
		}

		/// <summary>
		/// Guarded in the same way as save: the delete event fires only while the icon is enabled.
		/// </summary>
		public async Task imgDelete_Clicked(object sender, EventArgs e)
		{
			if (imgDelete.IsEnabled == true)
			{
				await imgDelete.ScaleTo(1.3, 50, Easing.Linear);
				await Task.Delay(100);
				await imgDelete.ScaleTo(1.0, 50, Easing.Linear);
				try
				{
					btnDelete_EventClick(sender, null);
				}
				catch
				{

				}
			}
		}

		public string Title
		{
			get { return lblTitle.Text; }
			set { lblTitle.Text = value; }
		}
		public bool IsTitleVisible
		{
			get { return lblTitle.IsVisible; }
			set { lblTitle.IsVisible = value; }
		}
		public string Subtitle
		{
			get { return lblSubtitle.Text; }
			set { lblSubtitle.Text = value; }
		}
		/// <summary>
		/// Besides hiding the label, the setter collapses the spacer row to 0, or restores it to 1
		/// when shown.
		/// </summary>
		public bool IsSubtitleVisible
		{
			get { return lblSubtitle.IsVisible; }
			set
			{
				lblSubtitle.IsVisible = value;
				if (value == false)
				{
					rowHeaderSpace.Height = 0;
				}
				else
				{
					rowHeaderSpace.Height = 1;
				}
			}
		}


		public bool IsHamburgerVisible
		{
			get { return imgHamburger.IsVisible; }
			set { imgHamburger.IsVisible = value; }
		}

		public bool IsLogoVisible
		{
			get { return imgLogo.IsVisible; }
			set
			{
				imgLogo.IsVisible = value;
			}
		}
		public bool IsRefreshVisible
		{
			get { return imgRefresh.IsVisible; }
			set { imgRefresh.IsVisible = value; }
		}
		public bool IsPreviousVisible
		{
			get { return imgPrevious.IsVisible; }
			set { imgPrevious.IsVisible = value; }
		}
		public bool IsAddVisible
		{
			get { return imgAdd.IsVisible; }
			set { imgAdd.IsVisible = value; }
		}
		public bool IsCancelVisible
		{
			get { return imgCancel.IsVisible; }
			set { imgCancel.IsVisible = value; }
		}
		public bool IsSettingVisible
		{
			get { return imgSetting.IsVisible; }
			set { imgSetting.IsVisible = value; }
		}
		public bool IsCheckVisible
		{
			get { return imgCheck.IsVisible; }
			set { imgCheck.IsVisible = value; }
		}

		public bool IsHomePageVisible
		{
			get { return imgHomePage.IsVisible; }
			set { imgHomePage.IsVisible = value; }
		}

		public bool IsSaveVisible
		{
			get { return imgSave.IsVisible; }
			set
			{
				imgSave.IsVisible = value;
			}
		}
		/// <summary>
		/// Disabled is shown by dropping the opacity to 0.1 rather than hiding the icon, so the
		/// layout keeps its slot.
		/// </summary>
		public bool IsSaveEnabled
		{
			get { return imgSave.IsEnabled; }
			set
			{
				if (value == true)
				{
					imgSave.Opacity = 1;
				}
				else
				{
					imgSave.Opacity = 0.1;
				}
				imgSave.IsEnabled = value;
			}
		}
		public bool IsDeleteEnabled
		{
			get { return imgDelete.IsEnabled; }
			set
			{
				if (value == true)
				{
					imgDelete.Opacity = 1;
				}
				else
				{
					imgDelete.Opacity = 0.1;
				}
				imgDelete.IsEnabled = value;
			}
		}
		public bool IsDeleteVisible
		{
			get { return imgDelete.IsVisible; }
			set
			{
				imgDelete.IsVisible = value;
			}
		}
		/// <summary>
		/// Write-only. Only true changes anything, switching to a gray background with white title
		/// and subtitle text; false leaves the current colors in place.
		/// </summary>
		public bool SetMasterMode
		{
			set
			{
				if (value == true)
				{
					GridFirstLine.BackgroundColor = Color.Gray;
					lblTitle.TextColor = Color.White;
					lblSubtitle.TextColor = Color.White;
				}
			}
		}

		/// <summary>
		/// The left hit area forwards to the first visible icon in the order cancel, hamburger,
		/// previous; if none is visible, the tap is ignored.
		/// </summary>
		async void BoxLeft_Tapped(object sender,EventArgs e)
		{
			if (imgCancel.IsVisible)
			{
				await imgCancel_Clicked(imgCancel,null);
			}
			else if (imgHamburger.IsVisible)
			{
				await imgHamburger_Clicked();
			}
			else if (imgPrevious.IsVisible)
			{
				await imgPrevious_Clicked(imgPrevious, null);
			}
		}
		/// <summary>
		/// The right hit area tries refresh, add, setting, home page, save, check, then delete.
		/// Only the first visible icon is used, so several visible icons never fire together.
		/// </summary>
		async void BoxRight_Tapped(object sender, EventArgs e)
		{
			if (imgRefresh.IsVisible)
			{
				await imgRefresh_Clicked(imgRefresh, null);
			}
			else if (imgAdd.IsVisible)
			{
				await imgAdd_Clicked(imgAdd, null);
			}
			else if (imgSetting.IsVisible)
			{
				await imgSetting_Clicked(imgSetting, null);
			}
			else if (imgHomePage.IsVisible)
			{
				await imgHomePage_Clicked(imgSetting, null);
			}
			else if (imgSave.IsVisible)
			{
				// A visible but disabled save icon still claims the tap here, so check and delete
				// are not tried and nothing fires.
				await imgSave_Clicked(imgSave, null);
			}
			else if (imgCheck.IsVisible)
			{
				await imgCheck_Clicked(imgCheck, null);
			}
			else if (imgDelete.IsVisible)
			{
				await imgDelete_Clicked(imgDelete, null);
			}
		}

	}
}
