/*
 * Connects to a lamp's Bluetooth drivers and fills in their stored color state, draws the page's
 * custom controls on a SkiaSharp canvas, and turns control changes into Bluetooth commands.
 * TryToConnect runs before the canvas is shown: it hides the canvas behind a wait indicator,
 * retries connection checks and color reads, then either shows the canvas or raises an error
 * alert. Touches and paint requests from the canvas go to lstCustomControls. SendCommand first
 * sends any on/off change for a control and then its color or white level, either to one driver
 * (CurrentGroup null) or to a group address. Many steps share page fields such as currentdriver,
 * CurrentGroup, SelectedLamp and the ManageExceptionGroup_* values.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class ScheduleLampControlPage : ContentPage
	{
		/// <summary>
		/// Returns true once every required connection check or color read has succeeded in one
		/// pass of the retry loop, and false on an empty list, on running out of attempts, or on
		/// any exception. Reads are taken from ListLampDrivers, but results are written into
		/// SelectedLamp.ListLampDrivers at the same index, so the two lists must line up.
		/// </summary>
		private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
		{
			try
			{
				// Set when any driver has device type B or C, which moves the lamp onto the branch
				// that reads every driver instead of only currentdriver.
				bool LampDirectIndirect = false;

				// Shows the wait state while the device is queried; only the success path below
				// makes the canvas visible again.
				WaitIndicator.IsRunning = true;
				canvasView.IsVisible = false;
				btnRefresh.IsVisible = false;
				btnBack.IsVisible = false;

				lblMsgError.Text = "";
				lblMsgError.IsVisible = false;
				btnSwitch.IsVisible = false;

				// An empty list returns false straight away, after the wait state has already been
				// turned on.
				if (ListLampDrivers.Count == 0)
				{
					return false;
				}

				// The comparison ignores case, so "b" and "c" also match.
				foreach (LampDriverDetails lamp in ListLampDrivers)
				{
					if(lamp.BllDeviceType.ToUpper() == "B" || lamp.BllDeviceType.ToUpper() == "C")
					{
						LampDirectIndirect = true;
						break;
					}
				}

				// A single pass can raise RetryConnectionCount more than once, because each failed
				// driver read in the per-driver loop adds one.
				RetryConnectionCount = 0;
				do
				{
					// Cleared at the start of each pass, so only failures in this pass decide
					// whether the loop repeats.
					bRetryConnection = false;
					App.Bluetooth.ResetColorValues();
					// With FullOperations the page first connects by the driver's BllSName and
					// sends its hardware password; without it, the checks below use whatever
					// device is already connected.
					if (FullOperations)
					{
						if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[currentdriver].BllSName))
						{
							await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[currentdriver].BllHwPassword);
							// The BLL DALI test always looks at the first driver of SelectedLamp,
							// not of the list passed in.
							if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
							{
								// Only a single lamp (no group) is queried; for a group the color
								// fields are seeded with fixed defaults instead.
								if (CurrentGroup == null)
								{
									if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
									{
										// A successful connection check does not read colors; a
										// driver still marked -1 on any channel gets full values
										// (255 per channel, 1000 for BllWhiteValue).
										if (ResultCheckConnection())
										{
											if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
											{
												SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
												SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
												SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
												SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
												SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
											}
										}
										else
										{
											// Each failure adds one attempt and waits 200 ms
											// before the loop tests CONNECTION_ATTEMPTS_MAX.
											bRetryConnection = true;
											RetryConnectionCount++;
											await Task.Delay(200);
										}
									}
									else
									{
										bRetryConnection = true;
										RetryConnectionCount++;
										await Task.Delay(200);
									}
								}
								else
								{
									// Group mode always overwrites the current driver's colors
									// with the defaults, whether or not they were already known.
									SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
									SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
									SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
									SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
									SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
								}
							}
							else if(LandScape || LampDirectIndirect)
							{
								// Landscape layout or a lamp with B/C drivers reads each driver in
								// turn; a driver whose four channels are all set (none is -1) is
								// skipped.
								for (int driver = 0; driver < ListLampDrivers.Count; driver++)
								{
									if (ListLampDrivers[driver].RedValue == -1 || ListLampDrivers[driver].GreenValue == -1 || ListLampDrivers[driver].BlueValue == -1 || ListLampDrivers[driver].WhiteValue == -1)
									{
										if (CurrentGroup == null)
										{
											if (await TryToReadColor(ListLampDrivers[driver].BllAddress))
											{
												SelectedLamp.ListLampDrivers[driver].IsDriverOn = App.Bluetooth.Output;
												SelectedLamp.ListLampDrivers[driver].RedValue = App.Bluetooth.RedValue;
												SelectedLamp.ListLampDrivers[driver].GreenValue = App.Bluetooth.GreenValue;
												SelectedLamp.ListLampDrivers[driver].BlueValue = App.Bluetooth.BlueValue;
												SelectedLamp.ListLampDrivers[driver].WhiteValue = App.Bluetooth.WhiteValue;
												SelectedLamp.ListLampDrivers[driver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
												// 600 ms pause between successive driver reads.
												await Task.Delay(600);
											}
											else
											{
												// One failed read marks the whole pass for a retry,
												// and the next pass reads only drivers still holding
												// -1.
												bRetryConnection = true;
												RetryConnectionCount++;
												await Task.Delay(600);
											}
										}
										else
										{
											SelectedLamp.ListLampDrivers[driver].RedValue = 255;
											SelectedLamp.ListLampDrivers[driver].GreenValue = 255;
											SelectedLamp.ListLampDrivers[driver].BlueValue = 255;
											SelectedLamp.ListLampDrivers[driver].WhiteValue = 255;
											SelectedLamp.ListLampDrivers[driver].BllWhiteValue = 1000;
										}
									}
								}
							}
							else
							{
								// Only currentdriver is read here; other drivers keep whatever
								// values they had.
								if (ListLampDrivers[currentdriver].RedValue == -1 || ListLampDrivers[currentdriver].GreenValue == -1 || ListLampDrivers[currentdriver].BlueValue == -1 || ListLampDrivers[currentdriver].WhiteValue == -1)
								{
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
											await Task.Delay(600);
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
							// A failed connect counts as one attempt and waits 200 ms; the
							// password and reads are skipped for this pass.
							bRetryConnection = true;
							RetryConnectionCount++;
							await Task.Delay(200);
						}
					}
					else
					{
						// Same checks as the branch above, without the connect and password step.
						if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
						{
							if (CurrentGroup == null)
							{
								if (await App.Bluetooth.GetDeviceCheckConnection(ListLampDrivers[currentdriver].BllAddress))
								{
									if (ResultCheckConnection())
									{
										if (SelectedLamp.ListLampDrivers[currentdriver].RedValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].GreenValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].BlueValue == -1 || SelectedLamp.ListLampDrivers[currentdriver].WhiteValue == -1)
										{
											SelectedLamp.ListLampDrivers[currentdriver].RedValue = 255;
											SelectedLamp.ListLampDrivers[currentdriver].GreenValue = 255;
											SelectedLamp.ListLampDrivers[currentdriver].BlueValue = 255;
											SelectedLamp.ListLampDrivers[currentdriver].WhiteValue = 255;
											SelectedLamp.ListLampDrivers[currentdriver].BllWhiteValue = 1000;
										}
									}
									else
									{
										bRetryConnection = true;
										RetryConnectionCount++;
										await Task.Delay(200);
									}
								}
								else
								{
									bRetryConnection = true;
									RetryConnectionCount++;
									await Task.Delay(200);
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
							// Per-driver read of every driver still holding -1, as in the
							// connected branch.
							for (int driver = 0; driver < ListLampDrivers.Count; driver++)
							{
								if (ListLampDrivers[driver].RedValue == -1 || ListLampDrivers[driver].GreenValue == -1 || ListLampDrivers[driver].BlueValue == -1 || ListLampDrivers[driver].WhiteValue == -1)
								{
									if (CurrentGroup == null)
									{
										if (await TryToReadColor(ListLampDrivers[driver].BllAddress))
										{
											SelectedLamp.ListLampDrivers[driver].IsDriverOn = App.Bluetooth.Output;
											SelectedLamp.ListLampDrivers[driver].RedValue = App.Bluetooth.RedValue;
											SelectedLamp.ListLampDrivers[driver].GreenValue = App.Bluetooth.GreenValue;
											SelectedLamp.ListLampDrivers[driver].BlueValue = App.Bluetooth.BlueValue;
											SelectedLamp.ListLampDrivers[driver].WhiteValue = App.Bluetooth.WhiteValue;
											SelectedLamp.ListLampDrivers[driver].BllWhiteValue = App.Bluetooth.BllWhiteValue;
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
										SelectedLamp.ListLampDrivers[driver].RedValue = 255;
										SelectedLamp.ListLampDrivers[driver].GreenValue = 255;
										SelectedLamp.ListLampDrivers[driver].BlueValue = 255;
										SelectedLamp.ListLampDrivers[driver].WhiteValue = 255;
										SelectedLamp.ListLampDrivers[driver].BllWhiteValue = 1000;
									}
								}
							}
						}
						else
						{
							// Single-driver read of currentdriver, as in the connected branch.
							if (ListLampDrivers[currentdriver].RedValue == -1 || ListLampDrivers[currentdriver].GreenValue == -1 || ListLampDrivers[currentdriver].BlueValue == -1 || ListLampDrivers[currentdriver].WhiteValue == -1)
							{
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
										await Task.Delay(600);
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
				} while (RetryConnectionCount < CONNECTION_ATTEMPTS_MAX && bRetryConnection);
				// Success restores the canvas and back button; the refresh button stays hidden.
				if (bRetryConnection == false)
				{
					WaitIndicator.IsRunning = false;
					canvasView.IsVisible = true;
					btnRefresh.IsVisible = false;
					btnBack.IsVisible = true;

					lblMsgError.Text = "";
					lblMsgError.IsVisible = false;
					return true;
				}
				// Out of attempts: AlertErrorBLE reports the failure and the canvas stays hidden.
				AlertErrorBLE(false);
				return false;
			}
			catch (Exception )
			{
				// An exception returns false without restoring the controls hidden at the start.
				return false;
			}
		}
		/// <summary>
		/// Returns true when GetDeviceReadColor succeeds; callers then copy the color fields from
		/// App.Bluetooth, so those fields are cleared first with ResetColorValues.
		/// </summary>
		private async Task<bool> TryToReadColor(string Address)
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
			catch (Exception )
			{
				return false;
			}
		}
		/// <summary>
		/// Judges the last connection check by App.Bluetooth.strFwVer: true when it differs from
		/// the empty string.
		/// </summary>
		private bool ResultCheckConnection()
		{
			try
			{
				if (App.Bluetooth.strFwVer != "")
				{
					return true;
				}
				return false;
			}
			catch (Exception )
			{
				return false;
			}
		}
		

		/// <summary>
		/// Forwards each touch to the first custom control, and to the second one as well when a
		/// second driver is in use (currentdriver2 above -1).
		/// </summary>
		void OnTouchEffectAction(object sender, TouchActionEventArgs args)
		{
			try
			{
				// Touch locations arrive in view units and are scaled to canvas pixels before
				// hit-testing.
				SKPoint convertedPoint = ConvertToPixel(args.Location);
				// The point is passed by ref, so the first control may change it before the second
				// control sees it.
				if (lstCustomControls.Count > 0 && curcntrlindex <= lstCustomControls.Count)
				{
					lstCustomControls[0].ManageTouchEvents(args, ref convertedPoint);
					if (currentdriver2 > -1)
					{
						lstCustomControls[1].ManageTouchEvents(args, ref convertedPoint);
					}
				}
			}
			catch (Exception )
			{
			}
		}
		
		/// <summary>
		/// Redraws the whole canvas on every paint request; exceptions from drawing are swallowed
		/// so a failed paint leaves the page running.
		/// </summary>
		void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
		{
			try
			{
				// The canvas is kept in CurrentCanvas for use outside this handler.
				CurrentCanvas = args.Surface.Canvas;
				CurrentCanvas.Clear();
				DrawControls(CurrentCanvas);
			}
			catch
			{

			}
		}
		/// <summary>
		/// Draws each control in list order, so later controls are painted over earlier ones.
		/// </summary>
		void DrawControls(SKCanvas canvas)
		{
			try
			{
				if (lstCustomControls!= null && lstCustomControls.Count() > 0)
				{
					foreach (var item in lstCustomControls)
					{
						// Items that are not ICUstomControl are skipped.
						if (item is ICUstomControl)
						{
							item.Draw(canvas);
						}
					}
				}
			}
			catch (Exception )
			{

			}
		}

		/// <summary>
		/// Finds the pixel of bmp whose color is closest to color, judged by hue difference plus
		/// saturation difference, and returns the bitmap's centre if no pixel scores under 100.
		/// </summary>
		private SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
		{
			// Default result: for a 300 x 200 bitmap this is (150, 100).
			SKPoint point = new SKPoint(bmp.Width / 2, bmp.Height / 2);
			try
			{
				// Starting threshold: a pixel only wins if its combined difference is below 100.
				float minDiff = 100;
				for (int i = 0; i < bmp.Width; i++)
				{
					for (int j = 0; j < bmp.Height; j++)
					{
						SKColor ccc = bmp.GetPixel(i, j);
						// Pixels with zero red, green and blue are ignored; alpha does not matter.
						if ((ccc.Red > 0 | ccc.Green > 0 | ccc.Blue > 0))
						{
							float ch, cs, cv;
							ccc.ToHsv(out ch, out cs, out cv);

							float fh, fs, fv;
							color.ToHsv(out fh, out fs, out fv);

							// Hue difference is a plain absolute value, so hues 350 and 10 count
							// as 340 apart; value (brightness) is not compared.
							var diffhue = Math.Abs(ch - fh);
							diffhue = diffhue + Math.Abs(cs - fs);

							// Strict less-than keeps the first pixel found in column-major order
							// when several tie.
							if (diffhue < minDiff)
							{
								minDiff = diffhue;
								point = new SKPoint(i, j);
							}

						}
					}
				}

			}
			catch (Exception )
			{
			}

			return point;
		}

		/// <summary>
		/// Maps a point in view units to canvas pixels using the ratio of CanvasSize to the view's
		/// size.
		/// </summary>
		SKPoint ConvertToPixel(Point pt)
		{
			// Example: a canvas 1080 px wide in a view 360 units wide maps X = 120 to 360 px.
			return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width), (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
		}
		
		/// <summary>
		/// Sends a control's current state to the lamp: the on/off change first, then its color or
		/// white level by control type. Sample mode (isSample) sends nothing.
		/// </summary>
		private async void SendCommand(ICUstomControl cntrl)
		{
			if (!isSample)
			{
				try
				{
					// With no connected device the page is re-initialised and no command is sent.
					if (App.Bluetooth.ConnectedDevice == null)
					{
						InitApplication();
						return;
					}
					if (App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
					{
						// The cast picks the WWControl overload, which handles separate direct and
						// indirect channels.
						if (cntrl is WWControl)
						{
							await SendOnOff((WWControl)cntrl);
						}
						else
						{
							await SendOnOff(cntrl);
						}

						// RGB and RGBW share one sender; a control type not listed here sends only
						// the on/off step.
						switch (cntrl.controltype)
						{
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

						}
					}
				}
				catch
				{

				}
			}
		}
		
		/// <summary>
		/// Switches the direct and indirect channels of a WWControl on or off on their own, each
		/// only when its changed flag is set. A channel is switched off when it is on and its
		/// dimmer truncates to 0, and switched on when it is off and its dimmer is above 0; other
		/// combinations send nothing. Always returns true.
		/// </summary>
		private async Task<bool> SendOnOff(WWControl cntrl)
		{
			try { 
			// Without a group, each channel is addressed through its own driver (CurrentDriver for
			// direct, CurrentDriverIndirect for indirect).
			if (CurrentGroup == null)
			{
				// The command ending in 1000 is sent on the off branch and 1001 on the on branch;
				// each send is followed by a 600 ms pause.
				if (cntrl.ischangedDirect)
				{
					if (cntrl.isDirectOn && (int)cntrl.valuedimmerDirect == 0)
					{
							await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
							cntrl.isDirectOn = false;
							cntrl.whitechannel = 0;
							await Task.Delay(600);
					}
					else if (!cntrl.isDirectOn && (int)cntrl.valuedimmerDirect > 0)
					{
							await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1001", true);
							cntrl.isDirectOn = true;
							await Task.Delay(600);
					}
					
				}
				// Checked after the direct channel, so a change to both sends two commands 600 ms
				// apart.
				if (cntrl.ischangedIndirect)
				{
					if (cntrl.isIndirectOn && (int)cntrl.valueDimmerIndirect == 0)
					{
						await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1000", true);
						cntrl.isIndirectOn = false;
						cntrl.whitechannel = 0;
						await Task.Delay(600);
					}
					else if (!cntrl.isIndirectOn && (int)cntrl.valueDimmerIndirect > 0)
					{
						await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriverIndirect.BllAddress + "WF1001", true);
						cntrl.isIndirectOn = true;
						await Task.Delay(600);
					}
				}
			}
			else
			{
				// In a group, both channels go to the group address and are told apart by
				// GetcmdNumber("B") for direct and GetcmdNumber("C") for indirect, with a trailing
				// 0 for off or 1 for on.
				if (cntrl.ischangedDirect)
				{
					if (cntrl.isDirectOn && (int)cntrl.valuedimmerDirect == 0)
					{
						await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "0", true);
						await Task.Delay(600);
						cntrl.whitechannel = 0;
						cntrl.isDirectOn = false;
					}
					else if (!cntrl.isDirectOn && (int)cntrl.valuedimmerDirect > 0)
					{
						await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("B").ToString() + "1", true);
						await Task.Delay(600);
						cntrl.isDirectOn = true;
					}
				}
				if (cntrl.ischangedIndirect)
				{
					if (cntrl.isIndirectOn && (int)cntrl.valueDimmerIndirect == 0)
					{
						await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF" + CurrentGroup.GetcmdNumber("C").ToString() + "0", true);
						await Task.Delay(600);
						cntrl.whitechannel = 0;
						cntrl.isIndirectOn = false;
					}
					else if (!cntrl.isIndirectOn && (int)cntrl.valueDimmerIndirect > 0)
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
		/// Switches a single-channel control on or off when IsLampOn and the dimmer disagree. Off
		/// is chosen when the lamp is on and the dimmer truncates to 0; on is chosen when it is off
		/// and the dimmer is above 0. Always returns true.
		/// </summary>
		private async Task<bool> SendOnOff(ICUstomControl cntrl)
		{
			try
			{
					if (CurrentGroup == null)
					{
						// A dimmer of 0.7 truncates to 0, so it counts as off here.
						if (cntrl.IsLampOn && (int)cntrl.valuedimmer == 0)
						{
							if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
							{
								// For a BLL DALI lamp, off is sent through the DALI interface
								// address with a level from GetDaliLinearTableValue, zero-padded
								// to three digits; since the dimmer is below 1 here, the argument
								// is at most 9.
								await App.Bluetooth.SendCommand("SMS LN" + GetAddressBllDaliInterface(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue((int)(cntrl.valuedimmer*10)).ToString("D3") + "", true);
							}
							else
							{
								await App.Bluetooth.SendCommand("SMS LN" + cntrl.CurrentDriver.BllAddress + "WF1000", true);
							}
							cntrl.IsLampOn = false;
							cntrl.whitechannel = 0;
							// Switching off clears the driver's stored channels to 0.
							cntrl.CurrentDriver.WhiteValue = 0;
							cntrl.CurrentDriver.RedValue = 0;
							cntrl.CurrentDriver.GreenValue = 0;
							cntrl.CurrentDriver.BlueValue = 0;
							// The scene label shows the ON text after the lamp is switched off and
							// the OFF text after it is switched on.
							lblScene_4.Text = AppResources.txtScene_4_ON;
							await Task.Delay(600);
						}
						else if (!cntrl.IsLampOn && (int)cntrl.valuedimmer > 0)
						{
							// No switch-on command is sent here for a BLL DALI lamp.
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
						if (cntrl.IsLampOn && (int)cntrl.valuedimmer == 0)
						{
							lblScene_4.Text = AppResources.txtScene_4_ON;
							// In a group, the command is repeated once per entry in the driver's
							// LstCommandType, with a 600 ms pause after each.
							foreach (var x in cntrl.CurrentDriver.LstCommandType)
							{
								if (CurrentGroup.HasGroupDaliDriver)
								{
									// A group made only of DALI drivers gets no off command, but
									// the pauses and state changes still happen.
									if(!CurrentGroup.HasGroupOnlyDaliDriver)
									{
										await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1000", true);
									}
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
						else if (!cntrl.IsLampOn && (int)cntrl.valuedimmer > 0)
						{
							// The group on command is the same whether or not the group has DALI
							// drivers.
							lblScene_4.Text = AppResources.txtScene_4_OFF;
							foreach (var x in cntrl.CurrentDriver.LstCommandType)
							{
								if (CurrentGroup.HasGroupDaliDriver)
								{
									await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
								}
								else
								{
									await App.Bluetooth.SendCommand("SMS LG" + CurrentGroup.Address + "WF1001", true);
								}
								await Task.Delay(600);
							}
							cntrl.IsLampOn = true;
						}
					}
			}
			catch(Exception )
			{
			}

			return true;
		}
		/// <summary>
		/// Scales the control's white and RGB values by the dimmer percentage and writes them to
		/// one driver or to the group. When the dimmer is non-zero, the sent values are stored back
		/// into the driver and the ManageExceptionGroup fields.
		/// </summary>
		private async Task SendRGBCommand(RGBControl cntrl)
		{
			try
			{
				// -1 marks values that were not computed on this call.
				int CalculatedWhite = -1;
				int CalculatedRed = -1;
				int CalculatedGreen = -1;
				int CalculatedBlue = -1;
				if (CurrentGroup == null)
				{
					// A control with all channels at zero is driven as full white scaled by the
					// dimmer.
					if (cntrl.whitechannel == 0 && cntrl.currentcolor.Red == 0 && cntrl.currentcolor.Green == 0 && cntrl.currentcolor.Blue == 0)
					{
						// Example: dimmer 50 gives 255 * 50 / 100 = 127 on every channel, because
						// of integer division.
						CalculatedWhite = 255 * (int)cntrl.valuedimmer / 100;
						CalculatedRed = 255 * (int)cntrl.valuedimmer / 100;
						CalculatedGreen = 255 * (int)cntrl.valuedimmer / 100;
						CalculatedBlue = 255 * (int)cntrl.valuedimmer / 100;
						App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
					}
					else if ((int)cntrl.valuedimmer != 0)
					{
						// Example: red 200 at dimmer 40 gives 200 * 40 / 100 = 80.
						int Multiplier = (int)cntrl.valuedimmer;
						CalculatedWhite = cntrl.whitechannel * Multiplier / 100;
						CalculatedRed = cntrl.currentcolor.Red * Multiplier / 100;
						CalculatedGreen = cntrl.currentcolor.Green * Multiplier / 100;
						CalculatedBlue = cntrl.currentcolor.Blue * Multiplier / 100;

						App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
					}
					else
					{
						// With the dimmer at 0, the level saved before switch-off is reapplied,
						// unless it is -1; in that case nothing is sent.
						if (cntrl.CurrentDriver.DimmerValueBeforeSwitchOff != -1)
						{
							int Multiplier = cntrl.CurrentDriver.DimmerValueBeforeSwitchOff;
							CalculatedWhite = cntrl.whitechannel * Multiplier / 100;
							CalculatedRed = cntrl.currentcolor.Red * Multiplier / 100;
							CalculatedGreen = cntrl.currentcolor.Green * Multiplier / 100;
							CalculatedBlue = cntrl.currentcolor.Blue * Multiplier / 100;
							App.Bluetooth.CmdWriteColor(cntrl.CurrentDriver.BllAddress, CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, false);
						}
					}
				}
				else
				{
					// One group write is made per command type, with the type lowercased; when the
					// dimmer is 0 and the color is not all zero, nothing is sent.
					foreach (string x in cntrl.CurrentDriver.LstCommandType)
					{
							if (cntrl.whitechannel == 0 && cntrl.currentcolor.Red == 0 && cntrl.currentcolor.Green == 0 && cntrl.currentcolor.Blue == 0)
							{
								CalculatedWhite = 255 * (int)cntrl.valuedimmer / 100;
								CalculatedRed = 255 * (int)cntrl.valuedimmer / 100;
								CalculatedGreen = 255 * (int)cntrl.valuedimmer / 100;
								CalculatedBlue = 255 * (int)cntrl.valuedimmer / 100;
								// The name checks use the first displayed control's BllSName; a
								// name shorter than eight characters makes the Substring(7, 1)
								// call throw, and the catch then ends the send.
								if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
								{
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
								}
								else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")
								{
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
									// Records the driver's white value from before this call,
									// because the driver is only updated at the end of the method.
									ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
								}
								else
								{
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
								}
								
							}
							else if ((int)cntrl.valuedimmer != 0)
							{
								int Multiplier = (int)cntrl.valuedimmer;
								CalculatedWhite = cntrl.whitechannel * Multiplier / 100;
								CalculatedRed = cntrl.currentcolor.Red * Multiplier / 100;
								CalculatedGreen = cntrl.currentcolor.Green * Multiplier / 100;
								CalculatedBlue = cntrl.currentcolor.Blue * Multiplier / 100;
								if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(0, 3) == "AME")
								{
									// For AME names the group receives the stored
									// ManageExceptionGroup_White instead of the scaled white.
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), ManageExceptionGroup_White, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
								}
								else if (CurrentGroup.cntrlDisplayed[0].BllSName.Substring(7, 1).ToUpper() == "X")
								{
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
									ManageExceptionGroup_White = cntrl.CurrentDriver.WhiteValue;
								}
								else
								{
									App.Bluetooth.CmdWriteGroupColor(CurrentGroup.Address, x.ToLower(), CalculatedWhite, CalculatedRed, CalculatedGreen, CalculatedBlue, false, true, false);
								}
							}
						// The pause is only needed between writes, so a single command type sends
						// without delay.
						if (cntrl.CurrentDriver.LstCommandType.Count > 1)
						{
							await Task.Delay(600);
						}
					}
				}
				// With the dimmer at 0 nothing is stored back, so the saved colors survive a
				// switch-off; in a group the stored values come from the last loop iteration.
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
			catch (Exception )
			{

			}

		}

	}
}
