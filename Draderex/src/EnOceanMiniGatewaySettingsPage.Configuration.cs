/*
 * Sends switch-button commands and EnOcean enable settings over Bluetooth, and keeps the page's
 * saved EnOcean configuration in step with the network's driver list. TryToSetCommand parses a
 * semicolon-separated selection into a click index and two five-character command fields,
 * resolving scene names to numeric ids, then hands them to TryToSetSwitchCommand, which retries
 * the Bluetooth write. SaveEnOceanConfiguration builds or reuses the configuration object held in
 * the shared EnOceanConfigurationToSave_tmp field, which ReadEnOceanConfiguration later compares
 * with the status and mode read back from the device, and which AssignEnOceanToDriver writes into
 * the matching drivers. TryToConnect and TryToDisconnect open and close the device link, with
 * retries on connection. Most methods absorb exceptions in an empty catch and return a default
 * value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex
{
	public partial class EnOceanMiniGatewaySettingsPage : ContentPage
	{
        #region Try To Set Switch Command

        /// <summary>
        /// Shows a wait popup, maps the chosen action to IdCommand 0 to 4, and builds Command_1 and
        /// Command_2 from the command type and detail. The Bluetooth write goes to the master
        /// lamp's first driver. Any exception, including a failed number parse, ends the method
        /// silently in the catch, and nothing is sent.
        /// </summary>
        private async Task TryToSetCommand(int IdButton, string NewCommand)
        {
            try
            {
                // Stays 0 when no click resource matches, the same value as the first click
                // action.
                int IdCommand = 0;
                string Command_1 = "";
                string Command_2 = "";

                // Opens a wait popup till device is connected to check that everything has been done properly
                await OpenLoadingPopup(AppResources.txtConfiguringDevice);

                // Split the command in several strings containing: Action, CommandType, CommandDetails. For example: "Multiclick3";"Dynamic Scene";"Scene A";
                string[] array = NewCommand.Split(';');
                // Checked in order from click 1 to click 5 with a case-insensitive Contains, so
                // the first resource found inside the action text wins.
                if (array[0].ToUpper().Contains(AppResources.txtClick_1.ToUpper()))
                {
                    IdCommand = 0;
                }
                else if (array[0].ToUpper().Contains(AppResources.txtClick_2.ToUpper()))
                {
                    IdCommand = 1;
                }
                else if (array[0].ToUpper().Contains(AppResources.txtClick_3.ToUpper()))
                {
                    IdCommand = 2;
                }
                else if (array[0].ToUpper().Contains(AppResources.txtClick_4.ToUpper()))
                {
                    IdCommand = 3;
                }
                else if (array[0].ToUpper().Contains(AppResources.txtClick_5.ToUpper()))
                {
                    IdCommand = 4;
                }

                // The first two types need an exact case-insensitive match. The later types match
                // when the resource text contains the typed segment. If no branch matches, both
                // command fields stay empty strings.
                if (array[1].ToUpper() == AppResources.txtSwitchDisabledMode.ToUpper()) // Switch Disabled Mode
                {
                    // Both fields become five spaces, the blank value also used for the unused
                    // second field of the scene commands.
                    Command_2 = Command_1 = "     ";
                }
                else if (array[1].ToUpper() == AppResources.txtScene_4_OFF.ToUpper()) // Complete Off
                {
                    Command_1 = "WF100";
                    Command_2 = "0    ";
                }
                else if (AppResources.txtCommandType_StaticScene.ToUpper().Contains(array[1].ToUpper()))  // Static Scenes
                {
                    // D3 pads the id to three digits. For example, scene 4 gives "GS004", and an
                    // unresolved name returns 0 and gives "GS000".
                    Command_1 = "GS" + GetSceneIdFromName(array[2]).ToString("D3");
                    Command_2 = "     ";
                }
                else if (AppResources.txtCommandType_DynamicScene.ToUpper().Contains(array[1].ToUpper()))  // Dynamic Scenes
                {
                    // Dynamic ids come back already offset by 10. For example, dynamic scene 2
                    // gives 12 and "GS012".
                    Command_1 = "GS" + GetDynamicSceneIdFromName(array[2]).ToString("D3");
                    Command_2 = "     ";
                }
                else if (AppResources.txtCommandType_Dimmer.ToUpper().Contains(array[1].ToUpper()))   // Dimmer
                {
                    Command_1 = "WI106";
                    // Drops the last character of the detail, multiplies by 10 and pads to five
                    // digits. For example, "75%" becomes 75, then 750, then "00750".
                    Command_2 = (Convert.ToInt32(array[2].Substring(0, array[2].Length - 1)) * 10).ToString("D5");
                }

                // Try to set the command
                bool Result = await TryToSetSwitchCommand(LampMaster.ListLampDrivers[0].BllAddress, IdButton, IdCommand, Command_1, Command_2);

                // Update Switch Table
                // The table popup opens only when the command was accepted; a failure shows the
                // Bluetooth error once the wait popup is closed.
                if (Result)
                {
                    // The table popup is titled with the button label, the selected button and the
                    // multi-click details text.
                    SwitchTablePopup SwitchTablePopupPage = new SwitchTablePopup(AppResources.txtButton.ToUpper() + " " + ButtonSelected + ": " + AppResources.txtMultiClickDetails, IdButton);
                    await Rg.Plugins.Popup.Extensions.NavigationExtension.PushPopupAsync(Navigation, SwitchTablePopupPage);
                }

                // Closes the wait popup
                await CloseLoadingPopup();
                // The error alert is raised only after the wait popup has been closed.
                if (!Result) { AlertErrorBLE(); }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Walks scene ids 1 to 10. For each id it starts from a default label: three preset
        /// resource names, then the static-scene text followed by the number. It replaces that
        /// label with the driver-defined name only when every lamp's first driver has that id under
        /// one shared name. Returns the first id whose label equals SceneSelected with a
        /// case-sensitive match, or 0 when none matches or on exception.
        /// </summary>
        private int GetSceneIdFromName(string SceneSelected)
        {
            try
            {
                int MAX_SCENES = 10;    // 3 Scenes Presets + 7 Scenes free usage MAX!!
                for (int i = 1; i <= MAX_SCENES; i++)
                {
                    string strText = "";
                    switch (i)
                    {
                        case 1:
                            strText = AppResources.txtScene_1;
                            break;
                        case 2:
                            strText = AppResources.txtScene_2;
                            break;
                        case 3:
                            strText = AppResources.txtScene_3;
                            break;
                        default:
                            strText = AppResources.txtStaticScene + " " + i.ToString();
                            break;
                    }
                    int cont;
                    string strNameScene = "";
                    // With no lamps in the network, the flag stays true and the name stays empty,
                    // so the default label is used.
                    bool bIsSameNameForAllDrivers = true;
                    bool bExistSceneInLamp = false;

                    // Checks if all the drivers have the same scene configuration
                    foreach (var item in App.CurrentConfiguration.GetLampsInNetwork())
                    {
                        // Reset for each lamp, so each lamp must hold the scene for the shared
                        // name to be accepted.
                        bExistSceneInLamp = false;

                        // Calculates scene name inside the current driver
                        for (cont = 0; cont < item.ListLampDrivers[0].ListDriverScenes.Count; cont++)
                        {
                            // The scan stops at the first scene with this id, and cont then
                            // indexes it for the name check below. When the scene is not found,
                            // cont equals Count but is never used, because the flag stays false.
                            if (item.ListLampDrivers[0].ListDriverScenes[cont].BllIdScene == i)
                            {
                                bExistSceneInLamp = true;
                                if (strNameScene == "")
                                {
                                    strNameScene = item.ListLampDrivers[0].ListDriverScenes[cont].BllNameScene;
                                    break;  // Exit the loop (I have the scene name)
                                }
                                else
                                {
                                    break;  // Exit the loop (the name is checked below)
                                }
                            }
                        }
                        if (bExistSceneInLamp)
                        {
                            // For the first lamp that has the scene, strNameScene was just taken
                            // from the same entry, so this always matches. Later lamps are
                            // compared against that first name.
                            if (strNameScene == item.ListLampDrivers[0].ListDriverScenes[cont].BllNameScene)
                            {
                                continue;   // The scene exists in the lamp and the name is the same for all drivers
                            }
                            else
                            {
                                bIsSameNameForAllDrivers = false;
                                break;  // Exit the loop, since the scene check failed
                            }
                        }
                        else
                        {
                            // There is no break here, so later lamps can still set strNameScene,
                            // but the flag stays false and the default label is kept.
                            bIsSameNameForAllDrivers = false;   // Scene does not exist in the list of drivers associated to the lamp
                        }
                    }
                    // If the scene cannot be found in the drivers included in an Draderex or a Unknown source lamp, it means scene is not created
                    if (bIsSameNameForAllDrivers && strNameScene != "")
                    {
                        // For example, if every lamp names scene 4 "Reading", then "Reading"
                        // resolves to 4 and the default numbered label no longer does.
                        strText = strNameScene;
                    }

                    if (strText == SceneSelected)
                    {
                        return i;
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return 0;
        }

        /// <summary>
        /// Searches lamps in network order and each lamp's first driver's dynamic scenes, returning
        /// on the first exact name match. Returns 0 when nothing matches or on exception.
        /// </summary>
        private int GetDynamicSceneIdFromName(string SceneSelected)
        {
            try
            {
                foreach (var item in App.CurrentConfiguration.GetLampsInNetwork())
                {
                    // Checks if the scene selected is either in the current list of Scenes or in the list of Dynamic Scenes
                    for (int i = 0; i < item.ListLampDrivers[0].ListDriverDynamicScenes.Count; i++)
                    {
                        if (item.ListLampDrivers[0].ListDriverDynamicScenes[i].BllNameScene == SceneSelected)
                        {
                            return item.ListLampDrivers[0].ListDriverDynamicScenes[i].BllIdScene + 10;  // From 11 To 20. Dynamic Scenes
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
            return 0;
        }

        /// <summary>
        /// Makes up to six attempts with a 600 ms pause after each failure, so at most 3.6 s of
        /// waiting. Returns true once the command is stored, false after the sixth failure or
        /// when the Bluetooth call throws.
        /// </summary>
        private async Task<bool> TryToSetSwitchCommand(string Address, int IdButton, int IdCommand, string Command_1, string Command_2)
        {
            int COMMUNICATION_ATTEMPTS_MAX = 6;
            try
            {
                int RetryCommunicationCount = 0;
                bool bRetryCommunication;
                do
                {
                    bRetryCommunication = false;
                    // The flag was cleared on the line above, so this check always passes. Each
                    // pass makes exactly one write attempt.
                    if (!bRetryCommunication)
                    {
                        // Success leaves the flag false, which ends the loop. For example, a
                        // success on the third attempt leaves the count at 2 and returns true.
                        if (!await App.Bluetooth.SetSwitchCommand(Address, IdButton, IdCommand, Command_1, Command_2))
                        {
                            bRetryCommunication = true;
                            RetryCommunicationCount++;
                            await Task.Delay(600);
                        }
                    }
                }
                while (RetryCommunicationCount != COMMUNICATION_ATTEMPTS_MAX && bRetryCommunication != false);
                return !bRetryCommunication;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Acts only when a configuration is given, a device is connected, and that device's name
        /// equals the master's first driver BllSName. Otherwise nothing is sent. No result is
        /// returned, so whether the device applied the setting has to be checked separately.
        /// </summary>
        private async Task SendCommandToSetEnOceanConfiguration(EnOceanConfiguration EnOceanConfiguration)
        {
            try
            {
                if (EnOceanConfiguration != null)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        if (App.Bluetooth.ConnectedDevice.Name == LampMaster.ListLampDrivers[0].BllSName)
                        {
                            if (EnOceanConfiguration.IsEnabled)
                            {
                                // The enable and disable strings differ only in their final digit:
                                // 1 when enabled, 0 when disabled.
                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000001",true);
                                // With this extra pause the enabled path waits 1 s in total, and
                                // the disabled path waits 500 ms.
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WI64000000", true);
                            }

                            await Task.Delay(500);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// In new mode it builds a fresh configuration with one EnOcean entry from the page fields.
        /// In edit mode it uses the existing EnOceanConf object itself, so the property writes
        /// below change that object. The result is also kept in EnOceanConfigurationToSave_tmp,
        /// which ReadEnOceanConfiguration reads. Returns null on exception.
        /// </summary>
        private EnOceanConfiguration SaveEnOceanConfiguration()
        {
            try
            {
                if (!IsEditMode)
                {
                    EnOceanConfigurationToSave_tmp = new EnOceanConfiguration();
                    EnOceanToSave_tmp = new EnOcean();
                    EnOceanToSave_tmp.ConfigurationKey = strConfigurationKey;
                    EnOceanToSave_tmp.EnOceanName = strEnOceanName;
                    EnOceanToSave_tmp.NumberOfButtonsOnEnOcean = NumberOfButtons;

                    foreach (LampDetails item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails item2 in item.ListLampDrivers)
                        {
                            if (item2.BllSName == LampMaster.ListLampDrivers[0].BllSName)
                            {
                                // Runs for each driver whose name matches the master's first
                                // driver, always with the same value. If GetAvailableIDEnOcean
                                // returns an empty string, Convert.ToInt32 throws and the method
                                // returns null.
                                EnOceanToSave_tmp.IDEnOcean = Convert.ToInt32(GetAvailableIDEnOcean());
                            }
                        }
                    }
                }
                else
                {
                    EnOceanConfigurationToSave_tmp = new EnOceanConfiguration();
                    // The object created on the line above is replaced at once, so the
                    // configuration being saved is EnOceanConf itself.
                    EnOceanConfigurationToSave_tmp = EnOceanConf;
                    App.ModeTwoConfiguration = EnOceanConf.ButtonsConfig;
                }

                EnOceanConfigurationToSave_tmp.IsEnabled = swEnableDisable.IsToggled;
                if (swEnableDisable.IsToggled)
                {
                    // The list colour is the green hex value when enabled and "Red" when disabled.
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "#2AB200";
                }
                else
                {
                    EnOceanConfigurationToSave_tmp.BackgroundColor = "Red";
                }
                // Mode is always 0 here, and ReadEnOceanConfiguration expects the device to report
                // this same value.
                EnOceanConfigurationToSave_tmp.Mode = 0;

                EnOceanConfigurationToSave_tmp.MasterSname = LampMaster.LampName;
                if (!IsEditMode)
                {
                    // Only new configurations get the entry appended. In edit mode the existing
                    // list is kept as it is.
                    EnOceanConfigurationToSave_tmp.EnOceanList.Add(EnOceanToSave_tmp);
                }

                return EnOceanConfigurationToSave_tmp;
            }
            catch (Exception ex)
            {
            }
            return null;
        }

        /// <summary>
        /// Queries the master driver and returns true only when the reported status matches the
        /// saved IsEnabled flag and, if enabled, the reported mode equals the saved Mode. It needs
        /// SaveEnOceanConfiguration to have filled EnOceanConfigurationToSave_tmp first. An empty
        /// reply, a non-numeric value or a null field gives false.
        /// </summary>
        private async Task<bool> ReadEnOceanConfiguration()
        {
            try
            {
                if (await App.Bluetooth.GetEnOceanConfiguration(LampMaster.ListLampDrivers[0].BllAddress))
                {
                    if (App.Bluetooth.strEnOceanStatus != null && App.Bluetooth.strEnOceanStatus != "")
                    {
                        if (GetStatusValue(App.Bluetooth.strEnOceanStatus) == EnOceanConfigurationToSave_tmp.IsEnabled)
                        {
                            if (EnOceanConfigurationToSave_tmp.IsEnabled)
                            {
                                if (App.Bluetooth.strEnOceanMode != null && App.Bluetooth.strEnOceanMode != "")
                                {
                                    // A non-numeric mode string throws, and the catch turns that
                                    // into false.
                                    if (Convert.ToInt32(App.Bluetooth.strEnOceanMode) == EnOceanConfigurationToSave_tmp.Mode)
                                    {
                                        return true;
                                    }
                                }
                            }
                            else
                            {
                                // When disabled, the mode is not checked.
                                return true; // The configuration has been done properly since EnOcean disabled in driver and right as on app
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        /// <summary>
        /// True only when the text parses to 1, so "1" and "01" both count. Any other number, empty
        /// text or non-numeric text gives false.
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
            }
            return false;
        }

        /// <summary>
        /// Finds every driver in the network whose name matches the master's first driver and
        /// stores the configuration there. In edit mode, or when a configuration already exists, it
        /// copies the fields into the existing object. Otherwise it replaces the reference.
        /// </summary>
        private void AssignEnOceanToDriver(EnOceanConfiguration EnOceanToSave)
        {
            try
            {
                // This saves in the App.CurrentConfiguration under the property EnOceansConfiguration  == EnOceanConfigurationToSave = EnOceanToSave

                // Now we know which lamp has EnOcean, so we need to assign the Configuration it into the Driver.
                foreach (var item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var item2 in item.ListLampDrivers)
                    {
                        if (item2.BllSName == LampMaster.ListLampDrivers[0].BllSName)
                        {
                            if (IsEditMode || IsEnOceanConfAlreadyExist)
                            {
                                // We are editing a driver which already has configuration. As EnOceansConfiguration is an object, we can not change directly the Obj, so we need to update its properties manually.
                                item2.EnOceansConfiguration.BackgroundColor = EnOceanToSave.BackgroundColor;
                                item2.EnOceansConfiguration.ButtonsConfig = EnOceanToSave.ButtonsConfig;
                                item2.EnOceansConfiguration.Destination = EnOceanToSave.Destination;
                                item2.EnOceansConfiguration.IsEnabled = EnOceanToSave.IsEnabled;
                                item2.EnOceansConfiguration.MasterSname = EnOceanToSave.MasterSname;
                                item2.EnOceansConfiguration.Mode = EnOceanToSave.Mode;
                                item2.EnOceansConfiguration.NumberOfEnOcean = EnOceanToSave.NumberOfEnOcean;

                                if (IsEnOceanConfAlreadyExist)
                                {
                                    // In new mode, SaveEnOceanConfiguration put exactly one entry
                                    // in the list, so index 0 is the newly created EnOcean.
                                    item2.EnOceansConfiguration.EnOceanList.Add(EnOceanToSave.EnOceanList[0]);
                                }
                                // This break leaves only the inner driver loop, and the search
                                // continues with the next lamp.
                                break;
                            }
                            else
                            {
                                item2.EnOceansConfiguration = EnOceanToSave;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void AddEnOceanConfKeyToList(string strKey)
        {
        }

        /// <summary>
        /// Picks an EnOcean id among 1 to 3 from the master's first driver list. With two entries,
        /// it returns the missing id, so ids 1 and 3 give "13" and then "2". With one entry, it
        /// returns the next id and wraps around, so 2 gives "3" and 3 gives "1". With none, or more
        /// than two, it returns "1".
        /// </summary>
        private string GetAvailableIDEnOcean()
        {
            try
            {
                string strID = "";
                if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 2)
                {
                    foreach (var item in LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList)
                    {
                        // Only the first two single-digit ids are concatenated.
                        if (strID.Length < 2)
                        {
                            strID += item.IDEnOcean;
                        }
                    }

                    // Combinations not listed, such as a duplicated "11", fall through and are
                    // returned unchanged.
                    switch (strID)
                    {
                        case "12":
                        case "21":
                            strID = "3";
                            break;
                        case "13":
                        case "31":
                            strID = "2";
                            break;
                        case "23":
                        case "32":
                            strID = "1";
                            break;
                    }
                }
                else if (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList.Count == 1)
                {
                    // An id outside 1 to 3 leaves strID empty, and the caller then fails to
                    // convert it.
                    switch (LampMaster.ListLampDrivers[0].EnOceansConfiguration.EnOceanList[0].IDEnOcean)
                    {
                        case 1:
                            strID = "2";
                            break;
                        case 2:
                            strID = "3";
                            break;
                        case 3:
                            strID = "1";
                            break;
                    }
                }
                else
                {
                    strID = "1";
                }
                return strID;
            }
            catch (Exception ex)
            {
            }
            return "";
        }

        /// <summary>
        /// In edit mode, or when a configuration already exists, the switch mirrors
        /// EnOceanConf.IsEnabled. In new mode the switch is left unchanged.
        /// </summary>
        private void SetDefaultControlValue()
        {
            try
            {
                if (IsEditMode || IsEnOceanConfAlreadyExist)
                {
                    if (EnOceanConf.IsEnabled)
                    {
                        swEnableDisable.IsToggled = true; ;
                    }
                    else
                    {
                        swEnableDisable.IsToggled = false;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region General Methods

        /// <summary>
        /// Because this method is async void, callers cannot await it, and the scan runs on its
        /// own. The Ble instance is created only once, and scanning starts only while Bluetooth is
        /// on.
        /// </summary>
        private async void InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }

                if (App.Bluetooth.IsBleStateOn == true)
                {
                    await App.Bluetooth.StartScanForDevices(false);
                }
            }
            catch (Exception ex)
            {
            }
        }

        // Connects and load in Led Table the EnOcean configuration
        private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
        {
            try
            {
                // This local is never changed, so the switch read below depends only on LandScape.
                bool LampDirectIndirect = false;
                ResetSwitchTable();

                // Opens a wait popup till device is connected
                await OpenLoadingPopup("");
                NavigationBar.IsRefreshVisible = false;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;

                // With no drivers it returns false before any connection attempt.
                if (ListLampDrivers.Count == 0)
                {
                    return false;
                }

                // Configures BLLSwitch array
                App.BllSwitch = new SwitchBll(NumberOfButtons);

                // The retry counter and flag are page fields, reset here before each connection
                // sequence.
                RetryConnectionCount = 0;
                do
                {
                    bRetryConnection = false;
                    // When FullOperations is false, connecting and sending the password are
                    // skipped, and only the switch read is attempted.
                    if (FullOperations)
                    {
                        // Connect to device
                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[0].BllSName))
                        {
                            // Send password
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[0].BllHwPassword);
                        }
                        else
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            // A connection failure waits 200 ms and a switch-read failure waits
                            // 600 ms, and each failure uses one attempt from the same counter.
                            await Task.Delay(200);
                        }
                    }

                    // Connect to driver and get configuration
                    if (!bRetryConnection)
                    {
                        // If device is connected correctly
                        if (!LandScape && !LampDirectIndirect)
                        {
                            // GetDeviceReadSwitch
                            if (await App.Bluetooth.GetDeviceReadSwitch(ListLampDrivers[0].BllAddress))
                            {
                                // The switch table is filled from the data just read. In landscape
                                // the read is skipped, so a successful connection alone ends the
                                // loop.
                                FillSwitchTable();
                            }
                            else
                            {
                                bRetryConnection = true;
                                RetryConnectionCount++;
                                await Task.Delay(600);
                            }
                        }
                    }
                }
                while (RetryConnectionCount != CONNECTION_ATTEMPTS_MAX && bRetryConnection == true);

                // The counter rises by one per failed pass, so the loop ends either on a pass with
                // no failure or when the maximum is reached.
                if (!bRetryConnection)
                {
                    // Closes the wait popup
                    await CloseLoadingPopup();
                    NavigationBar.IsRefreshVisible = false;
                    lblMsgError.Text = "";
                    lblMsgError.IsVisible = false;
                    return true;
                }
                else
                {
                    // The wait popup is closed here only on success. A failure shows the Bluetooth
                    // error and returns false.
                    AlertErrorBLE(false);
                    return false;
                }
                
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        // Disconnects a an EnOcean device already connected
        private async Task TryToDisconnect()
        {
            try
            {
                // Runs only while a device is marked as connected, then disconnects each device in
                // the adapter's connected list.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (int i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]))
                        {
                            // Each successful disconnect is followed by a 250 ms pause. A failure
                            // raises the error alert, and the loop goes on to the next device.
                            await Task.Delay(250);
                        }
                        else
                        {
                            AlertErrorBLE(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AlertErrorBLE(false);
            }
        }


        #endregion
    }
}
