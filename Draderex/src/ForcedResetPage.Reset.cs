/*
 * Resets the lamp drivers listed in SelectedLamp.SamplesList over Bluetooth, then reconnects to
 * each one and sets its name to confirm it. Confirmed drivers are deleted from the configuration,
 * and the pass either finishes with a completion alert or counts a retry. An entry's StateCmdSent
 * value of 3 marks it as done: such entries are skipped by the reset loop, set by the confirmation
 * loop, and checked by the deletion loop. The page's tap handlers share the Alert field and the
 * bLoadingPopupEnabled flag with the reset code, so each popup is pushed only once. The other
 * helpers check values read from the device, pad name strings, and turn coded settings into
 * localized text.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;
using UXDivers.Artina.Shared;

namespace Draderex
{
    ////////////////////////////////////////////////////////////////////////
    public partial class ForcedResetPage : ContentPage
    {///////////////////////////////////////////////////////////////////////

    /// <summary>
    /// Runs in three phases over SamplesList, always from the last index to the first. First it
    /// sends a reset to each driver that is not done, connecting to it first when needed. Then it
    /// reconnects to each such driver, marking it done when setting its name succeeds. Finally it
    /// deletes done drivers from the configuration and either reports success or counts a failed
    /// pass.
    /// </summary>
    private async Task TryToResetDevice()
    {
        try
        {
            // Counts the drivers that are not done. This count sets the wait after each reset:
            // 11000 ms when it is 1, and 2000 ms otherwise.
            int CountDriverToReset = 0;

            // bResetOperation stays set if a pass ends with undone drivers, and is cleared only on
            // full success further down. The confirmation phase runs only when biOSCmdEnable is
            // still set when it is checked.
            bResetOperation = true;
            biOSCmdEnable = true;

            // Loading dialog message
            if (!bLoadingPopupEnabled)
            {
                // The flag is set before the push, so later code in this file does not stack a
                // second loading popup. It is cleared where the popup is closed.
                bLoadingPopupEnabled = true;
                LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtResetInProgress, false);
                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
            }
            // Count how many driver are to reset
            for (int a = 0; a < SelectedLamp.SamplesList.Count; a++)
            {
                if (SelectedLamp.SamplesList[a].StateCmdSent != 3)
                {
                    CountDriverToReset++;
                }
            }

            for (int a = SelectedLamp.SamplesList.Count - 1; a >= 0; a--)
            {

                // When the driver is already the connected device, the reset is sent without
                // calling TryToConnect.
                if (IsAlreadyConnected(SelectedLamp.SamplesList[a].Name))
                {
                    bManageUI = false;

                    DeviceToDelete = SelectedLamp.SamplesList[a].Name;
                    DeviceToDeletePos = a;
                    // Entries that are already done get no reset command.
                    if (SelectedLamp.SamplesList[a].StateCmdSent != 3)
                    {
                        if (App.Bluetooth.ConnectedDevice != null)
                        {
                            biOSCmdEnable = true;

                            TimeoutConnectCounter = 0;
                            // The timeout timer is keyed to this page's ClassId and starts from a
                            // zeroed counter. StopTimerForSubscriber stops it once the commands
                            // have been sent.
                            App.StartTimer(tick_TimeoutConnectRequest, this.ClassId);

                            Int32 j;
                            // Firmware above 185 gets a single "RST" command. Firmware of 185 or
                            // below, or a version that does not parse as an integer, gets the
                            // addressed SMS reset three times, 200 ms apart. For example, "186"
                            // sends RST, while "185" and "" both send the SMS command.
                            bool IntFlag = Int32.TryParse(strFwVer, out j);
                            if (IntFlag)
                            {
                                if (j > 185)
                                {
                                    await Task.Delay(100);
                                    await App.Bluetooth.SendCommand("RST\r", true);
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

                            App.StopTimerForSubscriber(this.ClassId);
                            // Gives the drivers time to restart before the next step. With
                            // CountDriverToReset of 1 the wait is 11 s; with 3 it is 2 s after
                            // each driver.
                            if (CountDriverToReset == 1)
                            {
                                await Task.Delay(11000);
                            }
                            else
                            {
                                await Task.Delay(2000);
                            }
                        }
                    }
                }
                else
                {
                    bManageUI = false;
                    if (SelectedLamp.SamplesList[a].StateCmdSent != 3)
                    {
                        // A driver that is not connected is connected first. The reset is sent
                        // only if TryToConnect returns true and a device is then connected.
                        if (await TryToConnect(SelectedLamp.SamplesList[a].Name))
                        {
                            DeviceToDelete = SelectedLamp.SamplesList[a].Name;
                            DeviceToDeletePos = a;
                            if (App.Bluetooth.ConnectedDevice != null)
                            {
                                biOSCmdEnable = true;

                                TimeoutConnectCounter = 0;
                                App.StartTimer(tick_TimeoutConnectRequest, this.ClassId);

                                Int32 j;
                                bool IntFlag = Int32.TryParse(strFwVer, out j);
                                if (IntFlag)
                                {
                                    if (j > 185)
                                    {
                                        await Task.Delay(100);
                                        await App.Bluetooth.SendCommand("RST\r", true);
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

                                App.StopTimerForSubscriber(this.ClassId);
                                if (CountDriverToReset == 1)
                                {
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
                            // Setting a to 0 ends the loop, because the decrement makes it -1.
                            // Drivers at lower indexes get no reset in this pass.
                            a = 0;
                        }

                    }

                }

            }

            // In the confirmation phase, each undone driver is reconnected and its name is
            // written. Success is what moves its StateCmdSent to 3.
            if (biOSCmdEnable)
            {
                bCheckOperation = true;
                for (int a = SelectedLamp.SamplesList.Count-1; a >= 0; a--)
                {
                    if (SelectedLamp.SamplesList[a].StateCmdSent != 3)
                    {
                        // Waits 1 s before handling each undone driver. If a different device is
                        // connected, it is disconnected before connecting to this driver.
                        await Task.Delay(1000);
                        if (!IsAlreadyConnected(SelectedLamp.SamplesList[a].Name))
                        {
                            if (App.Bluetooth.ConnectedDevice != null)
                            {
                                await TryToDisconnect();
                            }
                            await Task.Delay(200);
                            await TryToConnect(SelectedLamp.SamplesList[a].Name);
                            await Task.Delay(200);
                        }

                        // iOS gets an extra 500 ms before the connection is checked.
                        if (Device.RuntimePlatform == "iOS")
                        {
                            await Task.Delay(500);
                        }
                        if (App.Bluetooth.ConnectedDevice != null)
                        {
                            // The name written is the one App.BrandDevices.GetCorrectSName derives
                            // from the entry's Name. Only a true result marks the entry done; on
                            // failure it stays undone and is counted below.
                            if (await App.Bluetooth.SetDeviceSNameAndDestination(App.BrandDevices.GetCorrectSName(SelectedLamp.SamplesList[a].Name), true))
                            {
                                SelectedLamp.SamplesList[a].StateCmdSent = 3;
                            }
                        }
                    }
                }
                bCheckOperation = false;

                // Done entries are removed from the configuration. A single undone entry makes the
                // whole pass count as failed.
                bRetryResetOperation = false;
                for (int a = SelectedLamp.SamplesList.Count-1; a >= 0; a--)
                {
                    if (SelectedLamp.SamplesList[a].StateCmdSent == 3)
                    {
                        await DeleteLampFromConfig(SelectedLamp.SamplesList[a].Name);
                    }
                    else {
                        bRetryResetOperation = true;
                    }
                }

                if (bRetryResetOperation)
                {
                    // RetryResetOpreationCount is pre-incremented once per failed pass. When it
                    // reaches DELETE_OPERATION_ATTEMPTS_MAX, it is zeroed and the BLE error alert
                    // is shown. Below that limit, the flags stay set and the loading popup stays
                    // open.
                    if (++RetryResetOpreationCount == DELETE_OPERATION_ATTEMPTS_MAX)
                    {
                        RetryResetOpreationCount = 0;
                        bRetryResetOperation = false;
                        await AlertErrorBLE(true);
                    }
                }
                else
                {
                    // On full success the driver is disconnected and the reset flag is cleared.
                    // The popups are closed before the completion alert is pushed.
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        await TryToDisconnect();
                    }
                    bResetOperation = false;
                    // Close dialog message
                    if (bLoadingPopupEnabled)
                    {
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync(true);
                    }
                    // Pushing only when Alert is null avoids stacking alerts. Alert is cleared
                    // right after the push, so later alerts are not blocked.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampRestored, false, true, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        Alert = null;
                    }
                }
            }

        }
        catch (Exception exc)
        {
            // Any exception in the three phases ends up here. The loading popup is not closed on
            // this path.
            await AlertErrorBLE(false);
        }
    }

    /// <summary>
    /// Builds exactly 10 bytes from NewString, truncating longer input and padding shorter input
    /// with '!'. For example, "AB12" becomes the bytes of A, B, 1, 2 followed by six '!' bytes.
    /// Each character is cast to a byte, so only its low 8 bits are kept. A null string returns "".
    /// </summary>
    private string CheckDeviceStringFormat( string NewString)
    {
        try
        {
            Byte[] NewBytes = new Byte[10];
            for (int a = 0; a < 10; a++)
            {
                if (a < NewString.Length)
                {
                    NewBytes[a] = (byte)NewString[a];
                }
                else
                {
                    NewBytes[a] = (byte)'!';
                }
            }
            return App.Bluetooth.BytesToString(NewBytes);
        }
        catch (Exception exc)
        {
            return "";
        }
    }

    /// <summary>
    /// Plays the tap animation: scale to 1.3 over 50 ms, pause 100 ms, scale back. It then pops the
    /// page, and the page is popped even if the animation throws.
    /// </summary>
    private async void btnBack_Tapped(object sender, EventArgs e)
    {
        try
        {
            // Animation
            await btnBack.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await btnBack.ScaleTo(1.0, 50, Easing.Linear);
            await Navigation.PopAsync();
        }
        catch (Exception exc)
        {
            await Navigation.PopAsync();
        }
    }

    /// <summary>
    /// The tap does nothing while the details image is hidden.
    /// </summary>
    private async void imgDetails_Tapped(object sender, EventArgs e)
    {
        try
        {
            if (imgDetails.IsVisible)
            {
                // Animation
                await imgDetails.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgDetails.ScaleTo(1.0, 50, Easing.Linear);

                // The master address is looked up again only when it is empty or "0000"; otherwise
                // only the group ID is refreshed. A driver matches when its SName from the fifth
                // character on equals PrioritySName from the fifth character on, ignoring case.
                // There is no break, so the last match in the configuration wins. A PrioritySName
                // shorter than 4 characters throws, and the popup is then not shown.
                if ((strAddressMaster == "") || (strAddressMaster == "0000"))
                {

                    foreach (LampDetails item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails item2 in item.ListLampDrivers)
                        {
                            if (item2.BllSName.Substring(4).ToUpper() == PrioritySName.Substring(4).ToUpper())
                            {
                                strAddressMaster = item2.BllAddress;
                                // The group ID is the four group-ID strings joined in order, not a
                                // numeric sum.
                                strGroupID = item2.BllFirstGroupId + item2.BllSecondGroupId + item2.BllThirdGroupId + item2.BllFourthGroupId;
                            }
                        }
                    }
                }
                else
                {
                    foreach (LampDetails item in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails item2 in item.ListLampDrivers)
                        {
                            if (item2.BllSName.Substring(4).ToUpper() == PrioritySName.Substring(4).ToUpper())
                            {
                                strGroupID = item2.BllFirstGroupId + item2.BllSecondGroupId + item2.BllThirdGroupId + item2.BllFourthGroupId;
                            }
                        }
                    }
                }
                // The details popup shows the values as they stand after the lookup above. Fields
                // with no match keep their earlier values.
                LampDetailsPopup PagePopup = new LampDetailsPopup(PrioritySName, strFwVer, strMeshVer, strMeshBoot, strAddressMaster, strGroupID);
                // Show popup  
                await Navigation.PushPopupAsync(PagePopup, true);
            }
        }
        catch (Exception exc)
        {

        }
    }

    private async void btnChangeSName_Clicked(object sender, EventArgs e)
    {
        try
        {
            // Only the first tap is handled, because ChangeSNameClicked is set here and not
            // cleared in this file. Alert is left assigned after the push, so the Alert == null
            // checks in this file skip later pushes.
            if (!ChangeSNameClicked)
            {
                // Animation
                await btnChangeSName.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await btnChangeSName.ScaleTo(1.0, 50, Easing.Linear);

                ChangeSNameClicked = true;
                // Show Error alert popup
                if (Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_014, true, false, false);
                    await Navigation.PushPopupAsync(Alert, true);
                }
            }
        }
        catch (Exception exc)
        {

        }
    }

    /// <summary>
    /// Unlike btnChangeSName_Clicked, this has no first-tap guard. Every tap shows the same error
    /// alert while Alert is null.
    /// </summary>
    private async void ActionButtonClicked(object sender, EventArgs e)
    {
        try
        {
            // Animation
            await lblButton.ScaleTo(1.1, 50, Easing.Linear);
            await Task.Delay(100);
            await lblButton.ScaleTo(1.0, 50, Easing.Linear);
            // Show Error alert popup
            if (Alert == null)
            {
                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_014, true, false, false);
                await Navigation.PushPopupAsync(Alert, true);
            }
        }
        catch (Exception exc)
        {
        }
    }

        /// <summary>
        /// Decides whether the device values read into App.Bluetooth are complete. Firmware version
        /// 110 and above uses stricter rules than earlier versions. A non-numeric or null field
        /// throws and gives false.
        /// </summary>
        private bool CheckReadValue()
        {      
            try
            {
                if (App.Bluetooth.strFwVer != "")
                {
                    // For firmware 110 and above, the first five characters of brand and of model
                    // must differ from the next five. SplitString returns "" for a short brand, so
                    // a brand under 5 characters compares "" with "" and fails. For example,
                    // "ABCDEABCDE" fails, while "ACME" (under 5 characters) also fails.
                    if (Int32.Parse(App.Bluetooth.strFwVer) >= 110)
                    {
                        if ((App.Bluetooth.strMeshVer != "") &&
                            (App.Bluetooth.strMeshBoot != "") &&
                            (App.Bluetooth.strBrand != "") &&
                            (App.Bluetooth.strModel.Length > 9) &&
                            (App.Bluetooth.strType != "") &&
                            (SplitString(App.Bluetooth.strBrand, 0, 5) != SplitString(App.Bluetooth.strBrand, 5, 5)) &&
                            (SplitString(App.Bluetooth.strModel, 0, 5) != SplitString(App.Bluetooth.strModel, 5, 5)))
                        {
                            // The sensor fields must agree. Sensor "1" needs a mode and a time,
                            // and sensor "0" needs both to be empty. Any other sensor value fails.
                            if (((App.Bluetooth.strSensor == "1") &&
                                (App.Bluetooth.strSensorMode != "") &&
                                (App.Bluetooth.strSensorTime != "")) ||
                                ((App.Bluetooth.strSensor == "0") &&
                                (App.Bluetooth.strSensorMode == "") &&
                                (App.Bluetooth.strSensorTime == "")))
                            {
                                // On success, trailing spaces are trimmed from the shared brand
                                // and model strings, so other readers see the trimmed values.
                                App.Bluetooth.strBrand = App.Bluetooth.strBrand.TrimEnd(' ');
                                App.Bluetooth.strModel = App.Bluetooth.strModel.TrimEnd(' ');
                                return true;
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Firmware below 110 skips the half-comparison and sensor rules. Instead
                        // it rejects a DALI function that is a single space.
                        if ((App.Bluetooth.strMeshVer != "") &&
                            (App.Bluetooth.strMeshBoot != "") &&
                            (App.Bluetooth.strBrand != "") &&
                            (App.Bluetooth.strModel.Length > 9) &&
                            (App.Bluetooth.strType != "") &&
                            (App.Bluetooth.strDaliFunction != " "))
                        {
                            App.Bluetooth.strBrand = App.Bluetooth.strBrand.TrimEnd(' ');
                            App.Bluetooth.strModel = App.Bluetooth.strModel.TrimEnd(' ');
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns "" instead of throwing when str is null or the range runs past its end.
        /// CheckReadValue relies on this for short brand strings.
        /// </summary>
        private string SplitString(string str, int startIndex, int length)
        {
            try
            {
                return str.Substring(startIndex, length);
            }
            catch (Exception exc)
            {
                return "";
            }
        }

        /// <summary>
        /// Counts the connection as good when either the firmware version or the address was read.
        /// strAddressMaster is overwritten even when only the firmware was read and the address is
        /// "".
        /// </summary>
        private bool ResultCheckConnection()
        {
            try
            {
                if ((App.Bluetooth.strFwVer != "") ||
                    (App.Bluetooth.strAddress != ""))
                {
                    strAddressMaster = App.Bluetooth.strAddress;
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception exc)
            {
                return false;
            }
        }

    /////////////////////////////////////////////////////
    // Set new SName
    private async Task<bool> SetNewSName(string SName)
    {
        // Starts as true and becomes false when the name is not exactly 8 characters, when setting
        // it fails, or when an exception occurs. A null SName throws on Length and so returns
        // false.
        bool ReturnValue = true;
        try
        {
            if ((SName == "") || (SName.Length != 8))
            {
                ReturnValue = false;
            }
            else
            {
                // Loading dialog message
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtSaveSName, false);
                    // The loading popup is pushed only when none is already showing. If one is,
                    // that popup is reused.
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }
                if (!await App.Bluetooth.SetDeviceSNameAndDestination(SName, false))
                {
                    ReturnValue = false;
                }
            }
        }
        catch (Exception exc)
        {
            ReturnValue = false;
        }
        // Close dialog message
        if (bLoadingPopupEnabled)
        {
            // Runs after the try/catch, so the popup is closed on both success and failure.
            // PopAllPopupAsync removes every popup, including any alert still open.
            bLoadingPopupEnabled = false;
            await Navigation.PopAllPopupAsync(true);
        }

        return ReturnValue;
    }

    private string CheckSNameStringFormat(string SName)
    {
        try
        {
            // Builds exactly 8 bytes, truncating longer names and padding shorter ones with
            // spaces. For example, "L1" becomes L, 1 and six spaces. If anything throws, a fixed
            // default name is returned instead.
            Byte[] SNameBytes = new Byte[8];
            for (int a = 0; a < 8; a++)
            {
                if (a < SName.Length)
                {
                    SNameBytes[a] = (byte)SName[a];
                }
                else
                {
                    SNameBytes[a] = (byte)' ';
                }
            }
            return App.Bluetooth.BytesToString(SNameBytes);
        }
        catch (Exception exc)
        {
            return "A0A0001a";
        }
    }

    /// <summary>
    /// Maps the values 0, 1 and 2 to the three push-mode texts, for example "2" gives
    /// txtPushModeOpt3. Other integers, null, empty or non-numeric input give "".
    /// </summary>
    private string ConvertModeValueToString(string value)
    {
        try
        {
            if ((value != null) && (value != ""))
            {
                switch (Convert.ToInt32(value))
                {
                    case 0:
                        return AppResources.txtPushModeOpt1;
                    case 1:
                        return AppResources.txtPushModeOpt2;
                    case 2:
                        return AppResources.txtPushModeOpt3;
                    default:
                        return "";
                }
            }
            else
            {
                return "";
            }
        }
        catch (Exception exc)
        {
            return "";
        }
    }

    /// <summary>
    /// Codes must match the five-digit strings exactly, so "1" falls to the default and gives "".
    /// Only codes 00000 and 00001 depend on firmware. For example, "00001" gives option 3 with
    /// firmware "110" and option 1 with "120". A non-numeric strFwVer throws only on those two
    /// codes and gives "".
    /// </summary>
    private string ConvertPushDestinationFromIntToString(string value)
    {
        try
        {
            switch (value)
            {
                case "00000":
                    if (Convert.ToInt32(strFwVer) == 110)
                    {
                        return AppResources.txtPushDestinationOpt1;
                    }
                    else
                    {
                        return "";
                    }
                case "00001":
                    if (Convert.ToInt32(strFwVer) == 110)
                    {
                        return AppResources.txtPushDestinationOpt3;
                    }
                    else
                    {
                        return AppResources.txtPushDestinationOpt1;
                    }
                case "00002":
                    return AppResources.txtPushDestinationOpt2;
                case "00003":
                    return AppResources.txtPushDestinationOpt3;
                case "00004":
                    return AppResources.txtPushDestinationOpt4;
                case "00005":
                    return AppResources.txtPushDestinationOpt5;
                default:
                    return "";
            }
        }
        catch (Exception exc)
        {
            return "";
        }
    }

    private string ConvertPowerOnLevelFromIntToString(string value)
    {
        try
        {
            switch (value)
            {
                case "00000":
                    return AppResources.txtPowerOnLevelOpt2;
                case "65535":
                    return AppResources.txtPowerOnLevelOpt3;
                // On a DALI bus, 01001 maps like 65535. Otherwise the break leaves the switch, and
                // the method returns option 4.
                case "01001":
                    if (IsBusDali)
                    {
                        return AppResources.txtPowerOnLevelOpt3;
                    }
                    break;
                default:
                    // Values from 1 to 1000 are shown as a percentage using integer division. For
                    // example, 500 gives 50% and 999 gives 99% (99900 / 1000). A value of 1 shows
                    // 0%. Values outside the range, blank strings, and non-numeric strings give
                    // "".
                    if (value.Trim() != "")
                    {
                        if ((Convert.ToInt32(value) >= 1) && (Convert.ToInt32(value) <= 1000))
                        {
                            return AppResources.txtPowerOnLevelOpt1 + " " + ((Convert.ToInt32(value) * 100) / 1000).ToString() + "%";
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
            }
            return AppResources.txtPowerOnLevelOpt4;
        }
        catch (Exception exc)
        {
            return "";
        }
    }

    }
    ////////////////////////////////////////////////////////////////////////
}
    ///////////////////////////////////////////////////////////////////////
