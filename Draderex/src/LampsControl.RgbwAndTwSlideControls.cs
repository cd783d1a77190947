/*
 * Draws two nested lamp controls with SkiaSharp and handles touch for them: an elliptical RGB
 * palette paired with a horizontal white-intensity slider, and a colour-temperature slider stacked
 * above an intensity slider. Touch handlers store the touched location, record whether a part is
 * being tapped or dragged, invalidate the canvas and raise LocationChanged. The next paint turns
 * those stored locations into percentages or palette pixels, writes them back to CurrentDriver,
 * and draws the cursors and labels. Slider positions map linearly between x coordinates and 0–100
 * through kintensity and kinverse. The InitBorder methods derive those two factors from the slider
 * width, so they must run before any drawing. On the first paint, values already held by the
 * driver place the cursors.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Plugin.Media;
using ZXing.Common;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Reflection;
using TouchTracking;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        /// <summary>
        /// Control to manage the RGB palette and the slide of the white intensity
        /// </summary>
        private partial class RGBWSlideControl : BaseControl
        {
            /// <summary>
            /// Loads the palette image embedded in the assembly and works out how many bitmap
            /// pixels one control unit covers. For example, a 600-pixel-wide bitmap shown in a
            /// 300-unit-wide control gives bmpOffsetX = 2.
            /// </summary>
            private void InitRGBBitmap()
            {
                try
                {
                    string resourceID = "Draderex.Media.Pallette.png";
                    Assembly assembly = GetType().GetTypeInfo().Assembly;
                    // The manifest stream and its SkiaSharp wrapper are disposed once decoding
                    // finishes. The decoded SKBitmap stays in bmpRGBPallette.
                    using (Stream stream = assembly.GetManifestResourceStream(resourceID))
                    {
                        using (var skstream = new SKManagedStream(stream))
                        {
                            bmpRGBPallette = SKBitmap.Decode(skstream);
                        }
                    }
                    // The scale factors are used to multiply control-relative coordinates into
                    // bitmap pixels, and to divide bitmap pixels back into control units.
                    bmpOffsetX = bmpRGBPallette.Width / rectRGBControl.Width;
                    bmpOffsetY = bmpRGBPallette.Height / rectRGBControl.Height;
                }
                catch (Exception ex){
                }
            }
            /// <summary>
            /// Method to Init the Border of the white slide control
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    // Places the white slider under the palette, inset by CircleDistance on both
                    // sides. It is CntrlHeight tall and starts maxradius - CircleDistance below
                    // Center.
                    rectBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    var top = (float)(Center.Y + maxradius - CircleDistance);
                    var right = (float)(Center.X + maxradius - CircleDistance);
                    var bottom = (float)(Center.Y + maxradius - CircleDistance + CntrlHeight);
                    rectBorder = new SKRect(left, top, right, bottom);
                    // The touch area is grown by valuepercent units horizontally, and by
                    // valuepercent percent of the slider height vertically. This lets presses near
                    // the thin bar still count as hitting it.
                    var valuepercent = percincreaseareaandcursor * 2;
                    rectExternal = new SKRect(left - valuepercent, top - (valuepercent * rectBorder.Height / 100), right + valuepercent, bottom + (valuepercent * rectBorder.Height / 100));
                    // kintensity turns an x offset from the left edge into a percentage, and
                    // kinverse turns a percentage back into an offset. With a 200-unit width these
                    // are 0.5 and 2.
                    kintensity = 100 / rectBorder.Width;
                    kinverse = rectBorder.Width / 100;
                    // The cursor circle's radius is 110% of the bar height, so a 20-unit bar gets
                    // a 22-unit cursor. Rounding the corners by half the height gives the bar
                    // pill-shaped ends.
                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;
                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
                }
                catch (Exception ex)
                {
                    
                }
            }
            /// <summary>
            /// Paints in layers: oval frame, oval border, palette bitmap, RGB selector, then the
            /// white slider. Later layers draw over earlier ones.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                //get the RGB
                //draw it on canvas
                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                canvas.DrawOval(rectRGBControl, OvalBorderStyleFramePaint);
                // The bitmap is stretched into rectRGBControl. This is why bmpOffsetX/Y are needed
                // to go between screen points and bitmap pixels.
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);
                DrawRGBSelector(canvas);
                /// Draw the white color
                DrawWSlideControl(canvas);
                // Reads the palette pixel under the selector, in bitmap coordinates, so that
                // currentcolor follows the last RGB touch.
                if (LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
                {
                    //color the center with the value of the selector
                    currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }
            }
            /// <summary>
            /// Draws the RGB selector circle. On the first call it also places the selector from
            /// the colour stored on the driver.
            /// </summary>
            private void DrawRGBSelector(SKCanvas canvas)
            {
                var selecttorpaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = new SKColor(0xff, 0xff, 0xff, 100),
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                };
                var SelectorStrokeclr = new SKColor(0xff, 0xff, 0xff, 200);
                var selectorBorderpaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = SelectorStrokeclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };

                float left;
                float top;
                float right;
                float bottom;
                // One-time placement: searches the palette for the pixel closest to the driver's
                // stored RGB, then converts that pixel position back into canvas coordinates.
                if (!rgbInitialized)
                {
                    LastRGBlocationNONoffset = getRelativePoint(CurrentDriver.LastpointTapped2);
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
                    // currentcolor is replaced by the actual palette pixel that was found, so the
                    // shown colour is one the palette really contains.
                    var pnt = GetPointFromColor(bmpRGBPallette, currentcolor);
                    currentcolor = bmpRGBPallette.GetPixel((int)pnt.X, (int)pnt.Y);
                    // Divides by the bitmap scale and adds the control origin to get the canvas
                    // point. For example, pixel x 200 with bmpOffsetX 2 and control left 20 gives
                    // canvas x 120.
                    var locationOffsetX = pnt.X / bmpOffsetX;
                    var locationOffsetY = pnt.Y / bmpOffsetY;
                    LastRGBlocationNONoffset = new SKPoint(locationOffsetX + rectRGBControl.Location.X, locationOffsetY + rectRGBControl.Location.Y);
                    var rect = rectRGBControl.Location;
                    // Recomputes the bitmap-pixel offset from the canvas point, as
                    // SetRgbOffsetsAndRadius does for touches, so both paths fill the same fields.
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - rect.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - rect.Y) * bmpOffsetY;
                    double current;
                    // Derives the white channel from the value IsInEllipse reports through its out
                    // parameter. value is 255 × current / half-width.
                    if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out current))
                    {
                        // With a half-width of 100 and current 50, value is 127.5, which truncates
                        // to 127, so whitechannel becomes 128. A current of 0 gives value 0 and
                        // whitechannel 255.
                        var value = 255 / (ElipseRGB.Rectangle.Width / 2 / current);
                        whitechannel = 255 - (int)value;
                    }
                    rgbInitialized = true;
                }
                // The driver's stored point is refreshed on every paint, not only on the first
                // one.
                CurrentDriver.LastpointTapped2 = getCenterPoint(LastRGBlocationNONoffset);
                // The selector's bounds are a square of ±deviationSelector around the touch point,
                // so DrawOval draws a circle of that radius.
                left = (float)(LastRGBlocationNONoffset.X - (deviationSelector));
                top = (float)(LastRGBlocationNONoffset.Y - (deviationSelector));
                right = (float)(LastRGBlocationNONoffset.X + (deviationSelector));
                bottom = (float)(LastRGBlocationNONoffset.Y + (deviationSelector));
                var rctselector = new SKRect(left, top, right, bottom);
                canvas.DrawOval(rctselector, selectorBorderpaint);
                canvas.DrawOval(rctselector, OvalBorderStyleFramePaint);
            }
            /// <summary>
            /// Positions and draws the white-intensity slider and its percentage text. It also
            /// stores the resulting percentage in valuedimmer and on the driver.
            /// </summary>
            public virtual void DrawWSlideControl(SKCanvas canvas)
            {
                bool isControlTapped = false;
                float currentintensity = GetIntensityfromcoordinate(LastWLocation);

                // A LastWLocation of (0,0) means the slider has not been touched yet. In that case
                // XPosTapped keeps whatever value it had.
                if (LastWLocation.X != 0 || LastWLocation.Y != 0)
                {
                    isControlTapped = true;
                }

                if (isControlTapped)
                {
                    // Clamps the percentage to 0–100 so that drags past either end pin the cursor
                    // to the bar's edge.
                    if (currentintensity > 100)
                    {
                        currentintensity = 100;
                    }
                    if (currentintensity < 0)
                    {
                        currentintensity = 0;
                    }
                    XPosTapped = rectBorder.Left + (currentintensity * kinverse);
                }
                // Runs once. The driver's stored value overrides any touch position on the first
                // paint. A result of -1 puts the cursor at the left edge.
                if (LoadDimmerOnStart)
                {
                    var ValueDimmer = GetValueDimmer();
                    if (ValueDimmer > -1)
                    {
                        XPosTapped = rectBorder.Left + (ValueDimmer * kinverse);
                    }
                    else
                    {
                        XPosTapped = rectBorder.Left;
                    }
                    LoadDimmerOnStart = false;
                }
                // The cursor sits at the vertical middle of the bar. Its percentage is measured
                // again from XPosTapped, so the touch and startup paths both give the same number.
                SKPoint inicial = new SKPoint(XPosTapped, rectBorder.Top + (rectBorder.Height / 2));
                // Rounds to a whole percent with halves going up, so 49.5 becomes 50.
                var result = (float)Math.Round(GetIntensityfromcoordinate(inicial), 0, MidpointRounding.AwayFromZero);
                valuedimmer = result;
                CurrentDriver.lastvaluedimmer = valuedimmer;

                CurrentDriver.LastpointTapped1 = inicial;

                var paintbackgroundAlpha = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };
                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                    StrokeMiter = strokeWith,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };
                try
                {
                    // Draws a solid background first, then a left-to-right gradient over it, from
                    // fillclr1 at the left edge to fillclr2 at the right edge.
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, paintbackgroundAlpha);
                    using (var fill = new SKPaint())
                    {
                        fill.Shader = SKShader.CreateLinearGradient(
                                                        new SKPoint(rectBorder.Left, rectBorder.Top),
                                                        new SKPoint(rectBorder.Right, rectBorder.Top),
                                                        new[] { fillclr1, fillclr2 },
                                                        new float[] { 0, 1 },
                                                        SKShaderTileMode.Mirror);

                        // draw a rectangle to show that gradient fill
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, fill);
                    }
                }
                catch (Exception ex)
                {

                }
                try
                {



                    // The cursor is drawn as an outlined circle, not a filled one.
                    canvas.DrawCircle(inicial, CursorRadius, paint);
                }
                catch (Exception ex)
                {
                }
                var color = new SKColor(0xff, 0xff, 0xff, 0xff);
                // Text sizes scale with maxradius. For example, maxradius 160 with
                // TextScaleDivisor 8 gives 20-unit text.
                var textscale = maxradius / TextScaleDivisor;
                var labelscale = maxradius / LabelsScaleDivisor;
                var paintSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = textscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                var paintlabelSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = labelscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                var text = valuedimmer.ToString() + "%";
                // The percentage text sits CntrlHeight below the palette's bottom edge, and the
                // localized label sits one CntrlHeight plus 10 units lower.
                float ypostext = (float)Center.Y + maxradius + (CntrlHeight);
                canvas.DrawText(text, Center.X, ypostext, paintSKPaint);
                canvas.DrawText(AppResources.txtIntensity, Center.X, ypostext + CntrlHeight + 10, paintlabelSKPaint);
            }
            /// <summary>
            /// Converts an x coordinate into a percentage along rectBorder. The y coordinate is
            /// ignored, and the result is not clamped. For example, left 50, width 200 and x 150
            /// give 50.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {

                    float intensity = (LastWLocation.X - rectBorder.Left) * kintensity;
                    return intensity;
                }
                catch (Exception ex)
                {
                    return -1;
                }
            }
            /// <summary>
            /// Finds the palette pixel whose hue plus saturation is closest to the given colour. It
            /// returns the bitmap centre when no pixel scores below 100.
            /// </summary>
            private SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                // The bitmap centre is the fallback result if the scan finds no candidate or
                // throws.
                SKPoint pnt = new SKPoint(bmp.Width / 2, bmp.Height / 2);
                try
                {

                    float similarityscale = 100;
                    // The scan is exhaustive over width × height pixels. Ties keep the first pixel
                    // found, in column-major order, because the comparison is strict.
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            var pixel = bmp.GetPixel(x, y);
                            // Pure black pixels are skipped, so the palette's background is never
                            // matched.
                            if (pixel.Red > 0 || pixel.Green > 0 || pixel.Blue > 0)
                            {
                                float H, S, V;
                                pixel.ToHsv(out H, out S, out V);
                                float Ht, St, Vt;
                                color.ToHsv(out Ht, out St, out Vt);
                                // The score ignores brightness. For example, hue 118 and
                                // saturation 95 against a target of hue 120 and saturation 100
                                // scores 2 + 5 = 7.
                                var resulth = Math.Abs(H - Ht);
                                resulth += Math.Abs(S - St);
                                if (resulth < similarityscale)
                                {
                                    similarityscale = resulth;
                                    pnt = new SKPoint(x, y);
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                return pnt;
            }
            /// <summary>
            /// Manage the basic events that can produce this control, TAP, DRAG, RELEASED
            /// </summary>
            /// <param name="args">Coordinates that are called when an event is produced so this is the way to capture the different events</param>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                double currentradius;
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The ellipse is tested first, so a press inside it never reaches the
                        // white slider, even where the two areas overlap.
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            SetRgbOffsetsAndRadius(location, ref currentradius, false);
                        }
                        else if (rectExternal.Contains(location))
                        {
                            // A press in the enlarged area around the slider re-enables white
                            // updates before storing the location.
                            IsValidW = true;
                            SetWLocation(location, false);
                        }
                        break;

                    case TouchActionType.Moved:
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            // A move inside the ellipse only updates the colour if the gesture
                            // already belongs to the RGB part. A drag that starts on the slider
                            // cannot change the colour.
                            if (cntrlDragging == CurrentControlManagement.Rgb || cntrTapped == CurrentControlManagement.Rgb)
                            {
                                SetRgbOffsetsAndRadius(location, ref currentradius, true);
                            }
                        }
                        else if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                        }
                        break;

                    case TouchActionType.Released:
                        Isreleased = true;
                        // Notifies listeners once more when a gesture ends, and only if some part
                        // was active. Both state fields are then cleared, so the next move needs a
                        // new press.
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
            /// Records an RGB touch: stores the raw canvas point and its bitmap-pixel equivalent,
            /// recomputes the white channel, sets the gesture state, repaints and raises
            /// LocationChanged.
            /// </summary>
            private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    SKPoint rect = rectRGBControl.Location;
                    LastRGBlocationNONoffset = location;
                    // Converts the touch into bitmap pixels by subtracting the control origin and
                    // scaling up. For example, control left 20, touch x 120 and bmpOffsetX 2 give
                    // pixel x 200.
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - rect.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - rect.Y) * bmpOffsetY;
                    canvasView.InvalidateSurface();
                    // Uses the same radius-to-white formula as the first-draw placement: the
                    // centre gives 255 and the ellipse edge gives 0.
                    var value = 255 / (ElipseRGB.Rectangle.Width / 2 / currentradius);
                    whitechannel = 255 - (int)value;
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
            /// Derives a 0–100 dimmer percentage from the driver's channels. It returns -1 when any
            /// channel is unknown.
            /// </summary>
            public override float GetValueDimmer()
            {
                float value = -1;
                try
                {
                    // A value of -1 on any channel means the driver state is unknown. Returning -1
                    // sends the caller down its fallback path, which in the white slider puts the
                    // cursor at the left edge.
                    if(CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    { 
                        return -1;
                    }
                    // Takes the largest of red, green and blue. Starting from -1 means any valid
                    // channel, including 0, replaces the start value.
                    if (CurrentDriver.RedValue > value)
                    {
                        value = CurrentDriver.RedValue;
                    }
                    if (CurrentDriver.GreenValue > value)
                    {
                        value = CurrentDriver.GreenValue;
                    }
                    if (CurrentDriver.BlueValue > value)
                    {
                        value = CurrentDriver.BlueValue;
                    }
                    // A non-zero remainder adds one percent after scaling. For example, 255 gives
                    // 25500 % 255 = 0, so the value stays exactly 100.
                    var result = (decimal)value * 100 % 255;
                    value = value * 100 / 255;
                    if (result > 0)
                    {
                        value++;
                    }
                    if(value>100)
                    {
                        value = 100;
                    }
                    // When all colour channels are zero, the white channel, scaled the same way,
                    // gives the percentage.
                    if(value==0)
                    {
                        value = CurrentDriver.WhiteValue * 100 / 255; 
                    }
                    // A switched-off driver always reports 0. Otherwise a saved pre-switch-off
                    // value wins once, and is then reset to -1 so it is used only one time.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        value = 0;
                    }
                    else if (value != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        value = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }
                    // Also refreshes currentcolor from the driver's RGB as a side effect of the
                    // call.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
                }
                catch(Exception ex)
                {
                }
                return value;
            }
        }
        /// <summary>
        /// Class to manage the Slide of Intensity and Color temperature
        /// </summary>
        private partial class TWSlideControl : ICUstomControl
        {
            public SKCanvasView canvasView;
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
            public SKPoint Center;
            public SKRect rectBorder;
            public SKRect rectExternal;
            public SKRect rectTWBorder;
            public SKRect rectTWExternal;

            private float CircleDistance = 0;
            private float CntrlHeight = 0;
            /// <summary>
            /// Touch points for each slider. (0,0) stands for "not touched yet".
            /// </summary>
            public SKPoint LastWLocation;
            public float valuedimmer;
            /// <summary>
            /// Percentage conversion factors computed only in InitBorder. The TW slider uses them
            /// too, which holds because both slides have the same left and right edges.
            /// </summary>
            float kintensity;
            float kinverse;
            public float XPosWTapped;
            public float XPosTwTapped;
            public float maxradius;
            public float valueTw;
            public SKPoint LastTWLocation;
            public bool twInitialized = false;

            SKColor borderclr = new SKColor(0xff, 0xff, 0xff, 0xff);
            SKColor fillclr1 = new SKColor(0x0a, 0x0a, 0x0a, 0x00);
            SKColor fillclr2 = new SKColor(0xff, 0xff, 0xff, 0xff);
            SKColor cursorclr = new SKColor(0xff, 0xff, 0xff, 100);
            SKColor FillClrTw1 = new SKColor(0x9f, 0xce, 0xfa, 0xff);
            SKColor FillClrTw2 = new SKColor(0xff, 0xff, 0xff, 0xff);
            SKColor FillClrTw3 = new SKColor(0xee, 0x8e, 0x15, 0xff);
            /// <summary>
            /// Makes the first DrawControl take its starting values from the driver. It is cleared
            /// after that first use.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }
            float strokeWith = 2;
            public float CursorRadius = 10;
            public bool IsValidW = true;
            /// <summary>
            /// Sets how far the touch areas extend beyond the visible bars. See the InitBorder
            /// methods.
            /// </summary>
            int percincreaseareaandcursor = 100;
            SKSize szradiusrounded = new SKSize(10, 10);
            bool IsValidTW = true;

            /// <summary>
            /// Ctor to initialize several objects that are needed to work nice such as borders and the radius
            /// </summary>
            public TWSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
            {
                Id =  Guid.NewGuid();
                Center = center;
                maxradius = radiusMax;
                CircleDistance = Distancebetweencircle;
                canvasView = skview;
                CurrentDriver = curdriver;
                IsLampOn = false;
                CircleDistance = Distancebetweencircle;
                CntrlHeight = cntrlheight;
                InitBorder();
                InitTWBorder();
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;
                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }
            /// <summary>
            /// Method to Init the Border of the color temperature slide control
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    rectTWBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    // The TW bar's top edge is maxradius/2 above Center, mirroring the intensity
                    // bar, whose top edge is maxradius/2 below Center.
                    var top = (float)(Center.Y - maxradius / 2);
                    var right = (float)(Center.X + maxradius - CircleDistance);
                    var bottom = (float)(Center.Y - maxradius / 2 + CntrlHeight);
                    rectTWBorder = new SKRect(left, top, right, bottom);
                    var valuepercent = percincreaseareaandcursor * 2;
                    // With percincreaseareaandcursor at 100, the touch area grows 200 units left
                    // and right, and 200% of the bar height above and below. A 20-unit bar gets 40
                    // extra units on each of those sides.
                    rectTWExternal = new SKRect(left - valuepercent, top - (valuepercent * rectTWBorder.Height / 100), right + valuepercent, bottom + (valuepercent * rectTWBorder.Height / 100));

                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Method to Init the Border of the intensity slide control
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    // Same geometry as InitTWBorder, but the bar starts maxradius/2 below Center.
                    // This method also sets the shared conversion factors and the cursor size.
                    var top = (float)(Center.Y + maxradius / 2);
                    var right = (float)(Center.X + maxradius - CircleDistance);
                    var bottom = (float)(Center.Y + maxradius / 2 + CntrlHeight);
                    rectBorder = new SKRect(left, top, right, bottom);
                    var valuepercent = percincreaseareaandcursor * 2;
                    rectExternal = new SKRect(left - valuepercent, top - (valuepercent * rectBorder.Height / 100), right + valuepercent, bottom + (valuepercent * rectBorder.Height / 100));
                    kintensity = 100 / rectBorder.Width;
                    kinverse = rectBorder.Width / 100;
                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;
                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
                }
                catch(Exception ex)
                {
                }
            }
            /// <summary>
            /// Method to manage the position of the last white that has been released called from flashes or locaion changes
            /// </summary>
            /// <param name="location">Position where the white has been released from other threads</param>
            /// <param name="isdragging">CHeck if it is a drag of tap on the white slide control</param>
            public void SetWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidW)
                    {
                        LastWLocation = location;
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            cntrlDragging = CurrentControlManagement.White;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.White;
                        }
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Method to manage the position of the last CCT that has been released called from flashes or location changes
            /// </summary>
            /// <param name="location">Position where the CCT has been released from other threads</param>
            /// <param name="isdragging">CHeck if it is a drag of tap on the CCT slide control</param>
            private void SetTWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidTW)
                    {
                        LastTWLocation = location;
                        canvasView.InvalidateSurface();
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
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// isChanged is set only when a handler is attached. Handlers receive this control and
            /// null event args, whatever sender was passed in.
            /// </summary>
            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                try
                {
                    if (LocationChanged != null)
                    {
                        isChanged = true;
                        LocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {
                }
            }
            /// <summary>
            /// Draw the selector of the intensity control based on coordinates
            /// </summary>
            /// <param name="canvas">Canvas to draw</param>
            public virtual void DrawControl(SKCanvas canvas)
            {
                // Positions the intensity cursor and draws the intensity bar and its percentage.
                // It follows the same steps as the RGBW white slider, apart from the Tw exception
                // noted below.
                float currentintensity = 0;
                currentintensity = GetIntensityfromcoordinate(LastWLocation);

                bool IsControlTapped = false;
                if (LastWLocation.X != 0 || LastWLocation.Y != 0)
                {
                    IsControlTapped = true;
                }
                if (IsControlTapped)
                {
                    if (currentintensity > 100)
                    {
                        currentintensity = 100;
                    }
                    if (currentintensity < 0)
                    {
                        currentintensity = 0;
                    }
                    // Measured from rectTWBorder.Left. This matches rectBorder.Left because both
                    // bars use the same left edge.
                    XPosWTapped = rectTWBorder.Left + (currentintensity * kinverse);
                }
                if (LoadDimmerOnStart)
                {
                    // The TW cursor is also placed once from valueTw at startup. If the dimmer
                    // value is -1, both cursors keep their current positions.
                    var ValueDimmer = GetValueDimmer();
                    if (ValueDimmer > -1)
                    {
                        XPosWTapped = rectBorder.Left + (ValueDimmer * kinverse);
                        XPosTwTapped = rectTWBorder.Left + (valueTw * kinverse);
                    }
                    LoadDimmerOnStart = false;
                }
                SKPoint inicial = new SKPoint(XPosWTapped, rectBorder.Top + (rectBorder.Height / 2));
                var result = (float)Math.Round(GetIntensityfromcoordinate(inicial), 0, MidpointRounding.AwayFromZero);
                bool valid = true;
                // The stored dimmer follows the cursor, except while the colour-temperature
                // slider is active, when valuedimmer keeps its previous value.
                if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
                {
                    valid = false;
                }
                if (valid)
                {
                    valuedimmer = result;
                }
                // The driver receives valuedimmer, which may be the value kept from before a Tw
                // gesture, and not necessarily this paint's result.
                CurrentDriver.lastvaluedimmer = valuedimmer;
                CurrentDriver.LastpointTapped1 = inicial;
                var paintbackgroundAlpha = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };
                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                    StrokeMiter = strokeWith,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };
                try
                {
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, paintbackgroundAlpha);
                    using (var fill = new SKPaint())
                    {
                        fill.Shader = SKShader.CreateLinearGradient(
                                                        new SKPoint(rectBorder.Left, rectBorder.Top),
                                                        new SKPoint(rectBorder.Right, rectBorder.Top),
                                                        new[] { fillclr1, fillclr2 },
                                                        new float[] { 0, 1 },
                                                        SKShaderTileMode.Mirror);

                        // draw a rectangle to show that gradient fill
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, fill);
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    canvas.DrawCircle(inicial, CursorRadius, paint);
                }
                catch (Exception ex)
                {
                }

                var color = new SKColor(0xff, 0xff, 0xff, 0xff);
                var textscale = maxradius / TextScaleDivisor;
                var labelscale = maxradius / LabelsScaleDivisor;
                var paintSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = textscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                var paintlabelSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = labelscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                // The label shows this paint's rounded result, even when valuedimmer was left
                // unchanged.
                var text = result.ToString() + "%";
                // The text goes three bar heights below the intensity bar's top edge.
                float ypostext = (float)Center.Y + maxradius / 2 + (CntrlHeight * 3);
                canvas.DrawText(text, Center.X, ypostext, paintSKPaint);
                canvas.DrawText(AppResources.txtIntensity, Center.X, ypostext + CntrlHeight + 10, paintlabelSKPaint);
            }
            /// <summary>
            /// Draw the selector of the color temperature control based on coordinates
            /// </summary>
            /// <param name="canvas">Canvas to draw</param>
            public virtual void DrawTWControl(SKCanvas canvas)
            {
                float currentintensity = 0;
                currentintensity = GetIntensityfromcoordinate(LastTWLocation);

                bool IsControlTapped = false;
                if (LastTWLocation.X != 0 || LastTWLocation.Y != 0)
                {
                    IsControlTapped = true;
                }

                if (IsControlTapped)
                {
                    if (currentintensity > 100)
                    {
                        currentintensity = 100;
                    }
                    if (currentintensity < 0)
                    {
                        currentintensity = 0;
                    }
                    // Clamped to 0–100 and converted with the shared kinverse, just as for the
                    // intensity slider.
                    XPosTwTapped = rectTWBorder.Left + (currentintensity * kinverse);
                }
                SKPoint inicial = new SKPoint(XPosTwTapped, rectTWBorder.Top + (rectTWBorder.Height / 2));
                var result = (float)Math.Round(GetIntensityfromcoordinate(inicial), 0, MidpointRounding.AwayFromZero);
                bool valid = true;
                // valueTw is updated only while the colour-temperature slider is tapped or dragged.
                // At any other time the last value is kept and written to the driver.
                if (cntrlDragging != CurrentControlManagement.Tw && cntrTapped != CurrentControlManagement.Tw)
                {
                    valid = false;
                }
                if (valid)
                {
                    valueTw = result;
                }
                CurrentDriver.lastvalueTwDimmer = valueTw;
                // The TW cursor point is stored in LastpointTapped2, the same driver field the RGB
                // selector uses in the other class.
                CurrentDriver.LastpointTapped2 = inicial;
                var paintbackgroundAlpha = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };
                var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                    StrokeMiter = strokeWith,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };
                try
                {
                    canvas.DrawRoundRect(rectTWBorder, szradiusrounded, paintbackgroundAlpha);
                    using (var fill = new SKPaint())
                    {
                        // Three colours with null positions are spread evenly across the gradient.
                        // The gradient's x range comes from rectBorder, which has the same
                        // horizontal extent as rectTWBorder.
                        fill.Shader = SKShader.CreateLinearGradient(
                                                        new SKPoint(rectBorder.Left, rectBorder.Top),
                                                        new SKPoint(rectBorder.Right, rectBorder.Top),
                                                        new[] { FillClrTw1, FillClrTw2, FillClrTw3 },
                                                        null,
                                                        SKShaderTileMode.Mirror);

                        // draw a rectangle to show that gradient fill
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, fill);
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {

                    canvas.DrawCircle(inicial, CursorRadius, paint);
                }
                catch (Exception ex)
                {
                }
                var color = new SKColor(0xff, 0xff, 0xff, 0xff);
                var textscale = maxradius / TextScaleDivisor;
                var labelscale = maxradius / LabelsScaleDivisor;
                var paintSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = textscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                var paintlabelSKPaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.Color,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = labelscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                // Only the localized label is drawn for this bar, placed relative to the TW bar's
                // top edge. No percentage is shown.
                float ypostext = (float)Center.Y - maxradius / 2 + (CntrlHeight * 3);
                canvas.DrawText(AppResources.txtColorTemperature, Center.X, ypostext + CntrlHeight + 10, paintlabelSKPaint);
            }
        }
    }
}
