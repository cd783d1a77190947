/*
 * Draws and drives the touch controls for lamp colour and intensity on a SkiaSharp canvas. The RGB
 * control shows a palette bitmap inside a square and puts a selector on the pixel that is closest
 * to the driver's colour. The TW control shows a gradient bar with a round cursor. Each control
 * turns touches into a stored location, redraws the canvas, and raises OnLocationChanged; the next
 * draw reads the new value back from that location. Both controls read and write fields of the
 * shared LampDriverDetails, including LastpointTapped2, DimmerValueBeforeSwitchOff and the colour
 * channels. WWControl only keeps the initial state for its direct and indirect channels.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.IO;
using SkiaSharp;
using System.Reflection;
using Plugin.BLE.Abstractions.Contracts;
using System.ServiceModel.Channels;
using Plugin.BLE;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        #region "Private VAriables"

        private partial class RGBControl : BaseControl
        {
            #region "private variables"

            /// <summary>
            /// The selector circle's radius and the palette square's inset are both taken as
            /// CircleDistance divided by this value.
            /// </summary>
            int RGBSelectorDivisor = 4;
            /// <summary>
            /// The alpha is 0, so the frame oval drawn with this colour does not show.
            /// </summary>
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 0);
            /// <summary>
            /// Holds the colour picked most recently. DrawControl samples it from the palette and
            /// GetValueDimmer sets it from the driver's channels.
            /// </summary>
            public SKColor currentcolor = new SKColor(255, 255, 255);

            #endregion
            #region "Constructors"

            /// <summary>
            /// The palette square must be set before InitRGBBitmap runs, because the
            /// bitmap-to-control scale factors divide by its width and height.
            /// </summary>
            public RGBControl(float maxradius, SKPoint Center, float CircleDistance, SkiaSharp.Views.Forms.SKCanvasView skview, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv)
                : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
               
                // Any exception while building the paint or the rectangle is swallowed, and
                // construction carries on to load the bitmap.
                try
                {
                    OvalControlRGBFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlRGBStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1f,
                        StrokeMiter = 1.5f + .502079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    // Example: maxradius 200 and CircleDistance 40 give 200 - 40/4 = 190.
                    float rectRgbRadius = maxradius - CircleDistance / RGBSelectorDivisor;
                    // The left and right edges are symmetric about Center, each inset by
                    // CircleDistance + 25 from rectRgbRadius. In the example that is 190 - 65 =
                    // 125 either side, so the square is 250 wide.
                    float Xrect = (float)(Center.X - rectRgbRadius + CircleDistance + 25);
                    float Yrect = (float)(Center.Y - rectRgbRadius + CircleDistance + 25);
                    float HalfWidthRect = (float)(Center.X + rectRgbRadius - CircleDistance - 25);
                    float HalfHeightRect = (float)(Center.Y + rectRgbRadius - CircleDistance - 25);
                    rectRGBControl = new SKRect(Xrect, Yrect, HalfWidthRect, HalfHeightRect);

                    // ElipseRGB is created only if it does not exist yet, and it always takes the
                    // freshly computed square. IsInEllipse then tests touches against that square.
                    if (ElipseRGB == null)
                        ElipseRGB = new EllipseDrawingFigure();
                    ElipseRGB.Rectangle = rectRGBControl;
                }
                catch (Exception) { }

                // The bitmap scale factors depend on rectRGBControl, so this call must follow the
                // rectangle setup.
                InitRGBBitmap();
                // Example: CircleDistance 40 gives a selector circle of radius 10.
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                // While this is false, the next DrawRGBSelector places the selector from the
                // driver's stored RGB values and ignores touch input.
                rgbInitialized = false;
            }
            #endregion

            #region "events"

            /// <summary>
            /// Loads the palette image embedded in the assembly. It records how many bitmap pixels
            /// fall on one canvas unit of the palette square, in each axis.
            /// </summary>
            private void InitRGBBitmap()
            {
                try
                {
                    // The resource name is qualified by the assembly's root namespace and folder
                    // path, so it has to match where the image is embedded.
                    var assembly = GetType().GetTypeInfo().Assembly;
                    string resourcePath = "Draderex.Media.Pallette.png";
                    // Both streams are disposed once decoding is done. The decoded SKBitmap
                    // outlives them.
                    using (Stream stream = assembly.GetManifestResourceStream(resourcePath))
                    using (SKManagedStream skStream = new SKManagedStream(stream))
                    {
                        bmpRGBPallette = SKBitmap.Decode(skStream);
                    }
                    // Example: a 500-pixel-wide bitmap in a 250-wide square gives bmpOffsetX = 2.
                    // A canvas offset of 10 then maps to bitmap column 20.
                    bmpOffsetX = bmpRGBPallette.Width / rectRGBControl.Width;
                    bmpOffsetY = bmpRGBPallette.Height / rectRGBControl.Height;
                }
                catch (Exception) { }
            }


            #endregion
            #region "Controls drawing"
            /// <summary>
            /// draws red-green-blue controls
            /// draws tw and white controls
            /// </summary>
            /// <param name="canvas">canvas where draw</param>
            public override void DrawControl(SKCanvas canvas)
            {
                // Drawing order sets the layers: base control, then the invisible frame, then the
                // palette, then the selector, then the text on top.
                base.DrawControl(canvas);
                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                // The bitmap is stretched to fill rectRGBControl. This is why the offsets are
                // scaled by bmpOffsetX and bmpOffsetY.
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);
                // The selector is drawn before the colour is sampled, so it can first fill in
                // LastRGBLocationOffset on the first draw.
                DrawRGBSelector(canvas);
                // The colour is sampled only when both bitmap coordinates are non-zero. A location
                // on the top row or the left column of the bitmap leaves currentcolor unchanged.
                if ((LastRGBLocationOffset.X != 0) & (LastRGBLocationOffset.Y != 0))
                {
                    // LastRGBLocationOffset already holds bitmap pixel coordinates. They are
                    // truncated to int before GetPixel.
                    currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }
                SKColor color = new SKColor(255, 255, 255, 255);
                // Swaps two known divisor pairs for larger divisors, which gives smaller text.
                // After the first swap the pairs no longer match, so the change is made only once.
                // Example: maxradius 200 with (5, 8) becomes (12, 15), giving text 16.7 and label
                // 13.3.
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
                float textsize = maxradius / TextScaleDivisor;
                float labelsize = maxradius / LabelsScaleDivisor;
                // Both paints fill in opaque white and centre the text horizontally on the x
                // coordinate passed to DrawText.
                SKPaint BlackPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = textsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                SKPaint BlackPaintLabel = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = labelsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                // The outline is drawn before the value text, so the text stays on top of it.
                DrawOutlineControl(canvas);
                // valuedimmer is printed as it is, followed by a percent sign. Whatever fraction
                // it holds appears in the text.
                string txtval = valuedimmer.ToString() + "%";
                // The value sits below the control at maxradius/7 past the outer radius, and the
                // label sits lower at maxradius/5 + 10. Example: with maxradius 200 they sit 228.6
                // and 250 below Center.
                canvas.DrawText(txtval, Center.X, Center.Y + maxradius + maxradius / 7, BlackPaint);
                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, BlackPaintLabel);
            }

            /// <summary>
            /// Draws the white selector circle at LastRGBlocationNONoffset, which is in canvas
            /// coordinates. On the first call it computes that point from the driver's RGB values.
            /// </summary>
            private void DrawRGBSelector(SKCanvas canvas)
            {

                SKPaint FillFigurePaint = new SKPaint();
                FillFigurePaint.Style = SKPaintStyle.Fill;
                FillFigurePaint.Color = new SKColor(255, 255, 255, 255);
                FillFigurePaint.BlendMode = SKBlendMode.SrcOver;
                FillFigurePaint.IsAntialias = true;

                SKColor OvalSelezionatoStyleFrameColor = new SKColor(255, 255, 255, 255);
                SKPaint OvalSelezionatoFramePaint = new SKPaint
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = OvalSelezionatoStyleFrameColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1f,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };

                float x0Ovalsel, y0Ovalsel, x1Ovalsel, y1Ovalsel;
                SKRect OvalSelezionato;

                // First-draw path. It maps the driver's colour to a palette pixel, then to canvas
                // coordinates and back to bitmap coordinates, and sets whitechannel from how far
                // that point is from the ellipse centre.
                if (!rgbInitialized)
                {
                    LastRGBlocationNONoffset = getRelativePoint(CurrentDriver.LastpointTapped2);
                    // The driver's channel values are cast to byte. A value outside 0..255 wraps
                    // instead of being clamped.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
                    SKPoint puntoilluminato = GetPointFromColor(bmpRGBPallette, currentcolor);
                    // Dividing by the scale factors turns bitmap pixels into canvas units. Adding
                    // the square's top-left corner then places the point on the canvas. Example:
                    // pixel (300, 100), factor 2 and corner (75, 75) give (225, 125).
                    float puntoilluminatox = puntoilluminato.X / bmpOffsetX;
                    float puntoilluminatoy = puntoilluminato.Y / bmpOffsetY;
                    LastRGBlocationNONoffset = new SKPoint(puntoilluminatox + rectRGBControl.Location.X, puntoilluminatoy + rectRGBControl.Location.Y);

                    SKPoint l = rectRGBControl.Location;
                    // Converts back to bitmap pixels. With the example numbers this gives (300,
                    // 100) again, which DrawControl then samples.
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - l.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - l.Y) * bmpOffsetY;
                    double newradius;
                    // whitechannel changes only if the matched point lies inside the ellipse.
                    // Otherwise it keeps its previous value.
                    if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out newradius))
                    {
                        // whitechannel falls linearly with the radius that IsInEllipse returns. It
                        // is 255 at radius 0 and 0 at half the rectangle width. With a 250-wide
                        // rectangle and radius 62.5, the quotient is 127.5, which truncates to 127 and
                        // gives 128.
                        whitechannel = 255 - (int)(255 / ((ElipseRGB.Rectangle.Width / 2) / newradius));
                    }

                    // The flag is set even when no palette pixel matched, so the fallback centre
                    // position is kept until the user touches the control.
                    rgbInitialized = true;
                }
                // On every draw, the selector's canvas point is converted by getCenterPoint and
                // stored in the driver, so it persists between draws.
                CurrentDriver.LastpointTapped2 = getCenterPoint(LastRGBlocationNONoffset);

                // The selector is a circle of radius deviationSelector, drawn as an oval in the
                // square around the current point.
                x0Ovalsel = (float)(LastRGBlocationNONoffset.X - deviationSelector);
                y0Ovalsel = (float)(LastRGBlocationNONoffset.Y - deviationSelector);
                x1Ovalsel = (float)(LastRGBlocationNONoffset.X + deviationSelector);
                y1Ovalsel = (float)(LastRGBlocationNONoffset.Y + deviationSelector);
                OvalSelezionato = new SKRect(x0Ovalsel, y0Ovalsel, x1Ovalsel, y1Ovalsel);
                canvas.DrawOval(OvalSelezionato, OvalSelezionatoFramePaint);
            }

            /// <summary>
            /// Gets closed point color found to color in pallette rgb
            /// </summary>
            /// <param name="bmp">bitmap to scan search color</param>
            /// <param name="color">value to find color</param>
            /// <returns></returns>
            private SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                // Falls back to the bitmap centre when no pixel is close enough or an exception
                // stops the scan.
                SKPoint pointfound = new SKPoint(bmp.Width / 2, bmp.Height / 2);
                try
                {
                    // Hue is compared in degrees and saturation in the 0..100 range that
                    // SKColor.ToHsv produces. Any pixel whose summed difference exceeds 100 is
                    // never chosen.
                    float precision = 100;

                    // Every pixel is visited, x by x and then y by y, so the cost grows with width
                    // times height.
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            SKColor pixel = bmp.GetPixel(x, y);
                            // Pure black pixels are skipped. Black has no meaningful hue, so it
                            // could otherwise match by accident.
                            if (pixel.Red > 0 || pixel.Green > 0 || pixel.Blue > 0)
                            {
                                float h, s, v;
                                pixel.ToHsv(out h, out s, out v);

                                float H, S, V;
                                color.ToHsv(out H, out S, out V);
                                // Brightness (v) is left out, so colours that differ only in
                                // brightness map to the same palette point.
                                float Precision = Math.Abs(h - H) + Math.Abs(s - S);
                                // The comparison uses <=, so on a tie the later pixel wins. That
                                // is the one with the larger x, or the larger y within the same x.
                                if (Precision <= precision)
                                {
                                    precision = Precision;
                                    pointfound = new SKPoint(x, y);
                                }
                            }
                        }
                    }
                }
                catch (Exception) { }

                // Returns bitmap pixel coordinates, not canvas coordinates. The caller divides by
                // the scale factors.
                return pointfound;
            }
            #endregion
            #region "Events"

            /// <summary>	
            /// Manage events revealed by Xamarin forms FOR MOBILE TRACKING REPLACES THE CPP LIBRARY
            /// </summary>
            /// <param name="args"></param>
            /// <param name="location"></param>
            public override void ManageEvents(TouchTracking.TouchActionEventArgs args, ref SKPoint location)
            {
                double radiusByLocation;
                // Pressed picks which control a gesture belongs to. Moved only continues a control
                // that is already active. Released raises a final change and clears the active
                // state.
                switch (args.Type)
                {
                    case TouchTracking.TouchActionType.Pressed:
                        // A press in the palette ellipse selects colour. A press in the ring
                        // outside ElipseIntControl but inside ElipseExtBorder goes to the base
                        // white control.
                        if (ElipseRGB.IsInEllipse(location, out radiusByLocation))
                        {
                            SetRgbOffsetsAndRadius(location, ref radiusByLocation, false);
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }

                        break;
                    case TouchTracking.TouchActionType.Moved:
                        if (ElipseRGB.IsInEllipse(location, out radiusByLocation))
                        {
                            // A drag that began in the white ring does not switch to colour when
                            // it passes over the palette. Only an RGB gesture that is already
                            // active is updated.
                            if (cntrlDragging == CurrentControlManagement.Rgb | cntrTapped == CurrentControlManagement.Rgb)
                            {
                                SetRgbOffsetsAndRadius(location, ref radiusByLocation, true);
                            }
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location) &&
                    (cntrlDragging == CurrentControlManagement.White | cntrTapped == CurrentControlManagement.White))
                        {
                            SetWLocation(location, true);
                        }
                        break;
                    case TouchTracking.TouchActionType.Released:
                        // Isreleased is set on every release, even when no control was active.
                        Isreleased = true;
                        // A change is raised only if a gesture was in progress. The state is then
                        // reset, so a Moved without a new Pressed does nothing.
                        if (cntrlDragging != CurrentControlManagement.Nothing | cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }

                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }

            }
            /// <summary>
            /// Moves the RGB selection to a touch point and recomputes whitechannel from the radius
            /// given by IsInEllipse. It marks RGB as dragged or tapped and raises
            /// OnLocationChanged.
            /// </summary>
            private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    SKPoint n = rectRGBControl.Location;
                    // The canvas point drives the selector. The bitmap offset computed next drives
                    // colour sampling in DrawControl.
                    LastRGBlocationNONoffset = location;
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - n.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - n.Y) * bmpOffsetY;
                    // Only requests a redraw. currentcolor is updated when DrawControl next runs
                    // and samples the pixel.
                    canvasView.InvalidateSurface();
                    // At radius 0 the inner quotient is infinite, 255 divided by it is 0, and
                    // whitechannel becomes 255. At half the ellipse width it falls to 0.
                    whitechannel = 255 - (int)(255 / ((ElipseRGB.Rectangle.Width / 2) / currentradius));

                    // Exactly one of the two state fields holds Rgb afterwards. Drags and taps are
                    // recorded separately, but ManageEvents treats both the same way.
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
                catch (Exception) { }
            }
            #endregion
            #region functions
            /// <summary>
            /// gets dimmer value from current driver and save in control value			
            /// </summary>
            public override float GetValueDimmer()
            {
                // -1 is the result when any driver channel is unknown. The same value is returned
                // if an exception is swallowed before maxComp is assigned.
                float maxComp = -1;
                try
                {
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }
                    // Takes the brightest of red, green and blue as the intensity source.
                    if (CurrentDriver.RedValue > maxComp)
                    {
                        maxComp = CurrentDriver.RedValue;
                    }
                    if (CurrentDriver.GreenValue > maxComp)
                    {
                        maxComp = CurrentDriver.GreenValue;
                    }
                    if (CurrentDriver.BlueValue > maxComp)
                    {
                        maxComp = CurrentDriver.BlueValue;
                    }
                    #region  "fix dimmer value"
                    // The remainder is taken in decimal so that any non-exact percentage can be
                    // detected. maxComp itself stays a float, so its fraction is kept.
                    decimal modulo = ((decimal)maxComp * 100) % 255;
                    maxComp = (maxComp * 100) / 255;
                    // Rounds up by adding 1 when the division is not exact. Example: 128 gives
                    // 12800/255 ≈ 50.2, the remainder 50 is non-zero, and the result is about
                    // 51.2. A channel of 255 gives exactly 100.
                    if (modulo > 0)
                    {
                        maxComp++;
                    }
                    if (maxComp > 100)
                    {
                        maxComp = 100;
                    }

                    // With no colour component lit, intensity is taken from the white channel as a
                    // percentage of 255.
                    if (maxComp == 0)
                    {
                        maxComp = ((CurrentDriver.WhiteValue) * 100) / 255;
                    }
                    // A driver that is switched off always reports 0, whatever its channel values
                    // are.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        maxComp = 0;
                    }
                    else
                    {
                        // A saved pre-switch-off dimmer value replaces the computed one only once.
                        // It is then reset to -1, so later calls go back to computing from the
                        // channels.
                        if (maxComp != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            maxComp = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }
                    #endregion
                    // Keeps currentcolor in step with the driver, so the first-draw selector
                    // lookup and later reads use the same colour.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
                }
                catch (Exception) { }
                return maxComp;
            }
            #endregion //end private function


        }
        /// <summary>
        /// Tunable-white control. A horizontal gradient bar with a round cursor maps a cursor
        /// position to a percentage from 0 to 100 through kintensity and kinverse, and the dimmer
        /// percentage is shown as text below.
        /// </summary>
        private class TWControl : BaseControl
        {

            #region "variabili private"

            EllipseDrawingFigure ElipseTW;
            /// <summary>
            /// The selector radius is derived as CircleDistance divided by this value.
            /// </summary>
            int TWSelectorDivisor = 4;
            /// <summary>
            /// Semi-transparent white used for the bar outline.
            /// </summary>
            SKColor BorderSliderTWColor = new SKColor(255, 255, 255, 125);
            SKColor CursorDimmerTWColor = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);
            SKColor OvalControlTWStyleFrameColor = new SKColor(255, 255, 255, 0);
            /// <summary>
            /// Set from CircleDistance / TWSelectorDivisor. The shown drawing code does not read
            /// it.
            /// </summary>
            float deviationSelector;
            public bool TWInitialized;
            public SKRect rectTWBorder;
            public SKRect rectTWExternal;
            SKRect rectTWControl;
            SKPaint OvalControlTWFramePaint;
            float strokeWith = 2;
            /// <summary>
            /// Used as a percentage that InitTWBorder doubles. The touch area then extends twice
            /// the bar height above and below the bar.
            /// </summary>
            int percincreaseareaandcursor = 100;
            SKSize szradiusrounded = new SKSize(10, 10);
            /// <summary>
            /// Replaced in InitTWBorder by half the bar height, so the cursor spans the full bar.
            /// </summary>
            public float CursorRadius = 10f;
            public float XPosTwTapped = 0;
            float CircleDistanceTW;
            float CntrlHeight;
            /// <summary>
            /// Percent per canvas unit along the bar. kinverse is its reciprocal, canvas units per
            /// percent.
            /// </summary>
            float kintensity;
            float kinverse;
            float deviationTW;
            public float valueTw = 0;
            /// <summary>
            /// The last touch point. (0, 0) means there was no touch yet, and DrawTWControl then
            /// leaves the cursor position alone.
            /// </summary>
            public SKPoint LastTWLocation;
            public SKColor currentcolor = new SKColor(255, 255, 255);
            /// <summary>
            /// Every path that calls SetTWLocation in the shown code sets this to true first.
            /// </summary>
            bool IsValidTW = true;
            /// <summary>
            /// While true, the next DrawTWControl places the cursor from GetValueDimmer's valueTw
            /// instead of a touch, and then clears the flag.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            
            /// <summary>
            /// The edit values are used by GetValueDimmer only when IsEditMode is true.
            /// </summary>
            int DimmerValueForEdit;
            double TwValueForEdit;
            bool IsEditMode;
            public override ControlDriver controltype { get { return ControlDriver.TW; } }
            #endregion

            #region "costruttori"

            /// <summary>
            /// SelectorDivisor is accepted but not used. The divisor comes from TWSelectorDivisor.
            /// </summary>
            public TWControl(float maxradius, SKPoint Center, float CircleDistance, SkiaSharp.Views.Forms.SKCanvasView skview, int SelectorDivisor, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv, int _DimmerValueForEdit, double _TwValueForEdit,  bool _IsEditMode=false)
         : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver,txtdiv,lbldiv)
            {
                try
                {
                    OvalControlTWFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlTWStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1f,
                        StrokeMiter = 1.5f + .502079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };
                    // Kept because InitTWBorder needs CircleDistance after the constructor has
                    // returned.
                    CircleDistanceTW = CircleDistance;
                    // The bounding square is computed the same way as the RGB palette square.
                    // Example: maxradius 200 and CircleDistance 40 give 190 and a square 250 wide.
                    deviationTW = maxradius - CircleDistance / TWSelectorDivisor;
                    float Xrect = (float)(Center.X - deviationTW + CircleDistance + 25);
                    float Yrect = (float)(Center.Y - deviationTW + CircleDistance + 25);
                    float HalfWidthRect = (float)(Center.X + deviationTW - CircleDistance - 25);
                    float HalfHeightRect = (float)(Center.Y + deviationTW - CircleDistance - 25);
                    rectTWControl = new SKRect(Xrect, Yrect, HalfWidthRect, HalfHeightRect);

                    if (ElipseTW == null)
                        ElipseTW = new EllipseDrawingFigure();
                    ElipseTW.Rectangle = rectTWControl;
                    canvasView = skview;
                    CurrentDriver = curdriver;
                    IsLampOn = false;
                    // CntrlHeight is half the bar height. It must be set before InitTWBorder,
                    // which builds the bar from it.
                    CntrlHeight = 30;
                    InitTWBorder();
                    cntrlDragging = CurrentControlManagement.Nothing;
                    cntrTapped = CurrentControlManagement.Nothing;
                    // Any exception in this block is swallowed, and every assignment after the
                    // failing one is skipped.
                    deviationSelector = CircleDistance / TWSelectorDivisor;
                    TWInitialized = false;
                    // The edit values are stored without validation. GetValueDimmer applies them
                    // whenever IsEditMode is true.
                    DimmerValueForEdit = _DimmerValueForEdit;
                    TwValueForEdit = _TwValueForEdit;
                    IsEditMode = _IsEditMode;
                }
                catch (Exception) { }
            }


            #endregion
            #region "Events"
            /// <summary>
            /// Builds the bar rectangle, the factors that convert between position and percent, the
            /// cursor radius, and the enlarged touch rectangle.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    // Each end is inset by another 25 + CntrlHeight/2 beyond the square's inset.
                    // Example: 190 - 40 - 25 - 15 = 110 either side of Center, so the bar is 220
                    // wide.
                    float Xrect = (float)(Center.X - deviationTW + CircleDistanceTW + (25f + CntrlHeight / 2));
                    // The bar is centred vertically on Center and is 2 × CntrlHeight tall, which
                    // is 60 by default.
                    float Yrect = (float)(Center.Y  - CntrlHeight);
                    float HalfWidthRect = (float)(Center.X + deviationTW - CircleDistanceTW - (25 + CntrlHeight / 2));
                    float HalfHeightRect = (float)(Center.Y  + CntrlHeight);
                    rectTWBorder = new SKRect();
                    rectTWBorder = new SKRect(Xrect, Yrect, HalfWidthRect, HalfHeightRect);
                    // Example: a width of 220 gives kintensity ≈ 0.4545 percent per unit and
                    // kinverse = 2.2 units per percent.
                    kintensity = 100 / rectTWBorder.Width;
                    kinverse = rectTWBorder.Width / 100;
                    // Example: a bar 60 tall gives a cursor radius of 30.
                    CursorRadius = rectTWBorder.Height / 2;
                    int percincarea = percincreaseareaandcursor * 2;
                    // With percincarea = 200 the touch rectangle extends 120 above and 120 below a
                    // bar 60 tall. It keeps the bar's horizontal extent.
                    rectTWExternal = new SKRect(Xrect, Yrect - (percincarea * rectTWBorder.Height / 100), HalfWidthRect, HalfHeightRect + (percincarea * rectTWBorder.Height / 100));
                }
                catch (Exception) { }
            }
            /// <summary>
            /// Draws the dimmer percentage and the label below the control. The text sizing and
            /// placement are the same as in the RGB control's DrawControl.
            /// </summary>
            public void DrawText(SKCanvas Canvas)
            {
                try
                {
                    SKColor color = new SKColor(255, 255, 255, 255);
                    // Same one-time remapping of the divisors as in the RGB control. Later calls
                    // keep the new pair.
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
                    // Text size scales with maxradius, so a larger control gets larger text.
                    float textsize = maxradius / TextScaleDivisor;
                    float labelsize = maxradius / LabelsScaleDivisor;
                    SKPaint BlackPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = color,
                        BlendMode = SKBlendMode.SrcOver
                ,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = textsize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                    ,
                    };
                    SKPaint BlackPaintLabel = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = color,
                        BlendMode = SKBlendMode.SrcOver
                ,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = labelsize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                ,
                    };
                    DrawOutlineControl(Canvas);
                    string txtval = valuedimmer.ToString() + "%";
                    // Positions are measured from Center past the outer radius, so the text sits
                    // below the control.
                    Canvas.DrawText(txtval, Center.X, Center.Y + maxradius + maxradius / 7, BlackPaint);
                    Canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, BlackPaintLabel);
                }
                catch (Exception) { }
            }

            #endregion
            #region "Especial DrawCOntrollers"
            /// <summary>
            /// The layers, bottom to top, are the base control, the invisible frame, the gradient
            /// fill, then the bar and cursor, then the text.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                base.DrawControl(canvas);
                canvas.DrawOval(rectTWControl, OvalControlTWFramePaint);

                using (SKPaint FillArcPaint2 = new SKPaint())
                {
                    // The gradient runs horizontally across the square's full width through the
                    // three FillClrTw colours, spaced evenly because no positions are given.
                    FillArcPaint2.Shader = SKShader.CreateLinearGradient(new SKPoint(rectTWControl.Left, rectTWControl.Top),
                        new SKPoint(rectTWControl.Right, rectTWControl.Top), new SKColor[] { FillClrTw1, FillClrTw2, FillClrTw3 },
                        null, SKShaderTileMode.Repeat);
                    // A corner radius of half the height rounds the filled square into a circle.
                    canvas.DrawRoundRect(rectTWControl, new SKSize(rectTWControl.Height / 2, rectTWControl.Height / 2), FillArcPaint2);
                }
                // The bar is drawn after the gradient so the cursor is not covered. The text is
                // drawn last.
                DrawTWControl(canvas);
                DrawText(canvas);
            }

            /// <summary>
            /// Draws tw control,dimmer defined by location
            /// Draws cursor
            /// values are caluculated into GetIntensityFromCoordinate
            /// </summary>
            /// <param name="canvas"></param>
            public virtual void DrawTWControl(SKCanvas canvas)
            {
                // The cursor position comes from a touch, or from the driver on the first draw.
                // valueTw is then read back from that position.
                float dimmer = 0;

                dimmer = GetIntensityfromcoordinate(LastTWLocation);
                bool b1 = true;
                // A location of exactly (0, 0) counts as no touch.
                if (LastTWLocation.X == 0 && LastTWLocation.Y == 0)
                {
                    b1 = false;
                }
                if (b1)
                {
                    // Touches beyond either end are clamped, which pins the cursor to the bar.
                    // Example: a left edge at 90 and a touch at x = 400 give 140, clamped to 100,
                    // so the cursor sits at 90 + 220 = 310, the right edge.
                    if (dimmer > 100) dimmer = 100;
                    if (dimmer < 0) dimmer = 0;
                    XPosTwTapped = rectTWBorder.Left + (dimmer * kinverse);
                }
                // On the first draw this overrides any touch position. GetValueDimmer sets
                // valueTw, and the cursor is placed at that percentage.
                if (LoadDimmerOnStart)
                {
                    // The return value is not used here. The call matters for setting valuedimmer
                    // and valueTw.
                    float res = GetValueDimmer();
                    XPosTwTapped = rectTWBorder.Left + (valueTw * kinverse);
                    LoadDimmerOnStart = false;
                }
                // The cursor always sits on the bar's vertical centre line, whatever y the touch
                // had.
                SKPoint CursorLocationAbsolute = new SKPoint(XPosTwTapped, rectTWBorder.Top +
                      rectTWBorder.Height / 2);

                // Rounded half away from zero. Example: 49.5 becomes 50.
                double tmpv = (Math.Round(GetIntensityfromcoordinate(CursorLocationAbsolute), 0, MidpointRounding.AwayFromZero));
                bool b3 = true;
                if (cntrlDragging != CurrentControlManagement.Tw && cntrTapped != CurrentControlManagement.Tw)
                {
                    b3 = false;
                }
                // valueTw follows the cursor while the bar is dragged or tapped.
                if (b3)
                {
                    valueTw = (float)tmpv;
                }

                // The driver's copy is written on every draw, whether or not the user changed
                // anything.
                CurrentDriver.lastvalueTwDimmer = valueTw;
                CurrentDriver.LastpointTapped2 = CursorLocationAbsolute;
                SKPaint BorderSliderTW = new SKPaint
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


                    // The outline stroke is drawn first, then a second round rectangle with a
                    // gradient shader over it. Both are inside a try, so a drawing failure skips
                    // the outline without stopping the cursor.
                    using (SKPaint BorderPaint = new SKPaint())
                    {
                        // The gradient spans rectBorder from the base class, and its single colour
                        // is fully transparent.
                        BorderPaint.Shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top),
                            new SKPoint(rectBorder.Right, rectBorder.Top), new SKColor[] { new SKColor(255, 255, 255, 0) },
                            null, SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, BorderSliderTW);
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, BorderPaint);
                    }
                }
                catch (Exception) { }
                try
                {
                    // The cursor has its own try, so it is still drawn when the outline fails.
                    canvas.DrawCircle(CursorLocationAbsolute, CursorRadius, CursorDimmerTW);
                }
                catch (Exception) { }
            }
        
            /// <summary>
            /// Records a TW touch and marks TW as tapped or dragged. It then redraws and raises
            /// OnLocationChanged. valueTw itself is updated in DrawTWControl.
            /// </summary>
            private void SetTWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    // A touch is ignored while IsValidTW is false.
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
                        // The redraw has to run to convert LastTWLocation into valueTw. Handlers
                        // of OnLocationChanged may run before that redraw has happened.
                        canvasView.InvalidateSurface();
                        OnLocationChanged(this, null);

                    }
                }
                catch (Exception) { }
            }

            #endregion
            #region "Functions"

            /// <summary>
            /// gets dimmer value from current driver and save in control value
            /// </summary>
            public override float GetValueDimmer()
            {
                // The -1 early return signals an unknown channel. In every other case the method
                // returns valuedimmer, not maxComp.
                decimal maxComp = -1;
                try
                {
                    // All four channels are checked, even though this intensity uses only red and
                    // green.
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }
                    if (CurrentDriver.RedValue > maxComp)
                    {
                        maxComp = CurrentDriver.RedValue;
                    }
                    if (CurrentDriver.GreenValue > maxComp)
                    {
                        maxComp = CurrentDriver.GreenValue;
                    }
                    // Intensity is the sum of red and green as a percentage of 255. It is rounded
                    // up when the product does not divide evenly, and capped at 100.
                    maxComp = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;
                    if (((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100) % 255 > 0)
                    {
                        maxComp++;
                    }
                    if (maxComp > 100)
                    {
                        maxComp = 100;
                    }
                    // Off forces 0. When on, a saved pre-switch-off value is used once and then
                    // cleared to -1, as in the RGB control.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        maxComp = 0;
                    }
                    else
                    {
                        if (maxComp != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            maxComp = CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }

                    // valuedimmer and valueTw are set here whatever maxComp came to. This is what
                    // DrawTWControl relies on to place the cursor at start.
                    if (IsEditMode)
                    {
                        valuedimmer = DimmerValueForEdit;
                        // Convert.ToInt32 rounds to an integer, then the division by 10 truncates.
                        // Example: 305 → 30 → valueTw 70. A value of 1000 or more gives 0 or less.
                        valueTw = 100 - (Convert.ToInt32(TwValueForEdit) / 10);
                    }
                    else
                    {
                        // Outside edit mode the control starts at 100 % intensity with the cursor
                        // at the middle of the bar.
                        valuedimmer = 100;
                        valueTw = 50;
                    }
                }
                catch (Exception) { }
                return valuedimmer;
            }

            /// <summary>        
            /// converts a point into intensity using value increase factor
            /// </summary>
            /// <param name="location"></param>
            /// <returns></returns>
            float GetIntensityfromcoordinate(SKPoint location)
            {
                // Linear and not clamped. The bar's left edge gives 0, the right edge gives 100,
                // and points outside give values below 0 or above 100. Example: a left edge at 90
                // and x = 200 give 110 × 0.4545 = 50.
                try
                {
                    float retval;
                    retval = (location.X - rectTWBorder.Left) * kintensity;
                    return retval;
                }
                catch (Exception) { return -1; }
            }

            /// <summary>
            /// Manage events revealed by Xamarin forms FOR MOBILE TRACKING REPLACES THE CPP LIBRARY
            /// </summary>
            /// <param name="args"></param>
            /// <param name="location"></param>
            public override void ManageEvents(TouchTracking.TouchActionEventArgs args, ref SKPoint location)
            {
                // Press, move and release follow the same pattern as the RGB control. The
                // difference is that an active TW drag keeps updating wherever the finger goes.
                switch (args.Type)
                {
                    case TouchTracking.TouchActionType.Pressed:
                        // The enlarged rectTWExternal is tested instead of the bar, so presses
                        // just above or below the bar still grab it.
                        if (rectTWExternal.Contains(location))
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
                    case TouchTracking.TouchActionType.Moved:
                        // Once TW is active, moves are accepted anywhere on the canvas.
                        // DrawTWControl clamps the cursor to the bar.
                        if (cntrlDragging == CurrentControlManagement.Tw | cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                        }
                        else if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location) &
                    (cntrlDragging == CurrentControlManagement.White | cntrTapped == CurrentControlManagement.White))
                        {
                            // White-ring drags continue only while the point stays inside the ring
                            // and the white control is the active one.
                            SetWLocation(location, true);
                        }
                        break;
                    case TouchTracking.TouchActionType.Released:
                        Isreleased = true;
                        // A final change is raised only if a gesture was active. Both state fields
                        // are then cleared, so later moves are ignored until the next press.
                        if (cntrlDragging != CurrentControlManagement.Nothing | cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }

                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }
            #endregion
        }
        private partial class WWControl : BaseControl
        {
            /// <summary>
            /// Not read by the constructor or controltype.
            /// </summary>
            int wwSelectorDivisor = 4;
            /// <summary>
            /// Set from the constructor's angleww argument.
            /// </summary>
            public int wwangle { get; set; }
            /// <summary>
            /// Separate last-touch points for the direct and indirect channels, so each channel
            /// keeps its own position.
            /// </summary>
            SKPoint LastwwDirectLocation;
            SKPoint LastwwInDirectLocation;
            public bool wwdirectinitialized;
            public bool wwindirectinitialized;
            /// <summary>
            /// Per-channel flags and values mirror the single-channel fields of the other controls.
            /// The direct and indirect channels are tracked independently.
            /// </summary>
            private bool IsValidIndirect = true;
            private bool IsValidDirect = true;
            public bool ischangedDirect;
            public bool ischangedIndirect;
            public float valuedimmerDirect;
            public float valueDimmerIndirect;
            /// <summary>
            /// Start as true, as in the TW control, where the first draw loads the value from the
            /// driver and then clears the flag.
            /// </summary>
            public bool loaddimmerDirect = true;
            public bool loaddimmerIndirect = true;
            public bool isDirectOn;
            public bool isIndirectOn;
            /// <summary>
            /// Driver for the indirect channel. The base class receives only the direct driver
            /// curdriver.
            /// </summary>
            public LampDriverDetails CurrentDriverIndirect { get; set; }
            /// <summary>
            /// The text and label divisors are fixed at 2 and 3 instead of being passed in.
            /// </summary>
            public WWControl(float maxradius, SKPoint Center, float CircleDistance, SkiaSharp.Views.Forms.SKCanvasView skview, float angleMax, SKColor arccolor, int angleww, LampDriverDetails curdriver)
                : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver,2,3)
            {
                // Both channels start uninitialized and off. Code that uses the initialized flags
                // sets up their positions on first use.
                wwangle = angleww;
                wwdirectinitialized = false;
                wwindirectinitialized = false;
                isDirectOn = false;
                isIndirectOn = false;
            }
            /// <summary>
            /// Reports this control as the WW type, so callers can tell it apart from the other
            /// BaseControl types.
            /// </summary>
            public override ControlDriver controltype { get { return ControlDriver.WW; } }

      }

      #endregion
    }
}
