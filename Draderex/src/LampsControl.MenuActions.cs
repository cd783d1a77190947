/*
 * Plays a named static scene on the selected lamp or the current group over Bluetooth, and keeps
 * the page's copy of the driver values in step with that scene. It also deletes or renames lamps,
 * groups and static scenes in the stored network configuration. Scene lookup is shared: the play
 * and rename paths both resolve a scene name through GetCurrentStaticScene. Every change to the
 * configuration ends with the same save sequence: rebuild the configuration string, write the
 * compressed file for the network, request a cloud refresh when cloud is enabled, and save the
 * network list.
 */
using System;
using System.Linq;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {

        /// <summary>
        /// Sends the scene, then updates the drivers held in SelectedLamp so the controls show the
        /// scene's values. Both stages run inside one catch-all, so an async void call never
        /// surfaces an error. A failed send, or a firmware string that int.Parse cannot read, ends
        /// the call silently, and later steps such as RefreshControlDisplayed may not run.
        /// </summary>
        private async void PlayStasticScene(string StaticSceneName, bool isExternalScene = false) {
            try {
                // Resolves the scene for driver 0 only; the local refresh further down resolves it
                // again for each driver.
                StaticScene StaticSceneToPlay = GetCurrentStaticScene(StaticSceneName, 0, isExternalScene);
                // Commands go out only when the colour canvas is shown, a device is connected and
                // the name resolved to a scene. Otherwise nothing is sent, but the local values
                // are still updated below.
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null && StaticSceneToPlay != null) {

                    if (CurrentGroup == null) {
                        if (!isExternalScene) {
                            // A lamp with several drivers is addressed through the unit id of its
                            // first driver (LU), not through each driver's address.
                            if (SelectedLamp.ListLampDrivers.Count > 1) {
                                // The scene id is zero-padded to three digits, so id 7 is sent as
                                // "007". The 500 ms delay separates this command from the
                                // follow-up write.
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + StaticSceneToPlay.BllIdScene.ToString("D3"));
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000");
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1) {
                                // The case-insensitive match on the driver's short name selects
                                // the DALI route. That route sends one command through the
                                // interface address found for this lamp, together with the DALI
                                // recall value for the scene id.
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(StaticSceneToPlay.BllIdScene));
                                    await Task.Delay(500);
                                }
                                else {
                                    // A single non-DALI driver is addressed directly by its own
                                    // BllAddress (LN), using the same two-command sequence as the
                                    // multi-driver case.
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + StaticSceneToPlay.BllIdScene.ToString("D3"));
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000");
                                }
                            }
                        }
                        else {
                            //first play the static scene on the lamps
                            foreach (LampDriverDetails LampDriver in SelectedLamp.ListLampDrivers) {
                                // An external scene is written as raw colour values to each driver
                                // in turn, not recalled by id. After each write there is a 500 ms
                                // pause and then a follow-up command to that driver's address. The
                                // CmdWriteColor calls are not awaited.
                                switch (LampDriver.ControlType) {
                                    case ControlDriver.RGBW:
                                    case ControlDriver.RGB:
                                        // Scene channels run from 0 to 1000 and are scaled to
                                        // 0–255 with integer division. For example, 500 gives
                                        // 500*255/1000 = 127.
                                        App.Bluetooth.CmdWriteColor(LampDriver.BllAddress, StaticSceneToPlay.BllWhiteSceneValue * 255 / 1000, StaticSceneToPlay.BllRedSceneValue * 255 / 1000, StaticSceneToPlay.BllGreenSceneValue * 255 / 1000, StaticSceneToPlay.BllBlueSceneValue * 255 / 1000,false,false);
                                        break;
                                    case ControlDriver.W:
                                    case ControlDriver.WW:
                                    case ControlDriver.WWDirect:
                                    case ControlDriver.WWIndirect:
                                        // White-only drivers get the scene's white value unscaled,
                                        // with the colour channels set to zero.
                                        App.Bluetooth.CmdWriteColor(LampDriver.BllAddress, StaticSceneToPlay.BllWhiteSceneValue, 0, 0, 0,false,true);
                                        break;
                                    case ControlDriver.TW:
                                        // Tunable white mixes the two forms: white and blue are
                                        // passed unscaled, while red and green are scaled to
                                        // 0–255.
                                        App.Bluetooth.CmdWriteColor(LampDriver.BllAddress, StaticSceneToPlay.BllWhiteSceneValue, StaticSceneToPlay.BllRedSceneValue * 255 / 1000, StaticSceneToPlay.BllGreenSceneValue * 255 / 1000, StaticSceneToPlay.BllBlueSceneValue,true);
                                        break;
                                }
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + LampDriver.BllAddress + "WF1001");
                            }
                        }
                    }
                    else {
                        // With a group selected, the scene is recalled on the group address (LG)
                        // using the same two commands as for a single lamp.
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + StaticSceneToPlay.BllIdScene.ToString("D3"));
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000");
                    }
                }

                // The local refresh runs only for a lamp, not a group, and only when the scene
                // resolved. Each driver is marked on, and its stored pre-switch-off dimmer value
                // is cleared to -1.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null && StaticSceneToPlay != null) {
                    //refresh all the lamps with the values of the static scene, so when riopening the page, it is fast
                    for (int u = 0; u < SelectedLamp.ListLampDrivers.Count; u++) {
                        //if this is an external static scene, get again the current one, because it can refer to another static scene
                        StaticSceneToPlay = GetCurrentStaticScene(StaticSceneName, u, isExternalScene);
                        // A driver whose own scene list has no entry with this name keeps its
                        // previous values.
                        if (StaticSceneToPlay != null) {
                            // The firmware check reads driver 0's version for every driver.
                            // Versions 101–104, and any version of 112 or higher, take the newer
                            // value layout.
                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) {
                                // Tunable white on newer firmware keeps blue and white in the
                                // 0–1000 scene range, matching what was sent. For example, white
                                // 1000 is stored as 1000, not 255.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)) {
                                    SelectedLamp.ListLampDrivers[u].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[u].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[u].RedValue = StaticSceneToPlay.BllRedSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].GreenValue = StaticSceneToPlay.BllGreenSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].BlueValue = StaticSceneToPlay.BllBlueSceneValue;
                                    SelectedLamp.ListLampDrivers[u].WhiteValue = StaticSceneToPlay.BllWhiteSceneValue;
                                    SelectedLamp.ListLampDrivers[u].BllWhiteValue = StaticSceneToPlay.BllWhiteSceneValue;
                                }
                                else {
                                    // Other device types on newer firmware store every channel
                                    // scaled to 0–255. BllWhiteValue always keeps the raw 0–1000
                                    // white.
                                    SelectedLamp.ListLampDrivers[u].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[u].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[u].RedValue = StaticSceneToPlay.BllRedSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].GreenValue = StaticSceneToPlay.BllGreenSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].BlueValue = StaticSceneToPlay.BllBlueSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].WhiteValue = StaticSceneToPlay.BllWhiteSceneValue * 255 / 1000;
                                    SelectedLamp.ListLampDrivers[u].BllWhiteValue = StaticSceneToPlay.BllWhiteSceneValue;
                                }
                            }
                            else {
                                // Older firmware stores every channel scaled. For example, red
                                // 1000 becomes 255 and white 400 becomes 102.
                                SelectedLamp.ListLampDrivers[u].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[u].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[u].RedValue = StaticSceneToPlay.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[u].GreenValue = StaticSceneToPlay.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[u].BlueValue = StaticSceneToPlay.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[u].WhiteValue = StaticSceneToPlay.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[u].BllWhiteValue = StaticSceneToPlay.BllWhiteSceneValue;
                            }
                        }
                    }
                    // Redraws the controls from the driver values just written.
                    RefreshControlDisplayed();
                }
                else if (SelectedLamp.ListLampDrivers.Count == 1) {
                    // This branch is reached when the scene did not resolve, or a group is
                    // selected, and the lamp has exactly one driver. That driver is reset to full:
                    // 255 on every colour channel and 1000 raw white.
                    SelectedLamp.ListLampDrivers[0].RedValue = 255;
                    SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                    SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                    SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                    SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    RefreshControlDisplayed();
                }
                else {
                    // With no drivers, or several drivers and no usable scene, the controls are
                    // only redrawn.
                    RefreshControlDisplayed();
                }
            }
            catch (Exception) { }
        }







        /// <summary>
        /// Returns the scene for one driver in this order: first the lamp's own saved scenes, then
        /// a default list chosen by firmware version and device type, and finally the general
        /// default list. An external scene is looked up in another lamp's saved scenes, and a group
        /// always uses the group default list. Any exception, such as a driver index beyond a
        /// lamp's driver list or an unparsable firmware string, yields null.
        /// </summary>
        private StaticScene GetCurrentStaticScene(string StaticSceneName, int CurrentDriver = 0, bool IsExternalScene = false) {
            try {
                // A lamp with no drivers always yields null.
                if (SelectedLamp.ListLampDrivers.Count > 0) {
                    //at search the sattic scene in the appriopriate list
                    if (CurrentGroup == null) {
                        if (!IsExternalScene) {
                            // Scenes the user has saved live in the network configuration. They
                            // are matched by lamp name, then read from the driver at
                            // CurrentDriver.
                            foreach (LampDetails LD in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
                                if (LD.LampName == SelectedLamp.LampName) {
                                    foreach (StaticScene SS in LD.ListLampDrivers[CurrentDriver].ListDriverScenes) {
                                        if (SS.BllNameScene == StaticSceneName) {
                                            return SS;
                                        }
                                    }
                                }
                            }
                            // DALI drivers on firmware 101–104 use only the W or TW default lists.
                            // A name not found there, or any other device type, returns null
                            // without trying later lists.
                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) {
                                if (SelectedLamp.ListLampDrivers[0].BllSName == "BLL DALI") {
                                    //DALI DEFAULT STATIC SCENE
                                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_W) {
                                        // This comparison upper-cases the device type, while the
                                        // later checks compare it as stored.
                                        foreach (StaticScene SS in App.DefaultNewWStaticSceneList) {
                                            if (SS.BllNameScene == StaticSceneName) {
                                                return SS;
                                            }
                                        }
                                    }
                                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_TW) {
                                        foreach (StaticScene SS in App.DefaultNewTwStaticSceneList) {
                                            if (SS.BllNameScene == StaticSceneName) {
                                                return SS;
                                            }
                                        }
                                    }
                                    return null;
                                }
                            }
                            // For white devices on firmware 101–104 or 112+, a name not in the W
                            // default list returns null. It does not fall through to the general
                            // list.
                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) {
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)) {
                                    foreach (StaticScene SS in App.DefaultNewWStaticSceneList) {
                                        if (SS.BllNameScene == StaticSceneName) {
                                            return SS;
                                        }
                                    }
                                    return null;
                                }
                            }
                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) {
                                // Tunable white devices follow the same rule with the TW default
                                // list.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)) {
                                    foreach (StaticScene SS in App.DefaultNewTwStaticSceneList) {
                                        if (SS.BllNameScene == StaticSceneName) {
                                            return SS;
                                        }
                                    }
                                    return null;
                                }
                            }
                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) {
                                // RGB and RGBW devices follow the same rule with the RGB default
                                // list.
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB || SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel =="DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB || SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW))) {
                                    foreach (StaticScene SS in App.DefaultNewRgbStaticSceneList) {
                                        if (SS.BllNameScene == StaticSceneName) {
                                            return SS;
                                        }
                                    }
                                    return null;
                                }
                            }
                            // Reached only by firmware versions and device types not claimed
                            // above.
                            foreach (StaticScene SS in App.DefaultStaticSceneList) {
                                if (SS.BllNameScene == StaticSceneName) {
                                    return SS;
                                }
                            }

                        }
                        else {
                            // The stored external name carries both a lamp name and a scene name.
                            // They are split by the two helper calls and matched against that
                            // lamp's driver at CurrentDriver.
                            foreach (LampDetails LD in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
                                if (LD.LampName == GetLampNameByStoredScene(StaticSceneName)) {
                                    foreach (StaticScene SS in LD.ListLampDrivers[CurrentDriver].ListDriverScenes) {
                                        if (SS.BllNameScene == GetSceneNameByStoredScene(StaticSceneName)) {
                                            return SS;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // Groups ignore the lamp and firmware and use one shared default list.
                        foreach (StaticScene SS in App.DefaultGroupStaticSceneList) {
                            if (SS.BllNameScene == StaticSceneName) {
                                return SS;
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            // Also reached when no list contains the name.
            return null;
        }


        /// <summary>
        /// Removes the selected lamp, matched by name, from the network configuration and saves the
        /// result. Returns true after the save sequence, or false if any step throws.
        /// </summary>
        private async Task<bool> DeleteLamp() {

            try {


                //delete the driver from all lamp configuration
                for (int u = 0; u < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; u++) {
                    if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].LampName) {

                        // Drivers are removed from the end. For a lamp with two drivers: j=2
                        // removes index 1, and j=1 removes index 0. The count is then zero, so the
                        // lamp itself is removed and the loop ends.
                        for (int j = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers.Count; j >= 0; j--) {


                            if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers.Count>0)
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers.RemoveAt(j - 1);

                            //delete the lamp if it has no drivers
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers.Count == 0) {
                                // A lamp that already had no drivers is removed on the first pass.
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(u);
                                break;
                            }
                        }
                    }
                }

                //update the configuration file in settings
                App.CurrentConfiguration.UpdateConfigurationString();
                // The save order matters: the configuration string must be rebuilt before it is
                // compressed and written for this network id.
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                //update the configuration file in the cloud
                if (App.CurrentUser.CloudEnabled) {
                    // Cloud refresh is requested only for users with cloud enabled.
                    // CheckIfRefreshcloud below still records the network id either way.
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                //save the configuration id that should be updated
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // True means the configuration was saved.
                return true;
            }
            catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Renames the selected lamp, or the current group when one is selected, and saves the
        /// configuration. Rejected names show an error popup but still return true. Only an
        /// exception returns false, and in that case nothing more is saved.
        /// </summary>
        private async Task<bool> RenameLampGroup(string NewName) {
            try {
                if (CurrentGroup == null) {
                    // Only names accepted by CheckDeviceNameInserted are applied. The first
                    // configuration lamp with the old name is renamed, and so is SelectedLamp.
                    if (this.CheckDeviceNameInserted(NewName)) {
                        //is lamp rename
                        for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++) {
                            if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName) {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName = NewName;
                                SelectedLamp.LampName = NewName;
                                break;
                            }
                        }
                    }
                    else {
                        AlertPopup thePopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName);
                        await Navigation.PushPopupAsync(thePopup);
                        // Returns before the save sequence, so a rejected name changes nothing on
                        // disk.
                        return true;
                    }
                }
                //group is being renamed
                else {
                    // Group names must be non-empty and at most 25 characters. RenameGroup can
                    // still refuse the name, and that shows the same error.
                    if (NewName != "" && NewName.Length <= 25) {
                        if (App.CurrentConfiguration.RenameGroup(CurrentGroup.Id, NewName)) {
                            // The page shows a group through SelectedLamp, so its name is updated
                            // as well.
                            SelectedLamp.LampName = NewName;
                        }
                        else {
                            AlertPopup thePopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName);
                            await Navigation.PushPopupAsync(thePopup);
                            return true;
                        }
                    }
                    else {
                        AlertPopup thePopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName);
                        await Navigation.PushPopupAsync(thePopup);
                        return true;
                    }
                }

                //update the configuration file in settings
                App.CurrentConfiguration.UpdateConfigurationString();
                // This is the same save sequence used after deleting a lamp.
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                //update the configuration file in the cloud
                if (App.CurrentUser.CloudEnabled) {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                //save the configuration id that should be updated
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                return true;
            }

            catch (Exception) {
                return false;
            }
        }
        /// <summary>
        /// Renames the scene named in NameSceneToUpdate for each driver of the selected lamp, while
        /// a loading popup is shown. The change is saved and the matching scene label is updated.
        /// Returns true on success or on a rejected name, and false if anything throws.
        /// </summary>
        private async Task<bool> RenameStaticScene(string NewSceneName) {

            // The page is created before the try block so the catch can always reference it when
            // removing the popup.
            LoadingPopupPage WaitingPage = new LoadingPopupPage(false);

            try {
                if (this.CheckSceneNameInserted(NewSceneName)) {


                    WaitingPage = new LoadingPopupPage(false);
                    await Navigation.PushPopupAsync(WaitingPage);

                    // The lookup uses driver 0, so the result may be a default scene rather than a
                    // saved one. If the lookup returns null, reading its id throws and the method
                    // returns false.
                    StaticScene ssToUpdate = GetCurrentStaticScene(NameSceneToUpdate);

                    for (int u = 0; u < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; u++) {
                        if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].LampName) {

                            for (int j = 0; j < SelectedLamp.ListLampDrivers.Count; j++) {
                                bool existsSceneX = false;
                                // Scenes are matched by id, not by name, in each driver's saved
                                // list of the matching configuration lamp.
                                for (int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers[j].ListDriverScenes.Count; k++) {
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == ssToUpdate.BllIdScene) {

                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = NewSceneName;
                                        existsSceneX = true;
                                        break;
                                    }
                                }
                                if (!existsSceneX) {
                                    // A default scene not yet saved for a driver is added as a
                                    // saved entry. The name and the four channel values are joined
                                    // with '#'. For example, id 2 with white 800 and no colour,
                                    // renamed to Evening, gives "Evening#800#0#0#0".
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[u].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(ssToUpdate.BllIdScene, NewSceneName + "#" + ssToUpdate.BllWhiteSceneValue.ToString() + "#" + ssToUpdate.BllRedSceneValue.ToString() + "#" + ssToUpdate.BllGreenSceneValue.ToString() + "#" + ssToUpdate.BllBlueSceneValue.ToString()));
                                }
                            }
                            // Only the first lamp with the selected name is updated.
                            break;
                        }
                    }

                    // Only scene ids 1 to 3 have labels on this page; other ids change the
                    // configuration only.
                    if (ssToUpdate.BllIdScene == 1) {
                        lblScene_1.Text = NewSceneName;
                    }
                    else if (ssToUpdate.BllIdScene == 2) {
                        lblScene_2.Text = NewSceneName;
                    }
                    else if (ssToUpdate.BllIdScene == 3) {
                        lblScene_3.Text = NewSceneName;
                    }
                }
                else {
                    AlertPopup thePopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName);
                    await Navigation.PushPopupAsync(thePopup);
                    // The loading popup has not been pushed yet at this point, so returning here
                    // leaves nothing to remove.
                    return true;
                }


                //update the configuration file in settings
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                //update the configuration file in the cloud
                if (App.CurrentUser.CloudEnabled) {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                //save the configuration id that should be updated
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // The loading popup is removed only after every save step has run.
                await Navigation.RemovePopupPageAsync(WaitingPage);

                return true;
            }

            catch (Exception) {
                // Removes the popup on any failure, including failures that happen after it was
                // pushed.
                await Navigation.RemovePopupPageAsync(WaitingPage);
                return false;
            }
        }
    }
}
