/*
 * Lists the app's networks, opens the users of a network the user selects, and copies a network
 * the user touches under a new name. Both actions arrive through the shared App.EndOperation
 * event, which the page handles only while it is visible. A selected-item event opens ListUsers,
 * and a touch event stores the network and opens a name popup. The popup's reply comes back as an
 * input event that runs CloneNetwork on the stored network, saves the copy, opens ProfileLamps for
 * it and rebuilds the list.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{   
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileNetwork : ContentPage
    {
        #region Properties
        /// <summary>
        /// View model rebuilt on each appearance and after each clone; it becomes the page's
        /// BindingContext.
        /// </summary>
        NetworkListViewModel MyNetworkList;
        /// <summary>
        /// Network chosen by the constructor or the latest event; CloneNetwork reads it, so a touch
        /// event must set it before the name popup replies.
        /// </summary>
        NetworkInfo CurrentSelected;
        /// <summary>
        /// Non-null only while an alert push is awaited, so events arriving during that await do
        /// not stack a second alert.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Name from the input popup, kept for CloneNetwork.
        /// </summary>
        string strNewNwkName;
        #endregion

        #region Constructor

        public ProfileNetwork()
        {
            InitUI();
            CurrentSelected = null;
        }

        /// <summary>
        /// The preselected network is stored after InitUI, which does not touch CurrentSelected.
        /// </summary>
        public ProfileNetwork(NetworkInfo NwkSelected)
        {
            InitUI();
            CurrentSelected = NwkSelected;
        }

        /// <summary>
        /// Any exception here, including one from InitializeComponent, is swallowed and leaves the
        /// page partly set up.
        /// </summary>
        private void InitUI()
        {
            try
            {
                InitializeComponent();
                //diables the NavigationBar from the xaml-page, beause we have implemented our own Navigation-bar. You need to do this because if not, the screen  leaves an empty space on the top.
                NavigationPage.SetHasNavigationBar(this, false);
                // The footer row is 20 high only on the iPhone X model; Android and every other
                // iOS model get 0.
                if (Device.RuntimePlatform == Device.Android)
                    FooterGridRow.Height = 0;
                else if (App.IosModel == App.ModelsIos.Iphone_X)                
                    FooterGridRow.Height = 20;                
                else
                    FooterGridRow.Height = 0;

                /*Config Navigation bar control*/
                NavigationBar.Title = AppResources.titleProfileNetwork;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = false;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsAddVisible = false;

                // Users and permits are loaded for every network only while the flag is set;
                // clearing it means later constructions of this page skip the load until the flag
                // is set again.
                if (App.Settings.checkLocalNetworkUsers)
                {
                    //Fill the networks with users and permits
                    foreach (NetworkInfo network in App.Networks.ListNetwork)
                    {
                        App.Settings.LoadNetworkUsers(network);
                    }
                    App.Settings.checkLocalNetworkUsers = false;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Definition of Appear method, we configure the App.EndOperation event handler. We refresh the bindings in the method Refresh, due to to fact that 
        /// when the page Apperars we need to refresh the fields in the page and the bindings.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {        
                App.EndOperation += App_EndOperation;
                MyNetworkList = new NetworkListViewModel(false);
                // The height is the row height times the network count; with rows of 50 and four
                // networks it requests 200.
                listNetwork.HeightRequest = ListViewRowHeight * (MyNetworkList.NetworksAvaiable.Count());
                RefreshBinding();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Binding context for the changes in the ListView.
        /// </summary>
        protected void RefreshBinding()
        {
            try
            {
                // Assigning the new view model makes every binding on the page read from it.
                BindingContext = MyNetworkList;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Definition of OnDisappearing method in which we detach the App.EndOperation handler; if not the event is activated every time that we popup 
        /// the page and this would mean heavy consumption of resources.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception)
            {
            }
            base.OnDisappearing();
        }

        /// <summary>
        /// Method for dialog box (yes/ok) which is of the type Argument:event and can be shared to Most app components 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                //Edit Network Name
                if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    // A null or non-bool Data makes this cast throw, and the empty catch then
                    // ignores the event.
                    if ((bool)e.Data)
                    {
                        if (sender is NetworkInfo)
                        {
                            CurrentSelected = (NetworkInfo)sender;
                            if (CurrentSelected != null)
                            {
                                // The compressed configuration is read from storage only when the
                                // in-memory string is empty, and an empty result leaves it
                                // unchanged.
                                if (CurrentSelected.ConfigurationString == string.Empty)
                                {
                                    string strConfiguration = App.Settings.LoadCompressionConfigurationFile(CurrentSelected.IDNetwork);
                                    if (strConfiguration != "")
                                        CurrentSelected.ConfigurationString = strConfiguration;
                                }
                                // IDNetwork must parse as a GUID; otherwise the constructor throws
                                // and the page does not navigate.
                                App.Settings.GetUsersNetwork(new Guid(CurrentSelected.IDNetwork));
                            }
                           await Navigation.PushAsync(new ListUsers(CurrentSelected));                            
                            return;
                        }
                    }
                    else
                    {//Denied Access
                        // The denied-access alert shows only when no other alert push is in
                        // progress.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied);
                            await this.Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        return;
                    }
                }

                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    if ((bool)e.Data)
                    {
                        if (sender is NetworkInfo)
                        {
                            CurrentSelected = (NetworkInfo)sender;
                            // ShowPopup is not awaited; the chosen name returns later as an
                            // EventInputPopup event, not as a result.
                            ShowPopup();
                        }
                    }
                    else
                    {//Denied Access
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPermitsDenied);
                            await this.Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        return;
                    }
                }

                if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    // A null Data skips cloning, while data that is not a string makes the cast
                    // throw into the empty catch.
                    if ((string)e.Data != null)
                    {
                        strNewNwkName = (string)e.Data;

                        // CloneNetwork runs synchronously up to its first await, and in the
                        // success path that comes after App.Networks.Add and SaveListNetworks, so
                        // the list rebuilt below already holds the copy.
                        CloneNetwork();
                        MyNetworkList = new NetworkListViewModel(false);
                        listNetwork.HeightRequest = ListViewRowHeight * (MyNetworkList.NetworksAvaiable.Count());
                        RefreshBinding();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private async void ShowPopup()
        {
            try
            {
                // The reply to this popup is handled by App_EndOperation as an EventInputPopup
                // event.
                InputPopup InputPopUp = new InputPopup(AppResources.txtNewNwk, AppResources.txtNewNwkName, false);
                await this.Navigation.PushPopupAsync(InputPopUp);
            }
            catch (Exception)
            {
            }
        }

        private async void CloneNetwork()
        {
            try
            {
                // The name must be non-empty and at most 25 characters before trimming, so a
                // 26-character name is rejected.
                if (strNewNwkName != null && strNewNwkName != string.Empty && strNewNwkName.Length <= 25)
                {
                    // A name already used by a network is refused with the same bad-name alert.
                    if (App.Networks.ExistNetworkinList(strNewNwkName, lstNetworkinfo.searchtype.NetworkName))// en este caso es el nombre de la Network
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadNwkName);
                            await this.Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        return;
                    }
                    else
                    {
                        // Loads the stored configuration first so the clone carries it when
                        // CurrentSelected's string is still empty.
                        if (CurrentSelected.ConfigurationString == string.Empty)
                        {
                            string strConfiguration = App.Settings.LoadCompressionConfigurationFile(CurrentSelected.IDNetwork);
                            if (strConfiguration != "")
                                CurrentSelected.ConfigurationString = strConfiguration;
                        }

                        // A fresh GUID gives the copy its own identity, which also keys its
                        // compressed configuration file.
                        NetworkInfo Network = CurrentSelected.Clone();
                        Network.IDNetwork = Guid.NewGuid().ToString();
                        Network.NetworkName = strNewNwkName;
                        Network.Icon = "Network.png";
                        Network.BackgroundColor = Color.FromHex("#2AB200");
                        // NetworkName keeps the name as typed, while NwkName stores it trimmed.
                        Network.AppBllNetworkDetails.NwkName = strNewNwkName.Trim();
                        // The copy starts with the current time as its modification date and the
                        // minimum date as its server date, and the current user as owner.
                        Network.LastModified = DateTime.Now;
                        Network.LastServerDate = DateTime.MinValue;
                        Network.PermissionType = NetworkInfo.Typeusr.Owner;
                        Network.CheckForCloudRefresh();
                        // Runs after every field is set and before the configuration is saved
                        // under the new ID.
                        Network.UpdateConfigurationString();
                        // The network list is saved before the copy's configuration file is
                        // written.
                        App.Networks.Add(Network);
                        App.Settings.SaveListNetworks();
                        await App.Settings.SaveCompressionConfigurationFile(Network.IDNetwork, Network.ConfigurationString);
                        App.Settings.CheckIfRefreshcloud(Network.IDNetwork);
                        // The copy is profiled next: which lamps and groups stay in it.
                        await Navigation.PushAsync(new ProfileLamps(Network));
                    }
                }
                else
                {
                    // Empty, null or over-long names get the bad-name alert.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadNwkName);
                        await this.Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
