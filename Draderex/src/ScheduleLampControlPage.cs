/*
 * Writes the lamp's current colour values into a static scene slot, both in the in-memory network
 * configuration and on the lamp over Bluetooth, then saves the configuration. SaveStaticScene
 * finds the selected lamp in App.CurrentConfiguration by name. For each driver index it either
 * updates the stored scene that has the target scene id or appends a new one. DALI lamps, chosen
 * by the first driver's short name, get scene-store commands sent through a DALI interface
 * address; other lamps get one register write per colour channel, each followed by a fixed pause.
 * Afterwards the configuration string is rebuilt and saved, and the matching scene label on the
 * page is renamed.
 */
using System;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using static Draderex.ControlDriver;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        /// <summary>
        /// Returns true both when the scene is saved and when the name is rejected, in which case
        /// an alert is shown instead. It returns false only when an exception is caught, including
        /// a non-numeric firmware string, after removing the waiting popup. SelectedLamp and
        /// NameSceneToUpdate are read from the page, so both must be set before calling.
        /// </summary>
        async Task<bool> SaveStaticScene(string NewSceneName)
        {
            // Created up front so the catch block always has a page reference to remove, even if
            // the failure happens before the popup is pushed.
            LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "", false);

            try
            {
                // When this check fails, nothing is written to the configuration or sent to the
                // lamp; the else branch only shows an error alert.
                if (CheckSceneNameInserted(NewSceneName))
                {
                    // This is the instance actually pushed, and the one later removed both on
                    // success and in the catch block.
                    WaitingPage = new LoadingPopupPage(false, "", "", false);
                    await Navigation.PushPopupAsync(WaitingPage);

                    // The scene id from this object decides which stored scene is overwritten,
                    // which register index the commands address, and which label is renamed at the
                    // end.
                    StaticScene TemporaryStaticScene = GetCurrentStaticScene(NameSceneToUpdate, 0, false);

                    // Lamps are matched by LampName, not by id. The break at the end of the body
                    // stops after the first match, so with duplicate names only the first lamp in
                    // the list is updated.
                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; j++)
                        if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].LampName)
                        {
                            // Driver i of the selected lamp is paired with driver i of the
                            // configuration lamp. Both lists must hold the drivers in the same
                            // order, and the configuration lamp needs at least as many drivers as
                            // SelectedLamp.
                            for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                                {
                                    // Stays false when no scene on this driver carries the target
                                    // id, which sends control to the append branch below.
                                    bool NewStaticSceneBool = false;

                                    int k;
                                    // k is declared outside the loop because the append branch
                                    // reuses it. When no match is found, k ends equal to the old
                                    // Count, which is exactly the index where the newly added
                                    // scene lands. For example, with 2 stored scenes k ends at 2,
                                    // and Add puts the new scene at index 2.
                                    for (k = 0; k < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Count; k++)
                                    {
                                        // Scenes are identified by BllIdScene alone; the name is
                                        // not part of the match, so renaming an existing slot
                                        // keeps its id.
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllIdScene == TemporaryStaticScene.BllIdScene)
                                        {
                                            // The name is overwritten before any command is sent.
                                            // If a later step throws, the renamed entry stays in
                                            // memory, but the configuration file is not saved on
                                            // that path.
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllNameScene = NewSceneName;

                                            // The DALI choice is made from the first driver's
                                            // short name, compared case-insensitively via ToUpper,
                                            // and applies to every driver index of the lamp.
                                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                            {
                                                // RGB and RGBW put white on a 0–1000 scale, TW
                                                // stores 0 for white on this path, and other control
                                                // types copy BllWhiteValue unchanged. Example:
                                                // WhiteValue 128 gives 128*1000/255 = 501 with
                                                // integer division, and 255 gives 1000.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGBW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = (SelectedLamp.ListLampDrivers[i].WhiteValue * 1000) / 255;
                                                else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = 0;
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].BllWhiteValue;

                                                // Negative white results are clamped to 0; on this
                                                // DALI path only white gets this clamp.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = 0;
                                                // Uses the same 0–255 to 0–1000 integer scaling as
                                                // white, so 64 becomes 64000/255 = 250.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue = (SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255;
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue = (SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255;
                                                // For TW drivers the blue slot is forced to 0 on the
                                                // DALI path, so only red and green carry colour
                                                // values.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue = 0;
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue = (SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255;

                                                // Firmware 103 and 104 take a single command with
                                                // the scene id as two digits; any other number takes
                                                // a two-command sequence. Int32.Parse throws on a
                                                // non-numeric version, which lands in the catch and
                                                // returns false.
                                                if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                                {
                                                    // Built from the lamp's DALI interface address, the
                                                    // first driver's address, and "s" plus the scene id
                                                    // padded with ToString("D2"), so scene 3 is sent as
                                                    // "03".
                                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                                            + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + TemporaryStaticScene.BllIdScene.ToString("D2"), true);
                                                    // A one-second pause follows each DALI command
                                                    // before the next send or the next driver.
                                                    await Task.Delay(1000);
                                                }
                                                else
                                                {
                                                    // Both firmware cases address the first driver, so
                                                    // this command pair is sent once per driver index,
                                                    // always with the same address.
                                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                                            + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                                                    await Task.Delay(1000);
                                                    // The scene-specific code comes from
                                                    // GetDaliSetStaticSceneValue for the target scene
                                                    // id, and is sent only after "c033" and its
                                                    // one-second pause.
                                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                                            + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                                }
                                            }
                                            else
                                            {
                                                // Non-DALI white differs from DALI only for TW,
                                                // which keeps the raw WhiteValue unscaled; RGB and
                                                // RGBW still scale to 0–1000.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGBW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = (SelectedLamp.ListLampDrivers[i].WhiteValue * 1000) / 255;
                                                else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].WhiteValue;
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].BllWhiteValue;

                                                // Clamping before sending keeps a minus sign out of
                                                // the D5 text below, since (-5).ToString("D5") gives
                                                // "-00005".
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue = 0;
                                                // For a TW driver with white 0 and a scene id below
                                                // 10, the value 65535 is written instead of 0, while
                                                // the stored scene keeps 0.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue == 0 && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW && TemporaryStaticScene.BllIdScene < 10)
                                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene-1) + "" + 65535.ToString("D5"), true);
                                                else
                                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene-1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue.ToString("D5"), true);
                                                // Each register write is followed by a 600 ms pause,
                                                // so one driver on this path takes at least 2.4
                                                // seconds.
                                                await Task.Delay(600);
                                                // Red is recomputed from the slider and stored
                                                // before it is sent, so the configuration and the
                                                // lamp receive the same number.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue = (SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255;

                                                // Clamped to 0 in the same way as white.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue = 0;
                                                // The registers WI20, WI22, WI24 and WI26 carry
                                                // white, red, green and blue. Each command is the
                                                // driver address, the register, the scene id minus
                                                // one, then the value in five digits. Scene 3 with
                                                // red 501 gives "WI22" + "2" + "00501"; from scene
                                                // 11 the index part becomes two digits ("10").
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                                 // Green follows the same compute, clamp, send and
                                                 // wait pattern as red.
                                                 App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue = (SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255;

                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue = 0;
                                                // Sends the green value just stored, using the same
                                                // scene index as the white and red writes.
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                                // TW drivers store the raw BlueValue here, unscaled,
                                                // whereas the DALI path stores 0 for TW blue.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue = SelectedLamp.ListLampDrivers[i].BlueValue;
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue = (SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255;

                                                // Clamped before the blue write, the last of the
                                                // four registers for this driver.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue = 0;
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                            }

                                            // Marks the driver as handled. The break leaves the
                                            // scene search, so only the first scene with this id
                                            // on the driver is updated.
                                            NewStaticSceneBool = true;
                                            // Leaving here keeps k at the matched index, which the
                                            // append check below ignores because the flag is set.
                                            break;
                                        }
                                    }

                                    // Append branch: no stored scene on this driver has the target
                                    // id, so a new StaticScene is built from a '#'-separated
                                    // string of name, white, red, green and blue.
                                    if (!NewStaticSceneBool)
                                    {

                                        // Same DALI test as the update branch, again taken from
                                        // driver 0.
                                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                        {
                                            // If any of the four slider values is negative, the
                                            // whole scene is stored as zeros instead of clamping
                                            // each channel. Otherwise, name "Evening" with white
                                            // 255, red 128, green 0 and blue 64 becomes
                                            // "Evening#1000#501#0#250". The TW case below writes 0
                                            // for white and blue.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGBW)
                                            { if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
                                              else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[i].WhiteValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].BlueValue * 1000 / 255));
                                            }
                                            else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            { if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
                                              else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + 0));
                                            }
                                            else
                                            {
                                                // For other control types, white comes from
                                                // BllWhiteValue unscaled, and the negative check
                                                // also uses BllWhiteValue instead of WhiteValue.
                                                if (SelectedLamp.ListLampDrivers[i].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));

                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene,  NewSceneName + "#" + SelectedLamp.ListLampDrivers[i].BllWhiteValue + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].BlueValue * 1000 / 255));

                                            }

                                            // The DALI commands after an append mirror the update
                                            // branch: one "s" command for firmware 103 or 104,
                                            // otherwise "c033" followed by the scene-specific
                                            // code.
                                            if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + TemporaryStaticScene.BllIdScene.ToString("D2"), true);
                                                await Task.Delay(1000);
                                            }
                                            else
                                            {
                                                // Both commands use driver 0's address, as in the
                                                // update branch.
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                                        + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                                                await Task.Delay(1000);
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                                        + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                            }
                                        }
                                        else
                                        {
                                            // The non-DALI append writes the white register right
                                            // after adding. ListDriverScenes[k] is the scene just
                                            // appended, because k equals the list's old Count.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.RGBW)
                                            { if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[i].WhiteValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].BlueValue * 1000 / 255));
                                                // The white value is read back from the new scene
                                                // object rather than recomputed, so the lamp
                                                // receives whatever the StaticScene built from the
                                                // string holds.
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                            }
                                            else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            { if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[i].WhiteValue + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].BlueValue));
                                                // For TW the appended string carries raw WhiteValue
                                                // and BlueValue, and this write sends the white
                                                // value held by that scene.
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                            }
                                            else
                                            {
                                                // For other control types, the stored white value
                                                // comes straight from BllWhiteValue.
                                                if (SelectedLamp.ListLampDrivers[i].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));

                                                else
                                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene , NewSceneName + "#" + SelectedLamp.ListLampDrivers[i].BllWhiteValue + "#" + SelectedLamp.ListLampDrivers[i].RedValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].GreenValue * 1000 / 255 + "#" + SelectedLamp.ListLampDrivers[i].BlueValue * 1000 / 255));
                                                // Here a zero white value is replaced by 65535 for
                                                // scene ids below 11, without checking control type;
                                                // the stored scene still holds 0.
                                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue == 0 && TemporaryStaticScene.BllIdScene < 11)
                                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + "" + 65535.ToString("D5"), true);
                                                else 
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                                + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllWhiteSceneValue.ToString("D5"), true);
                                                await Task.Delay(600);
                                            }
                                            // Red, green and blue are sent for every non-DALI
                                            // control type after the white write. Each is read
                                            // from the appended scene at index k and followed by a
                                            // 600 ms pause.
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                            + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllRedSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                            + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllGreenSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1) + ""
                                            + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[i].ListDriverScenes[k].BllBlueSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                        }
                                            
                                    }
                                }
                            // Stops the lamp search after the first lamp whose name matched,
                            // whether or not any driver changed.
                            break;
                        }

                    // The configuration string is rebuilt from the edited objects before saving,
                    // so the save below includes the new scene values.
                    App.CurrentConfiguration.UpdateConfigurationString();
                    // Saved compressed under the network id; this runs only after all Bluetooth
                    // commands have completed.
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                    // The cloud refresh check runs only for users with cloud enabled; the next two
                    // calls run regardless.
                    if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                    App.Settings.SaveListNetworks();
                    // Runs for every user, keyed by the network id.
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                    // The popup is removed before the labels change, so the page is visible again.
                    await Navigation.RemovePopupPageAsync(WaitingPage);

                    // Only scene ids 1, 2 and 3 have labels on this page; any other id is saved
                    // but leaves the labels unchanged.
                    switch (TemporaryStaticScene.BllIdScene)
                    {
                        case 1:
                            lblScene_1.Text = NewSceneName;
                            break;
                        case 2:
                            lblScene_2.Text = NewSceneName;
                            break;
                        case 3:
                            lblScene_3.Text = NewSceneName;
                            break;
                    }

                    // Here true means the scene was written; callers cannot tell this apart from
                    // the rejected-name case below by the return value alone.
                    return true;
                }
                else
                {
                    // Shown when the name check fails; no waiting popup was pushed on this path.
                    var Err = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false, false);
                    await Navigation.PushPopupAsync(Err);
                    // Returns true even though nothing was saved.
                    return true;
                }
            }
            catch (Exception Ex)
            {
                // Removes the waiting page whichever step failed. Configuration edits made before
                // the exception stay in memory but are not written to the file.
                await Navigation.RemovePopupPageAsync(WaitingPage);
                // false signals only a caught exception.
                return false;
            }
        }
    }
}
