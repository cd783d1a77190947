/*
 * Displays the privacy policy from App.Settings.LinkPrivacy in a web view on a full-screen page.
 * The system navigation bar is hidden, and a custom NavigationBar shows only the title and a
 * cancel button. A loading label stays visible until the web view finishes navigating. The cancel
 * handler is attached while the page is shown and pops the page from the modal stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Privacy : ContentPage
    {
        public Privacy()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            // The footer row is 20 high only on iOS when App.IosModel is Iphone_X. On Android and
            // on every other iOS model it is 0.
            if (Device.RuntimePlatform == "Android")
            {
                FooterGridRow.Height = 0;
            }
            else
            {
                if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
            }

            NavigationBar.Title = AppResources.titlePrivacy;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = false;
            NavigationBar.IsCancelVisible = true;

            LoadingLabel.Text = AppResources.txtLoading;
            vwprivacy.Source = new UrlWebViewSource { Url = App.Settings.LinkPrivacy };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Subscribing here and unsubscribing in OnDisappearing means repeated appearances
            // never stack duplicate cancel handlers.
            NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;
        }

        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {

        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            // Swaps the placeholder for the loaded page.
            LoadingLabel.IsVisible = false;
            vwprivacy.IsVisible = true;
        }

        protected override void OnDisappearing()
        {
            NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;
            base.OnDisappearing();
        }

        private void NavigationBar_btnCancel_EventClick(object sender, System.EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (System.Exception) { }
        }

        private void Closethis()
        {
            try
            {
                // Closes this page by removing it from the modal navigation stack.
                Navigation.PopModalAsync();
            }
            catch (System.Exception) { }
        }
    }
}
