/*
 * Turns the page's menu choices into writes to the connected device's registers. Type, power-on
 * level, push mode and destination are each sent as "SMS LN" plus the device address, a WI
 * register and a five-digit value, followed by a WAIT_NEXT_COMMAND pause. Page fields and labels
 * are updated only after the sends. For the power-on level, they are updated only after
 * CheckPowerOnLevelSetting passes. The mini gateway Wi-Fi set-up runs ManageSSID and then
 * ManagePSW. Both write and read back with a bounded retry and share the loading popup,
 * RetryCheckResetCount and bRetryCheckReset. Any failure goes through WiFiSettingFailed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Settings written to the device from the page's menus: output type, power-on level,
    /// push-button mode and destination, and the Wi-Fi network of a mini gateway. Each value is
    /// written as a WI register (5 digits) in the encoding the device reports it back in.
    /// </summary>
    public partial class DeviceConfigPage : ContentPage
    {
        // Registers of these settings (value: 5 digits)
        private const string REG_TYPE = "WI107";            // 1 W, 2 TW, 3 RGB, 4 RGBW
        private const string REG_DALI_FUNCTION = "WI108";   // DALI interface: 1 BUS DALI, 0 single output
        private const string REG_POWER_ON_LEVEL = "WI109";  // 0 Opt2, 1-1000 Opt1 (per mille), 65535 Opt3, 1001 Opt4
        private const string REG_PUSH_MODE = "WI120";       // 0 Opt1, 1 Opt2, 2 Opt3
        private const string REG_PUSH_DESTINATION = "WI121"; // 1-5 Opt1-Opt5 (fw 110: 0 Opt1, 1 Opt3)

        /// <summary>
        /// Sends the output type chosen in TypeSettingsPopup; the caller then checks it with
        /// CheckTypeSetting. BUS DALI is type W with the DALI function of a "BLL DA" interface on.
        /// </summary>
        private async Task TypeDeviceSelection(string Type)
        {
            try
            {
                string strType = "";
                // W and BUS DALI both map to "1". They differ only in the DALI function register
                // written below.
                if (Type == AppResources.txtType_W || Type == AppResources.txtType_BUSDALI)
                    strType = "1";
                else if (Type == AppResources.txtType_TW)
                    strType = "2";
                else if (Type == AppResources.txtType_RGB)
                    strType = "3";
                else if (Type == AppResources.txtType_RGBW)
                    strType = "4";

                // An unrecognised type or a missing connection returns before anything is sent,
                // leaving strBllType and lblType unchanged.
                if (strType == "" || App.Bluetooth.ConnectedDevice == null)
                    return;

                string Address = FindAddrDevice(PrioritySName);
                // For example, RGB gives "3", and Convert.ToInt32("3").ToString("D5") gives
                // "00003", so the command ends "WI10700003".
                await App.Bluetooth.SendCommand("SMS LN" + Address + REG_TYPE + Convert.ToInt32(strType).ToString("D5"), biOSCmdEnable);
                await Task.Delay(WAIT_NEXT_COMMAND);

                // This is written only when PrioritySName has "DA " at characters 4 to 6. A name
                // shorter than 7 characters makes Substring throw after the type is already sent;
                // the catch then skips the field and label updates.
                if (PrioritySName.Substring(4, 3) == "DA ")
                {
                    // Any type other than BUS DALI writes 0. Choosing W on a DA interface
                    // therefore turns the DALI function off.
                    string strDaliFunction = (Type == AppResources.txtType_BUSDALI) ? "1" : "0";
                    await App.Bluetooth.SendCommand("SMS LN" + Address + REG_DALI_FUNCTION + Convert.ToInt32(strDaliFunction).ToString("D5"), biOSCmdEnable);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                }

                strBllType = strType;
                lblType.Text = Type;
                lblType.IsVisible = true;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes the power-on level and checks it. Level is one of the power-on options; option 1
        /// carries its percentage ("...50%") or takes it from strPowerOnLevelDimmer. Address ""
        /// means the device's own address (a new device is given its new one).
        /// </summary>
        private async Task<bool> PowerOnLevelDeviceSelection(string Level, string Address)
        {
            try
            {
                // A null Level or no connection returns false without sending.
                if (Level == null || App.Bluetooth.ConnectedDevice == null)
                    return false;

                if (Address == "")
                    Address = FindAddrDevice(PrioritySName);

                int Value;
                string strPercent = "";
                if (Level == AppResources.txtPowerOnLevelOpt2)
                    Value = 0;
                else if (Level == AppResources.txtPowerOnLevelOpt3)
                    Value = 65535;
                else if (Level == AppResources.txtPowerOnLevelOpt4)
                    Value = 1001;
                else if (Level.StartsWith(AppResources.txtPowerOnLevelOpt1))
                {
                    // For example, Level = txtPowerOnLevelOpt1 + " 50%" keeps the digits "50". If
                    // no digits follow the option text, the stored dimmer text is used, and if
                    // that also has none, "100".
                    strPercent = new string(Level.Substring(AppResources.txtPowerOnLevelOpt1.Length).Where(char.IsDigit).ToArray());
                    if (strPercent == "")
                        strPercent = new string(strPowerOnLevelDimmer.Where(char.IsDigit).ToArray());
                    if (strPercent == "")
                        strPercent = "100";
                    Value = ConvertValueToPowerOnLevelDimmer(strPercent);
                    // The clamp keeps option 1 within 1 to 1000. It can then never be sent as 0
                    // (Opt2) or 1001 (Opt4); for example, a conversion result of 0 becomes 1, and
                    // 1200 becomes 1000.
                    if (Value < 1)
                        Value = 1;
                    if (Value > 1000)
                        Value = 1000;
                }
                else
                    return false;

                // Value is padded to five digits, so 1 is sent as "00001" and 65535 as "65535".
                await App.Bluetooth.SendCommand("SMS LN" + Address + REG_POWER_ON_LEVEL + Value.ToString("D5"), biOSCmdEnable);
                await Task.Delay(WAIT_NEXT_COMMAND);

                // When the read-back check fails, false is returned and strPowerOnLevel and
                // strPowerOnLevelDimmer keep their old values.
                if (!await CheckPowerOnLevelSetting(Level, Address))
                    return false;

                strPowerOnLevel = Value.ToString("D5");
                // strPercent stays empty for options 2 to 4, so the last option-1 percentage is
                // kept.
                if (strPercent != "")
                    strPowerOnLevelDimmer = strPercent + "%";
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// As async void, this cannot be awaited by its caller. Every exception is caught inside,
        /// and on one the fields and label are left unchanged.
        /// </summary>
        private async void PushModeSelection(string Mode)
        {
            try
            {
                int Value;
                if (Mode == AppResources.txtPushModeOpt1)
                    Value = 0;
                else if (Mode == AppResources.txtPushModeOpt2)
                    Value = 1;
                else if (Mode == AppResources.txtPushModeOpt3)
                    Value = 2;
                else
                    return;

                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + REG_PUSH_MODE + Value.ToString("D5"), biOSCmdEnable);
                await Task.Delay(WAIT_NEXT_COMMAND);

                // The mode is stored unpadded ("0", "1" or "2"), while the destination below is
                // stored padded to five digits. Both are passed to the converters that rebuild the
                // label.
                strPushMode = Value.ToString();
                lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
            }
            catch (Exception) { }
        }

        private async void PushDestinationSelection(string Destination)
        {
            try
            {
                // An empty strFwVer counts as not 110. Non-numeric text throws FormatException,
                // which the catch turns into sending nothing.
                bool IsFw110 = (strFwVer != "" && Convert.ToInt32(strFwVer) == 110);
                int Value;
                // On firmware 110, Opt1 is written as 0 and Opt3 as 1. Opt2, Opt4 and Opt5 get the
                // same values on every firmware.
                if (Destination == AppResources.txtPushDestinationOpt1)
                    Value = IsFw110 ? 0 : 1;
                else if (Destination == AppResources.txtPushDestinationOpt2)
                    Value = 2;
                else if (Destination == AppResources.txtPushDestinationOpt3)
                    Value = IsFw110 ? 1 : 3;
                else if (Destination == AppResources.txtPushDestinationOpt4)
                    Value = 4;
                else if (Destination == AppResources.txtPushDestinationOpt5)
                    Value = 5;
                else
                    return;

                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(PrioritySName) + REG_PUSH_DESTINATION + Value.ToString("D5"), biOSCmdEnable);
                await Task.Delay(WAIT_NEXT_COMMAND);

                strPushDestination = Value.ToString("D5");
                // The label is rebuilt from both stored values, so changing either the mode or the
                // destination shows them together as "mode - destination".
                lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// First half of a mini gateway's Wi-Fi set-up: writes the SSID and reads it back. On
        /// failure IsWiFiSetting is cleared, so ManagePSW does nothing.
        /// </summary>
        private async Task ManageSSID(string strSSID)
        {
            try
            {
                // The loading popup is pushed only once. ManagePSW runs under the same popup and
                // closes it through CloseLoadingPopup.
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtSendingParameterInProgress, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }

                string Address = FindAddrDevice(SelectedLamp.SName);
                RetryCheckResetCount = 0;
                // Each pass writes the SSID and reads it back. The loop ends on a match or once
                // RetryCheckResetCount exceeds CHECKRESET_ATTEMPTS_MAX, that is after that maximum
                // plus one failed passes. The break leaves bRetryCheckReset true, which the test
                // below treats as failure.
                do
                {
                    bRetryCheckReset = false;
                    await SetSSID(strSSID);
                    App.Bluetooth.ResetFindValues();
                    await App.Bluetooth.GetMiniGwWiFiSSID(Address);
                    if (!CheckIfSSIDCorreclySet())
                    {
                        bRetryCheckReset = true;
                        RetryCheckResetCount++;
                        await Task.Delay(200);
                    }
                    if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                    {
                        RetryCheckResetCount = 0;
                        break;
                    }
                } while (bRetryCheckReset);

                if (bRetryCheckReset)
                {
                    await WiFiSettingFailed();
                    return;
                }

                // When no lamp has that name, only the labels show the new SSID.
                LampDetails MiniGw = GetLampByName(SelectedLamp.SName);
                if (MiniGw != null)
                    MiniGw.SSID = strSSID;
                Grid_SSID.IsVisible = true;
                lblTitleSSID.Text = AppResources.txtWiFiSsid;
                lblSSID.Text = strSSID;
            }
            catch (Exception)
            {
                await WiFiSettingFailed();
            }
        }

        /// <summary>
        /// Second half: writes the password and reads it back, then asks the gateway to join the
        /// network (status 2) and waits for the outcome in MiniGwWaitingStatePopup, whose answer
        /// (EventMiniGwStatePopup) stores the gateway's new address.
        /// </summary>
        private async Task ManagePSW(string strPsw)
        {
            try
            {
                if (!IsWiFiSetting)
                    return;

                string Address = FindAddrDevice(SelectedLamp.SName);
                RetryCheckResetCount = 0;
                do
                {
                    bRetryCheckReset = false;
                    await SetPassword(strPsw);
                    App.Bluetooth.ResetFindValues();
                    await App.Bluetooth.GetMiniGwWiFiPassword(Address);
                    if (!CheckIfPswCorreclySet())
                    {
                        bRetryCheckReset = true;
                        RetryCheckResetCount++;
                        await Task.Delay(200);
                    }
                    if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                    {
                        RetryCheckResetCount = 0;
                        break;
                    }
                } while (bRetryCheckReset);

                if (bRetryCheckReset)
                {
                    await WiFiSettingFailed();
                    return;
                }

                // The flag is cleared once the password is confirmed, so a repeated call returns
                // at once.
                IsWiFiSetting = false;
                await SetStaus(2);
                await App.Bluetooth.GetStatusConfigGwNetwork(Address);
                // The status read back must equal "00002", the five-digit form of the status 2
                // just set.
                if (!CheckIfStatusCorrectlySet("00002"))
                {
                    await WiFiSettingFailed();
                    return;
                }

                // The loading popup is closed before the waiting popup is pushed, so the two are
                // never on screen together.
                await CloseLoadingPopup();
                // The field is non-null only while the push is awaited, so it guards against a
                // second push during that time.
                if (MiniGwPopup == null)
                {
                    MiniGwPopup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, Address, false, false);
                    await Navigation.PushPopupAsync(MiniGwPopup, true);
                    MiniGwPopup = null;
                }
            }
            catch (Exception)
            {
                await WiFiSettingFailed();
            }
        }

        /// <summary>
        /// Clears IsWiFiSetting, closes the loading popup, then shows one error alert. The Alert
        /// field guards the push the same way MiniGwPopup does.
        /// </summary>
        private async Task WiFiSettingFailed()
        {
            IsWiFiSetting = false;
            await CloseLoadingPopup();
            if (Alert == null)
            {
                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingWiFi, false, false, false);
                await Navigation.PushPopupAsync(Alert, true);
                Alert = null;
            }
        }
    }
}
