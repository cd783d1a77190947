/*
 * Draws a horizontal colour-temperature (TW) slider for one lamp driver on a SkiaSharp canvas, and
 * turns touches into slider positions. It also declares the control interface and enums shared by
 * the page's custom controls. Touch input goes through ManageEvents, which records which control
 * is being pressed or dragged. On release it raises LocationChanged. Draw renders the base control
 * and then the TW slider on top, and DrawTWControl converts the last touch into a cursor X and a
 * rounded value. Most results are written back onto CurrentDriver, so the driver object carries
 * state between draws and reads.
 */
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Linq;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{
		#region Tw and Dimmer controls management 

		enum DeviceOrientation
		{
			Portrait,
			Landscape
		}

		/// <summary>
		/// Class to manage TW slideControl GUI representation and the events 
		/// </summary>
		partial class TWSlideControl : ICUstomControl
		{
			#region Data
			public ControlDriver controltype
			{
				get
				{
					return (ControlDriver.TW);
				}
			}

			public virtual void DrawTWControl(SKCanvas canvas)
			{
				float twvalue = 0;
				// A LastTWLocation of exactly (0,0) counts as no touch yet, so XPosTwTapped keeps
				// its previous value.
				twvalue = GetIntensityfromcoordinate(LastTWLocation);
				if (LastTWLocation.X != 0 || LastTWLocation.Y != 0)
				{
					// Clamping keeps the cursor inside the track: a touch past either end yields
					// 100 or 0, so XPosTwTapped stays between Left and Left + 100 * kinverse.
					if (twvalue > 100f)
					{
						twvalue = 100f;
					}
					if (twvalue < 0f)
					{
						twvalue = 0f;
					}
					XPosTwTapped = rectTWBorder.Left + twvalue * kinverse;
				}

				SKPoint trackTWSlider = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);

				float valueTW;

				// The value is read back from the cursor position and rounded half away from zero,
				// so 49.5 becomes 50.
				valueTW = (float)System.Math.Round(GetIntensityfromcoordinate(trackTWSlider), 0, MidpointRounding.AwayFromZero);
				// valueTw is updated only while the TW slider is the one being dragged; otherwise
				// the driver receives the value already held.
				if (cntrlDragging == CurrentControlManagement.Tw)
				{
					this.valueTw = valueTW;
				}
				CurrentDriver.lastvalueTwDimmer = this.valueTw;
				CurrentDriver.LastpointTapped2 = trackTWSlider;


				//The border of the track is drawn with a stroke paint, not a fill
				SKPaint Sliderborder =
				new SKPaint{
					Style = SKPaintStyle.Stroke,
					Color = borderclr,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = strokeWith

				};

				SKPaint skpStroke =
					new SKPaint
					{
						Style = SKPaintStyle.Fill,
						Color = borderclr,
						BlendMode = SKBlendMode.SrcOver,
						IsAntialias = true,
						StrokeWidth = strokeWith,
						StrokeMiter = strokeWith,
						StrokeJoin = SKStrokeJoin.Miter,
						StrokeCap = SKStrokeCap.Butt
					};


				try
				{
					// The stroked border is drawn first and the gradient fill is painted over the
					// same rounded rectangle; any drawing exception is swallowed so the cursor and
					// label still draw.
					canvas.DrawRoundRect(rectTWBorder, szradiusrounded, Sliderborder);

					using (SKPaint skpFill = new SKPaint())
					{
						//The 3 color gradients etc.
						skpFill.Shader = SKShader.CreateLinearGradient(
							new SKPoint(rectBorder.Left, rectBorder.Top),
							new SKPoint(rectBorder.Right, rectBorder.Top),
							new SKColor[] { FillClrTw1, FillClrTw2, FillClrTw3 },
							null,
							SKShaderTileMode.Repeat);
						//draw the gradient border
						canvas.DrawRoundRect(rectTWBorder, szradiusrounded, skpFill);
					}
				}
				catch (Exception ex)
				{

				}
				// The cursor circle is drawn after the track so it sits on top of the gradient.
				try
				{
					//this draws the slider circle
					canvas.DrawCircle(trackTWSlider, CursorRadius, skpStroke);
				}
				catch (Exception ex)
				{

				}
				SKColor clR = new SKColor(255, 255, 255, 255);
				float textscale = maxradius / TextScaleDivisor;
				float labelscale = maxradius / LabelsScaleDivisor;

				SKPaint skp =
						new SKPaint
						{
							Style = SKPaintStyle.Fill,
							Color = clR,

							BlendMode = SKBlendMode.SrcOver,

							IsAntialias = true,

							Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),

							TextSize = textscale,

							TextAlign = SKTextAlign.Center,

							IsVerticalText = false,

							TextScaleX = 1,

							TextSkewX = 0

						};

				SKPaint labelPaint =
								new SKPaint
								{
									Style = SKPaintStyle.Fill,
									Color = clR,

									BlendMode = SKBlendMode.SrcOver,

									IsAntialias = true,

									Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),

									TextSize = labelscale,

									TextAlign = SKTextAlign.Center,

									IsVerticalText = false,

									TextScaleX = 1,

									TextSkewX = 0

								};

				//Here we draw the label
				float ystartpos = Center.Y - maxradius / 2 + (CntrlHeight * 3);
				// The label is centred horizontally and placed CntrlHeight + 10 below ystartpos,
				// using the smaller label text size.
				canvas.DrawText(AppResources.txtColorTemperature, Center.X, ystartpos + CntrlHeight + 10, labelPaint);
			}


			public virtual float GetValueDimmer()
			{
				decimal value = -1;
				try
				{
					// A -1 in any channel means the channel values are not known, so -1 is
					// returned without touching the stored values.
					if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
					{
						return -1;
					}
					if (CurrentDriver.RedValue>value)
					{
						value = CurrentDriver.RedValue;
					}
					if (CurrentDriver.GreenValue > value)
					{
						value = CurrentDriver.GreenValue;
					}

					// The dimmer percentage is (red + green) * 100 / 255, and one is added
					// whenever that product leaves a remainder modulo 255.
					value = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;
					if ((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 % 255 > 0)
					{
						value++;
					}
					// Both channels at 255 give 510 * 100 / 255 = 200 with no remainder, which is
					// capped to 100.
					if (value > 100)
					{
						value = 100;
					}
					if (value != 0)
					{
						decimal multiplier = 100 / (value);
					}
					// A switched-off driver always reports 0. Otherwise a saved pre-switch-off
					// level replaces the computed one, and the sentinel is reset to -1 so it is
					// used only once.
					if (CurrentDriver.IsDriverOn == 0)
					{
						value = 0;
					}
					else if (value != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
					{
						value = CurrentDriver.DimmerValueBeforeSwitchOff;
						CurrentDriver.DimmerValueBeforeSwitchOff = -1;
					}
					((ICUstomControl)this).valuedimmer = (float)value;
					// If red plus green is zero this division throws and the catch swallows it.
					// The dimmer value has already been stored, valueTw keeps its old value, and
					// the computed value is still returned.
					this.valueTw = CurrentDriver.RedValue * 100 / (CurrentDriver.RedValue + CurrentDriver.GreenValue);

				}
				catch (Exception ex)
				{

				}
				return (float)value;
			}

			private float GetIntensityfromcoordinate(SKPoint location)
			{
				try
				{
					return ((location.X - rectBorder.Left) * kintensity);
				}
				catch (Exception ex)
				{
					return -1f;
				}
			}

			public bool Isreleased { get; set; } = false;
			public virtual bool isChanged
			{
				get; set;
			}
			/// <summary>
			/// The dimmer value lives on CurrentDriver.lastvaluedimmer rather than in this control,
			/// so it follows the driver.
			/// </summary>
			float ICUstomControl.valuedimmer
			{
				get
				{
					return (CurrentDriver.lastvaluedimmer);
				}
				set
				{
					CurrentDriver.lastvaluedimmer = value;
				}
			}
			public int whitechannel { get; set; }
			#endregion

			public bool IsLampOn { get; set; } = false;
			public Guid Id { get; set; }
			public bool IsChangeState { get; set; } = false;
			public LampDriverDetails CurrentDriver { get; set; }
			public event EventHandler LocationChanged;

			public void Draw(SKCanvas canvas)
			{
				// The base control is drawn before the TW slider, so the slider paints over it.
				DrawControl(canvas);
				DrawTWControl(canvas);
			}
			public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
			{
				switch (args.Type)
				{
					case TouchActionType.Pressed:
						// The TW area is tested first, so a press inside both areas goes to the TW
						// slider.
						if (rectTWExternal.Contains(location))
						{
							IsValidTW = true;
							SetTWLocation(location, false);
						}
						else if (rectExternal.Contains(location))
						{
							IsValidW = true;
							SetWLocation(location, false);
						}
						break;

					case TouchActionType.Moved:
						// Moves are routed to whichever control the press selected; with neither
						// selected, the move is ignored.
						if ((cntrlDragging == CurrentControlManagement.Tw) || (cntrTapped == CurrentControlManagement.Tw))
						{
							SetTWLocation(location, true);
						}
						else if ((cntrlDragging == CurrentControlManagement.White) || (cntrTapped == CurrentControlManagement.White))
						{
							SetWLocation(location, true);
						}
						break;

					case TouchActionType.Released:
						Isreleased = true;
						// LocationChanged fires only if a control was active. Both trackers are
						// then reset, so later moves do nothing until a new press.
						if ((cntrlDragging != CurrentControlManagement.Nothing) || (cntrTapped != CurrentControlManagement.Nothing))
						{
							OnLocationChanged(this, null);
						}
						cntrlDragging = CurrentControlManagement.Nothing;
						cntrTapped = CurrentControlManagement.Nothing;
						break;

				}
			}

			/// <summary>
			/// Manage Touch Event
			/// </summary>
			/// <param name="args"></param>
			/// <param name="location"></param>
			void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
			{
				// The explicit interface member forwards to the virtual ManageEvents so derived
				// controls can override the handling.
				ManageEvents(args, ref location);
			}
		}

		/// <summary>
		/// Contract through which the page draws each custom control, passes it touches and reads
		/// its lamp state.
		/// </summary>
		public interface ICUstomControl
		{
			#region Properites
			//the type of oh cotnrol (TW , White , RGB)
			ControlDriver controltype { get; }

			//event to send out the event of value changed
			event EventHandler LocationChanged;

			void Draw(SKCanvas canvas);

			//used when user releases
			bool Isreleased { get; set; }

			bool isChanged { get; set; }

			bool IsLampOn { get; set; }
			float valuedimmer { get; set; }

			int whitechannel { get; set; }

			/// <summary>
			/// id of the lamp
			/// </summary>
			Guid Id { get; set; }

			/// <summary>
			/// Used to indicated that lamp received a state change
			/// </summary>
			bool IsChangeState { get; set; }
			/// <summary>
			/// access the lamp driver asociated with this control
			/// </summary>
			LampDriverDetails CurrentDriver { get; set; }
			#endregion
			void ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location);
		}
		/// <summary>
		/// Tracks which control a touch is driving; Nothing is the idle state restored on release.
		/// </summary>
		private enum CurrentControlManagement
		{
			Rgb,
			White,
			Tw,
			wwDirect,
			wwIndirect,
			Unknow,
			Nothing
		}
		private enum Clovepart
		{
			first,
			second,
			third,
			fourth
		}
		#endregion

	}
}
