/*
 * Shows the five click commands stored for one switch button as readable lines in a list, and lets
 * the user pick one to edit. The constructor keeps the button index and sets the labels.
 * OnAppearing reads that button's command table from App.BllSwitch and turns each command code
 * into text, using the two scene-name helpers to search the lamps in App.CurrentConfiguration.
 * Picking a row turns on the edit button. Pressing it raises an EventSwitchPopup event with the
 * picked row's text and closes the popup.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public partial class SwitchTablePopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Rebuilt on each edit press and passed to App.RaiseEvent.
        /// </summary>
        private App.EndOperationEventArgs Event;
        private List<string> SwitchTableCommands;
        private string[] strTableCommands;
        /// <summary>
        /// Index into App.BllSwitch.Button that picks which button's command table is shown.
        /// </summary>
        private int ButtonPressed;
        public SwitchTablePopup(string Title, int IdButton)
        {
            try
            {
                InitializeComponent();
                lblTitle.Text = Title;

                btnEdit.Text = AppResources.txtEditCommand;
                btnClose.Text = AppResources.txtClose;

                ButtonPressed = IdButton;

                SwitchTableCommands = new List<string>();
                // One slot per click entry, 0 to 4, matching the five rows added in OnAppearing.
                strTableCommands = new string[5];
            }
            catch (Exception)
            {
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Procedura da attivare all'apparizione della pagina all'utente... SwitchTablePopup.OnAppearing

            try
            {
                //Salvataggio tabella strTableCommands in Stringa comprensibile
                for (int i = 0; i < 5; i++)
                {
                    // Each entry is classified by the prefix of strTableCommand_1: "WF", "GS" or
                    // "WI". Anything else is shown as empty. A non-numeric scene or dimmer value
                    // makes Convert.ToInt16 throw. The catch below then skips filling the list, so
                    // the popup opens with no rows.
                    if (App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.StartsWith("WF"))
                    {
                        strTableCommands[i] += AppResources.txtScene_4_OFF;
                    }
                    else if (App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.StartsWith("GS"))
                    {
                        // The digits after "GS" encode the scene. Values above 10 are dynamic
                        // scenes offset by 10, so "GS13" looks up dynamic scene 3. Values of 10 or
                        // less are static scenes, so "GS2" looks up static scene 2.
                        if (Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.Substring(2)) > 10)
                        {
                            strTableCommands[i] = GetDynamicSceneNameFromId(Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.Substring(2)) - 10) + " " + AppResources.txtCommandType_DynamicScene;
                        }
                        else
                        {
                            strTableCommands[i] = GetSceneNameFromId(Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.Substring(2))) + " " + AppResources.txtCommandType_StaticScene;
                        }
                    }
                    else if (App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_1.StartsWith("WI"))
                    {
                        // A dimmer value of exactly 1 is shown as is ("1%"). Other values are
                        // divided by 10 with integer division, so "500" shows as "50%" and "15" as
                        // "1%".
                        if (Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_2) == 1)
                        {
                            strTableCommands[i] = Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_2).ToString() + "% " + AppResources.txtCommandType_Dimmer;

                        }
                        else
                        {
                            strTableCommands[i] = (Convert.ToInt16(App.BllSwitch.Button[ButtonPressed].ButtonTableCommands[i].strTableCommand_2) / 10).ToString() + "% " + AppResources.txtCommandType_Dimmer;

                        }
                    }
                    else
                    {
                        strTableCommands[i] = AppResources.txtEmpty;
                    }
                }
                // Each row is the click label for that position followed by its decoded command
                // text. The rows are also the objects that btnEdit_Clicked later sends as event
                // data.
                SwitchTableCommands.Add(AppResources.txtClick_1 + strTableCommands[0]);
                SwitchTableCommands.Add(AppResources.txtClick_2 + strTableCommands[1]);
                SwitchTableCommands.Add(AppResources.txtClick_3 + strTableCommands[2]);
                SwitchTableCommands.Add(AppResources.txtClick_4 + strTableCommands[3]);
                SwitchTableCommands.Add(AppResources.txtClick_5 + strTableCommands[4]);
                listViewSwitchTable.ItemsSource = SwitchTableCommands;
                // Sizes the list to 50 units per row, so five rows give 250, and the popup fits
                // its content.
                listViewSwitchTable.HeightRequest = SwitchTableCommands.Count * 50;
            }
            catch (Exception)
            {
            }
        }

        private string GetSceneNameFromId(int SceneId)
        {
            // Starts from a built-in name: resource names for scenes 1 to 3, or the generic
            // static-scene text plus the number for any other id.
            string name = "";
            try
            {
                switch (SceneId)
                {
                    case 1:
                        name = AppResources.txtScene_1;
                        break;
                    case 2:
                        name = AppResources.txtScene_2;
                        break;
                    case 3:
                        name = AppResources.txtScene_3;
                        break;
                    default:
                        name = AppResources.txtStaticScene + " " + SceneId;
                        break;
                }

                //Scene Name Initialization *****************************************************************
                string tmpName = "";
                // The custom name replaces the default only if every lamp in the network has a
                // scene with this id on its first driver, and all of them use the same name. One
                // lamp without the scene, or one differing name, keeps the default. With no lamps,
                // tmpName stays empty and the default is kept.
                bool flagNamePresent = true;
                bool flagLampPresent = false;
                for (int iDevice = 0; iDevice < App.CurrentConfiguration.GetLampsInNetwork().Count; iDevice++)
                {
                    flagLampPresent = false;
                    for (int iScene = 0; iScene < App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverScenes.Count; iScene++)
                    {
                        if (App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverScenes[iScene].BllIdScene == SceneId)
                        {
                            flagLampPresent = true;
                            // The first matching lamp sets the reference name. Matches on later
                            // lamps are compared against it.
                            if (tmpName == "")
                            {
                                tmpName = App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverScenes[iScene].BllNameScene;
                                break;
                            }
                            if (tmpName != App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverScenes[iScene].BllNameScene)
                            {
                                flagNamePresent = false;
                            }
                            break;
                        }
                    }
                    if (flagLampPresent == false)
                    {
                        flagNamePresent = false;
                    }
                }

                if ((flagNamePresent == true) && (tmpName != ""))
                {
                    name = tmpName;
                }
            }
            catch (Exception)
            {
                // Any failure, for example a lamp with no drivers when ListLampDrivers[0] is read,
                // returns an empty name rather than the default.
                name = "";
            }

            return name;
        }

        private string GetDynamicSceneNameFromId(int SceneId)
        {
            try
            {
                // Returns the name of the first matching dynamic scene found, in lamp order, on
                // each lamp's first driver. Unlike the static lookup, names on other lamps are not
                // compared. It returns "" when nothing matches or the lookup throws.
                for (int iDevice = 0; iDevice < App.CurrentConfiguration.GetLampsInNetwork().Count; iDevice++)
                {
                    for (int iScene = 0; iScene < App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverDynamicScenes.Count; iScene++)
                    {
                        if (App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverDynamicScenes[iScene].BllIdScene == SceneId)
                        {
                            return App.CurrentConfiguration.GetLampsInNetwork()[iDevice].ListLampDrivers[0].ListDriverDynamicScenes[iScene].BllNameScene;
                        }

                    }
                }
            }
            catch (Exception)
            {
            }

            return "";
        }

        #region OVERRIDE DELLA GESTIONE DELL'UTENTE (IGNORO PRESSIONI INDESIDERATE)
        protected override bool OnBackButtonPressed()
        {
            // Return true to prevent the dialog page from being popped.
            return true;
        }
        #endregion

        #region "SELECT ITEM LIST HANDLING"
        /// <summary>
        /// Any selection turns the edit button green and enabled. Nothing here turns it off again.
        /// </summary>
        public void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                btnEdit.BackgroundColor = Color.FromHex("#2AB200");
                btnEdit.IsEnabled = true;
            }
            catch (Exception)
            {
            }
        }
        #endregion

        async void btnEdit_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Only sends the event when a row has enabled the button. Otherwise an alert asks
                // the user to select a command, and this popup stays open.
                if (btnEdit.IsEnabled)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSwitchPopup);
                    // The event data is the displayed row text, not the raw command codes.
                    Event.Data = listViewSwitchTable.SelectedItem;
                    // The event is raised before the popup closes, so listeners receive it while
                    // this page is still on the popup stack.
                    App.RaiseEvent(this, Event);
                    await Navigation.PopPopupAsync(true);
                }
                else
                {
                    AlertPopup pop = new AlertPopup(AppResources.txtAttention, AppResources.txtSelectCommand, false, false, false);
                    await Navigation.PushPopupAsync(pop);
                }
            }
            catch (Exception)
            {
            }
        }

        async void OnClose(object sender, EventArgs e)
        {
            // Closes without raising any event, so listeners get no result.
            await Navigation.PopPopupAsync(true);
        }
    }
}
