/*
 * Saves the color currently set on the selected lamp as a named static scene. It updates or adds
 * the scene record in the in-memory network configuration and sends the scene values to the lamp
 * over Bluetooth. SaveStaticScene checks the name, shows a waiting popup, finds the matching lamp
 * in App.CurrentConfiguration by name, and then walks the lamp's drivers by index, either
 * rewriting an existing scene with the same scene id or appending a new one. DALI lamps,
 * recognized by the first driver's short name, are programmed through the DALI interface address,
 * while other lamps get one register write per color channel. Once the drivers are done, the
 * configuration string is rebuilt and saved locally, a cloud refresh is checked, and the matching
 * scene label on the page is renamed.
 */
using System;
using System.Threading.Tasks;
using System.Timers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;

using SkiaSharp.Views.Forms;

using Color = SkiaSharp.SKColor;

using SkiaSharp;
using Syncfusion.SfCalendar.XForms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Returns true both when the scene was stored and when the name was rejected with an
        /// alert, and returns false only when an exception is caught, after closing the waiting
        /// popup. The scene id comes from GetCurrentStaticScene, and all values written come from
        /// SelectedLamp's drivers, mostly scaled from 0–255 to 0–1000 with integer arithmetic, so
        /// 255 gives 1000 and 128 gives 128000 / 255 = 501.
        /// </summary>
        private async Task<Boolean> SaveStaticScene(String NewSceneName)
        {
            // Assigned before the try so the catch block always has a page instance to remove; the
            // popup actually shown is the one created again once the name passes the check.
            LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "", false);
            StaticScene TemporaryStaticScene;

            try
            {
                //Check in the new name is empty
                if (CheckSceneNameInserted(NewSceneName))
                {
                    WaitingPage = new LoadingPopupPage(false, "", "", false);
                    // The popup stays up for the whole Bluetooth sequence, which takes at least
                    // 2.4 seconds of pauses per non-DALI driver, and is removed only after saving
                    // or in the catch.
                    await Navigation.PushPopupAsync(WaitingPage);

                    // Only BllIdScene of this scene is used below: it is the key for finding an
                    // existing driver scene, the scene number in every command, and the selector
                    // for which label is renamed.
                    TemporaryStaticScene = GetCurrentStaticScene(NameSceneToUpdate, 0, false);

                    // Lamps are matched by LampName, not by reference, so the first network lamp
                    // with the same name as SelectedLamp is the one updated; the break after its
                    // drivers ends the search.
                    for (int x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; x++)
                    {
                        if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].LampName)
                        {
                            // Driver index i is used for both SelectedLamp.ListLampDrivers and the
                            // network lamp's ListLampDrivers, so both lists must hold the same
                            // drivers in the same order; a network lamp with fewer drivers makes
                            // the indexer throw, which ends in the catch with a false result.
                            for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                            {
                                Boolean WasPresent = false;
                                int j = 0;

                                // j is declared outside the loop because, when no scene matches,
                                // it is left equal to the old scene count, which is exactly the
                                // index the new scene gets after Add in the not-present branch
                                // below.
                                for (; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Count; j++)
                                {
                                    // A scene with the same id is updated in place: its name is
                                    // replaced and its four channel values recomputed, so saving
                                    // again under the same id does not add a second entry.
                                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllIdScene == TemporaryStaticScene.BllIdScene)
                                    {
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllNameScene = NewSceneName;

                                        // DALI handling is chosen from driver 0's short name for
                                        // every driver, compared case-insensitively through
                                        // ToUpper.
                                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                        {
                                            // On the DALI path, RGB and RGBW store white scaled to
                                            // 0–1000, tunable white stores 0 for white, and any
                                            // other type copies BllWhiteValue unscaled.
                                            if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGB) || (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGBW))
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].WhiteValue * 1000 / 255;
                                            }
                                            else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = 0;
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].BllWhiteValue;
                                            }

                                            // BllWhiteValue is copied unscaled and unchecked
                                            // above, so this clamp keeps the stored white at 0 or
                                            // more for every type.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue < 0) App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = 0;

                                            // Red and green are stored on the 0–1000 scale for
                                            // every DALI driver type; for example a red of 51
                                            // becomes 51000 / 255 = 200.
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue = (SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255;
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue = (SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255;

                                            // Tunable white drivers on DALI keep blue at 0, just
                                            // as their white value was set to 0 above.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue = 0;
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue = (SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255;
                                            }

                                            // int.Parse throws if BllFwVersion is not a plain
                                            // integer, which lands in the catch. Firmware 103 and
                                            // 104 take a single command with the two-digit scene
                                            // id, so scene 3 is sent as "s03"; any other version
                                            // is first sent "c033", then the code
                                            // GetDaliSetStaticSceneValue returns for the scene id.
                                            if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                            {
                                                // The command targets the DALI interface found from
                                                // the lamp id and driver 0's address, so it is sent
                                                // once per matched driver but always to the same
                                                // destination.
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + TemporaryStaticScene.BllIdScene.ToString("D2"), true);
                                                await Task.Delay(1000);
                                            }
                                            else
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                                                // A one second pause separates the two DALI commands
                                                // so the scene code does not follow "c033"
                                                // immediately.
                                                await Task.Delay(1000);
                                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                            }
                                        }
                                        else
                                        {
                                            // Outside DALI the white value is stored and then
                                            // sent: RGB and RGBW scale WhiteValue to 0–1000,
                                            // tunable white copies WhiteValue unscaled, and other
                                            // types copy BllWhiteValue.
                                            if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGB) || (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGBW))
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].WhiteValue * 1000 / 255;
                                            }
                                            else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].WhiteValue;
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[i].BllWhiteValue;
                                            }

                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue < 0) App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue = 0;

                                            // A stored white of 0 on a tunable white driver with a
                                            // scene id below 10 is sent as UInt16.MaxValue, 65535,
                                            // instead of 00000; the stored scene value itself
                                            // stays 0.
                                            if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue == 0) &&
                                                    (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW) &&
                                                    (TemporaryStaticScene.BllIdScene < 10))
                                            {
                                                // Register writes are built as "SMS LN" + driver
                                                // address + register + zero-based scene number +
                                                // five-digit value; for scene 2 and white 300 the
                                                // tail is "WI20" + "1" + "00300".
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + UInt16.MaxValue.ToString("D5"), true);
                                            }
                                            else
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue.ToString("D5"), true);
                                            }
                                            // Each register write is followed by a 600 ms pause
                                            // before the next channel is sent, so a driver takes
                                            // four writes and 2.4 seconds of pauses.
                                            await Task.Delay(600);

                                            // Red is recomputed and clamped before sending; a
                                            // negative value would otherwise be formatted by D5
                                            // with a leading minus sign, such as "-00005".
                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue = (SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255;
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue < 0) App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue = 0;
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);

                                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue = (SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255;
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue < 0) App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue = 0;
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);

                                            // Tunable white stores BlueValue unscaled, like its
                                            // white value, while all other types scale blue to
                                            // 0–1000.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue = SelectedLamp.ListLampDrivers[i].BlueValue;
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue = (SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255;
                                            }

                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue < 0) App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue = 0;
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                        }

                                        // Marks the driver as handled so the add branch below is
                                        // skipped; the break stops the scan at the first scene
                                        // with this id.
                                        WasPresent = true;
                                        break;
                                    }
                                }
                                // No scene with this id exists for the driver, so a new
                                // StaticScene is appended with the id and a string made of the
                                // name followed by four '#'-separated values in white, red, green,
                                // blue order.
                                if (!WasPresent)
                                {
                                    if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGB) || (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGBW))
                                        {
                                            // If any of the four source values is negative, all
                                            // four are stored as 0 rather than clamping each one;
                                            // otherwise white 0, red 255, green 128, blue 0 gives
                                            // "Name#0#1000#501#0".
                                            if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + ((SelectedLamp.ListLampDrivers[i].WhiteValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255)));
                                            }
                                        }
                                        else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                        {
                                            if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                // For DALI tunable white the new entry keeps white
                                                // and blue at 0 and scales only red and green.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#0"));
                                            }
                                        }
                                        else
                                        {
                                            // Other driver types are checked with BllWhiteValue,
                                            // the value they store, instead of WhiteValue.
                                            if (SelectedLamp.ListLampDrivers[i].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + (SelectedLamp.ListLampDrivers[i].BllWhiteValue) + "#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255)));
                                            }
                                        }

                                        // New DALI scenes are programmed with the same
                                        // firmware-dependent commands as updated ones.
                                        if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + TemporaryStaticScene.BllIdScene.ToString("D2"), true);
                                            await Task.Delay(1000);
                                        }
                                        else
                                        {
                                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                                            await Task.Delay(1000);
                                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
                                        }
                                    }
                                    else
                                    {
                                        // Outside DALI the new entry is added first and then sent,
                                        // reading it back through index j, which now points at the
                                        // entry just appended.
                                        if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGB) || (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.RGBW))
                                        {
                                            if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + ((SelectedLamp.ListLampDrivers[i].WhiteValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255)));
                                            }
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                        }
                                        else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ControlType == ControlDriver.TW)
                                        {
                                            if (SelectedLamp.ListLampDrivers[i].WhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                // Tunable white stores white and blue unscaled here
                                                // too, matching the update branch above.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + (SelectedLamp.ListLampDrivers[i].WhiteValue) + "#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#" + (SelectedLamp.ListLampDrivers[i].BlueValue)));
                                            }
                                            await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                        }
                                        else
                                        {
                                            if (SelectedLamp.ListLampDrivers[i].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[i].RedValue < 0 || SelectedLamp.ListLampDrivers[i].GreenValue < 0 || SelectedLamp.ListLampDrivers[i].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#0#0#0#0"));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + (SelectedLamp.ListLampDrivers[i].BllWhiteValue) + "#" + ((SelectedLamp.ListLampDrivers[i].RedValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].GreenValue * 1000) / 255) + "#" + ((SelectedLamp.ListLampDrivers[i].BlueValue * 1000) / 255)));
                                            }

                                            // For the remaining types a stored white of 0 is sent
                                            // as 65535 when the scene id is below 11; RGB, RGBW
                                            // and tunable white send their stored white value
                                            // unchanged in this branch.
                                            if ((App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue == 0) && (TemporaryStaticScene.BllIdScene < 11))
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + UInt16.MaxValue.ToString("D5"), true);
                                            }
                                            else
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllWhiteSceneValue.ToString("D5"), true);
                                            }
                                            await Task.Delay(600);
                                        }

                                        // Red, green and blue are sent for every non-DALI type
                                        // after the white write, each read from the entry just
                                        // added and each followed by the same 600 ms pause.
                                        await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllRedSceneValue.ToString("D5"), true);
                                        await Task.Delay(600);

                                        await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllGreenSceneValue.ToString("D5"), true);
                                        await Task.Delay(600);

                                        await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[i].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[x].ListLampDrivers[i].ListDriverScenes[j].BllBlueSceneValue.ToString("D5"), true);
                                        await Task.Delay(600);
                                    }
                                }
                            }
                            // After the lamp with the matching name has been processed, the outer
                            // search over network lamps ends.
                            break;
                        }
                    }
                }
                else
                {
                    // Shows an error alert for a rejected name and returns true without pushing
                    // the waiting popup or saving anything.
                    AlertPopup exchangeDataSuccessPopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false, false);
                    await Navigation.PushPopupAsync(exchangeDataSuccessPopup, true);
                    return true;
                }
                // Persisting runs only after every driver was handled: the configuration string is
                // rebuilt from the updated objects before it is compressed and saved under the
                // network id.
                App.CurrentConfiguration.UpdateConfigurationString();

                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                // The configuration's cloud refresh is requested only for users with cloud
                // enabled; the network list is saved and checked for refresh in every case.
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();

                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // The waiting popup is removed before the label update, so it closes even when the
                // scene id has no label on this page.
                await Navigation.RemovePopupPageAsync(WaitingPage);

                // Only scene ids 1, 2 and 3 have labels here; any other id is saved but leaves the
                // labels unchanged.
                switch (TemporaryStaticScene.BllIdScene)
                {
                    case 1: lblScene_1.Text = NewSceneName; break;
                    case 2: lblScene_2.Text = NewSceneName; break;
                    case 3: lblScene_3.Text = NewSceneName; break;
                }

                return true;
            }
            catch(Exception ex)
            {
                // Any exception from parsing, indexing, Bluetooth or saving ends here; the popup
                // is removed and false is returned, while changes already made to the
                // configuration objects are not undone.
                await Navigation.RemovePopupPageAsync(WaitingPage);
                return false;
            }
        }
    }
}
