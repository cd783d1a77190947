/*
 * Shows the groups of the current network, lets users who are not limited create a new group, and
 * opens a group's details page. The constructor lays out the footer and navigation bar.
 * OnAppearing builds the view model and subscribes to App.EndOperation and the bar's add button;
 * OnDisappearing removes both handlers. The add button opens an InputPopup, and the entered name
 * comes back through App.EndOperation as an EventInputPopup. That handler stores the name in
 * strNewGroupName and calls AddGroup, which validates it, inserts the group, saves the
 * configuration and opens the new group's details.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GroupList : ContentPage
    {
        #region Attributes

        public XmlParse Parse = new XmlParse();
        /// <summary>
        /// Set only while an alert popup is being pushed, so a second alert is not stacked while
        /// the first push is still awaited.
        /// </summary>
        private AlertPopup Alert;
        private GroupListViewModel MyGroupList;
        /// <summary>
        /// Carries the name from the popup result in App_EndOperation to AddGroup.
        /// </summary>
        private string strNewGroupName = null;

        #endregion

        #region Constructor

        public GroupList()
        {
            InitializeComponent();

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                // The footer row is 20 high only on the iPhone X model and 0 on Android and other
                // iOS models.
                if (Device.RuntimePlatform == Device.Android)
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }

                NavigationBar.Title = AppResources.titleGroups;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;

                // The add button appears only when neither the user type nor the network
                // permission is Limited.
                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited))
                {
                    NavigationBar.IsAddVisible = true;
                }

                // A null network name shows the error text in place of the subtitle.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception)
            {
                // Sets the error subtitle only when the configuration is missing; any other
                // failure leaves the bar as far as it got.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        #endregion

        #region Overrides methods

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // These subscriptions are undone in OnDisappearing, so the handlers run only while
                // this page is shown and are not added twice when it appears again.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                // Rebuilt on every appearance, so groups added on other pages show up when the
                // user comes back.
                MyGroupList = new GroupListViewModel();
                // Sized to fit all rows: with a row height of 40 and 3 groups, the list requests a
                // height of 120.
                listGroups.HeightRequest = (int)ListViewRowHeight * MyGroupList.GroupsList.Count();

                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited))
                {
                    // Only users who are not limited see the "no group" message; for limited users
                    // the label is left untouched.
                    if (MyGroupList.GroupsList.Count() == 0)
                    {
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoGroupAvailable;
                    }
                    else
                    {
                        lbl_UserMsg.IsVisible = false;
                    }
                }

                this.BindingContext = MyGroupList;
            }
            catch (Exception)
            { }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
            }
            catch (Exception)
            { }

            base.OnDisappearing();
        }

        #endregion

        #region Private methods

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // A touched list item carries its Group in e.Data, and its Id selects the details page
            // to open.
            if (e.Type == App.EnumEventType.EventTouchItem)
            {
                // Group selected
                // Navigate to group details page
                await Navigation.PushAsync(new GroupDetails(((Group)e.Data).Id));
            }
            else if ((e.Type == App.EnumEventType.EventInputPopup) && (string)e.Data != null)
            {
                strNewGroupName = (string)e.Data;
                AddGroup();
            }
        }

        private void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            ShowPopup();
        }

        #endregion

        #region Private methods

        private async void ShowPopup()
        {
            try
            {
                InputPopup popup = new InputPopup(AppResources.txtNewGroup, AppResources.txtGroupName, false);
                await Navigation.PushPopupAsync(popup);
            }
            catch (Exception)
            { }
        }

        #endregion

        #region Private methods

        private async void AddGroup()
        {
            try
            {
                // The name must be non-empty and at most 25 characters, so a 26-character name
                // gets the bad-name alert.
                if (strNewGroupName != null && strNewGroupName != "" && strNewGroupName.Length <= 25)
                {
                    // A space returned in place of a group id means the maximum number of groups
                    // has been reached.
                    char cNewGroupId = App.CurrentConfiguration.InsertNewGroup(strNewGroupName);

                    if (cNewGroupId == ' ')
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtReachMaxNumberOfGroups, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    else
                    {
                        // The configuration string is rebuilt before saving, because the
                        // compressed file is written from ConfigurationString.
                        App.CurrentConfiguration.UpdateConfigurationString();
                        await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                        // The cloud refresh check runs only for users with the cloud enabled.
                        if (App.CurrentUser.CloudEnabled)
                            App.CurrentConfiguration.CheckForCloudRefresh();

                        App.Settings.SaveListNetworks();
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                        // Opens the new group's details page using the id returned by
                        // InsertNewGroup.
                        await Navigation.PushAsync(new GroupDetails(cNewGroupId));
                    }
                }
                else
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            { }
        }

        #endregion
    }
}
