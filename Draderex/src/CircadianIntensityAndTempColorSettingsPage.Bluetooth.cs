/*
 * Connects the page to a lamp over Bluetooth, fills in each driver's color values, draws the
 * page's custom controls on a Skia canvas, and turns touches and control changes into lamp or
 * group commands. TryToConnect runs a retry loop that connects, checks or reads the driver, and
 * falls back to full-white defaults when a group is selected. Touch points are scaled to canvas
 * pixels and passed to the first one or two controls, and painting redraws every control in list
 * order. SendCommand sends an on/off change first and then the command for the control's type. The
 * shared state includes SelectedLamp, CurrentGroup, currentdriver and the readings App.Bluetooth
 * holds from its last read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TouchTracking;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;


namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Returns true once the connection loop ends without a pending retry, and false on an
        /// empty driver list, on running out of attempts, or on any exception. FullOperations adds
        /// a connect and password step before the same per-type handling that the other branch runs
        /// on an existing connection.
        /// </summary>
        private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
        {
            // Set to true when any driver is of type B or C; these are the same letters SendOnOff
            // uses for the direct and indirect group channels.
            bool LampDirectIndirect = false;

            try
            {
                // Hides the canvas and buttons and shows the wait indicator for the whole attempt;
                // only the success path below restores them.
                WaitIndicator.IsRunning = true;
                canvasView.IsVisible = false;
                btnRefresh.IsVisible = false;
                btnBack.IsVisible = false;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnSwitch.IsVisible = false;

                //Check lamp has lamp drivers , stop 
                if (ListLampDrivers.Count == 0)
                    return false;

                //Check lamp has direct indirect lamp
                foreach (LampDriverDetails driver in ListLampDrivers)
                {
                    // ToUpper makes the check case-insensitive, so "b" also marks the lamp as
                    // direct/indirect.
                    if (driver.BllDeviceType.ToUpper() == "B" || driver.BllDeviceType.ToUpper() == "C")
                    {
                        LampDirectIndirect = true;
                        break;
                    }
                }

                // Connect to the lamp

                RetryConnectionCount = 0;
                // The loop repeats while the last pass set bRetryConnection and the count is below
                // CONNECTION_ATTEMPTS_MAX. A pass that sets no retry flag ends the loop at
                // once.
                do
                {
                    // Each pass clears the flag first, so only a failure in this pass can cause
                    // another pass.
                    bRetryConnection = false;
                    // Clears the readings left in App.Bluetooth by earlier reads, so a failed read
                    // this pass cannot copy stale values into a driver.
                    App.Bluetooth.ResetColorValues();

                    //FULL OPERATIONS
                    if (FullOperations)
                    {

                        // The connection uses the BllSName of the driver at index currentdriver,
                        // and the password is sent only after the connection succeeds.
                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[currentdriver].BllSName))
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[currentdriver].BllHwPassword);

                            //BLLDALI
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                if(CurrentGroup == null)
                                {
                                    //Check Dali connection
                                    if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                                    {
                                        // A DALI check counts as passed only if the check call
                                        // succeeds and a firmware version string was also received
                                        // (see ResultCheckConnection).
                                        if (ResultCheckConnection() == false)
                                        {
                                            bRetryConnection = true;
                                            RetryConnectionCount++;
                                            await Task.Delay(200);
                                            // Inside a do-while, continue jumps to the while
                                            // condition, so the attempt cap still applies and the
                                            // rest of this pass is skipped.
                                            continue;
                                        }
                                        else
                                        {
                                            // A value of -1 marks a driver whose color was never
                                            // filled in; only then are the defaults applied, so
                                            // values already known are kept.
                                            if((SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1))
                                            {
                                                SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                                SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                                SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                                SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                                // The defaults put every color channel at 255 and
                                                // BllWhiteValue at 1000, the same scale that
                                                // SendWhiteCommand produces from valuedimmer times
                                                // ten.
                                                SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                            }
                                        }

                                    }
                                    else
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount++;
                                        await Task.Delay(200);
                                        continue;
                                    }
                                }
                                else
                                {
                                    //Selezionato da un gruppo
                                    SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                    // When the lamp was opened from a group, no read is done and
                                    // the driver is always set to full white, whatever values it
                                    // held before.
                                    SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                }
                            }


                            //BLL MIX    
                            else if (LandScape || LampDirectIndirect)
                            {
                                // Every driver is visited, not only currentdriver, because a
                                // landscape or direct/indirect lamp shows more than one driver.
                                for (int i = 0; i < ListLampDrivers.Count; i++)
                                {
                                    if ((ListLampDrivers[i].RedValue == -1) || (ListLampDrivers[i].GreenValue == -1) || (ListLampDrivers[i].BlueValue == -1) || (ListLampDrivers[i].WhiteValue == -1))
                                    {
                                        if (CurrentGroup == null)
                                        {
                                            // TryToReadColor resets the readings and then reads,
                                            // so the values copied below come only from this
                                            // driver's read.
                                            if (await TryToReadColor(ListLampDrivers[i].BllAddress))
                                            {
                                                SelectedLamp.ListLampDrivers[i].IsDriverOn = App.Bluetooth.Output;
                                                SelectedLamp.ListLampDrivers[i].RedValue = App.Bluetooth.RedValue;
                                                SelectedLamp.ListLampDrivers[i].GreenValue = App.Bluetooth.GreenValue;
                                                SelectedLamp.ListLampDrivers[i].BlueValue = App.Bluetooth.BlueValue;
                                                SelectedLamp.ListLampDrivers[i].WhiteValue = App.Bluetooth.WhiteValue;
                                                SelectedLamp.ListLampDrivers[i].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                                                // Each successful read is followed by a 600 ms pause
                                                // before the next driver is read.
                                                await Task.Delay(600);
                                            }
                                            else
                                            {
                                                // A failed read does not break this loop: later
                                                // drivers are still read in this pass, and the
                                                // do-while then repeats. A driver already filled
                                                // with values other than -1 does not match the -1
                                                // test on a later pass, so it is skipped.
                                                bRetryConnection = true;
                                                RetryConnectionCount++;
                                                await Task.Delay(600);
                                            }
                                        }
                                        else
                                        {
                                            //Selezionato da un gruppo
                                            SelectedLamp.ListLampDrivers[i].RedValue = 255;
                                            SelectedLamp.ListLampDrivers[i].GreenValue = 255;
                                            SelectedLamp.ListLampDrivers[i].BlueValue = 255;
                                            SelectedLamp.ListLampDrivers[i].WhiteValue = 255;
                                            SelectedLamp.ListLampDrivers[i].BllWhiteValue = 1000;
                                        }

                                    }
                                }
                            }

                            //BLL

                            else if ((ListLampDrivers[currentdriver].RedValue == -1) || (ListLampDrivers[currentdriver].GreenValue == -1) || (ListLampDrivers[currentdriver].BlueValue == -1) || (ListLampDrivers[currentdriver].WhiteValue == -1))
                            {
                                if(CurrentGroup == null)
                                {
                                    // Single-driver case: the color is read only when one of the
                                    // four channels is still -1; otherwise the driver's values are
                                    // kept and no read happens.
                                    if (await TryToReadColor(ListLampDrivers[currentdriver].BllAddress))
                                    {
                                        SelectedLamp.ListLampDrivers[currentdriver].IsDriverOn = App.Bluetooth.Output;
                                        SelectedLamp.ListLampDrivers[currentdriver].RedValue = App.Bluetooth.RedValue;
                                        SelectedLamp.ListLampDrivers[currentdriver].GreenValue = App.Bluetooth.GreenValue;
                                        SelectedLamp.ListLampDrivers[currentdriver].BlueValue = App.Bluetooth.BlueValue;
                                        SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = App.Bluetooth.WhiteValue;
                                        SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                                        

                                    }
                                    else
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount++;
                                        await Task.Delay(600);
                                        continue;
                                    }
                                }
                                else
                                {
                                    //Selezionato da un gruppo
                                    SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                }
                                
                            }

                        }
                        else
                        {
                            // A failed connect skips everything else in this pass; the 200 ms
                            // pause is shorter than the 600 ms used after a failed color read.
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            await Task.Delay(200);
                            continue;
                        }
                    }

                    //NO FULL OPERATIONS                   
                    else if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        // Without full operations there is no connect or password step; the DALI
                        // check and the color reads below run against whatever App.Bluetooth is
                        // already connected to.
                        if(CurrentGroup == null)
                        {
                            if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                            {
                                if (ResultCheckConnection() == false)
                                {
                                    bRetryConnection = true;
                                    RetryConnectionCount++;
                                    await Task.Delay(200);
                                    continue;
                                }
                                else
                                {
                                    // As in the full-operations branch, defaults are written only
                                    // for a driver with a -1 channel after a passing check.
                                    if ((SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1) || (SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1))
                                    {
                                        SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                    }
                                }

                            }
                            else
                            {
                                bRetryConnection = true;
                                RetryConnectionCount++;
                                await Task.Delay(200);
                                continue;
                            }
                        }
                        else
                        {
                            //Selezionato da un gruppo
                            SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                        }
                    }
                    else if (LandScape || LampDirectIndirect)
                    {
                        // Same per-driver read as the full-operations mix branch: a failure sets
                        // the retry flag but lets the remaining drivers be read.
                        for (int i = 0; i < ListLampDrivers.Count; i++)
                        {
                            if ((ListLampDrivers[i].RedValue == -1) || (ListLampDrivers[i].GreenValue == -1) || (ListLampDrivers[i].BlueValue == -1) || (ListLampDrivers[i].WhiteValue == -1))
                            {
                                if (CurrentGroup == null)
                                {
                                    if (await TryToReadColor(ListLampDrivers[i].BllAddress))
                                    {
                                        SelectedLamp.ListLampDrivers[i].IsDriverOn = App.Bluetooth.Output;
                                        SelectedLamp.ListLampDrivers[i].RedValue = App.Bluetooth.RedValue;
                                        SelectedLamp.ListLampDrivers[i].GreenValue = App.Bluetooth.GreenValue;
                                        SelectedLamp.ListLampDrivers[i].BlueValue = App.Bluetooth.BlueValue;
                                        SelectedLamp.ListLampDrivers[i].WhiteValue = App.Bluetooth.WhiteValue;
                                        SelectedLamp.ListLampDrivers[i].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                                        await Task.Delay(600);
                                    }
                                    else
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount++;
                                        await Task.Delay(600);
                                    }
                                }
                                else
                                {
                                    //Selezionato da un gruppo
                                    SelectedLamp.ListLampDrivers[i].RedValue = 255;
                                    SelectedLamp.ListLampDrivers[i].GreenValue = 255;
                                    SelectedLamp.ListLampDrivers[i].BlueValue = 255;
                                    SelectedLamp.ListLampDrivers[i].WhiteValue = 255;
                                    SelectedLamp.ListLampDrivers[i].BllWhiteValue = 1000;
                                }
                            }
                        }
                    }
                    else if ((ListLampDrivers[currentdriver].RedValue == -1) || (ListLampDrivers[currentdriver].GreenValue == -1) || (ListLampDrivers[currentdriver].BlueValue == -1) || (ListLampDrivers[currentdriver].WhiteValue == -1))
                    {
                        if (CurrentGroup == null)
                        {
                            // Example: if WhiteValue is -1 and the read fails on the first two
                            // passes, RetryConnectionCount reaches 2. The loop goes on only while
                            // 2 is below CONNECTION_ATTEMPTS_MAX.
                            if (await TryToReadColor(ListLampDrivers[currentdriver].BllAddress))
                            {
                                SelectedLamp.ListLampDrivers[currentdriver].IsDriverOn = App.Bluetooth.Output;
                                SelectedLamp.ListLampDrivers[currentdriver].RedValue = App.Bluetooth.RedValue;
                                SelectedLamp.ListLampDrivers[currentdriver].GreenValue = App.Bluetooth.GreenValue;
                                SelectedLamp.ListLampDrivers[currentdriver].BlueValue = App.Bluetooth.BlueValue;
                                SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = App.Bluetooth.WhiteValue;
                                SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                            }
                            else
                            {
                                bRetryConnection = true;
                                RetryConnectionCount++;
                                await Task.Delay(600);
                                continue;
                            }

                        }
                        else
                        {
                            //Selezionato da un gruppo
                            SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                            SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;

                        }

                    }

                } while ((RetryConnectionCount < CONNECTION_ATTEMPTS_MAX) && (bRetryConnection == true));

                // The flag is false only when the last pass had no failure, so ending the loop
                // because the cap was reached leads to the error branch.
                if (bRetryConnection == false)
                {
                    // Success shows the canvas and the back button but keeps the refresh button
                    // hidden.
                    WaitIndicator.IsRunning = false;
                    canvasView.IsVisible = true;
                    btnRefresh.IsVisible = false;
                    btnBack.IsVisible = true;
                    lblMsgError.Text = "";
                    lblMsgError.IsVisible = false;
                    return true;
                }
                else
                {
                    // Out of attempts: the BLE error alert is shown and the wait-state layout set
                    // at the start is left for the alert handling.
                    AlertErrorBLE(false);
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception returns false without restoring the controls hidden at the start.
                return false;
            }
        }

        /// <summary>
        /// Returns true only if GetDeviceReadColor reports success; callers then copy the color
        /// fields out of App.Bluetooth right away, before another reset or read replaces them.
        /// </summary>
        private async Task<bool> TryToReadColor(string Address)
        {
            try
            {
                // The reset comes before the read so that a failed read leaves no earlier driver's
                // values behind.
                App.Bluetooth.ResetColorValues();
                if (await App.Bluetooth.GetDeviceReadColor(Address))
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                // An exception from the read counts as a failed read, so the caller handles it
                // through its retry path.
                return false;
            }
        }

        /// <summary>
        /// Passes the DALI connection check only when App.Bluetooth.strFwVer is not the empty
        /// string, so the firmware version has to be filled in by the check call that runs before
        /// this.
        /// </summary>
        private bool ResultCheckConnection()
        {
            try
            {
                // The comparison uses only what the previous GetDeviceCheckConnection left in
                // strFwVer; this method does not call the device.
                if (App.Bluetooth.strFwVer != "")
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        //get touch
        void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            try
            {

                // Touch coordinates arrive in view units and the controls work in canvas pixels,
                // so the point is converted first (see ConvertToPixel).
                var eventPix = ConvertToPixel(args.Location);

                // Only the first control always receives the touch; the second receives it only
                // when currentdriver2 is above -1, which marks a second driver on screen.
                if (lstCustomControls.Count > 0 && curcntrlindex <= lstCustomControls.Count)
                {
                    // eventPix is passed by ref, so if the first control changes the point, the
                    // second control receives the changed point.
                    lstCustomControls[0].ManageTouchEvents(args, ref eventPix);
                    if (currentdriver2 > -1)
                        lstCustomControls[1].ManageTouchEvents(args, ref eventPix);
                }
            }
            catch (Exception)
            { }

        }
        //paint

        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {

            // Any exception during painting ends the paint quietly, which leaves the canvas only
            // partly drawn for that frame.
            try
            {
                // The canvas is kept in CurrentCanvas so that other code can reach the surface
                // from the latest paint; it is valid only for the paint in progress.
                CurrentCanvas = args.Surface.Canvas;
                // Clearing first removes the previous frame, so each paint redraws every control
                // from scratch.
                CurrentCanvas.Clear();

                DrawControls(CurrentCanvas);

                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
            }
            catch
            {
                return;
            }
        }


        /// <summary>
        /// Draws the controls in list order, so a later control is painted over an earlier one
        /// where they overlap. A null or empty list draws nothing.
        /// </summary>
        void DrawControls(SKCanvas canvas)
        {
            try
            {
                if ((lstCustomControls != null) && (lstCustomControls.Count() > 0))
                {
                    foreach (var c in lstCustomControls)
                    {
                        // Only items that are ICUstomControl are drawn; any other item is skipped.
                        if (c is ICUstomControl)
                        {
                            c.Draw(canvas);
                        }
                    }
                }
            }
            catch (Exception)
            { }

        }

        #region Image
        /// <summary>
        /// Finds the pixel of bmp whose hue and saturation are closest to color and returns its
        /// position; if no pixel beats the starting limit, the bitmap's centre is returned.
        /// </summary>
        SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
        {

            // The centre is the fallback, for example (50, 40) for a 100×80 bitmap, used when no
            // pixel qualifies or an exception stops the scan.
            var result = new SKPoint(bmp.Width / 2, bmp.Height / 2);

            try
            {
                // Only a pixel whose combined difference is below 100 can be chosen. SkiaSharp's
                // ToHsv gives hue in 0–360 and saturation in 0–100, so a pixel that is far off in
                // hue is never picked.
                float delta = 100;

                // The scan goes column by column (x outer, y inner); with the strict less-than
                // test below, the first pixel found at the lowest difference wins a tie.
                for (int x = 0; x < bmp.Width; x++)
                {
                    for (int y = 0; y < bmp.Height; y++)
                    {
                        var current = bmp.GetPixel(x, y);
                        // Pure black pixels, with all three channels at 0, are skipped; usually
                        // these are the background around a color wheel.
                        if ((current.Red > 0) || (current.Green > 0) || (current.Blue > 0))
                        {
                            float H;
                            float S;
                            float V;
                            float H1;
                            float S1;
                            float V1;

                            current.ToHsv(out H, out S, out V);
                            color.ToHsv(out H1, out S1, out V1);

                            // Brightness (V) is ignored. Example: target hue 120 and saturation
                            // 100 against pixel hue 118 and saturation 90 gives 2 + 10 = 12. Hue
                            // is a plain difference with no wrap-around, so 350 and 10 give 340.
                            var tmpdelta = Math.Abs(H - H1);
                            tmpdelta += Math.Abs(S - S1);

                            if (tmpdelta < delta)
                            {
                                delta = tmpdelta;
                                result = new SKPoint(x, y);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {


            }
            return result;
        }
        #endregion



        #region Utility

        /// <summary>
        /// Scales a view-space point to canvas pixels by the ratio of canvas size to view size.
        /// Example: a canvas 1080 pixels wide in a view 360 wide maps X = 100 to 300.
        /// </summary>
        SKPoint ConvertToPixel(Point pt)
        {
            return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width),
                               (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
        }

        /// <summary>
        /// Sends nothing in sample mode. With no connected device it reinitializes the application
        /// and returns without sending. Otherwise it sends the on/off change first and then the
        /// value command for the control's type.
        /// </summary>
        async void SendCommand(CircadianIntensityAndTempColorSettingsPage.ICUstomControl cntrl)
        {
            if (isSample == false)
            {
                try
                {
                    if (App.Bluetooth.ConnectedDevice == null)
                    {
                        // InitApplication runs instead of any command, so this change to the
                        // control is not sent.
                        InitApplication();
                        return;
                    }

                    if (App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
                    {
                        // The cast decides the overload when the code is compiled: a WWControl
                        // goes to the direct/indirect version, and every other control goes to the
                        // single-channel version.
                        if (cntrl is WWControl)
                            await SendOnOff((WWControl)cntrl);
                        else
                            await SendOnOff(cntrl);


                        switch (cntrl.controltype)
                        {
                            case ControlDriver.RGB:
                                // RGB and RGBW controls both go to SendRGBCommand, which receives
                                // the control cast to RGBControl.
                                await SendRGBCommand((RGBControl)cntrl);
                                break;
                            case ControlDriver.RGBW:
                                await SendRGBCommand((RGBControl)cntrl);
                                break;
                            case ControlDriver.W:
                                // SendWhiteCommand is async void and is not awaited, so
                                // SendCommand can finish before the white command has been sent.
                                SendWhiteCommand((BaseControl)cntrl);
                                break;
                            case ControlDriver.TW:
                                // The TW command also gets strBllAddress and isGroup, which are
                                // page state and are not taken from CurrentGroup here.
                                await SendTWCommand((TWControl)cntrl, strBllAddress, isGroup);
                                break;
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }

        //WW CONTROL
        async Task<Boolean> SendOnOff(WWControl cntrl)
        {


            // The direct and indirect channels are handled separately, and each only when its
            // ischanged flag is set. A channel turns off when it is on and its dimmer truncates to
            // 0, and turns on when it is off and its dimmer truncates to at least 1. Always
            // returns true, even after an exception.
            try
            {
                if (CurrentGroup == null)
                {
                    if (cntrl.ischangedDirect == true)
                    {
                        // Truncation means a dimmer of 0.7 counts as 0, so the channel is switched
                        // off.
                        if ((cntrl.isDirectOn == true) && ((int)cntrl.valuedimmerDirect == 0))
                        {
                            // A single lamp is addressed by the driver's own BllAddress. The
                            // command ending in WF1000 is the one sent on the switch-off path, and
                            // WF1001 is the one sent on the switch-on path.
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
                            // The local state is updated right after the send, before the 600 ms
                            // pause that spaces consecutive commands.
                            cntrl.isDirectOn = false;
                            cntrl.whitechannel = 0;
                            await Task.Delay(600);
                        }
                        else if ((cntrl.isDirectOn == false) && ((int)cntrl.valuedimmerDirect > 0))
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
                            cntrl.isDirectOn = true;
                            await Task.Delay(600);
                        }
                    }

                    // The indirect channel uses CurrentDriverIndirect, so its command goes to a
                    // different driver address from the direct one.
                    if (cntrl.ischangedIndirect == true)
                    {
                        if ((cntrl.isIndirectOn == true) && ((int)cntrl.valueDimmerIndirect == 0))
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1000", true);
                            cntrl.isIndirectOn = false;
                            cntrl.whitechannel = 0;
                            await Task.Delay(600);
                        }
                        else if ((cntrl.isIndirectOn == false) && ((int)cntrl.valueDimmerIndirect > 0))
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1001", true);
                            cntrl.isIndirectOn = true;
                            await Task.Delay(600);
                        }
                    }
                }
                else
                {
                    if (cntrl.ischangedDirect == true)
                    {
                        if ((cntrl.isDirectOn == true) && ((int)cntrl.valuedimmerDirect == 0))
                        {

                            // For a group, the channel number comes from
                            // CurrentGroup.GetcmdNumber, with "B" for direct and "C" for indirect,
                            // followed by 0 for off or 1 for on.
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "0", true);
                            // In the group branch the pause comes before the local state update,
                            // the reverse of the single-lamp branch.
                            await Task.Delay(600);
                            cntrl.whitechannel = 0;
                            cntrl.isDirectOn = false;
                        }
                        else if ((cntrl.isDirectOn == false) && ((int)cntrl.valuedimmerDirect > 0))
                        {

                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "1", true);
                            await Task.Delay(600);
                            cntrl.isDirectOn = true;
                        }
                    }

                    if (cntrl.ischangedIndirect == true)
                    {
                        if ((cntrl.isIndirectOn == true) && ((int)cntrl.valueDimmerIndirect == 0))
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C").ToString() + "0", true);
                            await Task.Delay(600);
                            cntrl.whitechannel = 0;
                            cntrl.isIndirectOn = false;
                        }
                        else if ((cntrl.isIndirectOn == false) && ((int)cntrl.valueDimmerIndirect > 0))
                        {

                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C").ToString() + "1", true);
                            await Task.Delay(600);
                            cntrl.isIndirectOn = true;
                        }
                    }
                }
            }
            catch
            {

            }
            return true;


        }

        /// <summary>
        /// Handles a control with one channel: switching off when the dimmer truncates to 0 while
        /// on, and switching on when it is 1 or more while off. Switching off also zeroes the
        /// driver's color values and changes the scene label. Always returns true.
        /// </summary>
        async Task<Boolean> SendOnOff(ICUstomControl cntrl)
        {
            try
            {
                if (CurrentGroup == null)
                {
                    // (int)valuedimmer == 0 holds for any dimmer in (-1, 1), so the DALI command
                    // below gets a table index from 0 to 9 rather than exactly 0.
                    if ((cntrl.IsLampOn == true) && ((int)cntrl.valuedimmer == 0))
                    {
                        // DALI lamps are addressed through the BLL DALI interface found from the
                        // lamp id, with the first driver's BllAddress and a three-digit value;
                        // "D3" pads with zeros, so 7 becomes 007.
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);// DALI
                        else
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);// BLL

                        cntrl.IsLampOn = false;

                        cntrl.whitechannel = 0;

                        // The stored color values are zeroed on switch-off, so they no longer hold
                        // the last color shown before the lamp was turned off.
                        cntrl.CurrentDriver.WhiteValue = 0;
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;

                        // The scene label shows the ON text while the lamp is off and the OFF text
                        // while it is on, so it offers the opposite action.
                        lblScene_4.Text = AppResources.txtScene_4_ON;
                        await Task.Delay(600);


                    }
                    else if ((cntrl.IsLampOn == false) && ((int)cntrl.valuedimmer > 0))
                    {
                        // When switching on, only non-DALI lamps get a command here; a DALI lamp
                        // is turned on by the level command sent after this.
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);// BLL


                        cntrl.IsLampOn = true;
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                        await Task.Delay(600);

                    }
                }
                else
                {
                    if ((cntrl.IsLampOn == true) && ((int)cntrl.valuedimmer == 0))
                    {
                        lblScene_4.Text = AppResources.txtScene_4_ON;
                        // One group command is sent for each entry in the driver's LstCommandType,
                        // each followed by 600 ms. With an empty list nothing is sent, but the
                        // state below still changes.
                        foreach (string cmd in cntrl.CurrentDriver.LstCommandType)
                        {
                            if (CurrentGroup.HasGroupDaliDriver == true)
                            {
                                // Groups made only of DALI drivers get no BLL off command, but the
                                // 600 ms pause still runs for each entry.
                                if (CurrentGroup.HasGroupOnlyDaliDriver == false)
                                    await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);// BLL
                            }
                            else
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);// BLL





                            await Task.Delay(600);
                        }

                        cntrl.whitechannel = 0;

                        cntrl.CurrentDriver.WhiteValue = 0;
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;

                        cntrl.IsLampOn = false;

                    }
                    else if ((cntrl.IsLampOn == false) && ((int)cntrl.valuedimmer > 0))
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                        foreach (string cmd in cntrl.CurrentDriver.LstCommandType)
                        {
                            // Both branches send the same group on command, so DALI content makes
                            // no difference to switching a group on.
                            if (CurrentGroup.HasGroupDaliDriver == true)
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);// BLL
                            else
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);// BLL

                            await Task.Delay(600);
                        }

                        cntrl.IsLampOn = true;

                    }
                }
            }


            catch (Exception)
            {


            }
            return true;
        }

        // SEND COMMAND W controls
        async void SendWhiteCommand(BaseControl cntrl)
        {
            // Stores the dimmer as BllWhiteValue on a 0–1000 scale (valuedimmer times ten, rounded
            // by Convert.ToInt32) and sends it. For a single lamp, only a BLL DALI lamp gets a
            // command here.
            try
            {
                if (CurrentGroup == null)
                {

                    // Example: a dimmer of 45.3 gives 453. Convert.ToInt32 rounds a half to the
                    // even neighbour, so 45.25 gives 452.
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);


                    if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);


                }
                else
                {
                    cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);
                    if (CurrentGroup.HasGroupDaliDriver == true)
                    {
                        // Groups with a DALI driver send the saved ManageExceptionGroup red, green
                        // and blue with the new white, so changing the white does not reset the
                        // colors.
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, ManageExceptionGroup_Red, ManageExceptionGroup_Green, ManageExceptionGroup_Blue, false, true, true);
                    }
                    else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
                    {
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, ManageExceptionGroup_Red, ManageExceptionGroup_Green, ManageExceptionGroup_Blue, false, true, true);
                    }
                    else
                    {
                        // All other groups send 0 for red, green and blue together with the white
                        // value.
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a", cntrl.CurrentDriver.BllWhiteValue, 0, 0, 0, false, true, true);
                    }
                    // The white value is saved so that later group color commands can send it
                    // alongside new red, green and blue values.
                    ManageExceptionGroup_White = cntrl.CurrentDriver.BllWhiteValue;

                }
            }

            catch (Exception)
            {

            }
        }




        #endregion


    }
}
