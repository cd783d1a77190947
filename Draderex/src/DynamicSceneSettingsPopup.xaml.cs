/*
 * Shows a popup listing dynamic scene names taken from the first driver of each lamp in the
 * current configuration, and reports the user's choice to the rest of the app through
 * App.RaiseEvent. The parameterless constructor reads scenes from the lamps in the network. The
 * other constructor reads them through GetDynamicSceneFromFileConfig, which also fills in each
 * scene's master address and name, and it keeps only playable, named scenes. Picking a row, or
 * pressing the stored-scenes button, raises an EventDynamicScenePopup event whose Data carries the
 * choice and then closes the popup; Close only closes it.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneSettingsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// A new instance is built for each event raised; its Data holds the scene name, "name|id",
        /// or the stored-scene label.
        /// </summary>
        App.EndOperationEventArgs Event;
        int MAX_DYNAMIC_SCENE = 10;
        
        string SceneName;
        List<string> ListScene;
        /// <summary>
        /// Only the bool constructor sets this; when true, OnItemSelected appends the scene id to
        /// the event data.
        /// </summary>
        bool ReturnIdScene;
        bool StoredSceneAvaiable;
		/// <summary>
		/// Lists every scene name of each network lamp's first driver, duplicates included, with no
		/// playability filter; any exception while building the list is caught and ignored.
		/// </summary>
		public DynamicSceneSettingsPopup ()
		{
			InitializeComponent ();
            try
            {
                lblTitle.Text = AppResources.txtSelectDynamicScene.ToUpper();
                btnClose.Text = AppResources.txtClose;
                ListScene = new List<string>();

                SceneName = "";

                foreach (var pLamp in App.CurrentConfiguration.GetLampsInNetwork())
                {
                    for (int i = 0; i < pLamp.ListLampDrivers[0].ListDriverDynamicScenes.Count; i++)
                    {
                        SceneName = pLamp.ListLampDrivers[0].ListDriverDynamicScenes[i].BllNameScene;
                        ListScene.Add(SceneName);
                    }
                }

                if (ListScene.Count > 0)
                {
                    listViewDynamicScene.ItemsSource = ListScene;
                    // Sizes the list to exactly its rows at 50 units each, so 4 scenes give a
                    // height of 200.
                    listViewDynamicScene.HeightRequest = ListScene.Count * 50;

                }
                else
                {
                    listViewDynamicScene.IsVisible = false;
                    lblMsgError.Text = AppResources.txtNotAvaiableScene;
                    lblMsgError.IsVisible = true;
                }
           }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// A call with no argument binds to the parameterless constructor by C# overload rules, so
        /// this one runs only when a bool is passed explicitly.
        /// </summary>
        public DynamicSceneSettingsPopup(bool bReturnId = false)
        {
            InitializeComponent();
            ReturnIdScene = bReturnId;
            lblTitle.Text = AppResources.txtSelectDynamicScene.ToUpper();
            btnClose.Text = AppResources.txtClose;
            btnStoredScenes.Text = AppResources.txtStoredScene;
            ListScene = new List<string>();
            StoredSceneAvaiable = false;
            // GetDynamicSceneFromFileConfig returns null after an exception; that becomes an empty
            // list, so the loop still runs and the no-scene message is shown.
            foreach (var pDynamicScene in GetDynamicSceneFromFileConfig() ?? new List<Draderex.DynamicScene>())
            {
                if (pDynamicScene.IsPlayableScene && pDynamicScene.BllNameScene != "" && pDynamicScene.BllNameScene != null)
                    ListScene.Add(pDynamicScene.BllNameScene);
            }

            listViewDynamicScene.ItemsSource = ListScene;
            listViewDynamicScene.HeightRequest = ListScene.Count * 50;

            if (ListScene.Count == 0)
            {
                lblMsgError.IsVisible = true;
                lblMsgError.Text = AppResources.txtNoDynamicSceneAvailable1;
                return;
            }
            lblMsgError.IsVisible = false;
            lblMsgError.Text = "";
        }

        /// <summary>
        /// Walks the first driver of every network lamp and stamps each scene with the address and
        /// name of its target before adding it; on any error it returns null instead of throwing,
        /// so callers must handle null.
        /// </summary>
        public List<Draderex.DynamicScene> GetDynamicSceneFromFileConfig()
        {
            try
            {
                var ListDynamicScene = new List<Draderex.DynamicScene>();

                
                foreach (Draderex.LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (Draderex.DynamicScene pDynamicSceneLamp in Lamp.ListLampDrivers[0].ListDriverDynamicScenes)
                    {
                        Draderex.DynamicScene pDynamicSceneProject = pDynamicSceneLamp;

                        #region Setta il Master Address e il Master Name
                        switch (pDynamicSceneLamp.BllSceneDestionation)
                        {
                            case (int)App.SceneDestination.Lamp: //LAMP
                                pDynamicSceneProject.BllMasterAddress = Lamp.ListLampDrivers[0].BllAddress;
                                pDynamicSceneProject.BllMasterName = Lamp.LampName;
                                break;
                            case (int)App.SceneDestination.Group: //GROUP
                                // The group address is the four group id strings joined in order;
                                // the group name is looked up by the first character of the first
                                // group id.
                                pDynamicSceneProject.BllMasterAddress = Lamp.ListLampDrivers[0].BllFirstGroupId + Lamp.ListLampDrivers[0].BllSecondGroupId + Lamp.ListLampDrivers[0].BllThirdGroupId + Lamp.ListLampDrivers[0].BllFourthGroupId;
                                pDynamicSceneProject.BllMasterName = App.CurrentConfiguration.GetGroupName(Lamp.ListLampDrivers[0].BllFirstGroupId[0]);
                                break;
                            case (int)App.SceneDestination.Network: //NETWORK
                                // Network scenes get the fixed address FFFF and the network's own
                                // name.
                                pDynamicSceneProject.BllMasterAddress = "FFFF";
                                pDynamicSceneProject.BllMasterName = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;
                                break;
                        }
                        #endregion
                        ListDynamicScene.Add(pDynamicSceneProject);
                    }
                }

                return ListDynamicScene;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        #region EVENTS AND METHODS 
        /// <summary>
        /// Returning true consumes the hardware back button, so the popup closes only through a
        /// selection, the stored-scenes button or Close.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventDynamicScenePopup);
                // Subscribers receive the displayed scene name; asked for the id (bReturnId) they
                // get "name|scene", the scene that plays it (dynamic scene n is scene n + 10).
                Event.Data = e.SelectedItem; //send the selected scene name
                if (ReturnIdScene)
                    Event.Data = e.SelectedItem + "|" + (GetDynamicSceneFromFileConfig().Find(s => s.BllNameScene == (string)e.SelectedItem).BllIdScene + 10);
                App.RaiseEvent(this, Event);
                await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
            }
            catch (Exception p)
            {
            }
        }
        async void OnChooseStoredScenes(object sender, EventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventDynamicScenePopup);
            // Data is the localized stored-scene label instead of a scene name, so subscribers
            // tell this choice apart by comparing against the same resource string.
            Event.Data = AppResources.txtStoredScene;
            App.RaiseEvent(this, Event);
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Closes without raising any event, so subscribers receive no result.
            await Rg.Plugins.Popup.Extensions.NavigationExtension.PopPopupAsync(Navigation);
        }
        #endregion
    }
}
