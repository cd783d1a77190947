/*
 * Handles the taps on this page's buttons, sends lamp commands over Bluetooth and keeps the
 * in-memory driver values and the drawn controls in step with what was sent. Each scene button
 * sends commands for the current group, the whole unit or a single driver, depending on
 * CurrentGroup and on how many drivers SelectedLamp has. It then updates the ListLampDrivers
 * entries and calls RefreshControlDisplayed, which flags the custom controls to reload and redraws
 * canvasView. The text of lblScene_4 serves as the on/off state shared by the scene buttons. Every
 * handler catches and drops its own exceptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfCalendar.XForms;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        /// <summary>
        /// Marks every custom control so it reloads its dimmer and position on the next draw, then
        /// redraws the canvas. IsOff also forces the lamp-off state on W, RGB and TW controls.
        /// UpdateOnlyDimmer keeps the RGB and TW colour state, because only a full refresh clears
        /// rgbInitialized or TWInitialized. Controls of any other ControlDriver type are left
        /// untouched.
        /// </summary>
        private void RefreshControlDisplayed(bool IsOff = false, bool UpdateOnlyDimmer = false)
        {
            try
            {
                // A null or empty list skips the loop, but the canvas is still invalidated below.
                if (lstCustomControls != null)
                {
                    if (lstCustomControls.Count() > 0)
                    {
                        foreach (var control in lstCustomControls)
                        {
                            ControlDriver typecntrl = control.controltype;
                            switch (typecntrl)
                            {
                                // W controls have no colour state, so UpdateOnlyDimmer makes no
                                // difference for them.
                                case ControlDriver.W:
                                    (control as BaseControl).LoadDimmerOnStart = true;
                                    (control as BaseControl).LastWLocation.X = (control as BaseControl).LastWLocation.Y = 0;

                                    // When IsOff is false, IsLampOn keeps its current value; it is
                                    // never set back to true here.
                                    if (IsOff)
                                    {
                                        (control as BaseControl).IsLampOn = false;
                                    }
                                    break;

                                // Each case casts the control to the concrete class that matches
                                // its controltype, so the type reported by controltype must agree
                                // with the object's real class.
                                case ControlDriver.RGB:
                                    // A dimmer-only refresh, as used by the scene 4 toggle, keeps
                                    // the RGB wheel as it was; a full refresh also resets
                                    // rgbInitialized so the colour is rebuilt from the driver
                                    // values.
                                    if (UpdateOnlyDimmer)
                                    {
                                        (control as BaseControl).LoadDimmerOnStart = true;
                                        (control as BaseControl).LastWLocation.X = (control as BaseControl).LastWLocation.Y = 0;
                                    }
                                    else
                                    {
                                        (control as BaseControl).LoadDimmerOnStart = true;
                                        (control as BaseControl).LastWLocation.X = (control as BaseControl).LastWLocation.Y = 0;

                                        (control as RGBControl).rgbInitialized = false;
                                    }
                                    if (IsOff)
                                    {
                                        (control as BaseControl).IsLampOn = false;
                                    }
                                    break;

                                case ControlDriver.TW:
                                    // Same split as the RGB case. A full refresh also sets the
                                    // TWControl's own LoadDimmerOnStart and resets TWInitialized.
                                    if (UpdateOnlyDimmer)
                                    {
                                        (control as BaseControl).LoadDimmerOnStart = true;
                                        (control as BaseControl).LastWLocation.X = (control as BaseControl).LastWLocation.Y = 0;
                                    }
                                    else
                                    {
                                        (control as BaseControl).LoadDimmerOnStart = (control as TWControl).LoadDimmerOnStart = true;
                                        (control as BaseControl).LastWLocation.X = (control as BaseControl).LastWLocation.Y = 0;

                                        (control as TWControl).TWInitialized = false;
                                    }
                                    if (IsOff)
                                    {
                                        (control as BaseControl).IsLampOn = false;
                                    }
                                    break;
                            }
                        }
                    }
                }

                // Runs after the loop so the controls redraw with the flags just set.
                canvasView.InvalidateSurface();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Every location change event from a control calls StartTimer again; this handler does
        /// nothing else.
        /// </summary>
        void Cntrl_LocationChanged(object sender, EventArgs e)
        {
            StartTimer();
        }

        /// <summary>
        /// Moves to the next driver and the next custom control, then rebuilds the page through
        /// InitApplication. It returns a Task, so a caller can await the whole animation and
        /// switch.
        /// </summary>
        async Task btnSwitch_Clicked()
        {
            try
            {
                // Button pulse: scale up to 1.3 in 50 ms, hold for 100 ms, scale back in 50 ms.
                // The other buttons on this page use the same pulse.
                await btnSwitch.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnSwitch.ScaleTo(1, 50, Easing.Linear);

                bool applyScaleeffect = false;

                // The canvas shrink-and-grow effect runs only when the lamp has at least one
                // driver.
                if (SelectedLamp.ListLampDrivers != null)
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                    {
                        ControlDriver dt = ControlDriver.Unknow;
                        dt = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                        // WWIndirect and WWDirect drivers advance the index by two, so the driver
                        // after each one is skipped as well. Example with drivers [WWDirect,
                        // WWIndirect, RGB]: index 0 moves to 2. From 2 (RGB) it moves to 3, which
                        // is past the last index, so it wraps to 0.
                        if (dt == ControlDriver.WWIndirect || dt == ControlDriver.WWDirect)
                        {
                            currentdriver = currentdriver + 2;
                        }
                        else
                        {
                            currentdriver = currentdriver + 1;
                        }

                        if (currentdriver > (SelectedLamp.ListLampDrivers.Count - 1))
                        {
                            currentdriver = 0;
                        }

                        applyScaleeffect = true;
                        // The canvas shrinks almost to nothing before InitApplication swaps the
                        // content, and grows back after it.
                        await canvasView.ScaleTo(0.01, 200, Easing.Linear);
                    }
                }

                // curcntrlindex advances and wraps on its own, apart from currentdriver. With an
                // empty lstCustomControls, Count - 1 is -1, so the index always resets to 0.
                curcntrlindex = curcntrlindex + 1;

                if (curcntrlindex > (lstCustomControls.Count - 1))
                {
                    curcntrlindex = 0;
                }

                InitApplication();

                // Only the path that shrank the canvas restores its scale, after a redraw.
                if (applyScaleeffect)
                {
                    canvasView.InvalidateSurface();
                    await canvasView.ScaleTo(1, 200, Easing.Linear);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Creates the shared App.Bluetooth instance on first use and starts a scan only when BLE
        /// reports it is on. As an async void method, callers cannot await the scan, and any
        /// failure is dropped.
        /// </summary>
        async void InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }

                if (App.Bluetooth.IsBleStateOn)
                {
                    await App.Bluetooth.StartScanForDevices(false);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Rebuilds the page through InitApplication only while no scan is running, so a refresh
        /// never starts during a scan.
        /// </summary>
        async void btnRefresh_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnRefresh.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRefresh.ScaleTo(1, 50, Easing.Linear);

                // Reads App.Bluetooth.Adapter directly. If Bluetooth has not been set up yet, the
                // resulting exception is caught and the tap does nothing.
                if (App.Bluetooth.Adapter.IsScanning == false)
                {
                    InitApplication();
                }
            }
            catch (Exception ex)
            {
            }

        }

        /// <summary>
        /// Closes this page with PopModalAsync, which matches the page having been pushed modally.
        /// The pulse finishes before the page closes.
        /// </summary>
        async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnBack.ScaleTo(1, 50, Easing.Linear);
                // Any navigation failure is swallowed by the catch below.
                await this.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Recalls static scene 1 on the hardware, then copies the stored scene values into the
        /// local driver list and redraws. Commands go out only while the canvas is visible and a
        /// device is connected. The local update further down runs in every case.
        /// </summary>
        async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene ssc = null;

                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_1.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_1.ScaleTo(1, 50, Easing.Linear);

                    // Recalling a scene puts the lamp on, so the scene 4 label returns to its OFF
                    // text. The next scene 4 tap then takes its switch-off path.
                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    // Command target: a group address when CurrentGroup is set. Otherwise the unit
                    // id of the first driver when there are several drivers, or the single
                    // driver's own address. With no group and no drivers, nothing is sent.
                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS001");   // Go control of unit to Static scene 1   
                            // The 500 ms pause separates the two commands so they are sent one
                            // after another, not back to back.
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000");
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            // Drivers whose short name is BLL DALI, compared without case, get one
                            // recall command built from the lamp's DALI interface address and
                            // GetDaliRecallStaticSceneValue(1). No second command follows.
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(1));
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS001");   // Go control of single driver to Static scene 1   
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000");
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS001");   // Go control of group to Static scene 1   
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000");
                    }
                }

                // Stored scene values are applied per driver only when no group is selected; a
                // group selection goes to the else branch below.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int I = 0; I < SelectedLamp.ListLampDrivers.Count; I++)
                    {
                        // The scene is looked up by the button's label text and the driver index.
                        // A null result leaves that driver's values unchanged.
                        ssc = GetCurrentStaticScene(lblScene_1.Text, I);

                        if (ssc != null)
                        {
                            // The firmware version, device type and model are read from the first
                            // driver only, and the same result decides the path for every driver
                            // in the loop. int.Parse reads the version string as decimal digits.
                            int nfw = int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion);

                            if ((nfw >= 0x70) || (nfw == 0x65) || (nfw == 0x66) || (nfw == 0x67) || (nfw == 0x68))
                            {
                                // On these firmware versions with a TW device type, red and green
                                // are scaled but blue and white are copied as stored, without
                                // scaling. continue then skips the general assignment below.
                                if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) ||
                                   ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                                {
                                    SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                                    // -1 in DimmerValueBeforeSwitchOff clears any value saved by a
                                    // scene 4 switch-off.
                                    SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                                    SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                                    SelectedLamp.ListLampDrivers[I].BlueValue = ssc.BllBlueSceneValue;
                                    SelectedLamp.ListLampDrivers[I].WhiteValue = ssc.BllWhiteSceneValue;
                                    SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                                    continue;
                                }
                            }

                            SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                            SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                            // Scene values are scaled by 255/1000 with integer division. Example:
                            // a stored 500 gives 500 * 255 / 1000 = 127; 1000 gives 255.
                            // BllWhiteValue keeps the unscaled value.
                            SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BlueValue = (ssc.BllBlueSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].WhiteValue = (ssc.BllWhiteSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                        }
                    }

                    RefreshControlDisplayed(false);
                }
                else
                {
                    // With a group selected, a single driver is set to full values (0xff for each
                    // colour and 1000 unscaled white). With several drivers, or none, the values
                    // are left as they are and only a redraw happens.
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    RefreshControlDisplayed(false);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same flow as scene 1 for static scene 2: send recall commands when connected, reset the
        /// scene 4 label, then apply stored values locally.
        /// </summary>
        async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene ssc = null;

                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_2.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_2.ScaleTo(1, 50, Easing.Linear);

                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS002");   // Go control of unit to Static scene 2  
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000");
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            // The DALI path sends one command with
                            // GetDaliRecallStaticSceneValue(2) as the scene argument.
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(2));
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS002");   // Go control of single driver to Static scene 2   
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000");
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS002"); // Go control of group to Static scene 2  
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000");
                    }

                }


                // The local update runs even if no command was sent, for example while
                // disconnected.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int I = 0; I < SelectedLamp.ListLampDrivers.Count; I++)
                    {
                        // The lookup key is lblScene_2.Text, so the values applied follow the
                        // scene name shown on this button.
                        ssc = GetCurrentStaticScene(lblScene_2.Text, I);

                        if (ssc != null)
                        {
                            int nfw = int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion);

                            // As with scene 1, the first driver's firmware version and type decide
                            // which assignment every driver gets.
                            if ((nfw >= 0x70) || (nfw == 0x65) || (nfw == 0x66) || (nfw == 0x67) || (nfw == 0x68))
                            {
                                if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) ||
                                   ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                                {
                                    SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                                    SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                                    SelectedLamp.ListLampDrivers[I].BlueValue = ssc.BllBlueSceneValue;
                                    SelectedLamp.ListLampDrivers[I].WhiteValue = ssc.BllWhiteSceneValue;
                                    SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                                    continue;
                                }
                            }

                            SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                            SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                            // Integer scaling by 255/1000. Example: 250 gives 63, because 63750 /
                            // 1000 truncates to 63.
                            SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BlueValue = (ssc.BllBlueSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].WhiteValue = (ssc.BllWhiteSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                        }
                    }

                    RefreshControlDisplayed(false);
                }
                else
                {
                    // Full-value fallback for a group with exactly one driver, the same as scene
                    // 1.
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    RefreshControlDisplayed(false);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Same flow as scenes 1 and 2 for static scene 3, keyed by lblScene_3.Text.
        /// </summary>
        async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene ssc = null;

                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_3.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_3.ScaleTo(1, 50, Easing.Linear);

                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS003");   // Go control of unit to Static scene 3   
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000");
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                // The single DALI driver receives GetDaliRecallStaticSceneValue(3)
                                // through the lamp's DALI interface address.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(3));
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS003");   // Go control of single driver to Static scene 3   
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000");
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS003"); // Go control of group to Static scene 3   
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000");
                    }
                }


                // A group selection or an empty driver list skips the per-driver copy.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int I = 0; I < SelectedLamp.ListLampDrivers.Count; I++)
                    {
                        ssc = GetCurrentStaticScene(lblScene_3.Text, I);

                        if (ssc != null)
                        {
                            int nfw = int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion);

                            // The version test reads the first driver for every index I, so mixed
                            // drivers all follow the first one's path.
                            if ((nfw >= 0x70) || (nfw == 0x65) || (nfw == 0x66) || (nfw == 0x67) || (nfw == 0x68))
                            {
                                if ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) ||
                                   ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                                {
                                    SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                                    SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                                    SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                                    SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                                    // On this path blue and white stay in their stored range
                                    // instead of being scaled to 0..255.
                                    SelectedLamp.ListLampDrivers[I].BlueValue = ssc.BllBlueSceneValue;
                                    SelectedLamp.ListLampDrivers[I].WhiteValue = ssc.BllWhiteSceneValue;
                                    SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                                    continue;
                                }
                            }

                            SelectedLamp.ListLampDrivers[I].IsDriverOn = 1;
                            SelectedLamp.ListLampDrivers[I].DimmerValueBeforeSwitchOff = -1;
                            // General path: each colour is scaled to 0..255, and BllWhiteValue
                            // keeps the raw stored white.
                            SelectedLamp.ListLampDrivers[I].RedValue = (ssc.BllRedSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].GreenValue = (ssc.BllGreenSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BlueValue = (ssc.BllBlueSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].WhiteValue = (ssc.BllWhiteSceneValue * 0xff) / 1000;
                            SelectedLamp.ListLampDrivers[I].BllWhiteValue = ssc.BllWhiteSceneValue;
                        }
                    }

                    RefreshControlDisplayed(false);
                }
                else
                {
                    // A group with one driver gets full local values, since no per-driver scene
                    // data is applied for groups.
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 0xff;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    RefreshControlDisplayed(false);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Toggles the lamp off and on, using the text of lblScene_4 as the current state. Taps do
        /// nothing unless the canvas is visible and a device is connected. If the label shows
        /// neither text, neither branch runs.
        /// </summary>
        async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_4.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_4.ScaleTo(1, 50, Easing.Linear);

                    // The OFF text means the next tap switches off. The target choice is the same
                    // as for the scene buttons: group, unit, DALI single driver or plain single
                    // driver.
                    if (lblScene_4.Text == AppResources.txtScene_4_OFF)
                    {
                        if (CurrentGroup == null)
                        {
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1000");
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d000");
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF1000");
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000");
                        }

                        // The switch-off marks every driver as off and saves its last dimmer
                        // value, truncated to int, in DimmerValueBeforeSwitchOff. The scene
                        // buttons reset that field to -1.
                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 0;
                            SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = (int)(SelectedLamp.ListLampDrivers[i].lastvaluedimmer);
                        }

                        // IsOff with UpdateOnlyDimmer sets the controls to off without resetting
                        // their colour state. The label then flips so the next tap takes the
                        // switch-on branch.
                        RefreshControlDisplayed(true, true);
                        lblScene_4.Text = AppResources.txtScene_4_ON;
                    }
                    else if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        // The switch-on branch sends the matching on command to the same target
                        // and marks all drivers on. DimmerValueBeforeSwitchOff is left as saved.
                        if (CurrentGroup == null)
                        {
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1001");
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {

                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d254");
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF1001");
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001");
                        }

                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                        }

                        // A dimmer-only refresh with IsOff false leaves IsLampOn to the controls'
                        // own reload. The label is set back to its OFF text afterwards.
                        RefreshControlDisplayed(false, true);
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the static scene settings popup, built for either the group or the single lamp.
        /// Both scene flags are cleared first, even when the popup is not shown.
        /// </summary>
        async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticSceneSettingsPopup popup = null;

                IsUpdateScene = false;
                IsRenameScene = false;

                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_5.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_5.ScaleTo(1, 50, Easing.Linear);

                    // The popup's constructor flags differ between the group case and the lamp
                    // case. SelectedLamp is passed in both.
                    if (CurrentGroup == null)
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, false, true, false);
                    }
                    else
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, true, false, false);
                    }

                    // PushPopupAsync comes from the Rg.Plugins.Popup extensions. Showing the popup
                    // requires a visible canvas and a connected device.
                    await Navigation.PushPopupAsync(popup);
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
