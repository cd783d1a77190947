/*
 * Configures a mini gateway over Bluetooth and SSH as part of DeviceConfigPage. It turns raw
 * five-digit device values (power-on level, push destination, type, push mode) into localized
 * labels and back, and builds option lists that depend on the firmware number in strFwVer. Wi-Fi
 * credentials are padded, cut into five-character blocks kept in page fields and sent as SMS LN
 * commands with 200 ms gaps; the Check methods later compare those same blocks with values held by
 * App.Bluetooth. The read-back checks loop on App.Bluetooth queries using the shared
 * RetryCheckResetCount and bRetryCheckReset fields, so two of them must not run at once. Once the
 * gateway IP is stored in App.Settings.IPAddressNewGateway, the SSH helpers connect, download
 * /etc/config/zerotier, rewrite its secret line and upload it again, and nearly every method
 * swallows exceptions and returns "", null, false, 0 or -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        #region Methods -------------------------------------------------------------------

        /// <summary>
        /// Maps a five-digit power-on level read from the device to a display label. "00000" and
        /// "65535" have fixed labels, and "01001" gives the Opt3 label on a DALI bus and otherwise
        /// breaks out to the Opt4 label below. Any other value from 1 to 1000 is read in steps of
        /// 0.1 %: "00500" gives 500 * 100 / 1000 = 50, so the label is Opt1 followed by " 50%", and
        /// "00999" rounds down to 99 %. Blank, out-of-range or non-numeric input gives "".
        /// </summary>
        string ConvertPowerOnLevelFromIntToString(string value)
        {
            try
            {
                switch (value)
                {
                    case "00000":
                        return AppResources.txtPowerOnLevelOpt2;
                    case "65535":
                        return AppResources.txtPowerOnLevelOpt3;
                    case "01001":
                        if (IsBusDali == true)
                            return AppResources.txtPowerOnLevelOpt3;
                        else
                            break;
                    // Null also lands here; the Trim call then throws and the catch returns "".
                    default:                        
                        if (value.Trim() != "")
                        {
                            // Convert.ToInt32 accepts the leading zeros of the five-digit form, so
                            // "00010" reads as 10 and is shown as 10 * 100 / 1000 = 1 %.
                            if (Convert.ToInt32(value) >= 1 && (Convert.ToInt32(value) <= 1000))
                                value = AppResources.txtPowerOnLevelOpt1 + " " + (Convert.ToInt32(value) * 100 / 1000).ToString() + "%";
                            else
                            {
                                value = "";
                            }
                            return value;
                        }
                        return "";
                }
                // Reached only through the break in the "01001" case when the bus is not DALI.
                return AppResources.txtPowerOnLevelOpt4;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Maps a five-digit push destination code to its label. On firmware 110, "00000" is Opt1
        /// and "00001" is Opt3, which matches the two-entry list built by
        /// CreatePushDestinationOptionsListByFwVersion. On other firmware "00000" has no label and
        /// "00001" to "00005" map to Opt1 to Opt5 in order. If strFwVer does not parse, the "00000"
        /// and "00001" cases throw and the catch returns "".
        /// </summary>
        string ConvertPushDestinationFromIntToString(string value)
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
                        // On firmware other than 110 the code "00000" leaves the switch here and
                        // the method returns "".
                        break;
                    case "00001":
                        if (Convert.ToInt32(strFwVer) == 110)
                        {
                            return AppResources.txtPushDestinationOpt3;
                        }
                        return AppResources.txtPushDestinationOpt1;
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
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reverses the percentage shown by ConvertPowerOnLevelFromIntToString by scaling a
        /// percentage string to the device's 0–1000 range. "50" gives 50 * 1000 / 100 = 500, which
        /// displays back as 50 %. There is no range check, so "150" yields 1500. Text that is not a
        /// plain integer, such as "50%", returns -1.
        /// </summary>
        int ConvertValueToPowerOnLevelDimmer(string value)
        {
            try
            {                        
                int VPow = 0;
                if (int.TryParse(value, out VPow) == true)
                {
                    int numberLevelPower = (VPow * 1000) / 100;
                    return numberLevelPower;
                }
                return -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Asks the device at Address for its type setting and retries until ResultCheckTypeSetting
        /// accepts the reply for Type. A failed request and a rejected reply are handled alike: the
        /// shared counter grows and the loop waits 200 ms. Once the counter passes
        /// CHECKRESET_ATTEMPTS_MAX, the loop stops with bRetryCheckReset still true, so the method
        /// returns false after CHECKRESET_ATTEMPTS_MAX + 1 failures; with a limit of 3, the fourth
        /// failure ends it. With no connected device it returns false at once.
        /// </summary>
        async Task<bool> CheckTypeSetting(string Type, string Address)
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // The counter and the flag are page fields shared with
                    // CheckPowerOnLevelSetting, so every check starts by resetting the counter.
                    RetryCheckResetCount = 0;
                    do
                    {
                        App.Bluetooth.ResetFindValues();
                        bRetryCheckReset = false;
                        if (await App.Bluetooth.GetDeviceCheckTypeSetting(Address))
                        {
                            if (ResultCheckTypeSetting(Type) == false)
                            {
                                bRetryCheckReset = true;
                                RetryCheckResetCount++;
                                await Task.Delay(200);
                            }
                        }
                        else
                        {
                            bRetryCheckReset = true;
                            RetryCheckResetCount++;
                            await Task.Delay(200);
                        }
                        if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                        {
                            // The break leaves bRetryCheckReset true, and that is what turns this
                            // exit into a false result below.
                            RetryCheckResetCount = 0;
                            break;
                        }
                    } while (bRetryCheckReset);
                    // After a normal exit the flag is false; it is still true only when the
                    // attempt limit broke the loop.
                    if (bRetryCheckReset)
                        return false;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Decides whether the type the device reported in App.Bluetooth.strType ("1" to "4")
        /// matches the expected label Type, by converting the code with ConvertTypeValueToString.
        /// For code "1", a mismatch is still accepted when strDaliFunction parses to 1; an empty
        /// strDaliFunction or one of five spaces is not parsed. An empty or unknown code, or a
        /// strDaliFunction that does not parse, gives false.
        /// </summary>
        bool ResultCheckTypeSetting(string Type)
        {
            bool b = false;
            try
            {
                if (App.Bluetooth.strType != "")
                {
                    switch (App.Bluetooth.strType)
                    {
                        case "1":
                            if (ConvertTypeValueToString(App.Bluetooth.strType) == Type)
                                b = true;
                            else if ((App.Bluetooth.strDaliFunction != "") && (App.Bluetooth.strDaliFunction != "     "))
                            {
                                // For example, Type is the TW label, strType is "1" and
                                // strDaliFunction is "00001": the label check fails, but
                                // Convert.ToInt16 gives 1, so the result is true.
                                if (Convert.ToInt16(App.Bluetooth.strDaliFunction) == 1)
                                    b = true;
                            }
                            break;
                        case "2":
                            if (ConvertTypeValueToString(App.Bluetooth.strType) == Type)
                                b = true;
                            break;
                        case "3":
                            if (ConvertTypeValueToString(App.Bluetooth.strType) == Type)
                                b = true;
                            break;
                        case "4":
                            if (ConvertTypeValueToString(App.Bluetooth.strType) == Type)
                                b = true;
                            break;
                    }
                    return b;
                }
                return b;
            }
            catch (Exception)
            {
                return b;
            }
        }

        /// <summary>
        /// Runs the same retry loop as CheckTypeSetting, but queries with
        /// GetDeviceCheckPowerOnLevelSetting and judges the reply with
        /// ResultCheckPowerOnLevelSetting. It uses the same counter and flag fields, so the two
        /// checks must run one after the other.
        /// </summary>
        async Task<bool> CheckPowerOnLevelSetting(string PowerOnLevel, string Address)
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    RetryCheckResetCount = 0;
                    do
                    {
                        App.Bluetooth.ResetFindValues();
                        bRetryCheckReset = false;
                        if (await App.Bluetooth.GetDeviceCheckPowerOnLevelSetting(Address))
                        {
                            if (ResultCheckPowerOnLevelSetting(PowerOnLevel) == false)
                            {
                                bRetryCheckReset = true;
                                RetryCheckResetCount++;
                                await Task.Delay(200);
                            }
                        }
                        else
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
                        return false;
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Judges the power-on level reported in App.Bluetooth.strPowerOnLevel against the expected
        /// label. The result depends only on the reported value. It is false when the value is
        /// empty, or when a value outside the named codes does not parse as an integer and the
        /// catch runs; otherwise it is true.
        /// </summary>
        bool ResultCheckPowerOnLevelSetting(string PowerOnLevel)
        {
            bool b = false;            
            try
            {
                if (App.Bluetooth.strPowerOnLevel != "")
                {                                        
                    switch (App.Bluetooth.strPowerOnLevel)
                    {
                        case "00000":
                            if (PowerOnLevel == AppResources.txtPowerOnLevelOpt2)
                                b = true;
                            else
                                b = true;
                            break;
                        case "65535":
                            if (PowerOnLevel == AppResources.txtPowerOnLevelOpt3)
                                b = true;
                            else
                                b = true;
                            break;
                        case "01001":
                            if (IsBusDali == true)
                            {
                                if (PowerOnLevel == AppResources.txtPowerOnLevelOpt3)
                                    b = true;
                                else
                                    b = true;
                            }
                            else
                            {
                                if (PowerOnLevel == AppResources.txtPowerOnLevelOpt4)
                                    b = true;
                                else
                                    b = true;
                            }
                            break;
                        default:
                            // A code like "00250" parses as 250 here; text that is not a number
                            // makes Convert.ToInt32 throw, and the method returns false.
                            if ((Convert.ToInt32(App.Bluetooth.strPowerOnLevel) >= 1) && (Convert.ToInt32(App.Bluetooth.strPowerOnLevel) <= 1000))
                            {
                                if (PowerOnLevel.Contains(AppResources.txtPowerOnLevelOpt1))
                                    b = true;
                                else
                                    b = true;
                            }
                            else
                            {
                                b = true;
                            }
                            break;
                    }                    
                    return b;
                }
                return b;
            }
            catch (Exception)
            {
                return b;
            }
        }

        /// <summary>
        /// Converts the device type codes "1" to "4" into the W, TW, RGB and RGBW labels. Any other
        /// code, including null, falls to the default and gives "".
        /// </summary>
        string ConvertTypeValueToString(string TypeValue)
        {
            try
            {                
                switch (TypeValue)
                {
                    case "1":
                        return AppResources.txtType_W;
                    case "2":
                        return AppResources.txtType_TW;
                    case "3":
                        return AppResources.txtType_RGB;
                    case "4":
                        return AppResources.txtType_RGBW;
                    default:
                        return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }        

        /// <summary>
        /// Reads a Wi-Fi QR code into strWiFiInfo, which is cleared first so a failed scan leaves
        /// it empty. Android uses the ZXing scanner directly with TryHarder and TryInverted, while
        /// iOS goes through the QrCodeScanningService held in ScanManager; on any other platform
        /// nothing is scanned. A null or empty result closes the loading popup and shows a "not
        /// valid" alert. The loading popup is closed on every path, including exceptions.
        /// </summary>
        async Task OpenQrCodeScan()
        {
            try
            {
                ScanManager = new QrCodeScanningService();
                strWiFiInfo = "";
                if (Device.RuntimePlatform == "Android")
                {
                    var opt = new ZXing.Mobile.MobileBarcodeScanningOptions
                    {
                        TryHarder = true,
                        TryInverted = true,
                    };
                    var scan = new ZXing.Mobile.MobileBarcodeScanner();
                    var result = await scan.Scan(opt);
                    if ((result != null) && (result.ToString() != ""))
                    {
                        strWiFiInfo = result.ToString();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        // Alert is set only while the push runs and is cleared right after, so a
                        // later failed scan can show the alert again.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtScannedQrCodeNotValid, false, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            Alert = null;
                        }
                    }
                    ScanManager = null;
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    var scan = new ZXing.Mobile.MobileBarcodeScanner();
                    var opt = new ZXing.Mobile.MobileBarcodeScanningOptions
                    {
                        AutoRotate = false,
                        TryInverted = true,
                        TryHarder = true
                    };
                    string barcode = await ScanManager.ScanAsync();
                    if ((barcode != null) && (barcode != ""))
                    {
                        strWiFiInfo = barcode.ToString();
                    }
                    else
                    {
                        await CloseLoadingPopup();
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtScannedQrCodeNotValid, false, false, false);
                            await Navigation.PushPopupAsync(Alert, true);
                            Alert = null;
                        }
                    }
                    ScanManager = null;
                }
                // If the failure branch has already closed the popup, CloseLoadingPopup finds its
                // flag cleared and pops nothing a second time.
                await CloseLoadingPopup();
            }
            catch (Exception)
            {
                await CloseLoadingPopup();
            }
        }

        /// <summary>
        /// Closes the loading popup tracked by bLoadingPopupEnabled. The flag is cleared before the
        /// pop, so repeated calls pop only once. Because PopPopupAsync removes the top-most popup,
        /// this relies on the loading popup being on top at that moment. It works apart from
        /// CloseLoadingPopup2, which tracks the LoadingPopup reference instead.
        /// </summary>
        async Task CloseLoadingPopup()
        {
            try
            {
                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopPopupAsync(true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the SSID to the device as seven five-character blocks on WS900 to WS906, after
        /// padding it on the right with spaces to 35 characters. For "HomeNet" the blocks are
        /// "HomeN", then "et" plus three spaces, then five blank blocks. Text over 35 characters is
        /// cut to its first 35, and null throws inside the try, so nothing is sent. The blocks are
        /// also kept in strSSID1 to strSSID7 for CheckIfSSIDCorreclySet.
        /// </summary>
        async Task SetSSID(string strSSID)
        {
            try
            {
                // The padding keeps the seven Substring calls below in range; a shorter SSID would
                // otherwise throw before any block is sent.
                if (strSSID.Length != 35)
                {
                    int nr_blank = 35 - (strSSID.Length);
                    for (int i = 0; i < nr_blank; i++)
                    {
                        strSSID += " ";
                    }
                }
                strSSID1 = strSSID.Substring(0, 5);
                strSSID2 = strSSID.Substring(5, 5);
                strSSID3 = strSSID.Substring(10, 5);
                strSSID4 = strSSID.Substring(15, 5);
                strSSID5 = strSSID.Substring(20, 5);
                strSSID6 = strSSID.Substring(25, 5);
                strSSID7 = strSSID.Substring(30, 5);
                // Each block goes to the address looked up from SelectedLamp, with the register
                // number ahead of the five characters, e.g. "SMS LN" + address + "WS900HomeN",
                // followed by a 200 ms pause.
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS900" + strSSID1, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS901" + strSSID2, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS902" + strSSID3, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS903" + strSSID4, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS904" + strSSID5, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS905" + strSSID6, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS906" + strSSID7, true);
                await Task.Delay(200);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uses the same scheme as SetSSID for the password: it pads to 65 characters and sends
        /// thirteen five-character blocks on WS910 to WS922, keeping copies in strPsw1 to strPsw13
        /// for CheckIfPswCorreclySet. A password over 65 characters is cut to its first 65. A
        /// 10-character password fills the first two blocks and leaves eleven blocks of spaces.
        /// </summary>
        async Task SetPassword(string strPsw)
        {
            try
            {
                if (strPsw.Length != 65)
                {
                    int nr_blank = 65 - (strPsw.Length);
                    for (int i = 0; i < nr_blank; i++)
                    {
                        strPsw += " ";
                    }
                }
                strPsw1 = strPsw.Substring(0, 5);
                strPsw2 = strPsw.Substring(5, 5);
                strPsw3 = strPsw.Substring(10, 5);
                strPsw4 = strPsw.Substring(15, 5);
                strPsw5 = strPsw.Substring(20, 5);
                strPsw6 = strPsw.Substring(25, 5);
                strPsw7 = strPsw.Substring(30, 5);
                strPsw8 = strPsw.Substring(35, 5);
                strPsw9 = strPsw.Substring(40, 5);
                strPsw10 = strPsw.Substring(45, 5);
                strPsw11 = strPsw.Substring(50, 5);
                strPsw12 = strPsw.Substring(55, 5);
                strPsw13 = strPsw.Substring(60, 5);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS910" + strPsw1, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS911" + strPsw2, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS912" + strPsw3, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS913" + strPsw4, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS914" + strPsw5, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS915" + strPsw6, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS916" + strPsw7, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS917" + strPsw8, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS918" + strPsw9, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS919" + strPsw10, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS920" + strPsw11, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS921" + strPsw12, true);
                await Task.Delay(200);
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WS922" + strPsw13, true);
                await Task.Delay(200);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends Stato to the selected device by appending its decimal text to the fixed
        /// "WI4910000" prefix. Stato 1 sends "...WI49100001", and Stato 12 appends two digits. The
        /// overload further down uses the "WI4920000" prefix and takes the address as an argument.
        /// </summary>
        async Task SetStaus(int Stato)
        {
            try
            {
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.SName) + "WI4910000" + Stato, true);
                await Task.Delay(200);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// True only when all seven SSID blocks from the most recent SetSSID call equal
        /// App.Bluetooth.strWiFiSSID1 to strWiFiSSID7 exactly, trailing padding spaces included.
        /// </summary>
        bool CheckIfSSIDCorreclySet()
        {
            bool b = false;
            try
            {
                if ((strSSID1 == App.Bluetooth.strWiFiSSID1) &&
                    (strSSID2 == App.Bluetooth.strWiFiSSID2) &&
                    (strSSID3 == App.Bluetooth.strWiFiSSID3) &&
                    (strSSID4 == App.Bluetooth.strWiFiSSID4) &&
                    (strSSID5 == App.Bluetooth.strWiFiSSID5) &&
                    (strSSID6 == App.Bluetooth.strWiFiSSID6) &&
                    (strSSID7 == App.Bluetooth.strWiFiSSID7))
                    b = true;
                return b;                
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Does the same block-by-block comparison for the thirteen password blocks of the most
        /// recent SetPassword call, against App.Bluetooth.strWiFiPsw1 to strWiFiPsw13.
        /// </summary>
        bool CheckIfPswCorreclySet()
        {
            bool b = false;
            try
            {
                if ((strPsw1 == App.Bluetooth.strWiFiPsw1) &&
                    (strPsw2 == App.Bluetooth.strWiFiPsw2) &&
                    (strPsw3 == App.Bluetooth.strWiFiPsw3) &&
                    (strPsw4 == App.Bluetooth.strWiFiPsw4) &&
                    (strPsw5 == App.Bluetooth.strWiFiPsw5) &&
                    (strPsw6 == App.Bluetooth.strWiFiPsw6) &&
                    (strPsw7 == App.Bluetooth.strWiFiPsw7) &&
                    (strPsw8 == App.Bluetooth.strWiFiPsw8) &&
                    (strPsw9 == App.Bluetooth.strWiFiPsw9) &&
                    (strPsw10 == App.Bluetooth.strWiFiPsw10) &&
                    (strPsw11 == App.Bluetooth.strWiFiPsw11) &&
                    (strPsw12 == App.Bluetooth.strWiFiPsw12) &&
                    (strPsw13 == App.Bluetooth.strWiFiPsw13))
                    b = true;
                return b;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the expected gateway network status text with
        /// App.Bluetooth.strStatusConfigGwNetwork using exact, case-sensitive string equality.
        /// </summary>
        bool CheckIfStatusCorrectlySet(string strStatus)
        {
            bool b = false;
            try
            {
                if (strStatus == App.Bluetooth.strStatusConfigGwNetwork)
                {
                    return true;
                }
                return b;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Builds the push destination choices for the firmware number in strFwVer. Firmware 110
        /// offers Opt1 and Opt3, the two labels ConvertPushDestinationFromIntToString gives that
        /// firmware, and anything above 110 offers all five. Below 110, empty, null or unparsable
        /// text all give null, so callers must handle a null list.
        /// </summary>
        List<string> CreatePushDestinationOptionsListByFwVersion()
        {
            try
            {
                List<string> lstPushDestinations = null;
                if ((strFwVer != "") && (strFwVer != null))
                {
                    if (Convert.ToInt32(strFwVer) == 110)
                    {
                        lstPushDestinations = new List<string>
                        {
                            AppResources.txtPushDestinationOpt1,
                            AppResources.txtPushDestinationOpt3
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) > 110)
                    {
                        lstPushDestinations = new List<string>
                        {
                            AppResources.txtPushDestinationOpt1,
                            AppResources.txtPushDestinationOpt2,
                            AppResources.txtPushDestinationOpt3,
                            AppResources.txtPushDestinationOpt4,
                            AppResources.txtPushDestinationOpt5
                        };
                    }
                }
                return lstPushDestinations;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Builds the push mode choices from the exact firmware number. Firmware 110 gives Opt1 and
        /// Opt2, 182 gives Opt1 and Opt3, and 114, 184, 186 or anything above 186 give all three.
        /// Any other number, such as 112 or 183, and empty, null or unparsable text give null.
        /// </summary>
        List<string> CreatePushModeOptionsListByFwVersion()
        {
            try
            {
                List<string> lstModes = null;                
                if ((strFwVer != "") && (strFwVer != null))
                {
                    if (Convert.ToInt32(strFwVer) == 110)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt2
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) == 114)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt2,
                            AppResources.txtPushModeOpt3
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) == 182)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt3
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) == 184)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt2,
                            AppResources.txtPushModeOpt3
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) == 186)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt2,
                            AppResources.txtPushModeOpt3
                        };
                    }
                    else if (Convert.ToInt32(strFwVer) > 186)
                    {
                        lstModes = new List<string>
                        {
                            AppResources.txtPushModeOpt1,
                            AppResources.txtPushModeOpt2,
                            AppResources.txtPushModeOpt3
                        };
                    }
                }
                return lstModes;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Parses the device's push mode code as an integer before mapping it, so "0", "00" and
        /// "000" all give Opt1, "01" gives Opt2 and "02" gives Opt3. Other numbers, empty or null
        /// give "", and non-numeric text gives "" through the catch.
        /// </summary>
        string ConvertModeValueToString(string value)
        {
            try
            {
                if ((value != null) && (value != ""))
                {                
                    switch (Convert.ToInt32(value))
                    {
                        case 00:
                            return AppResources.txtPushModeOpt1;
                        case 01:
                            return AppResources.txtPushModeOpt2;
                        case 02:
                            return AppResources.txtPushModeOpt3;
                        default:                        
                            return "";
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the mini gateway's IPv4 address over Bluetooth and builds the dotted string in
        /// App.Settings.IPAddressNewGateway. Each part is parsed as an integer, so a part "003"
        /// becomes "3", and an empty or null part is skipped along with its dot. When no part
        /// arrives, the fixed fallback address is used, the data grid is shown with true and false
        /// is returned; on success it is shown with false and true is returned. Either way the
        /// address is stored on the selected lamp and shown in the DHCP label.
        /// </summary>
        async Task<bool> GetAndSetMiniGwIPAddress()
        {            
            try
            {
                // The parts are appended with +=, so this is cleared first to keep a value from an
                // earlier call out of the front of the new one.
                App.Settings.IPAddressNewGateway = "";
                await App.Bluetooth.GetMiniGatewayIPV4Address(FindAddrDevice(SelectedLamp.SName));
                if ((App.Bluetooth.strIpV4AddressPart1 != "") && (App.Bluetooth.strIpV4AddressPart1 != null))
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart1).ToString() + ".";
                if ((App.Bluetooth.strIpV4AddressPart2 != "") && (App.Bluetooth.strIpV4AddressPart2 != null))
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart2).ToString() + ".";
                if ((App.Bluetooth.strIpV4AddressPart3 != "") && (App.Bluetooth.strIpV4AddressPart3 != null))
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart3).ToString() + ".";
                if ((App.Bluetooth.strIpV4AddressPart4 != "") && (App.Bluetooth.strIpV4AddressPart4 != null))
                    App.Settings.IPAddressNewGateway += Convert.ToInt32(App.Bluetooth.strIpV4AddressPart4).ToString();
                if (App.Settings.IPAddressNewGateway != "")
                {
                    // GetLampByName returns null when no lamp holds a driver with this name. The
                    // resulting exception is caught and false is returned, with App.Settings
                    // already holding the address.
                    GetLampByName(SelectedLamp.SName).DCHPIpAddress = App.Settings.IPAddressNewGateway;
                    Grid_DhcpIpAddress.IsVisible = true;
                    lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;
                    lblDhcpIpAddress.Text = App.Settings.IPAddressNewGateway;
                    ShowDataGridMiniGw(false);
                    return true;
                }
                else
                {
                    App.Settings.IPAddressNewGateway = "192.168.3.200";
                    GetLampByName(SelectedLamp.SName).DCHPIpAddress = App.Settings.IPAddressNewGateway;
                    Grid_DhcpIpAddress.IsVisible = true;
                    lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;
                    lblDhcpIpAddress.Text = App.Settings.IPAddressNewGateway;
                    ShowDataGridMiniGw(true);
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the first lamp in the current configuration that has a driver whose BllSName
        /// equals Sname exactly; null when there is no configuration or no match.
        /// </summary>
        LampDetails GetLampByName(string Sname)
        {
            try
            {
                if (App.CurrentConfiguration != null)
                {
                    foreach (LampDetails aLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails intDrv in aLamp.ListLampDrivers)
                        {
                            if (intDrv.BllSName == Sname)
                            {
                                return aLamp;
                            }
                        }
                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }


        /// <summary>
        /// Shows a loading popup with the "please wait" title and optional strText, unless
        /// LoadingPopup already holds one, which prevents stacking a second copy. It pairs with
        /// CloseLoadingPopup2 and does not touch the bLoadingPopupEnabled flag used by
        /// CloseLoadingPopup.
        /// </summary>
        async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                if (LoadingPopup == null)
                {
                    if (strText != "")
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText, false);
                    else
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "", false);
                    await Navigation.PushPopupAsync(LoadingPopup, true);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pops the top-most popup when LoadingPopup is set, then clears the reference so that
        /// OpenLoadingPopup can show a new one.
        /// </summary>
        async Task CloseLoadingPopup2()
        {
            try
            {
                if (LoadingPopup != null)
                {
                    await Navigation.PopPopupAsync(true);
                    LoadingPopup = null;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Opens the SSH session to the address in App.Settings.IPAddressNewGateway, so
        /// GetAndSetMiniGwIPAddress has to run first. Connecting and logging in take two calls
        /// each, Connect1 then Connect and Login1 then Login, and every step runs only if the one
        /// before returned true. The credentials come from App.Settings.UserGw and PasswordGw, and
        /// any false result or exception gives false.
        /// </summary>
        async Task<bool> ConnectAndLoginToGateway()
        {
            try
            {
                bool bOK = await App.SshManager.Connect1(App.Settings.IPAddressNewGateway);
                if (bOK == true)
                {
                    bOK = await App.SshManager.Connect(App.Settings.IPAddressNewGateway);
                }
                if (bOK == true)
                {
                    bOK = await App.SshManager.Login1(App.Settings.UserGw, App.Settings.PasswordGw);
                    if (bOK == true)
                    {
                        bOK = await App.SshManager.Login(App.Settings.UserGw, App.Settings.PasswordGw);
                    }
                    if (bOK == true)
                        return true;
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches /etc/config/zerotier from the gateway into the local application data folder and
        /// returns its text. The old local copy is deleted first, so when the download leaves no
        /// file the method returns "" rather than content from an earlier run.
        /// </summary>
        async Task<string> DownloadFile()
        {
            try
            {
                string strFileZeroTier = "";
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                    fManager.Deletefile("zerotier", FolderType.ApplicationData);
                await App.SshManager.DownloadFile("zerotier", "/etc/config/", FolderType.ApplicationData);
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    strFileZeroTier = fManager.LoadText("zerotier", FolderType.ApplicationData);
                }
                return strFileZeroTier;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Rewrites the downloaded zerotier text so that every line containing "option secret"
        /// becomes a tab-indented "option secret 'generate'" line. The text is split on '\n', and
        /// each piece is written back with a '\n' except the last piece, which is dropped: "a\nb\n"
        /// splits into "a", "b" and "" and comes back as "a\nb\n". Null input throws and gives "".
        /// </summary>
        string ParseZeroTierFile(string strFileZeroTier)
        {
            try
            {
                string newStr = "";
                string[] strArr = strFileZeroTier.Split(new char[] { '\n' });
                for (int i = 0; i < strArr.Length; i++)
                {
                    if ((strArr[i] != "") && (strArr[i].Contains("option secret")))
                    {
                        strArr[i] = "\toption secret 'generate'";
                    }
                    if (i != (strArr.Length - 1))
                        newStr += (strArr[i] + "\n");
                }
                return newStr;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Checks only the first line containing "option secret". It returns true when that line is
        /// longer than 250 characters, and false when it is not or when no such line exists.
        /// </summary>
        bool CheckIDRequestForZeroTier(string strFileZeroTier)
        {
            try
            {
                string[] strArr = strFileZeroTier.Split(new char[] { '\n' });
                for (int i = 0; i < strArr.Length; i++)
                {
                    if ((strArr[i] != "") && (strArr[i].Contains("option secret")))
                    {
                        if (strArr[i].Length > 250)
                            return true;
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
        /// Extracts ten characters from the secret value. The line is split on single spaces, so
        /// "\toption secret 'abcdefghijkl'" gives "\toption", "secret" and the quoted value, and
        /// Substring(1, 10) skips the opening quote to return "abcdefghij". The indent must be a
        /// tab or nothing, since extra spaces would shift the pieces. When several lines match, the
        /// last one wins, and a value under 11 characters throws and gives "".
        /// </summary>
        string GetDeviceRequestID(string strFileZeroTier)
        {
            try
            {
                string output = "";
                string[] strArr = strFileZeroTier.Split(new char[] { '\n' });
                for (int i = 0; i < strArr.Length; i++)
                {
                    if ((strArr[i] != "") && (strArr[i].Contains("option secret")))
                    {
                        string[] ss = strArr[i].Split(new char[] { ' ' });
                        output = ss[2].Substring(1, 10);
                    }
                }
                return output;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Replaces the local zerotier file with strNewFileZeroTier, the text that
        /// UploadOnGatewayNewFileZeroTier sends next. Deleting first means the save starts with no
        /// file present.
        /// </summary>
        async Task RemoveLocalZeroTierFileAndSaveNew(string strNewFileZeroTier)
        {
            try
            {
                if (fManager.FileExists("zerotier", FolderType.ApplicationData))
                {
                    fManager.Deletefile("zerotier", FolderType.ApplicationData);
                }
                await fManager.SaveTextAsync(strNewFileZeroTier, FolderType.ApplicationData, "zerotier", false);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Uploads the local zerotier file to /etc/config/ on the gateway through App.SshManager
        /// and passes on the upload result; an exception gives false.
        /// </summary>
        async Task<bool> UploadOnGatewayNewFileZeroTier()
        {
            try
            {
                if (await App.SshManager.UploadFile(FolderType.ApplicationData, "/etc/config/zerotier", "/etc/config/", "zerotier"))
                    return true;
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Counts drivers, not lamps, whose BllSName contains "MGW" across the current
        /// configuration, so a lamp holding two such drivers adds 2. With no configuration the loop
        /// throws and 0 is returned, the same as for an empty network.
        /// </summary>
        int CountMiniGw()
        {
            try
            {
                int nrMinigw = 0;
                foreach (LampDetails aLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails drv in aLamp.ListLampDrivers)
                    {
                        if (drv.BllSName.Contains("MGW"))
                        {
                            nrMinigw += 1;
                        }

                    }
                }
                return nrMinigw;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Counts the same way, but for drivers whose names contain "MGW" or "GTW". A name
        /// containing both is counted once, because the test is a single or.
        /// </summary>
        int CountGatewaysInNetwork()
        {
            try
            {
                int nrGatewayAndMinigw = 0;
                foreach (LampDetails aLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails drv in aLamp.ListLampDrivers)
                    {
                        if ((drv.BllSName.Contains("MGW")) || (drv.BllSName.Contains("GTW")))
                        {
                            nrGatewayAndMinigw += 1;
                        }

                    }
                }
                return nrGatewayAndMinigw;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the first lamp holding a driver with "MGW" in its BllSName, or null when there
        /// is none or no configuration.
        /// </summary>
        LampDetails GetMiniGw()
        {
            try
            {
                foreach (LampDetails aLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails drv in aLamp.ListLampDrivers)
                    {
                        if (drv.BllSName.Contains("MGW"))
                        {
                            return aLamp;
                        }

                    }
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Works like the single-argument SetStaus, but the target address is passed in and the
        /// prefix is "WI4920000"; Stato 0 sends "SMS LN" + address + "WI49200000".
        /// </summary>
        async Task SetStaus(int Stato, string strBLLAddress)
        {
            try
            {
                await App.Bluetooth.SendCommand("SMS LN" + strBLLAddress + "WI4920000" + Stato, true);
                await Task.Delay(200);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows an alert unless Alert already holds one. Alert stays set after the push, so later
        /// calls show nothing until Alert is set back to null. As an async void method it cannot be
        /// awaited, so callers go on as soon as the push first yields; exceptions are caught
        /// inside.
        /// </summary>
        async void OpenAlertPopup(string strTitle, string strMessage, bool ShowImage = false, bool ReturnValue = false)
        {
            try
            {
                if (Alert == null)
                {
                    Alert = new AlertPopup(strTitle, strMessage, ShowImage, ReturnValue, false);
                    await Navigation.PushPopupAsync(Alert, true);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion        
    }
}
