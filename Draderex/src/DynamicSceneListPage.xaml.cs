/*
 * Shows the stored dynamic scenes and runs the wizard that creates a new one. OnAppearing builds
 * the list's view model and subscribes to App.EndOperation, which every popup here reports to. The
 * add button opens a name popup, AddDynamicScene checks the name and opens a destination menu, and
 * the chosen lamp, group or whole network is checked by IsDestinationAvaiable and then
 * CheckFwVersion. Only if both pass is a DynamicScene built and opened in DynamicSceneConfigPage.
 * The same handler also sends play and stop commands over Bluetooth and opens a touched scene's
 * settings page.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneListPage : ContentPage
    {
        public XmlParse Parse = new XmlParse();
        /// <summary>
        /// Guard against stacking alerts: while an alert push is awaited the field is non-null and
        /// any other alert request is dropped; it is set back to null once the push call returns.
        /// </summary>
        private AlertPopup Alert;
        private InputPopup InPopup;
        private OptionsMenuPopup OptionsMenu;
        /// <summary>
        /// Rebuilt on every OnAppearing, so the list, the count-based id and the add-button limit
        /// reflect the configuration as it is when the page returns to view.
        /// </summary>
        private DynamicSceneListViewModel MyDynamicScenesList;
        /// <summary>
        /// Holds the name between the two popup events: it is set by the input popup result and
        /// read later, when the destination menu or selection popup answers, to build the scene
        /// string.
        /// </summary>
        private string strNewDynamicSceneName;
        /// <summary>
        /// The scene under construction that is handed to DynamicSceneConfigPage; it is overwritten
        /// on each successful destination choice.
        /// </summary>
        private DynamicScene NewDynamicScene;

        /// <summary>
        /// Sets up the layout and navigation bar only; scene data is loaded later, in OnAppearing.
        /// </summary>
        public DynamicSceneListPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                // The footer spacer row is 20 only on the iPhone X model and 0 on Android and on
                // every other iOS model.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        // IPHONE_X
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }
                NavigationBar.Title = AppResources.titleDynamicScenes;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = true;
                NavigationBar.IsCancelVisible = false;
                // Shows the network name as subtitle, or the error text when the configuration has
                // no name.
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
                // Any exception, for example from a null configuration, lands here; only a null
                // configuration gets the error subtitle, and nav bar settings made before the
                // throw stay in place.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
        }

        /// <summary>
        /// Intercetto apparizione pagina per caricare scene dinamiche
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Subscriptions are added here and removed in OnDisappearing, so each appearance
                // adds exactly one handler and the page does not react to events while another
                // page is pushed over it.
                App.EndOperation += App_EndOperationDraderex;
                NavigationBar.btnAdd_EventClick += NavigationBar_btnAdd_EventClick;
                MyDynamicScenesList = new DynamicSceneListViewModel();
                // The list gets an explicit height of one row per scene; the row height is
                // truncated to an int before multiplying, so a 45.5 row height with 4 scenes gives
                // 180.
                listScenes.HeightRequest = (int)ListViewRowHeight * MyDynamicScenesList.DynamicScenesList.Count();

                // For limited users, or a limited network permission, the empty-list message and
                // the add button are not touched here and keep whatever state the XAML gives them.
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited &&
                    App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                {
                    if (MyDynamicScenesList.DynamicScenesList.Count() == 0)
                    {
                        lbl_UserMsg.IsVisible = true;
                        lbl_UserMsg.Text = AppResources.txtNoDynamicSceneAvailable;
                    }
                    else
                    {
                        lbl_UserMsg.IsVisible = false;
                    }
                    // The add button disappears at 10 scenes: with 9 it is shown, and after the
                    // tenth is added and the page reappears it is hidden.
                    if (MyDynamicScenesList.DynamicScenesList.Count() < 10)
                    {
                        NavigationBar.IsAddVisible = true;
                    }
                    else
                    {
                        NavigationBar.IsAddVisible = false;
                    }
                }
                // Set last, after the view model is built; if anything above throws, the binding
                // context is not updated.
                BindingContext = MyDynamicScenesList;
            }
            catch (Exception) 
            { }
        }

        /// <summary>
        /// Unsubscribing before the base call keeps this page from handling popup results raised
        /// while it is not shown.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperationDraderex;
                NavigationBar.btnAdd_EventClick -= NavigationBar_btnAdd_EventClick;
            }
            catch (Exception) 
            { }
            base.OnDisappearing();
        }

        /// <summary>
        /// Single handler for every popup result on this page. The name from InputPopup leads to
        /// the destination menu. A lamp or group choice either goes straight to the new scene's
        /// page (DynamicSceneConfigPage: its settings or the demo), when
        /// there is exactly one, or opens a selection popup whose pick comes back as
        /// EventSelectedItem or EventSelectedGroup. The empty catch keeps exceptions from escaping
        /// this async void method.
        /// </summary>
        private async void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Step one of the wizard: a non-null name is stored and validated; a null result
                // ends the wizard with nothing stored.
                if (e.Type == App.EnumEventType.EventInputPopup)
                {
                    if (e.Data != null)
                    {
                        strNewDynamicSceneName = (string)e.Data;
                        AddDynamicScene();
                    }
                }
                else if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    // The menu returns the chosen item's display text, so the branches compare
                    // against the same resource strings AddDynamicScene put in the menu.
                    var result = (string)e.Data;

                    if (result == AppResources.txtDynamicSceneLamp)
                    {
                        // With exactly one lamp in the network there is nothing to choose, so it
                        // is checked and used directly; otherwise a selection popup (false selects
                        // lamps) answers later as EventSelectedItem.
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
                        {
                            // The && makes CheckFwVersion run only after IsDestinationAvaiable
                            // succeeds; each shows its own alert on failure, so at most one alert
                            // appears per attempt.
                            if ((await IsDestinationAvaiable(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName, 1))
                                && (await CheckFwVersion(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName, 1)))
                            {
                                // The id is the next free position, so with 3 scenes listed the
                                // new scene gets id 4; the name is joined to a fixed '#'-separated
                                // default string that differs between lamp, group and network
                                // targets.
                                NewDynamicScene = new DynamicScene(MyDynamicScenesList.DynamicScenesList.Count + 1, strNewDynamicSceneName + "#0#0#0#50#3#1#0#x");
                                // A lamp scene is addressed through the first driver's address of
                                // the lamp.
                                NewDynamicScene.BllMasterAddress = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].ListLampDrivers[0].BllAddress;
                                NewDynamicScene.BllMasterName = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName;
                                await Navigation.PushAsync(new DynamicSceneConfigPage(NewDynamicScene));
                            }
                        }
                        else
                        {
                            // Popup result returns through EventSelectedItem, handled below with
                            // the same checks as the single-lamp path.
                            DestinationDynamicSceneSelectionPopup PopupPageInst = new DestinationDynamicSceneSelectionPopup(false);
                            await this.Navigation.PushPopupAsync(PopupPageInst);
                        }
                    }
                    else if (result == AppResources.txtDynamicSceneGroup)
                    {
                        // With a single group the first group id is used directly; otherwise the
                        // selection popup is opened in group mode (true) and answers as
                        // EventSelectedGroup.
                        if (App.CurrentConfiguration.GetGroupCount() == 1)
                        {
                            // GetFirstGroupId returns a string; its first character is the group
                            // id passed to GetGroupName.
                            if ((await IsDestinationAvaiable(App.CurrentConfiguration.GetGroupName(App.CurrentConfiguration.GetFirstGroupId()[0]), 2))
                                && (await CheckFwVersion(App.CurrentConfiguration.GetGroupName(App.CurrentConfiguration.GetFirstGroupId()[0]), 2)))
                            {
                                NewDynamicScene = new DynamicScene(MyDynamicScenesList.DynamicScenesList.Count + 1, strNewDynamicSceneName + "#0#0#0#50#2#2#0#x");
                                // For groups the whole first group id string becomes the master
                                // address, and its first character is used again to look up the
                                // name.
                                NewDynamicScene.BllMasterAddress = App.CurrentConfiguration.GetFirstGroupId();
                                NewDynamicScene.BllMasterName = App.CurrentConfiguration.GetGroupName(NewDynamicScene.BllMasterAddress[0]);
                                await Navigation.PushAsync(new DynamicSceneConfigPage(NewDynamicScene));
                            }
                        }
                        else
                        {
                            DestinationDynamicSceneSelectionPopup PopupPageInst = new DestinationDynamicSceneSelectionPopup(true);
                            await this.Navigation.PushPopupAsync(PopupPageInst);
                        }
                    }
                    else if (result == AppResources.txtDynamicSceneNwk)
                    {
                        // For the network choice the menu text itself is passed as the master
                        // name; the lamp and group comparisons inside the checks do not apply to
                        // destination 3.
                        if ((await IsDestinationAvaiable(result, 3)) && (await CheckFwVersion(result, 3)))
                        {
                            NewDynamicScene = new DynamicScene(MyDynamicScenesList.DynamicScenesList.Count + 1, strNewDynamicSceneName + "#0#0#0#50#3#3#0#x");
                            // "FFFF" is the network-wide address and the master name is empty;
                            // PlayDynamicScene and StopDynamicScene then send e.g. "SMS
                            // LNFFFFGS011".
                            NewDynamicScene.BllMasterAddress = "FFFF";
                            NewDynamicScene.BllMasterName = "";
                            await Navigation.PushAsync(new DynamicSceneConfigPage(NewDynamicScene));
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if (e.Data != null)
                    {
                        // Lamp picked from the selection popup: the item is a LampDetails and goes
                        // through the same destination and firmware checks as the single-lamp
                        // path.
                        if ((await IsDestinationAvaiable(((LampDetails)e.Data).LampName, 1))
                            && (await CheckFwVersion(((LampDetails)e.Data).LampName, 1)))
                        {
                            NewDynamicScene = new DynamicScene(MyDynamicScenesList.DynamicScenesList.Count + 1, strNewDynamicSceneName + "#0#0#0#50#3#1#0#x");
                            NewDynamicScene.BllMasterAddress = ((LampDetails)e.Data).ListLampDrivers[0].BllAddress;
                            NewDynamicScene.BllMasterName = ((LampDetails)e.Data).LampName;
                            await Navigation.PushAsync(new DynamicSceneConfigPage(NewDynamicScene));
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedGroup)
                {
                    if (e.Data != null)
                    {
                        // Groups are also delivered as LampDetails: Title carries the group name
                        // and IdLamp the group address.
                        if ((await IsDestinationAvaiable(((LampDetails)e.Data).Title, 2))
                            && (await CheckFwVersion(((LampDetails)e.Data).Title, 2)))
                        {
                            NewDynamicScene = new DynamicScene(MyDynamicScenesList.DynamicScenesList.Count + 1, strNewDynamicSceneName + "#0#0#0#50#2#2#0#x");
                            NewDynamicScene.BllMasterAddress = ((LampDetails)e.Data).IdLamp;
                            NewDynamicScene.BllMasterName = ((LampDetails)e.Data).Title;
                            await Navigation.PushAsync(new DynamicSceneConfigPage(NewDynamicScene));
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventPlayScene)
                {
                    if (e.Data != null)
                    {
                        // Play and stop requests carry the scene from the list; the commands are
                        // sent fire-and-forget, since both methods are async void.
                        PlayDynamicScene((DynamicScene)e.Data);
                    }
                }
                else if (e.Type == App.EnumEventType.EventStopScene)
                {
                    if (e.Data != null)
                    {
                        StopDynamicScene((DynamicScene)e.Data);
                    }
                }
                else if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // A touched list item opens the settings page for the existing scene (false as
                    // second argument) instead of the creation flow.
                    if ((DynamicScene)e.Data != null)
                    {
                        await Navigation.PushAsync(new DynamicSceneSettingsPage((DynamicScene)e.Data, false));
                    }
                }
            }
            catch(Exception)
            { }
        }

        /// <summary>
        /// Mostro il popup per l'inserimento del nome della nuova scena dinamica
        /// </summary>
        private void NavigationBar_btnAdd_EventClick(object sender, EventArgs e)
        {
            ShowPopup();
        }

        /// <summary>
        /// async void with an empty catch, so a failed popup push is silently ignored; the name
        /// arrives later as EventInputPopup.
        /// </summary>
        private async void ShowPopup()
        {
            try
            {
                InPopup = new InputPopup(AppResources.txtNewDynamicScene, AppResources.txtDynamicSceneName, false);
                await Navigation.PushPopupAsync(InPopup);
            }
            catch (Exception)
            { }
        }
        
        /// <summary>
        /// Aggiungo una nuova scena dinamica alla configurazione
        /// </summary>
        private async void AddDynamicScene()
        {
            try
            {
                // A name is accepted only if it is non-null, non-empty, at most 25 characters and
                // not already used by any stored scene; a 26-character name goes to the alert
                // branch.
                if((strNewDynamicSceneName != null) && (strNewDynamicSceneName != "") 
                    && (strNewDynamicSceneName.Length <= 25) && CheckDynamicSceneName(strNewDynamicSceneName))
                {
                    List<string> items = new List<string>()
                    {
                        AppResources.txtDynamicSceneLamp,
                        AppResources.txtDynamicSceneGroup,
                        AppResources.txtDynamicSceneNwk,
                    };

                    // Menu choice returns through EventMenuPopup with the selected item's text.
                    OptionsMenu = new OptionsMenuPopup(items, AppResources.txtDynamicSceneDestination.ToUpper(), AppResources.txtCancel);

                    // send data to popup and shows it (NOTE: must be from 'this' context)
                    await Navigation.PushPopupAsync(OptionsMenu);
                }
                else
                {
                    // Only one invalid-name alert can be in flight; a second rejected name during
                    // the push shows nothing.
                    if(Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Check whether the new dynamic scene name is valid or not 
        /// </summary>
        private bool CheckDynamicSceneName(string NewDynamicSceneName)
        {
            try
            {
                // Every scene of every driver of every lamp is scanned, and the comparison is
                // exact and case-sensitive, so "Scene" and "scene" count as different names.
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                    {
                        foreach (DynamicScene DSName in Driver.ListDriverDynamicScenes)
                        {
                            if (DSName.BllNameScene == NewDynamicSceneName)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception)
            {
                // A failure while scanning, such as a null list, counts as a taken name, so
                // AddDynamicScene shows the bad-name alert.
                return false;
            }
        }

        /// <summary>
        /// Needs a connected Bluetooth device; without one it shows the connection alert instead of
        /// sending.
        /// </summary>
        async private void PlayDynamicScene(DynamicScene Scene)
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // Lamp and network scenes use the "LN" prefix and group scenes "LG"; a
                    // destination matching no case sends nothing.
                    switch (Scene.BllSceneDestionation)
                    {
                        case (int)App.SceneDestination.Lamp:
                            // 11 is padded to three digits, so a network scene builds "SMS
                            // LNFFFFGS011".
                            await App.Bluetooth.SendCommand("SMS LN" + Scene.BllMasterAddress + "GS" + 11.ToString("D3"),true);
                            break;
                        case (int)App.SceneDestination.Group:
                            await App.Bluetooth.SendCommand("SMS LG" + Scene.BllMasterAddress + "GS" + 11.ToString("D3"),true);
                            break;
                        case (int)App.SceneDestination.Network:
                            await App.Bluetooth.SendCommand("SMS LN" + Scene.BllMasterAddress + "GS" + 11.ToString("D3"),true);
                            break;
                    }
                }
                else
                {
                    // Same alert guard as elsewhere: no new connection alert while another alert
                    // push is pending.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            {}
        }

        /// <summary>
        /// Mirrors PlayDynamicScene with the same prefixes and connection check, but ends the
        /// command with "WF1001", e.g. "SMS LGxxWF1001" for a group address xx.
        /// </summary>
        async private void StopDynamicScene(DynamicScene Scene)
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    switch (Scene.BllSceneDestionation)
                    {
                        case (int)App.SceneDestination.Lamp:
                            await App.Bluetooth.SendCommand("SMS LN" + Scene.BllMasterAddress + "WF1001",true);
                            break;
                        case (int)App.SceneDestination.Group:
                            await App.Bluetooth.SendCommand("SMS LG" + Scene.BllMasterAddress + "WF1001",true);
                            break;
                        case (int)App.SceneDestination.Network:
                            await App.Bluetooth.SendCommand("SMS LN" + Scene.BllMasterAddress + "WF1001",true);
                            break;
                    }
                }
                else
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Rejects a destination that would collide with scenes already stored, showing the
        /// bad-destination alert when it returns false. Each lamp is read through its first driver
        /// only, so a lamp without drivers throws and yields false with no alert.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> IsDestinationAvaiable(string Master, int Destination)
        {
            try
            {
                bool ReturnValue = true;
                // First pass: if any lamp's first stored scene targets the whole network, no lamp
                // or group scene may be added.
                foreach(LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    LampDriverDetails Driver = Lamp.ListLampDrivers[0];
                    if(Driver.ListDriverDynamicScenes.Count > 0)
                    {
                        // Only the first scene of each lamp's first driver is inspected here.
                        if(Driver.ListDriverDynamicScenes[0].BllSceneDestionation == (int)App.SceneDestination.Network && (Destination == (int)App.SceneDestination.Lamp || Destination == (int)App.SceneDestination.Group))
                        {
                            ReturnValue = false;
                            break;
                        }
                    }
                }
                // Second pass runs only while still valid; the inner loop has work only for lamps
                // that already hold at least one scene.
                for(int i = 0; ((i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count) && ReturnValue); i++)
                {
                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes.Count; j++)
                    {
                        switch (Destination)
                        {
                            // Lamp: refused if the chosen lamp already has any scene.
                            case (int)App.SceneDestination.Lamp:
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == Master)
                                {
                                    ReturnValue = false;
                                }
                                break;
                            case (int)App.SceneDestination.Group:
                                // Group: refused if any stored scene targets the network, or if a
                                // lamp with scenes belongs to the chosen group in any of its four
                                // group slots (compared by the first character of each slot).
                                if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneDestionation == (int)App.SceneDestination.Network)
                                    || ((App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId[0])
                                    || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllSecondGroupId[0])
                                    || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllThirdGroupId[0])
                                    || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFourthGroupId[0])))
                                {
                                    ReturnValue = false;
                                }
                                break;
                            // Network: refused as soon as any lamp holds any scene.
                            case (int)App.SceneDestination.Network:
                                ReturnValue = false;
                                break;
                        }
                    }

                    // A lamp whose first and fourth group slots are both set is also checked
                    // against the lamps of its first group; the first group id must convert to a
                    // single char, or the exception path returns false.
                    if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == Master &&
                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId != "0" &&
                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFourthGroupId != "0")
                    {
                        List<LampDetails> GroupLampsList = new List<LampDetails>();
                        // If that group contains the lamp, any member whose first scene targets a
                        // group or the network blocks the lamp.
                        GroupLampsList = App.CurrentConfiguration.GetLampsInGroup(System.Convert.ToChar(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId));
                        if (GroupLampsList.Contains(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i]))
                        {
                            foreach (LampDetails GroupLamp in GroupLampsList)
                            {
                                if(GroupLamp.ListLampDrivers[0].ListDriverDynamicScenes.Count > 0)
                                {
                                    if(GroupLamp.ListLampDrivers[0].ListDriverDynamicScenes[0].BllSceneDestionation == (int)App.SceneDestination.Group ||
                                        GroupLamp.ListLampDrivers[0].ListDriverDynamicScenes[0].BllSceneDestionation == (int)App.SceneDestination.Network)
                                    {
                                        ReturnValue = false;
                                        break;
                                    }
                                }
                            }
                            // Leaves the outer lamp loop once the matching lamp's group has been
                            // examined, whether or not a conflict was found.
                            break;
                        }
                    }
                }
                
                // The alert is shown only on the normal false path; the catch below returns false
                // silently.
                if(!ReturnValue && Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBadSceneDestination, false, false, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
                return ReturnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Requires at least one driver reporting firmware version 110 or higher that serves the
        /// chosen destination; drivers with an empty version are skipped. Unlike
        /// IsDestinationAvaiable, every driver of every lamp is examined, and both loops stop at
        /// the first match.
        /// </summary>
        private async System.Threading.Tasks.Task<bool> CheckFwVersion(string Master, int Destination)
        {
            try
            {
                bool ReturnValue = false;
                for (int i = 0; ((i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count) && (ReturnValue == false)); i++)
                {
                    for (int j = 0; ((j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count) && (ReturnValue == false)); j++)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFwVersion != "")
                        {
                            switch (Destination)
                            {
                                case (int)App.SceneDestination.Lamp:
                                    // Lamp: the matching lamp must be flagged as a lamp, and so
                                    // must its first driver, besides having a driver at 110 or
                                    // above; "109" fails, "110" passes.
                                    if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == Master) && (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFwVersion) >= 110)
                                        && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].IsLamp && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].IsLamp)
                                    {
                                        ReturnValue = true;
                                    }
                                    break;
                                case (int)App.SceneDestination.Group:
                                    // Group: a driver qualifies when any of its four group slots
                                    // starts with the chosen group's id and its version is at
                                    // least 110.
                                    if (((App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFirstGroupId[0])
                                        || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSecondGroupId[0])
                                        || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllThirdGroupId[0])
                                        || (App.CurrentConfiguration.GetGroupId(Master) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFourthGroupId[0]))
                                        && (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFwVersion) >= 110))
                                    {
                                        ReturnValue = true;
                                    }
                                    break;
                                case (int)App.SceneDestination.Network:
                                    // Network: any driver anywhere at version 110 or above is
                                    // enough.
                                    if (int.Parse(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllFwVersion) >= 110)
                                    {
                                        ReturnValue = true;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Shown only when no driver qualifies; a non-numeric version makes int.Parse throw
                // and returns false without this alert.
                if (!ReturnValue && Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBadDriverFwVersion, false, false, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
                return ReturnValue;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
