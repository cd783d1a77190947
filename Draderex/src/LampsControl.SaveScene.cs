/*
 * Saves the lamp scene being edited under a new name and writes its channel levels to the selected
 * lamp's drivers over Bluetooth. After the name passes CheckSceneNameInserted, the scene id comes
 * from GetCurrentStaticScene(NameSceneToUpdate, ...). Then each driver of the matching lamp in
 * App.CurrentConfiguration either has that scene updated in place or gets a new StaticScene
 * appended. Lamps whose first driver is named "BLL DALI" get "DCa" commands through
 * GetAddressBllDaliInterface; other lamps get one "WI2x" write per channel. The configuration is
 * then serialized and saved, cloud refresh checks run, the waiting popup is removed, and one of
 * three scene labels is renamed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Syncfusion.SfCalendar.XForms;
using Rg.Plugins.Popup.Extensions;
using UXDivers.Artina.Shared;
using FFImageLoading.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Plugin.Media.Abstractions;
using Plugin.Media;
using System.Threading.Tasks;

namespace Draderex
{
	public partial class LampsControl : ContentPage
	{
		/// <summary>
		/// Returns true both when the scene is saved and when the name is rejected; false is
		/// returned only when an exception is caught, for example a non-numeric BllFwVersion making
		/// int.Parse throw. The method reads the page's SelectedLamp and NameSceneToUpdate, mutates
		/// the shared App.CurrentConfiguration, and sends its Bluetooth commands strictly one after
		/// another.
		/// </summary>
		private async Task<bool> SaveStaticScene(string NewSceneName)
		{
			// Created up front so the catch block always has a page reference to remove, even if
			// the failure happens before the popup is pushed.
			LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "", false);
			StaticScene TemporaryStaticScene;

			try
			{
				// An invalid name skips all Bluetooth traffic and saving, and goes straight to the
				// error popup in the else branch.
				if(CheckSceneNameInserted(NewSceneName))
				{
                    WaitingPage = new LoadingPopupPage(false, "", "", false);
                    await Navigation.PushPopupAsync(WaitingPage, true);

                    // The scene being edited is looked up by NameSceneToUpdate, not by the new
                    // name; only its BllIdScene is used below, as the key for matching and as the
                    // slot in the device commands.
                    TemporaryStaticScene = GetCurrentStaticScene(NameSceneToUpdate, 0, false);

                    // Lamps are matched by LampName, and the loop breaks after the first match, so
                    // a duplicate name further down the list is never touched.
                    for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                    {
                        // SelectedLamp supplies the live channel values, while the configuration
                        // lamp at index i receives the stored scene; driver j in one is assumed to
                        // be driver j in the other, so both lists must be the same length and in
                        // the same order.
                        if(SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName)
                        {
                            // Every driver of the lamp gets the same scene id; only the channel
                            // levels and addresses differ per driver.
                            for (int j = 0; j < SelectedLamp.ListLampDrivers.Count; j++)
                            {
                                bool FoundTheStaticScene = false;
                                int x;

                                // x is declared outside the loop on purpose: when no scene
                                // matches, the loop ends with x equal to the old Count, which
                                // becomes the index of the scene appended further down.
                                for (x = 0; x < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Count; x++)
                                {
                                    // Matching is by scene id only; the old name is overwritten
                                    // unconditionally on the next line.
                                    if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllIdScene == TemporaryStaticScene.BllIdScene)
                                    {
										//BllWhiteSceneValue and RGB
                                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllNameScene = NewSceneName;

										// The protocol is chosen from the first driver's BllSName
										// for every driver j, compared case-insensitively through
										// ToUpper.
										if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
										{
											// RGB and RGBW drivers take the slider value from the
											// 0 to 255 range into 0 to 1000 by integer division,
											// so 255 gives 1000 and 128 gives 128000 / 255 = 501.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGBW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[j].WhiteValue * 1000 / 255;
											}
											else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
											{
												// In the DALI path a tunable-white driver stores no
												// white level; blue is also zeroed for TW below, so
												// only red and green carry its levels.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = 0;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[j].BllWhiteValue;
											}
											// Negative source values, which the other branch
											// writes unscaled, are clamped to 0 before anything
											// uses them.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = 0;
											}
											// Red and green are scaled the same way for every
											// control type and, unlike white and blue, are not
											// clamped here.
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255;
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255;
											// TW drivers store blue as 0 in the DALI path,
											// matching the zero white above.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = 0;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255;
											}

											// Firmware versions 103 and 104 accept a single
											// store-scene command; any other version takes the
											// two-step sequence in the else branch.
											if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
											{
												// The DALI interface address comes from the lamp id,
												// then the driver address of ListLampDrivers[0],
												// then "s" and the scene id padded to two digits.
												// Scene 3 gives "...s03". The stored channel values
												// are not part of the command.
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + TemporaryStaticScene.BllIdScene.ToString("D2"), true);
												await Task.Delay(1000);
											}
											else
											{
												// The other firmware versions get a fixed "c033"
												// command first, then, one second later, a second
												// command whose code comes from
												// GetDaliSetStaticSceneValue for the scene id. Only
												// the first command is followed by a delay here.
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
												await Task.Delay(1000);
												// Because this sits inside the per-driver loop and
												// always uses driver 0's address, a lamp with
												// several drivers sends the same DALI sequence once
												// per driver.
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(TemporaryStaticScene.BllIdScene), true);
											}
										}
										else
										{
											// Outside DALI, the white value is computed the same
											// way for RGB and RGBW, but TW keeps its raw
											// WhiteValue unscaled.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGBW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[j].WhiteValue * 1000 / 255;
											}
											else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[j].WhiteValue;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[j].BllWhiteValue;
											}
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue = 0;
											}
                                            // For a TW driver with zero white and a scene id below
                                            // 10, the white slot is written as 65535 instead of
                                            // 00000; other zero cases send 00000.
                                            if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue == 0 && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW && TemporaryStaticScene.BllIdScene < 10)
                                            {
												// The command format is the driver address, a
												// register code (WI20 white, WI22 red, WI24 green,
												// WI26 blue), the scene id minus one, then a
												// five-digit value. Scene 3 with white 500 gives
												// "WI20" + "2" + "00500". Scene ids of 11 or more
												// produce a two-digit slot, which lengthens the
												// command.
												await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + 65535.ToString("D5"), true);
                                            }
                                            else
                                            {
												// ToString("D5") zero-pads, so values up to 99999
												// keep a fixed width; 1000 becomes "01000".
												await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue.ToString("D5"), true);
                                            }
                                            await Task.Delay(600);

											// The 600 ms delays separate successive per-channel
											// writes, so the four registers are written one at a
											// time in white, red, green, blue order.
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255;
											if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue = 0;
											}
											// The red value is clamped to 0 before being sent, so
											// a negative slider value never produces a minus sign
											// in the command.
											await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue.ToString("D5"), true);
											await Task.Delay(600);

											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255;
											if(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue = 0;
											}
											await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue.ToString("D5"), true);
											await Task.Delay(600);

											// As with white, TW drivers keep blue unscaled in this
											// path, while other types map 0 to 255 onto 0 to 1000.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = SelectedLamp.ListLampDrivers[j].BlueValue;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255;
											}
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue = 0;
											}
											await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue.ToString("D5"), true);
											await Task.Delay(600);
										}
                                        // The break stops the scene search at the first matching
                                        // id, so duplicate ids in one driver's list leave later
                                        // entries unchanged.
                                        FoundTheStaticScene = true;
                                        break;
                                    }
                                }

                                // No scene with this id exists yet for driver j, so a new
                                // StaticScene is appended, built from a '#'-separated string of
                                // name, white, red, green and blue.
                                if(!FoundTheStaticScene)
                                {
									//BllWhiteSceneValue and RGB
                                    if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGBW)
                                        {
                                            // If any of the four source channels is negative,
                                            // every level is stored as 0 rather than clamping
                                            // channels one by one.
                                            if (SelectedLamp.ListLampDrivers[j].WhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                // Only the stored record is built here; in the DALI
                                                // path the device commands that follow depend on the
                                                // scene id, not on these values.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                // RGB and RGBW store all four channels scaled from 0
                                                // to 255 onto 0 to 1000, the same rule the update
                                                // path uses.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + (SelectedLamp.ListLampDrivers[j].WhiteValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255).ToString()));
                                            }
                                        }
                                        else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
                                        {
                                            if (SelectedLamp.ListLampDrivers[j].WhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                // TW in the DALI path stores white and blue as 0,
                                                // matching the update branch.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + 0.ToString()));
                                            }
                                        }
                                        else
                                        {
                                            if (SelectedLamp.ListLampDrivers[j].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[j].BllWhiteValue.ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255).ToString()));
                                            }
                                        }
                                        // The same firmware split and command sequence as the
                                        // update path, sent once per driver with driver 0's
                                        // address.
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
                                        // In the non-DALI path the new scene is appended first,
                                        // and the writes that follow read it back through index x,
                                        // which now points at the appended entry.
                                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.RGBW)
                                        {
                                            if (SelectedLamp.ListLampDrivers[j].WhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + (SelectedLamp.ListLampDrivers[j].WhiteValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255).ToString()));
                                            }
											// This reads the white value from the scene just
											// appended at index x, so the record's stored levels,
											// not the raw slider values, are what get sent.
											await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
										}
                                        else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ControlType == ControlDriver.TW)
                                        {
                                            if (SelectedLamp.ListLampDrivers[j].WhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                // TW here stores white and blue unscaled and red and
                                                // green scaled, matching the update path's non-DALI
                                                // TW rules.
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[j].WhiteValue.ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + SelectedLamp.ListLampDrivers[j].BlueValue.ToString()));
                                            }
											// The TW white write here has no 65535 substitution,
											// unlike the update path; a zero white is sent as
											// 00000.
											await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue.ToString("D5"), true);
                                            await Task.Delay(600);
                                        }
                                        else
                                        {
                                            if (SelectedLamp.ListLampDrivers[j].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[j].RedValue < 0 || SelectedLamp.ListLampDrivers[j].GreenValue < 0 || SelectedLamp.ListLampDrivers[j].BlueValue < 0)
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString() + "#" + 0.ToString()));
                                            }
                                            else
                                            {
                                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes.Add(new StaticScene(TemporaryStaticScene.BllIdScene, NewSceneName + "#" + SelectedLamp.ListLampDrivers[j].BllWhiteValue.ToString() + "#" + (SelectedLamp.ListLampDrivers[j].RedValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].GreenValue * 1000 / 255).ToString() + "#" + (SelectedLamp.ListLampDrivers[j].BlueValue * 1000 / 255).ToString()));
                                            }
                                            // Other control types substitute 65535 for a zero
                                            // white when the scene id is below 11; the update
                                            // path's TW case uses below 10.
                                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue == 0 && TemporaryStaticScene.BllIdScene < 11)
                                            {
                                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + 65535.ToString("D5"), true);
                                            }
                                            else
                                            {
												await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI20" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllWhiteSceneValue.ToString("D5"), true);
                                            }
                                            await Task.Delay(600);
                                        }
										// The red, green and blue writes are shared by all three
										// non-DALI control types and read the values back from the
										// new scene at index x.
										await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI22" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllRedSceneValue.ToString("D5"), true);
										await Task.Delay(600);
										await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI24" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllGreenSceneValue.ToString("D5"), true);
										await Task.Delay(600);
										await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[j].BllAddress + "WI26" + (TemporaryStaticScene.BllIdScene - 1).ToString() + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].ListDriverScenes[x].BllBlueSceneValue.ToString("D5"), true);
										await Task.Delay(600);
                                    }
                                }
                            }

                            // Ends the lamp search after the first lamp whose name matches.
                            break;
                        }
                    }
                }
                else
				{
					// The waiting popup was never pushed on this path, so only the error popup is
					// shown, and nothing is saved.
					AlertPopup UpdateLampResult = new AlertPopup(AppResources.txtError_000, AppResources.txtBadSceneName, false, false, false);

					await Navigation.PushPopupAsync(UpdateLampResult, true);

					// Returns true even though nothing was saved, so callers cannot tell a
					// rejected name from a success by the result.
					return true;
				}

                // The in-memory changes are first serialized into ConfigurationString, and that
                // string is what gets written to the compressed configuration file for this
                // network.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                // The cloud refresh check on the configuration runs only for users with cloud
                // enabled; the settings-level check below runs regardless.
                if (App.CurrentUser.CloudEnabled)
				{
                    App.CurrentConfiguration.CheckForCloudRefresh();
				}

				App.Settings.SaveListNetworks();
				App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // The waiting popup is removed only after saving finishes, so it stays up through
                // every Bluetooth command and the file write.
                await Navigation.RemovePopupPageAsync(WaitingPage, true);

				// Only scene ids 1 to 3 have labels on this page; any other id is saved and sent
				// but leaves the labels unchanged.
				switch (TemporaryStaticScene.BllIdScene)
				{
					case 1: lblScene_1.Text = NewSceneName; break;
					case 2: lblScene_2.Text = NewSceneName; break;
					case 3: lblScene_3.Text = NewSceneName; break;
				}

                return true;
            }
            catch (Exception e)
			{
				// Removes whatever page WaitingPage refers to: the pushed popup if the failure
				// came after the push, otherwise the page created at the start that was never
				// shown. Changes already made to the configuration before the exception are not
				// saved.
				await Navigation.RemovePopupPageAsync(WaitingPage, true);
			}

			// Reached only through the catch block; both non-exception paths return true earlier.
			return false;
		}
	}
}
