/*
 * Hosts the app's menu and content as one master-detail page. Both are rebuilt on request from
 * events that App raises and from static App flags read each time the page appears. Before the
 * first rebuild, the menu is a placeholder titled with the app name. The built menu receives a
 * NavigationService whose callback puts the chosen page into the detail area and closes the menu.
 * Modal pages such as login, sign-up or password recovery are pushed on top when App.pageOnRoot
 * asks for them, and queued user messages are shown as popups.
 */
using System;
using Xamarin.Forms;
using UXDivers.Artina.Shared;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class RootPage : MasterDetailPage
    {
        /// <summary>
        /// Cleared by the first OnAppearing that reads it, so the welcome modal is pushed at most
        /// once.
        /// </summary>
        bool _showWelcome = false;
        AlertPopup Popup;
        /// <summary>
        /// Chains with false, so no welcome modal is shown.
        /// </summary>
        public RootPage() : this(false)
        {
        }

        public RootPage(bool sayWelcome)
        {
            InitializeComponent();
            _showWelcome = sayWelcome;
            // A Master page must have a Title. This placeholder stands until
            // InitializeMasterDetail builds the real menu.
            Master = new ContentPage()
            {
                Title = AppResources.txtAppName
            };
            Detail = NavigationPageHelper.Create(new DetailPage());
            // Lets operations elsewhere in the app ask this page to rebuild its menu, show login
            // or show queued alerts.
            App.EndOperation += App_EndOperation;
        }

        
        /// <summary>
        /// The three checks are separate ifs, so one event could match more than one of them. Any
        /// exception, including one from a navigation push, is caught and ignored.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.requestRefreshMainMenu)
                {
                    InitializeMasterDetail();
                }
                if (e.Type == App.EnumEventType.requestRefreshLogin)
                {
                    InitializeMasterDetail();
                    // Consumes any pending root request, so the next OnAppearing takes the Default
                    // branch.
                    App.pageOnRoot = App.DetailPageRequestOnRoot.Default;

                    await Navigation.PushModalAsync(new SimpleLoginPage(), true);
                }
                if (e.Type == App.EnumEventType.DisplayAlert && App.Settings.MessagesforUsers.Count > 0)
                {
                    // Each pass shows the entry at x, removes it and steps x back, so x is 0 on
                    // every pass and the queue drains in order. With two messages, the first is
                    // shown and removed and x returns to 0; then the second is shown and removed,
                    // Count is 0 and the loop ends.
                    for (int x = 0; x < App.Settings.MessagesforUsers.Count; x++)
                    {
                        Popup = new AlertPopup(AppResources.txtAttention, App.Settings.MessagesforUsers[x], false, false, false);
                        await Navigation.PushPopupAsync(Popup, true);
                        App.Settings.MessagesforUsers.Remove(App.Settings.MessagesforUsers[x]);
                        x--;
                    }
                }
            }
            catch { }



        }

        public void OnSettingsTapped(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// The SampleSelected subscription is made on every appearance and removed in
        /// OnDisappearing, so handlers do not pile up.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            SampleCoordinator.SampleSelected += SampleCoordinator_SampleSelected;

            // This branch returns early and skips both the pageOnRoot request and the menu refresh
            // on this appearance.
            if (_showWelcome)
            {
                _showWelcome = false;
                await Navigation.PushModalAsync(NavigationPageHelper.Create(new SelectionAccessModePage()));
                return;
            }
            else
            {
                // Each non-default request resets pageOnRoot to Default and replaces the detail
                // with a fresh DetailPage before pushing its modal, so the request is acted on
                // once. The Default case pushes login only when no user is logged in.
                switch (App.pageOnRoot)
                {
                    case App.DetailPageRequestOnRoot.Default:
                        if (!App.CurrentUser.IsLogged)
                        {
                            App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                            Detail = NavigationPageHelper.Create(new DetailPage());
                            await Navigation.PushModalAsync(new SimpleLoginPage(), true);
                        }
                        break;
                    case App.DetailPageRequestOnRoot.PasswordRecovery:
                        {
                            App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                            Detail = NavigationPageHelper.Create(new DetailPage());
                            await Navigation.PushModalAsync(new PasswordRecoveryPage(), true);
                            break;
                        }
                    case App.DetailPageRequestOnRoot.SignUp:
                        {
                            App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                            Detail = NavigationPageHelper.Create(new DetailPage());
                            await Navigation.PushModalAsync(new SignUpPage(), true);
                            break;
                        }
                    case App.DetailPageRequestOnRoot.SimpleLogin:
                        {
                            App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                            Detail = NavigationPageHelper.Create(new DetailPage());
                            await Navigation.PushModalAsync(new SimpleLoginPage(), true);
                            break;
                        }
                    case App.DetailPageRequestOnRoot.SelectionAccessMode:
                        {
                            App.pageOnRoot = App.DetailPageRequestOnRoot.Default;
                            Detail = NavigationPageHelper.Create(new DetailPage());
                            await Navigation.PushModalAsync(new SelectionAccessModePage(), true);
                            break;
                        }
                }
            }
            // The rebuild runs on the main thread, and the flag is cleared after it completes.
            if (App.refreshmenu)
            {
                await NavigationService.BeginInvokeOnMainThreadAsync(InitializeMasterDetail);
                App.refreshmenu = false;
            }

            

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            SampleCoordinator.SampleSelected -= SampleCoordinator_SampleSelected;
        }

        /// <summary>
        /// The menu must be built before the detail is chosen.
        /// </summary>
        void InitializeMasterDetail()
        {
            Master = new MainMenuPage(new NavigationService(Navigation, LaunchSampleInDetail));

            InitCustomDetail();
        }
        /// <summary>
        /// Nothing changes when no user is logged in. If the configuration names a network,
        /// non-local users get NetworkList and local users get the dashboard. Without one, the
        /// detail is kept only when it already shows a NetworkList and cloud is enabled; otherwise
        /// a new NetworkList is created. Exceptions are caught and ignored.
        /// </summary>
        void InitCustomDetail()
        {
            try
            {
                if (App.CurrentUser.IsLogged)
                {
                    if (App.CurrentConfiguration != null && App.CurrentConfiguration.NetworkName != "")
                    {
                        if (App.CurrentUser.Usertype != AppUser.Typeusr.Local)
                        {
                            Detail = NavigationPageHelper.Create(new NetworkList());
                        }
                        else
                        {
                           
                                Detail = NavigationPageHelper.Create(new DashboardMultipleTilesPage());
                           
                        }

                    }
                    else
                    {
                        // If the detail is not a "NetworkList" we need to recreate it, otherwise not
                        if (!((Detail as NavigationPage).CurrentPage is NetworkList) || !App.CurrentUser.CloudEnabled)
                        {
                            Detail = NavigationPageHelper.Create(new NetworkList());
                        }
                        else
                        {
                            if (App.CurrentUser.Usertype == AppUser.Typeusr.Local && !App.CurrentUser.CloudEnabled)
                            {
                                Detail = NavigationPageHelper.Create(new NetworkList());
                            }
                        }
                    }
                }
            }
            catch (System.ArgumentOutOfRangeException) { }
            catch (Exception ) { }
        }
        /// <summary>
        /// A CustomNavBarPage is pushed without animation above an empty root ContentPage; any
        /// other page becomes the root itself. In both cases the menu is then closed.
        /// </summary>
        void LaunchSampleInDetail(Page page, bool animated)
        {
            
            if (page is CustomNavBarPage)
            {
                var navpage = NavigationPageHelper.Create(new ContentPage());
                Detail = navpage;
                navpage.PushAsync(page, false);
            }
            else
            {
                Detail = NavigationPageHelper.Create(page);
            }
            IsPresented = false;
        }

        void SampleCoordinator_SampleSelected(object sender, SampleEventArgs e)
        {
            // If the caller is trying to open the RootPage, open it in Master/Detail(instead of Modal)
            if (e.Sample.PageType == typeof(RootPage))
            {
				// Opens the menu rather than navigating to another RootPage.
				IsPresented = true;
            }
        }
    }
}
