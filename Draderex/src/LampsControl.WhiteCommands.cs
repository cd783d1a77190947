/*
 * Turns dimmer and tunable-white slider values from the lamp controls into Bluetooth commands,
 * either for the one selected lamp or for the whole current group. A null CurrentGroup selects the
 * single-lamp path; otherwise group commands go to CurrentGroup.Address. Single lamps whose first
 * driver is "BLL DALI" get text commands through SendCommand, with levels looked up in
 * DaliLinearTable; other lamps use CmdWriteColor. Shared page state carries the last values:
 * DaliTemporaryValueDimmer and DaliTemporaryValueTw for DALI, and the ManageExceptionGroup fields
 * for groups. A few helpers look up catalog icons, check the DALI connection and show the
 * Bluetooth error screen.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {

        /// <summary>
        /// Sends the plain white level. The catch discards any exception, so a BllWhiteValue
        /// already stored before a failing send stays changed.
        /// </summary>
        private async void SendWhiteCommand(BaseControl cntrl)
        {

            try
            {

                //user selected a single lamp
                if (CurrentGroup == null)
                {
                    // The dimmer is scaled by ten into the driver range, e.g. 50 becomes 500.
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);

                    // Only the lamp's first driver decides the protocol, and ToUpper makes the
                    // name check ignore case.
                    if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        // The DALI text command joins the interface address, the driver address
                        // after "DCa", and a "d" level padded to three digits, e.g. level 5 is
                        // sent as "005".
                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);
                        
                    }
                    else
                    {
                           // Non-DALI lamps get the white level on the first channel and zero on
                           // the other three.
                           App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, cntrl.CurrentDriver.BllWhiteValue, 0, 0, 0, false, true);
                    }

                }
                else
                {
                    //write to the whole group
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);

                    // DALI groups and AME drivers resend the stored group red, green and blue
                    // values, so their colour channels keep their last levels; other groups have
                    // those channels set to zero.
                    if(CurrentGroup.HasGroupDaliDriver)
                    {
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, ManageExceptionGroup_Red, ManageExceptionGroup_Green, ManageExceptionGroup_Blue, false, true, true);
                    }
                    else
                    {
                        // Substring throws if the name is shorter than three characters; the catch
                        // then ends the method without sending.
                        if(CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
                        {
                            App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, ManageExceptionGroup_Red, ManageExceptionGroup_Green, ManageExceptionGroup_Blue, false, true, true);
                        }
                        else
                        {
                            App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, 0, 0, 0, false, true, true);
                        }

                    }

                    // Keeps the group white level next to the stored group colour values.
                    ManageExceptionGroup_White = cntrl.CurrentDriver.BllWhiteValue;

                }

            }
            catch
            {
            }



        }

        /// <summary>
        /// Sends tunable-white brightness and temperature. If the dimmer value works out to zero,
        /// nothing is sent and the driver values are left as they were.
        /// </summary>
        private async Task SendTWCommand(TWControl cntrl)
        {

            try
            {
                // These defaults are only overwritten inside the branches that compute the two
                // channels.
                int ch1 = 1;
                int ch2 = -1;

                float DimmerValue = 0;
                float c = 0;

                // A slider at zero falls back to the level saved before switch-off; if that is -1,
                // DimmerValue stays 0.
                if ((int)cntrl.valuedimmer != 0)
                {
                    DimmerValue = (int)cntrl.valuedimmer;
                }
                else if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                {
                    DimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                }

                //user selected a single lamp
                if (CurrentGroup == null)
                {
                    if (DimmerValue != 0)
                    {
                        // Splits the dimmer level, rescaled to 0-255, between two channels in the
                        // ratio valueTw : 100 - valueTw. Example with valueTw 30 and dimmer 80:
                        // ch1 = 24, ch2 = 56, c = 204, then ch1 = 24*204/80 = 61 and ch2 =
                        // 56*204/80 = 142. Integer truncation makes the sum 203 instead of 204.
                        ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                        ch2 = (int)(DimmerValue - ch1);
                        c = (DimmerValue * 255) / (float)100;
                        ch1 = (ch1 * (int)c) / (int)DimmerValue;
                        ch2 = (ch2 * (int)c) / (int)DimmerValue;


                        //bll to be catch only with bll dali
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {

                            // Each DALI command is sent only when its value differs from the last
                            // one sent, and the 200 ms pause keeps the level and temperature
                            // commands apart.
                            if (DaliTemporaryValueDimmer != DimmerValue)
                            {
                                DaliTemporaryValueDimmer = DimmerValue;
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(DimmerValue * 10)).ToString("D3"), true);
                                await Task.Delay(200);
                            }

                            if (DaliTemporaryValueTw != cntrl.valueTw)
                            {
                                DaliTemporaryValueTw = cntrl.valueTw;
                                // The temperature value goes out as four digits, e.g. valueTw 30
                                // gives 1000 - 300 = 700, sent as "0700".
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp)+ "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + GetValueTwTemperatureColor((int)cntrl.valueTw).ToString("D4"), true);
                            }

                        }
                        else
                        {
                            // Non-DALI lamps get intensity, both channels and the temperature
                            // value in a single write.
                            App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, false);
                        }

                    }

                }
                //write to the whole group
                else
                {


                    //we can have a template type where there is
                    // a mixture of white and ww drivers
                    //we test the presence at first then we
                    //send the command
                    foreach (string s in cntrl.CurrentDriver.LstCommandType)
                    {
                        // Each command type of the driver gets its own group write, with the type
                        // in lower case as the channel selector. The channel values are computed
                        // again in every pass and come out the same each time.
                        if (DimmerValue != 0)
                        {
                            ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                            ch2 = (int)(DimmerValue - ch1);
                            c = (DimmerValue * 255) / (float)100;
                            ch1 = (ch1 * (int)c) / (int)DimmerValue;
                            ch2 = (ch2 * (int)c) / (int)DimmerValue;

                            if (CurrentGroup.HasGroupDaliDriver)
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, s.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);
                            }
                            else
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, s.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);

                            }

                            //need time for commiting the command between the bluetooth commands for the group
                            if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                            {
                                // The pause runs after every write, the last one included, but
                                // only when there is more than one type.
                                await Task.Delay(600);
                            }
                        }
                    }

                }

                // The tunable-white state is stored in the driver's RGBW fields: White holds the
                // intensity, Red and Green hold the two channels, and Blue holds the temperature
                // value.
                if ((int)DimmerValue != 0)
                {
                    cntrl.CurrentDriver.WhiteValue = GetValueTwIntensity((int)DimmerValue);
                    cntrl.CurrentDriver.RedValue = ch1;
                    cntrl.CurrentDriver.GreenValue = ch2;
                    cntrl.CurrentDriver.BlueValue = GetValueTwTemperatureColor((int)cntrl.valueTw);
                }

            }
            catch (Exception ex)
            {

            }

        }

        /// <summary>
        /// Maps a 0-100 dimmer value to 0-1000, e.g. 80 becomes 800.
        /// </summary>
        private int GetValueTwIntensity(int DimmerValue)
        {
            try
            {
                return DimmerValue * 10;
            }
            catch (Exception ex)
            {
                return 0;
            }

        }

        /// <summary>
        /// Maps 0-100 in reverse onto 1000-0, e.g. 0 gives 1000 and 100 gives 0.
        /// </summary>
        private int GetValueTwTemperatureColor(int TwValue)
        {
            try
            {
                return 1000 - (TwValue * 10);
            }
            catch (Exception ex)
            {
                return 0;
            }

        }


        /// <summary>
        /// Sends only one channel per call. Direct is checked first, so if both flags are set, the
        /// indirect change waits for a later call. A flag is cleared only after its write.
        /// </summary>
        private void SendWWCommand(WWControl cntrl)
        {

            try
            {

                //user selected a single lamp
                if (CurrentGroup == null)
                {
                    if (cntrl.ischangedDirect == true)
                    {
                        int direct = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, direct, 0, 0, 0, false, true);
                        cntrl.ischangedDirect = false;
                        cntrl.CurrentDriver.BllWhiteValue = direct;
                    }
                    else if (cntrl.ischangedIndirect == true)
                    {

                        int indirect;
                        indirect = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriverIndirect.BllAddress, indirect, 0, 0, 0, false, true);
                        cntrl.ischangedIndirect = false;
                        cntrl.CurrentDriverIndirect.BllWhiteValue = indirect;
                        
                    }
                }
                //write to the whole group
                else
                {
                    if (cntrl.ischangedDirect == true)
                    {
                        int direct = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        // In a group, "b" selects the direct channel and "c" the indirect channel.
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "b", direct, 0, 0, 0, false, true, true);
                        cntrl.CurrentDriver.BllWhiteValue = direct;
                        cntrl.ischangedDirect = false;
                    }
                    else if (cntrl.ischangedIndirect == true)
                    {

                        int indirect;
                        indirect = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "c", indirect, 0, 0, 0, false, true, true);
                        cntrl.ischangedIndirect = false;
                        cntrl.CurrentDriverIndirect.BllWhiteValue = indirect;

                    }


                }


            }
            catch
            {
            }
        }

        /// <summary>
        /// Floor lookup in the first column, which is read as ascending. An exact match returns
        /// that row's second column; otherwise the first larger key returns the previous row's
        /// value. Rows 0-158 are scanned, so row 159 is never read.
        /// </summary>
        private int GetDaliLinearTableValue(int ControlValue)
        {

            try
            {


                for (int i = 00; i < 160 - 1; i++)
                {

                    // A value below the first key makes i - 1 equal -1; the index then throws, the
                    // catch ends the loop, and the method returns -1.
                    if (ControlValue == DaliLinearTable[i, 0])
                        return DaliLinearTable[i, 1];
                    else if (ControlValue < DaliLinearTable[i, 0])
                        return DaliLinearTable[i - 1, 1];


                }

            }
            catch (Exception ex)
            {


            }

            return -1;
        }


        /// <summary>
        /// Whenever a device is connected, a selected group counts as connected.
        /// </summary>
        private bool IsDaliInterfaceAlreadyConnected()
        {
            // check if interface was already connected
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    if (CurrentGroup != null)
                    {
                        return true;
                    }
                    else
                    {
                        // For a single lamp, the connected device name must match, ignoring case,
                        // the first driver name of the lamp's DALI interface. Any exception counts
                        // as not connected.
                        if (App.Bluetooth.ConnectedDevice.Name.ToUpper() == GetDriverBllDaliInterface(SelectedLamp.IdLamp)[0].BllSName.ToUpper())
                            return true;
                    }
                }

                return false;


            }
            catch (Exception ex)
            {
                return false;
            }

        }



        private string GetIconFromCatalog(string SName)
        {

            try
            {

                // Returns the icon of the first catalog entry, in list order, whose suffix is a
                // prefix of SName.
                foreach (DeviceInfo item in App.BrandDevices.ListDevices)
                {

                    // Substring throws when SName is shorter than the suffix, so the default icon
                    // is returned at once and the remaining entries are never checked.
                    if (item.SuffixSName == SName.Substring(0, item.SuffixSName.Length))
                    {
                        return item.Icon;
                    }


                }

                return "suspension.png";

            }
            catch (Exception ex)
            {
                return "suspension.png";
            }
        }


        private string GetBllAddress(ControlDriver CurrentController)
        {

            try
            {

                return "";
            }
            catch (Exception ex)
            {
                return "";
            }


        }

        /// <summary>
        /// The default call shows txtError_003 with a refresh button; the empty-group variant shows
        /// txtError_016 without one.
        /// </summary>
        public void AlertErrorBLE(bool IsErrorEmptyGroup = false)
        {

            try
            {

                if (IsErrorEmptyGroup == false)
                {
                    lblMsgError.Text = AppResources.txtError_003;
                    btnRefresh.IsVisible = true;
                }
                else
                {
                    lblMsgError.Text = AppResources.txtError_016;
                    btnRefresh.IsVisible = false;
                }

                // Both cases swap the lamp view for the error: the spinner stops, the canvas and
                // switch are hidden, and the back button is shown.
                lblMsgError.IsVisible = true;
                WaitIndicator.IsRunning = false;
                canvasView.IsVisible = false;
                btnBack.IsVisible = true;
                btnSwitch.IsVisible = false;


            }
            catch (Exception ex)
            {

            }

        }
    }
}
