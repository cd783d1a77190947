/*
 * Reacts to results from popups and web-service replies on the device configuration page, choosing
 * a branch by the event type that App.EndOperation delivers. Popup results edit the selected lamp
 * (name, icon, type, sensors, power-on level, push settings), drive the mini gateway's Wi-Fi and
 * IP address steps, and run delete and reset flows, mostly by calling other methods of this page
 * and then opening follow-up popups. Fields such as Alert, AlertChoose, MiniGwPopup, OptionsPopup
 * and LoadingWaitIndicatorPage hold the popup currently being pushed. Flags such as IsWiFiSetting,
 * IsPowerOnLevelSetting, IsPushModeSetting and IsPushDestinationSetting record which question the
 * next generic popup result answers. Web-service replies are matched by request id against
 * lstIdRequest, whose stored operation name picks the next Alexa-configuration deletion call, and
 * the final upload reply closes popups and reports the lamp as deleted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.BLE.Abstractions.Contracts;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex

{
    public partial class DeviceConfigPage : ContentPage

    {
        /// <summary>
        /// Handles every App.EndOperation event for this page and branches on e.Type. Several
        /// branches cast e.Data straight to string, bool or int. Any exception, such as a failed
        /// cast, a failed Convert or a null reference, lands in the catch below, which drops the
        /// request id, closes the loading popup and shows an alert. Because the method is async
        /// void, nothing can await it.
        /// </summary>
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)

        {
            try

            {
               
                // The request id as text is the key into lstIdRequest, which maps outstanding
                // web-service requests to the name of the operation that sent them. The WsDownload
                // and WsUpload branches use this key, and so does the removal after the dispatch.
                string idrequest = e.IDRequest.ToString();
                // No branch shown here sets this to false, so the request id is dropped after
                // every event that finishes without an exception.
                bool removekey = true;
                
                // The input popup returns the typed text in e.Data. For a normal device it is
                // always a lamp name. For a mini gateway it is an "SSID|password" pair while
                // IsWiFiSetting is set, and a lamp name otherwise.
                if (e.Type == App.EnumEventType.EventInputPopup)

                {

                    // A null result leaves the page and the configuration unchanged.
                    if ((string)e.Data != null)

                    {

                        if (!IsMiniGw)

                        {

                            // The colour of lblButton selects the mode. Red renames SelectedLamp
                            // in the stored configuration. Any other colour takes the text as the
                            // name of a new lamp to add.
                            if (lblButton.BackgroundColor == Color.Red)

                            { 

                                // The label changes only when the configuration update reports
                                // success, so a failed save leaves the old name on screen.
                                if (await UpdateLampNameInConfig(SelectedLamp.SName, (string)e.Data))

                                {

                                    lblLampName.Text = (string)e.Data;

                                }

                            }

                            else

                            {

                                // AddNewLamp takes no arguments and gets the name through
                                // strNewLampName, so the field must be set before the call.
                                strNewLampName = (string)e.Data;

                                await AddNewLamp();

                            }
                        }

                        else

                        {

                            // The exact text "|" counts as not valid: it ends Wi-Fi setting and
                            // shows an alert. Any other text is split on '|'. For example,
                            // "Home|abc" gives ["Home", "abc"], with the SSID first and the
                            // password second.
                            if (e.Data.ToString() != "|")

                            {

                                string[] WiFiData = e.Data.ToString().Split('|');

                                if (IsWiFiSetting)

                                {

                                    // Only a split into exactly two parts is applied. Text with no
                                    // '|' or with more than one '|' does nothing here, and
                                    // IsWiFiSetting keeps its value.
                                    if (WiFiData.Length == 2)

                                    {

                                        // Both calls are awaited in turn, so ManagePSW starts only
                                        // after ManageSSID has finished.
                                        await ManageSSID(WiFiData[0]);

                                        await ManagePSW(WiFiData[1]);

                                    }

                                }
                                else

                                {

                                    // Outside Wi-Fi setting, a mini gateway name goes through the
                                    // same rename-or-add choice as a normal device. The whole
                                    // e.Data is used, not the split parts, so a name that contains
                                    // '|' is kept intact.
                                    if (lblButton.BackgroundColor == Color.Red)

                                    {

                                        if (await UpdateLampNameInConfig(SelectedLamp.SName, (string)e.Data))

                                        {

                                            lblLampName.Text = (string)e.Data;

                                        }

                                    }
                                    else

                                    {

                                        strNewLampName = (string)e.Data;

                                        await AddNewLamp();

                                    }

                                }

                            }

                            else

                            {

                                // Clearing the flag makes the next input result count as a name
                                // rather than as Wi-Fi data.
                                IsWiFiSetting = false;

                                // Alert is set while the alert is being pushed and cleared once
                                // the push returns. While the push is awaited, the null test keeps
                                // this handler from pushing a second alert. The same pattern is
                                // used throughout the method.
                                if (Alert == null)

                                {

                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotValidValue, false, false, false);

                                    await Navigation.PushPopupAsync(Alert, true);

                                    this.Alert = null;

                                }

                            }

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventCloseInputPopup)

                {

                    // Closing the input popup without a result also leaves Wi-Fi mode, the same as
                    // the "|" case.
                    IsWiFiSetting = false;

                }

                else if (e.Type == App.EnumEventType.EventPirSensorPopup)

                {

                    // The PIR popup returns either a time option or a mode option. Text that
                    // contains the localized seconds word is taken as a time, and any other text
                    // as a mode.
                    if ((string)e.Data != null)

                    {

                        if (((string)e.Data).Contains(AppResources.txtSeconds))

                            PirSensorTimeSelection((string)e.Data);

                        else PirSensorModeSelection((string)e.Data);

                    }

                }

                else if (e.Type == App.EnumEventType.EventLightSensorPopup)

                {

                    // A null result leaves the light sensor mode unchanged.
                    if ((string)e.Data != null) LightSensorModeSelection((string)e.Data);

                }

                else if (e.Type == App.EnumEventType.EventLightSensorThresholdPopup)

                {

                    // Only non-empty text reaches Convert.ToInt32. For example, "35" becomes the
                    // threshold 35, which is passed to LightSensorThresholdChenged.
                    if (((string)e.Data != null) && (((string)e.Data) != "")) LightSensorThresholdChenged(Convert.ToInt32((string)e.Data));

                }

                else if (e.Type == App.EnumEventType.EventIconPopup)

                {

                    if ((string)e.Data != null)

                    {

                        // The returned icon name is first turned into a catalog id, and that one
                        // id picks both the dashboard icon and the page icon, so the two stay
                        // matched.
                        IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog((string)e.Data));

                        IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog((string)e.Data));

                        imgLamp.Source = IconSelectedLamp;

                        // The caption is looked up from the chosen icon rather than taken from
                        // e.Data, so it shows the catalog's own name for that icon.
                        lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                        // SelectedLamp takes the icon in every case. Only an existing lamp (red
                        // button) writes it to the stored configuration at once; otherwise
                        // SelectedLamp alone holds the choice.
                        this.SelectedLamp.Icon = this.IconSelectedLamp;

                        if (lblButton.BackgroundColor == Color.Red)

                        {

                            await this.UpdateIconInConfig(this.SelectedLamp.SName, this.SelectedLamp.Icon);

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventChoosePopup)

                {
                    // A choice-popup result has arrived, so both guards are reset before any
                    // follow-up below pushes a new choice popup.
                    this.AlertChoose = null;
                    this.AlertForced = null;

                    if ((string)e.Data != null)

                    {

                        // A lamp with Priority 4 takes the else branch, which only deletes by
                        // PrioritySName and answers OK. Every other priority goes through the full
                        // retry, confirm, reset and cancel handling.
                        if (SelectedLamp.Priority != 4)
                        {
                            if ((string)e.Data == AppResources.txtRetry) RefreshOperation();
                            else if ((string)e.Data == AppResources.txtConfirm)
                            {
                                // Confirm means one of three things, checked in this order:
                                // finishing a pending IP address update, retrying a gateway
                                // configuration that timed out, or else deleting the device.
                                if (IsIpAddressUpdating)

                                {

                                    // bLoadingPopupEnabled keeps a second loading popup from
                                    // opening if one is already shown.
                                    if (!bLoadingPopupEnabled)

                                    {

                                        bLoadingPopupEnabled = true;

                                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtSendingParameterInProgress, false);

                                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);

                                    }

                                    // The flag is cleared before the device calls, so a later
                                    // Confirm does not repeat this step.
                                    IsIpAddressUpdating = false;

                                    // SetStaus(2) writes the status, then the gateway network
                                    // status is requested over Bluetooth. Only a read-back
                                    // matching "00002" closes the loading popup and opens the
                                    // waiting popup; on a mismatch this branch does nothing more.
                                    await this.SetStaus(2);

                                    await App.Bluetooth.GetStatusConfigGwNetwork(FindAddrDevice(this.SelectedLamp.SName));

                                    if (CheckIfStatusCorrectlySet("00002"))
                                    {

                                        await this.CloseLoadingPopup();

                                        if (this.MiniGwPopup == null)

                                        {

                                            // The waiting popup gets the device address found from
                                            // the lamp name, and the MiniGwPopup guard is cleared
                                            // once the push returns.
                                            MiniGwPopup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, FindAddrDevice(SelectedLamp.SName), false, false);

                                            await Navigation.PushPopupAsync(MiniGwPopup, true);

                                            this.MiniGwPopup = null;

                                        }

                                    }

                                }

                                else if (IsConfigurationGwTimedOut)

                                {

                                    // This follows the IP update sequence with status 5 and
                                    // "00005". The flag is set when the mini gateway state popup
                                    // reports code 4 further down, and it is cleared here so the
                                    // retry runs once per timeout.
                                    IsConfigurationGwTimedOut = false;

                                    await this.SetStaus(5);

                                    await App.Bluetooth.GetStatusConfigGwNetwork(FindAddrDevice(this.SelectedLamp.SName));

                                    if (CheckIfStatusCorrectlySet("00005"))

                                    {

                                        await this.CloseLoadingPopup();

                                        if (this.MiniGwPopup == null)

                                        {

                                            MiniGwPopup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, FindAddrDevice(SelectedLamp.SName), false, false);

                                            await Navigation.PushPopupAsync(MiniGwPopup, true);

                                            this.MiniGwPopup = null;

                                        }

                                    }

                                }
                                else await TryToDeleteDevice();
                            }
                            else if ((string)e.Data == AppResources.txtReset) await TryToResetDevice(false);
                            else if ((((string)e.Data == AppResources.txtCancel.ToUpper()) || ((string)e.Data == AppResources.txtOK) || ((string)e.Data == AppResources.txtQuit.ToUpper())) && (!IsMiniGw))

                            {

                                // The choice popups on this page are built with
                                // txtCancel.ToUpper(), so Cancel is compared in upper case; Quit
                                // is upper-cased the same way. On a normal device, Cancel, OK or
                                // Quit leaves the page.
                                await this.Navigation.PopAsync();

                            }

                            else if (e.Data.ToString() == AppResources.txtCancel.ToUpper())

                            {

                                // Only a mini gateway reaches this, because a normal device's
                                // Cancel was handled just above. It abandons the pending IP
                                // address update.
                                IsIpAddressUpdating = false;

                            }

                            else if (IsMiniGw)

                            {

                                // If the page is still waiting for an IP address, the waiting
                                // popup reopens once and the flag is cleared, so the next result
                                // moves on to the checks below.
                                if (IsIpAddressWaiting)

                                {

                                    IsIpAddressWaiting = false;

                                    if (this.MiniGwPopup == null)

                                    {

                                        MiniGwPopup = new MiniGwWaitingStatePopup(AppResources.txtAttention, AppResources.txtWaitingIpAddressMsg, FindAddrDevice(SelectedLamp.SName), false, false);
                                        await Navigation.PushPopupAsync(MiniGwPopup, true);

                                        this.MiniGwPopup = null;

                                    }
                                }
                                else if ((lblButton.BackgroundColor != Color.Red) && (!IsIpAddressWaiting))

                                {

                                    // The page is left only when the lamp has a DHCP address that
                                    // is not null, not empty and none of the three literal
                                    // addresses. Otherwise btnConfigDali is shown and enabled with
                                    // the gateway-connection caption, so the user can configure
                                    // the connection. The lamp is looked up again by name for each
                                    // test.
                                    if (GetLampByName(SelectedLamp.SName).DCHPIpAddress != null &&

                                        GetLampByName(SelectedLamp.SName).DCHPIpAddress != "" &&

                                        GetLampByName(SelectedLamp.SName).DCHPIpAddress != "192.168.3.200" &&

                                        GetLampByName(SelectedLamp.SName).DCHPIpAddress != "192.168.5.1" &&

                                        GetLampByName(SelectedLamp.SName).DCHPIpAddress != "0.0.0.0")

                                    {

                                        await this.Navigation.PopAsync();

                                    }

                                    else

                                    {

                                        btnConfigDali.IsVisible = true;

                                        btnConfigDali.IsEnabled = true;

                                        btnConfigDali.Text = AppResources.txtConfigureGatewayConnection;

                                    }

                                }
                                else

                                {

                                    // This is reached only while lblButton is red, and it leaves
                                    // the page.
                                    await this.Navigation.PopAsync();

                                }

                            }

                        }

                        else

                        {

                            // Confirm deletes the lamp named by PrioritySName. On success it sets
                            // IsNotReachableDeviceDeleted and shows the lamp-deleted alert.
                            if ((string)e.Data == AppResources.txtConfirm)

                            {

                                if (await DeleteLampFromConfig(PrioritySName))

                                {

                                    IsNotReachableDeviceDeleted = true;

                                    if (Alert == null) { 

                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true, false);

                                    await Navigation.PushPopupAsync(Alert, true);

                                    this.Alert = null;

                                    }

                                }

                            }

                            else if ((string)e.Data == AppResources.txtOK)

                            {

                                // An OK after a successful delete clears the flag and leaves the
                                // page. An OK without it opens the delete confirmation, whose
                                // Confirm answer comes back through this same branch.
                                if (IsNotReachableDeviceDeleted)

                                {

                                    IsNotReachableDeviceDeleted = false;

                                    await this.Navigation.PopAsync();

                                }

                                else

                                {

                                    if (AlertChoose == null) { 

                                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtConfirmDelete, AppResources.txtConfirm, AppResources.txtCancel.ToUpper());

                                    await Navigation.PushPopupAsync(AlertChoose, true);

                                    this.AlertChoose = null;

                                    }

                                }

                            }

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventAlertPopup)

                {

                    // The alert has closed, so its guard is released before any follow-up.
                    this.Alert = null;

                    if (e.Data != null)

                    {

                        // Red (existing lamp) asks for delete confirmation, unless a choice or
                        // forced popup is already held. Any other colour opens the new-lamp name
                        // input, whose text comes back as EventInputPopup.
                        if (lblButton.BackgroundColor == Color.Red)

                        {

                            if ((AlertChoose == null) && (AlertForced == null))

                            {

                                this.AlertChoose = new AlertChoosePopup(AppResources.txtAttention, string.Format(AppResources.txtConfirmDelete), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());

                                await Navigation.PushPopupAsync(this.AlertChoose, true);

                            }

                        }

                        else

                        {

                            InputPopup p = new InputPopup(AppResources.txtNewLamp, AppResources.txtLampName, false);

                            await Navigation.PushPopupAsync(p, true);

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventSwitchAlertPopup)

                {

                    // True opens the name input for a new device. Its text returns through
                    // EventInputPopup and is handled there as a name.
                    if (((bool)e.Data) == true)

                    {

                        InputPopup p = new InputPopup(AppResources.txtNewDevice, AppResources.txtDeviceName, false);

                        await Navigation.PushPopupAsync(p, true);

                    }

                }

                else if (e.Type == App.EnumEventType.EventTypePopup)

                {

                    if ((string)e.Data != null)

                    {

                        // IsBusDali is reset first, so it is true only when the bus type has just
                        // been applied and confirmed below.
                        IsBusDali = false;

                        LoadingWaitIndicatorPage = null;

                        // The loading popup stays up while the type is sent and checked on the
                        // device. It is closed on every path that follows.
                        LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);

                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);

                        await TypeDeviceSelection((string)e.Data);

                        // CheckTypeSetting confirms the type on the device at the lamp's address.
                        // A false result closes the loading popup and shows the send-type error.
                        if (await CheckTypeSetting(e.Data.ToString(), FindAddrDevice(SelectedLamp.SName)))

                        {

                            // Only lamps whose name contains "BLL DA" get the icon and power-on
                            // level changes below; any other lamp just has the loading popup
                            // closed.
                            if (SelectedLamp.SName.Contains("BLL DA"))

                            {

                                // The bus type fixes catalog icon 16 and hides and disables icon
                                // editing. Any other type uses catalog icon 3 and enables icon
                                // editing again. Both then send txtPowerOnLevelOpt3 as the
                                // power-on level.
                                if ((string)e.Data == AppResources.txtType_BUSDALI)

                                {

                                    IsBusDali = true;

                                    IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(16);

                                    IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(16);

                                    imgLamp.Source = IconSelectedLamp;

                                    lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                                    imgIcon.IsVisible = false;

                                    imgIcon.IsEnabled = false;

                                    boxIcon.IsEnabled = false;

                                    // The label changes only if the device accepts the power-on
                                    // level.
                                    if (await PowerOnLevelDeviceSelection(AppResources.txtPowerOnLevelOpt3, ""))

                                    {

                                        lblPowerOnLevel.Text = AppResources.txtPowerOnLevelOpt3;

                                    }
                                    else

                                    {

                                        // On failure the loading popup is removed here and the
                                        // field is nulled. The null test in the shared close after
                                        // this block then skips, so nothing is popped twice.
                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        if (Alert == null)

                                        {

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandPowerOnLevel, false, false, false);

                                            await Navigation.PushPopupAsync(Alert, true);

                                            this.Alert = null;

                                        }

                                    }

                                    // Power-on level editing is enabled whether or not the send
                                    // succeeded.
                                    imgEditPowerOnLevel.IsVisible = true;

                                    BoxEditPowerOnLevel.IsEnabled = true;

                                    // The first entry is txtPowerOnLevelOpt1 followed by "100%".
                                    // Choosing an entry from this list later comes back as
                                    // EventMenuPopup while IsPowerOnLevelSetting is set.
                                    PowerOnLevelOptionsList = new List<string> { AppResources.txtPowerOnLevelOpt1 + "100%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };

                                }

                                else

                                {

                                    IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(3);

                                    IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(3);

                                    imgLamp.Source = IconSelectedLamp;

                                    lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                                    imgIcon.IsVisible = true;

                                    imgIcon.IsEnabled = true;

                                    boxIcon.IsEnabled = true;

                                    // This is the same power-on level send as in the bus branch,
                                    // with the same failure handling.
                                    if (await PowerOnLevelDeviceSelection(AppResources.txtPowerOnLevelOpt3, ""))

                                    {

                                        lblPowerOnLevel.Text = AppResources.txtPowerOnLevelOpt3;

                                    }
                                    else

                                    {

                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        if (Alert == null)

                                        {

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandPowerOnLevel, false, false, false);

                                            await Navigation.PushPopupAsync(Alert, true);

                                            this.Alert = null;

                                        }

                                    }

                                    imgEditPowerOnLevel.IsVisible = true;

                                    BoxEditPowerOnLevel.IsEnabled = true;

                                    PowerOnLevelOptionsList = new List<string> { AppResources.txtPowerOnLevelOpt1 + "100%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };

                                }

                            }

                            // This is the shared close for a confirmed type. It does nothing if a
                            // failure path above already closed the loading popup and nulled the
                            // field.
                            if (LoadingWaitIndicatorPage != null)

                            {

                                this.LoadingWaitIndicatorPage = null;

                                await Navigation.PopPopupAsync(true);

                            }

                        }

                        else

                        {

                            // On a failed type check the loading popup is closed before the error
                            // alert, so the alert is not hidden behind it.
                            if (LoadingWaitIndicatorPage != null)

                            {

                                this.LoadingWaitIndicatorPage = null;

                                await Navigation.PopPopupAsync(true);

                            }

                            if (Alert == null)

                            {

                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandType, false, false, false);

                                await Navigation.PushPopupAsync(Alert, true);

                                this.Alert = null;

                            }

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventMenuPopup)

                {

                    // The options menu is shared, and the flags decide what a result means. The
                    // push mode and push destination entries open a second menu and set a flag,
                    // and the next EventMenuPopup is then routed by that flag.
                    if ((string)e.Data != null)

                    {

                        if (e.Data.ToString() != "")

                        {

                            // Clearing OptionsPopup first means the null tests just below pass for
                            // this event.
                            OptionsPopup = null;

                            if (e.Data.ToString() == AppResources.txtPushMode)

                            {

                                if (OptionsPopup == null)

                                {

                                    this.IsPushModeSetting = true;

                                    // The push mode choices come from
                                    // CreatePushModeOptionsListByFwVersion, so the menu depends on
                                    // the device firmware version.
                                    OptionsPopup = new OptionsMenuPopup(CreatePushModeOptionsListByFwVersion(), AppResources.txtPushMode, AppResources.txtClose);

                                    await Navigation.PushPopupAsync(OptionsPopup, true);

                                    OptionsPopup = null;

                                }

                            }

                            else if (e.Data.ToString() == AppResources.txtPushDestination)

                            {

                                if (OptionsPopup == null)

                                {

                                    this.IsPushDestinationSetting = true;

                                    OptionsPopup = new OptionsMenuPopup(CreatePushDestinationOptionsListByFwVersion(), AppResources.txtPushDestination, AppResources.txtClose);

                                    await Navigation.PushPopupAsync(OptionsPopup, true);

                                    OptionsPopup = null;

                                }

                            }

                            else if (IsPowerOnLevelSetting)

                            {

                                // A loading popup opens before the choice is looked at. Every
                                // sub-branch below takes it down again.
                                LoadingWaitIndicatorPage = null;

                                LoadingWaitIndicatorPage = new LoadingPopupPage(false, "", "", false);

                                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);

                                // The flag is cleared first, and only the branch that reopens the
                                // dimmer list sets it again.
                                this.IsPowerOnLevelSetting = false;

                                // A dimmer value is any text that contains "0%" and is at most
                                // four characters long. For example, "50%" (3 characters) and
                                // "100%" (4) pass. Text that fails this test and is not Opt2, Opt3
                                // or Opt4 goes to the last branch, which opens the dimmer list.
                                if (e.Data.ToString().Contains("0%") && e.Data.ToString().Length <= 4)

                                {

                                    // The value is stored before the device call, and afterwards
                                    // it builds both the label (Opt1 text plus value) and the
                                    // first entry of the options list.
                                    strPowerOnLevelDimmer = e.Data.ToString();

                                    if (await PowerOnLevelDeviceSelection(AppResources.txtPowerOnLevelOpt1, ""))

                                    {

                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        lblPowerOnLevel.Text = AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer;

                                    }

                                    else

                                    {

                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        if (Alert == null)

                                        {

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandType, false, false, false);

                                            await Navigation.PushPopupAsync(Alert, true);

                                            this.Alert = null;

                                        }

                                    }

                                    // The options list is rebuilt with the chosen value even when
                                    // sending failed.
                                    PowerOnLevelOptionsList = new List<string> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer, AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };

                                }

                                else if ((e.Data.ToString() == AppResources.txtPowerOnLevelOpt2) || (e.Data.ToString() == AppResources.txtPowerOnLevelOpt3) || (e.Data.ToString() == AppResources.txtPowerOnLevelOpt4))

                                {

                                    // Opt2, Opt3 and Opt4 are sent by their own text, and the
                                    // label shows that same text on success.
                                    if (await PowerOnLevelDeviceSelection(e.Data.ToString(), ""))

                                    {

                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        lblPowerOnLevel.Text = e.Data.ToString();

                                    }

                                    else

                                    {

                                        if (LoadingWaitIndicatorPage != null)

                                        {

                                            this.LoadingWaitIndicatorPage = null;

                                            await Navigation.PopPopupAsync(true);

                                        }

                                        if (Alert == null)

                                        {

                                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSendCommandType, false, false, false);

                                            await Navigation.PushPopupAsync(Alert, true);

                                            this.Alert = null;

                                        }

                                    }

                                }

                                else

                                {

                                    // Ten steps from 10% to 100%. Each one passes the "0%" and
                                    // length test when it is chosen from this list.
                                    List<string> lstMenuDimmer = new List<string>() { "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%", "100%" };

                                    if (LoadingWaitIndicatorPage != null)

                                    {

                                        // The loading popup pushed above is removed before the
                                        // dimmer list opens.
                                        await Navigation.PopPopupAsync(true);

                                    }

                                    OptionsMenuPopup p = new OptionsMenuPopup(lstMenuDimmer, AppResources.txtSelectDimmer.ToUpper(), AppResources.txtCancel.ToUpper());

                                    await Navigation.PushPopupAsync(p, true);

                                    // The flag is set again after the list opens, so the chosen
                                    // percentage returns through the power-on branch above.
                                    this.IsPowerOnLevelSetting = true;

                                }

                            }

                            else if (IsPushDestinationSetting)

                            {

                                // Each push flag is cleared before its selection is applied, so it
                                // answers exactly one menu result.
                                IsPushDestinationSetting = false;

                                PushDestinationSelection(e.Data.ToString());

                            }

                            else if (IsPushModeSetting)

                            {

                                IsPushModeSetting = false;

                                PushModeSelection(e.Data.ToString());

                            }

                        }

                    }

                }

                else if (e.Type == App.EnumEventType.EventCloseMenuPopup)

                {

                    // Closing a menu without a choice clears the power-on and push destination
                    // flags, so a later menu result is not taken as an answer to them.
                    this.IsPowerOnLevelSetting = false;

                    this.IsPushDestinationSetting = false;

                }

                else if (e.Type == App.EnumEventType.EventProximityResetAlertPopup)

                {

                    // The proximity reset popup reports success as e.Data. Convert.ToBoolean
                    // accepts a bool, or the text "True" or "False" in any case.
                    if (e.Data != null)

                    {

                        if (e.Data.ToString() != "")

                        {

                            // Both alert guards and the ProximityReset flag are cleared before the
                            // outcome is handled.
                            Alert = null;

                            this.ProxResetAlert = null;

                            ProximityReset = false;

                            if (Convert.ToBoolean(e.Data))

                            {

                                // The popup on top is removed before the reset runs.
                                await Navigation.PopPopupAsync(true);

                                // The page could not read the device (its password was refused);
                                // the popup's check has just read it, and the reset needs both.
                                strFwVer = App.Bluetooth.strFwVer;
                                strAddressMaster = App.Bluetooth.strAddress;

                                await TryToResetDevice(false);

                            }

                            else

                            {

                                // On failure the popup on top is removed first, then the failure
                                // alert opens.
                                await Navigation.PopPopupAsync(true);

                                if (Alert == null)

                                {

                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtProximityResetFailed, false, false, false);

                                    await Navigation.PushPopupAsync(Alert, true);

                                    this.Alert = null;

                                }

                            }
                        }
                    }

                }

                else if (e.Type == App.EnumEventType.EventMiniGwStatePopup)

                {

                    // Empty text restores the SSID row and the data grid. Otherwise the value is
                    // read as a number: 0, 3 and 4 are handled, and any other number changes
                    // nothing.
                    if (e.Data.ToString() != "")

                    {

                        if (e.Data != null)

                        {
                            if (Convert.ToInt32(e.Data) == 0) //Operazione Corretta
                            {

                                // The loading popup covers reading the gateway's IP address and
                                // saving the configuration.
                                LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtSavingData, false);

                                await Navigation.PushPopupAsync(LoadingWaitIndicatorPage, true);

                                // Success and failure both save the configuration in the same
                                // steps. They differ in the ShowDataGridMiniGw argument (false
                                // here, true on failure) and in which alert opens at the end.
                                if (await GetAndSetMiniGwIPAddress())

                                {
                                    // The configuration string is rebuilt before it is saved, so
                                    // the compressed file stored under the network id holds the
                                    // current state. A cloud refresh check runs only for users
                                    // with cloud enabled.
                                    App.CurrentConfiguration.UpdateConfigurationString();
                                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                                    if (App.CurrentUser.CloudEnabled)

                                        App.CurrentConfiguration.CheckForCloudRefresh();

                                    App.Settings.SaveListNetworks();
                                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                                    btnUpdateIPAddress.IsVisible = true;

                                    btnUpdateIPAddress.Text = AppResources.txtUpdateIpAddress;

                                    ShowDataGridMiniGw(false);

                                    if (LoadingWaitIndicatorPage != null)

                                    {

                                        this.LoadingWaitIndicatorPage = null;

                                        await Navigation.PopPopupAsync(true);

                                    }

                                    if (Alert == null)

                                    {

                                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtConfigurationSavingCompleted, false, true, false);

                                        await Navigation.PushPopupAsync(Alert, true);

                                        this.Alert = null;

                                    }

                                }

                                else
                                {

                                    App.CurrentConfiguration.UpdateConfigurationString();
                                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                                    if (App.CurrentUser.CloudEnabled)

                                        App.CurrentConfiguration.CheckForCloudRefresh();

                                    App.Settings.SaveListNetworks();

                                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                                    btnUpdateIPAddress.IsVisible = true;

                                    btnUpdateIPAddress.Text = AppResources.txtUpdateIpAddress;

                                    ShowDataGridMiniGw(true);

                                    if (LoadingWaitIndicatorPage != null)

                                    {

                                        this.LoadingWaitIndicatorPage = null;

                                        await Navigation.PopPopupAsync(true);

                                    }

                                    if (Alert == null)

                                    {

                                        // The alert text joins the Wi-Fi error and the update-IP
                                        // hint with a CR LF line break.
                                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingWiFi + "\r\n" + AppResources.txtPressOnUpdateOnlyIpButton, false, false, false);

                                        await Navigation.PushPopupAsync(Alert, true);

                                        this.Alert = null;


                                    }

                                }

                            }

                            else if (Convert.ToInt32(e.Data) == 3) //Operazione Fallita
                            {

                                // Code 3 shows the SSID row, hides the DHCP row, puts
                                // IPAddressNewGateway in the DHCP label, saves the configuration
                                // as in code 0, and shows the Wi-Fi error. No loading popup opens
                                // in this branch.
                                Grid_SSID.IsVisible = true;

                                lblTitleSSID.Text = AppResources.txtWiFiSsid;

                                Grid_DhcpIpAddress.IsVisible = false;

                                lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;

                                lblDhcpIpAddress.Text = App.Settings.IPAddressNewGateway;

                                App.CurrentConfiguration.UpdateConfigurationString();
                                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                                if (App.CurrentUser.CloudEnabled)

                                    App.CurrentConfiguration.CheckForCloudRefresh();

                                App.Settings.SaveListNetworks();

                                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                                btnUpdateIPAddress.IsVisible = true;

                                btnUpdateIPAddress.Text = AppResources.txtUpdateIpAddress;

                                ShowDataGridMiniGw(true);

                                if (Alert == null)

                                {

                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorConnectingWiFi, false, false, false);

                                    await Navigation.PushPopupAsync(Alert, true);

                                    this.Alert = null;

                                }

                            }

                            else if (Convert.ToInt32(e.Data) == 4) //Timeout
                            {

                                // Code 4 resets the rows like code 3 but saves nothing. It sets
                                // IsConfigurationGwTimedOut, so a Confirm answer to this choice
                                // popup takes the timed-out path in the choose branch, which
                                // retries with status 5.
                                Grid_SSID.IsVisible = true;

                                lblTitleSSID.Text = AppResources.txtWiFiSsid;

                                Grid_DhcpIpAddress.IsVisible = false;

                                lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;

                                lblDhcpIpAddress.Text = App.Settings.IPAddressNewGateway;

                                btnUpdateIPAddress.IsVisible = true;

                                btnUpdateIPAddress.Text = AppResources.txtUpdateIpAddress;

                                IsConfigurationGwTimedOut = true;

                                ShowDataGridMiniGw(true);

                                if (AlertChoose == null)

                                {

                                    AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtTimeOutMiniGwSendingParametersMsg, AppResources.txtConfirm.ToUpper(), AppResources.txtCancel.ToUpper());

                                    await Navigation.PushPopupAsync(AlertChoose, true);

                                    this.AlertChoose = null;

                                }

                            }

                        }

                    }

                    else

                    {

                        // Empty state text puts back the data grid and the SSID row, with
                        // IPAddressNewGateway in the DHCP label.
                        ShowDataGridMiniGw(true);

                        Grid_SSID.IsVisible = true;

                        lblTitleSSID.Text = AppResources.txtWiFiSsid;

                        Grid_DhcpIpAddress.IsVisible = false;

                        lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;

                        lblDhcpIpAddress.Text = App.Settings.IPAddressNewGateway;

                    }

                }

                else if (e.Type == App.EnumEventType.WsDownload)
                {

                    // Only replies whose id is in lstIdRequest are handled, and the stored
                    // operation name picks the next step. ReadXmlResults returns the text compared
                    // below.
                    if (lstIdRequest.Keys.Contains(idrequest))
                    {

                        // For SetDisableAlexaForThisAccount, a result of "false" leads on. The
                        // local Alexa file is deleted first, and the database deletion is called
                        // only if that succeeds. Any other result, or a null reply, opens the
                        // database error alert.
                        if (lstIdRequest[idrequest] == "SetDisableAlexaForThisAccount")
                        {

                            if (e.Data!=null)
                            {
                                if (ReadXmlResults(e.Data.ToString())=="false")
                                {
                                    if (DeleteAlexaConfigurationFileOnLocal())
                                        DeleteAlexaConfigurationFileOnDatabase();
                                    else
                                        OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingAlexaConfLocally, false, false);
                                }
                                else
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);
                            }
                            else
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);
                        }

                        else if (lstIdRequest[idrequest] == "DeleteAlexaConfigurationOnDB")
                        {

                            if (e.Data != null)
                            {
                                // For DeleteAlexaConfigurationOnDB, an empty result leads on to
                                // removing the association with the gateway IP. Anything else
                                // opens the error alert.
                                if (ReadXmlResults(e.Data.ToString()) == "")
                                    DeleteAlexaConfAssociationWithGwIp();
                                else
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);
                            }
                            else
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);
                        }

                        else if (lstIdRequest[idrequest] == "DeleteRelazioneUtenteSkillGatewayConfigurazioneAlexa")
                        {
                            if (e.Data != null)
                            {
                                // For the association delete, an empty result leads on to deleting
                                // the Alexa file on the server. That reply arrives as WsUpload.
                                if (ReadXmlResults(e.Data.ToString()) == "")
                                    DeleteAlexaConfigurationFileOnServer();
                                else
                                    OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);
                            }
                            else
                                OpenAlertPopup(AppResources.txtAttention, AppResources.txtErrorDeletingDataOnDB, false, false);

                        }
                    }
                }
                else if (e.Type == App.EnumEventType.WsUpload)
                {
                    // An upload reply for DeleteAlexaConfigurationFileOnServer ends the deletion
                    // chain. It clears bDeleteOperation, closes popups if the loading flag is set,
                    // and reports the lamp as deleted.
                    if (lstIdRequest.Keys.Contains(idrequest))
                    {
                        if (lstIdRequest[idrequest] == "DeleteAlexaConfigurationFileOnServer")
                        {
                            bDeleteOperation = false;
                            if (bLoadingPopupEnabled)
                            {
                                bLoadingPopupEnabled = false;
                                // PopAllPopupAsync removes every popup on the stack, not only the
                                // loading one.
                                await Navigation.PopAllPopupAsync(true);
                            }

                            if (Alert == null)

                            {

                                Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true, false);

                                await Navigation.PushPopupAsync(Alert, true);

                                this.Alert = null;

                            }
                        }
                    }
                }

                // The handled request id is dropped, so a repeated reply with the same id is
                // ignored.
                if(removekey)
                {
                    if (lstIdRequest.ContainsKey(e.IDRequest.ToString()))
                    {
                        lstIdRequest.Remove(e.IDRequest.ToString());
                    }
                    
                }
                
            }

            catch (Exception _e)

            {

                // The id is dropped here as well, so a reply that failed is not handled again.
                lstIdRequest.Remove(e.IDRequest.ToString());

                // Any exception from closing the loading popup is swallowed, so the internal-error
                // alert below still opens.
                try
                {
                    if (LoadingWaitIndicatorPage != null || bLoadingPopupEnabled)
                    {
                        this.LoadingWaitIndicatorPage = null;
                        bLoadingPopupEnabled = false;
                        await Navigation.PopPopupAsync(true);
                    }
                }
                catch (Exception) { }

                // The Alert guard is released before the error alert opens.
                this.Alert = null;

                OpenAlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false);

            }

        }
    }
}
