/*
 * Reads a device's identity and settings over Bluetooth and uses them to fill in the device
 * configuration page. TryToReadInfo first runs a find operation against the connected device,
 * retrying up to a limit, and skips the find for SPF and GTW names. It then copies the values read
 * from App.Bluetooth into page fields, which later branches test. The page's controls are shown,
 * hidden and labelled according to the three-letter code at offset 4 of the selected device's name
 * and to whether the device is an orphan (priority 1 or 3) or in a network. Firmware version,
 * power-on level, sensor and push settings are parsed from strings along the way, and any
 * exception makes the method return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using Xamarin.Forms;
using System.Timers;
using System.Runtime.ExceptionServices;
using UXDivers.Artina.Shared;

namespace Draderex
{
    public partial class DeviceConfigPage : ContentPage
    {
        /// <summary>
        /// Returns true when the page was filled from read data, or from fixed values for SPF/GTW
        /// names, and false when there is no connected device, the find never succeeds, no firmware
        /// version arrived for another device type, or any step throws. A false return can still
        /// leave controls already changed before a later step threw.
        /// </summary>
        private async Task<Boolean> TryToReadInfo()
        {
            try
            {
                // Cleared at the start so that every failure path leaves it false; only the MGW
                // branch below sets it back to true.
                IsMiniGw = false;

                // With no connected device the method returns false without touching the page.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // The find values and the retry counter are reset before the loop, so each
                    // call starts with a fresh count.
                    App.Bluetooth.ResetFindValues();
                    RetryFindOperationCount = 0;

                    //Check if we have to receive all characteristics
                    do
                    {
                        // Each pass starts as a success; only a failed find or a failed value
                        // check below sets the flag again.
                        bRetryFindOperation = false;

                        // SPF and GTW names skip the find operation entirely, so for them the loop
                        // runs once with the flag still false and exits.
                        if (SelectedLamp.SName.Substring(4, 3) != "SPF" && SelectedLamp.SName.Substring(4, 3) != "GTW")
                        {
                            // The find targets the address of PrioritySName rather than
                            // SelectedLamp.SName, passes true when its code is "DA " (trailing
                            // space included), and passes the catalog's default PIR setting for
                            // that name.
                            if (await App.Bluetooth.GetDeviceFindOperation(FindAddrDevice(PrioritySName), PrioritySName.Substring(4, 3) == "DA ", App.BrandDevices.GetDefaultPirFromCatalog(PrioritySName)) == true)
                            {
                                // A find that reports success but whose values fail CheckReadValue
                                // counts as a failed attempt, the same as a find that returns
                                // false.
                                if (CheckReadValue() == false)
                                {
                                    bRetryFindOperation = true;
                                    RetryFindOperationCount++;
                                    // The 200 ms pause between attempts gives the device time
                                    // before the next find request.
                                    await Task.Delay(200);
                                }
                            }
                            else
                            {
                                bRetryFindOperation = true;
                                RetryFindOperationCount++;
                                await Task.Delay(200);
                            }
                        }

                        // The limit is checked after every pass. The loop breaks once the count
                        // exceeds FIND_ATTEMPTS_MAX, so with a limit of 3 the counts run 1, 2, 3,
                        // 4 and the loop stops after the fourth failure. The counter is zeroed
                        // before the break.
                        if (RetryFindOperationCount > FIND_ATTEMPTS_MAX)
                        {
                            RetryFindOperationCount = 0;
                            break;
                        }
                    }
                    while (bRetryFindOperation == true);

                    // The flag is still true here only when the loop ended through the break after
                    // a failed pass, so exhausted retries return false.
                    if (bRetryFindOperation == true)
                        return false;

                    //Received Info
                    if (App.Bluetooth.strFwVer != "")
                    {
                        // MGW devices take their own branch, and every other device code goes to
                        // the else branch. Substring(4, 3) throws for names shorter than seven
                        // characters, and the catch turns that into a false return.
                        if (SelectedLamp.SName.Substring(4, 3) == "MGW")
                        {
                            // An orphan MGW has no network addressing to show, so the DHCP
                            // address, update button and SSID rows are hidden.
                            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                            { //ORPHAN

                                Grid_DhcpIpAddress.IsVisible = false;
                                btnUpdateIPAddress.IsVisible = false;
                                Grid_SSID.IsVisible = false;
                            }
                            else
                            {

                                // Network details are shown only when the stored DHCP address is
                                // set and is not one of the listed placeholder values. A null lamp
                                // or address field here throws, and the catch turns that into
                                // false.
                                if (GetLampByName(SelectedLamp.SName).DCHPIpAddress != null && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "192.168.3.200" && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "" && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "0.0.0.0")
                                {

                                    // ShowDataGridMiniGw receives the inverse of this check, false
                                    // when a Wi-Fi network is configured and true when none is.
                                    bool bHasWiFiAssociated = CheckIfMgwHasWiFiConfigured(SelectedLamp.SName);

                                    if (bHasWiFiAssociated == true)
                                    {
                                        ShowDataGridMiniGw(false);
                                    }
                                    else
                                    {
                                        ShowDataGridMiniGw(true);
                                    }

                                    Grid_SSID.IsVisible = true;
                                    lblTitleSSID.Text = AppResources.txtWiFiSsid;

                                    // Only iOS adjusts the SSID font. A name longer than 20
                                    // characters, such as one of 21 characters, gets size 12, and
                                    // up to 20 characters gets 16. Other platforms keep their
                                    // current size.
                                    if (Device.RuntimePlatform == Device.iOS)
                                    {
                                        if (GetLampByName(SelectedLamp.SName).SSID.Length > 20)
                                        {
                                            lblSSID.FontSize = 12;
                                        }
                                        else
                                        {
                                            lblSSID.FontSize = 16;
                                        }
                                    }

                                    // The SSID, DHCP address and ZeroTier address all come from
                                    // the stored lamp record found by name, not from the Bluetooth
                                    // read.
                                    lblSSID.Text = GetLampByName(SelectedLamp.SName).SSID;

                                    Grid_DhcpIpAddress.IsVisible = true;
                                    lblTitleDhcpIpAddress.Text = AppResources.titleDhcpIpAddress;
                                    lblDhcpIpAddress.Text = GetLampByName(SelectedLamp.SName).DCHPIpAddress;

                                    Grid_ZeroTierIpAddress.IsVisible = true;
                                    lblTitleZeroTierIpAddress.Text = AppResources.titleZeroTierIpAddress;
                                    lblZeroTierIpAddress.Text = GetLampByName(SelectedLamp.SName).ZeroTierIpAddress;

                                    btnUpdateIPAddress.Text = AppResources.txtUpdateIpAddress;
                                    btnUpdateIPAddress.IsVisible = true;
                                }
                                else
                                {
                                    // With an unusable address only the update button is hidden,
                                    // and the SSID and address grids keep whatever visibility they
                                    // already had.
                                    btnUpdateIPAddress.IsVisible = false;
                                }
                            }



                            // Marks the page as showing a mini gateway, which stays false for
                            // every other path through this method.
                            IsMiniGw = true;

                            // Page-level copies of the values just read. The later firmware
                            // comparisons use these copies, not App.Bluetooth.
                            strFwVer = App.Bluetooth.strFwVer;
                            strMeshVer = App.Bluetooth.strMeshVer;
                            strMeshBoot = App.Bluetooth.strMeshBoot;
                            strBllModel = App.Bluetooth.strModel;
                            strBrand = App.Bluetooth.strBrand;

                            // The flag is cleared before the await, so the loading popup is
                            // dismissed once even if this code is reached again while the pop is
                            // still running.
                            if (bLoadingPopupEnabled == true)
                            {
                                bLoadingPopupEnabled = false;
                                await Navigation.PopAllPopupAsync();
                            }

                            lblDetails.IsVisible = true;
                            lblDetails.Text = AppResources.txtDetails;
                            imgDetails.IsVisible = true;
                            // A fixed glyph string shown as the details marker. The same value is
                            // set in each branch that fills the details area.
                            imgDetails.Text = "\uE8B6";
                            lblBrand.IsVisible = true;
                            lblBrand.Text = App.Bluetooth.strBrand;
                            lblModel.IsVisible = true;
                            lblModel.Text = App.Bluetooth.strModel;
                            lblIcon.IsVisible = true;
                            lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                            // A mini gateway shows no type title, icon title or PIR sensor
                            // section, so those controls are hidden whatever state an earlier read
                            // left.
                            lblTitleType.IsVisible = false;
                            lblTitleIcon.IsVisible = false;
                            GridTitlePirSensor.IsVisible = false;
                            GridBodyPirSensor.IsVisible = false;

                            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                            {//ORPHAN
                                // The add button appears only when a network name is known, so
                                // with a null name the orphan gateway gets no button.
                                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                                {
                                    lblButton.Text = " " + AppResources.txtMessageAddGateway.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                    lblButton.BackgroundColor = Color.FromHex("#2AB200");
                                    lblButton.IsVisible = true;
                                }
                            }
                            else
                            { //IN NETWORK
                                // In a network, the red button offers removal, and the
                                // configuration button is always shown and enabled for MGW.
                                lblButton.Text = " " + AppResources.txtMessageLessGateway.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                lblButton.BackgroundColor = Color.Red;
                                lblButton.IsVisible = true;
                                btnConfigDali.IsVisible = true;
                                btnConfigDali.IsEnabled = true;

                                // This check also rejects one extra listed address that the
                                // earlier visibility check accepts. An address passing here labels
                                // the button as reconfiguring Wi-Fi, and anything else labels it
                                // as configuring the gateway connection.
                                if (GetLampByName(SelectedLamp.SName).DCHPIpAddress != null && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "" && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "0.0.0.0" && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "192.168.3.200" && GetLampByName(SelectedLamp.SName).DCHPIpAddress != "192.168.5.1")
                                {
                                    btnConfigDali.Text = AppResources.txtReconfigureWiFi;
                                }
                                else
                                {
                                    btnConfigDali.Text = AppResources.txtConfigureGatewayConnection;
                                }
                            }



                        }
                        else
                        {
                            strFwVer = App.Bluetooth.strFwVer;
                            strMeshVer = App.Bluetooth.strMeshVer;
                            strMeshBoot = App.Bluetooth.strMeshBoot;

                            // PB3 devices get a fixed switch type and model instead of the type
                            // and model reported over Bluetooth, and the model label and type
                            // label below reuse these values.
                            if (SelectedLamp.SName.Substring(4, 3) == "PB3")
                            {
                                strBllType = AppResources.txtType_Switch;
                                strBllModel = "SWITCH 3P";
                            }
                            else
                            {
                                strBllType = App.Bluetooth.strType;
                                strBllModel = App.Bluetooth.strModel;
                            }
                            strBrand = App.Bluetooth.strBrand;
                            // Power-on level and push settings are copied here so that the
                            // power-on and push sections below can test the page fields.
                            strPowerOnLevel = App.Bluetooth.strPowerOnLevel;
                            strPushDestination = App.Bluetooth.strPushDestination;
                            strPushMode = App.Bluetooth.strPushMode;
                            strPushDestination = App.Bluetooth.strPushDestination;

                            if (bLoadingPopupEnabled == true)
                            {
                                bLoadingPopupEnabled = false;
                                await Navigation.PopAllPopupAsync();
                            }

                            lblDetails.IsVisible = true;
                            lblDetails.Text = AppResources.txtDetails;
                            imgDetails.IsVisible = true;
                            imgDetails.Text = "\uE8B6";
                            lblBrand.IsVisible = true;
                            lblBrand.Text = App.Bluetooth.strBrand;
                            lblModel.IsVisible = true;
                            if (SelectedLamp.SName.Substring(4, 3) == "PB3")
                            {
                                lblModel.Text = strBllModel;
                            }
                            else
                            {
                                lblModel.Text = App.Bluetooth.strModel;
                            }
                            lblIcon.IsVisible = true;
                            lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                            // The PIR section is shown only when the sensor flag reads exactly
                            // "1", and any other value hides both PIR grids.
                            if (App.Bluetooth.strSensor == "1")
                            {
                                if (App.Bluetooth.strSensorTime != "")
                                {
                                    // Parsing and reprinting normalises the time, so "030" is
                                    // shown as "30". A non-numeric value throws, and the catch
                                    // makes the method return false.
                                    lblPirSensorTime.Text = int.Parse(App.Bluetooth.strSensorTime).ToString();
                                }
                                else
                                {
                                    // An empty sensor time is shown as 10.
                                    lblPirSensorTime.Text = "10";
                                }

                                // Modes "0" to "3" map to the four sensor-mode texts in order. Any
                                // other value, including empty, falls back to the same text as
                                // "1".
                                switch (App.Bluetooth.strSensorMode)
                                {
                                    case "0":
                                        lblPirSensorMode.Text = AppResources.txtSensorMode_1;
                                        break;
                                    case "1":
                                        lblPirSensorMode.Text = AppResources.txtSensorMode_2;
                                        break;
                                    case "2":
                                        lblPirSensorMode.Text = AppResources.txtSensorMode_3;
                                        break;
                                    case "3":
                                        lblPirSensorMode.Text = AppResources.txtSensorMode_4;
                                        break;
                                    default:
                                        lblPirSensorMode.Text = AppResources.txtSensorMode_2;
                                        break;
                                }                                

                                GridTitlePirSensor.IsVisible = true;
                                GridBodyPirSensor.IsVisible = true;

                                // The light-sensor menu check runs only for devices that report a
                                // PIR sensor.
                                CheckDisplayedLightSensorMenu();
                            }
                            else
                            {
                                GridTitlePirSensor.IsVisible = false;
                                GridBodyPirSensor.IsVisible = false;
                            }

                            // Bus-DALI status is reset before the type is worked out, so only the
                            // branches below can set it.
                            IsBusDali = false;
                            if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                            {
                                // The type label is set from the Bluetooth type only when the
                                // catalog has a type for PrioritySName. Otherwise, and for type
                                // values outside "1" to "4", the label keeps its previous text.
                                if (App.BrandDevices.GetTypeFromCatalog(PrioritySName) != "")
                                {
                                    switch (App.Bluetooth.strType)
                                    {
                                        case "1":
                                            lblType.Text = AppResources.txtType_W;

                                            // A type-1 device becomes bus DALI when its DALI
                                            // function is neither empty nor six spaces and
                                            // converts to 1, for example "1" or "01". A
                                            // non-numeric value throws.
                                            if (App.Bluetooth.strDaliFunction != "" && App.Bluetooth.strDaliFunction != "      " && Convert.ToInt16(App.Bluetooth.strDaliFunction) == 1)
                                            {
                                                IsBusDali = true;
                                                lblType.Text = AppResources.txtType_BUSDALI;
                                                // A bus-DALI device is given catalog icon entry 16
                                                // for its list, dashboard and page images, and icon
                                                // choice is turned off so the user cannot replace
                                                // it.
                                                SelectedLamp.Icon = App.BrandIcons.GetIconFromCatalog(16);
                                                IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(16);
                                                IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(16);
                                                imgLamp.Source = IconSelectedLamp;
                                                lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(SelectedLamp.Icon);

                                                imgIcon.IsVisible = false;
                                                boxIcon.IsEnabled = false;
                                            }

                                            break;
                                        case "2":
                                            lblType.Text = AppResources.txtType_TW;
                                            break;
                                        case "3":
                                            lblType.Text = AppResources.txtType_RGB;
                                            break;
                                        case "4":
                                            lblType.Text = AppResources.txtType_RGBW;
                                            break;
                                    }
                                }
                            }
                            else
                            {
                                lblType.Text = strBllType;
                            }
                            lblType.IsVisible = true;

                            // The orphan branch chooses between add buttons and sets up the
                            // power-on and push rows for a device not yet in the network.
                            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3) //ORPHAN
                            {
                                // For non-PB3 orphans the type marker is shown when the name is
                                // missing from the catalog, or when the catalog type is neither
                                // the plain W type nor empty. PB3 never shows it.
                                if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                {
                                    if (App.BrandDevices.IsSnameInCatalog(SelectedLamp.SName) == false)
                                    {
                                        imgType.IsVisible = true;
                                    }
                                    else
                                    {
                                        if (App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName) != AppResources.txtType_W && App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName) != "")
                                            imgType.IsVisible = true;
                                        else
                                            imgType.IsVisible = false;
                                    }
                                }
                                else
                                    imgType.IsVisible = false;

                                // With no network name, none of the add button, its colour or the
                                // icon-choice state is changed.
                                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                                {
                                    // SP1 and SN1 get the add-sensor text, GWD gets the
                                    // add-gateway text, and every other code gets the add-lamp
                                    // text.
                                    if (SelectedLamp.SName.Substring(4, 3) == "SP1" || SelectedLamp.SName.Substring(4, 3) == "SN1")
                                    {
                                        lblButton.Text = " " + AppResources.txtMessageAddSensor.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                    }
                                    else if (SelectedLamp.SName.Substring(4, 3) == "GWD")
                                    {
                                        lblButton.Text = " " + AppResources.txtMessageAddGateway.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                    }
                                    else
                                    {
                                        lblButton.Text = " " + AppResources.txtMessageAddLamp.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                    }

                                    lblButton.BackgroundColor = Color.FromHex("#2AB200");
                                    lblButton.IsVisible = true;

                                    // The icon choice is left alone for bus-DALI devices, which
                                    // were locked to their fixed icon above. Other devices follow
                                    // the catalog's choose-icon flag for PrioritySName.
                                    if (lblType.Text != AppResources.txtType_BUSDALI)
                                    {
                                        if (App.BrandDevices.GetChooseIconFromCatalog(PrioritySName))
                                        {
                                            imgIcon.IsVisible = true;
                                            boxIcon.IsEnabled = true;
                                        }
                                        else
                                        {
                                            imgIcon.IsVisible = false;
                                            boxIcon.IsEnabled = false;
                                        }
                                    }
                                }

                                if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                {
                                    // Non-DA devices and DA devices not labelled bus DALI both
                                    // show the power-on row from firmware 182 upward. A DA
                                    // bus-DALI device needs firmware strictly above 182, so at
                                    // exactly 182 the row is hidden only in that case.
                                    if (PrioritySName.Substring(4, 3) != "DA ")
                                    {
                                        IsBusDali = false;

                                        // The firmware string is known to be non-empty at this
                                        // point, but a non-numeric value makes Convert.ToInt32
                                        // throw, and the catch returns false.
                                        if (Convert.ToInt32(strFwVer) >= 182)
                                        {
                                            GridPowerOnLevel.IsVisible = true;
                                            lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                            lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);

                                            // The empty check keeps Convert.ToInt32 from throwing
                                            // on "". A level between 1 and 1000, for example
                                            // "500", becomes the first option as its own converted
                                            // text. A level of "0" or above 1000 uses the first
                                            // generic option text followed by
                                            // strPowerOnLevelDimmer and a percent sign.
                                            if (strPowerOnLevel != "")
                                            {
                                                if (Convert.ToInt32(strPowerOnLevel) != 0 && Convert.ToInt32(strPowerOnLevel) < 1001)
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { ConvertPowerOnLevelFromIntToString(strPowerOnLevel), AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                                else
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                            }
                                            else
                                            {
                                                PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                            }
                                        }
                                        else
                                        {
                                            GridPowerOnLevel.IsVisible = false;
                                        }
                                    }
                                    else if (lblType.Text != AppResources.txtType_BUSDALI)
                                    {
                                        IsBusDali = false;

                                        if (Convert.ToInt32(strFwVer) >= 182)
                                        {
                                            GridPowerOnLevel.IsVisible = true;
                                            lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                            lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);

                                            if (strPowerOnLevel != "")
                                            {
                                                if (Convert.ToInt32(strPowerOnLevel) != 0 && Convert.ToInt32(strPowerOnLevel) < 1001)
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { ConvertPowerOnLevelFromIntToString(strPowerOnLevel), AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                                else
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                            }
                                            else
                                            {
                                                PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                            }
                                        }
                                        else
                                        {
                                            GridPowerOnLevel.IsVisible = false;
                                        }
                                    }
                                    else
                                    {
                                        IsBusDali = true;

                                        if (Convert.ToInt32(strFwVer) > 182)
                                        {
                                            GridPowerOnLevel.IsVisible = true;
                                            lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                            lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);

                                            if (strPowerOnLevel != "")
                                            {
                                                if (Convert.ToInt32(strPowerOnLevel) != 0 && Convert.ToInt32(strPowerOnLevel) < 1001)
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { ConvertPowerOnLevelFromIntToString(strPowerOnLevel), AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                                else
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                            }
                                            else
                                            {
                                                PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                            }
                                        }
                                        else
                                        {
                                            GridPowerOnLevel.IsVisible = false;
                                        }
                                    }
                                }


                                // The push row is offered only for codes not in
                                // ListDevicesWithNoPushInput. Firmware must also be in
                                // ListFwVersionsCompatibleWithPush or above 186, so 187 always
                                // qualifies while 186 qualifies only if listed.
                                if (ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)) == false)
                                {
                                    if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                    {
                                        GridPushDestination.IsVisible = true;
                                        lblTitlePushDestination.Text = AppResources.titlePush;
                                        // The row summarises the push setting as its mode text and
                                        // destination text joined by " - ".
                                        lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
                                 
                                        // The push menu always offers the same two entries, mode
                                        // and destination.
                                        PushOptionsList = new List<String> { AppResources.txtPushMode, AppResources.txtPushDestination };

                                    }
                                    else
                                    {
                                        GridPushDestination.IsVisible = false;
                                    }

                                }
                                else
                                {
                                    GridPushDestination.IsVisible = false;
                                }

                            }
                            else
                            {//IN NETWORK

                                // A network device that is both DA by PrioritySName and labelled
                                // bus DALI gets the DALI configuration button, and its icon stays
                                // locked.
                                if (PrioritySName.Substring(4, 3) == "DA " && lblType.Text == AppResources.txtType_BUSDALI)
                                {

                                    IsBusDali = true;
                                    btnConfigDali.Text = " " + AppResources.txtConfigDali.ToUpper() + " ";
                                    btnConfigDali.IsVisible = true;

                                    imgIcon.IsVisible = false;
                                    boxIcon.IsEnabled = false;

                                    if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                    {
                                        if (Convert.ToInt32(strFwVer) >= 182)
                                        {
                                            GridPowerOnLevel.IsVisible = true;
                                            lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                            lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);

                                            if (strPowerOnLevel != "")
                                            {
                                                if (Convert.ToInt32(strPowerOnLevel) != 0 && Convert.ToInt32(strPowerOnLevel) < 1001)
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { ConvertPowerOnLevelFromIntToString(strPowerOnLevel), AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                                else
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                            }
                                            else
                                            {
                                                PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                            }
                                        }
                                        else
                                        {
                                            GridPowerOnLevel.IsVisible = false;
                                        }
                                    }

                                    // The push rule here is the same as in the orphan branch,
                                    // based on the code list and the firmware version.
                                    if (ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)) == false)
                                    {
                                        if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                        {
                                            GridPushDestination.IsVisible = true;
                                            lblTitlePushDestination.Text = AppResources.titlePush;
                                            lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
                                     
                                            PushOptionsList = new List<String> { AppResources.txtPushMode, AppResources.txtPushDestination };

                                        }
                                        else
                                        {
                                            GridPushDestination.IsVisible = false;
                                        }

                                    }
                                    else
                                    {
                                        GridPushDestination.IsVisible = false;
                                    }
                                }
                                else
                                {
                                    // Every other in-network device is treated as not bus DALI and
                                    // gets the same power-on and push rules as above.
                                    IsBusDali = false;

                                    // Icon choice is enabled here without checking the catalog's
                                    // choose-icon flag, unlike in the orphan branch.
                                    if (SelectedLamp.SName.Substring(4, 3) != "PB3" && SelectedLamp.SName.Substring(4, 3) != "MGW")
                                    {
                                        imgIcon.IsVisible = true;
                                        boxIcon.IsEnabled = true;
                                    }

                                    if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                    {
                                        if (Convert.ToInt32(strFwVer) >= 182)
                                        {
                                            GridPowerOnLevel.IsVisible = true;
                                            lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                            lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);

                                            if (strPowerOnLevel != "")
                                            {
                                                if (Convert.ToInt32(strPowerOnLevel) != 0 && Convert.ToInt32(strPowerOnLevel) < 1001)
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { ConvertPowerOnLevelFromIntToString(strPowerOnLevel), AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                                else
                                                {
                                                    PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                                }
                                            }
                                            else
                                            {
                                                PowerOnLevelOptionsList = new List<String> { AppResources.txtPowerOnLevelOpt1 + strPowerOnLevelDimmer + "%", AppResources.txtPowerOnLevelOpt2, AppResources.txtPowerOnLevelOpt3 };
                                            }
                                        }
                                        else
                                        {
                                            GridPowerOnLevel.IsVisible = false;
                                        }
                                    }

                                    if (ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)) == false)
                                    {
                                        if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                        {
                                            GridPushDestination.IsVisible = true;
                                            lblTitlePushDestination.Text = AppResources.titlePush;
                                            lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
                                     
                                            PushOptionsList = new List<String> { AppResources.txtPushMode, AppResources.txtPushDestination };
                                        }
                                        else
                                        {
                                            GridPushDestination.IsVisible = false;
                                        }

                                    }
                                    else
                                    {
                                        GridPushDestination.IsVisible = false;
                                    }
                                }

                                //Button
                                if (SelectedLamp.SName.Substring(4, 3) == "SP1" || SelectedLamp.SName.Substring(4, 3) == "SN1")
                                {
                                    lblButton.Text = " " + AppResources.txtMessageLessSensor.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                }
                                else if (SelectedLamp.SName.Substring(4, 3) == "GWD")
                                {
                                    lblButton.Text = " " + AppResources.txtMessageLessGateway.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                }
                                else
                                {
                                    lblButton.Text = " " + AppResources.txtMessageLessLamp.ToUpper() + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                }

                                lblButton.BackgroundColor = Color.Red;
                                lblButton.IsVisible = true;
                            }
                        }

                        // Reached by both the MGW and the other-device branches once the page is
                        // filled.
                        return true;
                    }
                    else
                    {
                        // With no firmware version read, only SPF and GTW names succeed. They
                        // never ran the find, so they are shown with fixed values.
                        if (SelectedLamp.SName.Substring(4, 3) == "SPF" || SelectedLamp.SName.Substring(4, 3) == "GTW")
                        {
                            // The version fields are blanked, so later code that reads them sees
                            // empty strings rather than values from an earlier device.
                            strFwVer = "";
                            strMeshVer = "";
                            strMeshBoot = "";

                            strBllModel = "Gateway";
                            strBllType = App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName);

                            // A fixed brand string is shown for these devices instead of a value
                            // read from the device.
                            strBrand = "Norvane";

                            lblDetails.IsVisible = true;
                            lblDetails.Text = AppResources.txtDetails;
                            imgDetails.IsVisible = true;
                            imgDetails.Text = "\uE8B6";
                            lblBrand.IsVisible = true;
                            lblBrand.Text = strBrand;
                            lblModel.IsVisible = true;
                            lblModel.Text = strBllModel;
                            lblType.IsVisible = true;
                            lblType.Text = strBllType;
                            lblIcon.IsVisible = true;
                            // The icon name comes from SelectedLamp.Icon here, whereas the other
                            // branches use IconSelectedLamp.
                            lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(SelectedLamp.Icon);


                            // Orphans get the green add-gateway button only when a network name is
                            // known, with icon choice following the catalog flag. In-network
                            // devices get the red removal button.
                            if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                            {//ORPHAN
                                if (App.CurrentConfiguration.AppBllNetworkDetails.NwkName != null)
                                {
                                    lblButton.Text = " " + AppResources.txtMessageAddGateway + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                    lblButton.BackgroundColor = Color.FromHex("#2AB200");
                                    lblButton.IsVisible = true;

                                    if (App.BrandDevices.GetChooseIconFromCatalog(PrioritySName))
                                    {
                                        imgIcon.IsVisible = true;
                                        boxIcon.IsEnabled = true;
                                    }
                                    else
                                    {
                                        imgIcon.IsVisible = false;
                                        boxIcon.IsEnabled = false;
                                    }
                                }
                            }
                            else
                            {
                                lblButton.Text = " " + AppResources.txtMessageLessGateway + " " + App.CurrentConfiguration.AppBllNetworkDetails.NwkName + "  ";
                                lblButton.BackgroundColor = Color.Red;
                                lblButton.IsVisible = true;
                            }


                            // The loading popup is dismissed only after the labels are filled, as
                            // in the other success branches.
                            if (bLoadingPopupEnabled == true)
                            {
                                bLoadingPopupEnabled = false;
                                await Navigation.PopAllPopupAsync();
                            }


                            return true;
                        }


                        // Any other device that returned no firmware version is reported as a
                        // failed read, and the page is left unchanged from this point.
                        return false;
                    }
                }
                else
                {
                    // Reached when no device is connected.
                    return false;
                }
            }
            catch (Exception)
            {
                // Every exception inside the method, such as a short name, a non-numeric firmware
                // or level string, or a missing lamp record, becomes a false return.
                return false;
            }
        }
    }
}
