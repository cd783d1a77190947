using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Sends the colour of an RGB/RGBW control, as SendTWCommand does for TW: the picked colour
        /// and white channel scaled by the dimmer (the level remembered before switch-off when the
        /// dimmer reads 0; nothing is sent when there is none). No colour picked and white 0 sends
        /// the dimmer level on all four channels, as in LampsControl. The driver keeps the values
        /// sent.
        /// </summary>
        private async Task SendRGBCommand(RGBControl cntrl)
        {
            try
            {
                int DimmerValue = (int)cntrl.valuedimmer;
                if (DimmerValue == 0)
                {
                    DimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                }
                if (DimmerValue <= 0)
                {
                    return;
                }

                int CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue;
                if (cntrl.whitechannel == 0 && cntrl.currentcolor.Red == 0 && cntrl.currentcolor.Green == 0 && cntrl.currentcolor.Blue == 0)
                {
                    CalculatedWhite = CalculatedRed = CalculatedGreen = CalculatedBlue = 255 * DimmerValue / 100;
                }
                else
                {
                    CalculatedWhite = (cntrl.whitechannel * DimmerValue) / 100;
                    CalculatedRed = (cntrl.currentcolor.Red * DimmerValue) / 100;
                    CalculatedGreen = (cntrl.currentcolor.Green * DimmerValue) / 100;
                    CalculatedBlue = (cntrl.currentcolor.Blue * DimmerValue) / 100;
                }

                if (CurrentGroup == null)
                {
                    App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, strBllAddress, isGroup, false, false);
                }
                else
                {
                    foreach (string strCommand in cntrl.CurrentDriver.LstCommandType)
                    {
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, strCommand.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                        if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                        {
                            await Task.Delay(600);
                        }
                    }
                }

                cntrl.CurrentDriver.WhiteValue = CalculatedWhite;
                cntrl.CurrentDriver.RedValue = CalculatedRed;
                cntrl.CurrentDriver.GreenValue = CalculatedGreen;
                cntrl.CurrentDriver.BlueValue = CalculatedBlue;
            }
            catch (Exception)
            {
            }
        }
    }
}
