/*
 * Implements the scene, delete and rename actions of a lamp-or-group settings page.
 * PlayStasticScene uses GetCurrentStaticScene to find a scene by name, sends it to the device over
 * Bluetooth as text commands spaced 500 ms apart, and then copies the scene's values into the
 * selected lamp's drivers so RefreshControlDisplayed can redraw the controls. DeleteLamp,
 * RenameLampGroup and RenameStaticScene change App.CurrentConfiguration and then run the same save
 * sequence: rebuild the configuration string, write it compressed, refresh the cloud copy if
 * enabled, and save the network list. Every method swallows exceptions, so callers see only a null
 * result, a false result, or nothing.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{	
	public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
	{
		/// <summary>
		/// Plays a named scene on the selected lamp or on CurrentGroup. isExternalScene means
		/// StaticSceneName is a stored reference that GetCurrentStaticScene resolves to another
		/// lamp's scene. The local-value update below runs even when nothing was sent, for example
		/// when the canvas is hidden or no device is connected.
		/// </summary>
		private async void PlayStasticScene(string StaticSceneName, bool isExternalScene = false)
		{
			try
			{
				#region Check if Lamp is Connected and Bluetooth Connection is alive
				// Driver index 0 is used here only to check that the scene exists and to get its
				// id. The per-driver copies are fetched again in the update loop.
				StaticScene TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, 0, isExternalScene);

				// Commands are sent only while the canvas is visible, a device is connected and
				// the scene was found.
				if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null && TemporaryStaticScene != null)
				{
					if (CurrentGroup == null)
					{

						// Lamp scenes are recalled by id. A lamp with several drivers is addressed
						// once by the first driver's BllUnitId, with "LU" instead of "LN".
						if (isExternalScene == false)
						{
							if (SelectedLamp.ListLampDrivers.Count > 1)
							{
								// "D3" pads the scene id to three digits, so id 7 becomes "007".
								// The 500 ms delay separates this command from the next one.
								await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
								await Task.Delay(500);
								await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
							}
							else
							{
								if (SelectedLamp.ListLampDrivers.Count == 1)
								{
									// A single driver named "BLL DALI" (compared in upper case)
									// gets one DALI recall command. The address comes from
									// GetAddressBllDaliInterface and the scene code from
									// GetDaliRecallStaticSceneValue, and no second command is
									// sent.
									if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
									{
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
						}
						else
						{
							// External scenes are not recalled by id. Their colour values are
							// written straight to each TW driver. Red and green are scaled from
							// the 0–1000 range to 0–255, while white and blue are passed unscaled.
							// Every driver then receives the "WF1001" command, whatever its
							// control type.
							foreach (var Driver in SelectedLamp.ListLampDrivers)
							{
								if (Driver.ControlType == ControlDriver.TW)
								{
									App.Bluetooth.CmdWriteColor(Driver.BllAddress, TemporaryStaticScene.BllWhiteSceneValue, (TemporaryStaticScene.BllRedSceneValue * 255 / 1000), (TemporaryStaticScene.BllGreenSceneValue * 255 / 1000), TemporaryStaticScene.BllBlueSceneValue, strBllAddress, isGroup, true, false);
								}
								await Task.Delay(500);
								await App.Bluetooth.SendCommand("SMS LN" + Driver.BllAddress + "WF1001", true);
							}


						}
					}
					else
					{
						// A group gets the same two-command sequence as a lamp, addressed with
						// "LG" and the group address.
						await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + TemporaryStaticScene.BllIdScene.ToString("D3"), true);
						await Task.Delay(500);
						await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
					}
				}
				#endregion

				#region Update Local Values
				// Group scenes and scenes that were not found skip the per-driver copy and fall to
				// the else branch.
				if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null && (TemporaryStaticScene != null))
				{
					for (int loopOnDrivers = 0; loopOnDrivers < SelectedLamp.ListLampDrivers.Count; loopOnDrivers++)
					{
						// Each driver gets its own copy of the scene, because
						// GetCurrentStaticScene indexes the stored driver scenes by loopOnDrivers.
						TemporaryStaticScene = GetCurrentStaticScene(StaticSceneName, loopOnDrivers, isExternalScene);
						if (TemporaryStaticScene != null)
						{

							// The firmware version and device type are read from the first driver
							// only and applied to every driver. int.Parse throws on a non-numeric
							// version, and the outer catch then ends the method silently.
							if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112) ||
							(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101) ||
							(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102) ||
							(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103) ||
							(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104))
							{
								// For TW devices on these firmware versions, blue and white are
								// stored as they are and only red and green are scaled. Scaling
								// uses integer division, so 500 × 255 / 1000 gives 127 and 1000
								// gives 255.
								if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
									|| ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW))))
								{
									// Sets IsDriverOn to 1 and DimmerValueBeforeSwitchOff to -1.
									// BllWhiteValue keeps the raw 0–1000 white value in every
									// branch.
									SelectedLamp.ListLampDrivers[loopOnDrivers].IsDriverOn = 1;
									SelectedLamp.ListLampDrivers[loopOnDrivers].DimmerValueBeforeSwitchOff = -1;
									SelectedLamp.ListLampDrivers[loopOnDrivers].RedValue = TemporaryStaticScene.BllRedSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].GreenValue = TemporaryStaticScene.BllGreenSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].BlueValue = TemporaryStaticScene.BllBlueSceneValue;
									SelectedLamp.ListLampDrivers[loopOnDrivers].WhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
									SelectedLamp.ListLampDrivers[loopOnDrivers].BllWhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
								}
								else
								{
									SelectedLamp.ListLampDrivers[loopOnDrivers].IsDriverOn = 1;
									SelectedLamp.ListLampDrivers[loopOnDrivers].DimmerValueBeforeSwitchOff = -1;
									SelectedLamp.ListLampDrivers[loopOnDrivers].RedValue = TemporaryStaticScene.BllRedSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].GreenValue = TemporaryStaticScene.BllGreenSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].BlueValue = TemporaryStaticScene.BllBlueSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].WhiteValue = TemporaryStaticScene.BllWhiteSceneValue * 255 / 1000;
									SelectedLamp.ListLampDrivers[loopOnDrivers].BllWhiteValue = TemporaryStaticScene.BllWhiteSceneValue;

								}
							}
							else
							{
								SelectedLamp.ListLampDrivers[loopOnDrivers].IsDriverOn = 1;
								SelectedLamp.ListLampDrivers[loopOnDrivers].DimmerValueBeforeSwitchOff = -1;
								SelectedLamp.ListLampDrivers[loopOnDrivers].RedValue = TemporaryStaticScene.BllRedSceneValue * 255 / 1000;
								SelectedLamp.ListLampDrivers[loopOnDrivers].GreenValue = TemporaryStaticScene.BllGreenSceneValue * 255 / 1000;
								SelectedLamp.ListLampDrivers[loopOnDrivers].BlueValue = TemporaryStaticScene.BllBlueSceneValue * 255 / 1000;
								SelectedLamp.ListLampDrivers[loopOnDrivers].WhiteValue = TemporaryStaticScene.BllWhiteSceneValue * 255 / 1000;
								SelectedLamp.ListLampDrivers[loopOnDrivers].BllWhiteValue = TemporaryStaticScene.BllWhiteSceneValue;
							}
						}
					}
					RefreshControlDisplayed(false, false);
				}
				else
				{					
					// Without per-driver data, a lone driver is reset to full output: 255 on each
					// channel and 1000 for the raw white value. With several drivers, only the
					// display is refreshed.
					if(SelectedLamp.ListLampDrivers.Count == 1)
					{
						SelectedLamp.ListLampDrivers[0].RedValue = 255;
						SelectedLamp.ListLampDrivers[0].GreenValue = 255;
						SelectedLamp.ListLampDrivers[0].BlueValue = 255;
						SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
						SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
					}
					RefreshControlDisplayed(false, false);
				}
				#endregion
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Finds a scene by name and returns the first match, or null if none is found or an
		/// exception occurs. The search order for a lamp is: first the scenes stored for this lamp
		/// and driver in the configuration, then a default list chosen by firmware version and
		/// device type, and last App.DefaultStaticSceneList. Groups always use
		/// App.DefaultGroupStaticSceneList. CurrentDriver must be a valid driver index for the
		/// stored lamp.
		/// </summary>
		private StaticScene GetCurrentStaticScene(string StaticSceneName, int CurrentDriver = 0, bool IsExternalScene = false)
		{
			try
			{
				#region Copy Current Static Scene Values to Local Variables
				if (SelectedLamp.ListLampDrivers.Count > 0)
				{
					if (CurrentGroup == null)
					{
						#region Update Lamp on Changes
						// The stored lamp is matched by name, so a renamed scene is found before
						// any default.
						if (IsExternalScene == false)
						{
							foreach (var Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
							{
								if (Lamp.LampName == SelectedLamp.LampName)
								{
									foreach (var ss in Lamp.ListLampDrivers[CurrentDriver].ListDriverScenes)
									{
										if (ss.BllNameScene == StaticSceneName)
										{
											return ss;
										}
									}
								}
							}
							// On firmware 101–104 with a "BLL DALI" first driver, only the W or TW
							// default lists are searched. Any other device type returns null and
							// never reaches the fallback list.
							if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104))
							{
								if (SelectedLamp.ListLampDrivers[0].BllSName == "BLL DALI")
								{
									if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_W)
									{
										foreach (var ss in App.DefaultNewWStaticSceneList)
										{
											if (ss.BllNameScene == StaticSceneName)
											{
												return ss;
											}
										}
									}
									else
									{
										if (SelectedLamp.ListLampDrivers[0].BllDeviceType.ToUpper() == AppResources.txtType_TW)
										{
											foreach (var ss in App.DefaultNewTwStaticSceneList)
											{
												if (ss.BllNameScene == StaticSceneName)
												{
													return ss;
												}
											}
										}
									}
									return null;
								}
							}


							// Firmware 112 or higher, or 101–104 without "BLL DALI", picks a
							// default list by the first driver's device type: W, then TW, then
							// RGB/RGBW. When a type matches but the name does not, the method
							// returns null instead of falling through.
							if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104))
							{
								if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
									|| ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W))))
								{
									foreach (var ss in App.DefaultNewWStaticSceneList)
									{
										if (ss.BllNameScene == StaticSceneName)
										{
											return ss;
										}
									}
									return null;
								}
							}


							if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104))
							{
								if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
									|| ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW))))
								{
									foreach (var ss in App.DefaultNewTwStaticSceneList)
									{
										if (ss.BllNameScene == StaticSceneName)
										{
											return ss;
										}
									}
									return null;
								}
							}
							if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103) ||
								(int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104))
							{
								// Because of how the operators group, an RGBW type matches whether
								// or not the model is "DALI".
								if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB) ||
									(SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW)
									|| ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB)
										|| (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW))))
								{
									foreach (var ss in App.DefaultNewRgbStaticSceneList)
									{
										if (ss.BllNameScene == StaticSceneName)
										{
											return ss;
										}
									}
									return null;
								}
							}

							// Reached only when no firmware and device-type rule returned, for
							// example on an older firmware such as 105.
							foreach (var ss in App.DefaultStaticSceneList)
							{
								if (ss.BllNameScene == StaticSceneName)
								{
									return ss;
								}
							}
						}
						else
						{
							// External scenes are split into a lamp name and a scene name by
							// GetLampNameByStoredScene and GetSceneNameByStoredScene, and then
							// looked up among that lamp's stored driver scenes.
							foreach (var Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
							{
								if (Lamp.LampName == GetLampNameByStoredScene(StaticSceneName))
								{
									foreach (var ss in Lamp.ListLampDrivers[CurrentDriver].ListDriverScenes)
									{
										if (ss.BllNameScene == GetSceneNameByStoredScene(StaticSceneName))
										{
											return ss;
										}
									}
								}
							}
						}
						#endregion
					}
					else
					{
						#region Update Group on Changes
						foreach (var ss in App.DefaultGroupStaticSceneList)
						{
							if (ss.BllNameScene == StaticSceneName)
							{
								return ss;
							}
						}
						#endregion
					}
				}
				#endregion
			}
			catch (Exception)
			{
				return null;
			}
			return null;

		}

		/// <summary>
		/// Removes the selected lamp, found by name, from the configuration, then saves. It returns
		/// true once the save sequence finishes, and false if any step throws.
		/// </summary>
		private async Task<bool> DeleteLamp()
        {
            try
            {
				for (int indLamp = 0; indLamp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; indLamp++)
				{
					if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].LampName)
					{					
						// Drivers are removed from the end of the list. The lamp entry is removed
						// once its driver list is empty, and the break leaves the driver loop.
						for (int indDriver = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers.Count; indDriver >= 0; indDriver--)
						{
							if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers.Count > 0)
							{
								App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers.RemoveAt(indDriver - 1);
							}
							if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers.Count == 0)
							{
								App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(indLamp);
								break;
							}
						}
					}
				}


				// The configuration string is rebuilt first, because the next call saves
				// ConfigurationString under the network id.
				App.CurrentConfiguration.UpdateConfigurationString();
				await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

				// The cloud refresh check runs only for users with cloud enabled.
				// CheckIfRefreshcloud below is called in every case.
				if(App.CurrentUser.CloudEnabled)
				{
					App.CurrentConfiguration.CheckForCloudRefresh();
				}

				App.Settings.SaveListNetworks();
				App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

				return true;
            }
            catch (Exception)
            {
				return false;
            }
        }
		/// <summary>
		/// Renames the selected lamp or, when CurrentGroup is set, that group. A rejected name
		/// shows an alert and still returns true, with nothing saved, so the result only separates
		/// an exception (false) from everything else.
		/// </summary>
		private async Task<bool> RenameLampGroup(string NewName)
		{
			try
			{
				if (CurrentGroup == null)
				{
					// CheckDeviceNameInserted decides whether the lamp name is acceptable. Only
					// the first configuration lamp with the old name is renamed, and SelectedLamp
					// is updated to match.
					if (CheckDeviceNameInserted(NewName))
					{
						for (int indLamp = 0; indLamp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; indLamp++)
						{
							if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].LampName)
							{
								App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].LampName = NewName;

								SelectedLamp.LampName = NewName;
								break;
							}
						}
					}
					else
					{
						var alertNamePopup = new AlertPopup(AppResources.txtError_000,
						AppResources.txtBadLampName, false, false, false);
						await Navigation.PushPopupAsync(alertNamePopup); //Show alert popup to the user.					
						return true;
					}
				}
				else
				{
					// Group names must be non-empty and at most 25 characters, and RenameGroup
					// must also accept the name. For example, a 26-character name shows
					// txtBadGroupName without calling RenameGroup.
					if (NewName != "" && NewName.Length <= 25)
					{
						if (App.CurrentConfiguration.RenameGroup(CurrentGroup.Id, NewName))
						{
							// SelectedLamp.LampName holds the group name while a group is shown,
							// so it is updated here as well.
							SelectedLamp.LampName = NewName;
						}
						else
						{
							var alertNamePopup = new AlertPopup(AppResources.txtError_000,
						AppResources.txtBadGroupName, false, false, false);
							await Navigation.PushPopupAsync(alertNamePopup); //Show alert popup to the user.					
							return true;
						}
					}
					else
					{
						var alertNamePopup = new AlertPopup(AppResources.txtError_000,
						AppResources.txtBadGroupName, false, false, false);
						await Navigation.PushPopupAsync(alertNamePopup); //Show alert popup to the user.					
						return true;
					}
					
				}

				App.CurrentConfiguration.UpdateConfigurationString();
				await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

				if(App.CurrentUser.CloudEnabled)
				{
					App.CurrentConfiguration.CheckForCloudRefresh();
				}

				App.Settings.SaveListNetworks();
				App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Gives the scene named by NameSceneToUpdate a new name on every driver of the selected
		/// lamp, updates its on-page label, and saves. WaitingPage is created before the try block
		/// so the catch handler always has a page to remove.
		/// </summary>
		private async Task<bool> RenameStaticScene(string NewSceneName)
		{
			LoadingPopupPage WaitingPage = new LoadingPopupPage(false, "", "", false);
			try
			{
				// An invalid name returns true after an alert, before the loading popup is pushed.
				if (CheckSceneNameInserted(NewSceneName))
				{
					WaitingPage = new LoadingPopupPage(false, "", "", false);
					await Navigation.PushPopupAsync(WaitingPage);

					// The scene is looked up by its current name and then matched on each driver
					// by BllIdScene, so renaming does not depend on each driver's copy having the
					// same name. If the lookup returns null, the next access throws and the method
					// returns false.
					var StSc = GetCurrentStaticScene(NameSceneToUpdate);

					for (int indLamp = 0; indLamp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; indLamp++)
					{
						if (SelectedLamp.LampName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].LampName)
						{
							// The loop runs up to SelectedLamp's driver count but indexes the
							// configuration lamp's drivers, so both lists must have at least that
							// many entries.
							for (int indDriver = 0; indDriver < SelectedLamp.ListLampDrivers.Count; indDriver++)
							{
								bool alreadyAdded = false;
								for (int indStaticSceneId = 0; indStaticSceneId < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers[indDriver].ListDriverScenes.Count; indStaticSceneId++)
								{
									if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers[indDriver].ListDriverScenes[indStaticSceneId].BllIdScene == StSc.BllIdScene)
									{
										App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers[indDriver].ListDriverScenes[indStaticSceneId].BllNameScene = NewSceneName;
										alreadyAdded = true;
										break;
									}
								}


								// A driver with no stored copy of this scene gets one. It is built
								// from a '#'-separated string of the new name and the white, red,
								// green and blue values, for example "Evening#800#0#0#0".
								if (!alreadyAdded)
								{
									App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[indLamp].ListLampDrivers[indDriver].ListDriverScenes.Add(new StaticScene(StSc.BllIdScene, NewSceneName + "#" + StSc.BllWhiteSceneValue.ToString() + "#" + StSc.BllRedSceneValue.ToString() + "#" + StSc.BllGreenSceneValue.ToString() + "#" + StSc.BllBlueSceneValue.ToString()));
								}
							}
							break;
						}
					}

					// Only scenes with ids 1 to 3 have a label on the page. Other ids are renamed
					// in the configuration only.
					if (StSc.BllIdScene == 1)
					{
						lblScene_1.Text = NewSceneName;
					}
					else if (StSc.BllIdScene == 2)
					{
						lblScene_2.Text = NewSceneName;
					}
					else if (StSc.BllIdScene == 3)
					{
						lblScene_3.Text = NewSceneName;
					}
				}
				else
				{
					var alertNamePopup = new AlertPopup(AppResources.txtError_000,
					AppResources.txtBadSceneName, false, false, false);
					await Navigation.PushPopupAsync(alertNamePopup); //Show alert popup to the user.					
					return true;
				}


				App.CurrentConfiguration.UpdateConfigurationString();
				await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

				if(App.CurrentUser.CloudEnabled)
				{
					App.CurrentConfiguration.CheckForCloudRefresh();
				}

				App.Settings.SaveListNetworks();
				App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

				// The loading popup is removed after the save on success, and in the catch handler
				// on failure.
				await Navigation.RemovePopupPageAsync(WaitingPage);

				return true;
			}
			catch (Exception)
			{
				await Navigation.RemovePopupPageAsync(WaitingPage);
				return false;
			}
		}
	}
}
