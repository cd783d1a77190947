/*
 * Sends white, tunable-white (TW) and direct/indirect white commands through App.Bluetooth, either
 * to the selected lamp (when CurrentGroup is null) or to the current group, and writes the sent
 * values back onto the control's driver. Slider values are multiplied by ten before sending, and
 * TW commands split the brightness into two channel values plus a temperature value. A lamp whose
 * first driver is named "BLL DALI" gets text commands built from GetAddressBllDaliInterface and
 * GetDaliLinearTableValue instead of CmdWriteColor. The other members cover catalog icon lookup, a
 * connection check, the error view and saving the scheduler slot; every method swallows its
 * exceptions.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using Xamarin.Forms.Internals;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        #region CONTROL MANAGER
        /// <summary>
        /// The dimmer value is scaled by ten, so a slider at 45 is sent as 450. On a group, the RGB
        /// arguments come from the ManageExceptionGroup_* fields for a DALI group or an "AME" first
        /// control, and are zero otherwise. The white value sent is then stored in
        /// ManageExceptionGroup_White.
        /// </summary>
        private async void SendWhiteCommand(BaseControl cntrl)
        {
            try
            {
                if (CurrentGroup == null)//lampada
                {
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);

                    // The name check is case-insensitive and reads only the lamp's first driver.
                    if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"),true);
                    }
                    else
                    {
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, cntrl.CurrentDriver.BllWhiteValue, 0, 0, 0, false, true);
                    }
                }
                else
                {
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);

                    if (CurrentGroup.HasGroupDaliDriver)
                    {
                        // If the first displayed control's name is shorter than three characters,
                        // Substring throws in the next test, and the empty catch skips both the
                        // send and the ManageExceptionGroup_White update.
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, this.ManageExceptionGroup_Red, this.ManageExceptionGroup_Green, this.ManageExceptionGroup_Blue, false, true,true);
                    }
                    else if(CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
                    {
                        //mandiamo comando dali icon e dali
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, this.ManageExceptionGroup_Red, this.ManageExceptionGroup_Green, this.ManageExceptionGroup_Blue, false, true, true);
                    }
                    else
                    {
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, 0, 0, 0, false, true,true);
                    }

                    ManageExceptionGroup_White = cntrl.CurrentDriver.BllWhiteValue;
                }
            }
            catch { }
        }

        /// <summary>
        /// Nothing is sent and the driver values are left untouched when DimmerValue ends up 0.
        /// That happens when the truncated slider is 0 and DimmerValueBeforeSwitchOff is -1.
        /// </summary>
        private async Task SendTWCommand(TWControl cntrl)
        {
            try
            {
                int ch1 = 1;
                int ch2 = -1;
                float DimmerValue = 0;
                float c = 0;

                if ((int)cntrl.valuedimmer != 0)
                {
                    // c'è un controllo valido di dimmerazione
                    DimmerValue = (int)cntrl.valuedimmer;
                }
                else if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                {
                    // non hanno movimentato il controllo della dimmerazione cercano solo il cambio W/T
                    DimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                }

                if (CurrentGroup == null)//lampada
                {
                    if(DimmerValue != 0)
                    {
                        // ch1 and ch2 split the brightness by the TW proportion, then rescale it
                        // to 0..255 with integer division. For example, valueTw 30 and DimmerValue
                        // 80 give ch1 24 and ch2 56, then c 204, then ch1 61 and ch2 142.
                        ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                        ch2 = (int)(DimmerValue - ch1);
                        c = (float)DimmerValue * (float)255 / 100;
                        ch1 = ch1 * (int)c / (int)DimmerValue;
                        ch2 = ch2 * (int)c / (int)DimmerValue;

                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {
                            // DaliTemporaryValueDimmer and DaliTemporaryValueTw cache the last
                            // values sent, so only the part that changed is sent again. The 200 ms
                            // pause separates the dimmer command from a following temperature
                            // command.
                            if(DaliTemporaryValueDimmer != DimmerValue)
                            {
                                DaliTemporaryValueDimmer = DimmerValue;
                                // The dimmer is looked up at ten times its value, the same scale
                                // SendWhiteCommand uses.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(DimmerValue * 10)).ToString("D3"),true);
                                await Task.Delay(200);
                            }

                            if(DaliTemporaryValueTw != cntrl.valueTw)
                            {
                                DaliTemporaryValueTw = cntrl.valueTw;
                                // The temperature goes out as a four-digit field, so TW 30 becomes
                                // "0700".
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + GetValueTwTemperatureColor((int)cntrl.valueTw).ToString("D4"),true);
                            }                                
                        }
                        else
                        {                            
                            // Arguments are intensity (DimmerValue × 10), the two split channels
                            // and the temperature value. The two boolean flags are the reverse of
                            // the ones in the white path.
                            App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, false);
                        }
                    }
                }
                else//gruppo
                {
                    // One group command is sent per entry in LstCommandType, with the entry
                    // lowercased as the channel letter. There is a 600 ms pause after each send
                    // when more than one type is listed.
                    foreach (var type in cntrl.CurrentDriver.LstCommandType)
                    {
                        if (DimmerValue != 0)
                        {
                            ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                            ch2 = (int)(DimmerValue - ch1);
                            c = (float)DimmerValue * (float)255 / 100;
                            ch1 = ch1 * (int)c / (int)DimmerValue;
                            ch2 = ch2 * (int)c / (int)DimmerValue;

                            if (this.CurrentGroup.HasGroupDaliDriver)
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, type.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true,false);                                
                            }
                            else
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, type.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true,false);
                            }

                            if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                                await Task.Delay(600);
                        }
                    }
                }

                // The sent values are stored on the driver, with RedValue and GreenValue holding
                // the two split channels and BlueValue holding the temperature value.
                if((int)DimmerValue != 0)
                {
                    cntrl.CurrentDriver.WhiteValue = GetValueTwIntensity((int)DimmerValue);
                    cntrl.CurrentDriver.RedValue = ch1;
                    cntrl.CurrentDriver.GreenValue = ch2;
                    cntrl.CurrentDriver.BlueValue = GetValueTwTemperatureColor((int)cntrl.valueTw);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Multiplies by ten to match the scale of the white commands, so 80 becomes 800.
        /// </summary>
        private int GetValueTwIntensity(int DimmerValue)
        {
            try
            {
                return DimmerValue * 10;
            }
            catch (Exception) { return 0; }
        }

        /// <summary>
        /// The scale is inverted: TW 0 gives 1000, TW 30 gives 700 and TW 100 gives 0.
        /// </summary>
        private int GetValueTwTemperatureColor(int TwValue)
        {
            try
            {
                return 1000 - TwValue * 10;
            }
            catch (Exception) { return 0; }
        }

        /// <summary>
        /// The control has two independent outputs, each with its own driver and change flag. Only
        /// one is sent per call, and direct takes priority over indirect. Its flag is cleared
        /// afterwards, so a later call can send the indirect change.
        /// </summary>
        private void SendWWCommand(WWControl cntrl)
        {
            try
            {
                if (CurrentGroup == null)//lampada
                {
                    if (cntrl.ischangedDirect)
                    {
                        int w = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, w, 0, 0, 0, false, true);
                        cntrl.ischangedDirect = false;                        
                        cntrl.CurrentDriver.BllWhiteValue = w;
                    }
                    else if (cntrl.ischangedIndirect)
                    {
                        int w = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriverIndirect.BllAddress, w, 0, 0, 0, false, true);
                        cntrl.ischangedIndirect = false;                        
                        cntrl.CurrentDriverIndirect.BllWhiteValue = w;
                    }
                }
                else//gruppo
                {
                    if (cntrl.ischangedDirect)
                    {
                        int w = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        // Group commands use channel "b" for the direct output and "c" for the
                        // indirect one, while the plain white path uses "a".
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "b", w, 0, 0, 0, false, true,true);
                        cntrl.CurrentDriver.BllWhiteValue = w;
                        cntrl.ischangedDirect = false;
                    }
                    else if (cntrl.ischangedIndirect)
                    {
                        int w = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "c", w, 0, 0, 0, false, true, true);
                        cntrl.ischangedIndirect = false;
                        cntrl.CurrentDriverIndirect.BllWhiteValue = w;
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns column 1 of the last row whose key in column 0 is not greater than ControlValue.
        /// With keys 0, 10 and 20, a value of 15 passes rows 0 and 1, stops at row 2 and returns
        /// row 1's value.
        /// </summary>
        private int GetDaliLinearTableValue(int ControlValue)
        {
            try
            {
                // Length counts every cell of the two-column table, so Length/2 is the row count.
                // Every row is compared. Column 0 must be ascending.
                for (int i = 0; i < this.DaliLinearTable.Length/2; i++)//0..159
                {
                    if (ControlValue == this.DaliLinearTable[i, 0])
                    {
                        return this.DaliLinearTable[i, 1];
                    }
                    else if (ControlValue < this.DaliLinearTable[i, 0])
                    {
                        // A value below the first key makes i - 1 equal -1. The index then throws,
                        // the catch swallows it, and the method returns -1.
                        return this.DaliLinearTable[i-1, 1];
                    }

                }

                // A value above every entry falls back to the last row.
                return this.DaliLinearTable[(this.DaliLinearTable.Length/2)-1, 1];
            }
            catch (Exception) { }

            // -1 is reached only after an exception. Formatted with "D3", it becomes "-001" in the
            // DALI command string.
            return -1;
        }

        /// <summary>
        /// With any device connected, a group always counts as connected. A single lamp counts only
        /// when the connected device's name matches, case-insensitively, the name of the first
        /// driver returned for its DALI interface.
        /// </summary>
        private bool IsDaliInterfaceAlreadyConnected()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    if (this.CurrentGroup != null)
                    {
                        return true;
                    }
                    else
                    {
                        if (App.Bluetooth.ConnectedDevice.Name.ToUpper() == GetDriverBllDaliInterface(SelectedLamp.IdLamp)[0].BllSName.ToUpper())
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception) { return false; }
        }

        private string GetIconFromCatalog(string SName)
        {
            try
            {
                //scorro il catalogo dei device
                foreach (var Device in App.BrandDevices.ListDevices)
                {
                    // This is a prefix match: the catalog suffix is compared with the same-length
                    // start of SName, and the first match wins. A name shorter than some suffix
                    // throws, which ends the whole search with the default icon even if a later
                    // entry would match.
                    if (Device.SuffixSName == SName.Substring(0, Device.SuffixSName.Length))
                    {
                        return Device.Icon;
                    }
                }

                return "suspension.png";
            }
            catch (Exception) { return "suspension.png"; }
        }

        private string GetBllAddress(ControlDriver CurrentController)
        {
            try
            {
                return "";
            }
            catch (Exception) { return ""; }
        }

        /// <summary>
        /// An empty-group error shows txtError_016 and hides the refresh button. Any other BLE
        /// error shows txtError_003 and shows the refresh button. In both cases the drawing canvas
        /// and the switch are hidden, the spinner stops and the back button appears.
        /// </summary>
        public void AlertErrorBLE(bool IsErrorEmptyGroup = false)
        {
            try
            {
                if (IsErrorEmptyGroup)
                {
                    this.lblMsgError.Text = AppResources.txtError_016;
                    this.btnRefresh.IsVisible = false;
                }
                else
                {
                    this.lblMsgError.Text = AppResources.txtError_003;
                    this.btnRefresh.IsVisible = true;
                }
                
                this.lblMsgError.IsVisible = true;
                this.WaitIndicator.IsRunning = false;
                this.canvasView.IsVisible = false;
                this.btnBack.IsVisible = true;
                this.btnSwitch.IsVisible = false;

            }
            catch (Exception) { }
        }
        #endregion

        #region BUTTON MANAGER

        // CLICK SUGLI SCENE SELETTORI
        private async void btnConfirmScene_Clicked(object sender, EventArgs e)
        {
            try
            {
                // devo passare un solo colore non serve scendere a 7 ch
                App.NewSlotScheduler.Effect = AppResources.txtTitleDimmer;
                // Divides the stored white value by ten, reversing the scaling in
                // SendWhiteCommand, and pads the result to three digits, so 450 becomes "045". A
                // negative value makes Convert.ToUInt16 throw, and then the modal page is not
                // closed.
                App.NewSlotScheduler.EffectValue = (Convert.ToUInt16(this.SelectedLamp.ListLampDrivers[0].BllWhiteValue) / 10).ToString("D3");                
                await Navigation.PopModalAsync();
            }
            catch (Exception) { }
        }
        #endregion
    }
}
