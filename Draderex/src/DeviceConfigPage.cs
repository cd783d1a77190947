/*
 * Adds, resets and deletes the Bluetooth LE drivers of the lamp in SelectedLamp on the device
 * configuration page. Each operation shows a loading popup and walks SelectedLamp.SamplesList from
 * the last index to the first, connecting to each driver as needed. It sends reset or
 * configuration commands chosen by the firmware number in strFwVer, then verifies each driver by
 * writing its short name and destination again. Progress is kept per driver in StateCmdSent (1
 * parameters sent, 2 key accepted, 3 reset confirmed) and IsNew, and in page flags such as
 * bAddOperation, bResetOperation, bCheckOperation and biOSCmdEnable. When drivers are left
 * unfinished, a retry counter is incremented and the method returns; the error alert is shown only
 * when that counter reaches its maximum.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class DeviceConfigPage : ContentPage
	{
		/// <summary>
		/// When isProximityReset is true, the command pass is skipped and only the verification
		/// pass runs, which re-addresses the drivers and removes the lamp from the configuration.
		/// </summary>
		private async Task TryToResetDevice(bool isProximityReset = false)
		{
			try
			{
				// Drivers whose StateCmdSent is not 3 still need a reset. A count of exactly one
				// selects the 11-second settle wait after the reset commands; any other count
				// waits 2 seconds.
				int CountDriverToReset = 0;

				bAddOperation = false;
				bDeleteOperation = false;
				bResetOperation = true;
				// Set true here so the verification block further down runs, unless a call in
				// between clears it.
				biOSCmdEnable = true;

				// bLoadingPopupEnabled stops a second wait popup from stacking on a retry. It is
				// cleared only where all popups are popped.
				if (!bLoadingPopupEnabled)
				{
					bLoadingPopupEnabled = true;
					LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtResetInProgress, false);
					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
				}

				if (!isProximityReset)
				{
					for (int i = 0; i < SelectedLamp.SamplesList.Count; i++)
					{
						if (SelectedLamp.SamplesList[i].StateCmdSent != 3)
							CountDriverToReset++;
					}

					for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
					{
						if (IsAlreadyConnected(SelectedLamp.SamplesList[i].Name))
						{
							bManageUI = false;

							// DeviceToDelete and DeviceToDeletePos record the driver currently
							// being reset, in page fields shared with other handlers.
							DeviceToDelete = SelectedLamp.SamplesList[i].Name;
							DeviceToDeletePos = i;

							if(SelectedLamp.SamplesList[i].StateCmdSent != 3 && App.Bluetooth.ConnectedDevice != null)
							{
								Debug.WriteLine("BLE-IsAlreadyConnected-ResetLampConfiguration into IsAlreadyConnected driver: " + i);

								biOSCmdEnable = true;

								// The timeout counter is zeroed before the timer starts, so each
								// driver gets a full timeout window. The timer is stopped again
								// once its commands are sent.
								TimeoutConnectCounter = 0;
								App.StartTimer(tick_TimeoutConnectRequest, ClassId);

								// Firmware above 185 takes a single RST with a carriage return.
								// Older firmware gets the SMS LN reset three times, 200 ms apart.
								// An empty strFwVer falls back to the SMS LN form. Any other
								// strFwVer that is not numeric throws here and ends in the catch
								// with an error alert.
								if (strFwVer != "" && Convert.ToInt32(strFwVer) > 185)
								{
									await Task.Delay(100);
									await App.Bluetooth.SendCommand("RST" + "\r", true);
									await Task.Delay(200);
								}
								else
								{
									await Task.Delay(100);
									await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
									await Task.Delay(200);
									await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
									await Task.Delay(200);
									await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
								}

								App.StopTimerForSubscriber(ClassId);

								// For example, a lamp with three unreset drivers gives a count of
								// 3, so each driver waits 2 seconds. A lamp with one unreset
								// driver waits 11 seconds and sets bSingleDriver.
								if (CountDriverToReset == 1)
								{
									bSingleDriver = true;
									await Task.Delay(11000);
								}
								else
								{
									await Task.Delay(2000);
								}
							}
						}
						else
						{
							bManageUI = false;

							if (SelectedLamp.SamplesList[i].StateCmdSent != 3)
							{
								// Drivers that are not connected are connected first and then
								// receive the same firmware-dependent reset as the connected
								// branch above.
								if (await TryToConnect(SelectedLamp.SamplesList[i].Name))
								{
									Debug.WriteLine("BLE-ResetLampConfiguration - ResetLampConfiguration for address: " + i);

									DeviceToDelete = SelectedLamp.SamplesList[i].Name;
									DeviceToDeletePos = i;

									if(App.Bluetooth.ConnectedDevice != null)
									{
										biOSCmdEnable = true;
										TimeoutConnectCounter = 0;
										App.StartTimer(tick_TimeoutConnectRequest, ClassId);

										if (strFwVer != "" && Convert.ToInt32(strFwVer) > 185)
										{
											await Task.Delay(100);
											await App.Bluetooth.SendCommand("RST" + "\r", true);
											await Task.Delay(200);
										}
										else
										{
											await Task.Delay(100);
											await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
											await Task.Delay(200);
											await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
											await Task.Delay(200);
											await App.Bluetooth.SendCommand("SMS LN" + strAddressMaster + "RESET!", biOSCmdEnable);
										}

										App.StopTimerForSubscriber(ClassId);

										if (CountDriverToReset == 1)
										{
											bSingleDriver = true;
											await Task.Delay(11000);
										}
										else
										{
											await Task.Delay(2000);
										}
									}
								}
								else
								{
									// Setting i to 0 makes the loop's i-- leave it at -1. The
									// first pass therefore ends, and drivers at lower indexes get
									// no reset command in this pass.
									i = 0;
								}
							}
						}
					}
				}

				if (biOSCmdEnable == true)
				{
					Debug.WriteLine("BLE-ResetLampConfiguration - ResetLampConfiguration biOSCmdEnable2: " + biOSCmdEnable);
					bCheckOperation = true;
					// Verification pass: each driver not yet at state 3 is reconnected if needed,
					// with an extra 500 ms wait on iOS. Its short name and destination are then
					// set. Only a successful write marks the driver as reset.
					for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
					{
						if (SelectedLamp.SamplesList[i].StateCmdSent != 3)
                        {
							await Task.Delay(1000);

							if (!IsAlreadyConnected(SelectedLamp.SamplesList[i].Name))
							{
								if (App.Bluetooth.ConnectedDevice != null)
								{
									Debug.WriteLine("BLE-ResetLampConfiguration - BLE TryToDisconnect");
									await TryToDisconnect();
								}

								await Task.Delay(200);
								await TryToConnect(SelectedLamp.SamplesList[i].Name);
								await Task.Delay(200);
							}

							if (Device.RuntimePlatform == Device.iOS)
							{
								await Task.Delay(500);
							}

							if (App.Bluetooth.ConnectedDevice != null)
							{
								if (await App.Bluetooth.SetDeviceSNameAndDestination(App.BrandDevices.GetCorrectSName(SelectedLamp.SamplesList[i].Name), true))
								{
									SelectedLamp.SamplesList[i].IsNew = true;
									SelectedLamp.Priority = 1;
									// The chained assignment builds the new name from
									// GetCorrectSName's result plus the old name from index 8
									// onward, and gives SelectedLamp.SName the same string. A name
									// shorter than 8 characters throws here and ends in the catch.
									SelectedLamp.SamplesList[i].Name = SelectedLamp.SName = App.BrandDevices.GetCorrectSName(SelectedLamp.SamplesList[i].Name) + SelectedLamp.SamplesList[i].Name.Substring(8);
									SelectedLamp.SamplesList[i].StateCmdSent = 3;
								}
							}
						}
					}
					bCheckOperation = false;

					bRetryResetOperation = false;
					// Any driver still not at state 3 means the reset is incomplete, and the
					// method returns without removing the lamp.
					for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
					{
						if (SelectedLamp.SamplesList[i].StateCmdSent != 3)
						{
							bRetryResetOperation = true;
						}
					}
					if (bRetryResetOperation)
					{
						// The counter is compared for equality with DELETE_OPERATION_ATTEMPTS_MAX.
						// Below it, the method returns with bResetOperation still true and the
						// wait popup still shown. At it, the counter goes back to 0 and the error
						// alert appears.
						RetryResetOpreationCount++;
						if (RetryResetOpreationCount == DELETE_OPERATION_ATTEMPTS_MAX)
						{
							RetryResetOpreationCount = 0;
							bRetryResetOperation = false;
							await AlertErrorBLE(true);
						}
					}
					else
					{
						Debug.WriteLine("BLE-ResetLampConfiguration - ResetLampConfiguration - DeleteLampFromConfig - lamp reset with success");
						await DeleteLampFromConfig(PrioritySName);

						// Characters 4 to 6 of PrioritySName hold the driver type code. For "DA "
						// types the connection is left open; for all other types it is dropped
						// after the lamp is removed.
						if (PrioritySName.Substring(4, 3) != "DA " && App.Bluetooth.ConnectedDevice != null)
						{
							await TryToDisconnect();
						}

						bResetOperation = false;

						if (bLoadingPopupEnabled)
						{
							bLoadingPopupEnabled = false;
							await Navigation.PopAllPopupAsync(true);
						}

						// Display a message informing the lamp reset
						if (isProximityReset)
						{
                            if (Alert == null)
                            {
								// Alert is cleared right after the awaited push, so the null check
								// only blocks building a second alert while a push is still in
								// progress.
								Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampRestored, false, true, false);
								await Navigation.PushPopupAsync(Alert, true);
								Alert = null;
							}
						}
						else
						{
							if (Alert == null)
							{
								Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true, false);
								await Navigation.PushPopupAsync(Alert, true);
								Alert = null;
							}
						}
					}
				}
			}
			catch (System.Exception Ex)
			{
				// Any exception, such as a non-numeric strFwVer or a name too short for Substring,
				// ends here with the error alert. The operation flags are not cleared, and the
				// finally block only logs.
				Debug.WriteLine("BLE-ResetLampConfiguration - ResetLampConfiguration Exception: " + Ex.Message);
				await AlertErrorBLE(false);
			}
			finally
			{
				Debug.WriteLine("BLE-ResetLampConfiguration - ResetLampConfiguration END!!!");
			}
		}

		/// <summary>
		/// Deletes the lamp by resetting its configured drivers through one chosen master driver,
		/// then verifying each one as in the reset flow. On success it removes the lamp from the
		/// configuration and, for an MGW gateway, clears gateway settings.
		/// </summary>
		private async Task TryToDeleteDevice()
        {
			// Gateway Alexa status is captured before any driver is touched, because the
			// verification pass below rewrites SelectedLamp.SName.
			bool HasGwAlexa = false;
			int CountDriverToDelete = 0;

            try
            {   
                // Setting the configuration change mode active
                bDeleteOperation = true;
                bManageUI = false;
                CountBllError = 0;

                // Displaying a message of waiting during configuration
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtDeletingLamp, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }

                if(SelectedLamp.SName.Contains("MGW"))
                {
					if (App.CurrentConfiguration.IsAlexaConfigured)
                    { 
                        HasGwAlexa = true;                        
					}
                }

				// Drivers with IsNew false are the ones already configured in the network, and
				// only these need deleting.
				for (int i = 0; i < SelectedLamp.SamplesList.Count; i++)
				{
                    if (!SelectedLamp.SamplesList[i].IsNew)
                        CountDriverToDelete++;
				}

                DriverMasterToConnect = "";
                // With more than one configured driver, the master is the one whose Name equals
                // PrioritySName. With exactly one, that driver is used and bSingleDriver is set.
                // If nothing matches, DriverMasterToConnect stays empty.
                for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
				{
					if (CountDriverToDelete > 1)
					{
                        if (PrioritySName == SelectedLamp.SamplesList[i].Name && !SelectedLamp.SamplesList[i].IsNew)
						{
							DriverMasterToConnect = SelectedLamp.SamplesList[i].Name;
							DeviceToDeletePos = i;
							break;
						}
					}
                    else
                    {
						if (!SelectedLamp.SamplesList[i].IsNew)	
						{
                            bSingleDriver = true;
							DriverMasterToConnect = SelectedLamp.SamplesList[i].Name;
							DeviceToDeletePos = i;
							break;
						} 
					}
				}

				// A failed connection clears DriverMasterToConnect, which sends control to the
				// error branch below instead of the reset commands.
				if (!IsAlreadyConnected(DriverMasterToConnect) && DriverMasterToConnect != "")
				{                    
					await TryToDisconnect();
					await Task.Delay(500);

					if (!await TryToConnect(DriverMasterToConnect))
					{
						DriverMasterToConnect = "";
					}
				}

				TimeoutConnectCounter = 0;
				App.StartTimer(tick_TimeoutConnectRequest, ClassId);

				if (DriverMasterToConnect != "" && App.Bluetooth.ConnectedDevice != null)
				{
                    // A single driver is reset by its node address (FindAddrDevice with SMS LN)
                    // and is marked state 3 at once, followed by an 11-second wait. Several
                    // drivers are reset through the unit address (FindAddrUnitDevice with SMS LU),
                    // 600 ms apart, followed by a 7-second wait. Firmware above 185 uses RST in
                    // both cases.
                    if (bSingleDriver)
					{
						// An empty strFwVer selects the SMS form. Any other non-numeric value
						// throws in Convert.ToInt32.
						if (strFwVer != "")
						{
							if (Convert.ToInt32(strFwVer) > 185)
							{
								await Task.Delay(100);
			    				await App.Bluetooth.SendCommand("RST" + "\r", true);
								await Task.Delay(200);
							}
							else
							{
								await Task.Delay(100);
								await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
								await Task.Delay(200);
								await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
								await Task.Delay(200);
								await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
							}
						}
						else
						{
							await Task.Delay(100);
							await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
							await Task.Delay(200);
							await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
							await Task.Delay(200);
							await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(DriverMasterToConnect) + "RESET!", true);
						}

						SelectedLamp.SamplesList[DeviceToDeletePos].StateCmdSent = 3;
						await Task.Delay(11000);
					}
					else
					{
						if (strFwVer != "")
						{
							if (Convert.ToInt32(strFwVer) > 185)
							{
								await Task.Delay(100);
			    				await App.Bluetooth.SendCommand("RST" + "\r", true);
								await Task.Delay(200);
							}
							else
							{
								await Task.Delay(100);
								await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
								await Task.Delay(600);
								await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
								await Task.Delay(600);
								await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
							}
						}
						else
						{
							await Task.Delay(100);
							await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
							await Task.Delay(600);
							await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
							await Task.Delay(600);
							await App.Bluetooth.SendCommand("SMS LU" + FindAddrUnitDevice(DriverMasterToConnect) + "RESET!", true);
						}

						await Task.Delay(7000);
					}
				}
				else if (CountDriverToDelete > 0)
				{
					await AlertErrorBLE(false);
					return;
				}

				App.StopTimerForSubscriber(ClassId);

				Debug.WriteLine("BLE-DeleteLampConfiguration - DeleteLampConfiguration: " + SelectedLamp.SName);

				bCheckOperation = true;
				// A successful name and destination write returns a driver to IsNew true, meaning
				// it is no longer in the network. A failed write with a device connected
				// explicitly keeps IsNew false so the retry check sees it.
				for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
				{
					if (!SelectedLamp.SamplesList[i].IsNew)
                    {
						await Task.Delay(1000);

						if (!IsAlreadyConnected(SelectedLamp.SamplesList[i].Name))
						{
							if (App.Bluetooth.ConnectedDevice != null)
							{
								Debug.WriteLine("BLE-DeleteLampConfiguration - BLE TryToDisconnect");
								await TryToDisconnect();
							}

							await Task.Delay(200);
							await TryToConnect(SelectedLamp.SamplesList[i].Name);
							await Task.Delay(200);
						}

						if (Device.RuntimePlatform == Device.iOS)
						{
							await Task.Delay(500);
						}

						if (App.Bluetooth.ConnectedDevice != null)
						{
							if (await App.Bluetooth.SetDeviceSNameAndDestination(App.BrandDevices.GetCorrectSName(SelectedLamp.SamplesList[i].Name), true))
							{
								SelectedLamp.SamplesList[i].IsNew = true;
								SelectedLamp.Priority = 1;
								SelectedLamp.SamplesList[i].Name = SelectedLamp.SName = App.BrandDevices.GetCorrectSName(SelectedLamp.SamplesList[i].Name) + SelectedLamp.SamplesList[i].Name.Substring(8);
							}
							else
							{
								SelectedLamp.SamplesList[i].IsNew = false;
							}
						}
					}
				}
				bCheckOperation = false;

				bRetryDeleteOperation = false;
				// Any driver still configured flags a retry. RetryDeleteOpreationCount then
				// follows the same equality-with-maximum rule as the reset flow.
				for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
				{
					if (!SelectedLamp.SamplesList[i].IsNew)
					{
						bRetryDeleteOperation = true;
					}
				}
				if (bRetryDeleteOperation)
				{
					RetryDeleteOpreationCount++;
					if (RetryDeleteOpreationCount == DELETE_OPERATION_ATTEMPTS_MAX)
					{
						RetryDeleteOpreationCount = 0;
						bRetryDeleteOperation = false;
						await AlertErrorBLE(false);
					}
				}
				else
				{
					Debug.WriteLine("BLE-DeleteLampConfiguration - DeleteLampConfiguration - DeleteLampFromConfig - lamp delete with success");
					await DeleteLampFromConfig(PrioritySName);

                    if (PrioritySName.Substring(4, 3) != "DA " && App.Bluetooth.ConnectedDevice != null)
                    {
                        await TryToDisconnect();
                    }

                    // The MGW test reads SelectedLamp.SName after the verification pass may have
                    // rewritten it. HasGwAlexa, by contrast, was fixed at the start.
                    if (SelectedLamp.SName.Contains("MGW"))
                    {
                        App.Settings.IPAddressZeroTier = "";
                        App.Settings.IPAddressNewGateway = "";

						// Alexa is disabled on the network, the network configuration is saved,
						// and after 500 ms Alexa is disabled for the account, in that order.
						if (HasGwAlexa)
						{
							DisableAlexa(App.CurrentConfiguration.NetworkName);
							await SaveAlexaNetworkConfiguration();
							await Task.Delay(500);
							DisableAlexaForThisAccount();
						}  
                    }

					bDeleteOperation = false;

					if (bLoadingPopupEnabled)
					{
						bLoadingPopupEnabled = false;
						await Navigation.PopAllPopupAsync(true);
					}

					// Display a message informing the lamp deletion
					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true, false);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (System.Exception Ex)
			{
				Debug.WriteLine("BLE-DeleteLampConfiguration - DeleteLampConfiguration Exception: " + Ex.Message);
				await AlertErrorBLE(false);
			}
			finally
			{
				Debug.WriteLine("BLE-DeleteLampConfiguration - DeleteLampConfiguration END!!!");
			}
        }

        /// <summary>
        /// Configures every new driver of the lamp with a fresh address, name and password. When
        /// all drivers succeed, it updates the page to show the inserted lamp.
        /// </summary>
        private async Task AddNewLamp()
        {
			try
			{
				// Displaying a message of waiting during configuration
				if (!bLoadingPopupEnabled)
				{
					bLoadingPopupEnabled = true;
					LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
					await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
				}

				// bAddOperation lets a repeated call skip the name check once an add has started.
				// A first call needs a non-empty name that no lamp in the network already uses.
				if (CheckDeviceNameInserted(strNewLampName) || bAddOperation)
				{
					Debug.WriteLine("BLE-AddNewLamp - AddNewLamp OK");

					bAddOperation = true;
					CountBllError = 0;
					bManageUI = false;
					bLastDriver = false;

					// DriverToAddPos is the index that SendNewDeviceConfiguration writes
					// StateCmdSent to, so it must be set before each call. bLastDriver becomes
					// true on reaching index 0.
					for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
					{
						DriverToAddPos = i;
						if (i == 0)
						{
							bLastDriver = true;
						}
						if (SelectedLamp.SamplesList[i].IsNew)
						{
							if (IsAlreadyConnected(SelectedLamp.SamplesList[i].Name))
							{
								// The bools are combined with the non-short-circuit &. When the
								// result is false, SendNewDeviceConfiguration returns false
								// without sending anything.
								if (!await SendNewDeviceConfiguration(SelectedLamp.SamplesList[i].Name, (biOSCmdEnable & !bResetOperation)))
								{
									if (App.Bluetooth.ConnectedDevice != null)
									{
										await TryToDisconnect();
									}
                                    else
                                    {
										await Task.Delay(200);
									}

									// On iOS with commands disabled, the add is abandoned with the
									// error alert. bAddOperation and the wait popup are left as
									// they are.
									if (Device.RuntimePlatform == Device.iOS && !biOSCmdEnable)
									{
										i = 0;
										await AlertErrorBLE(true);
										return;
									}
								}
								else
								{
									SelectedLamp.SamplesList[i].IsNew = false;
									// A configured driver leaves the new state and is renamed with
									// the network-format prefix plus its old name from index 8.
									// SelectedLamp.SName receives the same string.
									SelectedLamp.SamplesList[i].Name = SelectedLamp.SName = UpdateFormatSNameInNwk(SelectedLamp.SamplesList[i].Name) + SelectedLamp.SamplesList[i].Name.Substring(8);
								}
							}
							else
							{
								if (App.Bluetooth.ConnectedDevice != null)
								{
									await TryToDisconnect();
								}
								else
								{
									// When no device is connected, the driver at the next index to
									// be visited is marked new, so this pass also processes it.
									if (i != 0)
                                        SelectedLamp.SamplesList[i - 1].IsNew = true;
								}

								Debug.WriteLine("BLE-AddNewLamp - AddNewLamp with prefice MIC_" + (i + 1) + " : " + SelectedLamp.SamplesList[i].Name);

								if (await TryToConnect(SelectedLamp.SamplesList[i].Name))
								{
									if (!await SendNewDeviceConfiguration(SelectedLamp.SamplesList[i].Name, (biOSCmdEnable & !bResetOperation)))
									{
										await Task.Delay(200);

										if (Device.RuntimePlatform == Device.iOS && !biOSCmdEnable)
										{
											i = 0;
											await AlertErrorBLE(true);
											return;
										}
									}
									else
									{
										SelectedLamp.SamplesList[i].IsNew = false;
										SelectedLamp.SamplesList[i].Name = SelectedLamp.SName = UpdateFormatSNameInNwk(SelectedLamp.SamplesList[i].Name) + SelectedLamp.SamplesList[i].Name.Substring(8);
									}
								}
								else
								{
									// i = 0 makes this the last iteration of the pass, because the
									// loop's i-- then ends it.
									if (Device.RuntimePlatform == Device.iOS && !biOSCmdEnable)
									{
										i = 0;
									}
								}
							}
						}
					}

					bRetryAddOperation = false;
					for (int i = (SelectedLamp.SamplesList.Count - 1); i >= 0; i--)
					{
						if (SelectedLamp.SamplesList[i].IsNew)
						{
							bRetryAddOperation = true;
						}
					}
					// The alert variant is true only when both biOSCmdEnable and
					// biOSResetCmdEnable are set; every other combination uses false.
					if (bRetryAddOperation)
					{
						RetryAddOperationCount++;
						if (RetryAddOperationCount == ADD_OPERATION_ATTEMPTS_MAX)
						{
							RetryAddOperationCount = 0;
							bRetryAddOperation = false;
							if (biOSCmdEnable)
							{
								if (biOSResetCmdEnable)
								{
									await AlertErrorBLE(true);
								}
								else
								{
									await AlertErrorBLE(false);
								}
							}
							else
							{
								await AlertErrorBLE(false);
							}
							bLastDriver = false;
							return;
						}
					}
					else
					{
						// bLastDriver is true only if the loop reached index 0. With an empty
						// SamplesList the loop never runs, so bRetryAddOperation stays false and
						// this success block is skipped.
						if (bLastDriver)
						{
							Debug.WriteLine("BLE-AddNewLamp - AddNewLamp END with success");

							bAddOperation = false;
							bLastDriver = false;
							bManageUI = true;
							SelectedLamp.Priority = 2;

							if (bLoadingPopupEnabled)
							{
								bLoadingPopupEnabled = false;
								await Navigation.PopAllPopupAsync(true);
							}

							lblLampName.Text = strNewLampName;
							imgType.IsVisible = false;
							imgIcon.IsVisible = false;
							boxIcon.IsEnabled = false;
							lblButton.IsVisible = false;

							// The DALI configuration button appears only when the priority
							// driver's type code is "DA " and the type label shows bus DALI.
							if(PrioritySName.Substring(4, 3) == "DA " && lblType.Text == AppResources.txtType_BUSDALI)
                            {
								btnConfigDali.Text = " " + AppResources.txtConfigDali.ToUpper() + " ";
								btnConfigDali.IsVisible = true;
							}

							// Display a message informing the lamp insert
							if (Alert == null)
							{
								Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampInserted, false, true, false);
								await Navigation.PushPopupAsync(Alert, true);
								Alert = null;
							}
						}
					}
				}
				else
				{
					// This branch runs for an empty or duplicate name. The wait popup is removed
					// before the bad-name alert is shown.
					if (bLoadingPopupEnabled)
					{
						bLoadingPopupEnabled = false;
						await Navigation.PopAllPopupAsync(true);
					}

					if (Alert == null)
					{
						Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName, false, false, false);
						await Navigation.PushPopupAsync(Alert, true);
						Alert = null;
					}
				}
			}
			catch (System.Exception Ex)
			{
				Debug.WriteLine("BLE-AddNewLamp - AddNewLamp Exception: " + Ex.Message);
				await AlertErrorBLE(false);
			}
        }

		/// <summary>
		/// Returns true only when commands are enabled, all parameters are non-empty, a device is
		/// connected, the retry loop ends without giving up, and InsertLampFromConfig succeeds.
		/// Every other path returns false.
		/// </summary>
		private async Task<bool> SendNewDeviceConfiguration(string SName, bool IsCmdEnable=true)
		{
			try
			{
				if (IsCmdEnable)
				{
					// Name and password are forced to exactly ten characters by
					// CheckDeviceStringFormat. The static BLE password takes precedence over the
					// user's password.
					string newAddress = GetNewAddress();
					string newName = CheckDeviceStringFormat(strNewLampName);
					string newPassword = "";
					bool bSendParams = true;
					bool IsGwType = false;

					if (App.Settings.BleStaticPassword != "")
					{
						newPassword = CheckDeviceStringFormat(App.Settings.BleStaticPassword);
					}
					else
					{
						newPassword = CheckDeviceStringFormat(App.CurrentUser.pwd);
					}

					if (newName != "" && newPassword != "" && newAddress != "" && App.Bluetooth.ConnectedDevice != null)
					{
						Debug.WriteLine("BLE-SendNewDeviceConfiguration - SendNewDeviceConfiguration with address: " + newAddress
							+ " and name: " + newName);

						// SPF, GTW and PB3 type codes at characters 4 to 6 of SName are sent to
						// SetDeviceKey as gateway types.
						if (SelectedLamp.SName.Substring(4, 3) == "SPF" || SelectedLamp.SName.Substring(4, 3) == "GTW" || SelectedLamp.SName.Substring(4, 3) == "PB3")
                        {
							IsGwType = true;
						}

						biOSCmdEnable = true;
						TimeoutMsgCounter = 0;
						App.StartTimer(tick_TimeoutMsgRequest, ClassId);

						bRetrySendConfigurationCount = 0;
						// The first iteration, and any iteration after a read-back mismatch,
						// resends the parameters before retrying the key. Other retries only
						// repeat SetDeviceKey and the switch default destination.
						do
						{
							bRetrySendConfiguration = false;

							if (bSendParams)
							{
								bSendParams = false;
								await App.Bluetooth.SendCommand("SID " + newAddress + "\r", (biOSCmdEnable & !bResetOperation));

								// Move the configuration of the fade on dali drivers after the assignment of the address
								await Task.Delay(200);

								if (strFwVer != "")
								{
									// DALI drivers with firmware above 100 get FOF after the
									// address is assigned and FON after the loop, so the fade
									// setting brackets the whole configuration.
									if (int.Parse(strFwVer) > 100 && SelectedLamp.SName.Substring(4, 2) == "DA")
									{
										await App.Bluetooth.SendCommand("SMS LN" + newAddress + "FOF", (biOSCmdEnable & !bResetOperation));
										await Task.Delay(300);
									}
								}

								if (App.Settings.BleStaticPassword == "")
								{
									// With the padded ten-character password, WS100 carries
									// characters 0 to 4 and WS101 carries characters 5 to 9. WS100
									// is skipped when a static password is in use.
									await App.Bluetooth.SendCommand("SMS LN" + newAddress + "WS100" + newPassword.Substring(0, 5), (biOSCmdEnable & !bResetOperation));
									await Task.Delay(200);
								}

								await App.Bluetooth.SendCommand("SMS LN" + newAddress + "WS101" + newPassword.Substring(5), (biOSCmdEnable & !bResetOperation));

								SelectedLamp.SamplesList[DriverToAddPos].StateCmdSent = 1;

								if (SelectedLamp.SamplesList.Count > 1)
								{
									if (strIdUnit == "")
									{
										// strIdUnit is computed only while empty, so later drivers
										// of the same lamp reuse the first driver's unit id. For
										// example, if AXatoHex returned 5, then 5 + 28672 = 28677
										// is formatted as "7005".
										strIdUnit = (App.AXatoHex(newAddress) + 28672).ToString("X4");
									}

									await Task.Delay(200);
									await App.Bluetooth.SendCommand("SIU " + strIdUnit + "\r", (biOSCmdEnable & !bResetOperation));
								}

								if (GridPowerOnLevel.IsVisible)
								{
									// A failed power-on level command only shows an attention
									// alert and does not fail the configuration.
									if (!await PowerOnLevelDeviceSelection(lblPowerOnLevel.Text, newAddress))
									{
										if (Alert == null)
										{
											Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandPowerOnLevel, false, false, false);
											await Navigation.PushPopupAsync(Alert, true);
											Alert = null;
										}
									}
								}

								await Task.Delay(WAIT_NEXT_COMMAND);
							}

							TimeoutMsgCounter = 0;
							if (await App.Bluetooth.SetDeviceKey(UpdateFormatSNameInNwk(SName), newAddress, newPassword, strIdUnit, IsGwType, (biOSCmdEnable & !bResetOperation)))
							{
								SelectedLamp.SamplesList[DriverToAddPos].StateCmdSent = 2;
							}
							else
							{
								// After a failed SetDeviceKey, the values read back in
								// App.Bluetooth are compared with the intended ones. Any mismatch
								// resends the parameters next time, with state 2 still recorded
								// when the password matches. A full match records state 2 and
								// retries only the key.
								if (App.Bluetooth.strPassword != newPassword || App.Bluetooth.strAddress != newAddress || App.Bluetooth.strIdUnit != strIdUnit)
								{
									if (App.Bluetooth.strPassword == newPassword)
									{
										SelectedLamp.SamplesList[DriverToAddPos].StateCmdSent = 2;
									}
									bSendParams = true;
								}
								else
								{
									SelectedLamp.SamplesList[DriverToAddPos].StateCmdSent = 2;
								}
								bRetrySendConfiguration = true;
								bRetrySendConfigurationCount++;
								await Task.Delay(200);
							}

							// The switch type is recognised under three catalogue strings. A
							// failed default destination write counts as one more retry in the
							// same iteration.
							if (App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName) == AppResources.txtType_Switch ||
								App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName) == "Switch" ||
								App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName) == "Interruttore")
							{
								if (!await App.Bluetooth.SetSwitchDestinationDefault(newAddress))
								{
									bRetrySendConfiguration = true;
									bRetrySendConfigurationCount++;
								}
							}

							// The loop stops once the retry count exceeds CONFIG_ATTEMPTS_MAX, or
							// when commands are disabled, or when a reset has started.
							// bRetrySendConfiguration is forced true so the method returns false.
							if (bRetrySendConfigurationCount > CONFIG_ATTEMPTS_MAX || !biOSCmdEnable || bResetOperation)
							{
								bRetrySendConfigurationCount = 0;
								bRetrySendConfiguration = true;
								break;
							}

						} while (bRetrySendConfiguration);

						// int.Parse throws on a non-numeric strFwVer, and the catch then returns
						// false. FON is sent even when configuration has failed.
						if (strFwVer != "" && int.Parse(strFwVer) > 100 && SelectedLamp.SName.Substring(4, 2) == "DA")
						{
							await App.Bluetooth.SendCommand("SMS LN" + newAddress + "FON", true);
						}

                        App.StopTimerForSubscriber(ClassId);

						if (bRetrySendConfiguration)
							return false;

						if (await InsertLampFromConfig(SName, newAddress))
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
						Debug.WriteLine("BLE-SendNewDeviceConfiguration - SendNewDeviceConfiguration error parameters");
						return false;
					}
				}
				else
				{
					Debug.WriteLine("BLE-SendNewDeviceConfiguration - SendNewDeviceConfiguration OK - No config Master!");
					return false;
				}
			}
			catch (System.Exception Ex)
			{
				Debug.WriteLine("BLE - DeviceConfigPage - SendNewDeviceConfiguration Exception: " + Ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Always builds exactly ten bytes: longer strings are truncated and shorter ones are
		/// padded with '!'. For example, a seven-character name gets three '!' bytes. Each char
		/// cast to byte keeps only its low eight bits. Any exception, such as a null input, returns
		/// an empty string.
		/// </summary>
		private string CheckDeviceStringFormat(string NewString)
		{
			byte[] ConvertString = new byte[10];

			try
			{
				for (int i = 0; i < 10; i++)
				{
					if (i < NewString.Length)
					{
						ConvertString[i] = (byte)NewString[i];
					}
					else
					{
						ConvertString[i] = (byte)'!';
					}
				}
				return App.Bluetooth.BytesToString(ConvertString);
			}
			catch (System.Exception Ex)
			{
				Debug.WriteLine("BLE - DeviceConfigPage - CheckDeviceStringFormat Exception: " + Ex.Message);
				return "";
			}
		}

		/// <summary>
		/// Returns true only for a non-empty name that does not equal, case-sensitively, any
		/// LampName in the network's lamp list. An empty name or an exception returns false.
		/// </summary>
		private bool CheckDeviceNameInserted(string NewName)
		{
			try
			{
				if (NewName != "")
				{
					foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
					{
						if (Lamp.LampName == NewName)
						{
							Debug.WriteLine("BLE - AddNewLamp - Error - Device Name: " + NewName + " already assigned");
							return false;
						}
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (System.Exception Ex)
			{
				Debug.WriteLine("BLE - DeviceConfigPage - CheckDeviceNameInserted Exception: " + Ex.Message);
				return false;
			}
		}
	}
}
