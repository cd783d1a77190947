/*
 * Reads a Bluetooth-connected device's details and shows them on the page, with a retry loop
 * around each device query. It also looks up a device's password, address, name, icon or lamp id
 * in the current network configuration, removes a device from that configuration and saves it, and
 * shows the error popup for Bluetooth failures. TryToReadInfo and CheckConnection both need
 * App.Bluetooth.ConnectedDevice to be set, and both report failure as false rather than throwing.
 * Most methods share page fields: SelectedLamp, PrioritySName, the retry counters and flags,
 * bLoadingPopupEnabled, and the two alert popup references. The configuration lookups match
 * devices on the SName text from index 8 onward, and several of them branch on
 * SelectedLamp.Priority.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using Plugin.BLE.Abstractions.Contracts;
using ZXing.Mobile;

using System.Net.Http;
using Newtonsoft.Json;

using UXDivers.Artina.Shared;
using System.ServiceModel.Channels;

namespace Draderex
{
    public partial class ForcedResetPage : ContentPage
    {
        #region CHECK CONNESSIONI
        /// <summary>
        /// Returns true once the device's values have been read and the details area has been
        /// filled in. The gateway path also returns true, and it does so without a read. It returns
        /// false when there is no connected device, when the retries run out, when the firmware
        /// text is empty on a non-gateway device, or when any exception is thrown. Every
        /// Substring(4, 3) call needs SName to be at least 7 characters long. A shorter name
        /// throws, and the catch at the end turns that into false.
        /// </summary>
        private async Task<bool> TryToReadInfo()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // The reset runs once before the loop, not on each attempt. CheckConnection,
                    // by contrast, resets on every pass.
                    App.Bluetooth.ResetFindValues();
                    RetryFindOperationCount = 0;

                    do
                    {
                        bRetryFindOperation = false;
                        
                        // For "SPF" and "GTW" names no read is sent. bRetryFindOperation stays
                        // false, so the loop makes a single pass, and the flow then goes to the
                        // gateway branch under the firmware check.
                        if(SelectedLamp.SName.Substring(4,3)!= "SPF" && SelectedLamp.SName.Substring(4, 3) != "GTW")
                        {
                            // The second argument is true only when PrioritySName has exactly "DA
                            // " (with the trailing space) at index 4. The third argument is the
                            // catalog's default PIR value for PrioritySName.
                            var FlagReadFindCommand = await App.Bluetooth.GetDeviceFindOperation(strAddressMaster, PrioritySName.Substring(4, 3) == "DA ", App.BrandDevices.GetDefaultPirFromCatalog(PrioritySName));
                            if (FlagReadFindCommand)
                            {
                                // A successful command is not enough on its own. CheckReadValue
                                // must also accept the values read, or the attempt counts as a
                                // failure.
                                if (!CheckReadValue())
                                {
                                    bRetryFindOperation = true;
                                    RetryFindOperationCount++;

                                    // Each failed attempt waits 200 ms before the next one. With a
                                    // maximum of 3 failures allowed, the retries add up to about
                                    // 800 ms of waiting.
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
                        

                        // The counter grows only on failed attempts, so the loop gives up after
                        // FIND_ATTEMPTS_MAX + 1 failures. With a maximum of 3, the fourth failure
                        // breaks out. The counter is zeroed here and on entry, so each call
                        // starts counting from zero.
                        if (RetryFindOperationCount > FIND_ATTEMPTS_MAX)
                        {
                            RetryFindOperationCount = 0;
                            break;
                        }
                    }
                    while (bRetryFindOperation);

                    // The loop only exits with bRetryFindOperation still true through the break,
                    // which means every allowed attempt failed.
                    if (bRetryFindOperation)
                    {
                        return false;
                    }
                    else
                    {
                        // An empty firmware version means nothing usable was read, and only an
                        // "SPF" or "GTW" name can still succeed from here.
                        if(App.Bluetooth.strFwVer != "")
                        {
                            // The "MGW" path shows only brand and model. It hides the icon, type
                            // and PIR grids, and it skips the power-on and push sections.
                            if(SelectedLamp.SName.Substring(4, 3) == "MGW")
                            {
                                #region MGW

                                strFwVer = App.Bluetooth.strFwVer;
                                strMeshVer = App.Bluetooth.strMeshVer;
                                strMeshBoot = App.Bluetooth.strMeshBoot;
            
                                strBllModel = App.Bluetooth.strModel;
                                strBrand = App.Bluetooth.strBrand;
    
                                // The flag is cleared before the popup is closed, so AlertErrorBLE
                                // or a later branch will not try to pop the same loading popup
                                // again.
                                if (bLoadingPopupEnabled)
                                {
                                    bLoadingPopupEnabled = false;
                                    await Navigation.PopAllPopupAsync(true);
                                }

                                lblDetails.IsVisible = true;
                                lblDetails.Text = AppResources.txtDetails;

                                imgDetails.IsVisible = true;
                                imgDetails.Text = "\uE8B6";

                                lblBrand.IsVisible = true;
                                lblBrand.Text = App.Bluetooth.strBrand;

                                lblModel.IsVisible = true;
                                lblModel.Text = App.Bluetooth.strModel;

                                GridIcon.IsVisible = false;
                                GridType.IsVisible = false;
                                GridTitlePirSensor.IsVisible = false;
                                GridBodyPirSensor.IsVisible = false;
                                
                                // The title is upper-cased and padded with one space on each side,
                                // as all button labels on this page are.
                                lblButton.Text = " " + AppResources.titleForceReset.ToUpper() + " ";
                                lblButton.BackgroundColor = Xamarin.Forms.Color.Red;                                  
                                lblButton.IsVisible = true;
        
                                return true;
                                #endregion
                            }
                            else
                            {
                                #region STANDARD
                                strFwVer = App.Bluetooth.strFwVer;
                                strMeshVer = App.Bluetooth.strMeshVer;
                                strMeshBoot = App.Bluetooth.strMeshBoot;

                                // For "PB3" the type and model are fixed values and are not taken
                                // from the device reply.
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
                                strPowerOnLevel = App.Bluetooth.strPowerOnLevel;
                                strPushDestination = App.Bluetooth.strPushDestination;
                                strPushMode = App.Bluetooth.strPushMode;
                                strPushDestination = App.Bluetooth.strPushDestination;

                                if (bLoadingPopupEnabled)
                                {
                                    bLoadingPopupEnabled = false;
                                    await Navigation.PopAllPopupAsync(true);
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

                                // The PIR section appears only when the device reports a sensor
                                // value of exactly "1"; any other value hides both PIR grids.
                                if (App.Bluetooth.strSensor == "1")
                                {
                                    //TEMPO
                                    if(App.Bluetooth.strSensorTime!="")
                                    {
                                        // Parsing and printing again normalises the number, so
                                        // "010" becomes "10". Text that is not a number throws
                                        // here, and TryToReadInfo then returns false. An empty
                                        // value shows the fixed default of 10.
                                        lblPirSensorTime.Text = (Int32.Parse(App.Bluetooth.strSensorTime)).ToString();
                                    }
                                    else
                                    {
                                        lblPirSensorTime.Text = "10";
                                    }

                                    //MODALITA'
                                    switch (App.Bluetooth.strSensorMode)
                                    {
                                        case "0":
                                            {
                                                lblPirSensorMode.Text = AppResources.txtSensorMode_1;
                                                break;
                                            }
                                        case "1":
                                            {
                                                lblPirSensorMode.Text = AppResources.txtSensorMode_2;
                                                break;
                                            }
                                        case "2":
                                            {
                                                lblPirSensorMode.Text = AppResources.txtSensorMode_3;
                                                break;
                                            }
                                        case "3":
                                            {
                                                lblPirSensorMode.Text = AppResources.txtSensorMode_4;
                                                break;
                                            }

                                        // An unknown mode falls back to the same text as mode "1".
                                        default:
                                            {
                                                lblPirSensorMode.Text = AppResources.txtSensorMode_2;
                                                break;
                                            }
                                    }

                                    GridTitlePirSensor.IsVisible = true;
                                    GridBodyPirSensor.IsVisible = true;
                                }
                                else
                                {
                                    GridTitlePirSensor.IsVisible = false;
                                    GridBodyPirSensor.IsVisible = false;
                                }

                                // IsBusDali is cleared before the type is decoded. Only the DALI
                                // function check below, or the power-on section, sets it again.
                                IsBusDali = false;

                                if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                {
                                    // The type label is set only when the catalog has a type for
                                    // PrioritySName. Otherwise lblType keeps whatever text it had
                                    // before and is still made visible below.
                                    if (App.BrandDevices.GetTypeFromCatalog(PrioritySName) != "")
                                    {
                                        switch (App.Bluetooth.strType)
                                        {
                                            case "1":
                                                {
                                                    lblType.Text = AppResources.txtType_W;

                                                    // An empty value or a value of six spaces is
                                                    // skipped. Any other value must convert to a 16-bit
                                                    // number; text that is not a number throws, and the
                                                    // method returns false.
                                                    if (App.Bluetooth.strDaliFunction != "")
                                                    {
                                                        if (App.Bluetooth.strDaliFunction != "      ")
                                                        {
                                                            if (Convert.ToInt16(App.Bluetooth.strDaliFunction) == 1)//W Dali Broadcast
                                                            {
                                                                IsBusDali = true;
                                                                lblType.Text = AppResources.txtType_BUSDALI;

                                                                // Catalog entry 16 replaces all three icon values
                                                                // and the shown image, which switches the lamp to
                                                                // the BUS DALI icon set.
                                                                SelectedLamp.Icon = App.BrandIcons.GetIconFromCatalog(16);
                                                                IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(16);
                                                                IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(16);

                                                                imgLamp.Source = IconSelectedLamp;
                                                                // This overwrites the icon name that was set earlier
                                                                // from IconSelectedLamp, so the label shows the new
                                                                // icon.
                                                                lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(SelectedLamp.Icon);

                                                            }
                                                        }
                                                    }


                                                    break;
                                                }
                                            case "2":
                                                {
                                                    lblType.Text = AppResources.txtType_TW;
                                                    break;
                                                }
                                            case "3":
                                                {
                                                    lblType.Text = AppResources.txtType_RGB;
                                                    break;
                                                }
                                            case "4":
                                                {
                                                    lblType.Text = AppResources.txtType_RGBW;
                                                    break;
                                                }
                                        }
                                    }
                                }
                                else
                                {
                                    lblType.Text = strBllType;

                                }

                                lblType.IsVisible = true;


                                #region POWER ON LEVEL  & PUSH DESTINATION

                                // Priority 1 or 3 takes the single-device rules; every other
                                // priority takes the master rules in the else branch.
                                if (SelectedLamp.Priority == 1 || SelectedLamp.Priority == 3)
                                {
                                    #region SINGOLO
                                    if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                    {
                                        // For a PrioritySName without "DA ", the power-on level
                                        // shows from firmware 182 upward. strFwVer must be numeric
                                        // for this check, or the conversion throws and the method
                                        // returns false.
                                        if (PrioritySName.Substring(4, 3) != "DA ")
                                        {
                                            //SINGOLO
                                            IsBusDali = false;
                                            if (Convert.ToInt32(strFwVer) >= 182)
                                            {
                                                GridPowerOnLevel.IsVisible = true;
                                                lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                                lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);
                                            }
                                            else
                                            {
                                                GridPowerOnLevel.IsVisible = false;
                                            }
                                        }
                                        else
                                        {
                                            // The decision reads back the label text set during
                                            // type decoding, so it depends on the DALI function
                                            // check having run first.
                                            if (lblType.Text != AppResources.txtType_BUSDALI)
                                            {
                                                //SINGOLO
                                                IsBusDali = false;
                                                if (Convert.ToInt32(strFwVer) >= 182)
                                                {
                                                    GridPowerOnLevel.IsVisible = true;
                                                    lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                                    lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);
                                                }
                                                else
                                                {
                                                    GridPowerOnLevel.IsVisible = false;
                                                }
                                            }
                                            else
                                            {
                                                // For a single BUS DALI device the test is strictly
                                                // greater than 182. Firmware 182 therefore shows the
                                                // power-on level for other single devices but hides
                                                // it here.
                                                IsBusDali = true;
                                                if (Convert.ToInt32(strFwVer) > 182)
                                                {
                                                    GridPowerOnLevel.IsVisible = true;
                                                    lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                                    lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);
                                                }
                                                else
                                                {
                                                    GridPowerOnLevel.IsVisible = false;
                                                }
                                            }
                                        }
                                    }
                                    #endregion

                                    #region DESTINAZIONE PUSH INPUT
                                    // The push row needs two things: the device code at index 4
                                    // must not be in ListDevicesWithNoPushInput, and the firmware
                                    // must either be in ListFwVersionsCompatibleWithPush or be
                                    // above 186. For example, 187 always passes, while 186 passes
                                    // only if it is in the list.
                                    if (!ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)))
                                    {
                                        if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                        {
                                            GridPushDestination.IsVisible = true;
                                            lblTitlePushDestination.Text = AppResources.titlePush;
                                            // The row text is the converted mode, then " - ", then
                                            // the converted destination.
                                            lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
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
                                    #endregion
                                }
                                else
                                {
                                    //MASTER
                                    if (PrioritySName.Substring(4, 3) == "DA " && lblType.Text == AppResources.txtType_BUSDALI)
                                    {
                                        // In the master branch, "DA " with a BUS DALI type sets
                                        // IsBusDali. Unlike the single branch, the power-on
                                        // threshold here is 182 inclusive.
                                        IsBusDali = true;

                                        #region PUSH LEVEL
                                        //PUSH LEVEL
                                        if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                        {
                                            if (Convert.ToInt32(strFwVer) >= 182)
                                            {
                                                GridPowerOnLevel.IsVisible = true;
                                                lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                                lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);
                                            }
                                            else
                                            {
                                                GridPowerOnLevel.IsVisible = false;
                                            }
                                        }
                                        #endregion

                                        #region DESTINAZIONE PUSH INPUT
                                        // The push rules here are the same as in the single
                                        // branch: the device code must not be excluded, and the
                                        // firmware must be in the list or above 186.
                                        if (!ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)))
                                        {
                                            if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                            {
                                                GridPushDestination.IsVisible = true;
                                                lblTitlePushDestination.Text = AppResources.titlePush;
                                                lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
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
                                        #endregion
                                    }
                                    else
                                    {
                                        // Any other master device is not BUS DALI, but it uses the
                                        // same 182 and 186 firmware thresholds.
                                        IsBusDali = false;

                                        #region PUSH LEVEL
                                        //PUSH LEVEL
                                        if (SelectedLamp.SName.Substring(4, 3) != "PB3")
                                        {
                                            if (Convert.ToInt32(strFwVer) >= 182)
                                            {
                                                GridPowerOnLevel.IsVisible = true;
                                                lblTitlePowerOnLevel.Text = AppResources.titlePowerOnLevel;
                                                lblPowerOnLevel.Text = ConvertPowerOnLevelFromIntToString(strPowerOnLevel);
                                            }
                                            else
                                            {
                                                GridPowerOnLevel.IsVisible = false;
                                            }
                                        }
                                        #endregion

                                        #region DESTINAZIONE PUSH INPUT
                                        if (!ListDevicesWithNoPushInput.Contains(SelectedLamp.SName.Substring(4, 3)))
                                        {
                                            if (ListFwVersionsCompatibleWithPush.Contains(Convert.ToInt32(strFwVer)) || Convert.ToInt32(strFwVer) > 186)
                                            {
                                                GridPushDestination.IsVisible = true;
                                                lblTitlePushDestination.Text = AppResources.titlePush;
                                                lblPushDestination.Text = ConvertModeValueToString(strPushMode) + " - " + ConvertPushDestinationFromIntToString(strPushDestination);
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

                                        #endregion
                                    }
                                }
                                #endregion POWER ON LEVEL

                                //PER IL PULSANTE CAMBIA SNAME
                                if (SelectedLamp.Priority == 4)
                                {
                                    btnChangeSName.Text = " " + AppResources.txtChangeSName.ToUpper() + " ";
                                    btnChangeSName.BackgroundColor = Xamarin.Forms.Color.MediumOrchid;
                                    btnChangeSName.IsVisible = true;
                                }

                                // The force reset button is shown on every successful standard
                                // path.
                                lblButton.Text = " " + AppResources.titleForceReset.ToUpper() + " ";
                                lblButton.BackgroundColor = Xamarin.Forms.Color.Red;
                                lblButton.IsVisible = true;

                                return true;
                                #endregion
                            }
                            
                        }
                        else
                        {
                            // This branch runs only after the read was skipped for "SPF" or "GTW".
                            // The details come from fixed text and the catalog, not from the
                            // device.
                            if (SelectedLamp.SName.Substring(4, 3) == "SPF" || SelectedLamp.SName.Substring(4, 3) == "GTW")
                            {
                                #region GATEWAY

                                // The firmware strings are cleared so that the page fields do not
                                // keep values from an earlier device.
                                strFwVer = "";
                                strMeshVer = "";
                                strMeshBoot = "";

                                strBllModel = "Gateway";

                                // The type is looked up by SelectedLamp.SName, unlike the standard
                                // path, which uses PrioritySName.
                                strBllType = App.BrandDevices.GetTypeFromCatalog(SelectedLamp.SName);

                                strBrand = "EVDARIA";

                                lblDetails.IsVisible = true;
                                lblDetails.Text = AppResources.txtDetails;

                                imgDetails.IsVisible = true;
                                imgDetails.Text = "\uE8B6";

                                lblBrand.IsVisible = true;
                                lblBrand.Text = strBrand;

                                lblModel.IsVisible = true;
                                lblModel.Text = strBllModel ;

                                lblType.IsVisible = true;
                                lblType.Text = strBllType;

                                lblIcon.IsVisible = true;
                                lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(SelectedLamp.Icon);

                                // On this path btnChangeSName also shows the force reset title.
                                btnChangeSName.Text = " " + AppResources.titleForceReset.ToUpper() + " ";
                                btnChangeSName.BackgroundColor = Xamarin.Forms.Color.MediumOrchid;
                                btnChangeSName.IsVisible = true;

                                lblButton.Text = " " + AppResources.titleForceReset.ToUpper() + " ";
                                lblButton.BackgroundColor = Xamarin.Forms.Color.Red;
                                lblButton.IsVisible = true;

                                // Here the loading popup closes after the labels are updated. The
                                // MGW and standard paths close it before updating.
                                if (bLoadingPopupEnabled)
                                {
                                    bLoadingPopupEnabled = false;
                                    await Navigation.PopAllPopupAsync(true);
                                }
                                return true;
                                #endregion
                            }
                            // The firmware is empty and the name is neither "SPF" nor "GTW", so
                            // there is nothing to show.
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as a short SName or a number that will not parse, ends in
                // false with no message. Fields and labels already set before the exception keep
                // their new values.
                return false;
            }
        }

        /// <summary>
        /// Returns true when a check-connection command succeeds and ResultCheckConnection accepts
        /// the reply, within CHECKRESET_ATTEMPTS_MAX + 1 failed attempts. It returns false when
        /// there is no connected device, when the retries run out, or when an exception is thrown.
        /// </summary>
        private async Task<bool> CheckConnection()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    RetryCheckResetCount = 0;
                    do
                    {
                        // The values are reset on every attempt, so each ResultCheckConnection
                        // call judges only the reply to its own command.
                        App.Bluetooth.ResetFindValues();
                        bRetryCheckReset = false;

                        // Both a failed command and a rejected reply count as one failed attempt,
                        // and each is followed by a 200 ms pause.
                        if (await App.Bluetooth.GetDeviceCheckConnection())
                        {
                            if (!ResultCheckConnection())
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

                        // As in TryToReadInfo, the counter counts only failures. With a maximum of
                        // 3, the fourth failure ends the loop.
                        if (RetryCheckResetCount > CHECKRESET_ATTEMPTS_MAX)
                        {
                            RetryCheckResetCount = 0;
                            break;
                        }
                    }
                    while (bRetryCheckReset);

                    // The flag is still true only when the loop ended through the break.
                    if (bRetryCheckReset)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }




        /// <summary>
        /// Reports whether any adapter-connected device has the same name as SName from index 8 on,
        /// so the first eight characters are ignored. For example, two names that differ only in
        /// their first eight characters still match.
        /// </summary>
        private bool IsAlreadyConnected(string SName)
        {
            try
            {
                // If a device name is null or shorter than 8 characters, Substring throws and the
                // catch returns false, ending the scan.
                foreach (IDevice d in (App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices))
                {
                    if (d.Name.Substring(8) == SName.Substring(8))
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
        #endregion

        /// <summary>
        /// Returns the hardware password of the first configured driver whose SName matches from
        /// index 8 on. Priority 1 and a name with no match both return the same fixed string. This
        /// method has no try block, so a name shorter than 8 characters throws to the caller.
        /// </summary>
        private string FindPwdDevice(string SName)
        {
            if(SelectedLamp.Priority == 1)
            {
                return "0000000000";
            }

            foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (LampDriverDetails l in d.ListLampDrivers)
                {
                    if (SName.Substring(8) == l.BllSName.Substring(8))
                    {
                        return l.BllHwPassword;
                    }
                }
            }
            return "0000000000";
        }


        /// <summary>
        /// Works like FindPwdDevice but returns the driver's BllAddress. Priority 1 and a name with
        /// no match both return a fixed four-character string.
        /// </summary>
        private string FindAddrDevice(string SName)
        {
            if (SelectedLamp.Priority == 1)
            {
                return "0000";
            }

            foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                foreach (LampDriverDetails l in d.ListLampDrivers)
                {
                    if (SName.Substring(8) == l.BllSName.Substring(8))
                    {
                        return l.BllAddress;
                    }
                }
            }

            return "0000";
        }

        /// <summary>
        /// Returns the IdLamp of the first lamp whose first driver matches SName from index 8 on,
        /// ignoring case. Only ListLampDrivers[0] is compared, so a match on a later driver is not
        /// found. A lamp with no drivers throws inside the loop, and the catch then returns the
        /// empty result.
        /// </summary>
        private string GetIdLampFromSName(string SName)
        {
            try
            {
                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (SName.Substring(8).ToUpper() == d.ListLampDrivers[0].BllSName.Substring(8).ToUpper())
                    {
                        return d.IdLamp;
                    }
                }
            }
            catch (Exception)
            {

            }
            return "";
        }

        /// <summary>
        /// Returns the LampName of the lamp that owns the first driver matching SName from index 8
        /// on. With AlwaysCheckList true the Priority 1 shortcut is skipped and the list is always
        /// searched; both branches search the same way. Any exception returns an empty name.
        /// </summary>
        private string FindNameDevice(string SName, bool AlwaysCheckList = false)
        {
            try
            {
                if (!AlwaysCheckList)
                {
                    if (SelectedLamp.Priority == 1)
                    {
                        return "";
                    }

                    foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails l in d.ListLampDrivers)
                        {
                            if (SName.Substring(8) == l.BllSName.Substring(8))
                            {
                                return d.LampName;
                            }
                        }
                    }
                    return "";
                }
                else
                {
                    foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails l in d.ListLampDrivers)
                        {
                            if (SName.Substring(8) == l.BllSName.Substring(8))
                            {
                                return d.LampName;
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
        /// Works like FindNameDevice without the flag: it returns the owning lamp's Icon value,
        /// with an empty result for Priority 1, for no match, or for any exception.
        /// </summary>
        private string FindIconDevice(string SName)
        {
            try
            {
                if (SelectedLamp.Priority == 1)
                {
                    return "";
                }

                foreach (LampDetails d in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails l in d.ListLampDrivers)
                    {
                        if (SName.Substring(8) == l.BllSName.Substring(8))
                        {
                            return d.Icon;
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

        //SE E' IN CONNESSIONE IN RETE PROSSIMIWA ELIMINO DA LISTA IN LOCALE E DA CLOUD
        private async Task<bool> DeleteLampFromConfig(string SName)
        {
            // Removes the device from the current configuration, regenerates the configuration
            // string, saves it, and then runs the cloud and network-list steps. It returns false
            // if any of these steps throws. A removal that matches nothing still saves and returns
            // true.
            try
            {
                //PER LA BRIDGIA SE TOLGO IL BUSDALI TOLGO ANCHE LA BRIDGIA
                if (SName.Substring(4, 3) == "DA ")
                {
                    // For a "DA " name, every lamp sharing the found IdLamp is removed. The loop
                    // runs backwards so that RemoveAt does not shift entries the loop has yet to
                    // visit.
                    string IDLamp = GetIdLampFromSName(SName);

                    for (int lstCount = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count - 1; lstCount >= 0; lstCount--)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[lstCount].IdLamp == IDLamp)
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(lstCount);
                        }
                    }
                }
                else
                {
                    // Other names must match the full SName, ignoring case, not only the text from
                    // index 8. In each lamp only the first matching driver is removed, and a lamp
                    // left with no drivers is removed as well.
                    for (int iCounterLamp = 0; iCounterLamp < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; iCounterLamp++)
                    {
                        for (int iCounterDriver = 0; iCounterDriver < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[iCounterLamp].ListLampDrivers.Count; iCounterDriver++)
                        {
                            if (SName.ToUpper() == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[iCounterLamp].ListLampDrivers[iCounterDriver].BllSName.ToUpper())
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[iCounterLamp].ListLampDrivers.RemoveAt(iCounterDriver);
                                if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[iCounterLamp].ListLampDrivers.Count == 0)
                                {
                                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(iCounterLamp);
                                    break;
                                }
                                break;
                            }
                        }
                    }
                }

                // The configuration string is rebuilt before it is saved, so the compressed file
                // written for IDNetwork matches the list after the removal.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                //Check if remote access need to upload
                if (App.CurrentUser.CloudEnabled)
                {
                    // The cloud refresh check runs only when the current user has cloud access
                    // enabled.
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }

                //Salvo lista reti
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes the loading popup, hides both action buttons, disconnects if a device is still
        /// connected, counts the error, and shows at most one error popup. During a reset operation
        /// it shows the forced popup, which offers only a retry. Otherwise it shows a choice popup
        /// with retry and cancel. Errors thrown inside are swallowed.
        /// </summary>
        public async Task AlertErrorBLE(bool biOSFatalError = false)
        {
            try
            {
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }
                // The buttons are hidden before the popup appears, so the user cannot start
                // another action on a device that is being disconnected.
                lblButton.IsVisible = false;
                btnChangeSName.IsVisible = false;

                if (App.Bluetooth.ConnectedDevice != null)
                {
                    await TryToDisconnect();
                }

                // CountBllError is increased on every call, even when no new popup is shown.
                CountBllError++;

                if (bResetOperation)
                {
                    // A popup is created only when neither reference is set. This method never
                    // clears them, so later calls while either one is still set show no new popup.
                    if (AlertChoose == null && AlertForced == null)
                    {
                        // The forced popup adds the serious-error text between the two error
                        // lines, with each part separated by CRLF.
                        AlertForced = new AlertForcedPopup(AppResources.txtError_000, String.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtSeriousError + "\r\n" + AppResources.txtError_014), AppResources.txtRetry);
                        await Navigation.PushPopupAsync(AlertForced, true);                      
                    }
                }
                else
                {
                    if (AlertChoose == null && AlertForced == null)
                    {
                        AlertChoose = new AlertChoosePopup(AppResources.txtError_000, String.Format(AppResources.txtError_003 + "\r\n" + AppResources.txtError_014), AppResources.txtRetry, AppResources.txtCancel.ToUpper());               
                        await Navigation.PushPopupAsync(AlertChoose, true);                               
                    }
                }
            }
            catch (Exception ex)
            {
                
            }
        }
    }
}
