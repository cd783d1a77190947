/*
 * Displays a given web address inside a full-screen page with a custom navigation bar that shows
 * only the customer service title and a cancel button. The constructor sizes the footer row for
 * the platform, configures the bar and starts loading the link. A loading label is shown until the
 * web view reports that navigation has finished. The cancel handler is attached in OnAppearing and
 * detached in OnDisappearing, and the cancel button pops this page from the modal stack.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContactsViewPage : ContentPage
    {
        public ContactsViewPage(string link)
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            if (Device.RuntimePlatform == Device.Android)
            {
                FooterGridRow.Height = 0;
            }
            else
            {
                // Only the iPhone X model gets a 20-unit footer row; every other iOS model and
                // Android get 0.
                if(App.IosModel == App.ModelsIos.Iphone_X )
                {
                    FooterGridRow.Height = 20; 
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
            }


            NavigationBar.Title = AppResources.titleCustomerService;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = false;
            NavigationBar.IsCancelVisible = true;
            this.LoadingLabel.Text = AppResources.txtLoading;


            #region mod web page and spinner
            // Assigning the source starts the page load.
            vwprivacy.Source = new UrlWebViewSource
            {
                Url = link   
            };

            #endregion
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            NavigationBar.btnCancel_EventClick += NavigationBar_btnCancel_EventClick;


        }
        private void webOnNavigating(object sender, WebNavigatingEventArgs e)
        {     
        }

        void webOnEndNavigating(object sender, WebNavigatedEventArgs e)
        {
            // This runs after each completed navigation, so the web view stays visible for later
            // loads too.
            LoadingLabel.IsVisible = false;
            vwprivacy.IsVisible = true;
        }
        protected override void OnDisappearing()
        {
            // Detaching here keeps each reappearance from adding a second cancel handler.
            NavigationBar.btnCancel_EventClick -= NavigationBar_btnCancel_EventClick;
            base.OnDisappearing();
        }
        void NavigationBar_btnCancel_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch
            {

            }
        }
       
        void Closethis()
        {
            try
            {
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {


            }

        }
    }
}
