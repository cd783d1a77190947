/*
 * Event handlers and helpers for the device configuration page. Most tap and click handlers first
 * play a short grow-and-shrink animation, then open an Rg.Plugins.Popup popup or navigate to
 * another page. The sensor methods build text commands, send them through App.Bluetooth and show
 * the sent value in a label. Several handlers share popup fields such as Alert, OptionsPopup,
 * SwitchAlert and AlertChoose: they create the popup only when the field is null and, except for
 * ProxResetAlert, clear the field once the push returns. CheckReadValue validates the values read
 * over Bluetooth, and GetIPZeroTier runs SSH commands against the gateway and stores the address
 * it finds through GetAndSetMiniGwIPAddressZeroTier and SaveMiniGwIpAddressZeroTier. Every
 * non-empty method wraps its body in a try/catch that returns false or "", or does nothing.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// Returns true only when the Bluetooth read looks complete, and picks the rule set by
        /// firmware version. strFwVer is parsed as an integer, so "110" or above takes the first
        /// branch and "109" takes the second. A non-numeric or null strFwVer, or a null strModel,
        /// throws and ends in false through the catch. On success, strBrand and strModel on
        /// App.Bluetooth are trimmed of trailing spaces in place, so later readers see the trimmed
        /// values.
        /// </summary>
        private Boolean CheckReadValue()
        {
            try
            {
                // An empty firmware string fails at once, before any other field is checked.
                if(App.Bluetooth.strFwVer != "")
                {
                    if(Int32.Parse(App.Bluetooth.strFwVer) >= 110)
                    {
                        // strModel must be longer than nine characters, and the first five
                        // characters of brand and of model must differ from the next five.
                        // SplitString returns "" when a slice is out of range. So a five-character
                        // brand "ABCDE" compares "ABCDE" with "" and passes, while a
                        // three-character brand gets "" for both slices and fails.
                        if(App.Bluetooth.strMeshVer != "" &&
                            App.Bluetooth.strMeshBoot != "" &&
                            App.Bluetooth.strBrand != "" &&
                            App.Bluetooth.strModel.Length > 9 &&
                            App.Bluetooth.strType != "" &&
                            App.Bluetooth.strSensor != "" &&
                            SplitString(App.Bluetooth.strBrand, 0, 5) != SplitString(App.Bluetooth.strBrand, 5, 5) &&
                            SplitString(App.Bluetooth.strModel, 0, 5) != SplitString(App.Bluetooth.strModel, 5, 5))
                        {
                            // The sensor fields must agree with strSensor: "1" needs both mode and
                            // time filled, and "0" needs both empty. Any other strSensor value, or
                            // a mismatch such as "0" with a non-empty mode, fails the read.
                            if((App.Bluetooth.strSensor == "1" && App.Bluetooth.strSensorMode != "" && App.Bluetooth.strSensorTime != "") ||
                                (App.Bluetooth.strSensor == "0" && App.Bluetooth.strSensorMode == "" && App.Bluetooth.strSensorTime == ""))
                            {
                                App.Bluetooth.strBrand = App.Bluetooth.strBrand.TrimEnd(' ');
                                App.Bluetooth.strModel = App.Bluetooth.strModel.TrimEnd(' ');
                                return true;
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }
                    else
                    {
                        // Firmware below 110 skips the sensor checks and the five-character
                        // comparisons. Instead it requires strDaliFunction to differ from a single
                        // space.
                        if(App.Bluetooth.strMeshVer != "" &&
                            App.Bluetooth.strMeshBoot != "" &&
                            App.Bluetooth.strBrand != "" &&
                            App.Bluetooth.strModel.Length > 9 &&
                            App.Bluetooth.strType != "" &&
                            App.Bluetooth.strDaliFunction != " ")
                        {
                            App.Bluetooth.strBrand = App.Bluetooth.strBrand.TrimEnd(' ');
                            App.Bluetooth.strModel = App.Bluetooth.strModel.TrimEnd(' ');
                            return true;
                        }
                        else
                            return false;
                    }
                } 
                else
                    return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Wraps Substring so an out-of-range start or length, or a null str, gives "" instead of
        /// throwing. For example, ("ABCDEFGHIJ", 5, 5) gives "FGHIJ", while ("ABCDEFG", 5, 5) gives
        /// "".
        /// </summary>
        private String SplitString(String str, Int32 startIndex, Int32 length)
        {
            try
            {
                return str.Substring(startIndex, length);
            }
            catch(Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Plays the shared tap animation: grow to 1.3 over 50 ms, hold 100 ms, shrink back over 50
        /// ms. It then leaves the page. If the animation or the pop throws, the catch calls
        /// PopAsync again.
        /// </summary>
        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnBack.ScaleTo(1, 50, Easing.Linear);

                await Navigation.PopAsync();
            }
            catch(Exception ex)
            {
                ex.ToString();
                await Navigation.PopAsync();
            }
        }

        #region -----Sensors-----
        /// <summary>
        /// Acts only while the icon is visible. SensorSettingsPopup gets false here and true in
        /// imgLightSensorMode_Tapped; that flag and the animated image are the only differences
        /// between the two handlers.
        /// </summary>
        private async void imgPirSensorMode_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgPirSensorMode.IsVisible == true)
                {
                    await imgPirSensorMode.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgPirSensorMode.ScaleTo(1, 50, Easing.Linear);

                    SensorSettingsPopup popup = new SensorSettingsPopup(false);
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The popup receives the text currently in lblPirSensorTime. PirSensorTimeSelection writes
        /// that text as a plain number.
        /// </summary>
        private async void imgPirSensorTime_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgPirSensorTime.IsVisible == true)
                {
                    await imgPirSensorTime.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgPirSensorTime.ScaleTo(1, 50, Easing.Linear);

                    SensorTimePopup popup = new SensorTimePopup(lblPirSensorTime.Text);
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch(Exception) { }
        }

        private async void imgLightSensorMode_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgLightSensorMode.IsVisible == true)
                {
                    await imgLightSensorMode.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgLightSensorMode.ScaleTo(1, 50, Easing.Linear);

                    SensorSettingsPopup popup = new SensorSettingsPopup(true);
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Convert.ToInt32 throws on non-numeric label text, and the catch then leaves the popup
        /// unopened. A null text converts to 0.
        /// </summary>
        private async void imgLightSensorThreshold_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgLightSensorThreshold.IsVisible == true)
                {
                    await imgLightSensorThreshold.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgLightSensorThreshold.ScaleTo(1, 50, Easing.Linear);

                    SensorThresholdSettingsPopup popup = new SensorThresholdSettingsPopup(AppResources.txtSetSensorThreshold, Convert.ToInt32(lblLightSensorThreshold.Text));
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch(Exception) { }
        }

        private void imgEditEnOcean_Tapped(object sender, EventArgs e)
        {

        }
        #endregion -----Sensors-----
        
        /// <summary>
        /// Searches every driver of every network lamp for one whose SName matches PrioritySName
        /// from the fifth character on, ignoring case. The loops never break, so the last match
        /// wins. A name shorter than four characters throws in Substring(4) and ends the handler
        /// silently.
        /// </summary>
        private async void imgDetails_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgDetails.IsVisible == true)
                {
                    await imgDetails.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgDetails.ScaleTo(1, 50, Easing.Linear);

                    // With no master address yet, or the "0000" placeholder, the address is taken
                    // from the matching driver. Otherwise only the group ID is refreshed and the
                    // known address is kept.
                    if(strAddressMaster == "" || strAddressMaster == "0000")
                    {
                        foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {
                            foreach(LampDriverDetails lampDriver in lamp.ListLampDrivers)
                            {
                                if (lampDriver.BllSName.Substring(4).ToUpper() == PrioritySName.Substring(4).ToUpper())
                                {
                                    strAddressMaster = lampDriver.BllAddress;
                                    // The group ID is built by joining the four group-ID fields of
                                    // the driver in order.
                                    strGroupID = lampDriver.BllFirstGroupId + lampDriver.BllSecondGroupId +
                                        lampDriver.BllThirdGroupId + lampDriver.BllFourthGroupId;
                                }
                            }
                        }
                    } 
                    else
                    {
                        foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {
                            foreach (LampDriverDetails lampDriver in lamp.ListLampDrivers)
                            {
                                if (lampDriver.BllSName.Substring(4).ToUpper() == PrioritySName.Substring(4).ToUpper())
                                {
                                    strGroupID = lampDriver.BllFirstGroupId + lampDriver.BllSecondGroupId +
                                        lampDriver.BllThirdGroupId + lampDriver.BllFourthGroupId;
                                }
                            }
                        }
                    }

                    // The popup gets the page's own strFwVer, strMeshVer and strMeshBoot fields,
                    // not the App.Bluetooth ones. If no driver matched, strAddressMaster and
                    // strGroupID keep their earlier values.
                    LampDetailsPopup popup = new LampDetailsPopup(PrioritySName, strFwVer, strMeshVer, strMeshBoot, strAddressMaster, strGroupID);
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Opens the type picker for SelectedLamp. A null SelectedLamp throws, and the catch leaves
        /// the popup closed.
        /// </summary>
        private async void imgType_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgType.IsVisible == true)
                {
                    await imgType.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgType.ScaleTo(1, 50, Easing.Linear);

                    TypeSettingsPopup popup = new TypeSettingsPopup(SelectedLamp.SName);
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Animates imgIcon rather than an edit image, and opens the icon picker without checking
        /// visibility.
        /// </summary>
        private async void imgEditIcon_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgIcon.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgIcon.ScaleTo(1, 50, Easing.Linear);

                IconSettingsPopup popup = new IconSettingsPopup();
                await Navigation.PushPopupAsync(popup);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// If the button shows one of the two Wi-Fi captions and the device is a mini gateway, this
        /// sets IsWiFiSetting, opens the Wi-Fi parameter popup and returns. In every other case it
        /// opens ConfigDaliBusInterfacePage for the first matching lamp.
        /// </summary>
        private async void btnConfigDali_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnConfigDali.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnConfigDali.ScaleTo(1, 50, Easing.Linear);


                if (btnConfigDali.Text == AppResources.txtConfigureGatewayConnection || btnConfigDali.Text == AppResources.txtReconfigureWiFi)
                {
                    if(IsMiniGw == true)
                    {
                        IsWiFiSetting = true;
                        InputGatewayWiFiParameterPopup popup = new InputGatewayWiFiParameterPopup(AppResources.txtEnterWiFiParameters, AppResources.txtWiFiSsid, AppResources.txtWiFiPassword, true, false);
                        await Navigation.PushPopupAsync(popup);
                        return;
                    }
                }

                // Only each lamp's first driver, ListLampDrivers[0], is compared, from the fifth
                // character on and ignoring case. A lamp with no drivers throws, which ends the
                // search through the catch with no page opened.
                foreach(LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if(lamp.ListLampDrivers[0].BllSName.Substring(4).ToUpper() == PrioritySName.Substring(4).ToUpper())
                    {
                        await Navigation.PushAsync(new ConfigDaliBusInterfacePage(lamp, false));
                        break;
                    }
                }
            }
            catch(Exception) { }
        }
        /// <summary>
        /// Shows an alert only, choosing by SelectedLamp. Priority 4 gets the unreachable-device
        /// warning. Otherwise the tests run in order: a "PB3" name with a non-red button opens the
        /// switch alert; a name with neither "MGW" nor "GTW" shows txtError_014; then Priority 1
        /// and Priority 2 are handled. A red "PB3" button drops to the later tests. An "MGW" or
        /// "GTW" name with any priority other than 1, 2 or 4 shows nothing.
        /// </summary>
        private async void ActionButtonClicked(object sender, EventArgs e)
        {
            try
            {
                await lblButton.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await lblButton.ScaleTo(1, 50, Easing.Linear);

                if (SelectedLamp.Priority != 4)
                {
                    //----- If it is a push button gw-----//
                    if (SelectedLamp.SName.Contains("PB3") == true && lblButton.BackgroundColor != Color.Red)
                    {
                        // The null test, together with clearing the field after the push returns,
                        // stops this handler from creating a second SwitchAlert while a push is
                        // still in progress.
                        if (SwitchAlert == null)
                        {
                            SwitchAlert = new SwitchAlertPopup(AppResources.txtAttention, AppResources.txtAlertSwitchConfig, "0000", true);
                            await Navigation.PushPopupAsync(SwitchAlert);
                            SwitchAlert = null;
                        }
                    }
                    else if (!SelectedLamp.SName.Contains("MGW") && !SelectedLamp.SName.Contains("GTW"))
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_014, true, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    //----- If is a mini gw -----//
                    else if (SelectedLamp.Priority == 1)
                    {
                        // When no gateway is counted, the mini gateway gets the same txtError_014
                        // alert as a driver. When one is counted, the alert reports that a gateway
                        // is already in the network.
                        if (CountGatewaysInNetwork() == 0)
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_014, true, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtGatewayAlreadyInNetwork, false, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                    //----- If it is a driver -----//
                    else if (SelectedLamp.Priority == 2)
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_014, true, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
                else
                {
                    // Priority 4 skips all name tests and always gets the not-reachable warning.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtWarningNotReachableDeviceMsg, false, true, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Reports a connection when either the firmware version or the address came back
        /// non-empty. strAddress is copied into strAddressMaster in both cases, even when only the
        /// firmware version was filled.
        /// </summary>
        private Boolean ResultCheckConnection()
        {
            try
            {
                if(App.Bluetooth.strFwVer != "" || App.Bluetooth.strAddress != "")
                {
                    strAddressMaster = App.Bluetooth.strAddress;
                    return true;
                }
                else
                    return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Keeps the first eight characters and puts '*' at index 3. For example, "ABCDEFGHIJ"
        /// becomes "ABC*EFGH". A non-empty name shorter than eight characters throws in Substring
        /// and gives "" through the catch.
        /// </summary>
        private String UpdateFormatSNameInNwk(String SName)
        {
            String SNameUpdated = "";

            try
            {
                if(SName != "")
                {
                    String strSNameUpdated = SName.Substring(0, 8);
                    for (int i = 0; i < 8; i++)
                    {
                        if (i != 3)
                            SNameUpdated += strSNameUpdated[i].ToString();
                        else
                            SNameUpdated += "*";
                    }
                    return SNameUpdated;
                }
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sets ProximityReset before the alert opens. ProxResetAlert is not cleared after the
        /// push, so while it stays set, further clicks only set the flag.
        /// </summary>
        private async void btn_StartProxReset_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btn_StartProxReset.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btn_StartProxReset.ScaleTo(1, 50, Easing.Linear);

                ProximityReset = true;
                
                if (ProxResetAlert == null)
                {
                    ProxResetAlert = new ProximityResetAlertPopup(AppResources.titleProximityReset, AppResources.txtStartProxResetMsg, "0000", PrioritySName, false);
                    await Navigation.PushPopupAsync(ProxResetAlert);
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Hides both proximity-reset buttons before RefreshOperation runs.
        /// </summary>
        private async void btn_Retry_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btn_Retry.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btn_Retry.ScaleTo(1, 50, Easing.Linear);

                btn_StartProxReset.IsVisible = false;
                btn_Retry.IsVisible = false;

                RefreshOperation();
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Sets IsPowerOnLevelSetting before opening OptionsPopup with the power-on list.
        /// imgEditPushDestination uses the same field with PushOptionsList and leaves this flag
        /// untouched.
        /// </summary>
        private async void imgEditPowerOnLevel_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditPowerOnLevel.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgEditPowerOnLevel.ScaleTo(1, 50, Easing.Linear);

                IsPowerOnLevelSetting = true;

                if (OptionsPopup == null)
                {
                    OptionsPopup = new OptionsMenuPopup(PowerOnLevelOptionsList, AppResources.titlePowerOnLevel, AppResources.txtClose);
                    await Navigation.PushPopupAsync(OptionsPopup);
                    OptionsPopup = null;
                }
            }
            catch(Exception) { }
        }

        private async void imgEditPushDestination_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditPushDestination.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgEditPushDestination.ScaleTo(1, 50, Easing.Linear);

                if (OptionsPopup == null)
                {
                    OptionsPopup = new OptionsMenuPopup(PushOptionsList, AppResources.titlePush, AppResources.txtClose);
                    await Navigation.PushPopupAsync(OptionsPopup);
                    OptionsPopup = null;
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Sets IsIpAddressUpdating, then asks for confirmation. The cancel caption is upper-cased;
        /// the confirm caption is used as is.
        /// </summary>
        private async void btnUpdateIPAddress_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnUpdateIPAddress.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnUpdateIPAddress.ScaleTo(1, 50, Easing.Linear);

                IsIpAddressUpdating = true;

                if (AlertChoose == null)
                {
                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtUpdateIpAddressMsg, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                    await Navigation.PushPopupAsync(AlertChoose);
                    AlertChoose = null;
                }
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Works like UpdateFormatSNameInNwk but puts a space at index 3, so "ABC*EFGHXY" becomes
        /// "ABC EFGH". Substring runs before the emptiness test, so "" or any name under eight
        /// characters throws and returns "" through the catch.
        /// </summary>
        private String UpdateFormatSNameOutNwk(String SName)
        {
            String SNameFinal = "";

            try
            {
                String SNameUpdated = SName.Substring(0, 8);

                if (SNameUpdated != "")
                {
                    for (int i = 0; i < 8; i++)
                    {
                        if (i != 3)
                            SNameFinal += SNameUpdated[i].ToString();
                        else
                            SNameFinal += " ";
                    }
                    return SNameFinal;
                }
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Order matters here: parse the file, replace the local copy, upload it, restart the
        /// service, read the config, authorize the member, wait, then poll for the address. Each
        /// step runs only if the one before it succeeded. Failures, exceptions included, show an
        /// alert.
        /// </summary>
        private async Task GetIPZeroTier(String strFileZeroTier)
        {
            try
            {
                String strIDZeroTier = "";


                //----- Fix to edit the file -----//
                String strFile = ParseZeroTierFile(strFileZeroTier);

                if (strFile != "")
                {
                    //----Updates file and Save in the mini gw----//
                    await RemoveLocalZeroTierFileAndSaveNew(strFile);

                    // The upload result decides whether the gateway steps run at all. A false
                    // result shows the upload-error alert.
                    if (await UploadOnGatewayNewFileZeroTier() == true)
                    {
                        // Continues only when exactly one mini gateway is counted. Zero shows an
                        // alert; more than one does nothing and shows no alert.
                        if (CountMiniGw() == 1)
                        {
                            // The restart and the 500 ms pause come before reading the config back
                            // over SSH.
                            await App.SshManager.SendCommand("/etc/init.d/zerotier restart", App.Settings.IPAddressNewGateway);
                            await Task.Delay(500);

                            // The text of the config file goes to GetDeviceRequestID, and its
                            // result is what AuthorizeMember receives.
                            strIDZeroTier = await App.SshManager.SendCommandAndReturnResponse("cat /etc/config/zerotier", App.Settings.IPAddressNewGateway);
                            //----- Call Authorize Member -----//
                            await AuthorizeMember(GetDeviceRequestID(strIDZeroTier));

                            await Task.Delay(25000);
                            //----- Get Ip for zero Tier -----//
                            strIDZeroTier = "";
                            // Poll state: nOfTries counts queries, and nTimeToWait is the delay
                            // before the next query. Manyloop ends the loop, and Found records
                            // whether an address was stored.
                            int nOfTries = 0;
                            int nTimeToWait = 1;
                            Boolean Manyloop = false;
                            Boolean Found = false;

                            do
                            {
                                // The first pass waits only 1 ms; every later pass waits 7500 ms.
                                // Worst case is four queries with about 22.5 s of delay between
                                // them.
                                await Task.Delay(nTimeToWait);
                                // ${link_name} is sent literally in a plain C# string and is left
                                // for the remote shell to expand. The sed keeps only the IPv4
                                // address from each inet line. The filter in
                                // GetAndSetMiniGwIPAddressZeroTier drops loopback and other listed
                                // addresses from this output.
                                strIDZeroTier = await App.SshManager.SendCommandAndReturnResponse("ip -4 addr show ${link_name} | sed -Ene 's/^.*inet ([0-9.]+)\\/.*$/\\1/p'", App.Settings.IPAddressNewGateway);
                                nTimeToWait = 7500;
                                nOfTries++;

                                // Each attempt already writes whatever address it parsed to the
                                // lamp and the labels, so the screen shows partial results while
                                // polling.
                                Found = GetAndSetMiniGwIPAddressZeroTier(strIDZeroTier);
                                Manyloop = Found;

                                // nOfTries > 3 first holds after the fourth query, so at most four
                                // queries run.
                                if (nOfTries > 3)
                                    Manyloop = true;

                            } while (Manyloop == false);

                            // Alerts only when all four queries failed. Otherwise the last
                            // response is parsed again, which re-applies the address to the lamp
                            // and labels, and the configuration is saved in either branch.
                            if (nOfTries > 3 && Found == false)
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorRetrievingIpZeroTier, false, false);
                            else
                            {
                                if (GetAndSetMiniGwIPAddressZeroTier(strIDZeroTier) == true)
                                    await SaveMiniGwIpAddressZeroTier();
                                else
                                    await SaveMiniGwIpAddressZeroTier();
                            }
                        }
                        else if (CountMiniGw() == 0)
                            OpenAlertPopup(AppResources.txtAttention, AppResources.txtNoMiniGwInTheNetwork, false, false);
                    }
                    else
                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorUploadingZeroTierFileToGw, false, false);
                }
                else
                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorParsingZeroTierFile, false, false);
            }
            catch (Exception)
            {
                // On any exception the tracked loading popup is dismissed, with errors from that
                // pop ignored, before the failure alert.
                if (LoadingPopup != null)
                {
                    LoadingPopup = null;
                    try { await Navigation.PopPopupAsync(true); } catch (Exception) { }
                }
                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorRetrievingIpZeroTier, false, false);
            }
        }

        private Boolean GetAndSetMiniGwIPAddressZeroTier(String response)
        {
            String[] strResponse = null;

            try
            {
                strResponse = response.Split('\n');

                if (strResponse.Length > 0)
                {
                    foreach (String ip in strResponse)
                    {
                        // The excluded lines are loopback, the two fixed gateway addresses, a line
                        // matching the tail of the sed expression, and the empty string.
                        if (ip != "127.0.0.1\r" && ip != "192.168.3.200\r" && ip != App.Settings.IPAddressNewGateway + "\r" && ip != "/\\1/p'\r" && ip != "")
                            App.Settings.IPAddressZeroTier = ip.Trim();
                    }

                    if (App.Settings.IPAddressZeroTier != "0.0.0.0" && App.Settings.IPAddressZeroTier != "")
                    {
                        GetLampByName(SelectedLamp.SName).ZeroTierIpAddress = App.Settings.IPAddressZeroTier;

                        Grid_ZeroTierIpAddress.IsVisible = true;
                        lblTitleZeroTierIpAddress.Text = AppResources.titleZeroTierIpAddress;
                        lblZeroTierIpAddress.Text = App.Settings.IPAddressZeroTier;

                        return true;
                    }
                    else
                    {
                        GetLampByName(SelectedLamp.SName).ZeroTierIpAddress = App.Settings.IPAddressZeroTier;

                        Grid_ZeroTierIpAddress.IsVisible = true;
                        lblTitleZeroTierIpAddress.Text = AppResources.titleZeroTierIpAddress;
                        lblZeroTierIpAddress.Text = App.Settings.IPAddressZeroTier;

                        return false;
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Rebuilds the configuration string before compressing and saving it under the network ID.
        /// If any step throws, the rest are skipped silently, including closing the loading popup
        /// and the completion alert.
        /// </summary>
        private async Task SaveMiniGwIpAddressZeroTier()
        {
            try
            {
                //----- Saves all the configuration and Test if is a cloud user for upload to the cloud -----//
                App.CurrentConfiguration.UpdateConfigurationString();

                await App.Settings.SaveCompressionConfigurationFile(
                    App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                // The configuration's cloud refresh runs only for cloud-enabled users, but
                // CheckIfRefreshcloud below runs for every user.
                if (App.CurrentUser.CloudEnabled == true)
                    App.CurrentConfiguration.CheckForCloudRefresh();

                App.Settings.SaveListNetworks();

                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);


                // The loading popup is closed before the completion alert is pushed.
                if (LoadingPopup != null)
                {
                    LoadingPopup = null;
                    await Navigation.PopPopupAsync(true);
                }

                if (Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtConfigurationSavingCompleted, false, false, false);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Maps the chosen caption to a command: "SMS LN", then the address from FindAddrDevice,
        /// then a fixed suffix per mode. The caption is shown only after the send returns. A
        /// caption that matches none of the four modes sends nothing but still waits. Because the
        /// method is async void, callers can't await the WAIT_NEXT_COMMAND pause.
        /// </summary>
        private async void PirSensorModeSelection(String SensorMode)
        {
            try
            {
                if (SensorMode == AppResources.txtSensorMode_1)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI50100000", true);
                    lblPirSensorMode.Text = AppResources.txtSensorMode_1;
                }
                else if (SensorMode == AppResources.txtSensorMode_2)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI50100001", true);
                    lblPirSensorMode.Text = AppResources.txtSensorMode_2;
                }
                else if (SensorMode == AppResources.txtSensorMode_3)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI50100002", true);
                    lblPirSensorMode.Text = AppResources.txtSensorMode_3;
                }
                else if (SensorMode == AppResources.txtSensorMode_4)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI50100003", true);
                    lblPirSensorMode.Text = AppResources.txtSensorMode_4;
                }
                await Task.Delay(WAIT_NEXT_COMMAND);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Follows the same pattern as PirSensorModeSelection, with modes 1, 6 and 7 and its own
        /// suffixes. An unmatched caption still triggers the wait.
        /// </summary>
        private async void LightSensorModeSelection(String SensorMode)
        {
            try
            {
                if (SensorMode == AppResources.txtSensorMode_1)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI56000000", true);
                    lblLightSensorMode.Text = AppResources.txtSensorMode_1;
                }
                else if (SensorMode == AppResources.txtSensorMode_6)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI56000001", true);
                    lblLightSensorMode.Text = AppResources.txtSensorMode_6;
                }
                else if (SensorMode == AppResources.txtSensorMode_7)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI56000002", true);
                    lblLightSensorMode.Text = AppResources.txtSensorMode_7;
                }
                await Task.Delay(WAIT_NEXT_COMMAND);
            }
            catch(Exception) { }
        }

        private async void LightSensorThresholdChenged(Int32 SensorThresholdValue)
        {
            try
            {
                // The threshold is zero-padded to five digits after the fixed prefix, so 250 gives
                // "...WI56100250". The label changes only if the send doesn't throw.
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI561" + SensorThresholdValue.ToString("D5"), true);
                lblLightSensorThreshold.Text = SensorThresholdValue.ToString();
                await Task.Delay(WAIT_NEXT_COMMAND);
            }
            catch(Exception) { }
        }

        /// <summary>
        /// Removes the seconds caption, parses the rest and clamps it to 10..65535, awaiting an
        /// alert before sending whenever it clamps. For example, 5 shows the minimum alert and
        /// sends "...WI50300010", and 70000 sends "...WI50365535". Text that doesn't parse, or is
        /// beyond Int32 range, throws, and nothing is sent.
        /// </summary>
        private async void PirSensorTimeSelection(String SensorTime)
        {
            try
            {
                SensorTime = SensorTime.Replace(AppResources.txtSeconds, "");
                Int32 TimeValue = Convert.ToInt32(SensorTime.Trim());

                if (TimeValue < 10)
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBadSensorTime + " " + AppResources.txtSensorTimeMinValue, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }

                    // The clamped value, not the typed one, is sent and shown in lblPirSensorTime.
                    TimeValue = 10;

                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI503" + TimeValue.ToString("D5"), true);
                    lblPirSensorTime.Text = TimeValue.ToString();

                    await Task.Delay(WAIT_NEXT_COMMAND);

                }
                else if (TimeValue > 65535)
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBadSensorTime + " " + AppResources.txtSensorTimeMaxValue, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }

                    TimeValue = 65535;

                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI503" + TimeValue.ToString("D5"), true);
                    lblPirSensorTime.Text = TimeValue.ToString();

                    await Task.Delay(WAIT_NEXT_COMMAND);
                }
                else
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + "WI503" + TimeValue.ToString("D5"), true);
                    lblPirSensorTime.Text = TimeValue.ToString();

                    await Task.Delay(WAIT_NEXT_COMMAND);
                }
            }
            catch (Exception) { }
        }
    }
}
