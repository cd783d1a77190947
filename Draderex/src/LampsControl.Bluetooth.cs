/*
 * Sets up the shared Bluetooth adapter, connects to a lamp's drivers and fills in their color
 * values, paints the page's custom controls, and turns touches and control changes into text
 * commands sent over Bluetooth. TryToConnect runs a retry loop that checks or reads each driver
 * through ResultCheckConnection or TryToReadColor and writes the results into
 * SelectedLamp.ListLampDrivers. Touches reach the controls through ConvertToPixel, and SendCommand
 * sends any on/off change through SendOnOff before the color or white command for the control's
 * type. Page state picks the command form: CurrentGroup selects group (LG) over single-driver (LN)
 * addressing, and a first driver named BLL DALI switches to DALI handling. Most methods swallow
 * exceptions, so a failure shows only as a false result or a command not sent.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        #region BLE METHODS
        //Function to set bluetooth adapter
        async void InitBluetooth()
        {
            // Creates the shared adapter on first use only, so later calls reuse App.Bluetooth. A
            // scan starts only when the adapter reports Bluetooth on, and any exception is
            // dropped. Because the method is async void, callers cannot await the scan or see its
            // failures.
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
            catch (Exception)
            {
            }
        }

        //Function to try to connect
        private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
        {
            // Returns true only when the loop ends with no retry pending. It returns false on an
            // empty list, after the attempts run out (once AlertErrorBLE has been called) or on
            // any exception. ListLampDrivers is read by index while results go into
            // SelectedLamp.ListLampDrivers at the same index, so the two lists must line up index
            // for index, and currentdriver must be valid in both.
            try
            {
                #region Indirect part
                //Bool that tells if it's an Indirect Lamp
                bool LampDirectIndirect = false;

                //Start the ActivityIndicator and reset values
                WaitIndicator.IsRunning = true;
                // Hides the canvas and the buttons and clears the error label while the indicator
                // runs, so the user cannot act during the connection attempts.
                canvasView.IsVisible = false;
                btnRefresh.IsVisible = false;
                btnBack.IsVisible = false;
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnSwitch.IsVisible = false;

                //Check if the list of Boards are not null
                if (ListLampDrivers.Count == 0)
                    return false;

                // The lamp counts as direct/indirect as soon as any driver's device type is B or
                // C, compared without regard to case. In that case the reads below cover every
                // driver instead of only currentdriver.
                foreach (var item in ListLampDrivers)
                {
                    if (item.BllDeviceType.ToUpper() == "B" || item.BllDeviceType.ToUpper() == "C")
                    {
                        //It's an Indirect Lamp
                        LampDirectIndirect = true;
                        break;
                    }
                }
                #endregion

                #region Read values

                //Start the count of current connection attempts
                RetryConnectionCount = 0;
                // Each pass clears the retry flag. Any failed step sets it again, raises
                // RetryConnectionCount and calls continue, which in a do-while jumps to the loop
                // condition. With a limit of 3 and three failures, three passes run and the loop
                // ends with bRetryConnection still true.
                do
                {
                    //Set value
                    bRetryConnection = false;

                    // Runs at the start of every pass, before any connect, check or read, so each
                    // attempt begins from the adapter's reset color state rather than from what
                    // the previous pass left.
                    App.Bluetooth.ResetColorValues();

                    #region New Code for Full Operations

                    // With FullOperations the device is first connected by its BllSName and sent
                    // its password. After that, the DALI, direct/indirect and single-driver
                    // handling is the same as in the branch without full operations.
                    if (FullOperations)
                    {
                        // A failed connect counts as a failed attempt (see the else at the end of
                        // this branch), and nothing is checked or read.
                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[currentdriver].BllSName))
                        {
                            // The password is sent before any check or read, and its result is not
                            // looked at.
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[currentdriver].BllHwPassword);

                            // The DALI test always looks at the first driver of SelectedLamp, not
                            // at the list passed in. For DALI, only the connection is checked and
                            // no color is read from the device.
                            if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                // With a group selected the device is not queried. The current
                                // driver gets full defaults instead: 255 for each channel and a
                                // BllWhiteValue of 1000.
                                if (CurrentGroup == null)
                                {
                                    if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                                    {
                                        // A check that completes but leaves no firmware version
                                        // counts as a failed attempt and waits 200 ms before the
                                        // loop condition is tested.
                                        if (!ResultCheckConnection())
                                        {
                                            bRetryConnection = true;
                                            RetryConnectionCount++;
                                            await Task.Delay(200);
                                            continue;
                                        }
                                        else
                                        {
                                            // A -1 in any channel marks values never read. In that
                                            // case all four channels become 255 and BllWhiteValue
                                            // becomes 1000, while values already known are kept as
                                            // they are.
                                            if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 ||
                                                SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 ||
                                                SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 ||
                                                SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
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
                                        await Task.Delay(200);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                        continue;
                                    }
                                }
                                else
                                {
                                    SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                }
                            }
                            else if (LandScape || LampDirectIndirect)
                            {
                                // Every driver with an unread channel is read in turn, and each
                                // successful read is followed by a 600 ms pause before the next
                                // driver.
                                for (int i = 0; i < ListLampDrivers.Count; i++)
                                {
                                    if (ListLampDrivers[i].RedValue == -1 ||
                                        ListLampDrivers[i].GreenValue == -1 ||
                                        ListLampDrivers[i].BlueValue == -1 ||
                                        ListLampDrivers[i].WhiteValue == -1)
                                    {
                                        //Lock device if group call
                                        if (CurrentGroup == null)
                                        {
                                            // On success the adapter's Output and color fields are
                                            // copied into SelectedLamp's driver at the same index
                                            // i.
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
                                                // This continue belongs to the for loop, so the
                                                // remaining drivers are still tried in this pass.
                                                // The retry flag stays set, so the do-while runs
                                                // again after the for loop ends. On that pass,
                                                // drivers whose values in ListLampDrivers are no
                                                // longer -1 are skipped.
                                                bRetryConnection = true;
                                                RetryConnectionCount++;
                                                await Task.Delay(600);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                                continue;
                                            }
                                        }
                                        else
                                        {
                                            SelectedLamp.ListLampDrivers[i].RedValue = 255;
                                            SelectedLamp.ListLampDrivers[i].GreenValue = 255;
                                            SelectedLamp.ListLampDrivers[i].BlueValue = 255;
                                            SelectedLamp.ListLampDrivers[i].WhiteValue = 255;
                                            SelectedLamp.ListLampDrivers[i].BllWhiteValue = 1000;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Only currentdriver is handled here. If all four of its channels
                                // are already known, nothing is sent to the device and the pass
                                // succeeds at once.
                                if (ListLampDrivers[currentdriver].RedValue == -1 ||
                                    ListLampDrivers[currentdriver].GreenValue == -1 ||
                                    ListLampDrivers[currentdriver].BlueValue == -1 ||
                                    ListLampDrivers[currentdriver].WhiteValue == -1)
                                {
                                    //Lock device if group call
                                    if (CurrentGroup == null)
                                    {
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
                                            // A failed read sets the retry and waits 600 ms. Here
                                            // continue jumps straight to the do-while condition,
                                            // since no inner loop encloses it.
                                            bRetryConnection = true;
                                            RetryConnectionCount++;
                                            await Task.Delay(600);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                        SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                    }
                                }
                            }

                        }
                        else
                        {

                            // A failed connect waits 200 ms before the loop condition decides
                            // whether another attempt runs.
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            await Task.Delay(200);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                            continue;
                        }
                    }
                    #endregion
                    #region Old Code
                    else
                    {
                        //Check for BLL DALI
                        if(SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {
                            // Without FullOperations the same DALI check and defaults run against
                            // whatever connection the adapter already has, with no connect or
                            // password step first.
                            if (CurrentGroup == null)
                            {
                                if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                                {
                                    if (!ResultCheckConnection())
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount++;
                                        await Task.Delay(200);
                                        continue;
                                    }
                                    else
                                    {
                                        if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 ||
                                            SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 ||
                                            SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 ||
                                            SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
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
                                    await Task.Delay(200);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                    continue;
                                }
                            }
                            else 
                            {
                                SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                            }
                        }
                        else if (LandScape || LampDirectIndirect)
                        {
                            for (int i = 0; i < ListLampDrivers.Count; i++)
                            {
                                if (ListLampDrivers[i].RedValue == -1 ||
                                    ListLampDrivers[i].GreenValue == -1 ||
                                    ListLampDrivers[i].BlueValue == -1 ||
                                    ListLampDrivers[i].WhiteValue == -1)
                                {
                                    //Try to read the color
                                    //Lock device if group call
                                    if (CurrentGroup == null)
                                    {
                                        // Same per-driver read as in the full-operations branch. A
                                        // failure continues the for loop rather than the do-while,
                                        // so later drivers are still read in this pass.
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
                                            await Task.Delay(600);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        SelectedLamp.ListLampDrivers[i].RedValue = 255;
                                        SelectedLamp.ListLampDrivers[i].GreenValue = 255;
                                        SelectedLamp.ListLampDrivers[i].BlueValue = 255;
                                        SelectedLamp.ListLampDrivers[i].WhiteValue = 255;
                                        SelectedLamp.ListLampDrivers[i].BllWhiteValue = 1000;
                                    }
                                }
                            }
                        }
                        else
                        {
                            if (ListLampDrivers[currentdriver].RedValue == -1 ||
                                ListLampDrivers[currentdriver].GreenValue == -1 ||
                                ListLampDrivers[currentdriver].BlueValue == -1 ||
                                ListLampDrivers[currentdriver].WhiteValue == -1)
                            {
                                //Try to read the color
                                //Lock device if group call
                                if (CurrentGroup == null)
                                {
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
                                        // After a failed read of the single current driver, the
                                        // 600 ms wait comes before the loop condition is tested.
                                        await Task.Delay(600);    //  Adding a delay here as it seems that performing twice CheckConnection and ReadColor if Unit is not on the network slow down things quite a bit
                                        continue;
                                    }
                                }
                                else
                                {
                                    SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
                                    SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                }
                            }
                        }
                    }
                    #endregion
                } while (RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && bRetryConnection);
                #endregion

                //If the connection succeds then display the values
                if (!bRetryConnection)
                {
                    //Stop the indicator, display the screen and hide the retry and back button
                    WaitIndicator.IsRunning = false;
                    // On success the canvas and the back button appear, the refresh button stays
                    // hidden and the error label is cleared.
                    canvasView.IsVisible = true;
                    btnRefresh.IsVisible = false;
                    btnBack.IsVisible = true;
                    lblMsgError.Text = "";
                    lblMsgError.IsVisible = false;
                    return true;
                }
                else
                {
                    // After the last failed attempt the error is reported through AlertErrorBLE
                    // with false, and the caller gets false.
                    AlertErrorBLE(false);
                    return false;
                }

            }
            catch (Exception)
            {
                // Any exception ends all attempts and returns false, without the error alert.
                return false;
            }
        }

        //Function to read the color of a lamp if the values are 0 (nothching yet)
        private async Task<bool> TryToReadColor(string Address)
        {
            // ResetColorValues runs right before the read, so the values the caller copies
            // afterwards come from the adapter state left by this read. The result is
            // GetDeviceReadColor's own, or false if anything throws.
            try
            {
                App.Bluetooth.ResetColorValues();
                if (await App.Bluetooth.GetDeviceReadColor(Address))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //Function to try to connect
        private bool ResultCheckConnection()
        {
            // A connection check counts as passed only when the adapter's firmware version string
            // is not empty after it. Any exception counts as failed.
            try
            {
                if (App.Bluetooth.strFwVer != "")
                    return true;
                else
                    return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


        #region EFFECTS
        private void OnTouchEffectAction(object sender, TouchTracking.TouchActionEventArgs args)
        {
            try
            {
                // Touch locations arrive in view units. ConvertToPixel scales them to the canvas
                // pixel grid the controls are drawn in.
                SKPoint pPoint = ConvertToPixel(args.Location);

                //Circlecontrol
                if (lstCustomControls.Count > 0 && curcntrlindex <= lstCustomControls.Count)
                {
                    // pPoint is passed by reference, so any change the first control makes is what
                    // the second control receives. The second control gets touches only while
                    // currentdriver2 is above -1, which needs at least two controls in the list.
                    lstCustomControls[0].ManageTouchEvents(args, ref pPoint);
                    if (currentdriver2 > -1)
                        lstCustomControls[1].ManageTouchEvents(args, ref pPoint);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region PAINT METHODS

        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                // Each paint clears the canvas and redraws every control, so the controls must
                // draw their full state each time. CurrentCanvas keeps a reference to this paint's
                // canvas.
                CurrentCanvas = args.Surface.Canvas;
                CurrentCanvas.Clear();
                DrawControls(CurrentCanvas);
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
            }
            catch
            {
            }
        }

        void DrawControls(SKCanvas canvas)
        {
            try
            {
                if (lstCustomControls != null)
                {
                    if (lstCustomControls.Count() > 0)
                    {
                        //Circles
                        foreach (object ctrl in lstCustomControls)
                        {
                            // Items that do not implement ICUstomControl are skipped. A null or
                            // empty list leaves only the cleared canvas.
                            if (ctrl is ICUstomControl)
                                ((ICUstomControl)ctrl).Draw(canvas);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
        {
            // Falls back to the bitmap center when no pixel scores below the starting threshold of
            // 100, or when reading pixels throws.
            SKPoint ptPosition = new SKPoint(bmp.Width / 2, bmp.Height / 2);
            try
            {
                float difference = 100;
                for (int x = 0; x < bmp.Width; ++x)
                {
                    for (int y = 0; y < bmp.Height; ++y)
                    {
                        SKColor c = bmp.GetPixel(x, y);
                        // Pure black pixels are skipped, so even a black target color can only
                        // match a pixel that is not black.
                        if (c.Red > 0 || c.Green > 0 || c.Blue > 0)
                        {
                            float hue, sat, val;
                            c.ToHsv(out hue, out sat, out val);
                            float hue2, sat2, val2;
                            color.ToHsv(out hue2, out sat2, out val2);
                            // The score adds the hue and saturation differences and ignores
                            // brightness. With SkiaSharp's HSV (hue 0 to 360, saturation 0 to
                            // 100), a pixel at hue 118 and saturation 90 scores 2 + 10 = 12
                            // against hue 120 and saturation 100. Hue is not wrapped, so 359
                            // against 1 scores 358.
                            float colorDifferent = Math.Abs(hue - hue2);
                            colorDifferent += Math.Abs(sat - sat2);

                            // Strict less-than keeps the first pixel among equal scores. The scan
                            // goes column by column from the left, each column from top to bottom.
                            if (colorDifferent < difference)
                            {
                                difference = colorDifferent;
                                ptPosition = new SKPoint(x, y);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return ptPosition;
        }
        #endregion

        #region MULTIGROUP LOGIC

        SKPoint ConvertToPixel(Point pt)
        {
            // Scales by the ratio of canvas pixels to view units on each axis. For example, a
            // canvas 1080 pixels wide in a view 360 units wide turns an X of 100 into 300.
            return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width),
                                  (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
        }

        async void SendCommand(ICUstomControl cntrl)
        {
            // In sample mode no command is ever sent.
            if (isSample)
                return;
            try
            {


                // Without a connected device, the application is initialised again instead, and
                // this change sends no command.
                if (App.Bluetooth.ConnectedDevice == null)
                {
                    InitApplication();
                    return;
                }
                // On/off goes first, so the control's on/off flags are up to date before the value
                // command is built. The WWControl overload handles the separate direct and
                // indirect channels.
                if (App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
                {
                    //Turn off if it's neccesary
                    if (cntrl is WWControl)
                        await SendOnOff((WWControl)cntrl);
                    else
                        await SendOnOff(cntrl);

                    //Send commands
                    switch (cntrl.controltype)
                    {
                        // RGB and RGBW both go through SendRGBCommand, which always sends white
                        // together with red, green and blue. The W and WW calls are made without
                        // await.
                        case ControlDriver.RGB:
                            await SendRGBCommand((RGBControl)cntrl);
                            break;
                        case ControlDriver.RGBW:
                            await SendRGBCommand((RGBControl)cntrl);
                            break;
                        case ControlDriver.W:
                            SendWhiteCommand((BaseControl)cntrl);
                            break;
                        case ControlDriver.TW:
                            await SendTWCommand((TWControl)cntrl);
                            break;
                        case ControlDriver.WW:
                            SendWWCommand((WWControl)cntrl);
                            break;
                        default:
                            break;
                    }

                }
            }
            catch
            {
            }
        }


        /// <summary>
        /// Function to turn off or on a TW control
        /// </summary>
        /// <param name="cntrl"></param>
        /// <returns></returns>
        async Task<bool> SendOnOff(WWControl cntrl)
        {
            // Each of the direct and indirect channels is handled only if its changed flag is set.
            // A channel marked on whose dimmer truncates to 0 is switched off, and one marked off
            // whose dimmer is 1 or more is switched on. Any other combination sends nothing.
            try
            {
                //Direct part
                if (CurrentGroup == null)
                {
                    if (cntrl.ischangedDirect)
                    {
                        if (cntrl.isDirectOn == true && (int)cntrl.valuedimmerDirect == 0)
                        {
                            // Single-driver form: LN plus the driver's BllAddress, then WF1000 to
                            // switch off or WF1001 to switch on. Each command is followed by a 600
                            // ms wait.
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
                            cntrl.isDirectOn = false;
                            cntrl.whitechannel = 0;
                            await Task.Delay(600);
                        }
                        else if (cntrl.isDirectOn == false && (int)cntrl.valuedimmerDirect > 0)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
                            cntrl.isDirectOn = true;
                            await Task.Delay(600);
                        }
                    }
                    if (cntrl.ischangedIndirect)
                    {
                        if (cntrl.isIndirectOn == true && (int)cntrl.valueDimmerIndirect == 0)
                        {
                            // The indirect channel has its own driver, CurrentDriverIndirect.
                            // Switching it off also clears the shared whitechannel.
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1000", true);
                            cntrl.isIndirectOn = false;
                            cntrl.whitechannel = 0;
                            await Task.Delay(600);
                        }
                        else if (cntrl.isIndirectOn == false && (int)cntrl.valueDimmerIndirect > 0)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1001", true);
                            cntrl.isIndirectOn = true;
                            await Task.Delay(600);
                        }
                    }
                }
                else
                {
                    //Group part
                    if (cntrl.ischangedDirect)
                    {
                        if (cntrl.isDirectOn == true && (int)cntrl.valuedimmerDirect == 0)
                        {
                            // Group form: the command number comes from CurrentGroup.GetcmdNumber,
                            // with B for the direct channel and C for the indirect one, followed
                            // by 0 for off or 1 for on.
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B") + "0", true);
                            await Task.Delay(600);
                            cntrl.whitechannel = 0;
                            cntrl.isDirectOn = false;
                        }
                        else if (cntrl.isDirectOn == false && (int)cntrl.valuedimmerDirect > 0)
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B") + "1", true);
                            await Task.Delay(600);
                            cntrl.isDirectOn = true;
                        }
                    }
                    if (cntrl.ischangedIndirect)
                    {
                        if (cntrl.isIndirectOn == true && (int)cntrl.valueDimmerIndirect == 0)
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C") + "0", true);
                            await Task.Delay(600);
                            cntrl.whitechannel = 0;
                            cntrl.isIndirectOn = false;
                        }
                        else if (cntrl.isIndirectOn == false && (int)cntrl.valueDimmerIndirect > 0)
                        {
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C") + "1", true);
                            await Task.Delay(600);
                            cntrl.isIndirectOn = true;
                        }
                    }
                }
            }
            catch
            {
            }
            // Always returns true, whatever was sent or thrown.
            return true;
        }

        /// <summary>
        /// Function to turn off or on a RGBW control
        /// </summary>
        /// <param name="cntrl"></param>
        /// <returns></returns>
        async Task<bool> SendOnOff(ICUstomControl cntrl)
        {
            // Acts only on a change of state. It switches off when IsLampOn is true and the dimmer
            // truncates to 0, and switches on when IsLampOn is false and the dimmer is at least 1.
            // The scene label is then set to the opposite action.
            try
            {
                //Turn off/on single lamp
                if (CurrentGroup == null)
                {
                    //Turn ON / OFF      
                    if (cntrl.IsLampOn == true && (int)cntrl.valuedimmer == 0)
                    {
                        //Check for Switch is BLL DALI then send DALI command
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                        {
                            // DALI off goes to the lamp's DALI interface. It names the driver's
                            // address after a, and after d a three-digit value from the DALI table
                            // for ten times the dimmer, truncated. That value is below ten here,
                            // since the dimmer truncates to 0.
                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa"
                            + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
                        }

                        // Switching off also zeroes whitechannel and the driver's stored channels,
                        // so a following SendRGBCommand sees an all-zero color.
                        cntrl.IsLampOn = false;
                        cntrl.whitechannel = 0;
                        cntrl.CurrentDriver.WhiteValue = 0;
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;
                        this.lblScene_4.Text = AppResources.txtScene_4_ON;
                        await Task.Delay(600);
                    }
                    else if (cntrl.IsLampOn == false && (int)cntrl.valuedimmer > 0)
                    {
                        //Check for Switch is BLL DALI then send DALI command
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
                        {
                            // For DALI, switching on sends no separate command from here; only the
                            // state flag and the label change.
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
                        }

                        cntrl.IsLampOn = true;
                        this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                        await Task.Delay(600);
                    }
                }
                else
                {
                    if (cntrl.IsLampOn == true && (int)cntrl.valuedimmer == 0)
                    {
                        this.lblScene_4.Text = AppResources.txtScene_4_ON;
                        // Sends one WF1000 per entry in LstCommandType, each followed by 600 ms.
                        // The entry is not used in the text, so every pass sends the same command.
                        // A group made only of DALI drivers sends nothing but still waits.
                        foreach (String Command in cntrl.CurrentDriver.LstCommandType)
                        {
                            if (CurrentGroup.HasGroupDaliDriver)
                            {
                                if (!CurrentGroup.HasGroupOnlyDaliDriver)
                                    await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);
                            }
                            await Task.Delay(600);
                        }
                        cntrl.whitechannel = 0;
                        cntrl.CurrentDriver.WhiteValue = 0;
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;
                        cntrl.IsLampOn = false;
                    }
                    else if (cntrl.IsLampOn == false && (int)cntrl.valuedimmer > 0)
                    {
                        this.lblScene_4.Text = AppResources.txtScene_4_OFF;
                        // Both branches send the same WF1001 group command, once per command type
                        // with a 600 ms gap, whether or not the group has DALI drivers.
                        foreach (String Command in cntrl.CurrentDriver.LstCommandType)
                        {
                            if (CurrentGroup.HasGroupDaliDriver)
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
                            else
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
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

        /// <summary>
        /// Function to send commad to the RGB
        /// </summary>
        /// <param name="cntrl"></param>
        /// <returns></returns>
        async Task SendRGBCommand(RGBControl cntrl)
        {
            // Scales the control's color by the dimmer percentage using integer math and writes it
            // to the driver or to the group. The computed values are stored back on the driver
            // only when the dimmer is not zero.
            try
            {
                int CalculatedWhite = -1;
                int CalculatedRed = -1;
                int CalculatedGreen = -1;
                int CalculatedBlue = -1;
                if (CurrentGroup == null)
                {
                    //Single lamp
                    if (cntrl.whitechannel == 0 && cntrl.currentcolor.Red == 0 && cntrl.currentcolor.Green == 0 && cntrl.currentcolor.Blue == 0)
                    {
                        // An all-zero color with no white is treated as full white. Each channel
                        // becomes 255 times the dimmer over 100, so a dimmer of 50 gives 12750 /
                        // 100 = 127.
                        CalculatedWhite = 255 * ((int)cntrl.valuedimmer) / 100;
                        CalculatedRed = 255 * ((int)cntrl.valuedimmer) / 100;
                        CalculatedGreen = 255 * ((int)cntrl.valuedimmer) / 100;
                        CalculatedBlue = 255 * ((int)cntrl.valuedimmer) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
                    }
                    else if ((int)cntrl.valuedimmer != 0)
                    {
                        // Otherwise each channel is scaled by the truncated dimmer. For example,
                        // red 200 at 50 gives 100, and a whitechannel of 80 gives 40.
                        int valdimmer = (int)cntrl.valuedimmer;
                        CalculatedWhite = (cntrl.whitechannel * valdimmer) / 100;
                        CalculatedRed = (cntrl.currentcolor.Red * valdimmer) / 100;
                        CalculatedGreen = (cntrl.currentcolor.Green * valdimmer) / 100;
                        CalculatedBlue = (cntrl.currentcolor.Blue * valdimmer) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
                    }
                    //When tun off the lamps
                    else if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        // With the dimmer at 0, the driver's dimmer from before switch-off scales
                        // the color instead, with -1 meaning none was kept. If there is none,
                        // nothing is sent to a single driver.
                        int valdimmer = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
                        CalculatedWhite = (cntrl.whitechannel * valdimmer) / 100;
                        CalculatedRed = (cntrl.currentcolor.Red * valdimmer) / 100;
                        CalculatedGreen = (cntrl.currentcolor.Green * valdimmer) / 100;
                        CalculatedBlue = (cntrl.currentcolor.Blue * valdimmer) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
                    }

                }
                else
                {
                    // A group gets one write per command type, lowercased, sent to the group
                    // address. There is a 600 ms pause after each write when more than one type
                    // exists.
                    foreach (String Command in cntrl.CurrentDriver.LstCommandType)
                    {
                        if (cntrl.whitechannel == 0 && cntrl.currentcolor.Red == 0 && cntrl.currentcolor.Green == 0 && cntrl.currentcolor.Blue == 0)
                        {
                            // The branch below is chosen from the BllSName of the group's first
                            // displayed control: either it starts with AME, or its eighth
                            // character is X. A name that is not AME needs at least eight
                            // characters for the second test. In the full-white case all three
                            // branches send the same values.
                            CalculatedWhite = 255 * ((int)cntrl.valuedimmer) / 100;
                            CalculatedRed = 255 * ((int)cntrl.valuedimmer) / 100;
                            CalculatedGreen = 255 * ((int)cntrl.valuedimmer) / 100;
                            CalculatedBlue = 255 * ((int)cntrl.valuedimmer) / 100;
                            //Manage exception
                            if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                            }
                            else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                                // The X case records the driver's stored white in
                                // ManageExceptionGroup_White. The AME case later sends that
                                // recorded value instead of a computed white.
                                ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
                            }
                            else
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                            }

                        }
                        else if ((int)cntrl.valuedimmer != 0)
                        {
                            int valdimmer = (int)cntrl.valuedimmer;
                            CalculatedWhite = (cntrl.whitechannel * valdimmer) / 100;
                            CalculatedRed = (cntrl.currentcolor.Red * valdimmer) / 100;
                            CalculatedGreen = (cntrl.currentcolor.Green * valdimmer) / 100;
                            CalculatedBlue = (cntrl.currentcolor.Blue * valdimmer) / 100;
                            //Manage exception
                            if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
                            {
                                // AME groups get the last recorded group white rather than the
                                // white scaled from whitechannel, while red, green and blue are
                                // scaled as usual.
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), ManageExceptionGroup_White, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                            }
                            else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                                ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
                            }
                            else
                            {
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, Command.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
                            }
                        }

                        // The pause between writes applies only when the driver has more than one
                        // command type, so a single write returns at once.
                        if (cntrl.CurrentDriver.LstCommandType.Count > 1)
                        {
                            //Synchronized
                            await Task.Delay(600);
                        }
                    }
                }
                // Storing back only when the dimmer is not zero keeps the last lit color on the
                // driver after dimming to 0. The ManageExceptionGroup color fields are updated
                // with the same red, green and blue values.
                if ((int)cntrl.valuedimmer != 0)
                {
                    cntrl.CurrentDriver.WhiteValue = CalculatedWhite;
                    cntrl.CurrentDriver.RedValue = CalculatedRed;
                    cntrl.CurrentDriver.GreenValue = CalculatedGreen;
                    cntrl.CurrentDriver.BlueValue = CalculatedBlue;
                    ManageExceptionGroup_Red = cntrl.CurrentDriver.RedValue;
                    ManageExceptionGroup_Green = cntrl.CurrentDriver.GreenValue;
                    ManageExceptionGroup_Blue = cntrl.CurrentDriver.BlueValue;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
