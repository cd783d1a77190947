/*
 * Nested types behind the page's custom-drawn lamp controls: an enum naming which slider a gesture
 * belongs to, an interface the page uses to draw each control and pass it touch input, and a
 * tunable-white slider. Draw paints the base control first and then the TW strip and cursor. The
 * touch handler moves the TW or white cursor on press and move. On release it reports a change and
 * resets the drag and tap state. The fields cntrlDragging, cntrTapped, LastTWLocation and
 * XPosTwTapped link touch handling to drawing, and CurrentDriver receives the resulting values.
 */
using System;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Draderex;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TouchTracking;

namespace Draderex
{
	public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
	{
		#region subclasses

		/// <summary>
		/// Tracks which slider owns the current gesture; Nothing means none, and release always
		/// returns both trackers to Nothing.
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

        /// <summary>
        /// Lets the page draw each control and forward touch events without knowing its concrete
        /// type; valuedimmer and the driver details travel through CurrentDriver.
        /// </summary>
        public interface ICUstomControl
        {
            void Draw(SKCanvas canvas);
            void ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location);
            event EventHandler LocationChanged;
            ControlDriver controltype { get; }
            bool Isreleased { get; set; }
            bool isChanged { get; set; }
            float valuedimmer { get; set; }
            int whitechannel { get; set; }
            bool IsLampOn { get; set; }
            Guid Id { get; set; }
            bool IsChangeState { get; set; }
            LampDriverDetails CurrentDriver { get; set; }
        }

		private partial class TWSlideControl : ICUstomControl
		{
			public virtual void DrawTWControl(SKCanvas canvas)
			{
				//if this is the first time that the control is drawn set the Cursor (small circle) in the center of the 
				//slide
				float value = 0;
				value = GetIntensityfromcoordinate(LastTWLocation);
				var IsValidInput = true;
				// A location of exactly (0,0) counts as no input yet, so XPosTwTapped keeps its
				// earlier position.
				if (LastTWLocation.X == 0 && LastTWLocation.Y == 0)
					IsValidInput = false;
				if (IsValidInput)
				{
					if (value > 100)
						value = 100;
					if (value < 0)
						value = 0;
					// Maps the clamped percentage back to an x position; with Left 20, value 40
					// and kinverse 3 the cursor lands at 140.
					XPosTwTapped = (rectTWBorder.Left + value * kinverse);
				}

				var d1 = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);
				// Rounds half away from zero, so 42.5 becomes 43 before it can replace valueTw.
				var roundval = (float) Math.Round(GetIntensityfromcoordinate(d1), 0, MidpointRounding.AwayFromZero);
				// Only a drag or a tap on this slider overwrites valueTw; otherwise the value set
				// from the channels is kept.
				var bx = cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw;
				if (bx)
					valueTw = roundval;
				// The driver receives valueTw and the cursor point on every draw, including when
				// the value was not overwritten.
				CurrentDriver.lastvalueTwDimmer = valueTw;
				CurrentDriver.LastpointTapped2 = d1;
				var BorderPaint = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					Color = borderclr,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = strokeWith
				};
				var IndicatorPaint = new SKPaint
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
					canvas.DrawRoundRect(rectTWBorder, szradiusrounded, BorderPaint);

					using (var LinearPaint = new SKPaint())
					{
						// The three colours blend left to right, and Repeat tiling restarts the
						// gradient past either end point.
						LinearPaint.Shader = SKShader.CreateLinearGradient(
							new SKPoint(rectBorder.Left, rectBorder.Top),
							new SKPoint(rectBorder.Right, rectBorder.Top),
							new[] {FillClrTw1, FillClrTw2, FillClrTw3},
							null, SKShaderTileMode.Repeat);
						canvas.DrawRoundRect(rectTWBorder, szradiusrounded, LinearPaint);
					}
				}
				catch (Exception ex)
				{
				}

				try
				{
					//draw a small filled circle (cursor) .
					//Its position is calculated according to the drawn tape light intensity or
					//the cursor has been tapped
					canvas.DrawCircle(d1, CursorRadius, IndicatorPaint);
				}
				catch (Exception ex)
				{
				}

				//Manage text strings


				var txtColor = new SKColor(255, 255, 255, 255);
				var FontSize = maxradius / TextScaleDivisor;
				var FontLabels = maxradius / LabelsScaleDivisor;

				var txtPaint = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = FontSize,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0
				};


				//display some labels under the tape light
				var txtPaint2 = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = FontLabels,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0
				};
				// The label sits below the slider strip, three control heights down from the top
				// of the maxradius area, plus one more control height and 10 units.
				var PosCrtl = Center.Y - maxradius / 2 + CntrlHeight * 3;

				canvas.DrawText(AppResources.txtColorTemperature, Center.X, PosCrtl + CntrlHeight + 10, txtPaint2);
			}

			/// <summary>
			/// Linear map from x to percent: with rectBorder.Left 20, x 70 and kintensity 0.5 the
			/// result is 25; -1 is returned if the calculation throws.
			/// </summary>
			private float GetIntensityfromcoordinate(SKPoint location)
			{
				try
				{
					return (location.X - rectBorder.Left) * kintensity;
				}
				catch (Exception e)
				{
					return -1;
				}
			}

			public ControlDriver controltype
			{
				get => ControlDriver.TW;
			}

			public event EventHandler LocationChanged;

            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
                DrawTWControl(canvas);
            }

            public bool Isreleased { get; set; }

            public virtual bool isChanged { get; set; }

            /// <summary>
            /// Explicit implementation that reads and writes CurrentDriver.lastvaluedimmer, so
            /// CurrentDriver must be set before use.
            /// </summary>
            float ICUstomControl.valuedimmer
            {
                get { return CurrentDriver.lastvaluedimmer; }
                set { CurrentDriver.lastvaluedimmer = value; }
            }

            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; }
            public Guid Id { get; set; }
            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; }

            /// <summary>
            /// On press, rectTWExternal is tested before rectExternal, so a touch inside both goes
            /// to the TW slider. Moves only follow whichever slider cntrlDragging or cntrTapped
            /// already names. Release calls OnLocationChanged only when a slider was active.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
			{
				switch (args.Type)
				{
				case TouchActionType.Pressed:
					if (rectTWExternal.Contains(location))
					{
						IsValidTW = true;
						SetTWLocation(location, false);
					}
					else
					{
						if (rectExternal.Contains(location))
						{
							IsValidW = true;
							SetWLocation(location, false);
						}
					}

					break;

				case TouchActionType.Moved:
					if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
					{
						SetTWLocation(location, true);
					}
					else
					{
						if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
							SetWLocation(location, true);
					}

					break;

				case TouchActionType.Released:
					Isreleased = true;
					if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
						OnLocationChanged(this, null);
					// Both trackers are cleared after the notification, so a later move with no
					// new press changes nothing.
					cntrlDragging = CurrentControlManagement.Nothing;
					cntrTapped = CurrentControlManagement.Nothing;
					break;
				}
			}

            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }

			/// <summary>
			/// Returns -1 if any of the four channels is -1. Otherwise red plus green is scaled to
			/// a percentage of 255, raised by one when (red+green)*100 leaves a remainder, and
			/// capped at 100. For example, red 153 and green 102 give exactly 100.
			/// </summary>
			public virtual float GetValueDimmer()
			{
				var Maxpwval = -1m;

				try
				{
					if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 ||
					    CurrentDriver.WhiteValue == -1)
					    return -1;
					if (CurrentDriver.RedValue > Maxpwval)
						Maxpwval = CurrentDriver.RedValue;
					if (CurrentDriver.GreenValue > Maxpwval)
						Maxpwval = CurrentDriver.GreenValue;
					Maxpwval = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;
					var rest3 = (decimal) ((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100) % 255;
					if (rest3 > 0) Maxpwval++;
					if (Maxpwval > 100) Maxpwval = 100;
					var divider = Maxpwval != 0 ? new decimal(100) / Maxpwval : 0;
					// A switched-off driver forces 0. When the driver is on and the value is
					// nonzero, a stored pre-switch-off dimmer replaces it once and is then reset
					// to -1.
					if (CurrentDriver.IsDriverOn == 0)
						Maxpwval = 0;
					else
					{
						if (Maxpwval != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
						{
							Maxpwval = CurrentDriver.DimmerValueBeforeSwitchOff;
							CurrentDriver.DimmerValueBeforeSwitchOff = -1;
						}
					}

					valuedimmer = (float) Maxpwval;
					// TW is red's share of red plus green; red 153 and green 102 give 60.
					valueTw = CurrentDriver.RedValue * 100 / (CurrentDriver.RedValue + CurrentDriver.GreenValue);
				}
				catch (Exception ex)
				{
				}

				return (float) Maxpwval;
			}
		}

		private enum Clovepart
		{
			first,
			second,
			third,
			fourth
		}

		private enum DeviceOrientation
		{
			Portrait,
			Landscape
		}

        #endregion

    }
}
