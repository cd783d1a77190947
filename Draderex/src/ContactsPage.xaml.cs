/*
 * Shows a customer-service page with a custom navigation bar and two tappable link labels. Each
 * tap plays a short scale pulse on the label, then opens a modal ContactsViewPage for that label's
 * fixed address.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UXDivers.Artina.Shared;
using System.Threading.Tasks;

namespace Draderex
{
    public partial class ContactsPage : ContentPage
    {
        public ContactsPage()
        {
            InitializeComponent();
            // Hides the platform navigation bar so only the custom NavigationBar control shows.
            NavigationPage.SetHasNavigationBar(this, false);
            BindingContext = new PostsViewModel();

            // NavigationBar is created by InitializeComponent, so these settings must come after
            // that call.
            NavigationBar.Title = AppResources.titleCustomerService;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsHamburgerVisible = true;
            NavigationBar.IsPreviousVisible = false;
            NavigationBar.IsCancelVisible = false;
            NavigationBar.IsSubtitleVisible = false;
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        private async void lblFirstLink_Tapped(object sender, EventArgs e)
        {
            // Any failure in the animation or navigation is swallowed here, so the tap then just
            // does nothing.
            try
            {
                // Pulse lasts about 200 ms: 50 ms up to 1.3x, a 100 ms hold, 50 ms back, before
                // the modal is pushed.
                await lblFirstLink.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblFirstLink.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PushModalAsync(new ContactsViewPage("https://www.firstlink.example/"));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same sequence as the first handler, differing only in label and address.
        /// </summary>
        private async void lblSecondLink_Tapped(object sender, EventArgs e)
        {
            try
            {
                await lblSecondLink.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await lblSecondLink.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PushModalAsync(new ContactsViewPage("http://www.secondlink.example/"));
            }
            catch (Exception)
            {
            }
        }
    }
}
