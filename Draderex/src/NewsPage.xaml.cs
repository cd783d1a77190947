/*
 * Shows one news item with its image, section, time and an HTML body in a web view. The
 * constructor fills an empty body from compressed storage, calls App.Settings.GetNewsDetail when
 * the body is still empty or flagged for update, then renders once. While the page is visible it
 * listens to App.EndOperation and re-renders on a receivenewsdetail event. The back button pops
 * the modal page.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewsPage : ContentPage
    {
        private News currentnews;

        public NewsPage(ref News news)
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            this.NavigationBar.IsTitleVisible = false;
            this.NavigationBar.IsSubtitleVisible = false;
            this.NavigationBar.IsLogoVisible = true;
            this.NavigationBar.IsHamburgerVisible = false;
            this.NavigationBar.IsPreviousVisible = true;
            this.NavigationBar.IsRefreshVisible = false;
            this.NavigationBar.IsCancelVisible = false;

            currentnews = news;

            // Set some labels/images
            imgnews.Source = news.imagestream.Source;
            this.lblChannel.Text = news.Section;
            this.lblWhen.Text = news.When;

            // Only an exactly empty Body is reloaded from storage, so a null Body skips this step.
            if (currentnews.Body == "")
            {
                currentnews.Body = App.Settings.LoadCompressionBodyOfNews(news);
            }
            

            if (news.Body == "" || news.RequireUpdatebody)
            {
                // IDNews must parse as a Guid, or this constructor throws.
                App.Settings.GetNewsDetail(new Guid(news.IDNews));
            }


            rowImage.Height = 200;
            htmlnews.Navigating += Htmlnews_Navigating;


            refreshbinding();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();


            // Subscribed here and removed in OnDisappearing, so the page stops reacting to App
            // events while hidden.
            this.NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

            App.EndOperation += App_EndOperation;
        }

        private void Htmlnews_Navigating(object sender, WebNavigatingEventArgs e)
        {
            try
            {
                // Any navigation other than a file URL, such as following a link in the article,
                // collapses the image row to zero height and hides the image; a null Url lands in
                // the empty catch.
                if (!e.Url.StartsWith("file"))
                {
                    rowImage.Height = 0;
                    imgnews.IsVisible = false;
                }
            }
            catch
            {

            }
        }

        void refreshbinding()
        {
            try
            {
                var s = new HtmlWebViewSource();
                // Body is placed into the page as raw HTML, so any markup in it renders as markup.
                s.Html = "<html><body>" + currentnews.Body + "</body></html>";

                htmlnews.Source = s;

                htmlnews.HeightRequest = htmlnews.Height;

            }
            catch (Exception)
            {
            }
        }

        private void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // Other operation types are ignored; re-rendering reads currentnews.Body again.
            if (e.Type == App.EnumEventType.receivenewsdetail)
            {
                refreshbinding();
            }
        }

        protected override void OnDisappearing()
        {
            this.NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            App.EndOperation -= App_EndOperation;

            base.OnDisappearing();
        }

        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            Closethis();
        }

        void Closethis()
        {
            try
            {
                // The returned task is not awaited, so only exceptions thrown synchronously by the
                // call reach the catch.
                Navigation.PopModalAsync();
            }
            catch (Exception e)
            {

            }
        }
    }
}
