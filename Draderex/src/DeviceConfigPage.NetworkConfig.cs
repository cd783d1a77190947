/*
 * Keeps the page's saved lamp network configuration in step with operations done over Bluetooth on
 * the selected device, and reports Bluetooth failures to the user. Lookup helpers find a driver in
 * the nested lists of lamps and drivers, mostly by the part of its SName from index 8 onward, and
 * return fallbacks instead of failing. Delete, rename, icon and insert operations change the
 * in-memory configuration and then each run the same chain: rebuild the configuration string, save
 * the compressed file, request a cloud refresh when cloud use is on, and save the network list.
 * Light sensor display, connection checking and error alerts read and set Bluetooth state held in
 * App.Bluetooth and flags shared with the rest of the page.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Rg.Plugins.Popup.Extensions;
using System.Linq;

namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// async void, so callers can't await it or see its errors. Any exception, such as an SName
        /// shorter than 7 characters or a firmware string that isn't a number, is swallowed, and
        /// the light sensor grids stay hidden.
        /// </summary>
        private async void CheckDisplayedLightSensorMenu()
        {
            try
            {
                // Both conditions must hold: characters 4 to 6 of the name are "SP1" and the
                // firmware version, parsed as an integer, is above 110. For example, "111" passes
                // and "110" does not.
                if (SelectedLamp.SName.Substring(4, 3) == "SP1" && System.Convert.ToInt32(App.Bluetooth.strFwVer) > 110)
                {
                    // Fills App.Bluetooth.strLightSensorMode and strLightSensorThreshold. The
                    // device address comes from the configuration entry matching PrioritySName.
                    await App.Bluetooth.GetDeviceLightSensorValues(FindAddrDevice(PrioritySName));
                    // Mode "0" and any unknown value both show txtSensorMode_1. "1" and "2" map to
                    // txtSensorMode_6 and txtSensorMode_7.
                    switch (App.Bluetooth.strLightSensorMode)
                    {
                        case "0":
                            lblLightSensorMode.Text = AppResources.txtSensorMode_1;
                            break;
                        case "1":
                            lblLightSensorMode.Text = AppResources.txtSensorMode_6;
                            break;
                        case "2":
                            lblLightSensorMode.Text = AppResources.txtSensorMode_7;
                            break;
                        default:
                            lblLightSensorMode.Text = AppResources.txtSensorMode_1;
                            break;
                    }

                    // An empty threshold shows the value 100. Otherwise the value is parsed and
                    // printed again, so "050" shows as "50". A value that isn't a number throws
                    // here and hides the whole section.
                    if (App.Bluetooth.strLightSensorThreshold != "")
                    {
                        lblLightSensorThreshold.Text = System.Convert.ToInt32(App.Bluetooth.strLightSensorThreshold).ToString();
                    }
                    else
                    {
                        lblLightSensorThreshold.Text = "100";
                    }

                    // The grids are shown only after both labels are filled, so a failure above
                    // leaves no half-filled section visible.
                    GridTitleLightSensor.IsVisible = true;
                    GridBodyLightSensor.IsVisible = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true only when a device is connected and one round of the check succeeds within
        /// the retry budget. A missing device, an exception or too many failures all return false.
        /// </summary>
        private async Task<bool> CheckConnection()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // The counter is shared page state, so it is reset at the start of each call.
                    RetryCheckResetCount = 0;
                    do
                    {
                        // Stored results from the previous attempt are cleared, so
                        // ResultCheckConnection only judges the reply to this request.
                        App.Bluetooth.ResetFindValues();
                        bRetryCheckReset = false;
                        // A failed request and a reply that ResultCheckConnection rejects are
                        // handled the same way: count one failure, wait 200 ms and try again.
                        if (await App.Bluetooth.GetDeviceCheckConnection())
                        {
                            if (ResultCheckConnection() == false)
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
                        // The check happens after the increment, so the loop makes
                        // CHECKRESET_ATTEMPTS_MAX + 1 attempts in all. With a maximum of 3, the
                        // fourth failure makes the count 4, which is more than 3, and the loop
                        // stops.
                        if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                        {
                            RetryCheckResetCount = 0;
                            break;
                        }

                    } while (bRetryCheckReset == true);
                    // After a break the retry flag is still true, and that is how running out of
                    // attempts turns into false.
                    if (bRetryCheckReset == true)
                    {
                        return false;
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Matches on characters from index 8 onward only. Any connected device with a name shorter
        /// than 8 characters throws, and the whole method then returns false, even if a later
        /// device would have matched.
        /// </summary>
        private bool IsAlreadyConnected(string SName)
        {
            try
            {
                foreach (var entry in App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices)
                {
                    if (entry.Name.Substring(8) == SName.Substring(8))
                    {
                        return true;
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
        /// Priority 1 or 3 always gets the default password of ten zeros. Otherwise the first
        /// driver in any lamp whose SName matches from index 8 on supplies it. There is no try
        /// block here, so a short name throws to the caller.
        /// </summary>
        private string FindPwdDevice(string SName)
        {
            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
            {
                return "0000000000";
            }

            foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (var entry2 in entry.ListLampDrivers)
                {
                    if (SName.Substring(8) == entry2.BllSName.Substring(8))
                    {
                        return entry2.BllHwPassword;
                    }
                }
            }
            return "0000000000";
        }

        /// <summary>
        /// Unlike the other lookups, this compares the full SName without regard to case, and it
        /// returns the lamp that contains the driver, not the driver. It returns null for priority
        /// 1 or 3, when nothing matches, or on an exception.
        /// </summary>
        private LampDetails FindLampFromConfig(string SName)
        {
            try
            {
                if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                {
                    return null;
                }

                foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var entry2 in entry.ListLampDrivers)
                    {
                        if (SName.ToUpper() == entry2.BllSName.ToUpper())
                        {
                            return entry;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Same search as FindPwdDevice. Returns the driver's BllAddress, or "0000" for priority 1
        /// or 3 and when no driver matches.
        /// </summary>
        private string FindAddrDevice(string SName)
        {
            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
            {
                return "0000";
            }

            foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (var entry2 in entry.ListLampDrivers)
                {
                    if (SName.Substring(8) == entry2.BllSName.Substring(8))
                    {
                        return entry2.BllAddress;
                    }
                }
            }
            return "0000";
        }

        /// <summary>
        /// Same search again. Returns the driver's BllUnitId, with "0000" as the fallback.
        /// </summary>
        private string FindAddrUnitDevice(string SName)
        {
            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
            {
                return "0000";
            }

            foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (var entry2 in entry.ListLampDrivers)
                {
                    if (SName.Substring(8) == entry2.BllSName.Substring(8))
                    {
                        return entry2.BllUnitId;
                    }
                }
            }
            return "0000";
        }

        /// <summary>
        /// Works out the next free address. It takes the highest App.AXatoHex value among all
        /// drivers except those named "BLL DALI", adds one, and formats it as four uppercase hex
        /// digits.
        /// </summary>
        private string GetNewAddress()
        {
            try
            {
                int i = 0;
                foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var driver in entry.ListLampDrivers)
                    {
                        if (driver.BllSName.ToUpper() != "BLL DALI" && i  < App.AXatoHex(driver.BllAddress))
                        {
                            i = App.AXatoHex(driver.BllAddress);
                        }
                    }
                }
                i++;
                return (i).ToString("X4");
            }
            catch (Exception)
            {
                // An exception while reading any address gives an empty string, not a partial
                // maximum.
                return "";
            }
        }

        /// <summary>
        /// Compares only the first driver of each lamp, ignoring case, from index 8 onward. A lamp
        /// with no drivers throws, and the method returns "" even if a later lamp would have
        /// matched.
        /// </summary>
        private string GetIdLampFromSName(string SName)
        {
            try
            {
                foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (SName.Substring(8).ToUpper() == entry.ListLampDrivers[0].BllSName.Substring(8).ToUpper())
                    {
                        return entry.IdLamp;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";
        }

        /// <summary>
        /// AlwaysCheckList skips the priority 1 or 3 short-cut that returns "". Apart from that,
        /// both branches run the same search for the lamp name.
        /// </summary>
        private string FindNameDevice(string SName, bool AlwaysCheckList=false)
        {
            try
            {
                if (!AlwaysCheckList)
                {
                    if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                    {
                        return "";
                    }
                    foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (var entry2 in entry.ListLampDrivers)
                        {
                            if (SName.Substring(8) == entry2.BllSName.Substring(8))
                            {
                                return entry.LampName;
                            }
                        }
                    }
                    return "";
                }
                else
                {
                    foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (var entry2 in entry.ListLampDrivers)
                        {
                            if (SName.Substring(8) == entry2.BllSName.Substring(8))
                            {
                                return entry.LampName;
                            }
                        }
                    }
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the icon of the lamp whose driver matches from index 8 on. It returns "" for
        /// priority 1 or 3, when nothing matches, or on an exception.
        /// </summary>
        private string FindIconDevice(string SName)
        {
            try
            {
                if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                {
                    return "";
                }

                foreach (var entry in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var entry2 in entry.ListLampDrivers)
                    {
                        if (SName.Substring(8) == entry2.BllSName.Substring(8))
                        {
                            return entry.Icon;
                        }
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
        /// Takes one of two removal paths depending on the name, then always persists and returns
        /// true. Only an exception returns false.
        /// </summary>
        private async Task<bool> DeleteLampFromConfig(string SName)
        {
            try
            {
                // Names with "DA " at characters 4 to 6 remove whole lamps. Each lamp is matched
                // by the IdLamp found from its first driver.
                if (SName.Substring(4, 3) == "DA ")
                {
                    string IdLamp = GetIdLampFromSName(SName);
                    // The loop runs backward, so RemoveAt does not move an entry that has not been
                    // checked yet into the current index.
                    for (int i = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count - 1; i >= 0; i--)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].IdLamp == IdLamp)
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                            App.CurrentConfiguration.UpdateConfigurationString();
                        }
                    }
                }
                else
                {
                    // Other names remove a driver whose full SName matches, ignoring case. The
                    // break ends only the inner loop, so each lamp loses at most one matching
                    // driver.
                    for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count ; i++)
                    {
                        for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                        {
                            if (SName.ToUpper() == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.ToUpper())
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(j);
                                // A lamp left with no drivers is removed as well, so the
                                // configuration does not keep empty lamps.
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count == 0)
                                {
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                                }
                                App.CurrentConfiguration.UpdateConfigurationString();
                                break;
                            }
                        }
                    }
                }

                // The save steps follow this order: the configuration string is rebuilt first,
                // then that string is written to the compressed file, then cloud refresh and the
                // network list are handled.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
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
        /// Sets the icon on every lamp with a driver whose SName equals or contains the given name,
        /// ignoring case. The break only leaves the inner loop, so several lamps can be changed.
        /// </summary>
        private async Task<bool> UpdateIconInConfig(string SName, string Icon)
        {
            try
            {
                // The wait popup opens only if none is open yet, and it is closed after saving.
                // This keeps nested callers from stacking popups.
                if (bLoadingPopupEnabled == false)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                    {
                        // Contains also covers the equality test, so a shorter SName can match
                        // several devices.
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.ToUpper() == SName.ToUpper() || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.ToUpper().Contains(SName.ToUpper()))
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].Icon = Icon;
                            break;
                        }
                    }
                }

                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Works the same way as UpdateIconInConfig, but sets LampName on each matching lamp
        /// instead of Icon.
        /// </summary>
        private async Task<bool> UpdateLampNameInConfig(string SName, string NewLampName)
        {
            try
            {
                if (bLoadingPopupEnabled == false)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);
                }
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.ToUpper() == SName.ToUpper() || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.ToUpper().Contains(SName.ToUpper()))
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName = NewLampName;
                            break;
                        }
                    }
                }

                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the driver for SName under the lamp named in strNewLampName. The new driver's
        /// fields come from page state such as strBllModel, strFwVer, strMeshVer, strIdUnit and
        /// lblType.
        /// </summary>
        private async Task<bool> InsertLampFromConfig(string SName, string Address)
        {
            try
            {
                // First it removes any driver with the same SName from index 8 on from lamps with
                // that name, so inserting the same device again does not leave two copies.
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == strNewLampName)
                    {
                        for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                        {
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName.Substring(8) == SName.Substring(8))
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(j);
                            }

                        }
                    }
                }

                LampDetails NewLamp = null;
                LampDriverDetails NewDriver = null;
                // A new lamp is created only when CheckDeviceNameInserted approves the name. It
                // gets a fresh GUID, the current account as master user, and the selected icons.
                if (CheckDeviceNameInserted(strNewLampName))
                {
                    NewLamp = new LampDetails();
                    NewLamp.IdLamp = Guid.NewGuid().ToString();
                    NewLamp.IdLampMasterUser = App.CurrentUser.IDAccount;
                    NewLamp.LampName = strNewLampName;
                    NewLamp.Title = strNewLampName;
                    NewLamp.Body = "";
                    NewLamp.Avatar = "";
                    NewLamp.BackgroundColor = "#33FFFFFF";
                    NewLamp.ShowBackgroundColor = true;
                    NewLamp.IsNotification = false;
                    NewLamp.BackgroundImage = "";
                    NewLamp.Icon = IconSelectedLamp;
                    NewLamp.Badge = 0;
                    // This second assignment replaces the empty BackgroundImage set above, so the
                    // final value is IconDashboardSelectedLamp.
                    NewLamp.BackgroundImage = IconDashboardSelectedLamp;
                }
                NewDriver = new LampDriverDetails();
                NewDriver.BllAddress = Address;
                NewDriver.BllCmdType = "0";
                NewDriver.BllCompanyName = "TCI";
                NewDriver.BllDeviceModel = strBllModel;
                NewDriver.BllDeviceType = lblType.Text;
                NewDriver.BllFirstGroupId = "0";
                NewDriver.BllSecondGroupId = "0";
                NewDriver.BllThirdGroupId = "0";
                NewDriver.BllFourthGroupId = "0";
                NewDriver.BllFwVersion = strFwVer.Substring(0, strFwVer.Length);
                // A non-empty static BLE password takes priority over the user's password. Either
                // one goes through CheckDeviceStringFormat.
                if (App.Settings.BleStaticPassword != "")
                {
                    NewDriver.BllHwPassword = CheckDeviceStringFormat(App.Settings.BleStaticPassword);
                }
                else
                {
                    NewDriver.BllHwPassword = CheckDeviceStringFormat(App.CurrentUser.pwd);
                }
                NewDriver.BllMeshVersion = strMeshVer.Substring(0, strMeshVer.Length);
                // The stored name joins the prefix rebuilt by UpdateFormatSNameInNwk with the
                // device's own characters from index 8 onward.
                NewDriver.BllSName = UpdateFormatSNameInNwk(SName) + SName.Substring(8);
                NewDriver.BllUnitId = strIdUnit;

                // For names longer than 15 characters, BllMac takes the 17 characters of the
                // rebuilt name that start at SName.Length - 17. This lines up with the end of the
                // name only when the rebuilt prefix is 8 characters long. A 16-character SName
                // gives an offset of -1, which throws, and the method returns false.
                if (SName.Length > 15)
                {
                    char[] macInSName = new char[17];
                    NewDriver.BllSName.CopyTo(SName.Length - 17, macInSName, 0, 17);
                    NewDriver.BllMac = new string(macInSName);
                }

                // With an empty address, nothing is added or saved, but the method still returns
                // true.
                if (NewDriver.BllAddress != "")
                {
                    if (NewLamp != null)
                    {
                        NewLamp.ListLampDrivers.Add(NewDriver);
                        App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(NewLamp);
                    }
                    else
                    {
                        // With no new lamp, the driver is added to the first lamp named
                        // strNewLampName. If no lamp has that name, the driver is not added, but
                        // the configuration is still saved.
                        for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                        {
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName == strNewLampName)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Add(NewDriver);
                                break;
                            }
                        }
                    }
                    App.CurrentConfiguration.UpdateConfigurationString();
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                    if (App.CurrentUser.CloudEnabled)
                    {
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }

                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Handles a Bluetooth failure. It closes the wait popup, hides the action controls,
        /// disconnects, counts the error, and then shows one alert chosen by the operation in
        /// progress.
        /// </summary>
        public async Task AlertErrorBLE(bool biOSFatalError = false)
        {
            try
            {
                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                lblButton.IsVisible = false;
                imgIcon.IsVisible = false;
                boxIcon.IsEnabled = false;
                btnConfigDali.IsVisible = false;
                btnConfigDali.IsVisible = false;

                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // Disconnects before alerting, so a retry from the popup or from the buttons
                    // starts from no connection.
                    await TryToDisconnect();
                }

                // CountBllError goes up on every call, whichever branch is taken later.
                CountBllError++;
                // Add, delete and reset operations take priority, in that order, and each shows a
                // forced popup. Only an add with biOSFatalError offers Reset instead of Retry,
                // with the force-reset message.
                if (bAddOperation)
                {
                    if (biOSFatalError)
                    {
                        // A forced or choice popup that is still referenced blocks a new one, so
                        // repeated errors do not stack alerts.
                        if (AlertChoose == null && AlertForced == null)
                        {
                            AlertForced = new AlertForcedPopup(AppResources.txtCancelOperation, string.Format(AppResources.txtError_003+"\r\n"+AppResources.txtForceReset + "\r\n" + AppResources.txtError_014), AppResources.txtReset);
                            await Navigation.PushPopupAsync(AlertForced, true);
                        }
                    }
                    else
                    {
                        if (AlertChoose == null && AlertForced == null)
                        {
                            AlertForced = new AlertForcedPopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtSeriousError + "\r\n" + AppResources.txtError_014), AppResources.txtRetry);
                            await Navigation.PushPopupAsync(AlertForced, true);
                        }
                       
                    }
                }
                else if (bDeleteOperation)
                {
                    if (AlertChoose == null && AlertForced == null)
                    {
                        AlertForced = new AlertForcedPopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtSeriousError + "\r\n" + AppResources.txtError_014), AppResources.txtRetry);
                        await Navigation.PushPopupAsync(AlertForced, true);
                    }
                 
                }
                else if (bResetOperation)
                {
                    if (AlertChoose == null && AlertForced == null)
                    {
                            AlertForced = new AlertForcedPopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtSeriousError + "\r\n" + AppResources.txtError_014), AppResources.txtRetry);
                            await Navigation.PushPopupAsync(AlertForced, true);
                    }
                   
                }
                else
                {
                    // A forced connection shows a plain alert unless a proximity reset is running
                    // or another alert is open. It then shows the Retry and proximity reset
                    // buttons in place of the normal actions.
                    if (ConnectionForced)
                    {
                        if (ProximityReset == false && Alert == null && AlertForced == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtError_015), false);
                            await Navigation.PushPopupAsync(Alert, true);
                            // Alert is cleared once the push completes, so it only guards against
                            // overlap while the popup is being pushed, not while it is on screen.
                            Alert = null;
                        }

                        btn_Retry.IsVisible = true;
                        btn_Retry.Text = AppResources.txtRetry;

                        btn_StartProxReset.IsVisible = true;
                        btn_StartProxReset.Text = AppResources.txtStartProxReset;

                        btnUpdateIPAddress.IsVisible = false;
                        btnConfigDali.IsVisible = false;
                        lblButton.IsVisible = false;
                    }
                    else
                    {
                        // Whether proximity reset is supported depends on the first 8 characters
                        // of the selected lamp's SName. Supported devices get the same buttons as
                        // a forced connection, with a different message.
                        if (CheckIfDeviceSupportProximityReset(SelectedLamp.SName.Substring(0, 8)))
                        {
                            if (ProximityReset == false && Alert == null && AlertForced == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtError_014), false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }

                            btn_Retry.IsVisible = true;
                            btn_Retry.Text = AppResources.txtRetry;

                            btn_StartProxReset.IsVisible = true;
                            btn_StartProxReset.Text = AppResources.txtStartProxReset;

                            btnUpdateIPAddress.IsVisible = false;
                            btnConfigDali.IsVisible = false;
                            lblButton.IsVisible = false;
                        }
                        else
                        {
                            // Devices without proximity reset get a choice popup with Retry and an
                            // uppercase Cancel, in place of the on-page buttons.
                            if (AlertChoose == null && AlertForced == null)
                            {
                                AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtError_014), AppResources.txtRetry, AppResources.txtCancel.ToUpper());
                                await Navigation.PushPopupAsync(AlertChoose, true);
                            }
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
        }

    }
}
