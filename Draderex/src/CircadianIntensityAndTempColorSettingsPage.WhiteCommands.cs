/*
 * Sends tunable-white brightness and colour-temperature commands over Bluetooth to either the
 * selected lamp or the current group, and holds the helpers those commands use. SendTWCommand
 * works out a dimmer level, splits it into two channels scaled to 0–255, and then picks a
 * transport. A DALI lamp gets two text commands, other lamps get CmdWriteColor, and a group gets
 * one CmdWriteGroupColor per command type. After sending, it saves the values on the driver so
 * they can be reused when the light is switched back on. The loading popup methods share the
 * Loading field so that only one popup is pushed at a time.
 */
using SkiaSharp;
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Does nothing when the resulting dimmer level is 0. As a trace, valuedimmer 50 and
        /// valueTw 40 give CH1 = 40*50/100 = 20 and CH2 = 50-20 = 30. DimmerValueAdd = 127.5, used
        /// as 127. CH1 then becomes 20*127/50 = 50 and CH2 becomes 30*127/50 = 76, so the two
        /// channels add up to no more than the scaled level. Every exception is swallowed, so a
        /// failed send leaves the stored driver values unchanged.
        /// </summary>
        private async Task SendTWCommand(TWControl cntrl, string strBllAddress, bool isGroup = false)
        {
            try
            {
                int CH1 = 1, CH2 = -1;
                float DimmerValue = 0, DimmerValueAdd = 0;


                // Salvo in caso di spegnimento del driver la corretta valore da usare quando verrà riacceso.

                if ((int)cntrl.valuedimmer != 0)
                {
                    DimmerValue = (int)cntrl.valuedimmer;
                }
                else
                {
                    // -1 means no level was saved before switch-off, so DimmerValue stays 0 and
                    // neither the single nor the group path sends anything.
                    if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        DimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                    }
                }

                // With no group selected, the command goes to the single lamp.
                if (CurrentGroup == null)
                {
                    // SINGOLA!
                    if (DimmerValue != 0)
                    {
                        CH1 = ((int)cntrl.valueTw * (int)DimmerValue) / 100;
                        CH2 = (int)(DimmerValue - CH1);

                        // Se il dimmer vale 50 allora posso dare solo 128 come valore massimo!!!
                        DimmerValueAdd = ((DimmerValue * 255) / 100);
                        CH1 = ((CH1 * (int)DimmerValueAdd) / (int)DimmerValue);
                        CH2 = ((CH2 * (int)DimmerValueAdd) / (int)DimmerValue);

                        // Whether to use DALI is decided by the name of the first driver of
                        // SelectedLamp, compared without regard to case.
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {
                            // DaliTemporaryValueDimmer and DaliTemporaryValueTw keep the last
                            // values sent, so an unchanged intensity or temperature is not sent
                            // again. The 200 ms pause separates the intensity command from the
                            // temperature command that may follow.
                            if (DaliTemporaryValueDimmer != DimmerValue)
                            {
                                DaliTemporaryValueDimmer = DimmerValue;

                                // The level is multiplied by 10 before the table lookup, so 50 is
                                // looked up as 500, and the result is padded to three digits.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(DimmerValue * 10)).ToString("D3"), true);

                                await Task.Delay(200);
                            }

                            if (DaliTemporaryValueTw != cntrl.valueTw)
                            {
                                DaliTemporaryValueTw = cntrl.valueTw;

                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + GetValueTwTemperatureColor((int)cntrl.valueTw).ToString("D4"), true);
                            }
                        }
                        else
                        {
                            // Sends intensity (level × 10), both channels and temperature in one
                            // call that is not awaited.
                            App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, GetValueTwIntensity((int)DimmerValue), CH1, CH2, GetValueTwTemperatureColor((int)cntrl.valueTw), strBllAddress, isGroup, true, false);
                        }
                    }
                }
                else
                {
                    // GRUPPO!
                    foreach (string strCommand in cntrl.CurrentDriver.LstCommandType)
                    {
                        if (DimmerValue != 0)
                        {
                            CH1 = ((int)cntrl.valueTw * (int)DimmerValue) / 100;
                            CH2 = (int)(DimmerValue - CH1);

                            // Se il dimmer vale 50 allora posso dare solo 128 come valore massimo!!!
                            DimmerValueAdd = ((DimmerValue * 255) / 100);
                            CH1 = ((CH1 * (int)DimmerValueAdd) / (int)DimmerValue);
                            CH2 = ((CH2 * (int)DimmerValueAdd) / (int)DimmerValue);

                            if (CurrentGroup.HasGroupDaliDriver)
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, strCommand.ToLower(), GetValueTwIntensity((int)DimmerValue), CH1, CH2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);
                            }
                            else
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, strCommand.ToLower(), GetValueTwIntensity((int)DimmerValue), CH1, CH2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);
                            }

                            // Se il comando è diviso in più comandi, aspetto!
                            if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                            {
                                // The 600 ms pause applies only when the driver splits the write
                                // into more than one command type.
                                await Task.Delay(600);
                            }
                        }
                    }
                }

                // Memorizzo questi nel caso servano successivamente in caso di spegnimento/riaccensione!!!!!!
                if ((int)DimmerValue != 0)
                {
                    // These values are stored on the DALI path too, and they are stored whenever
                    // the level is nonzero, even if no command went out.
                    cntrl.CurrentDriver.WhiteValue = GetValueTwIntensity((int)DimmerValue);
                    cntrl.CurrentDriver.RedValue = CH1;
                    cntrl.CurrentDriver.GreenValue = CH2;
                    cntrl.CurrentDriver.BlueValue = GetValueTwTemperatureColor((int)cntrl.valueTw);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Creates and pushes a popup only when none is held in Loading, so repeated calls do not
        /// stack popups.
        /// </summary>
        private async Task OpenLoadingPopup(bool ShowText, string strTitle, string strMessage, bool Cancel)
        {
            try
            {
                if (Loading == null)
                {
                    Loading = new LoadingPopupPage(ShowText, strTitle, strMessage, Cancel);

                    await base.Navigation.PushPopupAsync(Loading);
                }

            }
            catch (Exception)
            {

            }
        }

        private async Task CloseLoadingPopup()
        {
            try
            {
                if (Loading != null)
                {
                    // Loading is cleared before the pop is awaited, so a later OpenLoadingPopup
                    // can push a new popup.
                    Loading = null;

                    await base.Navigation.PopPopupAsync();
                }

            }
            catch (Exception)
            {

            }
        }

        private int GetValueTwIntensity(int DimmerValue)
        {
            try
            {
                // Converts the dimmer level to device intensity, so 50 becomes 500.
                return DimmerValue * 10;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private int GetValueTwTemperatureColor(int TwValue)
        {
            try
            {
                // Reverses and scales the slider value: 0 gives 1000, 40 gives 600 and 100 gives
                // 0.
                return 1000 - (TwValue * 10);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        private void SendWWCommand(WWControl cntrl)
        {
        }

        private int GetDaliLinearTableValue(int ControlValue)
        {
            try
            {
                // Scans the first 159 rows, expecting column 0 in ascending order. An exact match
                // returns its column 1 value, and otherwise the value of the row just below
                // ControlValue is returned. A value below the first row reads row -1, which throws
                // and is caught, and that case and a value above every row both end with -1.
                for (int a = 0; a < 159; a++)
                {
                    if (ControlValue == DaliLinearTable[a, 0])
                    {
                        return DaliLinearTable[a, 1];
                    }
                    else
                    {
                        if (ControlValue < DaliLinearTable[a, 0])
                        {
                            return DaliLinearTable[a - 1, 1];
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return -1;
        }

        private bool IsDaliInterfaceAlreadyConnected()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // When a group is selected, this returns true without checking which device is
                    // connected.
                    if (CurrentGroup != null)
                    {
                        return true;
                    }

                    // Compares the connected device name, ignoring case, with the BllSName of the
                    // first DALI interface driver for the selected lamp.
                    if (App.Bluetooth.ConnectedDevice.Name.ToUpper() == GetDriverBllDaliInterface(SelectedLamp.IdLamp)[0].BllSName.ToUpper())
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

        private string GetIconFromCatalog(string SName)
        {
            try
            {
                foreach (DeviceInfo currentLamp in App.BrandDevices.ListDevices)
                {
                    // Matches SName against each catalog entry's SuffixSName used as a prefix. If
                    // SName is shorter than that prefix, Substring throws, which ends the search
                    // and returns the default icon even if a later entry would match.
                    if (currentLamp.SuffixSName == SName.Substring(0, currentLamp.SuffixSName.Length))
                    {
                        return currentLamp.Icon;
                    }
                }
                return "suspension.png";
            }
            catch (Exception)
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
            catch (Exception)
            {
                return "";
            }
        }

        public void AlertErrorBLE(bool IsErrorEmptyGroup = false)
        {
            try
            {
                // The empty-group error hides the refresh button, and the Bluetooth error shows it
                // so the user can retry.
                if (IsErrorEmptyGroup)
                {
                    lblMsgError.Text = Draderex.AppResources.txtError_016;
                    btnRefresh.IsVisible = false;
                }
                else
                {
                    lblMsgError.Text = Draderex.AppResources.txtError_003;
                    btnRefresh.IsVisible = true;
                }

                // Both errors switch the page into the same state: the message is shown, the
                // spinner is stopped, the canvas and switch are hidden, and only the back button
                // is offered.
                lblMsgError.IsVisible = true;
                WaitIndicator.IsRunning = false;
                canvasView.IsVisible = false;
                btnBack.IsVisible = true;
                btnSwitch.IsVisible = false;
            }
            catch (Exception)
            {
               
            }
        }
    }
}
