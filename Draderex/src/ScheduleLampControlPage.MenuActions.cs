/*
 * Plays, resolves, renames and deletes lamp scenes from the schedule lamp control page, sending
 * text commands over App.Bluetooth and editing App.CurrentConfiguration. PlayStasticScene asks
 * GetCurrentStaticScene for the scene data, sends device commands for the selected lamp, its
 * drivers or CurrentGroup, and then copies the scene values into the local driver model and
 * redraws the controls. GetCurrentStaticScene looks first in the network lamps' own scene lists
 * and then falls back to default lists chosen by firmware and device type. The delete and rename
 * methods change the configuration and then run the same persistence steps: rebuild the
 * configuration string, save the compressed file, optionally check for a cloud refresh, save the
 * network list and call CheckIfRefreshcloud.
 */
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class ScheduleLampControlPage : ContentPage
	{
        #region Internal Methods

        /// <summary>
        /// Plays the named scene in two phases: first it sends Bluetooth commands, then it updates
        /// the SelectedLamp driver values and refreshes the display. The async void signature means
        /// callers cannot await it or observe failures. Every exception is swallowed by the catch
        /// at the end.
        /// </summary>
        private async void PlayStasticScene(string StaticSceneName, bool isExternalScene = false)
        {
            try
            {
                // Resolves the scene for driver index 0 only. This result picks the command
                // branch, and a non-null result is also required before the later model update
                // runs.
                var TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, 0, isExternalScene);
                // Commands are sent only when the canvas is visible, a device is connected and the
                // scene was found. If any of these fails, no command is sent, but the model update
                // below can still run.
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null && TemporaryStaticScene != null)
                {
                   
                    if (CurrentGroup == null)
                    {

                        if (!isExternalScene)
                        {
                            // With more than one driver, the lamp is addressed once through the
                            // first driver's BllUnitId using the "LU" prefix, instead of through
                            // each driver's address.
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                // The scene ID is padded to three digits with "D3", so scene 7 is
                                // sent as "GS007".
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                                
                               
                                // Every branch that sends two commands waits 500 ms between the
                                // scene command and the follow-up "WI99900000" write.
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                                

                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                // The driver short name is compared case-insensitively here, so
                                // "bll dali" also takes the DALI path. GetCurrentStaticScene
                                // compares the same field case-sensitively.
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    // The DALI path sends one "DCa" command built from the
                                    // interface address and the DALI recall value for the scene
                                    // ID. It sends no "WI" follow-up, only the pause.
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                   
                                    await Task.Delay(500);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                                    
                                   
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                                    
                                }
                            }
                        }
                        else
                        {
                            // External scenes are not recalled by ID. Each driver gets the scene's
                            // colour values written directly, followed after 500 ms by a "WF1001"
                            // command to that same driver.
                            foreach (var Driver in SelectedLamp.ListLampDrivers)
                            {
                                switch (Driver.ControlType)
                                {
                                    case ControlDriver.RGB: case ControlDriver.RGBW:
                                        // For RGB and RGBW drivers, all four scene channels are
                                        // scaled from 0..1000 to 0..255: 1000 gives 255 and 0
                                        // gives 0. CmdWriteColor is not awaited, so the delay
                                        // below is the only spacing before the next command.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, (TemporaryStaticScene.BllWhiteSceneValue * 255) / 1000, (TemporaryStaticScene.BllRedSceneValue * 255) / 1000, (TemporaryStaticScene.BllGreenSceneValue * 255) / 1000, (TemporaryStaticScene.BllBlueSceneValue * 255) / 1000, false, false);
                                        break;
                                    case ControlDriver.W: case ControlDriver.WW: case ControlDriver.WWDirect: case ControlDriver.WWIndirect:
                                        // White-only control types pass the white value unscaled,
                                        // zero for the three colour channels, and true as the last
                                        // flag.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, (TemporaryStaticScene.BllWhiteSceneValue), 0, 0, 0, false, true);
                                        break;
                                    case ControlDriver.TW:
                                        // Tunable white mixes units: white and blue stay in raw
                                        // scene units, red and green are scaled to 0..255, and the
                                        // fifth flag is set instead of the sixth. The model update
                                        // for TW drivers below follows the same mix.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, (TemporaryStaticScene.BllWhiteSceneValue), (TemporaryStaticScene.BllRedSceneValue * 255) / 1000, (TemporaryStaticScene.BllGreenSceneValue * 255 / 1000), (TemporaryStaticScene.BllBlueSceneValue), true, false);
                                        break;
                                }
                                
                               
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WF1001", true);
                                
                            }
                        }



                    }
                    else
                    {
                        // When a group is active, the scene is recalled for the whole group with
                        // the "LG" prefix and the group address, followed by the same "WI" write.
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                        
                       
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                        
                    }
                }

                // This check does not depend on the send guard above. The local model is updated
                // whenever the lamp has drivers, no group is active and driver 0's scene was
                // found, even if the canvas is hidden or nothing is connected.
                if (SelectedLamp.ListLampDrivers.Count > 0 &&  CurrentGroup == null && TemporaryStaticScene != null)
                {
                    for (int CurrentDriverCounter = 0; CurrentDriverCounter < SelectedLamp.ListLampDrivers.Count; CurrentDriverCounter++)
                    {

                        // The scene is resolved again for each driver index, because each network
                        // driver has its own scene list. A driver whose lookup returns null keeps
                        // its previous values.
                        TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, CurrentDriverCounter, isExternalScene);
                        if (TemporaryStaticScene != null)
                        {
                            // The firmware version of driver 0 decides the branch for every
                            // driver. A version string that Int32.Parse rejects throws into the
                            // catch, so the method exits without refreshing the display.
                            if (
                                 Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104
                                )
                            {


                                // For TW-type lamps on these firmware versions, blue and white are
                                // stored as raw scene values, while red and green are scaled to
                                // 0..255.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW
                                    || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
                                    )
                                {
                                    // Marking the driver on and setting DimmerValueBeforeSwitchOff
                                    // to -1 applies in every branch when a scene is played.
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].RedValue = ((TemporaryStaticScene.BllRedSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].GreenValue = ((TemporaryStaticScene.BllGreenSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].BlueValue = ((TemporaryStaticScene.BllBlueSceneValue));
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].WhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue));
                                    // BllWhiteValue keeps the raw 0..1000 scene value in all three
                                    // branches, while WhiteValue is scaled to 0..255 except in the
                                    // TW branch.
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].BllWhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue));





                                }
                                else
                                {
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].RedValue = ((TemporaryStaticScene.BllRedSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].GreenValue = ((TemporaryStaticScene.BllGreenSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].BlueValue = ((TemporaryStaticScene.BllBlueSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].WhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue * 255) / 1000);
                                    SelectedLamp.ListLampDrivers[CurrentDriverCounter].BllWhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue));
                                }
                            }
                            else
                            {
                                // Older firmware, and types other than TW on newer firmware, get
                                // all four channels scaled, so a scene value of 1000 becomes 255
                                // on each channel.
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].RedValue = ((TemporaryStaticScene.BllRedSceneValue * 255) / 1000);
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].GreenValue = ((TemporaryStaticScene.BllGreenSceneValue * 255) / 1000);
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].BlueValue = ((TemporaryStaticScene.BllBlueSceneValue * 255) / 1000);
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].WhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue * 255) / 1000);
                                SelectedLamp.ListLampDrivers[CurrentDriverCounter].BllWhiteValue = ((TemporaryStaticScene.BllWhiteSceneValue));
                            }



                           


                        }
                    }

                    RefreshControlDisplayed(false, false);

                }
                else
                {
                    // This fallback runs when a group is active, driver 0's scene was not found,
                    // or the lamp has no drivers. Only a single-driver lamp is reset, to full
                    // output: 255 on each channel and 1000 in BllWhiteValue, which is the scene
                    // scale's full value.
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }




                    RefreshControlDisplayed(false, false);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns the scene named StaticSceneName for driver index CurrentDriver, or null if no
        /// list has it or an exception occurs. The lookup order is: the network configuration's own
        /// scenes, then firmware- and type-specific default lists, then the generic defaults.
        /// Groups use DefaultGroupStaticSceneList, and external scenes are resolved through the
        /// stored-scene helpers.
        /// </summary>
        private StaticScene GetCurrentStaticScene(string StaticSceneName, int CurrentDriver = 0, bool IsExternalScene = false)
        {
            try
            {
                
                // With no drivers on the selected lamp, no lookup is made and null is returned.
                if (SelectedLamp.ListLampDrivers.Count > 0)
                {
                    if (CurrentGroup == null)
                    {
                        if (!IsExternalScene)
                        {

                            // A match is by lamp name, and then by scene name within the driver at
                            // index CurrentDriver. If that network lamp has fewer drivers than
                            // CurrentDriver + 1, the indexer throws and the method returns null.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++) //This loop is for use always the last cloud refreshed values
                            {
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == SelectedLamp.LampName)
                                {
                                    foreach (var Scenes in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[CurrentDriver].ListDriverScenes)
                                    {
                                        if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                    }

                                }
                            }
                            // Firmware 101 to 104 on a driver whose short name is exactly "BLL
                            // DALI" returns from inside this block. Only the upper-cased W or TW
                            // default lists are searched, and any other type returns null without
                            // reaching the later lists.
                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                    || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104
                                )
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName == "BLL DALI")
                                {

                                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_W)
                                    {
                                        foreach (var Scenes in App.DefaultNewWStaticSceneList)
                                        {
                                            if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                        }
                                    }
                                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_TW)
                                    {
                                        foreach (var Scenes in App.DefaultNewTwStaticSceneList)
                                        {
                                            if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                        }
                                    }


                                    return null;
                                }

                            }

                            // The next three blocks use the same firmware test: 112 and above, or
                            // 101 to 104. Within a block, a matching device type ends the method,
                            // either with the scene from that type's default list or with null.
                            if (
                                Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104
                                )
                            {
                                // A W-type driver searches only DefaultNewWStaticSceneList. The
                                // DALI clause requires the same type, so the result depends on the
                                // device type alone.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W
                                    || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
                                    )
                                {
                                    foreach (var Scenes in App.DefaultNewWStaticSceneList)
                                    {
                                        if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                    }


                                    return null;
                                }
                            }

                            if (
                                Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104
                                )
                            {
                                // A TW-type driver searches only DefaultNewTwStaticSceneList.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW
                                    || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
                                    )
                                {
                                    foreach (var Scenes in App.DefaultNewTwStaticSceneList)
                                    {
                                        if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                    }


                                    return null;
                                }
                            }
                            if (
                                Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104
                                )
                            {
                                // RGB and RGBW drivers share DefaultNewRgbStaticSceneList.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB
                                    || SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW
                                    || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB || SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW))
                                    )
                                {

                                    foreach (var Scenes in App.DefaultNewRgbStaticSceneList)
                                    {
                                        if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                                    }


                                    return null;
                                }



                            }
                            // This is reached by firmware outside the tested versions, or by newer
                            // firmware with a type not matched above. The generic default list is
                            // searched, and if nothing matches, control falls through to return
                            // null.
                            foreach (var Scenes in App.DefaultStaticSceneList)
                            {
                                if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                            }
                        }
                        else
                        {

                            // For an external scene, GetLampNameByStoredScene and
                            // GetSceneNameByStoredScene are called on StaticSceneName inside the
                            // loop to find the owning lamp and the scene's name. Only the network
                            // configuration is searched, with no default fallback.
                            for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++) //This loop is for use always the last cloud refreshed values
                            {
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == GetLampNameByStoredScene(StaticSceneName))
                                {
                                    foreach (var Scenes in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[CurrentDriver].ListDriverScenes)
                                    {
                                        if (Scenes.BllNameScene ==  GetSceneNameByStoredScene(StaticSceneName)) { return Scenes; }
                                    }

                                }
                            }

                        }

                    }
                    else
                    {
                        // With a group selected, the name is looked up only in
                        // DefaultGroupStaticSceneList, and the lamp's own scenes are ignored.
                        foreach (var Scenes in App.DefaultGroupStaticSceneList)
                        {
                            if (Scenes.BllNameScene == StaticSceneName) { return Scenes; }
                        }
                    }
                }

            }
            catch (Exception) { }
            return null;

        }



        /// <summary>
        /// Removes the selected lamp from the network configuration and persists the change.
        /// Returns true on success and false if any step throws.
        /// </summary>
        private async Task<bool> DeleteLamp()
        {

            try
            {
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                    {
                        // Drivers are removed from last to first, and the lamp entry is removed
                        // once its list is empty. For two drivers: j=2 removes index 1, j=1
                        // removes index 0, the count is then 0, the lamp at index i is removed,
                        // and the inner loop ends.
                        for (int j = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j >= 0; j--)
                        {
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count > 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(j-1);
                            }

                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count == 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                                break;
                            }

                        }
                    }

                }


                // The configuration string must be rebuilt before saving, because the compressed
                // file is written from ConfigurationString and not from the lamp list.
                App.CurrentConfiguration.UpdateConfigurationString();

                
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

              
                // A cloud refresh check runs only for users with cloud enabled. The network list
                // save and CheckIfRefreshcloud below run in every case.
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                
                return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Renames either the selected lamp or, when a group is active, the current group, and then
        /// persists the change. An invalid name shows an alert and still returns true, so false
        /// signals only an exception.
        /// </summary>
        private async Task<bool> RenameLampGroup(string NewName)
        {

            try
            {
                if (CurrentGroup == null)
                {
                   
                    // Lamp names are validated by CheckDeviceNameInserted. If the name is valid
                    // but no network lamp matches the selected name, nothing is renamed, but the
                    // configuration is still saved.
                    if (CheckDeviceNameInserted(NewName))
                    {
                        for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                        {
                            if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                            {

                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName = NewName;
                                // The network entry and SelectedLamp are both renamed, so later
                                // name-based lookups in this page still match.
                                SelectedLamp.LampName = NewName;
                                break;
                            }

                        }

                    }
                    else
                    {
                        AlertPopup WrongNameAlert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName, false, false);
                        await this.Navigation.PushPopupAsync(WrongNameAlert);
                        return true;
                    }

                }
                else
                {
                    // Group names must be non-empty and at most 25 characters, and RenameGroup
                    // must succeed. Because of short-circuit evaluation, RenameGroup runs only
                    // after both length checks pass. A null name throws on Length and returns
                    // false.
                    if (NewName != "" && NewName.Length <= 25 && App.CurrentConfiguration.RenameGroup(CurrentGroup.Id, NewName) == true)
                    {
                      
                        // After a group rename, SelectedLamp.LampName is also updated, since this
                        // page keeps the group's name in SelectedLamp.
                        SelectedLamp.LampName = NewName;
                    }
                    else
                    {
                        AlertPopup WrongNameAlert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName, false, false);
                        await this.Navigation.PushPopupAsync(WrongNameAlert);
                        return true;
                    }

                }

               
                // This uses the same persistence sequence as DeleteLamp, and it runs only after a
                // successful rename.
                App.CurrentConfiguration.UpdateConfigurationString();
               
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                
                return true;


            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Renames the scene identified by NameSceneToUpdate across every driver of the selected
        /// lamp, updates the matching scene label, and persists the change. A waiting popup is
        /// shown while this runs, but only on the valid-name path.
        /// </summary>
        private async Task<bool> RenameStaticScene(string NewSceneName)
        {
           // The popup is created before the try block so that the catch can always reference it.
           // It is replaced below before being pushed, so the instance created here is shown only
           // if it is never replaced.
           LoadingPopupPage WaitingPage = new LoadingPopupPage(false);

            try
            {
                if (CheckSceneNameInserted(NewSceneName))
                {
                    WaitingPage = new LoadingPopupPage(false);
                    await this.Navigation.PushPopupAsync(WaitingPage);
                    // The scene is resolved for driver 0 with the default arguments. If it is
                    // null, the ID access below throws, and the catch removes the popup and
                    // returns false.
                    StaticScene CurrentStaticScene = GetCurrentStaticScene(NameSceneToUpdate);

                   
                    for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                    {
                        if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                        {
                            // Driver indexes of SelectedLamp are used to index the network lamp's
                            // drivers, so both lists are expected to have the same length.
                            for (int j = 0; j < SelectedLamp.ListLampDrivers.Count; j++)
                            {
                                bool IsFounded = false;
                                for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; k++)
                                {
                                    // Scenes are matched by ID, not by name, so the rename reaches
                                    // each driver's copy of the scene even if the drivers have
                                    // different names for it.
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == CurrentStaticScene.BllIdScene)
                                    {
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = NewSceneName;
                                        IsFounded = true;
                                        break;
                                    }
                                }
                                if (!IsFounded)
                                {
                                    // A driver without this scene ID gets a new entry built from a
                                    // "#"-separated string: name, then white, red, green and blue
                                    // values. After this, the first lookup loop in
                                    // GetCurrentStaticScene finds the scene under its new name.
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(CurrentStaticScene.BllIdScene, NewSceneName + "#" + CurrentStaticScene.BllWhiteSceneValue.ToString() + "#" + CurrentStaticScene.BllRedSceneValue.ToString() + "#" + CurrentStaticScene.BllGreenSceneValue.ToString() + "#" + CurrentStaticScene.BllBlueSceneValue.ToString()));
                                }

                            }

                            break;
                        }
                    }


                    // Only scene IDs 1, 2 and 3 have labels on this page. Other IDs are renamed in
                    // the configuration without any visible label change.
                    if (CurrentStaticScene.BllIdScene == 1) { lblScene_1.Text = NewSceneName; }
                    else if (CurrentStaticScene.BllIdScene == 2) { lblScene_2.Text = NewSceneName; }
                    else if (CurrentStaticScene.BllIdScene == 3) { lblScene_3.Text = NewSceneName; }
                }
                else
                {

                    // An invalid scene name alerts and returns true before the waiting popup has
                    // been pushed, so there is no popup to remove on this path.
                    AlertPopup WrongNameAlert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false);
                    await this.Navigation.PushPopupAsync(WrongNameAlert);
                    return true;


                }




                App.CurrentConfiguration.UpdateConfigurationString();
                
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
               

                
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }


                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // The waiting popup is removed only after all persistence steps have finished.
                await this.Navigation.RemovePopupPageAsync(WaitingPage);
                
                return true;
                
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, the rename or the saves all end here: the popup is
                // removed and false is returned.
                await this.Navigation.RemovePopupPageAsync(WaitingPage);
                
                return false;
            }
        }
        #endregion
    }
}
