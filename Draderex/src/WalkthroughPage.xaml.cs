/*
 * Runs a seven-step walkthrough carousel without a navigation bar, closed by popping the modal
 * stack. The constructor fills each step's header and text from localized resources and passes
 * Close and GoToStep to the view model as callbacks. GoToStep moves one page forward, or closes on
 * the last page, and each page change plays the new step's entrance animation.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalkthroughPage : CarouselPage
    {
        public WalkthroughPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            WalkthroughPage01.Header = AppResources.txtWalkthroughTitle_01;
            WalkthroughPage02.Header = AppResources.txtWalkthroughTitle_02;
            WalkthroughPage03.Header = AppResources.txtWalkthroughTitle_03;
            WalkthroughPage04.Header = AppResources.txtWalkthroughTitle_04;
            WalkthroughPage05.Header = AppResources.txtWalkthroughTitle_05;
            WalkthroughPage06.Header = AppResources.txtWalkthroughTitle_06;
            WalkthroughPage07.Header = AppResources.txtWalkthroughTitle_07;

            WalkthroughPage01.Text = AppResources.txtWalkthrough_01;
            WalkthroughPage02.Text = AppResources.txtWalkthrough_02;
            WalkthroughPage03.Text = AppResources.txtWalkthrough_03;
            WalkthroughPage04.Text = AppResources.txtWalkthrough_04;
            WalkthroughPage05.Text = AppResources.txtWalkthrough_05;
            WalkthroughPage06.Text = AppResources.txtWalkthrough_06;
            WalkthroughPage07.Text = AppResources.txtWalkthrough_07;

            // Passing delegates lets the view model's commands move through or dismiss the
            // carousel without referencing this page.
            BindingContext = new WalkthroughViewModel(Close, GoToStep);
        }

        async Task GoToStep()
        {
            var currentIndex = Children.IndexOf(CurrentPage);
            var newIndex = 0;

            // With seven children, indices 0–5 advance to the next page and index 6 closes; if
            // CurrentPage is not found, IndexOf returns -1 and the carousel goes to index 0.
            if (currentIndex < Children.Count - 1)
            {
                newIndex = currentIndex + 1;
                this.CurrentPage = Children[newIndex];
            }   
            else 
            {
                await Close();
            }
        }

        async Task Close()
        {
            await Navigation.PopModalAsync();
        }

        protected override async void OnCurrentPageChanged()
        {
            base.OnCurrentPageChanged();
            // Every child must be a WalkthroughStepItemTemplate, or this cast throws.
            await ((WalkthroughStepItemTemplate)CurrentPage).AnimateIn();
        }
    }
}
