/*
 * Lets the user tick groups of one network as destinations of a schedule rule. Tile taps reach the
 * page through the App.EndOperation event. A newly ticked group goes into the static temporary
 * list, while unticking a group that was already a destination removes it from the caller's list
 * at once. The static list is created in the constructor and in OnAppearing and set to null in
 * OnDisappearing. The handlers are attached and detached in the same pair of methods. Only the two
 * back paths call SaveSelection, which merges the temporary picks into the caller's list. The
 * caller sees the changes because the same List object is changed in place.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Picks groups of one network as destinations of a schedule rule. The tiles
    /// (SelectionGroupListItemTemplate) toggle their check and report the tap; the page keeps the
    /// pick of this visit in MyTempSlotDestinationList and, on leaving, adds it to the rule's
    /// destination list (an unchecked group that was already a destination is removed from it).
    /// </summary>
    public class SelectionGroupListPage : ContentPage
    {
        /// <summary>
        /// Groups picked while this page is shown; null when the page is not shown (the tile
        /// template checks which selection page is active by this list).
        /// </summary>
        public static List<SlotSchedulerDestination> MyTempSlotDestinationList;

        private List<SlotSchedulerDestination> DestinationList;
        private NetworkInfo SelectedNetwork;
        private SelectionGroupListViewModel ListGroupDashboard;

        private CustomNavBar NavigationBar;
        private GridOptionsView DashboardGroupListGrid;
        private Label lblMsgError;

        public SelectionGroupListPage(List<SlotSchedulerDestination> _DestinationList, string IdNetwork)
        {
            // A null argument gets a private empty list, so picks made then are not visible to the
            // caller.
            DestinationList = _DestinationList ?? new List<SlotSchedulerDestination>();
            // An unknown network id falls back to the current configuration. If both are null, the
            // subtitle shows the error text.
            SelectedNetwork = App.Networks.GetNetworkInfo(IdNetwork) ?? App.CurrentConfiguration;
            MyTempSlotDestinationList = new List<SlotSchedulerDestination>();

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            NavigationBar = new CustomNavBar();
            NavigationBar.Title = AppResources.txtDynamicSceneGroup;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.Subtitle = SelectedNetwork != null ? SelectedNetwork.NetworkName : AppResources.txtError_006;
            NavigationBar.IsSubtitleVisible = true;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;

            DashboardGroupListGrid = new GridOptionsView
            {
                Padding = 5,
                ColumnSpacing = 5,
                RowSpacing = 5,
                ColumnCount = 3,
                ItemTemplate = new DataTemplate(() => new SelectionGroupListItemTemplate
                {
                    ShowBackgroundImage = true,
                    ShowBackgroundColor = true,
                    ShowiconColoredCircleBackground = false,
                    HeightRequest = 145
                })
            };
            lblMsgError = new Label { Text = AppResources.txtSlotDestinationEmpty, HorizontalOptions = LayoutOptions.Center, IsVisible = false };

            Content = new StackLayout
            {
                Children = { NavigationBar, lblMsgError, new ScrollView { Content = DashboardGroupListGrid } }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                if (MyTempSlotDestinationList == null)
                {
                    MyTempSlotDestinationList = new List<SlotSchedulerDestination>();
                }
                // Handlers are attached here and detached in OnDisappearing, so a page that
                // appears again after a pushed page is popped is not subscribed twice.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                // The view model is rebuilt on each appearance from the current DestinationList,
                // so removals made by earlier taps are taken into account.
                ListGroupDashboard = new SelectionGroupListViewModel(DestinationList, SelectedNetwork);
                DashboardGroupListGrid.ItemsSource = ListGroupDashboard.DashboardGroupList;
                // Exactly one of the grid and the empty message is visible.
                DashboardGroupListGrid.IsVisible = !ListGroupDashboard.IsEmpty();
                lblMsgError.IsVisible = ListGroupDashboard.IsEmpty();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisappearing()
        {
            App.EndOperation -= App_EndOperation;
            NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            // Setting the list to null marks the page as inactive. Picks not yet merged by
            // SaveSelection are dropped here.
            MyTempSlotDestinationList = null;
            base.OnDisappearing();
        }

        /// <summary>
        /// The hardware back button merges the pick before the base class handles the navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            SaveSelection();
            return base.OnBackButtonPressed();
        }

        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                SaveSelection();
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A group tile was tapped: its check decides whether the group is picked.
        /// </summary>
        private void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                if (e.Type == App.EnumEventType.EventTouchItem && e.Data is LampDetails Item && MyTempSlotDestinationList != null)
                {
                    // Only the name is compared, because every temporary entry is created with
                    // this page's network id.
                    SlotSchedulerDestination Picked = MyTempSlotDestinationList.Find(x => x.GroupName == Item.Title);
                    if (Item.IsChecked)
                    {
                        if (Picked == null)
                        {
                            MyTempSlotDestinationList.Add(new SlotSchedulerDestination { IdNetwork = SelectedNetwork.IDNetwork, GroupName = Item.Title });
                        }
                    }
                    else if (Picked != null)
                    {
                        MyTempSlotDestinationList.Remove(Picked);
                    }
                    else
                    {
                        // An unticked group that was not picked in this visit was already a
                        // destination. It is removed right away, and only for this network,
                        // leaving same-named groups of other networks untouched.
                        DestinationList.RemoveAll(x => x.IdNetwork == SelectedNetwork.IDNetwork && x.GroupName == Item.Title);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Adds each pick not already present by network and name. For example, destinations [A]
        /// and picks [A, B] give [A, B]. Clearing afterwards makes a second call add nothing.
        /// </summary>
        private void SaveSelection()
        {
            if (MyTempSlotDestinationList == null)
            {
                return;
            }
            foreach (SlotSchedulerDestination Picked in MyTempSlotDestinationList)
            {
                if (!DestinationList.Exists(x => x.IdNetwork == Picked.IdNetwork && x.GroupName == Picked.GroupName))
                {
                    DestinationList.Add(Picked);
                }
            }
            MyTempSlotDestinationList.Clear();
        }
    }
}
