/*
 * Handles the scene actions of the dynamic scene color page: confirming a scene, playing a static
 * scene on the selected lamp or group, and renaming or deleting the selected lamp, group or scene.
 * Playing a scene first resolves a StaticScene through GetCurrentStaticScene, sends Bluetooth
 * commands built from it, and then copies its values into the selected lamp's drivers before
 * refreshing the controls. The rename and delete methods edit App.CurrentConfiguration in place
 * and then run the same persistence sequence: regenerate the configuration string, save it
 * compressed under the network id, run the cloud refresh checks and save the network list. They
 * share SelectedLamp and CurrentGroup, and a non-null CurrentGroup switches scene playback, scene
 * lookup and renaming to group behavior.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {
        /// <summary>
        /// Acts only while canvasView is visible. It pulses the button, then awaits
        /// SaveColorDynamicScene for IdScene before closing the modal page, so the page closes only
        /// after the save has finished. Any exception ends the handler without closing the page.
        /// </summary>
        async void btnConfirmScene_Clicked(System.Object sender, System.EventArgs e)
        {
            try
            {
                if (canvasView.IsVisible)
                {
                    // The pulse scales to 1.1 over 50 ms, holds for 100 ms and scales back over 50
                    // ms, so saving starts about 200 ms after the tap.
                    await btnConfirmScene.ScaleTo(1.1, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnConfirmScene.ScaleTo(1, 50, Easing.Linear);

                    await SaveColorDynamicScene(IdScene);
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Plays the named static scene on the selected lamp or on CurrentGroup, then mirrors the
        /// scene into the drivers' stored color values. isExternalScene selects a scene stored on
        /// another lamp, which is sent as direct color writes instead of a scene recall command.
        /// The method is async void, so callers cannot await it, and any exception is caught and
        /// discarded.
        /// </summary>
        private async void PlayStasticScene(string StaticSceneName, bool isExternalScene = false)
        {
            try
            {
                // The scene resolved for driver 0 decides whether commands are sent; the state
                // update further down resolves the scene again for each driver index.
                StaticScene TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, 0, isExternalScene);
                // Commands go out only with the canvas shown, a connected Bluetooth device and a
                // resolved scene. The state update below does not depend on the first two
                // conditions.
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null && TemporaryStaticScene != null)
                {
                    if (CurrentGroup == null)
                    {
                        if (!isExternalScene)
                        {
                            // With several drivers, the recall is addressed by the first driver's
                            // BllUnitId with the LU prefix, not by each driver's address. The
                            // scene id is padded to three digits with "D3", so id 7 becomes "007".
                            // Each recall is followed, 500 ms later, by a second fixed command to
                            // the same target.
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                // The driver name is compared after ToUpper, so case does not
                                // matter here. A DALI driver gets a single command routed through
                                // the lamp's DALI interface address, carrying the driver's bus
                                // address and the recall value from GetDaliRecallStaticSceneValue,
                                // with no follow-up command.
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                    await Task.Delay(500);
                                }
                                else
                                {
                                    // Any other single driver is addressed by its BllAddress with
                                    // the LN prefix, using the same recall and follow-up pair as
                                    // the multi-driver case.
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                                    await Task.Delay(500);
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                                }
                            }
                        }
                        else
                        {
                            // External scenes are not recalled by id. Each driver gets a color
                            // write chosen by its ControlType, then, 500 ms later, a fixed command
                            // to that driver's address. A driver whose control type matches no
                            // case gets no color write but still receives the follow-up command.
                            foreach (LampDriverDetails Driver in SelectedLamp.ListLampDrivers)
                            {
                                switch (Driver.ControlType)
                                {
                                    case ControlDriver.RGB:
                                    case ControlDriver.RGBW:
                                        // RGB and RGBW scale all four channels from thousandths to
                                        // 0–255 with integer arithmetic: 500 gives 500*255/1000 =
                                        // 127, and 1000 gives 255.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, (TemporaryStaticScene.BllWhiteSceneValue*255)/1000, (TemporaryStaticScene.BllRedSceneValue * 255) / 1000, (TemporaryStaticScene.BllGreenSceneValue * 255) / 1000, (TemporaryStaticScene.BllBlueSceneValue * 255) / 1000, false, false);
                                        break;
                                    case ControlDriver.W:
                                    case ControlDriver.WW:
                                    case ControlDriver.WWDirect:
                                    case ControlDriver.WWIndirect:
                                        // White-only driver types send the raw white scene value
                                        // unscaled and zero for the three color channels.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, TemporaryStaticScene.BllWhiteSceneValue, 0, 0, 0, false, true);
                                        break;
                                    case ControlDriver.TW:
                                        // TW sends white and blue unscaled while red and green are
                                        // scaled, the same channel treatment the special TW branch
                                        // uses below when storing driver values.
                                        App.Bluetooth.CmdWriteColor(Driver.BllAddress, TemporaryStaticScene.BllWhiteSceneValue, (TemporaryStaticScene.BllRedSceneValue * 255) / 1000, (TemporaryStaticScene.BllGreenSceneValue * 255) / 1000, TemporaryStaticScene.BllBlueSceneValue, true, false);
                                        break;
                                }
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WF1001", true);
                            }
                        }

                    }
                    else
                    {
                        // A group is addressed by its group address with the LG prefix. The scene
                        // id is padded to three digits as for lamps, followed by the same fixed
                        // command.
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }
                // Runs whether or not commands were sent. For a single lamp with a resolved scene,
                // each driver i gets the scene resolved for its own index, and its stored values
                // are set from that scene; a driver whose lookup returns null keeps its old
                // values.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null && TemporaryStaticScene != null)
                {
                    for(int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, i, isExternalScene);
                        if(TemporaryStaticScene != null)
                        {
                            // Special TW handling applies when the first driver's firmware
                            // version, parsed as an integer, is at least 112 or one of 101 to 104,
                            // and its device type text equals the TW resource string. The test
                            // always reads driver 0, even while driver i is being updated.
                            if ((Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) && (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel.ToString() == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW)))
                            {
                                //This is a special handling for the driver that speak RGBW but do the same as TW
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                // In this branch red and green are scaled while blue and white
                                // keep the raw scene values, matching the TW color write above.
                                SelectedLamp.ListLampDrivers[i].RedValue = (TemporaryStaticScene.BllRedSceneValue * 255) / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = (TemporaryStaticScene.BllGreenSceneValue * 255) / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = TemporaryStaticScene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
                            }
                            else
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = (TemporaryStaticScene.BllRedSceneValue * 255) / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = (TemporaryStaticScene.BllGreenSceneValue * 255) / 1000;
                                // All four channels are scaled here, so a white value of 800 gives
                                // WhiteValue 800*255/1000 = 204, while BllWhiteValue keeps the
                                // unscaled 800.
                                SelectedLamp.ListLampDrivers[i].BlueValue = (TemporaryStaticScene.BllBlueSceneValue * 255) / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = (TemporaryStaticScene.BllWhiteSceneValue * 255) / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
                            }
                        }
                    }
                    // Called once, after every driver has been updated, so the controls are
                    // redrawn from the final values.
                    RefreshControlDisplayed(false, false);
                }
                else
                {
                    // Reached when a group is selected or no scene was resolved. The first
                    // driver's display values are reset to full: 255 for the scaled channels and
                    // 1000 for BllWhiteValue. In the special TW case only red and green are reset.
                    if ((Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) && (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel.ToString() == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW)))
                    {
                        //This is a special handling for the driver that speak RGBW but do the same as TW
                        SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                    }
                    else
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
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Resolves a scene name to a StaticScene for driver index CurrentDriver and returns the
        /// first name match, or null. With a group, only the default group list is searched. For an
        /// external scene, the lamp and scene names come from the stored-scene helpers. Otherwise
        /// the lamp's own stored scenes come first, then a default list chosen by the first
        /// driver's firmware and type, then the general default list. Any exception, such as
        /// firmware text that Int32.Parse cannot read, also gives null.
        /// </summary>
        private StaticScene GetCurrentStaticScene(string StaticSceneName, int CurrentDriver = 0, bool IsExternalScene = false)
        {
            try
            {
                // A lamp without drivers gives null directly.
                if (SelectedLamp.ListLampDrivers.Count > 0)
                {
                    if (CurrentGroup == null)
                    {
                        if (!IsExternalScene)
                        {
                            // The lamp is matched by name, not by reference, and its stored scenes
                            // for CurrentDriver take precedence over every default list.
                            foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                            {
                                if (Lamp.LampName == SelectedLamp.LampName)
                                {
                                    foreach (StaticScene Scene in Lamp.ListLampDrivers[CurrentDriver].ListDriverScenes)
                                    {
                                        if (Scene.BllNameScene == StaticSceneName)
                                        {
                                            return Scene;
                                        }
                                    }
                                }
                            }
                            // For firmware 101 to 104 with a driver named exactly "BLL DALI" (no
                            // ToUpper, unlike PlayStasticScene), a W or TW type picks the default
                            // W or TW list. Any other outcome returns null and never reaches the
                            // later lists.
                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName == "BLL DALI")
                                {
                                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_W)
                                    {
                                        foreach (StaticScene Scene in App.DefaultNewWStaticSceneList)
                                        {
                                            if (Scene.BllNameScene == StaticSceneName)
                                            {
                                                return Scene;
                                            }
                                        }
                                    }
                                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_TW)
                                    {
                                        foreach (StaticScene Scene in App.DefaultNewTwStaticSceneList)
                                        {
                                            if (Scene.BllNameScene == StaticSceneName)
                                            {
                                                return Scene;
                                            }
                                        }
                                    }
                                    return null;
                                }
                            }
                            // This block and the next two repeat the same firmware test and pick a
                            // default list by the first driver's type: W, then TW, then RGB or
                            // RGBW. Once a type matches, a failed name search returns null instead
                            // of falling through to the general default list.
                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_W || (SelectedLamp.ListLampDrivers[0].BllDeviceModel.ToString() == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_W))
                                {
                                    foreach (StaticScene Scene in App.DefaultNewWStaticSceneList)
                                    {
                                        if (Scene.BllNameScene == StaticSceneName)
                                        {
                                            return Scene;
                                        }
                                    }
                                    return null;
                                }
                            }
                            // Same firmware test; the TW type selects the default TW list.
                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel.ToString() == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_TW))
                                {
                                    foreach (StaticScene Scene in App.DefaultNewTwStaticSceneList)
                                    {
                                        if (Scene.BllNameScene == StaticSceneName)
                                        {
                                            return Scene;
                                        }
                                    }
                                    return null;
                                }
                            }
                            // Same firmware test; RGB or RGBW selects the default RGB list.
                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_RGB || SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_RGBW || (SelectedLamp.ListLampDrivers[0].BllDeviceModel.ToString() == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_RGB || SelectedLamp.ListLampDrivers[0].BllDeviceType.ToString() == AppResources.txtType_RGBW)))
                                {
                                    foreach (StaticScene Scene in App.DefaultNewRgbStaticSceneList)
                                    {
                                        if (Scene.BllNameScene == StaticSceneName)
                                        {
                                            return Scene;
                                        }
                                    }
                                    return null;
                                }
                            }
                            // General fallback, reached for other firmware versions or types and
                            // for the 101 to 104 DALI case only when its driver name differs.
                            foreach (StaticScene Scene in App.DefaultStaticSceneList)
                            {
                                if (Scene.BllNameScene == StaticSceneName)
                                {
                                    return Scene;
                                }
                            }
                        }
                        else
                        {
                            // For an external scene, the stored-scene string is passed to
                            // GetLampNameByStoredScene and GetSceneNameByStoredScene to select the
                            // lamp and the scene name. Both helpers are called again on each
                            // iteration.
                            foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                            {
                                if (Lamp.LampName == GetLampNameByStoredScene(StaticSceneName))
                                {
                                    foreach (StaticScene Scene in Lamp.ListLampDrivers[CurrentDriver].ListDriverScenes)
                                    {
                                        if (Scene.BllNameScene == GetSceneNameByStoredScene(StaticSceneName))
                                        {
                                            return Scene;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Groups ignore CurrentDriver and the firmware checks and use only the
                        // default group list.
                        foreach (StaticScene Scene in App.DefaultGroupStaticSceneList)
                        {
                            if (Scene.BllNameScene == StaticSceneName)
                            {
                                return Scene;
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
            }
            // Reached when nothing matched or an exception was caught.
            return null;
        }

        /// <summary>
        /// Removes the configuration lamp whose name matches SelectedLamp, then saves the
        /// configuration. Returns true after saving. An exception returns false and skips every
        /// later persistence step.
        /// </summary>
        private async Task<bool> DeleteLamp()
        {
            try
            {
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                    {
                        // Drivers are removed from last to first. With two drivers, j=2 removes
                        // index 1, and j=1 removes index 0. The list is then empty, so the lamp
                        // entry itself is removed and the inner loop stops.
                        for (int j = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j >= 0; j--)
                        {
                            if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count > 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(j - 1);
                            }
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count == 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                                break;
                            }
                        }
                    }
                }

                // The configuration string is regenerated first because the save writes
                // ConfigurationString; saving first would store the old state.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                // The cloud refresh runs only for cloud-enabled users, while SaveListNetworks and
                // CheckIfRefreshcloud run in every case.
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Without a group, validates the name with CheckDeviceNameInserted and renames the first
        /// matching configuration lamp and SelectedLamp. With a group, the name must be non-empty
        /// and at most 25 characters, and short-circuit evaluation calls RenameGroup only after
        /// both checks pass. A rejected name shows an alert and returns true without saving, so
        /// only an exception gives false.
        /// </summary>
        private async Task<bool> RenameLampGroup(string NewName)
        {
            try
            {
                if (CurrentGroup == null)
                {
                    if (CheckDeviceNameInserted(NewName))
                    {

                        for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                        {
                            if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                            {
                                // Both the configuration entry and SelectedLamp are renamed,
                                // because the lookups in this page match lamps by comparing
                                // against SelectedLamp.LampName.
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName = NewName;
                                SelectedLamp.LampName = NewName;
                                break;
                            }
                        }
                    }
                    else
                    {
                        AlertPopup n = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName, false, false, false);
                        await Navigation.PushPopupAsync(n, true);
                        return true;
                    }
                }
                else
                {
                    if (NewName != "" && NewName.Length <= 25 && App.CurrentConfiguration.RenameGroup(CurrentGroup.Id, NewName))
                    {
                        // In group mode SelectedLamp.LampName also takes the new group name.
                        SelectedLamp.LampName = NewName;
                    }
                    else
                    {
                        AlertPopup n = new AlertPopup(AppResources.txtError_000, AppResources.txtBadGroupName, false, false, false);
                        await Navigation.PushPopupAsync(n, true);
                        return true;
                    }
                    
                }
                // Same persistence sequence as DeleteLamp, reached only after a successful rename.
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
            catch (Exception ex)
            {
                return false;
            }
        }


        /// <summary>
        /// Renames the scene found under NameSceneToUpdate on every driver of the selected lamp,
        /// matching stored scenes by BllIdScene rather than by name. A driver without that scene
        /// gets a new stored copy. Then the matching label is updated, the configuration is saved,
        /// and a waiting popup stays visible while this runs.
        /// </summary>
        private async Task<bool> RenameStaticScene(string NewSceneName)
        {
            // Created before the try so the catch block always has an instance to remove.
            LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "", false);
            try
            {
                if (CheckSceneNameInserted(NewSceneName))
                {
                    // A fresh instance is pushed only after the name passes validation, so a
                    // rejected name never shows the waiting popup.
                    WaitingPage = new LoadingPopupPage(false, "", "", false);
                    await Navigation.PushPopupAsync(WaitingPage, true);
                    // The lookup uses the defaults, driver 0 and a non-external scene, so the
                    // scene may come from a default list rather than from the lamp's stored
                    // scenes.
                    StaticScene Scene = GetCurrentStaticScene(NameSceneToUpdate);
                    for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                    {
                        if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                        {
                            for (int j = 0; j < SelectedLamp.ListLampDrivers.Count; j++)
                            {
                                // Records whether driver j already stores a scene with this id.
                                bool SceneToReplace = false;
                                for(int k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; k++)
                                {
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllIdScene == Scene.BllIdScene)
                                    {
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[k].BllNameScene = NewSceneName;
                                        SceneToReplace = true;
                                        break;
                                    }
                                }
                                if(!SceneToReplace)
                                {
                                    // The new entry is built from a '#'-separated string of name,
                                    // white, red, green and blue. For the name "Evening" with
                                    // values 800, 1000, 500 and 0 this gives
                                    // "Evening#800#1000#500#0". A scene that came from a default
                                    // list is stored on the driver under its new name.
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(Scene.BllIdScene, NewSceneName + '#' + Scene.BllWhiteSceneValue.ToString() + '#' + Scene.BllRedSceneValue.ToString() + '#' + Scene.BllGreenSceneValue.ToString() + '#' + Scene.BllBlueSceneValue.ToString()));
                                }
                            }
                            // Only the first lamp with a matching name is updated.
                            break;
                        }
                    }
                    // Only scene ids 1 to 3 have labels on this page; other ids change no label.
                    if (Scene.BllIdScene == 1)
                    {
                        lblScene_1.Text = NewSceneName;
                    }
                    else if (Scene.BllIdScene == 2)
                    {
                        lblScene_2.Text = NewSceneName;
                    }
                    else if (Scene.BllIdScene == 3)
                    {
                        lblScene_3.Text = NewSceneName;
                    }

                }
                else
                {
                    AlertPopup n = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false, false);
                    await Navigation.PushPopupAsync(n, true);
                    return true;
                }
                // Saves with the same sequence as the other methods, and the waiting popup is
                // removed only after every save step has run.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                await Navigation.RemovePopupPageAsync(WaitingPage, true);
                return true;
            }
            catch (Exception ex)
            {
                // On an exception, the waiting popup is removed and false is returned.
                await Navigation.RemovePopupPageAsync(WaitingPage, true);
                return false;
            }
        }
    }
}
