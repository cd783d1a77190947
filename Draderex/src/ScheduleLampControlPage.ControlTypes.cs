/*
 * Defines the contract shared by the page's drawn lamp controls, and the tunable-white slider part
 * of one control that paints a gradient bar with a round needle and turns touch input into a
 * percentage. Touch events come in through ManageTouchEvents, which picks the tunable-white or
 * white area on press, keeps sending moves to whichever area is active, and on release raises
 * LocationChanged and clears the active state. Draw paints the base control and then the
 * tunable-white bar, whose needle comes from LastTWLocation and whose value is written back to
 * CurrentDriver. GetValueDimmer works the other way, deriving brightness and the tunable-white
 * value from the driver's channel values.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Draderex.ScheduleLampControlPage;
using TouchTracking;
using Plugin.Media.Abstractions;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        /// <summary>
        /// Common surface the page uses to draw, route touches to and read values from any lamp
        /// control, whatever its controltype.
        /// </summary>
        public interface ICUstomControl
        {
            void Draw(SKCanvas canvas);
            /// <summary>
            /// The touch location is passed by ref so every implementation works on the caller's
            /// point.
            /// </summary>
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
            /// <summary>
            /// Places the needle from the last tunable-white touch, updates valueTw only while that
            /// bar is the active control, saves value and point into CurrentDriver, then paints
            /// border, gradient fill, needle and label in that order.
            /// </summary>
            public virtual void DrawTWControl(SKCanvas canvas)
            {

                //Calculate Tw bar intensity from X postion
                var valuetw = GetIntensityfromcoordinate(LastTWLocation);
                // A point of exactly (0,0) counts as "no touch yet", so XPosTwTapped keeps its
                // previous value and the needle stays where it was.
                var hasLocation = true;
                if (LastTWLocation.X == 0 && LastTWLocation.Y == 0)
                {
                    hasLocation = false;
                }
                if (hasLocation)
                {
                    // Clamps to 0..100 so a touch past either end of the bar pins the needle to
                    // that end instead of drawing it outside.
                    if (valuetw > 100)
                    {
                        valuetw = 100;
                    }
                    if (valuetw < 0)
                    {
                        valuetw = 0;
                    }
                    // Maps the percentage back to a pixel X. For example, 50 puts the needle at
                    // rectTWBorder.Left + 50 * kinverse.
                    XPosTwTapped = rectTWBorder.Left + valuetw * kinverse;
                }

                //Location of Tw symbol
                var PtLocationTw = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);

                //Calculate value of bar tw neddle
                var tappedValue = (float)Math.Round(GetIntensityfromcoordinate(PtLocationTw), 0, MidpointRounding.AwayFromZero);
                // valueTw follows the cursor only while the TW bar is being dragged or tapped.
                // Otherwise it keeps the value worked out from the channels in GetValueDimmer.
                if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
                {
                    valueTw = tappedValue;
                }

                // Saved even when valueTw did not change, so the driver always holds the value the
                // needle currently shows.
                CurrentDriver.lastvalueTwDimmer = valueTw;

                CurrentDriver.LastpointTapped2 = PtLocationTw;

                //--------------Tw Border and 2nd rect
                var PBrdrdimmer = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith
                };


                var PFilldimmer = new SKPaint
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
                // Each drawing step has its own try, so a failure in the bar does not stop the
                // needle from being drawn.
                try
                {
                    //draw Border Dimmer Rect
                    canvas.DrawRoundRect(rectTWBorder, szradiusrounded, PBrdrdimmer);
                    //draw external rect fill
                    using (var PFillW = new SKPaint())
                    {
                        //Gradient Color
                        PFillW.Shader = SKShader.CreateLinearGradient(
                                    new SKPoint(rectBorder.Left, rectBorder.Top),
                                    new SKPoint(rectBorder.Right, rectBorder.Top),
                                    new[] {
                                        this.FillClrTw1,
                                        this.FillClrTw2,
                                        this.FillClrTw3
                                    },
                                    null,
                                    SKShaderTileMode.Repeat);
                        // Drawn over the same rounded rect as the stroked border, with a gradient
                        // through the three tunable-white colours.
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, PFillW);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    //draw Needle
                    canvas.DrawCircle(PtLocationTw, CursorRadius, PFilldimmer);
                }
                catch (Exception)
                {
                }
                //------------- Label Dimmer 
                var fntcolor = new SKColor(0xFF, 0xFF, 0xFF, 0xFF);
                // Text sizes scale with maxradius, so labels grow and shrink with the control.
                var fntsize = maxradius / TextScaleDivisor;
                var fntLabelssize = maxradius / LabelsScaleDivisor;

                var txtPpnt = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = fntcolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = fntsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                var Lblpnt = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = fntcolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = fntLabelssize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                //Draw label Dimmer
                var PtLabelDimmer = Center.Y - (maxradius / 2) + CntrlHeight * 3;
                // The label sits one control height plus 10 pixels below a point three control
                // heights under the top of the control's radius.
                canvas.DrawText(AppResources.txtColorTemperature, Center.X, PtLabelDimmer + CntrlHeight + 10, Lblpnt);
            }
            /// <summary>
            /// Returns -1 when any channel is unknown. Otherwise it returns red plus green as a
            /// 0..100 percentage of 255, forced to 0 when the driver is off, or replaced once by a
            /// saved pre-switch-off value. On an exception it returns whatever tempdim had reached.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                decimal tempdim = decimal.MinusOne;
                try
                {
                    if ((CurrentDriver.RedValue == -1 ||
                         CurrentDriver.BlueValue == -1 ||
                         CurrentDriver.GreenValue == -1 ||
                         CurrentDriver.WhiteValue == -1))
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > tempdim)
                    {
                        tempdim = CurrentDriver.RedValue;
                    }
                    if (CurrentDriver.GreenValue > tempdim)
                    {
                        tempdim = CurrentDriver.GreenValue;
                    }

                    // Brightness comes from the red and green channels only. For example, red plus
                    // green of 255 gives exactly 100.
                    tempdim = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;
                    // Rounds up whenever red plus green times 100 is not a multiple of 255, so any
                    // nonzero sum gives at least 1.
                    if (((decimal)(CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100) % 255 > 0)
                    { tempdim++; }
                    // Red plus green can reach 510, which gives 200 here, so the result is capped
                    // at 100.
                    if (tempdim > 100)
                    { tempdim = 100; }

                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        tempdim = 0;
                    }
                    else if (tempdim != 0)
                    {
                        // The remembered level is used once and then reset to -1, so later calls
                        // go back to the computed value.
                        if (CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        { tempdim = CurrentDriver.DimmerValueBeforeSwitchOff; CurrentDriver.DimmerValueBeforeSwitchOff = -1; }
                    }

                    valuedimmer = (float)tempdim;

                    // The tunable-white position is red's share of red plus green. For example,
                    // red 60 and green 40 give 60.
                    valueTw = CurrentDriver.RedValue * 100 / (CurrentDriver.RedValue + CurrentDriver.GreenValue);
                }
                catch (Exception)
                {

                }
                return (float)tempdim;
            }
            /// <summary>
            /// Converts an X coordinate to a value by its offset from rectBorder.Left times
            /// kintensity. The result is not clamped here. Callers clamp it when they need a range.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint location)
            {
                try
                {
                    return (location.X - rectBorder.Left) * kintensity;
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            public ControlDriver controltype { get { return ControlDriver.TW; } }

            public bool Isreleased { get; set; }
            public virtual bool isChanged { get; set; }
            /// <summary>
            /// The interface's valuedimmer reads and writes CurrentDriver.lastvaluedimmer directly,
            /// so it needs CurrentDriver to be set.
            /// </summary>
            float ICUstomControl.valuedimmer { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }

            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; }
            public Guid Id { get; set; }
            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; }

            public event EventHandler LocationChanged;

            /// <summary>
            /// The base control is drawn first, so the tunable-white bar paints over it.
            /// </summary>
            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
                DrawTWControl(canvas);
            }
            /// <summary>
            /// Virtual so derived controls can change touch handling. Touch types other than
            /// Pressed, Moved and Released are ignored.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {

                switch (args.Type)
                {
                    default:
                        return;
                    case TouchActionType.Pressed:

                        // The tunable-white area is tested before the white area, so a press
                        // inside both goes to tunable-white.
                        if (rectTWExternal.Contains(location))
                        {
                            IsValidTW = true;
                            SetTWLocation(location, false);
                            return;
                        }
                        if (rectExternal.Contains(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                            return;
                        }
                        break;
                    case TouchActionType.Moved:

                        // Moves go to whichever control a press made active. With neither active,
                        // the move is dropped.
                        if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                            return;
                        }
                        if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                            return;
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        // LocationChanged is raised only if a control was active, so releasing on
                        // empty space reports nothing.
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                        {
                            this.OnLocationChanged(this, null);
                        }
                        // Both states go back to Nothing after every release, so the next gesture
                        // must start with a new press.
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;

                        break;
                }
            }
            /// <summary>
            /// Explicit interface member that forwards to the virtual ManageEvents so overrides
            /// take effect.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }
        }

        private enum DeviceOrientation
        {
            Portrait,
            Landscape
        }

        private enum Clovepart
        {
            first,
            second,
            third,
            fourth
        }

        /// <summary>
        /// Nothing marks the idle state that release restores, and that move handling treats as "no
        /// active control".
        /// </summary>
        private enum CurrentControlManagement
        {
            Rgb = 0,
            White = 1,
            Tw = 2,
            wwDirect = 3,
            wwIndirect = 4,
            Unknow = 5,
            Nothing = 6
        }

    }
}
