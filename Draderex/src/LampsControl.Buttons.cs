/*
 * Handles the lamp page's button taps and keeps the drawn lamp controls in step with driver state.
 * Scene buttons 1 to 3 send scene commands over App.Bluetooth to a single lamp, its unit, a DALI
 * interface or the current group. They then copy the stored scene values into SelectedLamp's
 * drivers and call RefreshControlDisplayed so the canvas redraws from them. Scene 4 switches
 * between two command sets and uses lblScene_4's text as its only on/off state; scenes 1 to 3
 * reset that label. The switch button moves currentdriver and curcntrlindex and reruns
 * InitApplication, while the back, scene 5 and options buttons only navigate. Every handler except
 * Cntrl_LocationChanged catches and drops all exceptions, so a failure part way keeps whatever
 * state was already changed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Draderex;
using Rg.Plugins.Popup.Extensions;
using Syncfusion.SfCalendar.XForms;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.App;


namespace Draderex
{	
	public partial class LampsControl : ContentPage
	{
        /// <summary>
        /// Marks each custom control to reload on its next draw: every W, RGB and TW control gets
        /// LoadDimmerOnStart set and LastWLocation zeroed. IsOff also sets IsLampOn false, but a
        /// false IsOff never sets it true, so switching on keeps each control's current IsLampOn.
        /// UpdateOnlyDimmer keeps the RGB and TW initialized flags; without it those flags are
        /// cleared as well. Control types other than the three cases in the switch are left
        /// untouched.
        /// </summary>
        private void RefreshControlDisplayed(bool IsOff = false, bool UpdateOnlyDimmer = false)
        {
            try
            {
                // A null or empty list skips the loop but still reaches the canvas invalidation
                // below.
                if (lstCustomControls != null && lstCustomControls.Count() > 0)
                {
                    foreach (ICUstomControl cntrl in lstCustomControls)
                    {
                        // The control type picks the cast. An object that is not of the matching
                        // class throws InvalidCastException, which the catch absorbs; that stops
                        // the loop and skips the redraw.
                        ControlDriver cntrltype = cntrl.controltype;
                        switch (cntrltype)
                        {
                            case ControlDriver.W:
                                {
                                    BaseControl bissell = (BaseControl)cntrl;
                                    bissell.LoadDimmerOnStart = true;
                                    // Chained assignment: Y is set to 0 and that result is
                                    // assigned to X, so both coordinates become 0.
                                    bissell.LastWLocation.X = bissell.LastWLocation.Y = 0;
                                    if (IsOff)
                                    {
                                        bissell.IsLampOn = false;                                        
                                    }
                                    break;
                                }
                            case ControlDriver.RGB:
                                {
                                    // Both branches set the dimmer flag and zero LastWLocation.
                                    // Only the full refresh also sets rgbInitialized to false.
                                    if (UpdateOnlyDimmer)
                                    {
                                        RGBControl rgbissell = (RGBControl)cntrl;
                                        rgbissell.LoadDimmerOnStart = true;
                                        rgbissell.LastWLocation.X = rgbissell.LastWLocation.Y = 0;                                        
                                    }
                                    else
                                    {
                                        RGBControl rgbissell = (RGBControl)cntrl;
                                        rgbissell.LoadDimmerOnStart = true;
                                        rgbissell.LastWLocation.X = rgbissell.LastWLocation.Y = 0;         
                                        rgbissell.rgbInitialized = false;
                                    }
                                    if (IsOff)
                                    {
                                        RGBControl rgbissell = (RGBControl)cntrl;
                                        rgbissell.IsLampOn = false;                                        
                                    }
                                    break;
                                }
                            case ControlDriver.TW:
                                {
                                    if (UpdateOnlyDimmer)
                                    {
                                        TWControl twissell = (TWControl)cntrl;
                                        ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                        twissell.LastWLocation.X = twissell.LastWLocation.Y = 0;
                                    }
                                    else
                                    {
                                        TWControl twissell = (TWControl)cntrl;
                                        ((BaseControl)cntrl).LoadDimmerOnStart = true;
                                        twissell.LoadDimmerOnStart = true;
                                        twissell.LastWLocation.X = twissell.LastWLocation.Y = 0;
                                        // Only the full refresh clears TWInitialized; the
                                        // dimmer-only refreshes that scene 4 requests keep it.
                                        twissell.TWInitialized = false;
                                    }
                                    if (IsOff)
                                    {
                                        TWControl twissell = (TWControl)cntrl;
                                        twissell.IsLampOn = false;                                        
                                    }
                                    break;
                                }
                        }
                    }
                }
                // Asks the canvas to repaint, so the flags set above are used on the next draw;
                // this runs even when the list was empty.
                this.canvasView.InvalidateSurface();
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Runs on every location-change event a control raises, so a continuous drag calls
        /// StartTimer once per event.
        /// </summary>
        private void Cntrl_LocationChanged(object sender, EventArgs e)
        {
            StartTimer();
        }

        /// <summary>
        /// Cycles to the next driver and control, then reruns InitApplication with the new indices.
        /// The canvas shrinks to near zero before the rerun and grows back afterwards, but only
        /// when the lamp has drivers; with no drivers only curcntrlindex advances.
        /// </summary>
        private async Task btnSwitch_Clicked()
        {
            try
            {                
                // Press feedback: grow to 1.3 over 50 ms, hold for 100 ms, then shrink back over
                // 50 ms. Every button handler in this file uses the same pattern.
                await this.btnSwitch.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnSwitch.ScaleTo(1, 50, Easing.Linear);

                Boolean applyScaleeffect = false;

                if (this.SelectedLamp.ListLampDrivers != null && this.SelectedLamp.ListLampDrivers.Count > 0)
                {                    
                    ControlDriver type = ControlDriver.Unknow;
                    // currentdriver must already be a valid index here. An out-of-range value
                    // throws, and the catch ends the tap before either index changes.
                    type = SelectedLamp.ListLampDrivers[currentdriver].ControlType;

                    // WWIndirect and WWDirect drivers step by two, so the driver right after them
                    // is skipped. Example with 4 drivers: currentdriver 1 of type WWDirect moves
                    // to 3. At 3, another such step gives 5, which is past the last index and
                    // wraps to 0.
                    if(type == ControlDriver.WWIndirect || type == ControlDriver.WWDirect)
                    {
                        currentdriver = currentdriver + 2;                        
                    }
                    else
                    {
                        currentdriver = currentdriver + 1;                        
                    }

                    // Wrapping sets 0 rather than taking a remainder, so any overshoot lands on
                    // the first driver.
                    if (currentdriver > this.SelectedLamp.ListLampDrivers.Count - 1)
                    {
                        currentdriver = 0;
                    }

                    applyScaleeffect = true;
                    await this.canvasView.ScaleTo(0.01, 200, Easing.Linear);
                }

                // curcntrlindex always advances by one, separately from the driver step, and wraps
                // to 0 past the last control. A null lstCustomControls throws here, and the catch
                // ends the handler.
                curcntrlindex = curcntrlindex + 1;
                if (curcntrlindex > lstCustomControls.Count() - 1)
                    curcntrlindex = 0;

                // Runs after both indices have changed, so the rebuild uses the new selection.
                InitApplication();

                // The canvas is restored only if it was shrunk above. Invalidating first makes it
                // redraw before it grows back.
                if (applyScaleeffect)
                {
                    this.canvasView.InvalidateSurface();
                    await this.canvasView.ScaleTo(1, 200, Easing.Linear);
                }
            }
            catch (Exception)
            {                
            }            
        }

        private async void btnRefresh_Tapped(object sender, EventArgs e)
        {            
            try
            {                
                await this.btnRefresh.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnRefresh.ScaleTo(1, 50, Easing.Linear);

                // The page is reinitialized only while the Bluetooth adapter is not scanning;
                // during a scan the tap just plays the animation.
                if (!Bluetooth.Adapter.IsScanning)
                {
                    InitApplication();                    
                }
            }
            catch (Exception)
            {                
            }            
        }

        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {                
                await this.btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await this.btnBack.ScaleTo(1, 50, Easing.Linear);

                // Closes this page, which was shown as a modal.
                await Navigation.PopModalAsync();
            }
            catch (Exception)
            {                
            }            
        }
                
        /// <summary>
        /// Recalls static scene 1. The Bluetooth commands go out only while the canvas is visible
        /// and a device is connected, but the local driver update further down runs in either case.
        /// </summary>
        private async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Holds the stored scene found for each driver in the loop below; each lookup
                // overwrites it.
                StaticScene objstaticscene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_1.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_1.ScaleTo(1, 50, Easing.Linear);
                    // Recalling a scene resets the scene 4 label to its OFF text, so the next
                    // scene 4 tap takes that handler's first branch.
                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }
                   
                    // Choosing the target: with no group, a lamp with more than one driver is
                    // addressed by driver 0's BllUnitId. A single driver is addressed by its
                    // BllAddress or, for a BLL DALI driver, through the lamp's DALI interface.
                    // With a group, CurrentGroup.Address is used. A lamp with no drivers and no
                    // group sends nothing.
                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            // Example: BllUnitId 7 gives "SMS LU7GS001". Each SendCommand is
                            // awaited, and a further 500 ms pause passes before the second
                            // command.
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + "001", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            // ToUpper makes the name match regardless of case. A null BllSName
                            // throws, and the catch ends the handler before any local update.
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") //BLL DALI
                            {
                                // The DALI path sends a single command built from the interface
                                // address, the driver's BllAddress and
                                // GetDaliRecallStaticSceneValue(1); no second command follows.
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(1), true);                                 
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + "001", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + "001", true);
                        await Task.Delay(500);                           
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                // Local update for a lamp with no group: each driver takes the values of the
                // stored scene that matches lblScene_1's text for its index. A driver with no
                // stored scene keeps its current values.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        objstaticscene = GetCurrentStaticScene(lblScene_1.Text, i, false);
                        if (objstaticscene != null)
                        {
                            // The firmware test parses driver 0's BllFwVersion and applies the
                            // result to every driver i. A non-numeric version throws; the catch
                            // then stops the loop part way, and RefreshControlDisplayed is not
                            // called. The branch is taken for versions 101 to 104 or 112 and
                            // above, and only when driver 0's BllDeviceType equals the TW resource
                            // text.
                            if ((int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) >= 112 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 101 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 102 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 103 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 104) &&
                                ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW))))//Do not update DimmerValue for TW when FW version higer than 112 as it share same wW & cW
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                // Red and green are scaled by 255/1000 in both branches, e.g. 200
                                // gives 200*255/1000 = 51. In this TW branch, blue and white are
                                // copied unscaled, so a white of 200 stays 200.
                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }                               
                            else
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                // Here all four channels are scaled, so a scene white of 1000
                                // gives a WhiteValue of 255, while BllWhiteValue keeps the
                                // unscaled 1000.
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }
                        }
                    }
                    // Passing false for UpdateOnlyDimmer also clears the RGB and TW initialized
                    // flags before the redraw.
                    RefreshControlDisplayed(false, false);
                }
                else if (SelectedLamp.ListLampDrivers.Count == 1)
                {                        
                    SelectedLamp.ListLampDrivers[0].RedValue = 255;
                    SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                    SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                    SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                    SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                     
                    RefreshControlDisplayed(false, false);
                }
                else
                    RefreshControlDisplayed(false, false);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Same flow as scene 1, using scene number 002, GetDaliRecallStaticSceneValue(2) and
        /// lblScene_2's text. A change to one scene handler has to be repeated in the other two.
        /// </summary>
        private async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene objstaticscene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_2.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_2.ScaleTo(1, 50, Easing.Linear);

                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + "002", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") //"BLL DALI"
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(2), true);                                    
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + "002", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + "002", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        // GetCurrentStaticScene receives the label's current text, so the stored
                        // scene read follows whatever lblScene_2 shows.
                        objstaticscene = GetCurrentStaticScene(lblScene_2.Text, i, false);
                        if (objstaticscene != null)
                        {
                            // Same firmware and TW test as scene 1, again read only from driver 0.
                            if ((int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) >= 112 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 101 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 102 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 103 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 104) &&
                                ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW))))//Do not update DimmerValue for TW when FW version higer than 112 as it share same wW & cW
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }
                            else
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }
                        }
                    }                        
                    RefreshControlDisplayed(false, false);
                }
                else if (SelectedLamp.ListLampDrivers.Count == 1)
                {                       
                    SelectedLamp.ListLampDrivers[0].RedValue = 255;
                    SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                    SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                    SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                    SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                     
                    RefreshControlDisplayed(false, false);
                }
                else
                    RefreshControlDisplayed(false, false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow again, using scene number 003, recall value 3 and lblScene_3's text.
        /// </summary>
        private async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticScene objstaticscene = null;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_3.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_3.ScaleTo(1, 50, Easing.Linear);

                    if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                    }

                    if (CurrentGroup == null)
                    {
                        if (SelectedLamp.ListLampDrivers.Count > 1)
                        {
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "GS" + "003", true);
                            await Task.Delay(500);
                            await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WI99900000", true);
                        }
                        else if (SelectedLamp.ListLampDrivers.Count == 1)
                        {
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") //BLL DALI
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliRecallStaticSceneValue(3), true);
                                await Task.Delay(500);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "GS" + "003", true);
                                await Task.Delay(500);
                                await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WI99900000", true);
                            }
                        }
                    }
                    else
                    {
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "GS" + "003", true);
                        await Task.Delay(500);
                        await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WI99900000", true);
                    }
                }

                // This local update also runs when no device is connected or the canvas is hidden,
                // so the drawn state can change without any command being sent.
                if (SelectedLamp.ListLampDrivers.Count > 0 && CurrentGroup == null)
                {
                    for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                    {
                        objstaticscene = GetCurrentStaticScene(lblScene_3.Text, i, false);
                        if (objstaticscene != null)
                        {
                            if ((int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) >= 112 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 101 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 102 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 103 || int.Parse((SelectedLamp.ListLampDrivers[0].BllFwVersion)) == 104) &&
                                ((SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW) || ((SelectedLamp.ListLampDrivers[0].BllDeviceModel == "DALI") && (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW))))//Do not update DimmerValue for TW when FW version higer than 112 as it share same wW & cW
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }
                            else
                            {
                                SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;

                                SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = -1; //updated for ON state set value to -1

                                SelectedLamp.ListLampDrivers[i].RedValue = objstaticscene.BllRedSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].GreenValue = objstaticscene.BllGreenSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BlueValue = objstaticscene.BllBlueSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].WhiteValue = objstaticscene.BllWhiteSceneValue * 255 / 1000;
                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = objstaticscene.BllWhiteSceneValue;
                            }
                        }
                    }                        
                    RefreshControlDisplayed(false, false);
                }
                else if (SelectedLamp.ListLampDrivers.Count == 1)
                {                        
                    SelectedLamp.ListLampDrivers[0].RedValue = 255;
                    SelectedLamp.ListLampDrivers[0].GreenValue = 255;
                    SelectedLamp.ListLampDrivers[0].BlueValue = 255;
                    SelectedLamp.ListLampDrivers[0].WhiteValue = 255;
                    SelectedLamp.ListLampDrivers[0].BllWhiteValue = 1000;
                     
                    RefreshControlDisplayed(false, false);
                }
                else
                    RefreshControlDisplayed(false, false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Uses lblScene_4's text as the switch state. The OFF text sends the first command set and
        /// marks every driver off; the ON text sends the second set and marks them on. Each branch
        /// then flips the label. If the label shows neither text, the canvas is hidden or no device
        /// is connected, nothing changes.
        /// </summary>
        private async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_4.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_4.ScaleTo(1, 50, Easing.Linear);

                    // Unit, single, DALI and group targets are chosen as in the scene buttons, but
                    // each sends one command with no pause.
                    if (lblScene_4.Text == AppResources.txtScene_4_OFF)
                    {
                        if (CurrentGroup == null)
                        {                                
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF" + "1000", true);                                    
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") //BLL DALI
                                {
                                    // The DALI form ends with d000 here and d254 in the other
                                    // branch, in place of the WF values.
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d000", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF" + "1000", true);
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1000", true);
                        }
                        // Runs over SelectedLamp's drivers even when a group was addressed.
                        // lastvaluedimmer is cast to int, which drops any fraction (63.8 becomes
                        // 63), and is saved as DimmerValueBeforeSwitchOff.
                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 0;                                                                        
                            SelectedLamp.ListLampDrivers[i].DimmerValueBeforeSwitchOff = (int)SelectedLamp.ListLampDrivers[i].lastvaluedimmer; //updated for ON/OFF
                        }
                        // IsOff true sets IsLampOn false on each control, and UpdateOnlyDimmer
                        // keeps the RGB and TW initialized flags.
                        RefreshControlDisplayed(true, true);
                        // The label flips only after the commands and the redraw complete. If a
                        // send throws, the label keeps its text and the next tap repeats this
                        // branch.
                        lblScene_4.Text = AppResources.txtScene_4_ON;                            
                    }
                    else if (lblScene_4.Text == AppResources.txtScene_4_ON)
                    {
                        if (CurrentGroup == null)
                        {                                
                            if (SelectedLamp.ListLampDrivers.Count > 1)
                            {
                                await App.Bluetooth.SendCommand("SMS LU" + SelectedLamp.ListLampDrivers[0].BllUnitId + "WF" + "1001", true);                                    
                            }
                            else if (SelectedLamp.ListLampDrivers.Count == 1)
                            {
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") //BLL DALI
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d254", true);
                                }
                                else
                                {
                                    await App.Bluetooth.SendCommand("SMS LN" + SelectedLamp.ListLampDrivers[0].BllAddress + "WF" + "1001", true);
                                }
                            }
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1001", true);
                        }
                        // DimmerValueBeforeSwitchOff keeps the value the other branch saved; only
                        // IsDriverOn is set back to 1.
                        for (int i = 0; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            SelectedLamp.ListLampDrivers[i].IsDriverOn = 1;
                        }
                        // IsOff false leaves IsLampOn unchanged on the controls, so this call does
                        // not set them on.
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
        /// Opens the static scene settings popup. IsUpdateScene and IsRenameScene are cleared
        /// first, even when the popup ends up not being shown.
        /// </summary>
        private async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            try
            {
                StaticSceneSettingsPopup popup = null;

                IsUpdateScene = false;
                IsRenameScene = false;

                if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                {
                    await this.btnScene_5.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await this.btnScene_5.ScaleTo(1, 50, Easing.Linear);

                    // The constructor flags differ by mode: with no group it gets false, true,
                    // false, and with a group true, false, false, with SelectedLamp in both cases.
                    if (CurrentGroup == null)
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, false, true, false);
                    }
                    else
                    {
                        popup = new StaticSceneSettingsPopup(SelectedLamp, true, false, false);
                    }
                    await Navigation.PushPopupAsync(popup);
                }                
            }            
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// lblOptions.IsEnabled guards against a second open. A tap that arrives while it is false
        /// skips the popup but still reaches the line that sets it back to true.
        /// </summary>
        private async Task btnOption_Clicked()
        {
            OptionsMenuPopup popup = null;

            try
            {                
                if (lblOptions.IsEnabled)
                {
                    this.lblOptions.IsEnabled = false;

                    // With a group, the popup opens without the canvas and connection check;
                    // without a group, both conditions must hold.
                    if (CurrentGroup == null)
                    {
                        if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                        {
                            await this.lblOptions.ScaleTo(1.3, 50, Easing.Linear);
                            await Task.Delay(100);
                            await this.lblOptions.ScaleTo(1, 50, Easing.Linear);
                            popup = new OptionsMenuPopup(false);
                            await Navigation.PushPopupAsync(popup);
                        }
                    }
                    else
                    {
                        await this.lblOptions.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.lblOptions.ScaleTo(1, 50, Easing.Linear);
                        popup = new OptionsMenuPopup(true);
                        await Navigation.PushPopupAsync(popup);
                    }
                }
                   
                // This line sits inside the try, so it runs only when nothing above threw.
                this.lblOptions.IsEnabled = true;
            }            
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same flow as btnOption_Clicked, but the guard is lblXOptions while the animation runs on
        /// btnXOptions.
        /// </summary>
        private async Task btnXOption_Clicked()
        {
            OptionsMenuPopup popup = null;

            try
            {
                if (lblXOptions.IsEnabled)
                {
                    this.lblXOptions.IsEnabled = false;

                    if (CurrentGroup == null)
                    {
                        if (this.canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                        {
                            await this.btnXOptions.ScaleTo(1.3, 50, Easing.Linear);
                            await Task.Delay(100);
                            await this.btnXOptions.ScaleTo(1, 50, Easing.Linear);
                            popup = new OptionsMenuPopup(false);
                            
                            await Navigation.PushPopupAsync(popup);
                        }
                    }
                    else
                    {
                        await this.btnXOptions.ScaleTo(1.3, 50, Easing.Linear);
                        await Task.Delay(100);
                        await this.btnXOptions.ScaleTo(1, 50, Easing.Linear);
                        // Group mode passes true to OptionsMenuPopup; lamp mode passes false.
                        popup = new OptionsMenuPopup(true);
                        await Navigation.PushPopupAsync(popup);
                    }
                }

                this.lblXOptions.IsEnabled = true;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
