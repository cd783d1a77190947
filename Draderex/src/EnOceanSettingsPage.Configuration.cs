/*
 * Pushes EnOcean push-button settings for the page's master lamp driver to the device over
 * App.Bluetooth, reads them back to confirm them, and stores the result on the matching driver in
 * the current configuration. Button texts chosen in the UI become five-digit values. The send
 * methods put these values into "SMS LN…WI…" command strings addressed through FindAddrDevice,
 * while GetButtonsStatusValue builds the same values so ReadEnOceanConfiguration can compare them
 * with what the device reports. Both paths use GetSceneIdFromName to turn a scene name back into
 * its id. Mode-two verification reads App.ModeTwoConfiguration, which SetModeTwo fills from
 * EnOceanConf, and it compares the destination against EnOceanConfigurationToSave_tmp. Most
 * methods catch and discard exceptions and return a default such as false, 0, "" or "0000".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    public partial class EnOceanSettingsPage : ContentPage
    {
        /// <summary>
        /// Sends the device command for button 3, chosen by which option text ModeTwo.Button3
        /// contains. Options are tested in the order 1, 2, 3, so a text containing more than one
        /// option text takes the first match, and a text matching none sends nothing. Every command
        /// is addressed to the master driver's address from FindAddrDevice, which is "0000" when no
        /// driver matches. Any exception, such as an empty ListLampDrivers, is swallowed, so the
        /// caller cannot tell whether anything was sent.
        /// </summary>
        private async Task SendCommandToSetButton3ModeTwo(EnOceanModeTwoConfiguration ModeTwo)
        {
            try
            {
                if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption1))
                {
                    // Concatenation gives "WI64400255": the 644 prefix followed by the five-digit
                    // value 00255, the same value GetButtonsStatusValue expects back for option 1.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "255", true);
                }
                else if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    // The scene name is the text after the first '|'. With no '|' or nothing after
                    // it, the id stays 0 and is sent as 00000.
                    int nSceneSelected = 0; string[] split = ModeTwo.Button3.Split('|');
                    if (split.Length > 1)
                    {
                        if (split[1] != "")
                        {
                            nSceneSelected = GetSceneIdFromName(split[1]);
                        }
                    }
                    // D5 pads the id to five digits, so scene 7 gives "WI" + "644" + "00007" =
                    // "WI64400007", the same eight-digit layout as the fixed-value commands.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 644 + nSceneSelected.ToString("D5"), true);
                }
                else if (ModeTwo.Button3.Contains(AppResources.txtEnOceanMode2ConfigOption3))
                {
                    // For the timed option, the part after '|' picks the sub-option. When that
                    // part is missing, empty, or contains neither timed text, nothing is sent.
                    string[] split = ModeTwo.Button3.Split('|');
                    if (split.Length > 1)
                    {
                        if (split[1] != "")
                        {
                            if (split[1].Contains(AppResources.txtEnOceanTimedONOpt1))
                            {
                                // The duration is taken from the text after the first ':' in that
                                // part.
                                string[] split_time = split[1].Split(':');
                                if (split_time.Length > 1)
                                {
                                    if (split_time[1] != "")
                                    {
                                        int nAutoOff_fromName = 0;
                                        // Remove drops the last eight characters and Trim strips
                                        // spaces, so " 30" followed by eight more characters
                                        // parses as 30. A time text shorter than eight characters
                                        // makes Remove throw, and the catch ends the method with
                                        // nothing sent.
                                        if (int.TryParse(split_time[1].Remove(split_time[1].Length - 8).Trim(), out nAutoOff_fromName))
                                        {
                                            // Two commands are needed on success: the button value
                                            // 00253 first, then the duration.
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "253", true);
                                            // Spaces the two commands half a second apart before
                                            // the duration is written.
                                            await Task.Delay(500);
                                            // The duration goes out under the 551 prefix in both
                                            // button methods; a parsed 30 gives "WI55100030".
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 551 + nAutoOff_fromName.ToString("D5"), true);
                                        }
                                        else
                                        {
                                            // An unparsable duration falls back to the same 00254
                                            // value that the second timed sub-option sends, as do
                                            // a missing or empty time part.
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "254", true);
                                        }
                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "254", true);
                                    }
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "254", true);
                                }
                            }
                            else if (split[1].Contains(AppResources.txtEnOceanTimedONOpt2))
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64400 + "254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Uses the same branching as the button 3 method but reads ModeTwo.Button4 and uses the
        /// 645 / 64500 prefix; the timed duration still goes under 551. Any change to the parsing
        /// in either method has to be mirrored in the other and in GetButtonsStatusValue, which
        /// builds the values the device is expected to report back.
        /// </summary>
        private async Task SendCommandToSetButton4ModeTwo(EnOceanModeTwoConfiguration ModeTwo)
        {
            try
            {
                if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption1))
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "255", true);
                }
                else if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    int nSceneSelected = 0; string[] split = ModeTwo.Button4.Split('|');
                    if (split.Length > 1)
                    {
                        if (split[1] != "")
                        {
                            nSceneSelected = GetSceneIdFromName(split[1]);
                        }
                    }
                    // Scene 2 gives "WI64500002".
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 645 + nSceneSelected.ToString("D5"), true);
                }
                else if (ModeTwo.Button4.Contains(AppResources.txtEnOceanMode2ConfigOption3))
                {
                    string[] split = ModeTwo.Button4.Split('|');
                    if (split.Length > 1)
                    {
                        if (split[1] != "")
                        {
                            if (split[1].Contains(AppResources.txtEnOceanTimedONOpt1))
                            {
                                string[] split_time = split[1].Split(':');
                                if (split_time.Length > 1)
                                {
                                    if (split_time[1] != "")
                                    {
                                        int nAutoOff_fromName = 0;
                                        // Uses the same eight-character trim as button 3, so a
                                        // shorter time text throws and ends the method without
                                        // sending.
                                        if (int.TryParse(split_time[1].Remove(split_time[1].Length - 8).Trim(), out nAutoOff_fromName))
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "253", true);
                                            await Task.Delay(500);
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 551 + nAutoOff_fromName.ToString("D5"), true);
                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "254", true);
                                        }
                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "254", true);
                                    }
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "254", true);
                                }
                            }
                            else if (split[1].Contains(AppResources.txtEnOceanTimedONOpt2))
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(LampMaster.ListLampDrivers[0].BllSName) + "WI" + 64500 + "254", true);
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { };
        }

        /// <summary>
        /// Reads the EnOcean settings back from the master driver and returns true only when they
        /// match what was meant to be saved. It checks the enabled status against
        /// EnOceanConfigurationToSave_tmp, then the mode. In mode 1 it then checks the destination;
        /// in any other mode it checks the four button values and then the destination. Empty or
        /// null fields, a failed read, a mismatch or any exception give false.
        /// </summary>
        private async Task<bool> ReadEnOceanConfiguration()
        {
            try
            {
                // GetEnOceanConfiguration fills the strEnOcean* fields on App.Bluetooth that the
                // checks below read; if it reports failure, nothing is compared.
                if (await App.Bluetooth.GetEnOceanConfiguration(LampMaster.ListLampDrivers[0].BllAddress))
                {
                    if (App.Bluetooth.strEnOceanStatus != null && App.Bluetooth.strEnOceanStatus != "")
                    {
                        // GetStatusValue turns the reported status into a bool, so "1" matches an
                        // enabled configuration and any other text matches a disabled one.
                        if (GetStatusValue(App.Bluetooth.strEnOceanStatus) == EnOceanConfigurationToSave_tmp.IsEnabled)
                        {
                            if (EnOceanConfigurationToSave_tmp.IsEnabled)
                            {
                                if (App.Bluetooth.strEnOceanMode != null && App.Bluetooth.strEnOceanMode != "")
                                {
                                    // Convert.ToInt32 throws on non-numeric mode text, and the
                                    // catch turns that into false.
                                    if (Convert.ToInt32(App.Bluetooth.strEnOceanMode) == EnOceanConfigurationToSave_tmp.Mode)
                                    {
                                        if (Convert.ToInt32(App.Bluetooth.strEnOceanMode) == 1)
                                        {
                                            if (App.Bluetooth.strEnOceanDestination != null && App.Bluetooth.strEnOceanDestination != "")
                                            {
                                                if (Convert.ToInt32(App.Bluetooth.strEnOceanDestination) == GetDestinationValue(EnOceanConfigurationToSave_tmp.Destination))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Modes other than 1 need a second read, which fills
                                            // strEnOceanButton1Status to strEnOceanButton4Status.
                                            if (await App.Bluetooth.GetEnOceanButtonsStatus(LampMaster.ListLampDrivers[0].BllAddress))
                                            {
                                                // The expected button values come from
                                                // App.ModeTwoConfiguration, not from
                                                // EnOceanConfigurationToSave_tmp, so it must be set,
                                                // for example by SetModeTwo, before this runs. When
                                                // it is null, the method falls through to false.
                                                if (App.ModeTwoConfiguration != null)
                                                {
                                                    if (App.Bluetooth.strEnOceanButton1Status != null && App.Bluetooth.strEnOceanButton1Status != "")
                                                    {
                                                        // Each reported value is compared as text with the
                                                        // five-digit string GetButtonsStatusValue builds, so
                                                        // "00007" matches scene 7 but "7" would not.
                                                        if (App.Bluetooth.strEnOceanButton1Status == GetButtonsStatusValue(App.ModeTwoConfiguration.Button1))
                                                        {
                                                            if (App.Bluetooth.strEnOceanButton2Status != null && App.Bluetooth.strEnOceanButton2Status != "")
                                                            {
                                                                if (App.Bluetooth.strEnOceanButton2Status == GetButtonsStatusValue(App.ModeTwoConfiguration.Button2))
                                                                {
                                                                    if (App.Bluetooth.strEnOceanButton3Status != null && App.Bluetooth.strEnOceanButton3Status != "")
                                                                    {
                                                                        if (App.Bluetooth.strEnOceanButton3Status == GetButtonsStatusValue(App.ModeTwoConfiguration.Button3))
                                                                        {
                                                                            if (App.Bluetooth.strEnOceanButton4Status != null && App.Bluetooth.strEnOceanButton4Status != "")
                                                                            {
                                                                                if (App.Bluetooth.strEnOceanButton4Status == GetButtonsStatusValue(App.ModeTwoConfiguration.Button4))
                                                                                {
                                                                                    if (App.Bluetooth.strEnOceanDestination != null && App.Bluetooth.strEnOceanDestination != "")
                                                                                    {
                                                                                        if (Convert.ToInt32(App.Bluetooth.strEnOceanDestination) == GetDestinationValue(EnOceanConfigurationToSave_tmp.Destination))
                                                                                        {
                                                                                            return true;
                                                                                        }
                                                                                        else
                                                                                        {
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
                                                            return false;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        return false;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                            }
                            else
                            {
                                // The device reports disabled and disabled was intended, so mode,
                                // destination and buttons are not checked.
                                return true;
                            }
                        }
                    }
                }
                // Reached when the read fails, the status is empty or differs, the mode text is
                // empty, a mode 1 destination is empty or differs, or App.ModeTwoConfiguration is
                // null.
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Finds the network address of the driver whose short name matches SName by searching
        /// every driver of every lamp in the current network. Names are compared from the ninth
        /// character on, so the first eight characters are ignored. A name shorter than eight
        /// characters makes Substring throw, and that case and the no-match case both return
        /// "0000". If two drivers share the same tail, the first one found wins.
        /// </summary>
        private string FindAddrDevice(string SName)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails driver in l.ListLampDrivers)
                    {
                        if (SName.Substring(8) == driver.BllSName.Substring(8))
                        {
                            return driver.BllAddress;
                        }
                    }
                }
                return "0000";
            }
            catch (Exception ex)
            {
                return "0000";
            }
        }

        /// <summary>
        /// Maps the chosen destination text to its number from 1 to 5 by substring test, returning
        /// 0 for null or for text that matches none. Destination 1 is tested last, so if its text
        /// also occurs inside another destination's text, that other destination wins.
        /// ReadEnOceanConfiguration compares this number with the destination the device reports.
        /// </summary>
        private int GetDestinationValue(string strDestination)
        {
            try
            {
                if (strDestination.Contains(AppResources.txtPushDestination2))
                {
                    return 2;
                }
                else if (strDestination.Contains(AppResources.txtPushDestination3))
                {
                    return 3;
                }
                else if (strDestination.Contains(AppResources.txtPushDestination4))
                {
                    return 4;
                }
                else if (strDestination.Contains(AppResources.txtPushDestination5))
                {
                    return 5;
                }
                else if (strDestination.Contains(AppResources.txtPushDestination1))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns true only for text that converts to the integer 1. "0", any other number, and
        /// null (which Convert.ToInt32 turns into 0) give false, and text that does not parse
        /// throws and also gives false.
        /// </summary>
        private bool GetStatusValue(string strStatus)
        {
            try
            {
                if (Convert.ToInt32(strStatus) == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Stores the saved configuration on every driver in the network whose short name equals
        /// the master driver's, compared in full here, unlike in FindAddrDevice. In edit mode, or
        /// when a configuration already exists, the fields are copied onto the driver's existing
        /// EnOceansConfiguration, which therefore must not be null. Otherwise EnOceanToSave is
        /// assigned to the driver directly. Exceptions are swallowed, so a failure part-way leaves
        /// earlier drivers changed and later ones untouched.
        /// </summary>
        private void AssignEnOceanToDriver(EnOceanConfiguration EnOceanToSave)
        {
            try
            {
                foreach (LampDetails l in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails d in l.ListLampDrivers)
                    {
                        if (d.BllSName == LampMaster.ListLampDrivers[0].BllSName)
                        {
                            if (IsEditMode || IsEnOceanConfAlreadyExist)
                            {
                                d.EnOceansConfiguration.BackgroundColor = EnOceanToSave.BackgroundColor;
                                d.EnOceansConfiguration.ButtonsConfig = EnOceanToSave.ButtonsConfig;
                                d.EnOceansConfiguration.Destination = EnOceanToSave.Destination;
                                d.EnOceansConfiguration.IsEnabled = EnOceanToSave.IsEnabled;
                                d.EnOceansConfiguration.MasterSname = EnOceanToSave.MasterSname;
                                d.EnOceansConfiguration.Mode = EnOceanToSave.Mode;
                                d.EnOceansConfiguration.NumberOfEnOcean = EnOceanToSave.NumberOfEnOcean;
                                // When a configuration already exists, the first entry of the new
                                // list is appended to the driver's list rather than replacing it,
                                // so EnOceanToSave.EnOceanList must then hold at least one entry.
                                if (IsEnOceanConfAlreadyExist)
                                {
                                    d.EnOceansConfiguration.EnOceanList.Add(EnOceanToSave.EnOceanList[0]);
                                }
                                // Leaves only this lamp's driver loop; the search continues with
                                // the next lamp.
                                break;
                            }
                            else
                            {
                                d.EnOceansConfiguration = EnOceanToSave;
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
        }

        private void AddEnOceanConfKeyToList(string strKey)
        {
        }

        /// <summary>
        /// Shows the loading popup only when LoadingPopup is null, so repeated calls do not stack
        /// popups. strText is passed to the popup along with the please-wait text, and the two
        /// branches differ only in that argument.
        /// </summary>
        private async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                if (LoadingPopup == null)
                {
                    if (strText != "")
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText, false);
                    }
                    else
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "", false);
                    }
                    await this.Navigation.PushPopupAsync(LoadingPopup, true);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Pops the top popup only when LoadingPopup is set, then clears the field so the next
        /// OpenLoadingPopup can show a new one. If the pop throws, the field stays set and later
        /// calls to OpenLoadingPopup show nothing.
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                if (LoadingPopup != null)
                {
                    await this.Navigation.PopPopupAsync(true);
                    LoadingPopup = null;
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Turns a scene name back into its id from 1 to 10, or 0 when no name matches or an
        /// exception occurs. For each id the default name is the static-scene text plus the number.
        /// That name is replaced by the shared name when every lamp in the network has a scene with
        /// that id on its first driver and all of them use the same name. For example, if every
        /// lamp's first driver has scene 4 named "Kitchen", "Kitchen" returns 4; if one lamp lacks
        /// scene 4 or names it differently, only the default name for 4 matches.
        /// </summary>
        private int GetSceneIdFromName(String SceneSelected)
        {
            try
            {
                int nNumberOfScenes = 10;
                string strScene = "";
                for (int i = 1; i <= nNumberOfScenes; i++)
                {
                    // Cases 1 to 3 build the same text as the default case, so every id gets the
                    // static-scene text, a space and the number.
                    switch (i)
                    {
                        case 1:
                            strScene = AppResources.txtStaticScene + " 1";
                            break;
                        case 2:
                            strScene = AppResources.txtStaticScene + " 2";
                            break;
                        case 3:
                            strScene = AppResources.txtStaticScene + " 3";
                            break;
                        default:
                            strScene = AppResources.txtStaticScene + " " + i.ToString();
                            break;
                    }
                    //check if the scene is common for all (between all sources)
                    string txtScene = "";
                    bool bIsCommonForAll = true; int j;
                    bool bIsAlreadyFound = false;
                    // Only the first driver of each lamp is consulted; a lamp with no drivers
                    // throws, and the method returns 0.
                    foreach (LampDetails l in App.CurrentConfiguration.GetLampsInNetwork())
                    {
                        bIsAlreadyFound = false;
                        for (j = 0; j < l.ListLampDrivers[0].ListDriverScenes.Count; j++)
                        {
                            if (l.ListLampDrivers[0].ListDriverScenes[j].BllIdScene == i)
                            {
                                bIsAlreadyFound = true;
                                if (txtScene == "")
                                {
                                    txtScene = l.ListLampDrivers[0].ListDriverScenes[j].BllNameScene;
                                }
                                else
                                {
                                    // A differing name marks the id as not common. The break
                                    // leaves only the scene loop, and because the scene was found,
                                    // the lamp loop keeps going, which does not change the result.
                                    if (txtScene != l.ListLampDrivers[0].ListDriverScenes[j].BllNameScene)
                                    {
                                        bIsCommonForAll = false;
                                        break;
                                    }
                                }
                                break;
                            }
                        }
                        // A lamp without this id makes the name not common, and no further lamps
                        // are checked.
                        if (!bIsAlreadyFound)
                        {
                            bIsCommonForAll = false;
                            break;
                        }
                    }
                    if (bIsCommonForAll)
                    {
                        // With no lamps in the network, bIsCommonForAll stays true but txtScene
                        // stays empty, so the default name is kept.
                        if (txtScene != "")
                        {
                            strScene = txtScene;
                        }
                    }
                    // The comparison is exact and case-sensitive, so a name that differs only in
                    // spacing or case does not match here.
                    if (strScene == SceneSelected)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex) { }
            return 0;
        }

        /// <summary>
        /// Builds the five-digit value the device is expected to report for a button, using the
        /// same option texts as the send methods, so ReadEnOceanConfiguration can compare text with
        /// text. Option 1 gives "00255". Option 2 gives the scene id padded to five digits, so
        /// scene 7 gives "00007" and an unknown name gives "00000". Option 3 gives "00253" or
        /// "00254" for the two timed sub-options. Anything else, an empty scene name or an
        /// exception gives "", which never equals the non-empty device value it is compared with.
        /// </summary>
        private string GetButtonsStatusValue(string status)
        {
            try
            {
                if (status.Contains(AppResources.txtEnOceanMode2ConfigOption1))
                {
                    return "00255";
                }
                else if (status.Contains(AppResources.txtEnOceanMode2ConfigOption2))
                {
                    string[] split = status.Split('|');
                    if (split.Length > 1)
                    {
                        if (split[1] != "")
                        {
                            return GetSceneIdFromName(split[1]).ToString("D5");
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (status.Contains(AppResources.txtEnOceanMode2ConfigOption3))
                {
                    // Unlike the send methods, this searches the whole string for the timed texts
                    // rather than only the part after '|', and it ignores the duration, so only
                    // the sub-option is verified.
                    if (status.Contains(AppResources.txtEnOceanTimedONOpt1))
                    {
                        return "00253";
                    }
                    else if (status.Contains(AppResources.txtEnOceanTimedONOpt2))
                    {
                        return "00254";
                    }
                    return "";
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Gives the two mode grids and the five destination grids the same background. In
        /// "#33FFFFFF" the first byte is alpha, so each grid is white at 0x33 of 0xFF, about 20%
        /// opacity, and none stands out from the others.
        /// </summary>
        private void SetGridOpacity()
        {
            try
            {
                GridMode1.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridMode2.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridLocal.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridLocalAndGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridLocalAndBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Copies the four button texts from EnOceanConf.ButtonsConfig into a new
        /// App.ModeTwoConfiguration, replacing any previous one. ReadEnOceanConfiguration checks
        /// mode-two button values against this object, so this must run after EnOceanConf holds the
        /// intended buttons and before verification. If EnOceanConf or its ButtonsConfig is null,
        /// the exception is swallowed after the new empty object has already been assigned.
        /// </summary>
        private void SetModeTwo()
        {
            try
            {
                App.ModeTwoConfiguration = new EnOceanModeTwoConfiguration();
                App.ModeTwoConfiguration.Button1 = EnOceanConf.ButtonsConfig.Button1;
                App.ModeTwoConfiguration.Button2 = EnOceanConf.ButtonsConfig.Button2;
                App.ModeTwoConfiguration.Button3 = EnOceanConf.ButtonsConfig.Button3;
                App.ModeTwoConfiguration.Button4 = EnOceanConf.ButtonsConfig.Button4;
            }
            catch (Exception ex) { }
        }
    }
}
