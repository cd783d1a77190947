/*
 * Sends tunable-white and warm-white changes from the page's controls over Bluetooth, either to
 * the selected lamp or to the current group, and keeps the values cached on the drivers in step.
 * SendTWCommand turns a dimmer level and a white balance into two channel values, a 0–1000
 * intensity and a temperature value. For DALI lamps it instead sends separate text commands
 * through the DALI interface, skipping any value equal to the last one sent. SendWWCommand sends
 * whichever of the direct or indirect dimmers changed. The remaining helpers look up DALI curve
 * values, check the connected interface, pick an icon and show the Bluetooth error state, and each
 * of them catches every exception and returns a default or does nothing.
 */
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Threading.Tasks;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    /// <summary>
    /// Vista típica cuando se presiona el botón de 'Changing colors' en la vista de configuración de control de escenas manuales.
    /// </summary>
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {
        private async Task SendTWCommand(TWControl cntrl)
        {
            try
            {
                // ch1 and ch2 keep these starting values only when nothing is sent, and in that
                // case they are never stored.
                int ch1 = 1, ch2 = -1;
                float DimmerValue = 0, division;

                // The level comes from the control's own value, or else from the level saved
                // before switch-off unless that is -1; with a level of 0 no command is sent and
                // the driver's cached values stay unchanged.
                if ((int)cntrl.valuedimmer != 0)
                {
                    DimmerValue = (int)cntrl.valuedimmer;

                }
                else
                {
                    if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        DimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                }

                if (CurrentGroup == null) //Entra por lámpara.
                {
                    if (DimmerValue != 0)
                    {
                        // The level is split between the two white channels by valueTw, then both
                        // are rescaled from 0–100 to 0–255. For valueTw 40 and level 50: ch1 = 20
                        // and ch2 = 30, division = 127.5 (used as 127), so ch1 = 20*127/50 = 50
                        // and ch2 = 30*127/50 = 76, with each integer step truncated.
                        ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                        ch2 = (int)(DimmerValue - ch1);
                        division = DimmerValue * 255 / 100;
                        ch1 = ch1 * (int)division / (int)DimmerValue;
                        ch2 = ch2 * (int)division / (int)DimmerValue;

                        // Only the first driver of the selected lamp decides between the DALI text
                        // commands and the direct colour write.
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {
                            // DaliTemporaryValueDimmer and DaliTemporaryValueTw hold the last
                            // values sent, so repeated calls with an unchanged level or balance
                            // send nothing to the DALI interface.
                            if (DaliTemporaryValueDimmer != DimmerValue)
                            {
                                DaliTemporaryValueDimmer = DimmerValue;
                                // The level times 10 is mapped through the DALI table and sent
                                // padded to three digits.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(DimmerValue * 10)).ToString("D3"), true);
                                // The pause separates the level command from the temperature
                                // command that may follow it.
                                await Task.Delay(200);
                            }

                            if (DaliTemporaryValueTw != cntrl.valueTw)
                            {
                                DaliTemporaryValueTw = cntrl.valueTw;
                                // For valueTw 40 the temperature value is 1000 - 400 = 600, sent
                                // as four digits.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + GetValueTwTemperatureColor((int)cntrl.valueTw).ToString("D4"), true);
                            }

                        }
                        else
                            App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, false);
                    }
                }
                else//Entra por Grupo
                {
                    //Por cada comando dentro de la lámpara que indica la luz a controlar, se ejecuta el comando respectivo.
                    //Por lo general será sólo una.
                    foreach (string cmdType in cntrl.CurrentDriver.LstCommandType)
                    {
                        // The same channel split as on the lamp path is recomputed for each
                        // command type, giving one group write per type.
                        if (DimmerValue != 0)
                        {
                            ch1 = (int)cntrl.valueTw * (int)DimmerValue / 100;
                            ch2 = (int)(DimmerValue - ch1);
                            division = DimmerValue * 255 / 100;
                            ch1 = ch1 * (int)division / (int)DimmerValue;
                            ch2 = ch2 * (int)division / (int)DimmerValue;
                            if (CurrentGroup.HasGroupDaliDriver)
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdType.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);
                            else
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdType.ToLower(), GetValueTwIntensity((int)DimmerValue), ch1, ch2, GetValueTwTemperatureColor((int)cntrl.valueTw), true, true, false);

                            // The 600 ms wait between writes is added only when the driver lists
                            // more than one command type.
                            if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                                await Task.Delay(600);
                        }
                    }
                }
                // Caches what was sent on the driver: the two channels go in RedValue and
                // GreenValue and the temperature value in BlueValue.
                if ((int)DimmerValue != 0)
                {
                    cntrl.CurrentDriver.WhiteValue = GetValueTwIntensity((int)DimmerValue);
                    cntrl.CurrentDriver.RedValue = ch1;
                    cntrl.CurrentDriver.GreenValue = ch2;
                    cntrl.CurrentDriver.BlueValue = GetValueTwTemperatureColor((int)cntrl.valueTw);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Maps the 0–100 level onto 0–1000, so 50 gives 500.
        /// </summary>
        private int GetValueTwIntensity(int DimmerValue)
        {
            try
            {
                return (DimmerValue * 10);
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// Inverts the balance onto 0–1000: 0 gives 1000 and 100 gives 0.
        /// </summary>
        private int GetValueTwTemperatureColor(int TwValue)
        {
            try
            {
                return 1000 - (TwValue * 10);
            }
            catch (Exception)
            {
                return 0;
            }
        }


        /// <summary>
        /// Envía el comando para realizar la modificación del valor de cada uno de los sliders del control seleccionado únicamente.
        /// </summary>
        private void SendWWCommand(WWControl cntrl)
        {
            try
            {
                if (CurrentGroup == null)
                {
                    // The direct dimmer takes precedence: when both flags are set, only the direct
                    // one is sent and the indirect flag stays set for a later call.
                    if (cntrl.ischangedDirect)
                    {
                        // The level is scaled by 10 and rounded by Convert.ToInt32; clearing the
                        // flag afterwards keeps the same change from being sent twice.
                        int valueDimmer = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, valueDimmer, 0, 0, 0, false, true);
                        cntrl.ischangedDirect = false;
                        cntrl.CurrentDriver.BllWhiteValue = valueDimmer;
                    }
                    else if (cntrl.ischangedIndirect)
                    {
                        int valueDimmer = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriverIndirect.BllAddress, valueDimmer, 0, 0, 0, false, true);
                        cntrl.ischangedIndirect = false;
                        cntrl.CurrentDriverIndirect.BllWhiteValue = valueDimmer;
                    }

                }
                else
                {
                    if (cntrl.ischangedDirect)
                    {
                        int valueDimmer = Convert.ToInt32(cntrl.valuedimmerDirect * 10);
                        // In a group the direct light is addressed as command type b and the
                        // indirect one as c.
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "b", valueDimmer, 0, 0, 0, false, true, true);
                        cntrl.CurrentDriver.BllWhiteValue = valueDimmer;
                        cntrl.ischangedDirect = false;
                    }
                    else
                    {
                        if (cntrl.ischangedIndirect)
                        {
                            int valueDimmer = Convert.ToInt32(cntrl.valueDimmerIndirect * 10);
                            App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "c", valueDimmer, 0, 0, 0, false, true, true);
                            cntrl.ischangedIndirect = false;
                            cntrl.CurrentDriverIndirect.BllWhiteValue = valueDimmer;
                        }
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Scans the 159 rows for the last entry whose key in column 0 does not exceed ControlValue
        /// and returns its column 1, which only works while column 0 is ascending. A value below
        /// the first key indexes row -1, which throws and yields -1; a value above every key also
        /// yields -1.
        /// </summary>
        private int GetDaliLinearTableValue(int ControlValue)
        {
            try
            {
                int i = 0;
                int rows = 159;
                for (i = 0; i < rows; i++)
                {
                    if (ControlValue == DaliLinearTable[i, 0])
                    {
                        return DaliLinearTable[i, 1];

                    }
                    else
                    {
                        if (ControlValue < DaliLinearTable[i, 0])
                        {
                            return DaliLinearTable[i - 1, 1];
                        }
                    }
                }

            }
            catch (Exception)
            {
            }
            return -1;
        }


        /// <summary>
        /// Revisa si la interface DALI fue indicada como conectada por ble
        /// </summary>
        /// <returns></returns>
        private bool IsDaliInterfaceAlreadyConnected()
        {
            try
            {
                // With no connected device the result is false; any exception, for example from
                // the interface lookup, also gives false.
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    // For a group any connected device is accepted; for a lamp the device name
                    // must match, ignoring case, the name of the first driver of the lamp's DALI
                    // interface.
                    if (CurrentGroup != null)
                    {
                        return true;
                    }
                    else
                    {
                        if (App.Bluetooth.ConnectedDevice.Name.ToUpper() == GetDriverBllDaliInterface(SelectedLamp.IdLamp)[0].BllSName.ToUpper())
                        {
                            //La interface DALI seleccionada está conectada.
                            return true;
                        }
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
                foreach (DeviceInfo DeviceInfo in App.BrandDevices.ListDevices)
                {
                    // Matches when the catalog suffix is a prefix of SName and returns the first
                    // such icon. If SName is shorter than a suffix, Substring throws and the
                    // default icon is returned at once, so later entries are never checked.
                    if (DeviceInfo.SuffixSName == SName.Substring(0, DeviceInfo.SuffixSName.Length))
                    {
                        return DeviceInfo.Icon;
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

        /// <summary>
        /// Mensajes de error para notificar cuando no se puede conectar con el dispositivo bluetooth.
        /// </summary>
        public void AlertErrorBLE()
        {
            try
            {
                // Puts the page into its error state, leaving only the refresh and back buttons as
                // ways to continue.
                lblMsgError.Text = AppResources.txtError_003;
                lblMsgError.IsVisible = true;
                WaitIndicator.IsRunning = false;
                canvasView.IsVisible = false;
                btnRefresh.IsVisible = true;
                btnBack.IsVisible = true;
                btnSwitch.IsVisible = false;

            }
            catch (Exception)
            {
            }
        }
    }
}
