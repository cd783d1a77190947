/*
 * A Xamarin.Forms page that lists networks built from the slot destination list given to its
 * constructor. The constructor sets the footer height, the navigation bar and the subtitle. Each
 * time the page appears it subscribes to the app-wide EndOperation event and the previous button,
 * then either closes itself when App.AutoClosePage is set or rebuilds and binds the view model.
 * OnDisappearing removes both handlers, so they only run while the page is showing. When
 * EndOperation reports an item touch, the page pushes a group list page for that item's lamp name,
 * passing on the same destination list.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionNetworkListPage : ContentPage
    {
        public const int MAX_ITEMS_PAGE = 50;

        private SelectionNetworkListViewModel ListNetworkDashboard;
        private OptionsMenuPopup OptionsMenu;
        LoadingPopupPage LoadingWaitIndicatorPage;
        /*! Flag of control of showing message on screen. */
        private bool bLoadingPopupEnabled = false;
        /// <summary>
        /// Passed to the view model in InitDraderex and handed on to SelectionGroupListPage when an
        /// item is touched.
        /// </summary>
        private List<SlotSchedulerDestination> SlotDestinationList;

        public SelectionNetworkListPage(List<SlotSchedulerDestination> DestinationList)
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // The footer row is 20 units tall only on the iPhone X model; on Android and on
                // other iOS models it collapses to zero.
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = new GridLength(0);
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = new GridLength(0);
                }

                NavigationBar.Title = AppResources.txtNetworkList;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;

                SlotDestinationList= DestinationList;

                lblMsgError.Text = AppResources.txtListEmpty;

                if (App.CurrentConfiguration != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

            }
            catch (Exception e)
            {
                // If an exception stopped the constructor before the subtitle was set, the error
                // subtitle is still shown when there is no current configuration.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // A null Data skips navigation; Data of another type makes the cast throw
                    // InvalidCastException, which the catch below absorbs.
                    if (((LampDetails)e.Data) != null)
                    {
                        await Navigation.PushAsync(new SelectionGroupListPage(SlotDestinationList, ((LampDetails)e.Data).LampName));
                    }
                }
            }
            catch (Exception ex)
            {
                string x = ex.Message;

                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Handlers are added on every appearance and removed in OnDisappearing, so
                // returning from the group page does not leave a handler subscribed twice.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                // The flag is cleared before closing, so one setting closes only one appearance.
                if (App.AutoClosePage == true)
                {
                    App.AutoClosePage = false;

                    CloseThis();

                }
                else
                {
                    // The view model is rebuilt from SlotDestinationList each time the page
                    // appears, not only on first display.
                    InitDraderex();
                }

            }
            catch (Exception e)
            {

            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;

            }
            catch (Exception e)
            {

            }


            base.OnDisappearing();
        }

        private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                CloseThis();
            }
            catch(Exception ex)
            {

            }
        }

        private async void NavigationBar_btnSort_EventClick(object sender, EventArgs e)
        {
            try
            {
                List<string> OptionsMenuList = new List<string>();

                OptionsMenuList.Add(AppResources.txtCreationDateSort);
                OptionsMenuList.Add(AppResources.txtNameSort);

                OptionsMenu = new OptionsMenuPopup(OptionsMenuList, AppResources.txtSortBy.ToUpper(), AppResources.txtCancel);
                await Navigation.PushPopupAsync(OptionsMenu);
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Creates the view model from the stored destination list, makes it the binding context,
        /// and shows either the list grid or the empty-list message set in the constructor.
        /// </summary>
        public void InitDraderex()
        {
            try
            {
                //Loading List
                ListNetworkDashboard = new SelectionNetworkListViewModel(SlotDestinationList);
                BindingContext = ListNetworkDashboard;

                if (!ListNetworkDashboard.IsEmpty())
                {
                    lblMsgError.IsVisible = false;
                    DashboardNetworkListGrid.IsVisible = true;
                }
                else
                {
                    DashboardNetworkListGrid.IsVisible = false;
                    lblMsgError.IsVisible = true;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Async void, so callers cannot await the pop; any error from PopAsync is swallowed here.
        /// </summary>
        public async void CloseThis()
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception ex)
            {

            }
        }
    }
}
