/*
 * Lets the user view, add and remove the members of one network. The constructor stores the
 * network, and InitUI lays out the page and calls SetNetworkFromCurrentConfig on it. While the
 * page is visible it listens to App.EndOperation, so every popup answer and remote result comes
 * back through App_EndOperation. To add a user, the add button opens an input popup, then
 * UserSettingsPopup, then AddUser, and the EventAddUserNetwork result appends the user locally. To
 * remove one, a selection is confirmed, RemoveItem sends the request, and the
 * EventRemoveUserNetwork result drops the user from the local list and saves it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListUsers : ContentPage {
        public XmlParse Parse = new XmlParse();
        private AlertChoosePopup AlertChoose;
        private AppUser CurrentSelected;
        /// <summary>
        /// Built in AddUser and appended only when EventAddUserNetwork later reports 0, so it must
        /// stay set between those two events.
        /// </summary>
        private AppUser NewUser;
        /// <summary>
        /// Set when a user is tapped and copied into CurrentSelected on confirmation;
        /// CurrentSelected is the user removed when EventRemoveUserNetwork arrives.
        /// </summary>
        private AppUser UserToDelete;
        private NetworkInfo netToConfigure;
        private AlertPopup Alert;
        /// <summary>
        /// Pushed before each remote add or remove and taken off by the result event or by
        /// DisplayAlert.
        /// </summary>
        private LoadingPopupPage LoadingWaitIndicatorPage;
        /// <summary>
        /// Address typed in the input popup, held until UserSettingsPopup returns the permission
        /// level.
        /// </summary>
        private string strNewUser;
        

        public ListUsers(NetworkInfo NwkSelected) {
            // Errors during setup are caught and ignored, so the page is still constructed.
            try {
                netToConfigure = NwkSelected;
                InitUI();
            }
            catch (Exception) { }
        }


        void InitUI() {
            try {
                InitializeComponent();
                NavigationPage.SetHasNavigationBar(this, false);
                // Footer row height is 20 only on the iOS Iphone_X model, otherwise 0.
                if (Device.RuntimePlatform == "Android") {
                    FooterGridRow.Height = 0;
                }
                else {
                    if (App.IosModel == App.ModelsIos.Iphone_X ) {
                        FooterGridRow.Height = 20;
                    }
                    else {
                        FooterGridRow.Height = 0;
                    }
                }
                NavigationBar.Title = AppResources.txtUsers;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsPreviousVisible = true;
                lblAddUser.Text = AppResources.txtAdd;
                lblDone.Text = AppResources.txtConfirm;
                BoxDone.IsEnabled = true;
                BoxAddUser.IsEnabled = true;
                netToConfigure.SetNetworkFromCurrentConfig();
            }
            catch (Exception) { }
        }
        protected override void OnAppearing() {
            base.OnAppearing();
            try {
               
                ///Sets the text on the bar
                if (netToConfigure.AppBllNetworkDetails.NwkName != null) {
                    NavigationBar.Subtitle = netToConfigure.AppBllNetworkDetails.NwkName;
                }
                else {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }

                // These subscriptions are undone in OnDisappearing, so a page that reappears does
                // not handle each event twice.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                // The list is sized to hold every row: for example 3 users with a row height of 40
                // give a height of 120.
                listUsr.HeightRequest = ListViewRowHeight * netToConfigure.Users.ListUsers.Count();
                this.BindingContext = netToConfigure.Users;
            }
            catch (Exception) {
                // The error subtitle is only set here when the network itself is null.
                if (netToConfigure == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        protected override void OnDisappearing() {
            try {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception) { }
            base.OnDisappearing();
        }

        //Popup
        private async void ShowPopup() {
            try {
                // The typed text comes back through App.EndOperation as EventInputPopup.
                InputPopup UserInput = new InputPopup(AppResources.txtAddUser, AppResources.txtAssociateUser, false);
                await Navigation.PushPopupAsync(UserInput);
            }
            catch (Exception) { }
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e) {
            switch (e.Type) {
                case App.EnumEventType.EventSelectedItem:
                    // The answer to this confirmation comes back as EventChoosePopup.
                    if (e.Data is AppUser) {
                        UserToDelete = (AppUser)e.Data;
                        // The guard only blocks while the push is awaited, because the field is
                        // reset to null right after.
                        if (AlertChoose == null) {
                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtConfirmDelUser,AppResources.txtConfirm.ToUpper(),AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(AlertChoose);
                            AlertChoose = null;
                        }
                    }
                    break;
                case App.EnumEventType.EventInputPopup:
                    // The address is kept; its rights are chosen in UserSettingsPopup
                    // (EventUSerModePopup adds the user).
                    if (((string)e.Data) != null) {
                        strNewUser = (string)e.Data;
                        await Navigation.PushPopupAsync(new UserSettingsPopup());
                    }
                    break;
                case App.EnumEventType.EventUSerModePopup:
                    // e.Data is a permission name, matched against the AppUser.Typeusr names in
                    // AddUser.
                    if (((string)e.Data) != null) {
                        await AddUser((string)e.Data);
                    }
                    break;
                case App.EnumEventType.EventRemoveUserNetwork:
                    // 0 means the remote removal succeeded. Any other value leaves the list
                    // unchanged, but the loading popup is still removed.
                    if (((int)e.Data) == 0) {
                        FindUserToRemove(CurrentSelected);
                        App.Settings.SaveNetworkUsers(netToConfigure);
                        listUsr.HeightRequest = ListViewRowHeight * netToConfigure.Users.ListUsers.Count();
                        this.BindingContext = netToConfigure.Users;

                    }
                    await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage);
                    break;
                case App.EnumEventType.EventAddUserNetwork:
                    if (((int)e.Data) == 0) {
                        netToConfigure.Users.ListUsers.Add(NewUser);
                        App.Settings.SaveNetworkUsers(netToConfigure);
                        listUsr.HeightRequest = ListViewRowHeight * netToConfigure.Users.ListUsers.Count();
                        this.BindingContext = netToConfigure.Users;
                    }
                    await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage);
                    break;
                 
                case App.EnumEventType.DisplayAlert:
                    await Navigation.RemovePopupPageAsync(LoadingWaitIndicatorPage);
                    break;
                case App.EnumEventType.EventChoosePopup:
                    // Only the upper-cased confirm label, the same text given to the confirm
                    // button, starts a removal; cancel does nothing.
                    if ((e.Data != null) && (e.Data.ToString() != "") && (e.Data.ToString() == AppResources.txtConfirm.ToUpper())) {
                        LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);
                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                        CurrentSelected = UserToDelete;
                        RemoveItem(CurrentSelected);
                        // The list is re-bound here after a 500 ms pause, but the user only leaves
                        // the local list when EventRemoveUserNetwork reports success.
                        await Task.Delay(500);
                        listUsr.HeightRequest = ListViewRowHeight * netToConfigure.Users.ListUsers.Count();
                        this.BindingContext = netToConfigure.Users;
                    }
                    break;

            }
        }
        /// <summary>
        /// Matches users by Email rather than by reference, so the copy held in CurrentSelected
        /// still finds the entry in the list.
        /// </summary>
        private void FindUserToRemove(AppUser UserToRemove) {
            try {
                for (int i = 0; i < netToConfigure.Users.ListUsers.Count; i++) {
                    if (netToConfigure.Users.ListUsers[i].Email == UserToRemove.Email) {
                        netToConfigure.Users.ListUsers.RemoveAt(i);
                    }
                }
            }
            catch (Exception) { }
        }
        private void RemoveItem(AppUser usr) {
            try {
                // IDAccount must be a GUID string; otherwise the Guid constructor throws, the
                // exception is swallowed and no request is sent.
                App.Settings.RemoveNetworkforUser(new Guid(usr.IDAccount), usr, netToConfigure.IDNetwork);
            }
            catch ( Exception ) {}
        }


        /* Add a new user to a network */
        private async Task AddUser(string UserType) {
            try {
                // Goes ahead only for a non-empty address that no listed user already has as Name;
                // otherwise the bad-user alert is shown.
                if ((strNewUser != "") && (CheckUserInserted() == true)) {
                    LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);

                    NewUser = new AppUser(strNewUser);
                    // Each new user gets a random account ID. Name and Email are both set to the
                    // address, and Email is the field FindUserToRemove matches on.
                    NewUser.IDAccount = Guid.NewGuid().ToString();
                    NewUser.Name = strNewUser;
                    NewUser.Email = strNewUser;
                    NewUser.RequestUpdate = false;
                    // The permission is chosen by comparing the string with the enum names; an
                    // unknown string leaves NetworkPermission as AppUser sets it.
                    if (UserType == AppUser.Typeusr.Administrator.ToString()) {
                        NewUser.NetworkPermission = AppUser.Typeusr.Administrator;
                    }
                    else if (UserType == AppUser.Typeusr.Standard.ToString()) {
                        NewUser.NetworkPermission = AppUser.Typeusr.Standard;
                    }
                    else if (UserType == AppUser.Typeusr.Limited.ToString()) {
                        NewUser.NetworkPermission = AppUser.Typeusr.Limited;
                    }
                    // The result arrives as EventAddUserNetwork, which appends NewUser and saves
                    // the list.
                    App.Settings.SharingNetworkforUser(Guid.NewGuid(), NewUser, netToConfigure.IDNetwork);
                }
                else {
                    // Same pattern as AlertChoose: the field blocks a second alert only while this
                    // one is being pushed.
                    if (Alert == null) {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadUser, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }

                }
            }
            catch (Exception) { }
        }
        //user already exist? Return false.
        private bool CheckUserInserted() {
            try {
                // Exact, case-sensitive comparison of each Name with the new address.
                foreach (AppUser usr in netToConfigure.Users.ListUsers) {
                    if (usr.Name == strNewUser) {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception) { }
            // Reached only if the loop throws, so an error counts as a duplicate.
            return false;
        }


        /**CLOSE PAGE**/
        async private Task CloseThis() {
            await Navigation.PopAsync(true);
        }
        async private void btnAddUser_Tapped(object sender, EventArgs e) {
            // Pulse feedback: scale up to 1.3 over 50 ms, hold for 100 ms, shrink back over 50 ms,
            // then open the input popup.
            await btnAddUser.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await btnAddUser.ScaleTo(1, 50, Easing.Linear);
            ShowPopup();
        }
        async private void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e) {
            try {
                // Pops this page with animation; the handler is unsubscribed in OnDisappearing.
                await CloseThis();
            }
            catch (Exception) { }
        }
    }
}
