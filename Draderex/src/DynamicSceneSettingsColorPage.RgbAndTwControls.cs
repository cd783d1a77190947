/*
 * Implements colour-picker controls that SkiaSharp draws on a shared canvas view, each derived
 * from BaseControl. RGBControl paints a palette bitmap inside an ellipse and scales a touch point
 * into bitmap pixel coordinates. The colour is read from that pixel, and the distance from the
 * ellipse centre sets a white channel. TWControl draws a horizontal track with a round cursor
 * whose x-position maps linearly to a 0–100 value. Both controls follow one cycle: ManageEvents
 * stores a location and the dragging/tapped state, invalidates the surface and raises
 * OnLocationChanged, then the next DrawControl turns that location into values and writes them
 * back to the driver.
 */
using System;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using TouchTracking;
using System.Reflection;

namespace Draderex
{
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {

        #region RGB Control

        partial class RGBControl : BaseControl
        {
            /// <summary>
            /// Divides CircleDistance twice: once to shrink the palette ellipse and once for the
            /// selector's half size. With CircleDistance 40 the selector's half size is 10.
            /// </summary>
            int RGBSelectorDivisor = 4;
            /// <summary>
            /// Opaque white stroke colour for the oval frame drawn around the palette.
            /// </summary>
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 255);

            /// <summary>
            /// Last picked colour. DrawControl overwrites it from the palette pixel under the
            /// selector, and GetValueDimmer overwrites it from the driver's RGB values.
            /// </summary>
            public SKColor currentcolor = new SKColor(255, 255, 255);

            /// <summary>
            /// Builds the frame paint and the palette rectangle from the shared ring geometry, then
            /// loads the palette bitmap. The rectangle must exist before the bitmap loads, because
            /// the bitmap scale factors divide by its size.
            /// </summary>
            public RGBControl(float maxradius, SKPoint Center, float CircleDistance,
                              SKCanvasView skview, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                // Any exception during paint or rectangle setup is swallowed, which leaves
                // rectRGBControl and ElipseRGB in whatever state they had reached.
                try
                {
                    //Style
                    OvalControlRGBFramePaint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlRGBStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1f,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };


                    //Position and size of the inner circle for RGB
                    float someVariable = maxradius - CircleDistance / RGBSelectorDivisor;

                    // Example: Center (300,300), maxradius 200, CircleDistance 40 gives
                    // someVariable = 200 - 10 = 190, lowerX = 300 - 190 + 40 + 25 = 175 and upperX
                    // = 300 + 190 - 40 - 25 = 425, a 250-unit square centred on Center.
                    float lowerX = (float)((Center.X - someVariable) + CircleDistance + 25);
                    float lowerY = (float)((Center.Y - someVariable) + CircleDistance + 25);
                    float upperX = (float)((Center.X + someVariable) - CircleDistance - 25);
                    float upperY = (float)((Center.Y + someVariable) - CircleDistance - 25);
                    rectRGBControl = new SKRect(lowerX, lowerY, upperX, upperY);

                    // Reuses an existing hit-test figure and only creates one when none is set.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }

                    // Touch hit tests and the initial white-channel calculation use this ellipse,
                    // so it has to match the rectangle the palette is drawn into.
                    ElipseRGB.Rectangle = rectRGBControl;

                }
                catch (Exception)
                {
                }

                // Must run after rectRGBControl is assigned, since the scale factors divide by its
                // width and height.
                InitRGBBitmap();

                //Valore (metà diametro) del selector a seconda del caso
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                // Makes the first DrawRGBSelector place the selector from the driver's stored RGB
                // values instead of from a touch.
                rgbInitialized = false;


            }

            /// <summary>
            /// Loads the palette image from an embedded resource, then works out how many bitmap
            /// pixels fall in one canvas unit along each axis.
            /// </summary>
            void InitRGBBitmap()
            {
                try
                {
                    // Manifest resource names are dot-separated paths inside the assembly; if none
                    // matches, GetManifestResourceStream returns null and no bitmap is decoded.
                    string resourceId = "Draderex.Media.Pallette.png";
                    using (var stream = (this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(resourceId)))
                    {
                        using (var mStream = new SKManagedStream(stream))
                        {
                            bmpRGBPallette = SKBitmap.Decode(mStream);
                        }

                    }

                    //Calculate the resize factor
                    bmpOffsetX = bmpRGBPallette.Width / this.rectRGBControl.Width;
                    // Example: a 500-pixel bitmap drawn into a 250-unit rectangle gives a factor
                    // of 2, so a point 30 units right of the rectangle's left edge maps to pixel
                    // column 60.
                    bmpOffsetY = bmpRGBPallette.Height / this.rectRGBControl.Height;
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Drawing order: base ring, palette frame, palette bitmap, selector, then the
            /// intensity readout.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                //1. Draw border
                base.DrawControl(canvas);
                //2. Draw frame back control

                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                //3. Draw internal circle
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);
                // Runs before the pixel read below because on the first draw it sets
                // LastRGBLocationOffset from the driver's colour.
                DrawRGBSelector(canvas);

                #region color and values
                //based on dragging location we can recover the color
                if (LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
                {
                    // GetPixel takes bitmap coordinates, which is why the scaled offset is used
                    // here rather than the canvas point. Both coordinates must be nonzero for the
                    // read to happen.
                    currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }
                // Both text paints below use this solid white.
                SKColor color = new SKColor(255, 255, 255, 255);
                // Remaps the divisor pairs 5/8 and 3/5 to 12/15 and 8/10 on the object's fields,
                // so the branch only fires on the first draw. Example: maxradius 200 with 5/8
                // gives a text size of 200/12 ≈ 16.7 and a label size of 200/15 ≈ 13.3.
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
                float txtsz = maxradius / TextScaleDivisor;
                float lblsz = maxradius / LabelsScaleDivisor;

                // Larger paint for the percentage value; it is rebuilt on every draw.
                SKPaint TxtForeground = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = txtsz,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,

                };

                // Smaller paint for the localized label under the value.
                SKPaint LblForeground = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = lblsz,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,

                };
                #endregion
                //Disegna bordo
                DrawOutlineControl(canvas);

                // valuedimmer comes from the base class and is shown followed by a percent sign.
                String valdmm = valuedimmer.ToString() + "%";
                // The value baseline sits maxradius + maxradius/7 below the centre. With maxradius
                // 200 that is about 228.6 units below Center.Y, just outside the ring.
                canvas.DrawText(valdmm, Center.X, Center.Y + maxradius + maxradius / 7, TxtForeground);
                // The label baseline is maxradius + maxradius/5 + 10 below the centre, 250 units
                // for maxradius 200, so it falls under the value.
                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, LblForeground);
            }

            /// <summary>
            /// Draws the selector circle at the last canvas location. On the first call it derives
            /// that location from the driver's RGB values by searching the palette for the closest
            /// matching pixel.
            /// </summary>
            void DrawRGBSelector(SKCanvas canvas)
            {
                SKPaint OvalControlRGBBallStyle = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = new SKColor(255, 255, 255, 255),
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                };

                SKColor OvalControlRGBStyleForeColor = new SKColor(255, 255, 255, 255);
                // The selector is filled and stroked in opaque white.
                SKPaint OvalControlRGBStyleForegroundColor = new SKPaint()
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = OvalControlRGBStyleForeColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1f,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };

                if (!rgbInitialized)
                {
                    this.LastRGBlocationNONoffset = this.getRelativePoint(this.CurrentDriver.LastpointTapped2);

                    // Casting to byte keeps only the low 8 bits, so a channel value outside 0–255
                    // wraps around.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                    // Returns bitmap pixel coordinates and scans the whole bitmap, so this first
                    // draw costs one pixel read per palette pixel.
                    SKPoint pt = this.GetPointFromColor(bmpRGBPallette, currentcolor);
                    // Dividing by the scale factors turns pixels back into canvas units. Example:
                    // pixel (120,80) with factor 2 becomes (60,40), which the next line shifts by
                    // the rectangle origin (175,175) to (235,215).
                    float locX = pt.X / bmpOffsetX;
                    float locY = pt.Y / bmpOffsetY;
                    this.LastRGBlocationNONoffset = new SKPoint(locX + this.rectRGBControl.Location.X, locY + this.rectRGBControl.Location.Y);

                    SKPoint posRGB = this.rectRGBControl.Location;
                    // Scaling back into bitmap space recovers the searched pixel up to float
                    // rounding, so the GetPixel in DrawControl lands on or near it.
                    this.LastRGBLocationOffset.X = (this.LastRGBlocationNONoffset.X - posRGB.X) * bmpOffsetX;
                    this.LastRGBLocationOffset.Y = (this.LastRGBlocationNONoffset.Y - posRGB.Y) * bmpOffsetY;

                    double thisRadius;
                    // Only a point inside the palette ellipse updates the white channel; otherwise
                    // whitechannel keeps its current value.
                    if (this.ElipseRGB.IsInEllipse(this.LastRGBlocationNONoffset, out thisRadius))
                    {
                        // This works out to 255 * radius / (width/2). Example: width 250 and
                        // radius 62.5 give 127.5, which the next line turns into a whitechannel of
                        // 255 - 127 = 128.
                        double myRadiusPoint = 255 / (this.ElipseRGB.Rectangle.Width / 2 / thisRadius);

                        this.whitechannel = 255 - (int)myRadiusPoint;
                    }

                    // After this, only touches move the selector; the driver colour is not
                    // consulted again.
                    rgbInitialized = true;
                }

                // Writes the selector position to the driver on every draw, in the form
                // getCenterPoint returns.
                this.CurrentDriver.LastpointTapped2 = this.getCenterPoint(this.LastRGBlocationNONoffset);

                // The selector's bounding square spans deviationSelector on each side of the
                // location, 20 units across when CircleDistance is 40.
                var lowerX = (float)(this.LastRGBlocationNONoffset.X - deviationSelector);
                var lowerY = (float)(this.LastRGBlocationNONoffset.Y - deviationSelector);
                var upperX = (float)(this.LastRGBlocationNONoffset.X + deviationSelector);
                var upperY = (float)(this.LastRGBlocationNONoffset.Y + deviationSelector);

                // This local shadows the field of the same name, so the palette rectangle field is
                // left unchanged.
                SKRect rectRGBControl = new SKRect(lowerX, lowerY, upperX, upperY);

                canvas.DrawOval(rectRGBControl, OvalControlRGBStyleForegroundColor);
            }

            /// <summary>
            /// Brute-force search. For every pixel that is not all-zero it compares hue and
            /// saturation with the target and keeps the pixel with the smallest summed absolute
            /// difference; brightness (HSV value) is ignored. It falls back to the bitmap centre
            /// when no pixel scores under the starting threshold.
            /// </summary>
            SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                SKPoint retPoint = new SKPoint(bmp.Width / 2, bmp.Height / 2);
                try
                {
                    // A pixel must score strictly below this threshold to replace the centre
                    // default.
                    float difference = 100;

                    for (int xspot = 0; xspot < bmp.Width; ++xspot)
                    {
                        for (int yspot = 0; yspot < bmp.Height; ++yspot)
                        {
                            var pixel = bmp.GetPixel(xspot, yspot);

                            // Pixels whose three colour channels are all zero are skipped whatever
                            // their alpha. The non-short-circuit | gives the same result as ||
                            // here.
                            if (pixel.Red > 0 | pixel.Green > 0 | pixel.Blue > 0)
                            {
                                float hue1;
                                float saturation1;
                                float value1;

                                pixel.ToHsv(out hue1, out saturation1, out value1);

                                float hue2;
                                float saturation2;
                                float value2;
                                color.ToHsv(out hue2, out saturation2, out value2);


                                float simdiff = Math.Abs(hue1 - hue2);
                                simdiff = simdiff + Math.Abs(saturation1 - saturation2);

                                // Strict less-than keeps the earlier pixel on ties. The scan runs
                                // column by column from the left, and top to bottom within a
                                // column.
                                if (simdiff < difference)
                                {
                                    difference = simdiff;

                                    retPoint = new SKPoint(xspot, yspot);
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                }

                // If an exception interrupts the scan, the best point found so far is returned.
                return retPoint;
            }

            /// <summary>
            /// A press inside the palette ellipse picks a colour, and a press on the ring between
            /// ElipseExtBorder and ElipseIntControl starts the white control. A move updates only
            /// the control already marked dragging or tapped, and only while the finger stays in
            /// that control's region. A release notifies once more if a control was active, then
            /// clears both states.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                double radiusLocation;

                switch (args.Type)
                {
                    case TouchActionType.Pressed:

                        if (ElipseRGB.IsInEllipse(location, out radiusLocation))
                        {
                            // Passing false marks the palette as tapped, which lets the following
                            // Moved events pass the check below.
                            SetRgbOffsetsAndRadius(location, ref radiusLocation, false);
                        }

                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            // IsValidW is inherited and gates whether SetWLocation accepts the
                            // point.
                            IsValidW = true;
                            SetWLocation(location, false);
                        }



                        break;
                    case TouchActionType.Moved:

                        if (ElipseRGB.IsInEllipse(location, out radiusLocation))
                        {
                            // A gesture that began on the ring cannot move into the palette,
                            // because the state must already be Rgb. The first accepted move
                            // switches the state from tapped to dragging.
                            if (cntrlDragging == CurrentControlManagement.Rgb || cntrTapped == CurrentControlManagement.Rgb)
                                SetRgbOffsetsAndRadius(location, ref radiusLocation, true);
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                            if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                                SetWLocation(location, true);
                        break;
                    case TouchActionType.Released:
                        // Set on every release, whether or not a control was active.
                        Isreleased = true;
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                            this.OnLocationChanged(this, null);
                        // Both states are cleared only after the notification, so a listener still
                        // sees which control was active.
                        cntrlDragging = cntrTapped = CurrentControlManagement.Nothing;
                        break;
                    default:
                        break;
                }

            }

            /// <summary>
            /// Stores the canvas touch point and its bitmap-space equivalent, requests a repaint,
            /// recomputes the white channel, records tap versus drag, and notifies listeners. The
            /// pixel colour itself is read in the repaint.
            /// </summary>
            void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    SKPoint pos = this.rectRGBControl.Location;

                    this.LastRGBlocationNONoffset = location;

                    // Example: touch (235,215), rectangle origin (175,175) and factor 2 give a
                    // bitmap offset of (120,80).
                    this.LastRGBLocationOffset.X = (this.LastRGBlocationNONoffset.X - pos.X) * bmpOffsetX;
                    this.LastRGBLocationOffset.Y = (this.LastRGBlocationNONoffset.Y - pos.Y) * bmpOffsetY;

                    // InvalidateSurface schedules a repaint, and DrawControl then reads
                    // currentcolor from the offset set above.
                    this.canvasView.InvalidateSurface();

                    //serve per il bianco
                    double myRadiusPoint = 255 / (this.ElipseRGB.Rectangle.Width / 2f / currentradius);

                    this.whitechannel = 255 - (int)myRadiusPoint;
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
                    // Listeners are notified only after the offset, the white channel and the
                    // interaction state are all updated.
                    this.OnLocationChanged(this, null);

                }
                catch (System.Exception e)
                {
                }
            }

            /// <summary>
            /// Returns the brightness percentage of the largest of R, G and B, rounded up whenever
            /// there is a remainder. Example: a maximum of 128 gives 12800/255 = 50.19, floored to
            /// 50 and bumped to 51; 255 gives exactly 100. It returns -1 when any channel is -1,
            /// and 0 when the driver is off.
            /// </summary>
            public override float GetValueDimmer()
            {


                // -1 doubles as the result when an exception is caught before a value is computed.
                float quantitydimmer = -1;

                try
                {

                    if (CurrentDriver.RedValue == -1 ||
                        CurrentDriver.BlueValue == -1 ||
                        CurrentDriver.GreenValue == -1 ||
                        CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > quantitydimmer)
                    {
                        quantitydimmer = CurrentDriver.RedValue;
                    }

                    if (CurrentDriver.GreenValue > quantitydimmer)
                    {
                        quantitydimmer = CurrentDriver.GreenValue;
                    }

                    if (CurrentDriver.BlueValue > quantitydimmer)
                    {
                        quantitydimmer = CurrentDriver.BlueValue;
                    }

                    // The remainder is computed in decimal so that any fractional part of the
                    // percentage is detected exactly before flooring.
                    decimal mod100 = new decimal(quantitydimmer) * 100 % 255;
                    quantitydimmer = (float)Math.Floor(quantitydimmer * 100 / 255);
                    if (mod100 > 0)
                    {
                        quantitydimmer = quantitydimmer + 1;
                    }

                    // Only channel values above 255 can push the result past 100.
                    if (quantitydimmer > 100) { quantitydimmer = 100; }

                    if (quantitydimmer == 0)
                    {
                        // Falls back to the white channel only when all three colour channels are
                        // 0. Example: WhiteValue 200 gives about 78.
                        quantitydimmer = CurrentDriver.WhiteValue * 100 / 255;
                    }

                    // An off driver always reports 0, whatever the channel values.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        quantitydimmer = 0;
                    }
                    else
                    {
                        // A stored pre-switch-off value is used once and then reset to -1, so
                        // later calls compute from the channels again. It is skipped when the
                        // computed value is 0.
                        if (quantitydimmer != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            quantitydimmer = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }
                    // Also refreshes currentcolor from the driver, so the colour and the returned
                    // percentage come from the same channel values.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                }
                catch (Exception e)
                {
                }

                // This version leaves valuedimmer unchanged; the caller receives the value.
                return quantitydimmer;
            }

        }

        #endregion

        #region TW cotrol

        /// <summary>
        /// Tunable-white control: a horizontal track across the centre of a round gradient running
        /// from cool blue through white to orange, with a round cursor. The cursor's x-position
        /// maps linearly to 0–100 through kintensity and kinverse, which InitTWBorder derives from
        /// the track width.
        /// </summary>
        class TWControl : BaseControl
        {
            /// <summary>
            /// Ellipse fitted to rectTWControl, created and sized in the constructor.
            /// </summary>
            EllipseDrawingFigure ElipseTW;

            public override ControlDriver controltype { get { return ControlDriver.TW; } }

            /// <summary>
            /// Same role as RGBSelectorDivisor: it shrinks the control area and sets the selector's
            /// half size.
            /// </summary>
            int TWSelectorDivisor = 4;
            float deviationSelector;
            public bool TWInitialized = false;

            /// <summary>
            /// Semi-transparent white (alpha 125) for the track outline.
            /// </summary>
            SKColor BorderSliderTWColor = new SKColor(255, 255, 255, 125);
            SKColor CursorDimmerTWColor = new SKColor(255, 255, 255, 255);

            /// <summary>
            /// Track rectangle: CntrlHeight tall, centred vertically on Center, with the same
            /// horizontal extent as rectTWControl.
            /// </summary>
            public SKRect rectTWBorder;
            /// <summary>
            /// Enlarged press area, the track extended vertically in both directions.
            /// </summary>
            public SKRect rectTWExternal;
            /// <summary>
            /// The three gradient stops, spaced evenly from left to right across the control.
            /// </summary>
            SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);


            SKRect rectTWControl;
            SKPaint OvalControlTWFramePaint;
            SKColor OvalControlTWStyleFrameColor = new SKColor(255, 255, 255, 255);

            /// <summary>
            /// Canvas x of the cursor centre; it keeps its value between draws when there is no new
            /// touch.
            /// </summary>
            public float XPosTwTapped = 0;
            private float CircleDistanceTW;
            private float CntrlHeight;
            public SKColor currentcolor = new SKColor(255, 255, 255);


            /// <summary>
            /// Percent per canvas unit (100 / track width); kinverse is the reciprocal.
            /// </summary>
            private float kintensity;
            private float kinverse;
            private float deviationTW;
            /// <summary>
            /// Cursor position as 0–100, written to the driver on every draw.
            /// </summary>
            public float valueTw = 0;
            /// <summary>
            /// Raw last touch point; (0,0) means no touch has been recorded.
            /// </summary>
            public SKPoint LastTWLocation;
            float strokeWith = 2;
            /// <summary>
            /// At 100, the press area extends twice the track height above and below the track.
            /// </summary>
            int percincreaseareaandcursor = 100;

            SKSize szradiusrounded = new SKSize(10, 10);

            /// <summary>
            /// Makes the first draw place the cursor from the driver's values, after which the flag
            /// is cleared.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            public float CursorRadius = 10;
            bool IsValidTW = true;


            /// <summary>
            /// Uses the same palette-area geometry as RGBControl, then sets the driver, the
            /// lamp-off flag and the 30-unit track height before building the track rectangles.
            /// deviationTW, CircleDistanceTW and CntrlHeight must all be assigned before
            /// InitTWBorder reads them.
            /// </summary>
            public TWControl(float maxradius, SKPoint Center, float CircleDistance,
                              SKCanvasView skview, int SelectorDivisor, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    //Style
                    OvalControlTWFramePaint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlTWStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1f,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    // Kept so InitTWBorder can rebuild the track without the constructor
                    // arguments.
                    CircleDistanceTW = CircleDistance;
                    // Example: maxradius 200 and CircleDistance 40 give 200 - 10 = 190.
                    deviationTW = maxradius - CircleDistance / TWSelectorDivisor;
                    //Position and size of the inner circle for TW
                    float lowerX = (float)((Center.X - deviationTW) + CircleDistance + 25);
                    float lowerY = (float)((Center.Y - deviationTW) + CircleDistance + 25);
                    float upperX = (float)((Center.X + deviationTW) - CircleDistance - 25);
                    float upperY = (float)((Center.Y + deviationTW) - CircleDistance - 25);
                    rectTWControl = new SKRect(lowerX, lowerY, upperX, upperY);

                    if (ElipseTW == null)
                    {
                        ElipseTW = new EllipseDrawingFigure();
                    }

                    ElipseTW.Rectangle = rectTWControl;

                    this.canvasView = skview;


                    this.CurrentDriver = curdriver;
                    this.IsLampOn = false;

                    // Track height in canvas units; InitTWBorder also derives the cursor radius
                    // and the press margin from it.
                    CntrlHeight = 30;

                    InitTWBorder();

                    cntrlDragging = CurrentControlManagement.Nothing;
                    cntrTapped = CurrentControlManagement.Nothing;

                    //Valore (1/n diametro) del selector a seconda del caso
                    deviationSelector = CircleDistance / TWSelectorDivisor;
                    TWInitialized = false;
                }
                catch (System.Exception e)
                {
                }


            }

            /// <summary>
            /// Example: Center (300,300), deviationTW 190, CircleDistanceTW 40 give a track of x
            /// 175..425 (width 250) and y 285..315. That yields kintensity 0.4, kinverse 2.5 and
            /// CursorRadius 15. The margin is 200 * 30 / 100 = 60, so the press area spans y
            /// 225..375.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    float lowerX = (float)((Center.X - deviationTW) + CircleDistanceTW + 25);
                    float lowerY = (float)(Center.Y - (CntrlHeight / 2));
                    float upperX = (float)((Center.X + deviationTW) - CircleDistanceTW - 25);
                    float upperY = (float)(Center.Y + (CntrlHeight / 2));
                    rectTWBorder = new SKRect(lowerX, lowerY, upperX, upperY);

                    kintensity = 100 / rectTWBorder.Width;
                    kinverse = rectTWBorder.Width / 100;

                    CursorRadius = rectTWBorder.Height / 2;

                    int doppio = percincreaseareaandcursor * 2;

                    // The press area keeps the track's horizontal extent, so only its height
                    // grows.
                    rectTWExternal = new SKRect(lowerX, lowerY - (doppio * rectTWBorder.Height / 100), upperX, upperY + (doppio * rectTWBorder.Height / 100));

                }
                catch (Exception)
                {
                }


            }

            /// <summary>
            /// Draws the percentage value and the intensity label below the ring. It remaps the
            /// text divisors exactly as RGBControl does.
            /// </summary>
            public void DrawText(SKCanvas Canvas)
            {
                try
                {
                    SKColor color = new SKColor(255, 255, 255, 255);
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
                    float txtsz = maxradius / TextScaleDivisor;
                    float lblsz = maxradius / LabelsScaleDivisor;
                    SKPaint TxtForeground = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = color,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = txtsz,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,

                    };

                    SKPaint LblForeground = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = color,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = lblsz,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,

                    };
                    //Disegna bordo
                    DrawOutlineControl(Canvas);
                    // valuedimmer is set by this class's GetValueDimmer.
                    var simultxt = valuedimmer.ToString() + "%";
                    Canvas.DrawText(simultxt, Center.X, Center.Y + maxradius + maxradius / 7, TxtForeground);
                    Canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, LblForeground);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// DrawControl Know how to draw Tunable White Color Control
            /// </summary>
            /// <param name="canvas"></param>
            public override void DrawControl(SKCanvas canvas)
            {
                //1. Draw border
                base.DrawControl(canvas);
                //2. Draw frame back control
                canvas.DrawOval(rectTWControl, OvalControlTWFramePaint);
                //3. Draw gradient rect
                using (var paint = new SKPaint())
                {
                    // A null positions array spaces the three colours evenly along the top edge of
                    // rectTWControl; Repeat tiling only affects points outside that span.
                    paint.Shader = SKShader.CreateLinearGradient(
                        new SKPoint(rectTWControl.Left, rectTWControl.Top),
                        new SKPoint(rectTWControl.Right, rectTWControl.Top),
                        new[] { FillClrTw1, FillClrTw2, FillClrTw3 },
                        null,
                        SKShaderTileMode.Repeat);

                    // rectTWControl is square, so a corner radius of half its height makes this
                    // rounded rectangle a full circle.
                    canvas.DrawRoundRect(rectTWControl, new SKSize(rectTWControl.Height / 2, rectTWControl.Height / 2), paint);
                }
                //4. Draw Envelope Control Rectangle
                DrawTWControl(canvas);
                // Text is drawn last so it sits on top of the control.
                DrawText(canvas);
            }

            /// <summary>
            /// Resolves the cursor x-position, reads a rounded percent back from it, writes the
            /// value and cursor point to the driver, then draws the track and the cursor. The
            /// x-position comes from the last touch clamped to 0–100, or on the first draw from the
            /// driver via GetValueDimmer.
            /// </summary>
            public virtual void DrawTWControl(SKCanvas canvas)
            {
                float pos = 0;
                pos = GetIntensityfromcoordinate(LastTWLocation);

                bool isok2 = true;

                // With no recorded touch, XPosTwTapped keeps its previous value.
                if (LastTWLocation.X == 0 && LastTWLocation.Y == 0)
                {
                    isok2 = false;
                }

                if (isok2)
                {
                    // Example: a touch at x 450 on the 175..425 track gives (450 - 175) * 0.4 =
                    // 110, clamped to 100, so the cursor sits at 175 + 100 * 2.5 = 425.
                    if (pos > 100)
                    {
                        pos = 100;
                    }
                    if (pos < 0)
                    {
                        pos = 0;
                    }
                    XPosTwTapped = rectTWBorder.Left + pos * kinverse;
                }

                if (LoadDimmerOnStart)
                {
                    // GetValueDimmer sets valueTw from the driver's red and green values. Example:
                    // valueTw 40 puts the cursor at 175 + 40 * 2.5 = 275.
                    GetValueDimmer();
                    XPosTwTapped = rectTWBorder.Left + (this.valueTw * kinverse);
                    LoadDimmerOnStart = false;
                }


                // The cursor is centred vertically on the track.
                SKPoint LocationTwDimmer = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);

                float curwdim = 0;

                // Rounds half away from zero, so 37.5 becomes 38.
                curwdim = (float)Math.Round(GetIntensityfromcoordinate(LocationTwDimmer), 0, MidpointRounding.AwayFromZero);

                bool isok = true;
                // A tap moves the cursor but leaves valueTw unchanged; only dragging commits the
                // value read from the cursor.
                if (cntrlDragging != CurrentControlManagement.Tw)
                {
                    isok = false;
                }



                if (isok)
                {
                    this.valueTw = curwdim;
                }

                // Written on every draw, so the driver always holds the value and point last
                // drawn.
                this.CurrentDriver.lastvalueTwDimmer = this.valueTw;
                CurrentDriver.LastpointTapped2 = LocationTwDimmer;


                SKPaint BkgForegroundBorder = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = BorderSliderTWColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };

                // Solid white fill for the round cursor.
                SKPaint BkgCursorDimmerTW = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = CursorDimmerTWColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,

                    StrokeWidth = strokeWith,
                    StrokeMiter = strokeWith,

                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt,
                };

                try
                {
                    using (var paint = new SKPaint())
                    {
                        // Builds a gradient shader from one fully transparent colour spanning the
                        // inherited rectBorder. The try block limits any failure here to skipping
                        // the track.
                        paint.Shader = SKShader.CreateLinearGradient(
                            new SKPoint(rectBorder.Left, rectBorder.Top),
                            new SKPoint(rectBorder.Right, rectBorder.Top),
                            new[] { new SKColor(255, 255, 255, 0) },
                            null,
                            SKShaderTileMode.Repeat);
                        // The outline is stroked first, then the shader fill is painted over the
                        // same rounded track.
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, BkgForegroundBorder);
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, paint);
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    // The cursor is drawn last so it stays on top of the track.
                    canvas.DrawCircle(LocationTwDimmer, this.CursorRadius, BkgCursorDimmerTW);
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// Stores the raw touch point, requests a repaint, records tap versus drag and notifies
            /// listeners; the percentage is computed in the next draw. IsValidTW gates the whole
            /// update.
            /// </summary>
            void SetTWLocation(SKPoint location, bool isdragging)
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
                catch (System.Exception e)
                {
                }
            }



            /// <summary>
            /// The brightness percentage comes from R + G, rounded up on any remainder and capped
            /// at 100. It is 0 when the driver is off, or the stored pre-switch-off value used
            /// once. The result goes into valuedimmer, and valueTw becomes red's percentage share
            /// of R + G. Example: R 100 and G 155 give 100 percent and a valueTw of about 39.
            /// </summary>
            public override float GetValueDimmer()
            {
                decimal quantitydimmer = -1;
                try
                {
                    if (CurrentDriver.RedValue == -1 ||
                        CurrentDriver.BlueValue == -1 ||
                        CurrentDriver.GreenValue == -1 ||
                        CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > quantitydimmer)
                    {
                        quantitydimmer = CurrentDriver.RedValue;
                    }

                    if (CurrentDriver.GreenValue > quantitydimmer)
                    {
                        quantitydimmer = CurrentDriver.GreenValue;
                    }



                    // The scaled sum replaces the maximum found above, so the result depends on R
                    // + G rather than on either channel alone.
                    quantitydimmer = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;
                    // A nonzero remainder means the percentage had a fractional part, which the
                    // next step rounds up.
                    decimal mod100 = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 % 255;

                    if (mod100 > 0)
                    {
                        quantitydimmer = quantitydimmer + 1;
                    }

                    if (quantitydimmer > 100) { quantitydimmer = 100; }

                    decimal inverse = 0;
                    if (quantitydimmer != 0)
                        inverse = 100 / quantitydimmer;

                    // An off driver always reports 0, whatever the channel values.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        quantitydimmer = 0;
                    }
                    else
                    {
                        // A stored pre-switch-off value is used once and then reset to -1; it is
                        // skipped when the computed value is 0.
                        if (quantitydimmer != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            quantitydimmer = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }

                    }

                    this.valuedimmer = (float)quantitydimmer;

                    // A larger red share gives a larger valueTw, which moves the cursor right
                    // toward the orange end of the gradient.
                    valueTw = CurrentDriver.RedValue * 100 / (CurrentDriver.RedValue + CurrentDriver.GreenValue);

                }
                catch (Exception e)
                {
                }
                // Returns the field, so an exception returns the previous valuedimmer while the -1
                // early exit returns -1 directly.
                return this.valuedimmer;
            }

            /// <summary>
            /// Linear and unclamped: points left of the track give negative values and points right
            /// of it give values over 100. DrawTWControl clamps the result.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint location)
            {
                try
                {
                    return (location.X - this.rectTWBorder.Left) * kintensity;

                }
                catch (System.Exception e)
                {
                    return -1;
                }
            }

            /// <summary>
            /// A press inside the enlarged track area takes priority over the ring. Unlike
            /// RGBControl, a move on an active track is not region-checked: the cursor follows the
            /// finger anywhere, and the draw clamps it.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:

                        if (this.rectTWExternal.Contains(location))
                        {
                            IsValidTW = true;
                            SetTWLocation(location, false);
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }
                        break;
                    case TouchActionType.Moved:

                        // Once the track is tapped or dragged, every move updates it even outside
                        // rectTWExternal.
                        if (cntrlDragging == CurrentControlManagement.Tw || cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                            if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                                SetWLocation(location, true);
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                            this.OnLocationChanged(this, null);
                        cntrlDragging = cntrTapped = CurrentControlManagement.Nothing;
                        break;
                    default:
                        break;
                }

            }
        }

        #endregion

        #region WW control

        partial class WWControl : BaseControl
        {
            /// <summary>
            /// Second driver, held alongside the inherited CurrentDriver.
            /// </summary>
            public LampDriverDetails CurrentDriverIndirect { get; set; }


            /// <summary>
            /// Angle passed in at construction.
            /// </summary>
            public int wwangle { get; set; }


            public override ControlDriver controltype { get { return ControlDriver.WW; } }
            /// <summary>
            /// Both initialized flags start false and are reset again in the constructor.
            /// </summary>
            public bool wwdirectinitialized = false;
            public bool wwindirectinitialized = false;
            /// <summary>
            /// Last touch points for the two channels.
            /// </summary>
            SKPoint LastwwDirectLocation;
            SKPoint LastwwInDirectLocation;

            bool IsValidIndirect = true;
            bool IsValidDirect = true;
            public bool ischangedDirect = false;
            public bool ischangedIndirect = false;
            /// <summary>
            /// Per-channel percentages, both starting at 0.
            /// </summary>
            public float valuedimmerDirect = 0;
            public float valueDimmerIndirect = 0;
            /// <summary>
            /// Both load flags start true.
            /// </summary>
            public bool loaddimmerDirect = true;
            public bool loaddimmerIndirect = true;

            public bool isDirectOn;
            public bool isIndirectOn;

            /// <summary>
            /// Passes fixed text and label divisors 2 and 3 to the base; it then only stores the
            /// angle and resets the initialized and on flags.
            /// </summary>
            public WWControl(float maxradius, SKPoint Center, float CircleDistance,
                              SKCanvasView skview, float angleMax, SKColor arccolor, int angleww, LampDriverDetails curdriver) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, 2, 3)
            {

                wwangle = angleww;

                wwdirectinitialized = false;
                wwindirectinitialized = false;

                isDirectOn = false;
                isIndirectOn = false;
            }

        }

        #endregion
    }
}
