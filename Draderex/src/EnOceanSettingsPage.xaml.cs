/*
 * Runs a page that sets how a lamp's EnOcean switch behaves: enabled or disabled, operating mode 1
 * or 2, and one of five push destinations. It writes the result to the lamp's driver over
 * Bluetooth. The chosen mode and destination are kept only in the grids' background colour, where
 * "#88FFFFFF" marks the picked option: SetDefaultControlValue paints that state from an existing
 * configuration, and CheckFieldsBeforeSaving and SaveEnOceanConfiguration read it back. Saving
 * runs in a fixed order: validate, build the configuration into EnOceanConfigurationToSave_tmp,
 * send the write commands, read the driver back, then attach the configuration to the driver and
 * persist the network data. Mode 2 per-button choices are shared through App.ModeTwoConfiguration
 * and are sent button by button after the mode write.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Generic;
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Rg.Plugins.Popup.Pages;
using ZXing.Common;
using System.Threading.Tasks;

namespace Draderex
{
    public partial class EnOceanSettingsPage : ContentPage
    {
        #region IMAGE DYNAMIC SCENES BUTTONS EVENT CLICK

        /// <summary>
        /// Opens the mode 2 button setup page for the master lamp after a short press animation. A
        /// fresh page gets only the lamp and button count, while any edit or existing configuration
        /// also passes EnOceanConf so the page can start from the stored buttons.
        /// </summary>
        async void imgEditMode2_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Grows the icon to 1.3 times its size and back, 50 ms each way with a 100 ms
                // pause, as tap feedback before navigation.
                await imgEditMode2.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgEditMode2.ScaleTo(1, 50, Easing.Linear);

                // The blank setup page is used only when both flags are false. If either the page
                // is in edit mode or a configuration already exists, the existing one is passed
                // on.
                if (IsEditMode == false && IsEnOceanConfAlreadyExist == false)
                {
                    await Navigation.PushModalAsync(new EnOceanModeTwoConfigurationPage(LampMaster, NumberOfButtons));
                }
                else
                {
                    await Navigation.PushModalAsync(new EnOceanModeTwoConfigurationPage(LampMaster, EnOceanConf, NumberOfButtons, true));
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Picks the group used by the "groups" destination. With exactly one group it is chosen
        /// automatically, with several a selection popup opens, and with none only a warning is
        /// shown.
        /// </summary>
        async void imgEditGroups_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The edit icon is shown only once the groups destination is selected (see
                // SetDefaultControlValue), so taps on a hidden icon do nothing.
                if (imgEditGroups.IsVisible == true)
                {
                    await imgEditGroups.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgEditGroups.ScaleTo(1, 50, Easing.Linear);

                    // One group: the user is told there is only one, and lblGroups is filled with
                    // it directly. CheckFieldsBeforeSaving then finds a non-empty group label and
                    // lets the save go on.
                    if (App.CurrentConfiguration.GetGroupCount() == 1)
                    {
                        // Alert is non-null only while the popup push is being awaited, so a
                        // second tap in that window does not stack another alert.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtEnOceanConfigurationOnlyOneGroup, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }

                        #region SELECT AUTOMATIC DESTINATION GROUP

                        //Destinazione = gruppo; Gruppo univoco presente
                        string strIDGroups;
                        strIDGroups = App.CurrentConfiguration.GetFirstGroupId();
                        lblGroups.Text = App.CurrentConfiguration.GetGroupName(strIDGroups[0]);

                        #endregion
                    }
                    else if (App.CurrentConfiguration.GetGroupCount() > 1)
                    {
                        //Destinazione = gruppo; + gruppi presenti, apre il popup di selezione
                        DestinationDynamicSceneSelectionPopup popup = new DestinationDynamicSceneSelectionPopup(LampMaster, true, true);
                        // Passes LampMaster and two true flags to the selection popup; the chosen
                        // group is expected to end up in lblGroups, which the save step reads.
                        await Navigation.PushPopupAsync(popup);
                    }
                    else
                    {
                        // No groups at all: lblGroups stays as it was, so a groups destination
                        // with an empty label will fail validation on save.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotAvaiableGroups, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        #endregion

        #region NAVIGATION BAR EVENTS CLICK

        /// <summary>
        /// Back button. When saving is enabled it asks for confirmation through AlertChoosePopup
        /// instead of leaving, so the page is not popped here in that case.
        /// </summary>
        async void NavigationBar_btnPrevious_EventClick(object sender, System.EventArgs e)
        {
            try
            {
                // IsSaveEnabled is set true on load only when a configuration already exists
                // (SetNavBarProperty), so that is when the confirmation is shown.
                if (NavigationBar.IsSaveEnabled == true)
                {
                    if (AlertChoose == null)
                    {
                        // Pushed only when no confirmation popup is already held in AlertChoose.
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnOceanMode2NotSavedChangesMsg, AppResources.txtConfirm, AppResources.txtCancel);
                        await Navigation.PushPopupAsync(AlertChoose);
                    }
                }
                else
                {
                    // Nothing to lose, so the page is removed from the navigation stack at once.
                    await Navigation.PopAsync();
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Saves the page state to the driver and then to the local and cloud copies. Each path
        /// closes the loading popup before any result alert, so the spinner never stays on top of
        /// the message.
        /// </summary>
        async void NavigationBar_btnSave_EventClick(object sender, System.EventArgs e)
        {
            try
            {
                // The loading popup is shown first, because the Bluetooth writes below take
                // several 500–600 ms pauses.
                await OpenLoadingPopup(AppResources.txtEnOceanConfigurationSavingInProgress);

                //CHECK SE È FLAGGATO O MENO DISABLED E CHECK CAMPI DESTINATION: SE SONO TUTTI VUOTI MANDA IN FAIL IL CHECK
                if (CheckFieldsBeforeSaving() == true)
                {
                    // SaveEnOceanConfiguration both returns the built configuration and stores it
                    // in EnOceanConfigurationToSave_tmp. If it returns null, the send step writes
                    // nothing but the read-back still runs.
                    await SendCommandToSetEnOceanConfiguration(SaveEnOceanConfiguration());

                    #region READ CONFIGURATION

                    // The driver is read back after the writes, and only a successful read leads
                    // to local persistence; on failure the Bluetooth status strings are shown
                    // instead.
                    if (await ReadEnOceanConfiguration() == true)
                    {
                        // Relies on EnOceanConfigurationToSave_tmp having been filled by
                        // SaveEnOceanConfiguration in the same save, so this must stay after that
                        // call.
                        AssignEnOceanToDriver(EnOceanConfigurationToSave_tmp);

                        //AGGIORNA STRINGA CONFIGURAZIONE
                        App.CurrentConfiguration.UpdateConfigurationString();
                        // The configuration string is rebuilt first so the compressed file written
                        // here matches the updated driver data.
                        await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                        // Cloud refresh is checked only for users with cloud enabled; the network
                        // list save and refresh check below run for every user.
                        if (App.CurrentUser.CloudEnabled == true)
                        {
                            App.CurrentConfiguration.CheckForCloudRefresh();
                        }

                        App.Settings.SaveListNetworks();
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                        //CLOSE LOADING POPUP
                        await CloseLoadingPopup();

                        // Success alert; its fourth flag is true here, unlike the other alerts on
                        // this page.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtEnOceanConfigurationSavedCorrectly, false, true, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    else
                    {
                        //CLOSE LOADING POPUP
                        await CloseLoadingPopup();

                        if (Alert == null)
                        {
                            // The failure message appends the last EnOcean status, mode and
                            // destination texts held by App.Bluetooth, one per line, to help tell
                            // which part did not take.
                            Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtEnOceanConfigurationSavedFailed +
                                                                           "\r\nSTATUS: " + App.Bluetooth.strEnOceanStatus +
                                                                           "\r\nMODE: " + App.Bluetooth.strEnOceanMode +
                                                                           "\r\nDESTINATION: " + App.Bluetooth.strDestination, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    #endregion

                }
                else
                {
                    //CLOSE LOADING POPUP
                    await CloseLoadingPopup();

                    if (Alert == null)
                    {
                        // Shown when CheckFieldsBeforeSaving fails, for example when a mode or
                        // destination is missing or the groups destination has no group name.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingEnOcean, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception exc)
            {
                //CLOSE LOADING POPUP
                await CloseLoadingPopup();
            }
        }

        #endregion

        #region INIT PAGE METHODS

        /// <summary>
        /// Sets up the navigation bar: title and subtitle on, only the back and save buttons
        /// visible, and save enabled only for an existing configuration.
        /// </summary>
        void SetNavBarProperty()
        {
            try
            {
                NavigationBar.Title = AppResources.titleEnOcean;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;

                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;

                NavigationBar.IsSaveVisible = true;

                // The initial Save state also drives the back button: with save enabled, leaving
                // asks for confirmation first.
                if (IsEnOceanConfAlreadyExist == true)
                {
                    NavigationBar.IsSaveEnabled = true;
                }
                else
                {
                    NavigationBar.IsSaveEnabled = false;
                }
                //-------------------------------------------------//

                if (App.CurrentConfiguration != null)
                {
                    // The subtitle shows the current network name, or an error text when there is
                    // no current configuration.
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Reserves a bottom row of 20 units only on the iPhone X model and leaves it at 0
        /// everywhere else.
        /// </summary>
        void SetFooterGridRowHeight()
        {
            try
            {
                // Any platform whose name is not "Android" goes to the iOS model check.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    // Only App.ModelsIos.Iphone_X gets the extra height; other iOS models fall
                    // through to 0.
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                    {
                        FooterGridRow.Height = 0;
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Fills every static label from AppResources. The destination labels use the same
        /// txtPushDestination1–5 texts that are stored in the configuration's Destination field.
        /// </summary>
        void SetLabelText()
        {
            try
            {
                lblTitleOperatingModes.Text = AppResources.lblOperatingModes;

                lblTitleMode1.Text = AppResources.txtEnOceanMode1;
                lblTitleMode2.Text = AppResources.txtEnOceanMode2;

                lblTitleDestination.Text = AppResources.txtDestination;
                lblTitleLocal.Text = AppResources.txtPushDestination1;
                lblTitleLocalAndGroups.Text = AppResources.txtPushDestination2;
                lblTitleLocalAndBroadcast.Text = AppResources.txtPushDestination3;
                lblTitleGroups.Text = AppResources.txtPushDestination4;
                lblTitleBroadcast.Text = AppResources.txtPushDestination5;

                lblTitleDelayTime.Text = AppResources.txtActivation;

                lblEnableDisable.Text = AppResources.txtEnableDisable;
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Paints the controls from EnOceanConf when editing or when a configuration already
        /// exists. The switch defaults to on, and no option is highlighted for a new configuration,
        /// so validation fails until the user picks a mode and destination.
        /// </summary>
        void SetDefaultControlValue()
        {
            try
            {
                swEnableDisable.IsToggled = true;

                #region RETURNED CONFIGURATION

                // EnOceanConf is read only in this branch; for a brand new configuration it is not
                // touched.
                if ((IsEditMode == true) ||
                    (IsEnOceanConfAlreadyExist == true))
                {
                    swEnableDisable.IsToggled = EnOceanConf.IsEnabled;

                    //MODE
                    if (EnOceanConf.Mode == 1)
                    {
                        // The "#88FFFFFF" background is the selection marker itself; save and
                        // validation compare against this exact colour, so changing it here means
                        // changing it everywhere.
                        GridMode1.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgMode1.Source = "check.png";
                    }
                    else
                    {
                        // Any stored mode other than 1 is shown as mode 2, and the mode 2 edit
                        // icon is made visible.
                        GridMode2.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgMode2.Source = "check.png";
                        imgEditMode2.IsVisible = true;
                    }

                    //DESTINATION
                    if (EnOceanConf.Destination.Contains(AppResources.txtPushDestination2) == true)
                    {
                        // The combined destinations 2 and 3 are tested before the plain local
                        // destination 1. Since Contains is used, a Destination holding both texts
                        // is shown as the combined option.
                        GridLocalAndGroups.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgLocalAndGroups.Source = "check.png";
                    }
                    else if (EnOceanConf.Destination.Contains(AppResources.txtPushDestination3) == true)
                    {
                        GridLocalAndBroadcast.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgLocalAndBroadcast.Source = "check.png";
                    }
                    else if (EnOceanConf.Destination.Contains(AppResources.txtPushDestination1) == true)
                    {
                        GridLocal.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgLocal.Source = "check.png";
                    }
                    else if (EnOceanConf.Destination.Contains(AppResources.txtPushDestination4) == true)
                    {
                        GridGroups.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgGroups.Source = "check.png";
                        lblGroups.IsVisible = true;
                        // Groups destinations are stored as "txtPushDestination4|group name" (see
                        // SaveEnOceanConfiguration), so part [1] after splitting on '|' is the
                        // group name, e.g. "Groups|Hall" gives "Hall".
                        lblGroups.Text = EnOceanConf.Destination.Split('|')[1];
                        imgEditGroups.IsVisible = true;
                    }
                    else if (EnOceanConf.Destination.Contains(AppResources.txtPushDestination5) == true)
                    {
                        GridBroadcast.BackgroundColor = Color.FromHex("#88FFFFFF");
                        imgBroadcast.Source = "check.png";
                    }
                }
                #endregion
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Greys out (opacity 0.5) and disables every mode and destination grid and both section
        /// titles when the switch is off, and restores them when it is on. The current highlights
        /// are kept either way.
        /// </summary>
        void SetControlsBasedOnSwitch()
        {
            try
            {
                // Only the switch state matters here; the chosen options are not changed, so
                // turning the switch back on brings back the earlier picks.
                if (swEnableDisable.IsToggled == false)
                {
                    GridMode1.IsEnabled = false;
                    GridMode1.Opacity = 0.5;

                    GridMode2.IsEnabled = false;
                    GridMode2.Opacity = 0.5;

                    lblTitleOperatingModes.IsEnabled = false;
                    lblTitleOperatingModes.Opacity = 0.5;

                    GridLocal.IsEnabled = false;
                    GridLocal.Opacity = 0.5;

                    GridLocalAndGroups.IsEnabled = false;
                    GridLocalAndGroups.Opacity = 0.5;

                    GridLocalAndBroadcast.IsEnabled = false;
                    GridLocalAndBroadcast.Opacity = 0.5;

                    GridGroups.IsEnabled = false;
                    GridGroups.Opacity = 0.5;

                    GridBroadcast.IsEnabled = false;
                    GridBroadcast.Opacity = 0.5;

                    lblTitleDestination.IsEnabled = false;
                    lblTitleDestination.Opacity = 0.5;
                }
                else
                {
                    GridMode1.IsEnabled = true;
                    GridMode1.Opacity = 1;

                    GridMode2.IsEnabled = true;
                    GridMode2.Opacity = 1;

                    lblTitleOperatingModes.IsEnabled = true;
                    lblTitleOperatingModes.Opacity = 1;

                    GridLocal.IsEnabled = true;
                    GridLocal.Opacity = 1;

                    GridLocalAndGroups.IsEnabled = true;
                    GridLocalAndGroups.Opacity = 1;

                    GridLocalAndBroadcast.IsEnabled = true;
                    GridLocalAndBroadcast.Opacity = 1;

                    GridGroups.IsEnabled = true;
                    GridGroups.Opacity = 1;

                    GridBroadcast.IsEnabled = true;
                    GridBroadcast.Opacity = 1;

                    lblTitleDestination.IsEnabled = true;
                    lblTitleDestination.Opacity = 1;
                }
            }
            catch (Exception e)
            {

            }
        }

        #endregion

        #region FUNCTION RELATED TO SAVE AND COMPARED DRIVER CONFIGURATION METHODS

        /// <summary>
        /// Returns true when the page can be saved. A disabled switch always passes; an enabled one
        /// needs a highlighted mode and a highlighted destination, and the groups destination also
        /// needs a non-empty lblGroups.
        /// </summary>
        bool CheckFieldsBeforeSaving()
        {
            try
            {
                // Disabled configurations need no mode or destination, because the send step then
                // writes only the off command.
                if (swEnableDisable.IsToggled == true)
                {
                    // Either mode grid may carry the marker; which one is picked is decided later
                    // in SaveEnOceanConfiguration.
                    if (GridMode1.BackgroundColor == Color.FromHex("#88FFFFFF") || GridMode2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if (GridLocal.BackgroundColor == Color.FromHex("#88FFFFFF"))
                        {
                            return true;
                        }
                        else if (GridLocalAndGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                        {
                            return true;
                        }
                        else if (GridLocalAndBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                        {
                            return true;
                        }
                        else
                        {
                            // Example: enabled, mode 2 chosen, groups highlighted but lblGroups is
                            // "" → this inner check fails and the method returns false.
                            if (GridGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                            {
                                if (lblGroups.Text != null && lblGroups.Text != "")
                                {
                                    return true;
                                }
                            }
                            else if (GridBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                            {
                                return true;
                            }
                            // Reached when no destination is highlighted, or when groups is
                            // highlighted without a group name.
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //Ho flaggato disabled
                    return true;
                }
            }
            catch (Exception exc)
            {
                // Any exception while reading the controls counts as a failed check, which leads
                // to the "error saving" alert.
                return false;
            }
        }

        #endregion

        #region SAVING LOGIC

        /// <summary>
        /// Builds the configuration to write from the page state and stores it in
        /// EnOceanConfigurationToSave_tmp for AssignEnOceanToDriver. On any exception it returns
        /// null.
        /// </summary>
        EnOceanConfiguration SaveEnOceanConfiguration()
        {
            try
            {
                // New setup: a fresh configuration plus one EnOcean entry holding the key, name
                // and button count, added to its list at the end of this method.
                if (IsEditMode == false)
                {
                    //CONFIGURATION
                    EnOceanConfigurationToSave_tmp = new EnOceanConfiguration();

                    //ENOCEAN
                    EnOceanToSave_tmp = new EnOcean();
                    // strConfigurationKey, strEnOceanName and NumberOfButtons come from the page's
                    // own fields and are copied unchanged.
                    EnOceanToSave_tmp.ConfigurationKey = strConfigurationKey;
                    EnOceanToSave_tmp.EnOceanName = strEnOceanName;
                    EnOceanToSave_tmp.NumberOfButtonsOnEnOcean = NumberOfButtons;

                    //GET ID ENOCEAN AVAIABLE
                    foreach (LampDetails singleLampInNetwork in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails singleDriver in singleLampInNetwork.ListLampDrivers)
                        {
                            if (singleDriver.BllSName == LampMaster.ListLampDrivers[0].BllSName)
                            {
                                // Runs once for each driver in the network whose BllSName equals
                                // the master's first driver, each time setting the same free id
                                // from GetAvailableIDEnOcean. If that id string is empty,
                                // Convert.ToInt32 throws and the method returns null.
                                EnOceanToSave_tmp.IDEnOcean = Convert.ToInt32(GetAvailableIDEnOcean());
                            }
                        }
                    }
                }
                else
                {
                    //CONFIGURATION
                    EnOceanConfigurationToSave_tmp = new EnOceanConfiguration();
                    // Edit mode builds on the stored EnOceanConf; its EnOcean list is kept as is
                    // and no new entry is added.
                    EnOceanConfigurationToSave_tmp = EnOceanConf;

                    //ENOCEAN
                    // The stored buttons stand only when none were chosen in the mode 2 page.
                    if (App.ModeTwoConfiguration == null)
                        App.ModeTwoConfiguration = EnOceanConf.ButtonsConfig;
                }

                //GENERAL
                EnOceanConfigurationToSave_tmp.IsEnabled = swEnableDisable.IsToggled;
                // Colour string stored with the configuration: "#2AB200" when enabled, "Red" when
                // disabled.
                if (swEnableDisable.IsToggled == true)
                {
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "#2AB200";
                }
                else
                {
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "Red";
                }

                // Mode follows the highlighted grid. If neither grid is highlighted (possible only
                // when disabled), Mode keeps its earlier value.
                if (GridMode1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Mode = 1;
                }
                else if (GridMode2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Mode = 2;

                    // Buttons are replaced only when a mode 2 setup is available; otherwise
                    // ButtonsConfig keeps whatever the configuration already held.
                    if (App.ModeTwoConfiguration != null)
                    {
                        EnOceanConfigurationToSave_tmp.ButtonsConfig = App.ModeTwoConfiguration;
                    }
                }

                // Destination follows the highlighted grid in the same order used elsewhere. With
                // no grid highlighted the field is left as it was.
                if (GridLocal.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Destination = AppResources.txtPushDestination1;
                }
                else if (GridLocalAndGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Destination = AppResources.txtPushDestination2;
                }
                else if (GridLocalAndBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Destination = AppResources.txtPushDestination3;
                }
                else if (GridGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    // Stored as "<groups text>|<group name>", the form SetDefaultControlValue
                    // splits back apart on '|'.
                    EnOceanConfigurationToSave_tmp.Destination = AppResources.txtPushDestination4 + "|" + lblGroups.Text;
                }
                else if (GridBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    EnOceanConfigurationToSave_tmp.Destination = AppResources.txtPushDestination5;
                }

                //LAMP ID MASTER
                EnOceanConfigurationToSave_tmp.MasterSname = LampMaster.LampName;

                //ADD TO ENOCEAN LIST
                if (IsEditMode == false)
                {
                    // Only a new setup adds its EnOcean entry, so saving an edit never duplicates
                    // the entry.
                    EnOceanConfigurationToSave_tmp.EnOceanList.Add(EnOceanToSave_tmp);
                }

                return EnOceanConfigurationToSave_tmp;
            }
            catch (Exception exc)
            {
                // A null result makes SendCommandToSetEnOceanConfiguration write nothing.
                return null;
            }
        }

        /// <summary>
        /// Chooses a free EnOcean id in the range 1–3 from the ids already on the master's first
        /// driver, returned as a string.
        /// </summary>
        string GetAvailableIDEnOcean()
        {
            try
            {
                string IdAvailable = "";

                // Two ids in use: their digits are joined in list order and the missing third is
                // returned, e.g. ids 1 and 3 give "13" → "2", and 3 then 2 give "32" → "1".
                if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 2)
                {
                    foreach (EnOcean singleEnOcean in LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList)
                    {
                        // Caps the joined string at two characters, so only the first two ids are
                        // taken.
                        if (IdAvailable.Length < 2)
                        {
                            IdAvailable = IdAvailable + singleEnOcean.IDEnOcean;
                        }
                    }

                    switch (IdAvailable)
                    {
                        case "12":
                            IdAvailable = "3";
                            break;
                        case "21":
                            IdAvailable = "3";
                            break;
                        case "13":
                            IdAvailable = "2";
                            break;
                        case "31":
                            IdAvailable = "2";
                            break;
                        case "23":
                            IdAvailable = "1";
                            break;
                        case "32":
                            IdAvailable = "1";
                            break;
                    }
                }
                else if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 1)
                {
                    // One id in use: the next one in the cycle 1→2→3→1 is returned, e.g. an
                    // existing 3 gives "1".
                    switch (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList[0].IDEnOcean)
                    {
                        case 1:
                            IdAvailable = "2";
                            break;
                        case 2:
                            IdAvailable = "3";
                            break;
                        case 3:
                            IdAvailable = "1";
                            break;
                    }
                }
                else
                {
                    // Any other count, including zero, yields "1".
                    IdAvailable = "1";
                }

                return IdAvailable;
            }
            catch (Exception exc)
            {
                // An empty string signals failure; the caller's Convert.ToInt32 then throws inside
                // its own try block.
                return "";
            }
        }

        #endregion

        #region SEND COMMAND METHODS

        /// <summary>
        /// Writes the configuration to the driver when a device is connected and its name equals
        /// the master's first driver BllSName; otherwise nothing is sent. Each write is "SMS LN"
        /// plus the device address from FindAddrDevice plus a register string, with pauses between
        /// writes.
        /// </summary>
        async Task SendCommandToSetEnOceanConfiguration(EnOceanConfiguration EnOceanConfiguration)
        {
            try
            {
                if (EnOceanConfiguration != null)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        // Guards against writing to a different connected device than the lamp
                        // this page is editing.
                        if (App.Bluetooth.ConnectedDevice.Name == LampMaster.ListLampDrivers[0].BllSName)
                        {
                            // Enabled: three writes follow in order (on, mode, destination), each
                            // followed by a 600 ms pause. Disabled: only the off write is sent.
                            if (EnOceanConfiguration.IsEnabled == true)
                            {
                                //DRIVER ON
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64000001", true);
                                // Pause before the next write; the same 600 ms gap separates each
                                // step of this sequence.
                                await Task.Delay(600);

                                //MODE
                                if (EnOceanConfiguration.Mode == 1)
                                {
                                    // The mode write ends in 1 or 2 to match Mode; a value other
                                    // than 1 is sent as mode 2.
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64100001", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64100002", true);

                                    // After the mode 2 write, the per-button commands are sent
                                    // right away, before the destination write.
                                    if (App.ModeTwoConfiguration != null)
                                    {
                                        await SendCommandToSetModeTwo(App.ModeTwoConfiguration);
                                    }
                                }
                                // Pause between the mode (and any button) writes and the
                                // destination write.
                                await Task.Delay(600);

                                //DESTINATION
                                if (EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination2) == true)
                                {
                                    // Destination write ends in 1–5, matching
                                    // txtPushDestination1–5. The combined options are checked
                                    // before the plain local one for the same Contains reason as
                                    // in SetDefaultControlValue.
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI12400002", true);
                                }
                                else if (EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination3) == true)
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI12400003", true);
                                }
                                else if (EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination4) == true)
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI12400004", true);
                                }
                                else if (EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination5) == true)
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI12400005", true);
                                }
                                else if (EnOceanConfiguration.Destination.Contains(AppResources.txtPushDestination1) == true)
                                {
                                    // Plain local destination, tested last so that a combined
                                    // destination text does not pick it.
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI12400001", true);
                                }
                                //---------------------------------------------

                                await Task.Delay(600);
                            }
                            else
                            {
                                //DRIVER OFF
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64000000", true);
                                await Task.Delay(600);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Sends the four button setups in order, with 500 ms between them, all taken from the same
        /// ModeTwo object.
        /// </summary>
        async Task SendCommandToSetModeTwo(EnOceanModeTwoConfiguration ModeTwo)
        {
            try
            {
                //BUTTON 1
                await SendCommandToSetButton1ModeTwo(ModeTwo);
                // Gap so the next button's commands do not follow the previous write too closely.
                await Task.Delay(500);

                //BUTTON 2
                await SendCommandToSetButton2ModeTwo(ModeTwo);
                await Task.Delay(500);

                //BUTTON 3
                await SendCommandToSetButton3ModeTwo(ModeTwo);
                await Task.Delay(500);

                //BUTTON 4
                await SendCommandToSetButton4ModeTwo(ModeTwo);
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Writes button 1's action based on which option text its stored string contains: off,
        /// scene, or timed on. A string matching none of these sends nothing.
        /// </summary>
        async Task SendCommandToSetButton1ModeTwo(EnOceanModeTwoConfiguration ModeTwo)
        {
            try
            {
                // Off sends a fixed value for this button's register.
                if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption1) == true)
                {
                    //OFF
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200255", true);
                }
                else if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption2) == true)
                {
                    //SCENE
                    string[] splittedString = ModeTwo.Button1.Split('|');
                    // Scene id defaults to 0 when the string has no name after '|' or the name is
                    // empty.
                    int IDScena = 0;
                    if (splittedString.Length > 1)
                    {
                        if (splittedString[1] != "")
                        {
                            IDScena = GetSceneIdFromName(splittedString[1]);
                        }
                    }
                    // The scene id is padded to five digits, e.g. id 12 → "00012", giving a
                    // register string ending "WI64200012".
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI642" + IDScena.ToString("D5"), true);
                }
                else if (ModeTwo.Button1.Contains(AppResources.txtEnOceanMode2ConfigOption3) == true)
                {
                    //TIMED ON OPTION
                    string[] splittedString = ModeTwo.Button1.Split('|');
                    if (splittedString.Length > 1)
                    {
                        if (splittedString[1] != "")
                        {
                            // Timed on with the first option: the time comes after ':' in part
                            // [1]. The last 8 characters are removed, the rest is trimmed and
                            // parsed, e.g. " 45" followed by eight trailing characters gives 45. A
                            // part shorter than 8 characters makes Remove throw, and nothing more
                            // is sent for this button.
                            if (splittedString[1].Contains(AppResources.txtEnOceanTimedONOpt1) == true)
                            {
                                string[] splittedStringTime = splittedString[1].Split(':');
                                if (splittedStringTime.Length > 1)
                                {
                                    if (splittedStringTime[1] != "")
                                    {
                                        int time;
                                        // If parsing fails, or the time text is missing or empty,
                                        // the no-time value ending "254" is sent instead.
                                        if (int.TryParse(splittedStringTime[1].Remove(splittedStringTime[1].Length - 8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200253", true);
                                            await Task.Delay(500);
                                            // The timed mode is set first, then after 500 ms the
                                            // time is written, padded to five digits, e.g. 45 →
                                            // "WI55100045".
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI551" + time.ToString("D5"), true);
                                        }
                                        else
                                        {
                                            //ON TIMED ON NO TIME
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200254", true);
                                        }
                                    }
                                    else
                                    {
                                        //ON TIMED ON NO TIME
                                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200254", true);
                                    }
                                }
                                else
                                {
                                    //ON TIMED ON NO TIME
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200254", true);
                                }
                            }
                            else if (splittedString[1].Contains(AppResources.txtEnOceanTimedONOpt2) == true)
                            {
                                //ON TIMED WITH RESET
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64200254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }

        /// <summary>
        /// Same logic as button 1, but using button 2's register string "WI643"; the timed-on value
        /// write "WI551" is the same for both buttons.
        /// </summary>
        async Task SendCommandToSetButton2ModeTwo(EnOceanModeTwoConfiguration ModeTwo)
        {
            try
            {
                if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption1) == true)
                {
                    //OFF
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300255", true);
                }
                else if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption2) == true)
                {
                    //SCENE
                    string[] splittedString = ModeTwo.Button2.Split('|');
                    int IDScena = 0;
                    if (splittedString.Length > 1)
                    {
                        if (splittedString[1] != "")
                        {
                            IDScena = GetSceneIdFromName(splittedString[1]);
                        }
                    }
                    // Scene id padded to five digits after "WI643", e.g. id 7 → "WI64300007"; 0 is
                    // sent when no scene name is present.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI643" + IDScena.ToString("D5"), true);
                }
                else if (ModeTwo.Button2.Contains(AppResources.txtEnOceanMode2ConfigOption3) == true)
                {
                    //TIMED ON OPTION
                    string[] splittedString = ModeTwo.Button2.Split('|');
                    if (splittedString.Length > 1)
                    {
                        if (splittedString[1] != "")
                        {
                            if (splittedString[1].Contains(AppResources.txtEnOceanTimedONOpt1) == true)
                            {
                                string[] splittedStringTime = splittedString[1].Split(':');
                                if (splittedStringTime.Length > 1)
                                {
                                    if (splittedStringTime[1] != "")
                                    {
                                        int time;
                                        // Same parsing as button 1: the last 8 characters are
                                        // dropped before trimming and parsing, and a failed parse
                                        // sends the no-time value ending "254".
                                        if (int.TryParse(splittedStringTime[1].Remove(splittedStringTime[1].Length - 8).Trim(), out time))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300253", true);
                                            await Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI551" + time.ToString("D5"), true);
                                        }
                                        else
                                        {
                                            //ON TIMED ON NO TIME
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300254", true);
                                        }
                                    }
                                    else
                                    {
                                        //ON TIMED ON NO TIME
                                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300254", true);
                                    }
                                }
                                else
                                {
                                    //ON TIMED ON NO TIME
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300254", true);
                                }
                            }
                            else if (splittedString[1].Contains(AppResources.txtEnOceanTimedONOpt2) == true)
                            {
                                //ON TIMED WITH RESET
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI64300254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception exc)
            {

            }
        }
        #endregion       
    }
}
