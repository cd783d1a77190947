/*
 * Lets the user tick single lamps of one network as destinations of a schedule rule. Unlike the
 * group page, it works on the static SlotSchedulerDestinationPage.SlotDestinationList rather than
 * on a list passed in. The constructor creates that list if it is missing. Tile taps arrive
 * through App.EndOperation. A lamp ticked during this visit is kept in the static temporary list
 * until a back path calls SaveSelection. A lamp unticked that was not picked in this visit is
 * removed from the shared list at once. OnAppearing and OnDisappearing attach and detach the
 * handlers and create and clear the temporary list, so the list exists only while the page is
 * shown.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Picks single lamps of one network as destinations of a schedule rule. The tiles
    /// (SelectionGroupListItemTemplate) toggle their check and report the tap; the page keeps the
    /// pick of this visit in MyTempSlotDestinationList and, on leaving, adds it to the rule's
    /// destination list, SlotSchedulerDestinationPage.SlotDestinationList (an unchecked lamp that
    /// was already a destination is removed from it).
    /// </summary>
    public class SelectionSingleDeviceListPage : ContentPage
    {
        /// <summary>
        /// Lamps picked while this page is shown; null when the page is not shown (the tile
        /// template checks which selection page is active by this list).
        /// </summary>
        public static List<SlotSchedulerDestination> MyTempSlotDestinationList;

        private NetworkInfo SelectedNetwork;
        private SelectionSingleDeviceViewModel ListDeviceDashboard;

        private CustomNavBar NavigationBar;
        private GridOptionsView DashboardDeviceListGrid;
        private Label lblMsgError;

        public SelectionSingleDeviceListPage(string IdNetwork)
        {
            SelectedNetwork = App.Networks.GetNetworkInfo(IdNetwork) ?? App.CurrentConfiguration;
            MyTempSlotDestinationList = new List<SlotSchedulerDestination>();
            // Creating the shared list here means the DestinationList property below never returns
            // null for this page's own use.
            if (SlotSchedulerDestinationPage.SlotDestinationList == null)
            {
                SlotSchedulerDestinationPage.SlotDestinationList = new List<SlotSchedulerDestination>();
            }

            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }

        /// <summary>
        /// Reads the static list on every access, so it follows any later replacement of
        /// SlotSchedulerDestinationPage.SlotDestinationList.
        /// </summary>
        private List<SlotSchedulerDestination> DestinationList
        {
            get { return SlotSchedulerDestinationPage.SlotDestinationList; }
        }

        private void InitializeComponent()
        {
            NavigationBar = new CustomNavBar();
            NavigationBar.Title = AppResources.txtDynamicSceneLamp;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.Subtitle = SelectedNetwork != null ? SelectedNetwork.NetworkName : AppResources.txtError_006;
            NavigationBar.IsSubtitleVisible = true;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;

            DashboardDeviceListGrid = new GridOptionsView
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
                Children = { NavigationBar, lblMsgError, new ScrollView { Content = DashboardDeviceListGrid } }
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
                // Paired with the removals in OnDisappearing, so each appearance holds one
                // subscription per event.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;

                // Rebuilt on every appearance from the shared list, so the tiles start from the
                // destinations as they are now.
                ListDeviceDashboard = new SelectionSingleDeviceViewModel(DestinationList, SelectedNetwork);
                DashboardDeviceListGrid.ItemsSource = ListDeviceDashboard.DashboardGroupList;
                DashboardDeviceListGrid.IsVisible = !ListDeviceDashboard.IsEmpty();
                lblMsgError.IsVisible = ListDeviceDashboard.IsEmpty();
            }
            catch (Exception)
            {
            }
        }

        protected override void OnDisappearing()
        {
            App.EndOperation -= App_EndOperation;
            NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            // Null tells the tile template that this selection page is no longer active. Picks not
            // merged by a back path are lost here.
            MyTempSlotDestinationList = null;
            base.OnDisappearing();
        }

        /// <summary>
        /// Merging before base.OnBackButtonPressed puts the pick into the shared list before the
        /// page is left.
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
        /// A lamp tile was tapped: its check decides whether the lamp is picked.
        /// </summary>
        private void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Ignores other event types, payloads that are not LampDetails, and taps arriving
                // after the page was hidden.
                if (e.Type == App.EnumEventType.EventTouchItem && e.Data is LampDetails Item && MyTempSlotDestinationList != null)
                {
                    // Lamps are identified by LampName, which is stored in the destination's
                    // GroupName field.
                    SlotSchedulerDestination Picked = MyTempSlotDestinationList.Find(x => x.GroupName == Item.LampName);
                    if (Item.IsChecked)
                    {
                        if (Picked == null)
                        {
                            MyTempSlotDestinationList.Add(new SlotSchedulerDestination { IdNetwork = SelectedNetwork.IDNetwork, GroupName = Item.LampName });
                        }
                    }
                    else if (Picked != null)
                    {
                        MyTempSlotDestinationList.Remove(Picked);
                    }
                    else
                    {
                        // Untick of a lamp not picked in this visit: any entry for it on this
                        // network is dropped from the shared list now, not on save.
                        DestinationList.RemoveAll(x => x.IdNetwork == SelectedNetwork.IDNetwork && x.GroupName == Item.LampName);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Duplicate pairs of network and lamp name are skipped, so a lamp already among the
        /// destinations is not added twice. The temporary list is emptied so a repeated call is
        /// harmless.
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
