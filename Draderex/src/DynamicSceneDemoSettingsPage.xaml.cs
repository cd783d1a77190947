/*
 * Lets the user try out a demo dynamic scene on one lamp, a lamp group or the whole network over
 * the Bluetooth connection, and save it. The constructor builds DemoDynamicScene from the caller's
 * id and name. OnAppearing wraps that scene in the view model bound to the list and starts
 * LoadDemoStaticScenesToDestination, which writes default static scene colours both into
 * App.CurrentConfiguration and to the devices, then persists the configuration. The Play and Save
 * buttons reuse the same destination switch, keyed by GetSceneDestination(Group, IsNetwork). The
 * Previous button asks whether to save while SavedScene is false, and the answer comes back
 * through App.EndOperation to App_EndOperationDraderex, with PreviousBtnPressed and the null
 * checks on AlertChoose and Alert as shared state.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Draderex;
using Rg.Plugins.Popup.Extensions;
using System.Linq;

namespace Draderex
{
    /// <summary>
    /// Pagina dedicata alla gestione dei settaggi delle dynamic scene demo.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneDemoSettingsPage : ContentPage
	{
        /// <summary>
        /// Pop-up Message Alert finestra di scelta.
        /// </summary>
        private AlertChoosePopup AlertChoose;
        /// <summary>
        /// Pop-up Message Alert per errori di connessione e messaggi di avviso.
        /// </summary>
        private AlertPopup Alert;
        /// <summary>
        /// Pop-up di attesa operazioni.
        /// </summary>
        private LoadingPopupPage LoadingWaitIndicatorPage;
        /// <summary>
        /// Variabile contenente la lista delle dynamic scene.
        /// </summary>
        private DynamicSceneSettingsViewModel MyDynamicScenesItemsList;
        /// <summary>
        /// Variabile che contiene la dynamic scene demo.
        /// </summary>
        private DynamicScene DemoDynamicScene;
        /// <summary>
        /// Variabile contenente id della scena selezionata.
        /// </summary>
        private int SceneId;
        /// <summary>
        /// Variabile contenente il nome scena selezionata.
        /// </summary>
        private string SceneName;
        /// <summary>
        /// Nome della lampada o gruppo sulla quale verranno caricate le scene.
        /// </summary>
        private string MasterName;
        /// <summary>
        /// Variabile per desrinivere se il dispositivo e un gruppo.
        /// </summary>
        private bool Group;
        /// <summary>
        /// Variabile per desrinivere se il dispositivo e di rete.
        /// </summary>
        private bool IsNetwork;
        /// <summary>
        /// True: Dynamic scene salvata, False: viene interpellato l'utente se salvare o meno la dynamic scene.
        /// </summary>
        private bool SavedScene;
        /// <summary>
        /// True: bottone premuto.
        /// </summary>
        private bool PreviousBtnPressed;

        /// <summary>
		/// Costruttore pagina Dynamic Scene settings.
		/// </summary>
        public DynamicSceneDemoSettingsPage(int DynamicSceneId, string DynamicSceneName, string Master, bool IsGroup = false, bool IsNwk = false)
        {
            // InitializeComponent has to run first because the XAML elements used below (labels,
            // FooterGridRow, NavigationBar) only exist after it. The try block ends by building
            // DemoDynamicScene from the caller's id and name, a fixed "#11#20#0#500#0#" tail and
            // the destination code, so a plain lamp's text ends in "#0#1". If anything earlier in
            // the block throws, that step is skipped and DemoDynamicScene keeps its default null.
            InitializeComponent();
            try
            {
                lblMenu_1.Text = AppResources.txtPlayScene;
                lblMenu_2.Text = AppResources.txtAddLamp;
                lblMenu_3.Text = AppResources.txtOther;
                // The constructor arguments are kept in fields because OnAppearing, the play, load
                // and save methods and the popup handler read them later. IsGroup takes precedence
                // over IsNwk wherever GetSceneDestination is called.
                SceneId = DynamicSceneId;
                SceneName = DynamicSceneName;
                MasterName = Master;
                Group = IsGroup;
                IsNetwork = IsNwk;
                NavigationPage.SetHasNavigationBar(this, false); //tolgo NavBar xamarin.
                //Altezza footer in funzione del modello di IOS.
                if (Device.RuntimePlatform == Device.Android)
                {
                    // On Android there is no footer. On iOS only the Iphone_X model gets a 20-unit
                    // footer row, and every other iOS model gets 0.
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
                // The page title is the scene name passed in, not the network name. The network
                // name goes into the subtitle below.
                NavigationBar.Title = DynamicSceneName;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                // A null network name is replaced by the txtError_006 text, so the subtitle is
                // never left empty by this branch.
                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
                //new Dynamic Scene
                DemoDynamicScene = new DynamicScene(SceneId, SceneName+"#11#20#0#500#0#" + GetSceneDestination(Group, IsNetwork));
            }
            catch (Exception)
            {
                // After a failure, the error subtitle is set only when CurrentConfiguration itself
                // is null. Any other exception leaves the page as far as it had been set up before
                // the throw.
                if (App.CurrentConfiguration == null)
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }

        }
        /// <summary>
        /// Inizializzo le procedure da eseguire al caricamento della pagina.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The two handlers are attached here and detached in OnDisappearing, so each
            // appearance subscribes them once and each disappearance removes them once. That keeps
            // them live only while the page is shown.
            try
            {
                //Eventi pagina associata
                App.EndOperation += App_EndOperationDraderex;
                //Eventi bottoni.
                NavigationBar.btnPrevious_EventClick += new CustomNavBar.btnOnTapped(NavigationBar_btnPrevious_EventClick);
                //Inizializzo la lista delle dynamic scene.
                MyDynamicScenesItemsList = new DynamicSceneSettingsViewModel(DemoDynamicScene);
                // The list gets a fixed height of the row height times the number of items, so it
                // shows every row without scrolling. For example, a row height of 50 and 10 items
                // gives 500. The cast applies to ListViewRowHeight before the multiplication.
                listItemsScene.HeightRequest = (int)ListViewRowHeight * MyDynamicScenesItemsList.DynamicScenesItemsList.Count();
                // The binding context is set after the height so that the XAML bindings read the
                // same view model whose list the loader and PlayDemoDynamicScene iterate.
                BindingContext = MyDynamicScenesItemsList;
                // Not awaited; its loop reads MyDynamicScenesItemsList, assigned just above.
                LoadDemoStaticScenesToDestination();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Evento di End Operation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void App_EndOperationDraderex(object sender, App.EndOperationEventArgs e)
        {
            // Menu popup results are ignored here, and only choose-popup results are acted on.
            // Events of any other type pass through without effect.
            if (e.Type == App.EnumEventType.EventMenuPopup)
            {
                return;
            }
            if (e.Type == App.EnumEventType.EventChoosePopup)
            {
                // AlertChoose is cleared before the answer is examined, so the next Previous tap
                // can open a fresh question popup.
                AlertChoose = null;
                // The answer text is compared with the localized button labels. Cancel is compared
                // in upper case because the popup was created with txtCancel.ToUpper() as its
                // label.
                if ((string)e.Data != null)
                {
                    if ((string)e.Data == AppResources.txtConfirm)
                    {
                        // Confirm leads to a save only when the question came from the Previous
                        // button. The flag is cleared first, so a repeated event for the same
                        // answer does not start a second save.
                        if (PreviousBtnPressed == true)
                        {
                            PreviousBtnPressed = false;
                            // SaveDynamicScene is async void and not awaited, so this handler
                            // returns at once and the page stays open while the save runs.
                            SaveDynamicScene();
                        }
                    }
                    else
                    {
                        // Cancel after Previous leaves the page without saving, and any changes
                        // sent earlier by the loader stay on the devices.
                        if ((string)e.Data == AppResources.txtCancel.ToUpper())
                        {
                            if (PreviousBtnPressed == true)
                            {
                                PreviousBtnPressed = false;
                                Closethis();
                            }
                        }
                        else
                        {
                            // An OK answer closes the page whether or not Previous was pressed,
                            // because this branch does not check PreviousBtnPressed.
                            if ((string)e.Data == AppResources.txtOK)
                            {
                                Closethis();
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Gestore evento click bottone Previous.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The flag is set before the branch so that App_EndOperationDraderex can tell that
                // a later Confirm or Cancel answer belongs to this back request.
                PreviousBtnPressed = true;
                // Once a save has completed in this page instance, going back needs no question
                // and the page closes at once.
                if (SavedScene == true)
                {
                    Closethis();
                }
                else
                {
                    //questa condizione  necessaria perch vari volte l'evento viene richiamato prima di chiudere la pagina
                    if (AlertChoose == null)
                    {
                        //Apro pop-up di scelta.
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtSceneNotAlreadySaved + "'" + SceneName + "'?"), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                        // AlertChoose stays non-null until the answer reaches
                        // App_EndOperationDraderex, so repeated Previous events while the popup is
                        // open do not stack more popups.
                        await Navigation.PushPopupAsync(AlertChoose, true);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Metodo per settare il valore delle destinazioni della static/dynamic scene.
        /// </summary>
        /// <returns></returns>
        private string GetSceneDestination(bool IsGroup, bool IsNwk)
        {
            // The flags map to destination codes: group true gives "2" even if the network flag is
            // also true, network only gives "3", and neither gives "1". The code is the switch key
            // in the play, load and save methods and the last field of the demo scene text.
            try
            {
                if (IsGroup == true)
                    return "2";
                else
                {
                    if (IsNwk == true)
                        return "3";
                    else
                        return "1";
                }
            }

            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// Gestore bottone play demo dynamic scene.
        /// </summary>
        private async void PlayDemoDynamicScene()
        {
            try
            {
                // Without a connected device nothing is sent, and the only result is the
                // no-connection alert.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    //Apro pop-up di attesa.
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtSceneInProgress, "", false);
                    // The wait popup stays up for the whole loop and is removed by
                    // PopAllPopupAsync at the end, which also clears any other popup still open.
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                    // One play command is sent per item in the view model list. The destination is
                    // recomputed for each item but comes out the same for all of them, because
                    // Group and IsNetwork do not change here.
                    foreach (SampleDynamicScene Scene in MyDynamicScenesItemsList.DynamicScenesItemsList)
                    {
                        // The item id is shifted by 10 and sent as three digits: an item with id 3
                        // gives IdScene 13 and the suffix "GS013".
                        var IdScene = Convert.ToInt16(Scene.Id) + 10;
                        switch (GetSceneDestination(Group, IsNetwork))
                        {
                            case "1":

                                LampDetails lamp = null;
                                if (lamp == null)
                                {
                                    // The target lamp is the first network lamp whose LampName
                                    // exactly equals MasterName.
                                    foreach (LampDetails NetworkLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                    {
                                        if (NetworkLamp.LampName == MasterName)
                                        {
                                            lamp = NetworkLamp;
                                            break;
                                        }
                                    }
                                }
                                if (lamp != null)
                                {
                                    // A lamp with more than one driver is addressed through its
                                    // first driver's BllUnitId with "LU", and a single-driver lamp
                                    // through that driver's BllAddress with "LN". A lamp with no
                                    // drivers gets no command.
                                    if (lamp.ListLampDrivers.Count > 1)
                                    {
                                        await App.Bluetooth.SendCommand("SMS LU" + lamp.ListLampDrivers[0].BllUnitId + "GS" + IdScene.ToString("D3"), true);
                                        // A 2-second pause follows each command, so a list of ten
                                        // items takes at least 20 seconds before the wait popup
                                        // closes.
                                        await System.Threading.Tasks.Task.Delay(2000);
                                    }
                                    else
                                    {
                                        if (lamp.ListLampDrivers.Count == 1)
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + lamp.ListLampDrivers[0].BllAddress + "GS" + IdScene.ToString("D3"), true);
                                            await System.Threading.Tasks.Task.Delay(2000);
                                        }
                                    }
                                }
                                else
                                {
                                    // The null check on Alert keeps a second alert from being
                                    // pushed while one is already being shown. The field is
                                    // cleared again as soon as the push completes.
                                    if (Alert == null)
                                    {
                                        //Apro pop-up di errore interno.
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                        await Navigation.PushPopupAsync(Alert, true);
                                        Alert = null;
                                    }
                                }

                                break;

                            case "2":
                                // GetGroupId returns a single character, and a space is treated
                                // here as no group found. A valid id is repeated four times in the
                                // address: 'A' gives "SMS LGAAAAGS013" for scene 13.
                                char GroupeId = App.CurrentConfiguration.GetGroupId(MasterName);
                                if (GroupeId != ' ')
                                {
                                    await App.Bluetooth.SendCommand("SMS LG" + GroupeId + GroupeId + GroupeId + GroupeId + "GS" + IdScene.ToString("D3"), true);
                                    await System.Threading.Tasks.Task.Delay(2000);
                                }
                                else
                                {
                                    if (Alert == null)
                                    {
                                        //Apro pop-up di errore interno.
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                        await Navigation.PushPopupAsync(Alert, true);
                                        Alert = null;
                                    }
                                }
                                break;
                            case "3":
                                // The network target uses the fixed address FFFF and needs no
                                // lookup of lamps or groups.
                                await App.Bluetooth.SendCommand("SMS LNFFFFGS" + IdScene.ToString("D3"), true);
                                await System.Threading.Tasks.Task.Delay(2000);
                                break;
                            // Destination "0" sends nothing for the item, and only the wait popup
                            // appears and closes.
                            case "0":
                                break;

                            default: break;
                        }
                    }
                    await Navigation.PopAllPopupAsync(true);
                }
                else
                {
                    if (Alert == null)
                    {
                        //Apro pop-up che informa che non ci sono dispositivi connessi.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Metodo che permette di caricare le demo static scene sulle lampade, sui gruppi di lampade o di rete.
        /// </summary>
        private async void LoadDemoStaticScenesToDestination()
        {
            try
            {
                // This method writes to the devices, so it needs a connected device. Without one,
                // neither the configuration nor the devices are changed.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    //Apro pop-up di attesa.
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtLoadingScene, "", false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                    // Each list item fills static scene IdScene on the destination with the white,
                    // red, green and blue values of the matching default static scene, both in
                    // memory and on the devices.
                    foreach (SampleDynamicScene Scene in MyDynamicScenesItemsList.DynamicScenesItemsList)
                    {
                        // The same offset as in PlayDemoDynamicScene applies.
                        // Step n (scene 10 + n) takes default static scene n: scene 13 reads
                        // DefaultStaticSceneList index 2.
                        var IdScene = Convert.ToInt16(Scene.Id) + 10;
                        switch (GetSceneDestination(Group, IsNetwork))
                        {
                            // Lamp target: the first lamp named MasterName is used, and every one
                            // of its drivers gets the scene, addressed by that driver's own
                            // BllAddress.
                            case "1":
                                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                                {
                                    if (MasterName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                                    {
                                        for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                        {
                                            // test records whether the driver already holds a
                                            // static scene with this id. Only the first match is
                                            // updated, and otherwise a new entry is appended.
                                            bool test = false;
                                            for (int x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; x++)
                                            {
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllIdScene == IdScene)
                                                {
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllNameScene = Scene.Name;
                                                    // The default scene index is IdScene - 11, so item
                                                    // id 1 gives IdScene 11 and reads index 0. An id
                                                    // that makes the index negative or past the end of
                                                    // the list throws, and the empty catch ends the
                                                    // method at that point.
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
                                                    // The command is the driver address, "WI2", the
                                                    // index IdScene - 1, and the value padded to five
                                                    // digits. For IdScene 13 and white 255 this gives
                                                    // "WI21200255". Red, green and blue use the index
                                                    // plus 20, 40 and 60 (32, 52 and 72 for scene 13).
                                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue.ToString("D5"), true);
                                                    // There is a 600 ms pause after every write, so each
                                                    // driver takes about 2.4 seconds per scene.
                                                    await Task.Delay(600);
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
                                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 20) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue.ToString("D5"), true);
                                                    await Task.Delay(600);
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
                                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 40) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue.ToString("D5"), true);
                                                    await Task.Delay(600);
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;
                                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 60) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue.ToString("D5"), true);
                                                    await Task.Delay(600);
                                                    test = true;
                                                    break;
                                                }
                                            }
                                            if (test == false)
                                            {
                                                // The new entry is parsed from the '#'-separated
                                                // text name#white#red#green#blue. The values here
                                                // are appended without padding, while the commands
                                                // below pad them to five digits.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue));
                                                await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1) + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                                await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 20) + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                                await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 40) + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                                await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI2" + (IdScene - 1 + 60) + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                            }
                                        }
                                        // Only the first lamp with the matching name is processed,
                                        // because this break leaves the lamp loop.
                                        break;
                                    }
                                }
                                break;

                            case "2":
                                // Group target: the configuration is updated for every lamp whose
                                // first driver lists the group character as the first character of
                                // any of its four group ids. The device writes are not sent per
                                // driver but once per scene, as group-addressed commands after the
                                // loop.
                                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                                {
                                    // Only ListLampDrivers[0] is tested, so every lamp needs at
                                    // least one driver. An empty driver list throws and the empty
                                    // catch ends the method.
                                    if (App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllSecondGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllThirdGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFourthGroupId[0])
                                    {
                                        for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                        {
                                            bool test = false;
                                            for (int x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; x++)
                                            {
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllIdScene == IdScene)
                                                {
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllNameScene = Scene.Name;
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;
                                                    test = true;
                                                    break;
                                                }
                                            }
                                            if (test == false)
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue));
                                        }
                                    }
                                }
                                // These four group writes follow the same index pattern as the
                                // lamp case: IdScene - 1, then plus 20, 40 and 60. GetGroupId is
                                // called again for each character of the address.
                                await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + "WI2" + (IdScene - 1) + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + "WI2" + (IdScene - 1 + 20) + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + "WI2" + (IdScene - 1 + 40) + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LG" + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + App.CurrentConfiguration.GetGroupId(MasterName) + "WI2" + (IdScene - 1 + 60) + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                break;
                            case "3":
                                // Network target: every driver of every lamp is updated in memory,
                                // with no name or group filter. Four broadcast writes to FFFF
                                // follow, one per colour.
                                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                                {
                                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                    {
                                        bool test = false;
                                        for (int x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; x++)
                                        {
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllIdScene == IdScene)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllNameScene = Scene.Name;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue;
                                                test = true;
                                                break;
                                            }
                                        }
                                        if (test == false)
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(IdScene, Scene.Name + "#" + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue + "#" + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue));
                                    }
                                }
                                await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1) + App.DefaultStaticSceneList[IdScene - 11].BllWhiteSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 20) + App.DefaultStaticSceneList[IdScene - 11].BllRedSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 40) + App.DefaultStaticSceneList[IdScene - 11].BllGreenSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                await App.Bluetooth.SendCommand("SMS LNFFFFWI2" + (IdScene - 1 + 60) + App.DefaultStaticSceneList[IdScene - 11].BllBlueSceneValue.ToString("D5"), true);
                                await Task.Delay(600);
                                break;
                            default: break;
                        }
                    }
                    // The configuration string has to be rebuilt before the save, because
                    // SaveCompressionConfigurationFile stores ConfigurationString under the
                    // network id. The cloud refresh check runs only for users with cloud enabled,
                    // and the network list is saved afterwards.
                    App.CurrentConfiguration.UpdateConfigurationString(); //Scrivo la configurazione in locale.
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString); //Salvo stringa zippata nel file System.
                    if (App.CurrentUser.CloudEnabled == true) //Se l'utente ha il cloud abilitato.
                    {
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }
                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                    // The wait popup is closed only after all items have been sent and the
                    // configuration has been persisted.
                    await Navigation.PopAllPopupAsync(true);
                }
                else
                {
                    if (Alert == null)
                    {
                        //Apro pop-up che informa che non ci sono dispositivi connessi.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Gestore bottone per salvare le dynamic scene
        /// </summary>
        private async void SaveDynamicScene()
        {
            try
            {
                // The save writes the single DemoDynamicScene to the destination, both into the
                // configuration and as five device writes.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    //Apro pop-up di attesa.
                    LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                    switch (GetSceneDestination(Group, IsNetwork))
                    {
                        case "1":
                            // Lamp target: only the first driver of the lamp named MasterName gets
                            // the dynamic scene entry and the commands.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                            {
                                if (MasterName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                                {
                                    bool test = false;
                                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes.Count; j++)
                                    {
                                        // An existing entry is matched by BllIdScene, and its
                                        // fields are overwritten with the demo values in place.
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdScene == DemoDynamicScene.BllIdScene)
                                        {
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllNameScene = DemoDynamicScene.BllNameScene;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdSceneStart = DemoDynamicScene.BllIdSceneStart;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdSceneEnd = DemoDynamicScene.BllIdSceneEnd;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneLoop = DemoDynamicScene.BllSceneLoop;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneTime = DemoDynamicScene.BllSceneTime;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneDestionation = DemoDynamicScene.BllSceneDestionation;
                                            test = true;
                                            break;
                                        }
                                    }
                                    // A new entry is built from the '#'-separated layout
                                    // name#start#end#loop#time#fade#destination. With the
                                    // constructor's values for a group it reads "name#11#20#0#500#0#2".
                                    if (test == false)
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(DemoDynamicScene.BllIdScene, DemoDynamicScene.BllNameScene + "#" + DemoDynamicScene.BllIdSceneStart + "#" + DemoDynamicScene.BllIdSceneEnd + "#" + DemoDynamicScene.BllSceneLoop + "#" + DemoDynamicScene.BllSceneTime + "#" + DemoDynamicScene.BllSceneFadeTime + "#" + DemoDynamicScene.BllSceneDestionation));
                                    // Five writes, "WI13" through "WI17", send start, end, loop,
                                    // time and destination. Each is followed by BllIdScene - 1 and
                                    // a five-digit value: scene id 5 with start 11 gives
                                    // "WI13400011". The pause is 500 ms, and there is none after
                                    // the last write.
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI13" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneStart.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI14" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneEnd.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI15" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneLoop.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI16" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneTime.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI17" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneDestionation.ToString("D5"), true);
                                    // This break leaves the lamp loop after the first lamp with
                                    // the matching name.
                                    break;
                                }
                            }
                            break;

                        case "2":
                            // Group target: the first lamp whose first driver carries the group
                            // character gets the entry and the commands, addressed by that
                            // driver's own address. The break after the writes stops the search,
                            // so the other lamps of the group are not written.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                            {
                                if (App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFirstGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllSecondGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllThirdGroupId[0] || App.CurrentConfiguration.GetGroupId(MasterName) == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllFourthGroupId[0])
                                {
                                    bool test = false;
                                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes.Count; j++)
                                    {
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdScene == DemoDynamicScene.BllIdScene)
                                        {
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllNameScene = DemoDynamicScene.BllNameScene;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdSceneStart = DemoDynamicScene.BllIdSceneStart;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllIdSceneEnd = DemoDynamicScene.BllIdSceneEnd;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneLoop = DemoDynamicScene.BllSceneLoop;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneTime = DemoDynamicScene.BllSceneTime;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes[j].BllSceneDestionation = DemoDynamicScene.BllSceneDestionation;
                                            test = true;
                                            break;
                                        }
                                    }
                                    if (test == false)
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].ListDriverDynamicScenes.Add(new DynamicScene(DemoDynamicScene.BllIdScene, DemoDynamicScene.BllNameScene + "#" + DemoDynamicScene.BllIdSceneStart + "#" + DemoDynamicScene.BllIdSceneEnd + "#" + DemoDynamicScene.BllSceneLoop + "#" + DemoDynamicScene.BllSceneTime + "#" + DemoDynamicScene.BllSceneFadeTime + "#" + DemoDynamicScene.BllSceneDestionation));
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI13" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneStart.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI14" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneEnd.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI15" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneLoop.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI16" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneTime.ToString("D5"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress + "WI17" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneDestionation.ToString("D5"), true);
                                    break;
                                }
                            }
                            break;
                        case "3":
                            // Network target: the driver whose BllSName equals the connected
                            // device's name gets the entry and the writes. The break only leaves
                            // the driver loop, so the search continues in the next lamp.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                            {
                                for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                                {
                                    // ConnectedDevice was checked for null above, so its Name can
                                    // be read here.
                                    if (App.Bluetooth.ConnectedDevice.Name == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName)
                                    {
                                        bool test = false;
                                        for (int x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes.Count; x++)
                                        {
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllIdScene == DemoDynamicScene.BllIdScene)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllNameScene = DemoDynamicScene.BllNameScene;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllIdSceneStart = DemoDynamicScene.BllIdSceneStart;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllIdSceneEnd = DemoDynamicScene.BllIdSceneEnd;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllSceneLoop = DemoDynamicScene.BllSceneLoop;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllSceneTime = DemoDynamicScene.BllSceneTime;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes[x].BllSceneDestionation = DemoDynamicScene.BllSceneDestionation;
                                                test = true;
                                                break;
                                            }
                                        }
                                        if (test == false)
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverDynamicScenes.Add(new DynamicScene(DemoDynamicScene.BllIdScene, DemoDynamicScene.BllNameScene + "#" + DemoDynamicScene.BllIdSceneStart + "#" + DemoDynamicScene.BllIdSceneEnd + "#" + DemoDynamicScene.BllSceneLoop + "#" + DemoDynamicScene.BllSceneTime + "#" + DemoDynamicScene.BllSceneFadeTime + "#" + DemoDynamicScene.BllSceneDestionation));
                                        await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI13" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneStart.ToString("D5"), true);
                                        await Task.Delay(500);
                                        await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI14" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllIdSceneEnd.ToString("D5"), true);
                                        await Task.Delay(500);
                                        await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI15" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneLoop.ToString("D5"), true);
                                        await Task.Delay(500);
                                        await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI16" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneTime.ToString("D5"), true);
                                        await Task.Delay(500);
                                        await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllAddress + "WI17" + (DemoDynamicScene.BllIdScene - 1) + DemoDynamicScene.BllSceneDestionation.ToString("D5"), true);
                                        break;
                                    }
                                }
                            }
                            break;

                        default: break;
                    }
                    // The same persistence sequence as in the loader runs here, again with the
                    // configuration string rebuilt before the compressed file is saved.
                    App.CurrentConfiguration.UpdateConfigurationString(); //Scrivo la configurazione in locale.
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString); //Salvo stringa zippata nel file System.
                    if (App.CurrentUser.CloudEnabled == true) //Se l'utente ha il cloud abilitato.
                    {
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }
                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                    await Navigation.PopAllPopupAsync(true);
                }
                else
                {
                    if (Alert == null)
                    {
                        //Apro pop-up che informa che non ci sono dispositivi connessi.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                    // The early return skips SavedScene and the completion alert, so a later
                    // Previous tap asks again.
                    return;
                }
                // SavedScene becomes true only when the whole send-and-persist path finishes. An
                // exception before this point lands in the empty catch and leaves it false.
                SavedScene = true;
                //Apro pop-up Alert.
                if (Alert == null)
                {
                    // The completion alert follows the same guard as the other alerts and does not
                    // close the page itself.
                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtSceneUpdated, false, true, false);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Inizializzo le variabili da eseguire alla chiusura della pagina.
        /// </summary>
        protected override void OnDisappearing()
        {
            // Detaching is wrapped in its own try so that a failure here cannot skip
            // base.OnDisappearing below.
            try
            {
                //Eventi pagina associata
                App.EndOperation -= App_EndOperationDraderex;
                //Eventi bottoni.
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception)
            {
            }
            // The base call comes after the handlers are removed, so the page stops receiving
            // events before the framework finishes its own disappearing work.
            base.OnDisappearing();
        }
        /// <summary>
        /// Pops this page off the navigation stack. The method is async void, so callers continue
        /// at once and an exception from PopAsync is swallowed here.
        /// </summary>
        private async void Closethis()
        {
            try
            {
                //Ritorno alla pagina precedente.
                await Navigation.PopAsync();
            }
            catch (Exception)
            {
            }

        }
        /// <summary>
        /// The tap animation scales the button to 1.3 for 50 ms, holds for 100 ms and scales back
        /// for 50 ms, about 200 ms in all, before playback starts. Playback is not awaited, so the
        /// handler returns while commands are still being sent.
        /// </summary>
        private async void btnMenu_1_Tapped(object sender, EventArgs e)
        {
            await btnMenu_1.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await btnMenu_1.ScaleTo(1, 50, Easing.Linear);

            PlayDemoDynamicScene();
        }

        /// <summary>
        /// Saving from this button does not touch PreviousBtnPressed, so the page stays open
        /// afterwards. A later Previous tap then closes the page without asking, because SavedScene
        /// is true.
        /// </summary>
        private async void btnMenu_2_Tapped(object sender, EventArgs e)
        {
            await btnMenu_2.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await btnMenu_2.ScaleTo(1, 50, Easing.Linear);

            SaveDynamicScene();
        }

        /// <summary>
        /// The same 200 ms animation runs before the options menu opens.
        /// </summary>
        private async void btnMenu_3_Tapped(object sender, EventArgs e)
        {
            await btnMenu_3.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await btnMenu_3.ScaleTo(1, 50, Easing.Linear);

            try
            {
                // The options menu offers only the delete entry. Its menu events are dropped at
                // the top of App_EndOperationDraderex.
                OptionsMenuPopup Menu = new OptionsMenuPopup(new List<string> { AppResources.txtMenuDelete }, AppResources.txtOptions.ToUpper(), AppResources.txtCancel);

                // The popup is pushed with animation. Its result comes back as a menu event
                // through App.EndOperation.
                await Navigation.PushPopupAsync(Menu, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
