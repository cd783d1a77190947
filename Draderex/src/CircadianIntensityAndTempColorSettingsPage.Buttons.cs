/*
 * Handles the button taps on the page that sets the light intensity, color temperature and blue
 * value for one circadian slot. The handlers step through a lamp's drivers, recall or toggle
 * scenes over Bluetooth, open the scene popup and write the chosen values back into
 * App.CircadianToSave. Scene handlers send text commands through App.Bluetooth, copy the expected
 * result into SelectedLamp.ListLampDrivers, and then call RefreshControlDisplayed, which flags
 * each custom control to reload and asks canvasView to redraw. The text of lblScene_4 serves as
 * the on/off state that the scene handlers share. Every method except Cntrl_LocationChanged
 * catches and discards all exceptions, so a failure silently ends that method at the point where
 * it occurred.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Plugin.Media;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System.Net.NetworkInformation;
using Plugin.Media.Abstractions;
using Syncfusion.SfCalendar.XForms;
using Newtonsoft.Json;
using System.Net.Http;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Marks each custom control to reload its dimmer on the next paint and resets its last W
        /// location to (0,0). IsOff also switches each lamp off. UpdateOnlyDimmer keeps the RGB and
        /// TW controls' initialized flags, so only the dimmer reloads; otherwise those controls
        /// also re-initialize. Controls whose type is not W, RGB or TW are left unchanged.
        /// </summary>
        void RefreshControlDisplayed(bool IsOff = false, bool UpdateOnlyDimmer = false)
        {
            // Any exception, such as a control that fails one of the casts below, ends the loop
            // early and also skips the redraw request at the end.
            try
            {
                // A null or empty list skips the loop, but the canvas is still invalidated.
                if (lstCustomControls != null && lstCustomControls.Count() > 0)
                {
                    foreach (ICUstomControl cntrl in lstCustomControls)
                    {
                        switch (cntrl.controltype)
                        {
                            // W controls have no initialized flag, so UpdateOnlyDimmer does not
                            // affect them; they always take the same reset.
                            case ControlDriver.W:
                                ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                ((BaseControl)cntrl).LastWLocation.X = ((BaseControl)cntrl).LastWLocation.Y = 0;

                                if (IsOff)
                                {
                                    ((BaseControl)cntrl).IsLampOn = false;
                                }
                                break;
                            // For RGB, the only difference between the two branches is clearing
                            // rgbInitialized, which is skipped when only the dimmer should update.
                            case ControlDriver.RGB:
                                // RGB Control
                                if (UpdateOnlyDimmer)
                                {
                                    // No re-initialize
                                    ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                    ((BaseControl)cntrl).LastWLocation.X = ((BaseControl)cntrl).LastWLocation.Y = 0;
                                }
                                else
                                {
                                    ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                    ((BaseControl)cntrl).LastWLocation.X = ((BaseControl)cntrl).LastWLocation.Y = 0;
                                    ((RGBControl)cntrl).rgbInitialized = false;
                                }


                                if (IsOff)
                                {
                                    ((BaseControl)cntrl).IsLampOn = false;
                                }
                                break;
                            // Both the BaseControl and TWControl views of LoadDimmerOnStart are
                            // set here, and TWInitialized is cleared only for a full refresh.
                            case ControlDriver.TW:
                                // TW Control
                                if (UpdateOnlyDimmer)
                                {
                                    // No re-initialize
                                    ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                    ((BaseControl)cntrl).LastWLocation.X = ((BaseControl)cntrl).LastWLocation.Y = 0;
                                }
                                else
                                {
                                    ((BaseControl)cntrl).LoadDimmerOnStart = ((TWControl)cntrl).LoadDimmerOnStart = true;
                                    ((BaseControl)cntrl).LastWLocation.X = ((BaseControl)cntrl).LastWLocation.Y = 0;
                                    ((TWControl)cntrl).TWInitialized = false;
                                }
                                if (IsOff)
                                {
                                    ((BaseControl)cntrl).IsLampOn = false;
                                }
                                break;
                        }
                    }
                }

                // InvalidateSurface requests a new paint of the SkiaSharp canvas, which is where
                // the flags set above are read.
                canvasView.InvalidateSurface();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Any movement of a control only (re)starts the timer; sender and event args are ignored.
        /// </summary>
        private void Cntrl_LocationChanged(object sender, EventArgs e)
        {
            StartTimer();
        }
        private async Task btnSwitch_Clicked()
        {
            try
            {
                // This press animation appears on every button: it scales up to 1.3 over 50 ms,
                // pauses for 100 ms and scales back over 50 ms before the real work begins.
                await btnSwitch.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnSwitch.ScaleTo(1, 50, Easing.Linear);


                // The shrink and grow animation of the canvas runs only when the lamp has drivers,
                // because only then does the driver index change.
                bool applyScaleeffect = false;
                if (SelectedLamp.ListLampDrivers != null && SelectedLamp.ListLampDrivers.Count > 0)
                {

                    var ControlType = ControlDriver.Unknow;
                    // The type is read at the current index before it advances, so currentdriver
                    // must already be a valid index here.
                    ControlType = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    // A WWIndirect or WWDirect driver makes the index skip two places instead of
                    // one, which steps past the next driver.
                    if (ControlType == ControlDriver.WWIndirect || ControlType == ControlDriver.WWDirect)
                    {
                        currentdriver = (currentdriver + 2);
                    }
                    else
                    {
                        currentdriver++;
                    }
                    // The index wraps to 0 once it passes the last index. Example with 3 drivers:
                    // index 1 on a WWDirect driver gives 3, which is greater than 2, so the index
                    // becomes 0.
                    if (currentdriver > SelectedLamp.ListLampDrivers.Count - 1)
                    {
                        currentdriver = 0;
                    }
                    applyScaleeffect = true;
                    // The canvas shrinks almost to nothing before InitApplication rebuilds the
                    // view, and grows back afterwards.
                    await canvasView.ScaleTo(0.01, 200, Easing.Linear);
                }
                // curcntrlindex advances by one on each tap, independently of the driver type, and
                // wraps to 0 past the end of lstCustomControls. If lstCustomControls is null, the
                // exception is swallowed and InitApplication is skipped.
                curcntrlindex++;
                if (curcntrlindex > lstCustomControls.Count - 1)
                {
                    curcntrlindex = 0;
                }

                // InitApplication runs whether or not the lamp has drivers; only the animation
                // depends on them.
                InitApplication();

                if (applyScaleeffect)
                {
                    canvasView.InvalidateSurface();
                    await canvasView.ScaleTo(1, 200, Easing.Linear);
                }


            }
            catch (Exception)
            {
            }
        }

        async void btnRefresh_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnRefresh.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnRefresh.ScaleTo(1, 50, Easing.Linear);

                // Re-initializes only when the Bluetooth adapter is not scanning; a tap during a
                // scan only plays the animation.
                if (!App.Bluetooth.Adapter.IsScanning)
                {
                    InitApplication();
                }

            }
            catch (Exception)
            {
            }
        }
        async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnBack.ScaleTo(1, 50, Easing.Linear);

                // Closes this modal page without saving anything to the slot.
                await Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }

        async void btnConfirmScene_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The first two entries of TCRange are converted to integers and used as the lower
                // and upper color-temperature bounds; fewer than two entries throw, the exception
                // is swallowed, and the page stays open.
                var Tmin = Convert.ToInt32(App.CircadianToSave.TCRange[0]);
                var Tmax = Convert.ToInt32(App.CircadianToSave.TCRange[1]);

                // Only driver 0 supplies the saved values, whatever the current driver is.
                int LightIntensityValue = SelectedLamp.ListLampDrivers[0].WhiteValue;
                int BlueChannelValue = SelectedLamp.ListLampDrivers[0].BlueValue;
                int TempColorValue;
                // Interpolates linearly between Tmin and Tmax using the blue value; multiplying
                // before the integer division keeps precision. Example: Tmin 2700, Tmax 6500, blue
                // 500 gives 2700 + 3800 * 500 / 1000 = 4600.
                TempColorValue = Tmin + ((Tmax - Tmin) * SelectedLamp.ListLampDrivers[0].BlueValue / 1000);

                // All three values are written into the slot before the page closes; if any step
                // throws, the page stays open.
                SaveLightIntOnSlot(IDSlot, LightIntensityValue);
                SaveTCTempOnSlot(IDSlot, TempColorValue);
                SaveBlueChannelValueOnSlot(IDSlot, BlueChannelValue);

                await Navigation.PopModalAsync();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Writes the temperature as text, such as "4600 K", into every slot whose ID matches.
        /// Duplicate IDs all receive the value, and an ID with no match changes nothing.
        /// </summary>
        void SaveTCTempOnSlot(int IDSlot, int strTempColor)
        {
            try
            {
                foreach (CircadianCycleSlot element in App.CircadianToSave.SlotList)
                {
                    if (element.ID == IDSlot)
                    {
                        element.TemperatureColor = strTempColor.ToString() + " K";
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Stores the intensity as a percent string in every slot with a matching ID, using the
        /// same loop as SaveTCTempOnSlot.
        /// </summary>
        void SaveLightIntOnSlot(int IDSlot, int strLightInt)
        {
            try
            {
                foreach (CircadianCycleSlot element in App.CircadianToSave.SlotList)
                {
                    if (element.ID == IDSlot)
                    {
                        // Integer division by 10 truncates: a white value of 755 is stored as "75
                        // %", and 1000 as "100 %".
                        element.LightIntensity = (strLightInt / 10).ToString() + " %";
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Stores the blue value unchanged, as its decimal string, in every slot with a matching
        /// ID.
        /// </summary>
        void SaveBlueChannelValueOnSlot(int IDSlot, int strBlueChannelValue)
        {
            try
            {
                foreach (CircadianCycleSlot element in App.CircadianToSave.SlotList)
                {
                    if (element.ID == IDSlot)
                    {
                        element.BlueChannelValue = strBlueChannelValue.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // Actions
        async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            // Scene buttons 1 to 3 share this body; they differ only in the scene number in the
            // commands and in the label passed to GetCurrentStaticScene.
            try
            {
                StaticScene scene = null;
                // Commands go out only when the canvas is visible and a device is connected; the
                // driver update further down runs in every case.
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_1.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_1.ScaleTo(1, 50, Easing.Linear);

                    // Recalling a scene resets the on/off toggle label of button 4 to its OFF
                    // text.
                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        // Lamps with several drivers are addressed by the unit id of driver 0. Two
                        // commands are sent, and the second waits for the first to complete plus a
                        // 500 ms pause.
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS001", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            // The name check is case-insensitive through ToUpper. A DALI lamp gets
                            // one command built from its interface address, its bus address and
                            // the recall value for scene 1.
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(1), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS001", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        // When a group is selected, the group address replaces the lamp address;
                        // the command pair is the same as for a lamp with several drivers.
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS001", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                // The local driver state is updated only for a single lamp that has drivers; group
                // selections and empty driver lists fall through to the else branch.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {

                        // The scene is looked up for each driver index i. Drivers with no matching
                        // scene are left unchanged but are still refreshed below.
                        scene = GetCurrentStaticScene(lblScene_1.Text, i, false);
                        if (scene != null)
                        {
                            // In effect, this test passes when driver 0's type equals txtType_TW
                            // and its firmware number is 101 to 104 or at least 112. A firmware
                            // string that is not a number makes int.Parse throw, which ends the
                            // handler before the refresh.
                            if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW
                                || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {

                                // Marks the driver as on. Setting DimmerValueBeforeSwitchOff to -1
                                // discards any level saved by the button 4 toggle.
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                // On matching TW firmware, blue and white are copied unscaled,
                                // while red and green are still rescaled.
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }
                            else
                            {

                                // The other path rescales all four channels by 255 / 1000 with
                                // integer division. Example: 800 gives 204, and 1000 gives 255.
                                // BllWhiteValue always keeps the unscaled scene value.
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }

                        }
                    }
                    RefreshControlDisplayed();
                }
                else
                {
                    // Only a single-driver lamp is forced to full values here; with several
                    // drivers under a group, nothing changes before the refresh.
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        SelectedLamp.ListLampDrivers[0].GreenValue =  255;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    // Runs with default arguments, so RGB and TW controls fully re-initialize.
                    RefreshControlDisplayed();
                }


            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same flow as scene 1, with scene 2 and lblScene_2.
        /// </summary>
        async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene scene = null;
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
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS002", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(2), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS002", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS002", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {

                        // The scene comes from lblScene_2's text, so that label must match a
                        // stored scene name for the drivers to update.
                        scene = GetCurrentStaticScene(lblScene_2.Text, i, false);
                        if (scene != null)
                        {
                            if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW
                                || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {

                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }
                            else
                            {

                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }

                        }
                    }
                    RefreshControlDisplayed();
                }
                else
                {
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    RefreshControlDisplayed();
                }


            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Same flow as scene 1, with scene 3 and lblScene_3.
        /// </summary>
        async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene scene = null;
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
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS003", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(3), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS003", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS003", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {

                        // The scene comes from lblScene_3's text, looked up separately for each
                        // driver index.
                        scene = GetCurrentStaticScene(lblScene_3.Text, i, false);
                        if (scene != null)
                        {
                            if ((int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103
                                || int.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                                && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW
                                || (SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {

                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }
                            else
                            {

                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;
                                SelectedLamp.ListLampDrivers[i].RedValue = scene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = scene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = scene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = scene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = scene.BllWhiteSceneValue;
                            }

                        }
                    }
                    RefreshControlDisplayed();
                }
                else
                {
                    if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }
                    RefreshControlDisplayed();
                }

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Toggles the lamp or group on or off. The text of lblScene_4 is the state: its OFF text
        /// means the next tap switches off, and its ON text means the next tap switches on. Any
        /// other text does nothing.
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


                    // Switch-off path: the command depends on whether the target is a group, a
                    // lamp with several drivers, a DALI lamp or a single driver. Nothing is sent
                    // for a lamp with no drivers and no group.
                    if (lblScene_4.Text == AppResources.txtScene_4_OFF)
                    {
                        if (CurrentGroup == null)
                        {
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1000", true);
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d000", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);
                        }

                        // Every driver is marked off, even when a group was the target.
                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 0;
                            // Saves the current dimmer level, truncated to int, so a later
                            // switch-on can restore it. Scenes 1 to 3 overwrite this value with
                            // -1.
                            SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = (int)SelectedLamp.ListLampDrivers[i].lastvaluedimmer;
                        }
                        // Switches the controls off and keeps their initialized state, so only the
                        // dimmer reloads.
                        RefreshControlDisplayed(true, true);
                        lblScene_4.Text = AppResources.txtScene_4_ON;
                    }
                    else if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        if (CurrentGroup == null)
                        {
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1001", true);
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d254", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF1001", true);
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
                        }

                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                        }

                        // Only the dimmer reloads; the lamps are not forced off, and the label
                        // flips back to its OFF text.
                        RefreshControlDisplayed(false, true);
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Opens the static-scene settings popup for the selected lamp or for the current group.
        /// </summary>
        async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticSceneSettingsPopup popup = null;
                // Both edit flags are cleared before the visibility and connection checks, so they
                // are reset even when the popup does not open.
                IsUpdateScene = false;
                IsRenameScene = false;
                if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await btnScene_5.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await btnScene_5.ScaleTo(1, 50, Easing.Linear);

                    // The first two boolean arguments are swapped depending on whether a group is
                    // selected; the third is always false.
                    if (CurrentGroup == null)
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, false, true, false);
                    }
                    else
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, true, false, false);
                    }
                    // The popup is pushed through Rg.Plugins.Popup with animation on; this handler
                    // does not wait for the popup to close.
                    await Navigation.PushPopupAsync(popup, true);
                }
            }
            catch (Exception)
            {
            }
        }

        // Utils
        async void InitBluetooth()
        {
            // Fire-and-forget setup: as an async void method, the caller cannot await the scan,
            // and any error is swallowed.
            try
            {
                // Creates the shared Ble instance only once, so later calls reuse the existing
                // App.Bluetooth.
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }
                // Scanning starts only when Bluetooth is on; otherwise the method does nothing
                // further.
                if (App.Bluetooth.IsBleStateOn)
                {
                    await App.Bluetooth.StartScanForDevices(false);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
