/*
 * Handles the button taps of a lamp or group color page and keeps its on-canvas controls in step
 * with the lamp drivers. Scene buttons 1 to 3 send a recall over Bluetooth, then copy the stored
 * scene values into each driver of SelectedLamp and call RefreshControlDisplayed. That method
 * marks each W, RGB and TW custom control for reload and invalidates the canvas. Scene button 4
 * switches all drivers off or on, using the text of lblScene_4 as its state, and the other scene
 * buttons set that text back to the off side. CurrentGroup decides throughout whether commands
 * address a group or the single lamp, and currentdriver and curcntrlindex are advanced by the
 * switch button before InitDraderex redraws.
 */
namespace Draderex
{
    using Xamarin.Forms;
    using SkiaSharp;
    using System.Linq;
    using System;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Extensions;

    public partial class DynamicSceneSettingsColorPage : ContentPage
    {
        #region Methods

        /// <summary>
        /// Sets LoadDimmerOnStart and moves LastWLocation back to (0, 0) for W, RGB and TW
        /// controls; controls of any other type are left untouched. IsOff can only turn IsLampOn
        /// off, and passing false leaves it as it is. UpdateOnlyDimmer keeps the rgbInitialized and
        /// TWInitialized flags of RGB and TW controls instead of clearing them.
        /// </summary>
        private void RefreshControlDisplayed(bool IsOff = false, bool UpdateOnlyDimmer = false)
        {
            // Any exception ends the method silently and skips the canvas invalidation. One
            // example is a control that is not a BaseControl, where the cast yields null.
            try
            {
                // A null or empty list skips the loop, but the canvas is still invalidated.
                if (lstCustomControls != null && lstCustomControls.Count() > 0)
                {
                    foreach (ICUstomControl cntrl in this.lstCustomControls)
                    {
                        switch (cntrl.controltype)
                        {
                            // W controls ignore UpdateOnlyDimmer, because their reset is the same
                            // in both modes.
                            case ControlDriver.W:
                                (cntrl as BaseControl).LoadDimmerOnStart = true;
                                (cntrl as BaseControl).LastWLocation.X = (cntrl as BaseControl).LastWLocation.Y = 0f;
                                if (IsOff == true)
                                {
                                    (cntrl as BaseControl).IsLampOn = false;
                                }
                                break;
                            // Both branches share the dimmer reset. Only the branch without
                            // UpdateOnlyDimmer also clears rgbInitialized.
                            case ControlDriver.RGB:
                                if (UpdateOnlyDimmer == false)
                                {
                                    (cntrl as BaseControl).LoadDimmerOnStart = true;
                                    (cntrl as BaseControl).LastWLocation.X = (cntrl as BaseControl).LastWLocation.Y = 0f;

                                    (cntrl as RGBControl).rgbInitialized = false;
                                }
                                else
                                {
                                    (cntrl as BaseControl).LoadDimmerOnStart = true;
                                    (cntrl as BaseControl).LastWLocation.X = (cntrl as BaseControl).LastWLocation.Y = 0f;
                                }

                                if (IsOff == true)
                                {
                                    (cntrl as BaseControl).IsLampOn = false;
                                }
                                break;
                            // This sets LoadDimmerOnStart through both the BaseControl and the
                            // TWControl view of the object. TWInitialized is cleared only when
                            // UpdateOnlyDimmer is false.
                            case ControlDriver.TW:
                                if (UpdateOnlyDimmer == false)
                                {
                                    (cntrl as BaseControl).LoadDimmerOnStart = (cntrl as TWControl).LoadDimmerOnStart = true;
                                    (cntrl as BaseControl).LastWLocation.X = (cntrl as BaseControl).LastWLocation.Y = 0f;

                                    (cntrl as TWControl).TWInitialized = false;
                                }
                                else
                                {
                                    (cntrl as BaseControl).LoadDimmerOnStart = true;
                                    (cntrl as BaseControl).LastWLocation.X = (cntrl as BaseControl).LastWLocation.Y = 0f;
                                }

                                if (IsOff == true)
                                {
                                    (cntrl as BaseControl).IsLampOn = false;
                                }
                                break;
                        }
                    }
                }
                // Requests a repaint of canvasView once all the flags above have been set.
                this.canvasView.InvalidateSurface();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Every location change of a subscribed control calls StartTimer. The event arguments are
        /// not read.
        /// </summary>
        private void Cntrl_LocationChanged(object sender, EventArgs e)
        {
            this.StartTimer();
        }



        /// <summary>
        /// Moves the page to the next driver and the next custom control after a press animation.
        /// Since all exceptions are caught inside, the returned Task completes normally even when a
        /// step fails.
        /// </summary>
        private async Task btnSwitch_Clicked()
        {
            try
            {
                await this.btnSwitch.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnSwitch.ScaleTo(1, 50, Easing.Linear);

                bool applyScaleeffect = false;
                #region Multidriver Control
                // Only lamps with drivers change currentdriver and play the canvas shrink. Without
                // drivers, only curcntrlindex moves.
                if (this.SelectedLamp.ListLampDrivers != null && this.SelectedLamp.ListLampDrivers.Count > 0)
                {
                    ControlDriver ctl = ControlDriver.Unknow;
                    // The type is read at the current index before that index moves. An
                    // out-of-range index throws here, before the shrink, so the canvas stays as it
                    // is.
                    ctl = this.SelectedLamp.ListLampDrivers[currentdriver].ControlType;

                    // WW types advance two slots and the others advance one. Take three drivers
                    // with currentdriver 1 of type WWDirect: 1 + 2 = 3, which exceeds the last
                    // index 2, so it wraps to 0. The wrap resets to 0 rather than taking a
                    // remainder.
                    if (ctl == ControlDriver.WWIndirect || ctl == ControlDriver.WWDirect)
                    {
                        currentdriver += 2;
                    }
                    else
                    {
                        currentdriver++;
                    }
                    if (currentdriver > this.SelectedLamp.ListLampDrivers.Count - 1)
                    {
                        currentdriver = 0;
                    }

                    // Records that the canvas was shrunk, so it is grown back after InitDraderex.
                    applyScaleeffect = true;
                    // The canvas is shrunk almost to nothing before InitDraderex redraws it. It is
                    // grown back below only when it was shrunk here.
                    await this.canvasView.ScaleTo(0.01, 200, Easing.Linear);
                }
                #endregion

                // The control index wraps the same way: with two controls, index 1 becomes 2,
                // exceeds 1 and returns to 0. An empty list gives a bound of -1, so any
                // non-negative index returns to 0.
                this.curcntrlindex++;
                if (this.curcntrlindex > this.lstCustomControls.Count - 1)
                {
                    this.curcntrlindex = 0;
                }

                // Runs only after both indices have been updated.
                this.InitDraderex();

                if (applyScaleeffect)
                {
                    // The canvas is invalidated before it grows, so it is repainted while it
                    // scales back to full size.
                    this.canvasView.InvalidateSurface();
                    await this.canvasView.ScaleTo(1, 200, Easing.Linear);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Calls InitDraderex only when the Bluetooth adapter is not scanning; during a scan the
        /// tap only animates. As an async void handler, it keeps every exception inside the try.
        /// </summary>
        private async void btnRefresh_Tapped(object sender, EventArgs e)
        {
            try
            {
                await this.btnRefresh.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnRefresh.ScaleTo(1, 50, Easing.Linear);

                if (!App.Bluetooth.Adapter.IsScanning)
                {
                    InitDraderex();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Closes this modal page after the press animation. A failing pop is swallowed by the
        /// catch.
        /// </summary>
        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await this.btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnBack.ScaleTo(1, 50, Easing.Linear);

                await this.Navigation.PopModalAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Recalls static scene 1 on the lamp or group, then mirrors the scene values into the
        /// driver model. The Bluetooth part runs only when the canvas is visible and a device is
        /// connected, but the local update further down runs in every case.
        /// </summary>
        private async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene CurScene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_1.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_1.ScaleTo(1, 50, Easing.Linear);

                    // Recalling a scene puts the scene 4 label back to txtScene_4_OFF, so the next
                    // tap of scene 4 takes its first branch.
                    if (this.lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    // Without a group, a lamp with several drivers is addressed by the unit id of
                    // driver 0 and a single driver by its own address. A group is addressed by its
                    // group address. For example, with BllUnitId 7 the first command is "SMS
                    // LU7GS001".
                    if (CurrentGroup == null)
                    {
                        if (this.SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            // The two commands are awaited in order, with 500 ms between them. The
                            // second command has the same suffix for unit, lamp and group
                            // addressing.
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "GS001", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (this.SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            // ToUpper makes the name test ignore case, and a null BllSName throws
                            // and ends the handler through the catch. A DALI driver gets a single
                            // command built from the lamp's interface address, its own address and
                            // GetDaliRecallStaticSceneValue(1).
                            if (this.SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(this.SelectedLamp.IdLamp) + "DCa" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(1), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "GS001", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "GS001", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "WI99900000", true);
                    }
                }

                // This part is reached even without a connection. In group mode, or when there are
                // no drivers, the else branch runs instead.
                if (this.SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < this.SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        // Each driver index gets its own scene lookup by the scene 1 label text. A
                        // null result leaves that driver unchanged.
                        CurScene = GetCurrentStaticScene(this.lblScene_1.Text, i, false);

                        if (CurScene != null)
                        {
                            // The branch for every driver is decided by driver 0 alone. Its
                            // firmware version must be 112 or above, or one of 101 to 104, and its
                            // device type must equal txtType_TW. A version that does not parse as
                            // an integer throws, so drivers before i keep their new values and
                            // RefreshControlDisplayed is skipped.
                            if ((Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) && ((this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || (this.SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                // Setting -1 replaces any value saved by the scene 4 switch-off.
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                // Red and green are scaled by 255/1000, so 1000 gives 255 and 200
                                // gives 51.
                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;

                                // In this branch blue and white are copied unscaled, so a scene
                                // value of 200 stays 200.
                                this.SelectedLamp.ListLampDrivers[i].BlueValue = CurScene.BllBlueSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = CurScene.BllWhiteSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                            else
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                // Here all four channels are scaled by 255/1000, while
                                // BllWhiteValue keeps the unscaled scene value.
                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BlueValue = (CurScene.BllBlueSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = (CurScene.BllWhiteSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                        }
                    }

                    this.RefreshControlDisplayed();

                }
                else
                {
                    // With exactly one driver, every channel is set to 255 and BllWhiteValue to
                    // 1000. These match, since 1000 scaled by 255/1000 gives 255.
                    if (this.SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        this.SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }

                    // This is called even when the driver list is empty, so the controls are reset
                    // in group mode too.
                    this.RefreshControlDisplayed();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Follows the same flow as btnScene_1_Tapped for scene 2. The commands end in GS002, the
        /// DALI recall uses GetDaliRecallStaticSceneValue(2), and the values come from the scene
        /// found by the lblScene_2 text.
        /// </summary>
        private async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene CurScene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_2.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_2.ScaleTo(1, 50, Easing.Linear);

                    // Sets the scene 4 toggle back to its off side, as the scene 1 button does.
                    if (this.lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (this.SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            // For example, with BllUnitId 7 this sends "SMS LU7GS002", then the
                            // shared second command after 500 ms.
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "GS002", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (this.SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (this.SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(this.SelectedLamp.IdLamp) + "DCa" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(2), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "GS002", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "GS002", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "WI99900000", true);
                    }
                }

                if (this.SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < this.SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        // The lookup uses the scene 2 label for each driver index, and a null
                        // result skips that driver.
                        CurScene = GetCurrentStaticScene(this.lblScene_2.Text, i, false);

                        if (CurScene != null)
                        {
                            // Driver 0's firmware and type decide the branch for every driver; a
                            // version that does not parse ends the handler.
                            if ((Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) && ((this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || (this.SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;

                                this.SelectedLamp.ListLampDrivers[i].BlueValue = CurScene.BllBlueSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = CurScene.BllWhiteSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                            else
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                // Worked value: a scene value of 400 gives 400 * 255 / 1000 = 102.
                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BlueValue = (CurScene.BllBlueSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = (CurScene.BllWhiteSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                        }
                    }

                    this.RefreshControlDisplayed();
                }
                else
                {
                    // In group mode or with no drivers, a lone driver is set to full values before
                    // the refresh.
                    if (this.SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        this.SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }

                    this.RefreshControlDisplayed();
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Follows the same flow as btnScene_1_Tapped for scene 3. The commands end in GS003, the
        /// DALI recall uses GetDaliRecallStaticSceneValue(3), and the values come from the scene
        /// found by the lblScene_3 text.
        /// </summary>
        private async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene CurScene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_3.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_3.ScaleTo(1, 50, Easing.Linear);

                    // Sets the scene 4 toggle back to its off side, as the other scene buttons do.
                    if (this.lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (this.SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            // For example, with BllUnitId 7 this sends "SMS LU7GS003", followed
                            // 500 ms later by the shared second command.
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "GS003", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (this.SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (this.SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(this.SelectedLamp.IdLamp) + "DCa" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(3), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "GS003", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "GS003", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + this.CurrentGroup.Address + "WI99900000", true);
                    }
                }

                if (this.SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < this.SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        // The lookup uses the scene 3 label for each driver index, and a null
                        // result skips that driver.
                        CurScene = GetCurrentStaticScene(this.lblScene_3.Text, i, false);

                        if (CurScene != null)
                        {
                            // As in the other scene handlers, driver 0 alone decides between
                            // unscaled and scaled blue and white.
                            if ((Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 112 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 101 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 102 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(this.SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104) && ((this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || (this.SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI" && this.SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)))
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;

                                this.SelectedLamp.ListLampDrivers[i].BlueValue = CurScene.BllBlueSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = CurScene.BllWhiteSceneValue;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                            else
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1;

                                // Worked value: a scene value of 600 gives 600 * 255 / 1000 = 153.
                                this.SelectedLamp.ListLampDrivers[i].RedValue = (CurScene.BllRedSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].GreenValue = (CurScene.BllGreenSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BlueValue = (CurScene.BllBlueSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].WhiteValue = (CurScene.BllWhiteSceneValue * 255) / 1000;
                                this.SelectedLamp.ListLampDrivers[i].BllWhiteValue = CurScene.BllWhiteSceneValue;
                            }
                        }
                    }

                    this.RefreshControlDisplayed();
                }
                else
                {
                    // In group mode or with no drivers, a lone driver is set to full values before
                    // the refresh.
                    if (this.SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        this.SelectedLamp.ListLampDrivers[0].RedValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                        this.SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                    }

                    this.RefreshControlDisplayed();
                }

            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Switches all drivers off or on, and does nothing unless the canvas is visible and a
        /// device is connected. The lblScene_4 text holds the state: txtScene_4_OFF leads to the
        /// switch-off branch and txtScene_4_ON to the switch-on branch. Any other text does
        /// nothing.
        /// </summary>
        private async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.canvasView.IsVisible)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        await this.btnScene_4.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.btnScene_4.ScaleTo(1, 50, Easing.Linear);

                        if (this.lblScene_4.Text == AppResources.txtScene_4_OFF)
                        {
                            #region Send command to off All drivers

                            // Uses the same addressing as the scene buttons but sends one command
                            // with no delay. A DALI driver gets a command ending in d000 instead
                            // of WF1000.
                            if (CurrentGroup == null)
                            {
                                if (this.SelectedLamp.ListLampDrivers.Count > 1)
                                {
                                    await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1000", true);
                                }
                                else if (this.SelectedLamp.ListLampDrivers.Count == 1)
                                {
                                    if (this.SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(this.SelectedLamp.IdLamp) + "DCa" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "d000", true);
                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "WF1000", true);
                                    }
                                }
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);
                            }
                            #endregion

                            // Every driver is marked off and keeps its lastvaluedimmer in
                            // DimmerValueBeforeSwitchOff. The int cast truncates, so 42.9 is
                            // stored as 42.
                            for (int i = 0; i < this.SelectedLamp.ListLampDrivers.Count; i++)
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 0;
                                this.SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = (int)this.SelectedLamp.ListLampDrivers[i].lastvaluedimmer;
                            }

                            // IsOff true turns IsLampOn off on each control, and UpdateOnlyDimmer
                            // keeps the RGB and TW initialized flags. The label flips after the
                            // refresh, so the next tap takes the switch-on branch.
                            this.RefreshControlDisplayed(true, true);
                            this.lblScene_4.Text = AppResources.txtScene_4_ON;
                        }
                        else if (this.lblScene_4.Text == AppResources.txtScene_4_ON)
                        {
                            #region Send command to On All Driver

                            if (CurrentGroup == null)
                            {
                                if (this.SelectedLamp.ListLampDrivers.Count > 1)
                                {
                                    await App.Bluetooth.SendCommand("SMS LU" + this.SelectedLamp.ListLampDrivers[0].BllUnitId + "WF1001", true);
                                }
                                else if (this.SelectedLamp.ListLampDrivers.Count == 1)
                                {
                                    // A DALI driver is switched on with a command ending in d254;
                                    // every other target gets WF1001.
                                    if (this.SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(this.SelectedLamp.IdLamp) + "DCa" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "d254", true);
                                    }
                                    else
                                    {
                                        await App.Bluetooth.SendCommand("SMS LN" + this.SelectedLamp.ListLampDrivers[0].BllAddress + "WF1001", true);
                                    }
                                }
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
                            }
                            #endregion

                            // Switching on only sets IsDriverOn, so DimmerValueBeforeSwitchOff
                            // keeps the value saved at switch-off.
                            for (int i = 0; i < this.SelectedLamp.ListLampDrivers.Count; i++)
                            {
                                this.SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                            }

                            // IsOff false leaves IsLampOn as it is on every control.
                            this.RefreshControlDisplayed(false, true);
                            this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Opens the static scene settings popup. IsUpdateScene and IsRenameScene are cleared on
        /// every tap, even when the popup is not shown because the canvas is hidden or no device is
        /// connected.
        /// </summary>
        private async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticSceneSettingsPopup pop = null;
                this.IsUpdateScene = false;
                this.IsRenameScene = false;
                if (this.canvasView.IsVisible)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        await this.btnScene_5.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.btnScene_5.ScaleTo(1, 50, Easing.Linear);

                        // Lamp mode shows the stored-scene menu and group mode hides it. Both
                        // modes keep ShowStoredScenes off.
                        if (CurrentGroup == null)
                        {
                            pop = new StaticSceneSettingsPopup(SelectedLamp, IsGroup: false,ShowMenuStoredScene:true,ShowStoredScenes:false);
                        }
                        else
                        {
                            pop = new StaticSceneSettingsPopup(SelectedLamp, IsGroup: true, ShowMenuStoredScene: false, ShowStoredScenes: false);
                        }

                        await this.Navigation.PushPopupAsync(pop, true);
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// There is no try/catch here, so a failing animation or popup push makes the returned Task
        /// fail for the caller. In lamp mode the popup needs a visible canvas and a connected
        /// device; in group mode it opens without these checks.
        /// </summary>
        private async Task btnOption_Clicked()
        {
            OptionsMenuPopup datePopup;
            await this.lblOptions.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.lblOptions.ScaleTo(1, 50, Easing.Linear);

            if (this.CurrentGroup == null)
            {
                if (this.canvasView.IsVisible)
                {
                    if (App.Bluetooth.ConnectedDevice != null)
                    {
                        // The constructor flag is false for a lamp and true for a group.
                        datePopup = new OptionsMenuPopup(false);

                        await this.Navigation.PushPopupAsync(datePopup, true);
                    }
                }
            }
            else
            {
                datePopup = new OptionsMenuPopup(true);

                await this.Navigation.PushPopupAsync(datePopup, true);
            }
        }

        /// <summary>
        /// Opens the same popup as btnOption_Clicked after animating btnXOptions. It skips the
        /// canvas and connection checks in both modes.
        /// </summary>
        private async Task btnXOption_Clicked()
        {
            OptionsMenuPopup datePopup;
            await this.btnXOptions.ScaleTo(1.3, 50, Easing.Linear);
            await Task.Delay(100);
            await this.btnXOptions.ScaleTo(1, 50, Easing.Linear);

            if (this.CurrentGroup == null)
            {
                datePopup = new OptionsMenuPopup(false);
            }
            else
            {
                datePopup = new OptionsMenuPopup(true);
            }

            await this.Navigation.PushPopupAsync(datePopup, true);
        }

        #endregion

        #region Bluetooth

        /// <summary>
        /// Creates the shared App.Bluetooth instance on first use, then starts a scan only when
        /// Bluetooth is reported on. As an async void method, its errors are swallowed by the catch
        /// instead of reaching a caller.
        /// </summary>
        private async void InitBluetooth()
        {
            try
            {
                // An existing instance is reused, so repeated calls do not replace App.Bluetooth.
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

        #endregion
    }
}
