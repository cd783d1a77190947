/*
 * Three nested controls for the lamp schedule page are drawn with SkiaSharp on a shared canvas
 * view and driven by touch events. RGBControl stretches an embedded palette image into a square
 * inside the outer ring and keeps a round selector on it. The palette pixel under the selector
 * becomes the current colour, and the selector's distance from the palette centre sets a white
 * channel. TWControl draws a three-colour gradient disc crossed by a horizontal slider whose
 * cursor position maps linearly to a 0–100 value. On Pressed and Moved, both controls record in
 * the shared cntrlDragging/cntrTapped fields which part owns the gesture, request a repaint and
 * raise OnLocationChanged, and on Released they raise it once more and clear ownership. WWControl
 * only holds direct and indirect state around the base control.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using TouchTracking;
using System.Linq;
using Xamarin.Forms;
using System.Reflection;
using System.IO;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        private partial class RGBControl : BaseControl
        {
            /// <summary>
            /// CircleDistance divided by this value gives the selector's half-size and trims the
            /// palette radius; for CircleDistance 40 the selector disc is 20 units across.
            /// </summary>
            private int RGBSelectorDivisor = 4;
            /// <summary>
            /// Alpha is 0, so the oval outline drawn around the palette in DrawControl is
            /// invisible.
            /// </summary>
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 0);

            /// <summary>
            /// Colour last picked: DrawControl reads it from the palette pixel under the selector,
            /// and GetValueDimmer resets it from the driver's red, green and blue values.
            /// </summary>
            public SKColor currentcolor = new SKColor(255,255,255);
            /// <summary>
            /// Builds the palette square and its hit-test ellipse first, then loads the bitmap,
            /// whose scale factors depend on that square.
            /// </summary>
            public RGBControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    OvalControlRGBFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlRGBStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    // Half-size before the inset; for maxradius 200 and CircleDistance 40 this is
                    // 190, and the inset below of CircleDistance + 25 leaves a half-size of 125,
                    // so the square is 250 wide.
                    float sum = (maxradius) - CircleDistance / RGBSelectorDivisor;

                    // Left and top are symmetric with right and bottom around Center, so the
                    // rectangle is always a square centred on the control.
                    float left = (float)(Center.X - sum + CircleDistance + 25);
                    float top = (float)(Center.Y - sum + CircleDistance + 25);

                    float right = (float)(Center.X + sum - CircleDistance - 25);
                    float bottom = (float)(Center.Y + sum - CircleDistance - 25);

                    rectRGBControl = new SKRect(left, top, right, bottom);

                    // An existing ellipse instance is reused; only its bounding rectangle is
                    // replaced.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }
                    // ManageEvents and DrawRGBSelector hit-test and measure radius against this
                    // rectangle, so it must match the area the palette is drawn into.
                    ElipseRGB.Rectangle = rectRGBControl;
                }
                catch (Exception ex)
                {
                }

                // Must run after rectRGBControl is set, because the bitmap-to-screen factors
                // divide by its width and height.
                InitRGBBitmap();
                // Half the side of the selector square drawn in DrawRGBSelector.
                deviationSelector = CircleDistance / RGBSelectorDivisor;

                // Leaving this false makes the first DrawRGBSelector call place the selector from
                // the colour stored in the driver.
                rgbInitialized = false;
            }

            /// <summary>
            /// Decodes the palette image embedded in the assembly and derives how many bitmap
            /// pixels fall on one screen unit of the palette square; a 500-pixel-wide image in a
            /// 250-wide square gives 2.
            /// </summary>
            private void InitRGBBitmap()
            {
                try
                {
                    // Manifest resource names take the form default namespace, folder and file
                    // name joined by dots, so moving or renaming the image must change this
                    // string.
                    string filename = "Draderex.Media.Pallette.png";
                    var assembly = GetType().GetTypeInfo().Assembly;
                    using (Stream stream = assembly.GetManifestResourceStream(filename))
                    using (SKManagedStream skstream = new SKManagedStream(stream))
                    {
                        bmpRGBPallette = SKBitmap.Decode(skstream);
                    }

                    // These factors convert between screen offsets inside rectRGBControl and
                    // bitmap pixel coordinates in both directions: multiply to go to pixels,
                    // divide to go to screen.
                    bmpOffsetX = bmpRGBPallette.Width / rectRGBControl.Width;
                    bmpOffsetY = bmpRGBPallette.Height / rectRGBControl.Height;
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Drawing order matters: base ring first, then the palette, then the selector on top,
            /// and only then the colour read, because the first selector draw sets the offset used
            /// for that read.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                base.DrawControl(canvas);

                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                // Passing a destination rectangle scales the whole bitmap to fit the palette
                // square, which is what the bmpOffset factors assume.
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);
                DrawRGBSelector(canvas);

                // The offsets are bitmap pixel coordinates truncated to int; the pixel is read
                // only when both are nonzero.
                if (LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
                {
                    currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }

                var paintWhite = new SKColor(255, 255, 255, 255);

                // Remaps the divisor pairs passed by the page: 5/8 becomes 12/15 and 3/5 becomes
                // 8/10. Because the fields are overwritten, later draws match neither pair and
                // keep the new values; with maxradius 240 the text is 20 and the label 16.
                if (TextScaleDivisor == 5 && LabelsScaleDivisor == 8)
                {
                    TextScaleDivisor = 12;
                    LabelsScaleDivisor = 15;
                }
                else if (TextScaleDivisor == 3 && LabelsScaleDivisor == 5)
                {
                    TextScaleDivisor = 8;
                    LabelsScaleDivisor = 10;
                }

                // Text sizes scale with the control radius, so larger dials get larger captions.
                float InfoTextSize = (maxradius / TextScaleDivisor);
                float Lbl1TextSize = maxradius / LabelsScaleDivisor;

                SKPaint textpain = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = paintWhite,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = InfoTextSize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
                };

                var labelpain = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = paintWhite,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = Lbl1TextSize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
                };

                // Drawn after the palette and selector so the base outline sits above them.
                DrawOutlineControl(canvas);

                // valuedimmer is the base value shown as a percentage, for example "75%".
                string dimmerstr = valuedimmer.ToString() + "%";

                // The value sits maxradius/7 below the circle and the caption a further amount
                // below it; with maxradius 140 they land at Center.Y + 160 and Center.Y + 178.
                canvas.DrawText(dimmerstr, Center.X, Center.Y + maxradius + maxradius / 7, textpain);
                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + (maxradius / 5) + 10, labelpain);
            }

            /// <summary>
            /// On the first call this places the selector from the driver's stored colour; every
            /// call then writes the selector point back to the driver and paints a white disc
            /// there.
            /// </summary>
            private void DrawRGBSelector(SKCanvas canvas)
            {
                //use the SKPaint class for painting actual elements
                SKPaint SelectorRGBpaint = new SKPaint();

                SelectorRGBpaint.Style = SKPaintStyle.Fill;
                SelectorRGBpaint.Color = new SKColor(255, 255, 255, 255);
                SelectorRGBpaint.BlendMode = SKBlendMode.SrcOver;
                SelectorRGBpaint.IsAntialias = true;

                SKColor OvalControlRGBStyleframecolor = new SKColor(255, 255, 255, 255);

                SKPaint OvalControlRGBpaint = new SKPaint
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = OvalControlRGBStyleframecolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };


                // One-time placement: find the palette pixel closest to the driver's colour,
                // convert it to screen space and derive the white channel from its radius.
                if (!rgbInitialized)
                {
                    LastRGBlocationNONoffset = getRelativePoint(CurrentDriver.LastpointTapped2);
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                    // Returns bitmap pixel coordinates, or the bitmap centre when no pixel
                    // matched.
                    var currentlocation = GetPointFromColor(bmpRGBPallette, currentcolor);

                    // Dividing by the pixels-per-unit factor gives screen units inside the square;
                    // pixel 300 with factor 2 gives 150, then the square's left edge is added.
                    float x = currentlocation.X / bmpOffsetX;
                    float y = currentlocation.Y / bmpOffsetY;

                    LastRGBlocationNONoffset = new SKPoint(x + rectRGBControl.Location.X, y + rectRGBControl.Location.Y);

                    var locationcenter = rectRGBControl.Location;

                    // Converts the screen point back into bitmap pixel offsets so DrawControl
                    // reads the pixel that was matched, up to float rounding.
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - locationcenter.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - locationcenter.Y) * bmpOffsetY;

                    double currentradius;
                    
                    if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out currentradius))
                    {
                        // This equals 255 × currentradius / half the width; half-width 125 and
                        // radius 50 give 102, so whitechannel is 153. A radius of 0 makes the
                        // inner division infinite, diff 0 and whitechannel 255.
                        var diff = 255.0f / (ElipseRGB.Rectangle.Width / 2 / currentradius);

                        whitechannel = 255 - (int)diff;
                    }

                    // After this the selector moves only through touch, in SetRgbOffsetsAndRadius.
                    rgbInitialized = true;
                }

                // Runs on every draw, so the driver always holds the current selector position as
                // converted by getCenterPoint.
                CurrentDriver.LastpointTapped2 = getCenterPoint(LastRGBlocationNONoffset);
                // The selector square is 2 × deviationSelector on a side, centred on the stored
                // screen point.
                float left = (float)(LastRGBlocationNONoffset.X - deviationSelector);
                float top = (float)(LastRGBlocationNONoffset.Y - deviationSelector);
                float right = (float)(LastRGBlocationNONoffset.X + deviationSelector);
                float bottom = (float)(LastRGBlocationNONoffset.Y + deviationSelector);

                SKRect rectselectorrgb = new SKRect(left, top, right, bottom);

                // StrokeAndFill with opaque white draws a solid disc with a one-unit edge.
                canvas.DrawOval(rectselectorrgb, OvalControlRGBpaint);
            }

            /// <summary>
            /// Scans every pixel of the bitmap for the best match to a colour by hue plus
            /// saturation, ignoring brightness. Only pixels whose summed difference is at most 100
            /// can win, and the bitmap centre is returned when none qualifies.
            /// </summary>
            SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                SKPoint point = new SKPoint(bmp.Width / 2, bmp.Height / 2);

                try
                {
                    // Acceptance threshold; for a pure red input, a pixel with hue 10 and
                    // saturation 90 differs by 10 + 10 = 20 and qualifies.
                    float currentdiff = 100;

                    for (int i = 0; i < bmp.Width; i++)
                    {
                        for (int j = 0; j < bmp.Height; j++)
                        {
                            SKColor c = bmp.GetPixel(i, j);

                            // The non-short-circuit | still evaluates all three tests; pixels with
                            // red, green and blue all zero are skipped.
                            if (c.Red > 0 | c.Green > 0 | c.Blue > 0)
                            {
                                c.ToHsv(out float hue, out float saturation, out float brightness);

                                // SkiaSharp's ToHsv gives hue in degrees 0–360 and saturation and
                                // value in 0–100, so both differences are on comparable scales.
                                color.ToHsv(out float inputhue, out float inputsaturation, out float inputlbrightness);


                                float diffhue = Math.Abs(hue - inputhue);
                                float diffsaturation = Math.Abs(saturation - inputsaturation);

                                // Brightness is left out, so a dark and a bright shade with the
                                // same hue and saturation score the same.
                                float totaldiff = diffhue;
                                totaldiff += diffsaturation;

                                // With <= a later pixel wins ties; the outer loop runs over x, so
                                // among equal scores the one with the largest x, then largest y,
                                // is kept.
                                if (totaldiff <= currentdiff)
                                {
                                    currentdiff = totaldiff;
                                    point = new SKPoint(i, j);
                                }
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                }

                // Any exception during the scan returns the best point found so far, or the
                // centre.
                return point;
            }

            /// <summary>
            /// Routes one touch event to the palette or to the white ring of the base control. A
            /// press picks the target; a move only updates a target that already owns the gesture;
            /// a release raises OnLocationChanged once more if anything was active and then clears
            /// ownership.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                double currentradius;
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // currentradius comes back from the hit test and feeds the white channel
                        // calculation.
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            SetRgbOffsetsAndRadius(location, ref currentradius, false);
                        }
                        else
                        {
                            // The ring is the band inside ElipseExtBorder but outside
                            // ElipseIntControl; a press in neither area is ignored.
                            if ((ElipseExtBorder.IsInEllipse(location)) && (!ElipseIntControl.IsInEllipse(location)))
                            {
                                // Set before SetWLocation, which is handed the press location and
                                // marked as a tap.
                                IsValidW = true;
                                SetWLocation(location, false);
                            }
                        }
                        break;
                    case TouchActionType.Moved:
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            // A finger that wanders into the palette while dragging the ring does
                            // not take over the palette, because ownership must already be Rgb.
                            if (cntrlDragging == CurrentControlManagement.Rgb || cntrTapped == CurrentControlManagement.Rgb)
                            {
                                SetRgbOffsetsAndRadius(location, ref currentradius, true);
                            }
                        }
                        else
                        {
                            if ((ElipseExtBorder.IsInEllipse(location)) && (!ElipseIntControl.IsInEllipse(location)))
                            {
                                if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                                {
                                    SetWLocation(location, true);
                                }
                            }
                        }
                        break;
                    case TouchActionType.Released:
                        // Isreleased is raised for the base control before the final change
                        // notification.
                        Isreleased = true;
                        // Listeners receive a last event only when a press actually landed on a
                        // part.
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }

            /// <summary>
            /// Stores the touched point, converts it to bitmap offsets, recomputes the white
            /// channel, marks the palette as tapped or dragged, and notifies listeners. With the
            /// square's left edge at 75, a touch at x 175 and factor 2, the X offset is 200.
            /// </summary>
            private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    var locationcenter = rectRGBControl.Location;

                    LastRGBlocationNONoffset = location;
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - locationcenter.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - locationcenter.Y) * bmpOffsetY;

                    // The colour under the point is read in DrawControl during the repaint, not
                    // here.
                    canvasView.InvalidateSurface();
                    // Same radius-to-white mapping as the first-draw placement: the centre gives
                    // 255 and larger radii give less white.
                    var diff = 255.0f / (ElipseRGB.Rectangle.Width / 2 / currentradius);

                    whitechannel = 255 - (int)diff;

                    // Dragging and tapping are kept exclusive so that exactly one of the two
                    // ownership fields names the palette.
                    if (isdragging)
                    {
                        cntrlDragging = CurrentControlManagement.Rgb;
                        cntrTapped = CurrentControlManagement.Nothing;
                    }
                    else
                    {
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Rgb;
                    }

                    OnLocationChanged(this, null);
                }
                catch (Exception ex)
                {

                }

            }

            /// <summary>
            /// Returns -1 if any driver channel is -1. Otherwise takes the largest of red, green
            /// and blue, scales it to a percentage and adds 1 when the product with 100 is not a
            /// multiple of 255. It falls back to white when the colour is black, returns 0 when the
            /// driver is off, and consumes a saved pre-switch-off value once.
            /// </summary>
            public override float GetValueDimmer()
            {
                float dimmervalue = -1;

                try
                {

                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > dimmervalue)
                    {
                        dimmervalue = CurrentDriver.RedValue;
                    }

                    if (CurrentDriver.GreenValue > dimmervalue)
                    {
                        dimmervalue = CurrentDriver.GreenValue;
                    }

                    if (CurrentDriver.BlueValue > dimmervalue)
                    {
                        dimmervalue = CurrentDriver.BlueValue;
                    }


                    // Remainder check for the +1 step: 255 gives 25500 % 255 = 0 and stays at 100,
                    // while 128 gives 12800 / 255 ≈ 50.2 and then 51.2.
                    decimal sum = (decimal)dimmervalue * 100;
                    decimal rest = sum % 255;
                    // 100---------x
                    // 255---------max

                    dimmervalue = ((dimmervalue * 100) / 255f);

                    if (rest > 0)
                    {
                        dimmervalue = dimmervalue + 1;
                    }

                    // The +1 step can push a full channel past 100, so the value is capped.
                    if (dimmervalue > 100)
                    {
                        dimmervalue = 100;
                    }

                    // A black colour takes its brightness from the white channel alone, scaled
                    // from 0–255 to a percentage.
                    if (dimmervalue == 0)
                    {
                        dimmervalue = CurrentDriver.WhiteValue * 100 / 255;
                    }

                    // A switched-off driver always reports 0.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        dimmervalue = 0;
                    }
                    else if (dimmervalue != 0)
                    {
                        // The saved value is returned once and then reset to -1, so only the next
                        // call after switching back on uses it.
                        if (CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            dimmervalue = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }

                    // Keeps currentcolor in step with the driver's channels; the casts to byte
                    // assume values from 0 to 255.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                }
                catch //if error, return
                {
                }

                // Unlike the TW version, this does not write valuedimmer; the caller decides what
                // to do with the result.
                return dimmervalue;
            }
        }

        /// <summary>
        /// Tunable-white control: a gradient disc from cool blue through white to amber with a
        /// horizontal slider across its middle. The cursor's x position maps linearly to valueTw
        /// from 0 to 100.
        /// </summary>
        private class TWControl : BaseControl
        {
            /// <summary>
            /// Lets the page tell this control apart from the other kinds without a type check.
            /// </summary>
            public override ControlDriver controltype
            {
                get
                {
                    return ControlDriver.TW;
                }
            }

            /// <summary>
            /// Same role as RGBSelectorDivisor: trims the disc radius and gives the selector
            /// half-size.
            /// </summary>
            private int TWSelectorDivisor = 4;
            private EllipseDrawingFigure ElipseTW;
            private float deviationSelector;
            public bool TWInitialized = false;
            public SKRect rectTWBorder = new SKRect();
            public SKRect rectTWExternal = new SKRect();
            private SKRect rectTWControl = new SKRect();
            /// <summary>
            /// Alpha 125 makes the slider outline half-transparent white.
            /// </summary>
            SKColor BorderSliderTWColor = new SKColor(255, 255, 255, 125);
            SKColor CursorDimmerTWColor = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// Gradient stops: with no positions passed, the three colours spread evenly across the
            /// disc width.
            /// </summary>
            SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);
            SKColor OvalControlTWStyleFrameColor = new SKColor(255, 255, 255, 0);

            /// <summary>
            /// When true, the next DrawTWControl places the cursor from the driver's channels and
            /// then clears the flag.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            /// <summary>
            /// Screen x of the slider cursor; it survives between draws when there is no new touch.
            /// </summary>
            public float XPosTwTapped = 0;

            SKPaint OvalControlTWFramePaint;

            public SKColor currentcolor = new SKColor(255, 255, 255);
            float strokeWith = 2;
            float CircleDistanceTW = 0;
            /// <summary>
            /// Percentage of the slider height added to the touch area; 100 doubles to 200, so the
            /// area reaches two slider heights above and below.
            /// </summary>
            int percincreaseareaandcursor = 100;
            /// <summary>
            /// Corner radius of the slider outline.
            /// </summary>
            SKSize szradiusrounded = new SKSize(10, 10);
            float CntrlHeight = 30;
            public float CursorRadius = 10;
            /// <summary>
            /// kintensity turns a screen distance into percent and kinverse turns percent back into
            /// screen distance; InitTWBorder sets both from the slider width.
            /// </summary>
            float kintensity = 0;
            float kinverse = 0;

            /// <summary>
            /// Half-size of the disc before the inset, computed as in RGBControl.
            /// </summary>
            float deviationTW = 0;
            public float valueTw;

            /// <summary>
            /// A location of (0, 0) means no touch has been recorded, and DrawTWControl then leaves
            /// the cursor where it was.
            /// </summary>
            public SKPoint LastTWLocation = new SKPoint();
            bool IsValidTW = true;

            /// <summary>
            /// Builds the disc square and its ellipse, then the slider geometry; InitTWBorder must
            /// run after CircleDistanceTW, deviationTW and CntrlHeight are set, because it reads
            /// all three.
            /// </summary>
            public TWControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, int SelectorDivisor, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    OvalControlTWFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlTWStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    CircleDistanceTW = CircleDistance;
                    // For maxradius 200 and CircleDistance 40 this is 190, giving a disc 250 wide
                    // after the inset below.
                    deviationTW = (maxradius) - CircleDistance / TWSelectorDivisor;

                    float left = (float)(Center.X - deviationTW + CircleDistance + 25);
                    float top = (float)(Center.Y - deviationTW + CircleDistance + 25);
                    float right = (float)(Center.X + deviationTW - CircleDistance - 25);
                    float bottom = (float)(Center.Y + deviationTW - CircleDistance - 25);

                    rectTWControl = new SKRect(left, top, right, bottom);

                    if (ElipseTW == null)
                    {
                        ElipseTW = new EllipseDrawingFigure();
                    }
                    ElipseTW.Rectangle = rectTWControl;
                    canvasView = skview;
                    CurrentDriver = curdriver;
                    IsLampOn = false;
                    CntrlHeight = 30.0f;
                    InitTWBorder();

                    cntrlDragging = CurrentControlManagement.Nothing;
                    cntrTapped = CurrentControlManagement.Nothing;
                    // Selector half-size, as in RGBControl.
                    deviationSelector = CircleDistance / TWSelectorDivisor;
                    TWInitialized = false;
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Lays out the slider across the disc's middle, 2 × CntrlHeight high and inset by
            /// CntrlHeight/2 from the disc edge so the round cursor stays inside. It derives the
            /// percent scale factors, the cursor radius and the enlarged touch rectangle.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    // With Center.X 200, deviationTW 190, CircleDistance 40 and CntrlHeight 30,
                    // left is 90 and right is 310, giving a width of 220.
                    float left = (float)(Center.X - deviationTW + CircleDistanceTW + (25.0f + CntrlHeight / 2.0f));
                    float top = (float)(Center.Y - CntrlHeight);
                    float right = (float)(Center.X + deviationTW - CircleDistanceTW - (25.0f + CntrlHeight / 2.0f));

                    float bottom = (float)(Center.Y + CntrlHeight);

                    rectTWBorder = new SKRect();
                    rectTWBorder = new SKRect(left, top, right, bottom);
                    // For width 220, kintensity is about 0.4545 percent per unit and kinverse is
                    // 2.2 units per percent.
                    kintensity = 100 / rectTWBorder.Width;
                    kinverse = rectTWBorder.Width / 100;
                    // The cursor diameter equals the slider height, so the disc fills it
                    // vertically.
                    CursorRadius = rectTWBorder.Height / 2.0f;
                    int extra = percincreaseareaandcursor * 2;

                    // Same left and right as the slider but taller: with height 60 and extra 200,
                    // it reaches 120 above and below, making the slider easier to hit on a press.
                    rectTWExternal = new SKRect(left, top - (extra * (rectTWBorder.Height / 100))
                        , right, bottom + (extra * (rectTWBorder.Height / 100)));

                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Draws the base outline and the percentage with its caption under the dial, using the
            /// same divisor remapping and layout as RGBControl.DrawControl.
            /// </summary>
            public void DrawText(SKCanvas Canvas)
            {
                try
                {
                    var paintWhite = new SKColor(255, 255, 255, 255);


                    // Overwrites the divisors, so the remap happens on the first call only.
                    if (TextScaleDivisor == 5 && LabelsScaleDivisor == 8)
                    {
                        TextScaleDivisor = 12;
                        LabelsScaleDivisor = 15;

                    }
                    else if (TextScaleDivisor == 3 && LabelsScaleDivisor == 5)
                    {
                        TextScaleDivisor = 8;
                        LabelsScaleDivisor = 10;
                    }

                    float InfoTextSize = (maxradius / TextScaleDivisor);
                    float Lbl1TextSize = maxradius / LabelsScaleDivisor;

                    SKPaint textpain = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = paintWhite,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = InfoTextSize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,
                    };

                    var labelpain = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = paintWhite,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = Lbl1TextSize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,
                    };

                    DrawOutlineControl(Canvas);

                    // valuedimmer here is the value GetValueDimmer last stored.
                    string dimmerstr = valuedimmer.ToString() + "%";

                    Canvas.DrawText(dimmerstr, Center.X, Center.Y + maxradius + maxradius / 7, textpain);
                    Canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + (maxradius / 5) + 10, labelpain);
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Draws the base ring, then the gradient disc, then the slider and cursor, and finally
            /// the text.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                base.DrawControl(canvas);

                canvas.DrawOval(rectTWControl, OvalControlTWFramePaint);

                using (var shader = SKShader.CreateLinearGradient(
                     new SKPoint(rectTWControl.Left, rectTWControl.Top),
                     new SKPoint(rectTWControl.Right, rectTWControl.Top),
                     new SKColor[] { FillClrTw1, FillClrTw2, FillClrTw3 },
                     null,
                     SKShaderTileMode.Clamp))

                using (var paint = new SKPaint { Shader = shader })
                {
                    // rectTWControl is a square, so a round rect with corner radius half its
                    // height draws a full disc.
                    canvas.DrawRoundRect(rectTWControl, new SKSize(rectTWControl.Height / 2, rectTWControl.Height / 2), paint);
                }

                // The slider must follow the disc so it is painted on top of the gradient.
                DrawTWControl(canvas);
                DrawText(canvas);
            }

            /// <summary>
            /// Works out the cursor x from the last touch, clamped to 0–100 percent, or from the
            /// driver on the first load, which runs second and wins. It rounds the cursor's
            /// percentage half away from zero, saves it to valueTw only while the slider owns the
            /// gesture, and writes the value and point to the driver on every draw.
            /// </summary>
            public virtual void DrawTWControl(SKCanvas canvas)
            {
                float intensity = 0;
                // Only the x coordinate is used, so vertical finger position has no effect.
                intensity = GetIntensityfromcoordinate(LastTWLocation);
                bool validate = true;
                if (LastTWLocation.X == 0 && LastTWLocation.Y == 0)
                {
                    validate = false;
                }

                if (validate)
                {
                    // Moves are not bounds-checked in ManageEvents, so a finger beyond either end
                    // would give values outside 0–100 without this clamp.
                    if (intensity > 100)
                    {
                        intensity = 100;
                    }

                    if (intensity < 0)
                    {
                        intensity = 0;
                    }

                    // For intensity 50 and kinverse 2.2 the cursor sits 110 units right of the
                    // slider's left edge.
                    XPosTwTapped = rectTWBorder.Left + (intensity * kinverse);
                }

                if (LoadDimmerOnStart)
                {
                    // GetValueDimmer sets valueTw from the driver's red share, which then places
                    // the cursor.
                    GetValueDimmer();
                    XPosTwTapped = rectTWBorder.Left + (valueTw * kinverse);
                    LoadDimmerOnStart = false;
                }

                SKPoint ptcontrol = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);
                // Converts the cursor back to a whole percentage; x = left + 110 gives 50.
                float intensitypercentual = (float)(Math.Round(GetIntensityfromcoordinate(ptcontrol), 0, MidpointRounding.AwayFromZero));

                bool recolhervalor = true;

                // A drag or a tap on the slider writes the cursor position into valueTw.
                if (cntrlDragging != CurrentControlManagement.Tw && cntrTapped != CurrentControlManagement.Tw)
                {
                    recolhervalor = false;
                }

                if (recolhervalor)
                {
                    valueTw = intensitypercentual;
                }
                // Written on every draw, so the driver keeps the last slider value even when
                // nothing is touched.
                CurrentDriver.lastvalueTwDimmer = valueTw;

                CurrentDriver.LastpointTapped2 = ptcontrol;

                //use the SKPaint class for painting actual elements
                SKPaint BorderSliderTW = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = BorderSliderTWColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };

                SKPaint CursorDimmerTW = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = CursorDimmerTWColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                    StrokeMiter = strokeWith,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };

                try
                {
                    using (var shader = SKShader.CreateLinearGradient(
                             new SKPoint(rectBorder.Left, rectBorder.Top),
                             new SKPoint(rectBorder.Right, rectBorder.Top),
                             new SKColor[] { new SKColor(255, 255, 255, 0) },
                             null,
                             SKShaderTileMode.Clamp))

                    using (var paint = new SKPaint { Shader = shader })
                    {
                        // The first pass strokes the half-transparent outline; the second pass
                        // paints the same shape with the shader paint.
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, BorderSliderTW);
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, paint);
                    }

                }
                catch (Exception ex)
                {
                }

                try
                {
                    // Cursor disc centred vertically on the slider, with a radius of half its
                    // height.
                    canvas.DrawCircle(ptcontrol, CursorRadius, CursorDimmerTW);
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Records the touch point, marks the slider as tapped or dragged (never both),
            /// requests a repaint where the point becomes a value, and notifies listeners.
            /// </summary>
            private void SetTWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidTW)
                    {
                        LastTWLocation = location;

                        if (isdragging)
                        {
                            cntrlDragging = CurrentControlManagement.Tw;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.Tw;
                        }

                        canvasView.InvalidateSurface();
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {

                }
            }

            /// <summary>
            /// Returns -1 if any channel is -1. Brightness is red plus green scaled to a
            /// percentage, with 1 added when the scaled product is not a multiple of 255, capped at
            /// 100. It is 0 when the driver is off or the saved pre-switch-off value once. It also
            /// stores valuedimmer and sets valueTw to red's share of red plus green.
            /// </summary>
            public override float GetValueDimmer()
            {
                decimal dimmervalue = -1;

                try
                {
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > dimmervalue)
                    {
                        dimmervalue = CurrentDriver.RedValue;
                    }

                    if (CurrentDriver.GreenValue > dimmervalue)
                    {
                        dimmervalue = CurrentDriver.GreenValue;
                    }

                    // Red and green together give the brightness; red 100 and green 50 give a sum
                    // times 100 of 15000.
                    dimmervalue = ((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100) / 255;

                    //if there is decimal place
                    decimal sum = (decimal)(CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100;
                    // 15000 % 255 leaves 210, so the +1 step applies to that example.
                    decimal rest = sum % 255;

                    if (rest > 0)
                    {
                        dimmervalue = dimmervalue + 1;
                    }

                    // Red and green can add up to 510, which would exceed 100 percent before this
                    // cap.
                    if (dimmervalue > 100)
                    {
                        dimmervalue = 100;
                    }

                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        dimmervalue = 0;
                    }
                    else if (dimmervalue != 0)
                    {
                        // As in RGBControl, the saved value is used once and then reset to -1.
                        if (CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            dimmervalue = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }

                    // DrawText shows this value.
                    valuedimmer = (float)dimmervalue;
                    // Cursor position in percent is red's share of the two channels; red 100 and
                    // green 50 put it about two-thirds of the way along.
                    valueTw = ((CurrentDriver.RedValue * 100) / (CurrentDriver.RedValue + CurrentDriver.GreenValue));

                }
                catch //if error, return
                {
                }

                // On an exception this returns whatever valuedimmer held before.
                return valuedimmer;
            }

            /// <summary>
            /// Linear, unclamped map from screen x to percent: the slider's left edge is 0, its
            /// right edge is 100, and points beyond either edge fall outside that range.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint location)
            {
                float dimmervalue;

                try
                {
                    dimmervalue = (location.X - rectTWBorder.Left) * kintensity;
                    return dimmervalue;
                }
                catch //if error, return
                {
                    return -1;
                }
            }

            /// <summary>
            /// A press in the enlarged slider area takes the slider; otherwise a press in the ring
            /// takes the white control. A move follows whichever part owns the gesture, and a
            /// release notifies listeners if a part was active and then clears ownership.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {

                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // rectTWExternal is tested before the ring, so where they overlap the
                        // slider wins.
                        if (rectTWExternal.Contains(location))
                        {
                            IsValidTW = true;
                            SetTWLocation(location, false);
                        }
                        else
                        {
                            if ((ElipseExtBorder.IsInEllipse(location)) && (!ElipseIntControl.IsInEllipse(location)))
                            {
                                IsValidW = true;
                                SetWLocation(location, false);
                            }
                        }
                        break;
                    case TouchActionType.Moved:
                        // No area check here: once the slider owns the gesture it follows the
                        // finger anywhere, and DrawTWControl clamps the result.
                        if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                        }
                        else
                        {
                            if ((ElipseExtBorder.IsInEllipse(location)) && (!ElipseIntControl.IsInEllipse(location)))
                            {
                                if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                                {
                                    SetWLocation(location, true);
                                }
                            }
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }
        }

        private partial class WWControl : BaseControl
        {
            /// <summary>
            /// Second driver record, kept alongside the base CurrentDriver for the indirect side.
            /// </summary>
            public LampDriverDetails CurrentDriverIndirect { get; set; }
            /// <summary>
            /// Angle supplied by the page when the control is built.
            /// </summary>
            public int wwangle { get; set; }

            public bool ischangedDirect = false;
            public bool ischangedIndirect = false;

            bool IsValidIndirect = true;
            bool IsValidDirect = true;

            public bool wwdirectinitialized;
            public bool wwindirectinitialized;

            SKPoint LastwwDirectLocation = new SKPoint();
            SKPoint LastwwInDirectLocation = new SKPoint();

            /// <summary>
            /// Direct and indirect each keep their own load flag, value and on state, mirroring the
            /// single-channel fields of the other controls.
            /// </summary>
            public bool loaddimmerDirect = true;
            public bool loaddimmerIndirect = true;

            public float valuedimmerDirect = 0;
            public float valueDimmerIndirect = 0;

            public bool isDirectOn;
            public bool isIndirectOn;

            /// <summary>
            /// Passes fixed text and label divisors of 2 and 3 to the base instead of taking them
            /// as parameters.
            /// </summary>
            public WWControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, float angleMax, SKColor arccolor, int angleww, LampDriverDetails curdriver) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, 2, 3)
            {
                wwangle = angleww;
                wwdirectinitialized = false;
                wwindirectinitialized = false;
                isDirectOn = false;
                isIndirectOn = false;
            }

            /// <summary>
            /// Identifies this control as the WW kind.
            /// </summary>
            public override ControlDriver controltype
            {
                get
                {
                    return ControlDriver.WW;
                }
            }
        }
    }
}
