/*
 * Shows an account page with the current user's mail and a language flag, and opens a privacy page
 * modally when tapped. The constructor sets the footer height by platform and configures the
 * custom navigation bar and labels. OnAppearing subscribes to App.EndOperation and resets the
 * privacy guard, and OnDisappearing undoes the subscription.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class AccountProfilePage : ContentPage
    {
        Dictionary<string, string> lstIdRequest;
        private bool WaitOpeningPrivacy;
        OptionsMenuPopup OptionsMenu;

        public AccountProfilePage()
        {
            InitializeComponent();

            // Any exception here is swallowed, so a null current user stops the labels after the
            // mail from being set but still lets the page be created.
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = 0;
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    // Only the Iphone_X model gets a 20-unit footer; Android and other iOS models
                    // get zero.
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }

                NavigationBar.Title = AppResources.titleAccount;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = false;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsPreviousVisible = false;
                NavigationBar.IsCancelVisible = false;

                lblTitle.Text = AppResources.titleUserDetails;
                lblTitleMail.Text = AppResources.txtMail + ":";
                lblMail.Text = App.CurrentUser.Email;
                lblTitleLanguage.Text = AppResources.txtLanguage;
                // An "it" localization code selects the Italian flag, and any other value selects
                // the English one.
                if (AppResources.txtLocalizeLink == "it")
                {
                    imgLanguage.Source = "it_flag.png";
                }
                else
                {
                    imgLanguage.Source = "en_flag.png";
                }

                lblPrivacy.Text = AppResources.txtPrivacy;
            }
            catch (Exception)
            {

            }

            lstIdRequest = new Dictionary<string, string>();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                App.EndOperation += App_EndOperation;

                // Cleared on every appearance, so the guard set in Privacy_Tapped blocks repeated
                // taps only until the page appears again.
                WaitOpeningPrivacy = false;
            }
            catch (Exception)
            {
            }
        }

        #region METODI EVENTO

        private void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
        }

        #endregion METODI EVENTO

        protected override void OnDisappearing()
        {
            try
            {
                // Unsubscribing pairs with OnAppearing, so each appearance adds exactly one
                // handler to the static event.
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception)
            {
            }

            base.OnDisappearing();
        }

        private async void Privacy_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Blocks a second modal push when the user taps quickly twice before the first
                // push completes.
                if (!WaitOpeningPrivacy)
                {
                    WaitOpeningPrivacy = true;
                    await Navigation.PushModalAsync(new Privacy());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
