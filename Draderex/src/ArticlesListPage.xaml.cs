/*
 * Lists news for a date window and lets the user open an article or the channel list. LoadNews
 * tags each request with a new Guid and calls App.Settings.GetPreviewNewsByAccount, and the list
 * is filled later, when App.EndOperation delivers a matching result. WaitNewChannels decides
 * whether the next OnAppearing reloads. waitusertap stops a second page from being pushed until
 * the page appears again.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticlesListPage : ContentPage
    {
        bool WaitNewChannels = false;
        AlertPopup Alert;
        private DateTime dtstart;
        private DateTime dtend;
        private DateTime LastDatesearch;
        bool waitusertap = false;
        bool isLoading = false;
        LoadingPopupPage LoadingWaitIndicatorPage;
        int countercallws = 0;
        Guid idRequestNews;

        public ArticlesListPage()
        {
            InitializeComponent();

            WaitNewChannels = true;
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationBar.Title = AppResources.titleNews;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsHamburgerVisible = true;
            NavigationBar.IsPreviousVisible = false;
            NavigationBar.IsCancelVisible = false;
            NavigationBar.IsRefreshVisible = false;
            NavigationBar.IsSettingVisible = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Handlers are added on every appearance and removed in OnDisappearing, so they do
                // not stack up across navigations.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnSetting_EventClick += NavigationBar_btnSetting_EventClick;
                // Clears the tap guard set before a modal page was pushed, now that control is
                // back on this page.
                waitusertap = false;
                // First appearance, or back from the channels: the news of the last days again.
                if (WaitNewChannels)
                {
                    dtend = DateTime.Now;
                    // The window ends now and starts DefaultSubctractDaysForNews days away; with a
                    // setting of -7 it covers the last seven days.
                    dtstart = dtend.AddDays(App.Settings.DefaultSubctractDaysForNews);
                    LoadNews();
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnSetting_EventClick -= NavigationBar_btnSetting_EventClick;
            }
            catch (Exception ex)
            {
            }
            base.OnDisappearing();
        }

        void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Only the reply to the latest request is shown, since each LoadNews replaces
                // idRequestNews; a reply with null data leaves the list unchanged.
                if (e.Type == App.EnumEventType.receivenews && e.IDRequest == idRequestNews && e.Data != null)
                {
                    lstNews.ItemsSource = (List<News>)e.Data;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async Task WaitChannels()
        {
            try
            {
                // Shows a loading popup for half a second, then removes it.
                LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);
                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                await Task.Delay(500);
                await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage);           
            }
            catch
            {
            }
        }

        private void searchnext()
        {
            try
            {
                // Moves the window further back: with settings of -7 and 7, a window from now-7
                // days to now becomes now-14 days to now-7 days.
                dtstart = dtstart.AddDays(App.Settings.DefaultSubctractDaysForNews);
                dtend = dtstart.AddDays(App.Settings.DefaultAddNewDaysforNews);
                LoadNews();
            }
            catch (Exception ex)
            {
               
            }
        }

        private void LoadNews()
        {
            try
            {
                idRequestNews = Guid.NewGuid();
                App.Settings.GetPreviewNewsByAccount(idRequestNews, dtstart, dtend);
                // Cleared once the request is sent, so returning from NewsPage keeps the current
                // list instead of reloading.
                WaitNewChannels = false;
            }
            catch (Exception ex)
            {
            }
        }

        private async void NavigationBar_btnSetting_EventClick(object sender, EventArgs e)
        {
            try
            {
                // waitusertap blocks repeated taps from pushing several modal pages before
                // OnAppearing resets it.
                if (!waitusertap)
                {
                    waitusertap = true;
                    // Set so that OnAppearing reloads the news for the default window after the
                    // channel list closes.
                    WaitNewChannels = true;                 
                    var p = new ChannelListPage();
                    await Navigation.PushModalAsync(p);
                }
            }
            catch (Exception ex)
            {
               
            }           
        }

        private async void OnItemTapped(object sender,EventArgs e)
        {
            try
            {
                if (!waitusertap)
                {
                    waitusertap = true;
                    // The selected item is cast to News and passed by ref to NewsPage; any
                    // exception here is swallowed and nothing opens.
                    var order = (News)((ListView)sender).SelectedItem;
                    var p = new NewsPage(ref order);
                    await Navigation.PushModalAsync(p);
                }
            }
            catch (Exception ex)
            {
            }
            
        }
    }
}
