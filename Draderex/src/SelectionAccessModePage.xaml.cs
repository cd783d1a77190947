/*
 * A modal page where the user chooses a basic, local-only mode or an advanced mode, or opens a
 * help popup for either one. Tapping the basic label sets up App.CurrentUser as a logged-in local
 * user, reloads the network and channel lists, saves the credentials, sets the root-page and menu
 * flags, and then closes the modal. The advanced label and the close and browse handlers only
 * close the modal. The help icons set the static isBasicPopup flag and then push a
 * WelcomePagePopup. Every handler catches only ArgumentOutOfRangeException, so any other exception
 * is not caught here.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Runtime.CompilerServices;
using Rg.Plugins.Popup.Extensions;
using Draderex;

namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SelectionAccessModePage : ContentPage
	{
        /// <summary>
        /// Public and static, so it can be read outside this page; it is true for basic help and
        /// false for advanced help, and it is assigned just before each popup push.
        /// </summary>
        public static bool isBasicPopup = false;
        /// <summary>
        /// Holds the popup only while it is being pushed, and is reset to null once PushPopupAsync
        /// returns.
        /// </summary>
        private Rg.Plugins.Popup.Pages.PopupPage Alert;


		public SelectionAccessModePage()
		{
			try
			{
				InitializeComponent();

                NavigationPage.SetHasNavigationBar(this, false);


                lblBasic.Text = AppResources.txtBasicMode;
                lblAdvanced.Text = AppResources.txtAdvancedMode;

                lblBasic.FontSize = 15;
                lblAdvanced.FontSize = 22;

            }
			catch (Exception ex) { }

		}






        protected override void OnAppearing()
        {
            base.OnAppearing();


        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

        }



        // Method that handles the 'Browse samples' button click.
        public async void OnBrowseSamplesButtonTapped(object sender, System.EventArgs e)
        {
			try
			{
                await Navigation.PopModalAsync();
            }
			catch (ArgumentOutOfRangeException)
			{
				
			}
        }

        // Method that handles the 'Close button' click.
        async void OnCloseButtonClicked(object sender, EventArgs args)
        {
			try
			{
                await Navigation.PopModalAsync();

            }
			catch (ArgumentOutOfRangeException)
			{
				
			}
        }

        async void lblBasic_Tapped(object sender, EventArgs e)
        {
            try {

                // Every tap handler plays the same pulse before it acts: grow to 1.3x over 50 ms,
                // hold for 100 ms, then shrink back over 50 ms, which takes about 200 ms in total.
                await lblBasic.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblBasic.ScaleTo(1, 50, Easing.Linear);

                // Sets up a local account with cloud disabled, no remote copy and an all-zero GUID
                // as the account id.
                App.CurrentUser.IsLogged = true;
                App.CurrentUser.Usertype = AppUser.Typeusr.Local;
				App.CurrentUser.CloudEnabled = false;

                App.CurrentUser.Name = "LocalUser";
                App.Settings.isUserChanged = true;
                App.CurrentUser.Enabled = true;
                App.CurrentUser.RememberMe(true);
				App.CurrentUser.RemoteExists = false;
				App.CurrentUser.IDAccount = Guid.Empty.ToString();

                // The lists are reloaded for the newly set-up user before SaveCredentials runs.
                App.Settings.LoadListNetwork();
                App.Settings.LoadListChannels();

                App.Settings.SaveCredentials();

                // Assigned before PopModalAsync, so both values are already set when the modal
                // closes.
                App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                App.refreshmenu = true;


                await Navigation.PopModalAsync();
            }
            catch (ArgumentOutOfRangeException)
            {

            }

        }

        async void lblAdvanced_Tapped(object sender, EventArgs e)
        {
            try
            {
                

                await lblAdvanced.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblAdvanced.ScaleTo(1, 50, Easing.Linear);


                // Advanced mode changes nothing on App.CurrentUser and only closes the modal.
                await Navigation.PopModalAsync();
            }
            catch (ArgumentOutOfRangeException)
            {

            }
        }


        async void imgHelpBasic_Tapped(object sender, EventArgs e)

        {
            try
            {
                await imgHelpBasic.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgHelpBasic.ScaleTo(1, 50, Easing.Linear);


                // Must be assigned before the push, because the flag is only ever set here and in
                // the advanced help handler.
                isBasicPopup = true;
                Alert = new WelcomePagePopup();
                await Navigation.PushPopupAsync(this.Alert,true);

                Alert = null;
            }
            catch (ArgumentOutOfRangeException)
            {

            }


        }

        async void imgHelpAdvanced_Tapped(object sender, EventArgs e)

        {
            try
            {
                await imgHelpAdvanced.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgHelpAdvanced.ScaleTo(1, 50, Easing.Linear);


                // Same flow as the basic help handler, but with the flag set to false.
                isBasicPopup = false;
                Alert = new WelcomePagePopup();
                await Navigation.PushPopupAsync(this.Alert,true);

                Alert = null;


            }
            catch (ArgumentOutOfRangeException)
            {

            }

        }






    }
}
