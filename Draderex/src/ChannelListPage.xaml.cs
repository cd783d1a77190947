/*
 * Shows the channel list and lets the user change channel subscriptions. When the page appears, it
 * hooks the app's end-of-operation event and the previous button, shows a loading popup and asks
 * the settings object for the channel list under a fresh request id. When an event for that id
 * arrives, the popup is removed and the list is bound to App.Channels. The previous button sends
 * the changed channels to the subscription calls, saves the list, forces a news refresh and closes
 * the modal page. Both handlers are detached when the page disappears.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChannelListPage : ContentPage
    {
        /// <summary>
        /// Id of the latest channel request; App_EndOperation ignores any receiveChannels event
        /// whose IDRequest differs, so replies to other requests are skipped.
        /// </summary>
        Guid IdRequest;
        LoadingPopupPage LoadingWaitIndicatorPage;
        /// <summary>
        /// Set once the loading popup is pushed, so GetChannelsFromWeb does not stack a second
        /// popup.
        /// </summary>
        bool bLoadingPopupEnabled = false;        

        public ChannelListPage()
        {
            InitializeComponent();

            // The platform bar is hidden; the custom NavigationBar control supplies the title and
            // the previous button.
            NavigationPage.SetHasNavigationBar(this, false);

            NavigationBar.Title = AppResources.titleChannels;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsCancelVisible = false;
            NavigationBar.IsPreviousVisible = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {                
                // Attached on each appearance and detached in OnDisappearing, so the handlers stay
                // paired.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                GetChannelsFromWeb();
            }
            catch (Exception)   {   }
        }

        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Subscriptions are sent before the list is saved and the news refresh is flagged,
                // and only then does the page close.
                CheckSubscriptions();
                App.Settings.SaveListChannels();
                App.Settings.forcerefreshnews = true;
                Closethis();               
            }
            catch (Exception)   {   }
        }

        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // The popup is removed and the list rebound when the channels arrive.
            if (e.Type==App.EnumEventType.receiveChannels && e.IDRequest == IdRequest)
            {                
                await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage, true);
                refreshbinding();                
            }
        }
        private void refreshbinding()
        {
            lstchannel.ItemsSource = App.Channels;
        }

        private async void GetChannelsFromWeb()
        {
            if (!bLoadingPopupEnabled)
            {
                bLoadingPopupEnabled = true;
                LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);
                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
            }            

            // A new id is set before the request so the handler can match the reply to this call.
            IdRequest = Guid.NewGuid();
            App.Settings.GetChannelsList(IdRequest);
        }

        protected override void OnDisappearing()
        {
            try
            {
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception)   {   }
            base.OnDisappearing();

        }
        private void Closethis()
        {
            try
            {
#pragma warning disable 4014
                // The pop is not awaited, and warning 4014 is suppressed because this method is
                // synchronous.
                Navigation.PopModalAsync();
#pragma warning restore 4014
            }
            catch (Exception)   {   }
        }

        private void CheckSubscriptions()
        {
            try
            {
                List<NewsChannel> inscribechannels = new List<NewsChannel>();
                foreach (NewsChannel item in App.Channels)
                {
                    // Only channels flagged ischanged are collected; the same list goes to both
                    // UnscribeChannels and SubscribeChannels, even when it is empty.
                    if (item.ischanged)
                        inscribechannels.Add(item);
                    
                }
                App.Settings.UnscribeChannels(inscribechannels);
                App.Settings.SubscribeChannels(inscribechannels);
            }
            catch (Exception)
            {                
            }
        }
    }
}
