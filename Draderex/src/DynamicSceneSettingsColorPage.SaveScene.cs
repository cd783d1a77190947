/*
 * Saves the selected lamp's colour values as a scene in the app's network configuration, writes
 * them to the lamp over Bluetooth, and then persists the configuration. SaveColorDynamicScene
 * shifts the scene number by 10 and finds the configuration lamp whose name matches SelectedLamp.
 * For each of that lamp's drivers, it either updates the scene entry with that id or appends a new
 * one. Channel values from SelectedLamp are rescaled from 0–255 to 0–1000 where the control type
 * calls for it. Lamps whose first driver is named BLL DALI get commands routed through a DALI
 * interface; other lamps get one register write per channel, with fixed pauses between commands. A
 * loading popup stays up for the whole run, and the result is true on success or false if anything
 * throws.
 */
using Plugin.BLE;
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{
		/// <summary>
		/// Precondition: SelectedLamp is set, and its ListLampDrivers has at least as many entries
		/// as the matching configuration lamp, because driver h of the configuration lamp is read
		/// from SelectedLamp.ListLampDrivers[h]. A shorter list throws and ends in the false
		/// result. The configuration is saved even when CurrentGroup is set or no lamp name
		/// matches; in that case no scene is touched and true is still returned.
		/// </summary>
		async Task<bool> SaveColorDynamicScene(int IdScene)
		{
			// Declared and built before the try so that the catch block can refer to the popup and
			// remove it.
			LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "");
			try
			{
				WaitingPage = new LoadingPopupPage(false, "", "");
				// The push is awaited, so the wait indicator is on screen before any Bluetooth
				// traffic starts.
				await Navigation.PushPopupAsync(WaitingPage);
				// From here on, the shifted number is used to match BllIdScene, as the id of new
				// scenes and in command indices. A caller passing 3 works with scene 13, whose
				// white register index is 12.
				IdScene = IdScene + 10;
				// Only the single-lamp case changes scenes. With a group selected, the loops are
				// skipped and only the save steps below run.
				if(CurrentGroup==null)
				{
					for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; j++)
					{
						// Lamps are matched by name, not by id. The break after the driver loop
						// means only the first lamp with this name is updated.
						if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].LampName)
						{
							// The same index h is used for the configuration lamp's drivers and
							// for SelectedLamp.ListLampDrivers, so both lists must be in the same
							// order for values to land on the right driver.
							for (int h = 0; h < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers.Count; h++)
							{
								// FindScene records whether the search below hit an existing
								// entry. i is declared outside the loop because, when nothing
								// matches, it ends equal to the old list count, which is exactly
								// the index the appended scene receives later.
								bool FindScene = false;
								int i;
								for (i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Count; i++)
								{
									//Devo salvare la scena modificata
									if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllIdScene == IdScene)
									{
										// The DALI check reads driver 0 of SelectedLamp and
										// compares via ToUpper, so any casing of the name matches.
										// The same branch is taken for every driver h of this
										// lamp.
										if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
										{
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGBW)
											{
												// Scaling from 0–255 to 0–1000 uses integer
												// arithmetic: 255 gives 1000, and 128 gives 128000 /
												// 255 = 501.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[h].WhiteValue * 1000 / 255;
											}
											else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
											{
												// On the DALI path, a TW driver stores white and
												// blue as 0; only red and green carry values.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = 0;
											}
											else
											{
												// Control types other than RGB, RGBW and TW take
												// BllWhiteValue unscaled.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[h].BllWhiteValue;
											}
											// A negative white value is clamped to 0 after it is
											// assigned, whichever branch produced it.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = 0;
											}
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue = SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255;
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue = SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255;
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue = 0;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue = SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255;
											}
											// BllFwVersion must parse as an integer; a non-numeric
											// string throws and the method returns false. Firmware
											// 103 and 104 get a single command carrying the scene
											// number as two digits, so scene 13 is sent as s13.
											if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
											{
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + IdScene.ToString("D2"), true);
												// DALI commands are followed by a 1000 ms pause,
												// longer than the 600 ms used for direct register
												// writes.
												await Task.Delay(1000);
											}
											else
											{
												// Other firmware versions get two commands: first a
												// fixed c033, then, after a 1000 ms pause, the code
												// returned by GetDaliSetStaticSceneValue for the
												// shifted scene number. Both are built from driver
												// 0's address, so with several drivers the pair is
												// sent once per driver.
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
												await Task.Delay(1000);
												await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(IdScene), true);
											}
										}
										else
										{
											// Non-DALI path: each channel is stored, then written
											// on its own to this driver's BllAddress before the
											// next channel is handled.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGBW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[h].WhiteValue * 1000 / 255;
											}																																												 
											else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
											{
												// On this path, a TW driver keeps its raw WhiteValue
												// and, further down, its raw BlueValue, while red
												// and green are still scaled to 0–1000.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[h].WhiteValue ;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = SelectedLamp.ListLampDrivers[h].BllWhiteValue;
											}
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue = 0;
											}
											// A W driver whose white value is 0 gets 65535 written
											// instead of 00000.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue == 0 && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.W && IdScene < 11)
											{
												// Command layout is SMS LN, the driver address, WI2,
												// the register index, then the value padded to five
												// digits. For scene 13 with white 1000, the tail is
												// WI21201000. The index itself is appended without
												// padding.
												await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + 65535.ToString("D5"), true);
											}
											else
											{
												await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue.ToString("D5"), true);
											}
											// Each register write is followed by a 600 ms pause
											// before the next command goes out.
											await Task.Delay(600);
											//Aggiorno valore canale Rosso
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue = SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255;
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue = 0;
											}
											// Red, green and blue use the same scheme, with the
											// index offset by 20, 40 and 60; for scene 13 these
											// are 32, 52 and 72.
											await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 20) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue.ToString("D5"), true);
											await Task.Delay(600);
											//Aggiorno valore canale Verde
											App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue = SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255;
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue = 0;
											}
											await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 40) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue.ToString("D5"), true);
											await Task.Delay(600);
											//Aggiorno valore canale Blue
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue = SelectedLamp.ListLampDrivers[h].BlueValue;
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue = SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255;
											}
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue = 0;
											}
											await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 60) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue.ToString("D5"), true);
											await Task.Delay(600);
										}
										// Marking the hit and breaking stops the search at the
										// first entry with this id, so any later entry with the
										// same id is left untouched.
										FindScene = true;
										break;
									}
								}
								// No entry with this id exists for the driver, so a new
								// StaticScene is appended. Its text is the localized label and the
								// id, followed by white, red, green and blue joined by #. For
								// example, RGB with white 255, red 128, green 0 and blue 0 gives
								// label 13#1000#501#0#0.
								if (!FindScene)                    //ADD SCENE                
								{
									if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
									{
										if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGBW)
										{
											// If any input channel is negative, the whole new
											// scene is stored as zeros rather than being clamped
											// channel by channel.
											if (SelectedLamp.ListLampDrivers[h].WhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + (SelectedLamp.ListLampDrivers[h].WhiteValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255)));
											}
										}
										else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
										{
											if (SelectedLamp.ListLampDrivers[h].WhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												// For TW on the DALI path, the new entry carries 0
												// for both white and blue.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + 0));
											}
										}
										else
										{
											if (SelectedLamp.ListLampDrivers[h].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												// Other control types store BllWhiteValue unscaled,
												// with red, green and blue scaled.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + SelectedLamp.ListLampDrivers[h].BllWhiteValue + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255)));
											}
										}
										// Sends the same firmware-dependent DALI commands as for
										// an updated scene, again built from driver 0.
										if (int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
										{
											await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s" + IdScene.ToString("D2"), true);
											await Task.Delay(1000);
										}
										else
										{
											await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
											await Task.Delay(1000);
											await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(IdScene), true);
										}
									}
									else
									{
										//Aggiorno valore canale Bianco
										if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGB || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.RGBW)
										{
											if (SelectedLamp.ListLampDrivers[h].WhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + (SelectedLamp.ListLampDrivers[h].WhiteValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255)));
											}
											// ListDriverScenes[i] is the entry just added, because
											// i ended equal to the list count before Add.
											await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue.ToString("D5"), true);
											await Task.Delay(600);
										}
										else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ControlType == ControlDriver.TW)
										{
											if (SelectedLamp.ListLampDrivers[h].WhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												// On the non-DALI path, TW stores raw WhiteValue and
												// BlueValue, with red and green scaled.
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + SelectedLamp.ListLampDrivers[h].WhiteValue + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + SelectedLamp.ListLampDrivers[h].BlueValue));
											}
											await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue.ToString("D5"), true);
											await Task.Delay(600);
										}
										else
										{
											if (SelectedLamp.ListLampDrivers[h].BllWhiteValue < 0 || SelectedLamp.ListLampDrivers[h].RedValue < 0 || SelectedLamp.ListLampDrivers[h].GreenValue < 0 || SelectedLamp.ListLampDrivers[h].BlueValue < 0)
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + 0 + "#" + 0 + "#" + 0 + "#" + 0));
											}
											else
											{
												App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes.Add(new StaticScene(IdScene, AppResources.txtStaticScene + " " + IdScene + "#" + SelectedLamp.ListLampDrivers[h].BllWhiteValue + "#" + (SelectedLamp.ListLampDrivers[h].RedValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].GreenValue * 1000 / 255) + "#" + (SelectedLamp.ListLampDrivers[h].BlueValue * 1000 / 255)));
											}
											// Applies the same 65535 substitution as for an
											// updated W driver, but here it is tested with the
											// bound 10 and without a control-type check.
											if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue == 0 && IdScene < 10)
											{
												await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + 65535.ToString("D5"), true);
											}
											else
											{
												await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllWhiteSceneValue.ToString("D5"), true);
											}
											await Task.Delay(600);
										}
										//Aggiorno valore canale Rosso
										await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 20) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllRedSceneValue.ToString("D5"), true);
										// The new entry's red, green and blue follow with index
										// offsets 20, 40 and 60, and each write is followed by a
										// 600 ms pause.
										await Task.Delay(600);
										//Aggiorno valore canale Verde
										await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 40) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllGreenSceneValue.ToString("D5"), true);
										await Task.Delay(600);
										//Aggiorno valore canale Blue
										await App.Bluetooth.SendCommand("SMS LN" + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].BllAddress + "WI2" + (IdScene - 1 + 60) + App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[j].ListLampDrivers[h].ListDriverScenes[i].BllBlueSceneValue.ToString("D5"), true);
										await Task.Delay(600);
									}
								}
							}
							break;
						}
					}
				}
				// The configuration string is rebuilt from the in-memory objects first, so the
				// file written next includes the scene changes made above.
				App.CurrentConfiguration.UpdateConfigurationString();
				// The file is saved under the network's IDNetwork, and this step runs even when no
				// lamp was matched.
				await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
				// The cloud refresh check runs only for users with cloud enabled.
				if (App.CurrentUser.CloudEnabled)
				{
					App.CurrentConfiguration.CheckForCloudRefresh();
				}
				// The network list is saved and CheckIfRefreshcloud is called for this network
				// regardless of the user's cloud setting.
				App.Settings.SaveListNetworks();
				App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
				// The popup is removed only after all sends and saves have finished.
				await Navigation.RemovePopupPageAsync(WaitingPage);
				return true;
            }
			catch (Exception)
			{
				// Any exception ends up here, including a failed Bluetooth send, an out-of-range
				// driver index or an unparsable firmware version. Scene values already changed in
				// memory and commands already sent are not undone, and any save steps that had not
				// yet run are skipped.
				await Navigation.RemovePopupPageAsync(WaitingPage);
				return false;
            }
		}
	}
}
