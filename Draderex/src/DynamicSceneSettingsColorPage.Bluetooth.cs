/*
 * Connects to lamp drivers through the shared App.Bluetooth object, fills in their colour values,
 * draws the page's custom controls on a SkiaSharp canvas and turns touches and control state into
 * Bluetooth text commands. TryToConnect runs first and hides the canvas until a connection pass
 * succeeds; after that, paint and touch events drive the controls, and SendCommand sends on/off
 * before the colour or white command chosen by control type. Single drivers are addressed with
 * "SMS LN" plus a driver address, and groups with "SMS LG" plus CurrentGroup.Address. The methods
 * share page state such as currentdriver, CurrentGroup, SelectedLamp and the ManageExceptionGroup_
 * fields: SendRGBCommand writes those fields and SendWhiteCommand reads them back in group mode.
 */
using System;
using System.Collections.Generic;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using TouchTracking;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{
		/// <summary>
		/// Puts the page into a waiting state, then loops until one whole pass completes with no
		/// failure or until RetryConnectionCount reaches CONNECTION_ATTEMPTS_MAX. With
		/// FullOperations true, each pass first connects by BllSName and sends the hardware
		/// password. With FullOperations false, it assumes a device is already connected and only
		/// checks or reads. It returns true only when the final pass left bRetryConnection false;
		/// it returns false on an empty list, when retries run out, or on any exception.
		/// </summary>
		private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
        {
            try
            {
				// Set when any driver's device type is "B" or "C", compared case-insensitively.
				// When set, every driver in the list is read, not only the one at currentdriver.
				bool LampDirectIndirect = false;
				// The canvas and navigation buttons stay hidden while connecting. An empty list
				// returns false right after this step, and so do exceptions, so only the success
				// path further down restores them.
				WaitIndicator.IsRunning = true;
				canvasView.IsVisible = false;
				btnRefresh.IsVisible = false;
				btnBack.IsVisible = false;
				lblMsgError.Text = "";
				lblMsgError.IsVisible = false;
				btnSwitch.IsVisible = false;

				if (ListLampDrivers.Count == 0)
				{
					return false;
				}

				foreach (LampDriverDetails ldd in ListLampDrivers)
				{
                    if (ldd.BllDeviceType.ToUpper() == "B" || ldd.BllDeviceType.ToUpper() == "C") 
					{ LampDirectIndirect = true;  break; }
				}
				// Each pass clears bRetryConnection at its start, and every failing step sets it
				// again and adds one to RetryConnectionCount. A single pass can add more than one:
				// in the all-drivers branch, two drivers whose reads both fail add 2 in the same
				// pass.
				RetryConnectionCount = 0;
				do
				{
                    bRetryConnection = false;
					// Clears any colour values left on the Bluetooth object by an earlier attempt,
					// so a failed read cannot pass off stale values as fresh ones.
					App.Bluetooth.ResetColorValues();
					if (FullOperations)
					{
						// A failed connect skips the password and every read, and falls to the 200
						// ms retry below.
						if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[currentdriver].BllSName))
						{
							await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[currentdriver].BllHwPassword);

							// The DALI test looks at the first driver of
							// SelectedLamp.ListLampDrivers, not at the ListLampDrivers argument.
							// For DALI, no colour is read: success means the connection check
							// returned true and ResultCheckConnection found a firmware version
							// string.
							if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")  
							{
                                if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                                {
                                    // GetDeviceCheckConnection can succeed while the firmware
                                    // version is still empty; that case is also treated as a
                                    // failed pass and retried after 200 ms.
                                    if (!ResultCheckConnection())
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount = RetryConnectionCount + 1;
                                        await Task.Delay(200);
                                    }
                                    else  
									{
                                        // -1 marks a channel whose value is not yet known. If any
                                        // one of the four channels is -1, all five values are
                                        // replaced with full output: 255 per colour channel and
                                        // 1000 for BllWhiteValue.
                                        if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 ||
                                            SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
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
                                    RetryConnectionCount = RetryConnectionCount + 1;
                                    await Task.Delay(200);
                                }
                            }					
							else if (LandScape || LampDirectIndirect)
                            {
                                // Only drivers with at least one unknown (-1) channel are touched,
                                // so drivers already read on an earlier pass are not read again on
                                // a retry.
                                for (int index = 0; index < ListLampDrivers.Count; index++)
                                {
                                    if (ListLampDrivers[index].RedValue == -1 || ListLampDrivers[index].GreenValue == -1 ||
                                        ListLampDrivers[index].BlueValue == -1 || ListLampDrivers[index].WhiteValue == -1)
                                    {
                                        // Reading from hardware happens only when no group is
                                        // selected. In group mode, unknown channels get the same
                                        // full-output defaults used for DALI.
                                        if (CurrentGroup == null)
                                        {
                                            if (await TryToReadColor(ListLampDrivers[index].BllAddress))
                                            {
                                                // The on/off state is written to SelectedLamp's list
                                                // at the same index, while the colour values go to
                                                // the ListLampDrivers argument.
                                                SelectedLamp.ListLampDrivers[index].IsDriverOn = App.Bluetooth.Output;
                                                ListLampDrivers[index].RedValue = App.Bluetooth.RedValue;
                                                ListLampDrivers[index].GreenValue = App.Bluetooth.GreenValue;
                                                ListLampDrivers[index].BlueValue = App.Bluetooth.BlueValue;
                                                ListLampDrivers[index].WhiteValue = App.Bluetooth.WhiteValue;
                                                ListLampDrivers[index].BllWhiteValue = App.Bluetooth.BllWhiteValue;

                                                // The 600 ms pause follows every read, successful or
                                                // not, which spaces consecutive reads to the same
                                                // connection.
                                                await Task.Delay(600);
                                            }
                                            else
                                            {
                                                bRetryConnection = true;
                                                RetryConnectionCount = RetryConnectionCount + 1;
                                                await Task.Delay(600);
                                            }
                                        }
                                        else
                                        {
                                            ListLampDrivers[index].RedValue = 255;
                                            ListLampDrivers[index].GreenValue = 255;
                                            ListLampDrivers[index].BlueValue = 255;
                                            ListLampDrivers[index].WhiteValue = 255;
                                            ListLampDrivers[index].BllWhiteValue = 1000;
                                        }
                                    }
                                }
                            }					
                            else  
							{
                                // Same read-or-default logic as the all-drivers branch, but only
                                // for the driver at currentdriver and without a pause after a
                                // successful read.
                                if (ListLampDrivers[currentdriver].RedValue == -1 || ListLampDrivers[currentdriver].GreenValue == -1 ||
                                    ListLampDrivers[currentdriver].BlueValue == -1 || ListLampDrivers[currentdriver].WhiteValue == -1)
                                {
                                    if (CurrentGroup == null)
                                    {
                                        if (await TryToReadColor(ListLampDrivers[currentdriver].BllAddress))
                                        {
                                            SelectedLamp.ListLampDrivers[currentdriver].IsDriverOn = App.Bluetooth.Output;
                                            ListLampDrivers[currentdriver].RedValue = App.Bluetooth.RedValue;
                                            ListLampDrivers[currentdriver].GreenValue = App.Bluetooth.GreenValue;
                                            ListLampDrivers[currentdriver].BlueValue = App.Bluetooth.BlueValue;
                                            ListLampDrivers[currentdriver].WhiteValue = App.Bluetooth.WhiteValue;
                                            ListLampDrivers[currentdriver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                                        }
                                        else
                                        {
                                            bRetryConnection = true;
                                            RetryConnectionCount = RetryConnectionCount + 1;
                                            await Task.Delay(600);
                                        }
                                    }
                                    else
                                    {
                                        ListLampDrivers[currentdriver].RedValue = 255;
                                        ListLampDrivers[currentdriver].GreenValue = 255;
                                        ListLampDrivers[currentdriver].BlueValue = 255;
                                        ListLampDrivers[currentdriver].WhiteValue = 255;
                                        ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                    }
                                }
                            }
                        }
						else
                        {
                            // Connection failure; the pass is marked for retry after a 200 ms
                            // pause.
                            bRetryConnection = true;
                            RetryConnectionCount = RetryConnectionCount + 1;
                            await Task.Delay(200);
                        }
					}
					else  
					{
                        // FullOperations false: the same three branches (DALI check, all drivers,
                        // current driver), run without connecting or sending the password.
                        if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")  
						{
                            if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
                            {
                                if (!ResultCheckConnection())
                                {
                                    bRetryConnection = true;
                                    RetryConnectionCount = RetryConnectionCount + 1;
                                    await Task.Delay(200);
                                }
                                else  
								{
                                    if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 ||
                                        SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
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
                                RetryConnectionCount = RetryConnectionCount + 1;
                                await Task.Delay(200);
                            }
                        }					
						else if (LandScape || LampDirectIndirect)
                        {
                            // Same all-drivers read as the connected branch above: each driver
                            // with an unknown channel is read, or given defaults in group mode,
                            // with a 600 ms pause after every read.
                            for (int index = 0; index < ListLampDrivers.Count; index++)
                            {
                                if (ListLampDrivers[index].RedValue == -1 || ListLampDrivers[index].GreenValue == -1 ||
                                    ListLampDrivers[index].BlueValue == -1 || ListLampDrivers[index].WhiteValue == -1)
                                {
                                    if (CurrentGroup == null)
                                    {
                                        if (await TryToReadColor(ListLampDrivers[index].BllAddress))
                                        {
                                            SelectedLamp.ListLampDrivers[index].IsDriverOn = App.Bluetooth.Output;
                                            ListLampDrivers[index].RedValue = App.Bluetooth.RedValue;
                                            ListLampDrivers[index].GreenValue = App.Bluetooth.GreenValue;
                                            ListLampDrivers[index].BlueValue = App.Bluetooth.BlueValue;
                                            ListLampDrivers[index].WhiteValue = App.Bluetooth.WhiteValue;
                                            ListLampDrivers[index].BllWhiteValue = App.Bluetooth.BllWhiteValue;

                                            await Task.Delay(600);
                                        }
                                        else
                                        {
                                            bRetryConnection = true;
                                            RetryConnectionCount = RetryConnectionCount + 1;
                                            await Task.Delay(600);
                                        }
                                    }
                                    else
                                    {
                                        ListLampDrivers[index].RedValue = 255;
                                        ListLampDrivers[index].GreenValue = 255;
                                        ListLampDrivers[index].BlueValue = 255;
                                        ListLampDrivers[index].WhiteValue = 255;
                                        ListLampDrivers[index].BllWhiteValue = 1000;
                                    }
                                }
                            }
                        }					
                        else  
						{
                            // Current-driver read or defaults, matching the FullOperations branch.
                            if (ListLampDrivers[currentdriver].RedValue == -1 || ListLampDrivers[currentdriver].GreenValue == -1 ||
                                ListLampDrivers[currentdriver].BlueValue == -1 || ListLampDrivers[currentdriver].WhiteValue == -1)
                            {
                                if (CurrentGroup == null)
                                {
                                    if (await TryToReadColor(ListLampDrivers[currentdriver].BllAddress))
                                    {
                                        SelectedLamp.ListLampDrivers[currentdriver].IsDriverOn = App.Bluetooth.Output;
                                        ListLampDrivers[currentdriver].RedValue = App.Bluetooth.RedValue;
                                        ListLampDrivers[currentdriver].GreenValue = App.Bluetooth.GreenValue;
                                        ListLampDrivers[currentdriver].BlueValue = App.Bluetooth.BlueValue;
                                        ListLampDrivers[currentdriver].WhiteValue = App.Bluetooth.WhiteValue;
                                        ListLampDrivers[currentdriver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
                                    }
                                    else
                                    {
                                        bRetryConnection = true;
                                        RetryConnectionCount = RetryConnectionCount + 1;
                                        await Task.Delay(600);
                                    }
                                }
                                else
                                {
                                    ListLampDrivers[currentdriver].RedValue = 255;
                                    ListLampDrivers[currentdriver].GreenValue = 255;
                                    ListLampDrivers[currentdriver].BlueValue = 255;
                                    ListLampDrivers[currentdriver].WhiteValue = 255;
                                    ListLampDrivers[currentdriver].BllWhiteValue = 1000;
                                }
                            }
                        }
                    }
                } while ((RetryConnectionCount < CONNECTION_ATTEMPTS_MAX) && (bRetryConnection));
				// bRetryConnection is still false only when the last pass had no failure. In that
				// case the canvas and back button are shown, while the refresh and switch buttons
				// stay hidden.
				if (!bRetryConnection)
				{
					WaitIndicator.IsRunning = false;
					canvasView.IsVisible = true;
					btnRefresh.IsVisible = false;
					btnBack.IsVisible = true;
					lblMsgError.Text = "";
					lblMsgError.IsVisible = false;
					return true;
				}
				// Retries are exhausted, so the error alert is shown and the page stays in its
				// waiting layout.
				AlertErrorBLE();
				return false;
			}
			catch (Exception)
            {
                // Exceptions return false without restoring any of the widgets.
                return false;
            }
		}
		/// <summary>
		/// Clears the Bluetooth object's colour fields, then asks the device at Address for its
		/// colour. On true, the caller reads the result from App.Bluetooth's Output, RedValue,
		/// GreenValue, BlueValue, WhiteValue and BllWhiteValue. Exceptions return false.
		/// </summary>
		private async Task<bool> TryToReadColor(String Address)
		{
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
			catch (Exception) { return false; }
		}

		/// <summary>
		/// Judges the connection check by whether App.Bluetooth.strFwVer holds a firmware version,
		/// meaning it differs from the empty string. It is only called after
		/// GetDeviceCheckConnection has returned true.
		/// </summary>
		private bool ResultCheckConnection()
        {
			try
			{
				if (App.Bluetooth.strFwVer != "")
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			catch (Exception) { return false; }
		}

		/// <summary>
		/// Converts the touch location to canvas pixels and hands it to the first custom control.
		/// The second control also gets it, but only when currentdriver2 is above -1. Any
		/// exception, for example a missing second control, is swallowed and the touch is ignored.
		/// </summary>
		void OnTouchEffectAction(object sender, TouchActionEventArgs args)
		{
            try
            {
                SKPoint convertedTouchPoint = ConvertToPixel(args.Location);
                if (lstCustomControls.Count > 0 && curcntrlindex <= lstCustomControls.Count)
                {
                    // The point is passed by ref, so any change the first control makes to it is
                    // what the second control receives.
                    lstCustomControls[0].ManageTouchEvents(args, ref convertedTouchPoint);
                    if (currentdriver2 > -1)
                    {
                        lstCustomControls[1].ManageTouchEvents(args, ref convertedTouchPoint);
                    }
                }
            }
            catch (Exception excp)
            {
            }
		}

		/// <summary>
		/// Keeps the current canvas in CurrentCanvas, clears it and redraws every control from
		/// scratch on each paint.
		/// </summary>
		private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			try
			{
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

		/// <summary>
		/// Draws the list entries that implement ICUstomControl, in list order, so later controls
		/// paint over earlier ones. Other entries are skipped, and a null or empty list draws
		/// nothing.
		/// </summary>
		void DrawControls(SKCanvas canvas)
		{
			try
			{
				if (lstCustomControls != null && lstCustomControls.Count() > 0)
				{
					foreach (object o in lstCustomControls)
					{
						if (o is ICUstomControl)
                        {
							((ICUstomControl)o).Draw(canvas);
						}
					}
				}
			}
			catch (Exception excp)
            {
            }
		}

		/// <summary>
		/// Finds the bitmap pixel whose colour is closest to the given colour. The search starts at
		/// the bitmap centre, which is returned when no pixel qualifies or when an exception
		/// occurs. Pixels whose red, green and blue are all zero are skipped.
		/// </summary>
		SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
		{
			SKPoint point = new SKPoint(bmp.Width / 2, bmp.Height / 2);
			try
			{
				//Get nearest color
				float minDifference = 100;
				// The scan runs column by column, with i along the width. Because only a strictly
				// smaller difference replaces the stored one, the first closest pixel found in
				// that order wins a tie.
				for (int i = 0; i < bmp.Width; i++)
				{
					for (int j = 0; j < bmp.Height; j++)
					{
						SKColor curcolor = bmp.GetPixel(i, j);
						//only takes in consideration a pixel with value > 0
						if ((curcolor.Red > 0) | (curcolor.Green > 0) | (curcolor.Blue > 0))
						{
							float s1, h1, v1;
							curcolor.ToHsv(out s1, out h1, out v1);
							float s2, h2, v2;
							color.ToHsv(out s2, out h2, out v2);
							// The distance is the sum of the absolute differences of ToHsv's first
							// two outputs; the third output is ignored. For example, outputs (120,
							// 50) against (125, 40) give 5 + 10 = 15, which beats the starting
							// limit of 100.
							float difference = Math.Abs(s1 - s2);
							difference += Math.Abs(h1 - h2);
							if (difference < minDifference)
							{
								minDifference = difference;
								point = new SKPoint(i, j);
							}
						}
					}
				}
			}
            catch (Exception excp)
            {
            }
            return point;
		}
		
		/// <summary>
		/// Scales a touch location from view units to canvas pixels by the ratio of canvas size to
		/// view size. For example, with a canvas 1080 pixels wide and a view 360 units wide, x =
		/// 100 becomes 300.
		/// </summary>
		private SKPoint ConvertToPixel(Point pt)
        {
            return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width),
                               (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
        }

        /// <summary>
        /// Sends nothing when isSample is set. When no device is connected, it calls InitDraderex
        /// and returns without sending. Otherwise it awaits the on/off command first and then sends
        /// the colour, white or TW command for the control's type. Being async void, callers cannot
        /// await it, and its exceptions are swallowed.
        /// </summary>
        private async void SendCommand(ICUstomControl cntrl)
        {
			if (!isSample)  
			{
                try
                {
                    if (App.Bluetooth.ConnectedDevice == null)
                    {
                        InitDraderex();
                        return;
                    }
                    if ((App.Bluetooth != null) && (App.Bluetooth.ConnectedDevice != null))
                    {
                        //first send onoff command
                        if (cntrl is WWControl)
                        {
                            // The cast makes overload resolution pick the WWControl overload of
                            // SendOnOff. Without it, the declared type ICUstomControl would select
                            // the general overload.
                            WWControl wcntrl = (WWControl)cntrl;
                            await SendOnOff(wcntrl);
                        }
                        else
                        {
                            await SendOnOff(cntrl);
                        }
                        switch (cntrl.controltype)
                        {
                            // RGB and RGBW both go through SendRGBCommand; the white channel is
                            // included there.
                            case ControlDriver.RGB:
                                //send command RGb
                                await SendRGBCommand((RGBControl)cntrl);
                                break;
                            case ControlDriver.RGBW:
                                //send command RGB
                                await SendRGBCommand((RGBControl)cntrl);
                                break;
                            // SendWhiteCommand is async void, so it is not awaited and this method
                            // returns before its Bluetooth call finishes.
                            case ControlDriver.W:
                                //send command White
                                SendWhiteCommand((BaseControl)cntrl);
                                break;
                            case ControlDriver.TW:
                                //send command TW
                                await SendTWCommand((TWControl)cntrl);
                                break;

                        }
                    }
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Switches the direct and indirect channels independently, each only when its changed flag
        /// is set. A channel is switched off when it is recorded on and its dimmer truncates to 0,
        /// and switched on when it is recorded off and its dimmer is above 0; otherwise nothing is
        /// sent. It always returns true.
        /// </summary>
        private async Task<bool> SendOnOff(WWControl cntrl)
        {
            try
            {
                if (CurrentGroup == null)
                {
					if (cntrl.ischangedDirect)
					{
                       
						   // The int cast truncates, so a direct dimmer of 0.7 counts as 0 and
						   // switches the channel off.
						   if ((cntrl.isDirectOn) && ((int)cntrl.valuedimmerDirect == 0))   
						   {
                                //send OFF
                                await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
							   // The recorded state changes only after the command was awaited, so
							   // a throwing send leaves the old state and the outer catch ends the
							   // method.
							   cntrl.isDirectOn = false;   
							   cntrl.whitechannel = 0;
							   await Task.Delay(600);
						   }
						   else if ((!cntrl.isDirectOn) && ((int)cntrl.valuedimmerDirect > 0))   
						   {
                                //send ON
                                await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
							   cntrl.isDirectOn = true;
							   await Task.Delay(600);
						   }
					}
					// The indirect channel uses the same rule, but sends to
					// CurrentDriverIndirect's address and keeps its own on flag.
					if (cntrl.ischangedIndirect)
					{
						   if ((cntrl.isIndirectOn) && ((int)cntrl.valueDimmerIndirect == 0))   
						   {
                                //send OFF
                                await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1000", true);
							   cntrl.isIndirectOn = false;   
							   cntrl.whitechannel = 0;
							   await Task.Delay(600);
						   }
						   else if ((!cntrl.isIndirectOn) && ((int)cntrl.valueDimmerIndirect > 0))   //switch ON
						   {
                                //send ON
                                await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1001", true);
							   cntrl.isIndirectOn = true;
							   await Task.Delay(600);
						   }
					} 
                }
                else
                {
					if (cntrl.ischangedDirect)
					{
						if ((cntrl.isDirectOn) && ((int)cntrl.valuedimmerDirect == 0))  
						{
                            //send OFF
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "0", true);
                            await Task.Delay(600);
							cntrl.whitechannel = 0;
							cntrl.isDirectOn = false;   
						}
						else if ((!cntrl.isDirectOn) && ((int)cntrl.valuedimmerDirect > 0))  
						{
                            //send ON
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "1", true);
                            await Task.Delay(600);
							cntrl.isDirectOn = true;   
						}
					}
					if (cntrl.ischangedIndirect)
					{
						// The indirect channel in a group uses GetcmdNumber("C") and the same
						// trailing 0/1 convention.
						if ((cntrl.isIndirectOn) && ((int)cntrl.valueDimmerIndirect == 0))   
						{
                            //send OFF
                            await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C").ToString() + "0" , true);
                            await Task.Delay(600);
							cntrl.whitechannel = 0;
							cntrl.isIndirectOn = false; 
						}
						else if ((!cntrl.isIndirectOn) && ((int)cntrl.valueDimmerIndirect > 0)) 
						{
                            //send ON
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
        /// On/off for all non-WW controls. Off is sent when the lamp is recorded on and the dimmer
        /// truncates to 0; on is sent when it is recorded off and the dimmer is above 0. Switching
        /// off also zeroes the stored colour channels, and both directions set the lblScene_4 text.
        /// It always returns true.
        /// </summary>
        private async Task<bool> SendOnOff(ICUstomControl cntrl)
        {
            try
            {
				if (CurrentGroup == null)
				{
					if ((cntrl.IsLampOn) && ((int)cntrl.valuedimmer == 0))  
					{
						if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
						{
                            // DALI lamps are switched off with a DALI level command sent through
                            // the interface address for this lamp. The level is the table value of
                            // the dimmer times ten, truncated; here that is between 0 and 9,
                            // because the dimmer itself truncated to 0. ToString("D3") pads the
                            // result to three digits, for example 7 becomes "007".
                            await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" +
										  GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);
                        }
						else
						{
							await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
                        }
						cntrl.IsLampOn = false;   
						cntrl.whitechannel = 0;
                        // Zeroing the stored channels makes the driver read as dark until
                        // SendRGBCommand writes new values.
                        cntrl.CurrentDriver.WhiteValue = 0;     
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;
                        lblScene_4.Text = AppResources.txtScene_4_ON;
						await Task.Delay(600);
					}   
					else if (!cntrl.IsLampOn && ((int)cntrl.valuedimmer > 0))  
					{
						// DALI lamps get no explicit on command here; their level is set later by
						// the white command.
						if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
						{
                            await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
                        }
						cntrl.IsLampOn = true;   
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
						await Task.Delay(600);
					}
				}
				else
				{
                    if (cntrl.IsLampOn && ((int)cntrl.valuedimmer == 0))   
                    {
                        lblScene_4.Text = AppResources.txtScene_4_ON;
                        // In group mode, the same "WF10" string is sent once per entry in the
                        // driver's LstCommandType, with a 600 ms pause after each entry. A group
                        // whose drivers are all DALI sends nothing but still pauses.
                        foreach (String cmdtype in cntrl.CurrentDriver.LstCommandType)
                        {
                            if (CurrentGroup.HasGroupDaliDriver)
							{
                                if (!CurrentGroup.HasGroupOnlyDaliDriver)
                                {
                                    await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1" + "0", true);
                                }
							}
                            else
							{
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1" + "0", true);
                            }
							await Task.Delay(600);
                        }
						// The state is cleared after the loop, so an exception partway through the
						// loop leaves the lamp recorded as on.
						cntrl.whitechannel = 0;
                        cntrl.CurrentDriver.WhiteValue = 0;
                        cntrl.CurrentDriver.RedValue = 0;
                        cntrl.CurrentDriver.GreenValue = 0;
                        cntrl.CurrentDriver.BlueValue = 0;
                        cntrl.IsLampOn = false;  
                    }
                    else if (!cntrl.IsLampOn && ((int)cntrl.valuedimmer > 0))   
                    {
                        lblScene_4.Text = AppResources.txtScene_4_OFF;
                        // Group switch-on mirrors the off loop, sending "WF11" once per command
                        // type with the same DALI-only exclusion.
                        foreach (String cmdtype in cntrl.CurrentDriver.LstCommandType)
                        {
                            if (CurrentGroup.HasGroupDaliDriver)
                            {
                                if (!CurrentGroup.HasGroupOnlyDaliDriver)
                                {
                                    await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1" + "1", true);
                                }
                            }
                            else
                            {
                                await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + "1" + "1", true);
                            }
							await Task.Delay(600);
                        }
						cntrl.IsLampOn = true;  
                    }
                }
			}
			catch (Exception) { }
			return true;
		}

		/// <summary>
		/// Scales the control's colour by its dimmer percentage and writes it to a single driver
		/// or, per command type, to the group. It then stores the sent values on the driver and in
		/// the ManageExceptionGroup_ fields. The -1 starting values are what get stored if no
		/// branch computed them.
		/// </summary>
		private async Task SendRGBCommand(RGBControl cntrl)
        {
            try
			{
                int CalculatedWhite = -1;
                int CalculatedRed= -1;
                int CalculatedGreen= -1;
                int CalculatedBlue= -1;

				if (CurrentGroup == null) 
				{
					// When the control's colour and white are all zero, every channel is driven at
					// 255 scaled by the dimmer. For example, dimmer 40 gives 255 * 40 / 100 = 102
					// on all four channels.
					if ((cntrl.whitechannel == 0) && (cntrl.currentcolor.Red == 0) && (cntrl.currentcolor.Green == 0) && (cntrl.currentcolor.Blue == 0))  
					{
						CalculatedWhite = (255 * (int)cntrl.valuedimmer) / 100;
						CalculatedRed = (255 * (int)cntrl.valuedimmer) / 100;
						CalculatedGreen = (255 * (int)cntrl.valuedimmer) / 100;
						CalculatedBlue = (255 * (int)cntrl.valuedimmer) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite,
                                                CalculatedRed,
                                                CalculatedGreen,
                                                CalculatedBlue, false);
                    }
					else if (((int)cntrl.valuedimmer != 0))   
					{
						// Integer division truncates. For example, red 200 with dimmer 50 gives
						// 100, and red 199 with dimmer 33 gives 65.
						int CurrentDimmerValue = (int)cntrl.valuedimmer;
						CalculatedWhite = (cntrl.whitechannel * CurrentDimmerValue) / 100;
						CalculatedRed = (cntrl.currentcolor.Red * CurrentDimmerValue) / 100;
						CalculatedGreen = (cntrl.currentcolor.Green * CurrentDimmerValue) / 100;
						CalculatedBlue = (cntrl.currentcolor.Blue * CurrentDimmerValue) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite,
                                                CalculatedRed,
                                                CalculatedGreen,
                                                CalculatedBlue, false);
                    }
					else if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
					{
						int CurrentDimmerValue = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
						CalculatedWhite = (cntrl.whitechannel * CurrentDimmerValue) / 100;
						CalculatedRed = (cntrl.currentcolor.Red * CurrentDimmerValue) / 100;
						CalculatedGreen = (cntrl.currentcolor.Green * CurrentDimmerValue) / 100;
						CalculatedBlue = (cntrl.currentcolor.Blue * CurrentDimmerValue) / 100;
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite,
                                                CalculatedRed,
                                                CalculatedGreen,
                                                CalculatedBlue, false);
                    }   
				}
				else
				{
					// Each command type sends its own group write, using the lower-cased type
					// string. The 600 ms pause after each write happens only when there is more
					// than one type.
					foreach (String cmdtype in cntrl.CurrentDriver.LstCommandType)
                    {
                        if ((cntrl.whitechannel == 0) && (cntrl.currentcolor.Red == 0) && (cntrl.currentcolor.Green == 0) && (cntrl.currentcolor.Blue == 0))
						{
							CalculatedWhite = (255 * (int)cntrl.valuedimmer) / 100;
							CalculatedRed = (255 * (int)cntrl.valuedimmer) / 100;
							CalculatedGreen = (255 * (int)cntrl.valuedimmer) / 100;
							CalculatedBlue = (255 * (int)cntrl.valuedimmer) / 100;
							// The branch is chosen from the name of the group's first displayed
							// control. A name starting with "AME" in the coloured case sends
							// ManageExceptionGroup_White instead of the computed white.
							if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")  
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        CalculatedWhite,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                            }
							else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")  //BLL LIGHT-V2
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        CalculatedWhite,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                                // Records the driver's stored white in ManageExceptionGroup_White;
                                // the "AME" branch sends this field and SendWhiteCommand
                                // overwrites it.
                                ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
                            }
							else
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        CalculatedWhite,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                            }
						}
						else if (((int)cntrl.valuedimmer != 0))  
						{
                            int CurrentDimmerValue = (int)cntrl.valuedimmer;
							CalculatedWhite = (cntrl.whitechannel * CurrentDimmerValue) / 100;
							CalculatedRed = (cntrl.currentcolor.Red * CurrentDimmerValue) / 100;
							CalculatedGreen = (cntrl.currentcolor.Green * CurrentDimmerValue) / 100;
							CalculatedBlue = (cntrl.currentcolor.Blue * CurrentDimmerValue) / 100;
							if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")  
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        ManageExceptionGroup_White,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                            }
                            else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")  //BLL LIGHT-V2
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        CalculatedWhite,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                                ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
                            }
							else
							{
                                App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, cmdtype.ToLower(),
                                                        CalculatedWhite,
                                                        CalculatedRed,
                                                        CalculatedGreen,
                                                        CalculatedBlue);
                            }
						}
						if (cntrl.CurrentDriver.LstCommandType.Count > 1)
						{
							await Task.Delay(600);
						}
					}
				}

				// Stored values are updated only for a non-zero dimmer, so a switch-off keeps the
				// zeros written by SendOnOff. The red, green and blue copies are what
				// SendWhiteCommand sends for DALI and "AME" groups, so a white change keeps the
				// last colour.
				if (((int)cntrl.valuedimmer != 0))  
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
       
        /// <summary>
        /// Sets the white level from the dimmer and sends it to the lamp or the group.
        /// BllWhiteValue is the dimmer times ten, so a dimmer of 45.5 stores 455. Being async void,
        /// it finishes after SendCommand has returned.
        /// </summary>
        private async void SendWhiteCommand(BaseControl cntrl)
        {
			try
			{
				if (CurrentGroup == null) 
				{
					//send command white
					cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);   
																								  
					// DALI lamps take a DALI level command built from the truncated dimmer times
					// ten, while BllWhiteValue above is rounded by Convert.ToInt32. A dimmer of
					// 45.56 therefore stores 456 but looks up 455.
					if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI") 
					{
                        await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" +
									  GetDaliLinearTableValue((int)(cntrl.valuedimmer * 10)).ToString("D3"), true);
                    }
					else
					{
                        // Non-DALI single drivers receive the white level with red, green and blue
                        // set to 0.
                        App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, cntrl.CurrentDriver.BllWhiteValue,
                                                               0,
                                                               0,
                                                               0, false, true);
                    }
				}
				else
                {
					//send command white
					cntrl.CurrentDriver.BllWhiteValue = Convert.ToInt32(cntrl.valuedimmer * 10);   
					// Groups that contain any DALI driver, and groups whose first displayed
					// control name starts with "AME", resend the last red, green and blue values
					// from SendRGBCommand together with the new white. Every other group gets
					// zeros for red, green and blue.
					if (CurrentGroup.HasGroupDaliDriver)
					{
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a",
                                                        cntrl.CurrentDriver.BllWhiteValue,
                                                        ManageExceptionGroup_Red,
                                                        ManageExceptionGroup_Green,
                                                        ManageExceptionGroup_Blue, false, true, true);
                    }
                    else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")  
					{
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a",
                                                        cntrl.CurrentDriver.BllWhiteValue,
                                                        ManageExceptionGroup_Red,
                                                        ManageExceptionGroup_Green,
                                                        ManageExceptionGroup_Blue, false, true, true);
                    }
					else
					{                                                                                   
                        App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, "a",
                                                        cntrl.CurrentDriver.BllWhiteValue,
                                                        0,
                                                        0,
                                                        0, false, true, true);
                    }
					// Saved so the next "AME" group colour write in SendRGBCommand sends this
					// white level.
					ManageExceptionGroup_White = cntrl.CurrentDriver.BllWhiteValue;   
				}
			}
            catch
            {
            }
		}
	}
}
