/*
 * Three nested lamp controls, drawn with SkiaSharp and driven by touch. The RGB control picks a
 * colour from an embedded palette bitmap inside an ellipse. The TW control draws a gradient with a
 * horizontal slider whose position maps to 0–100. The WW control holds state for two channels and
 * two initialization flags. For both RGB and TW, ManageEvents records the touch point, marks the
 * control as tapped or dragging, calls InvalidateSurface and raises OnLocationChanged; the next
 * DrawControl pass reads the stored point back to place the selector or cursor. GetValueDimmer
 * derives a percentage from the driver's channel values, and the first draw uses it to place the
 * cursor from the driver's state.
 */
using System;
using System.Linq;
using System.Reflection;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using ZXing;

namespace Draderex
{
    /// <summary>
    /// Creates a control that represents the Control UI of the Lamps
    /// </summary>
    public partial class LampsControl : ContentPage
    {
        /// <summary>
        /// This class represents the RGB Control used to control the color of the lamps
        /// </summary>
        private partial class RGBControl : BaseControl
        {
            /// <summary>
            /// Used in two places: as the inset applied to maxradius for the palette rectangle, and
            /// as the radius of the selector circle. For example, CircleDistance 40 gives 40 / 4 =
            /// 10.
            /// </summary>
            private int RGBSelectorDivisor = 4;
            /// <summary>
            /// Alpha is 0, so the frame oval drawn with this colour under SrcOver leaves no visible
            /// mark.
            /// </summary>
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, (byte)0);
            /// <summary>
            /// Refreshed on each draw from the palette pixel under the selector, and in
            /// GetValueDimmer from the driver's RGB values.
            /// </summary>
            public SKColor currentcolor = new SKColor(255, 255, 255);

            public RGBControl(float maxradius, SKPoint Center, float CircleDistance,
                SKCanvasView skview, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    OvalControlRGBFramePaint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlRGBStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079F,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt,
                    };

                    // Division binds first, so this is maxradius − CircleDistance/4. With
                    // maxradius 200 and CircleDistance 40, deviation is 190 and the rectangle runs
                    // from Center.X−125 to Center.X+125: a 250-unit square centred on Center.
                    float deviationRGB = maxradius - CircleDistance / RGBSelectorDivisor;
                    float leftRGB = (float)(Center.X - deviationRGB + CircleDistance + 25);
                    float topRGB = (float)((float)(Center.Y - deviationRGB + CircleDistance) + 25);
                    float rightRGB = (float)(Center.X + deviationRGB - CircleDistance - 25);
                    float bottomRGB = (float)((float)(Center.Y + deviationRGB - CircleDistance) - 25);

                    // The palette bitmap is drawn into this rectangle, and the same rectangle
                    // bounds the hit-test ellipse, so touches and drawing share one geometry.
                    rectRGBControl = new SKRect(leftRGB, topRGB, rightRGB, bottomRGB);
                    // An ellipse that already exists is reused and only its rectangle is replaced.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }

                    ElipseRGB.Rectangle = rectRGBControl;
                }
                catch (Exception Exc)
                {

                }

                // Must run after rectRGBControl is set, because InitRGBBitmap divides the bitmap
                // size by this rectangle's width and height.
                InitRGBBitmap();
                // Radius of the white selector circle drawn around the chosen point.
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                // Makes the first DrawRGBSelector call place the selector from the driver's stored
                // RGB values instead of from a touch.
                rgbInitialized = false;
            }

            /// <summary>
            /// Decodes the palette image from the assembly's embedded resources and computes how
            /// many bitmap pixels correspond to one canvas unit on each axis. For example, a
            /// 500-pixel-wide bitmap in a 250-unit-wide rectangle gives bmpOffsetX = 2. These
            /// ratios convert canvas points to pixel coordinates when sampling colours, and convert
            /// pixel coordinates back to canvas points when placing the selector.
            /// </summary>
            void InitRGBBitmap()
            {
                try
                {
                    var assembly = GetType().GetTypeInfo().Assembly;
                    string resourceid = "Draderex.Media.Pallette.png";
                    // The manifest resource name is the dotted resource path; if it does not
                    // match, the stream is null, the decode fails and the exception is swallowed,
                    // so bmpRGBPallette and the scale ratios stay unset.
                    using (System.IO.Stream stream = assembly.GetManifestResourceStream(resourceid))
                    {
                        using (SKManagedStream skstream = new SKManagedStream(stream))
                        {
                            bmpRGBPallette = SKBitmap.Decode(skstream);
                        }
                    }

                    bmpOffsetX = (float)bmpRGBPallette.Width / (float)rectRGBControl.Width;
                    bmpOffsetY = (float)bmpRGBPallette.Height / (float)rectRGBControl.Height;
                }
                catch (Exception Exc)
                {
                }
            }

            /// <summary>
            /// Draw order matters: base layer, palette, selector, colour sampling, then the text.
            /// The selector's first-time setup fills LastRGBLocationOffset before the pixel is
            /// read.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                base.DrawControl(canvas);

                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                // The bitmap is stretched to rectRGBControl, which is why canvas-to-pixel
                // conversion multiplies by bmpOffsetX and bmpOffsetY.
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);

                DrawRGBSelector(canvas);

                // The pixel is read only when both bitmap coordinates are non-zero; otherwise
                // currentcolor keeps its previous value.
                if (LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
                {
                    // Coordinates are truncated to whole pixels. With the selector 60 canvas units
                    // right of the rectangle's left edge and a ratio of 2, pixel column 120 is
                    // read.
                    currentcolor = this.bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }
                // The divisor pairs are remapped once: (5,8) becomes (12,15) and (3,5) becomes
                // (8,10). Once changed, the pair no longer matches either test, so later draws
                // keep the new values.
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
                SKColor dswhite = new SKColor(255, 255, 255, 255);

                // Font sizes scale with the control. With maxradius 240 and divisors 12 and 15,
                // the value text is 20 and the label is 16.
                float textsize = maxradius / TextScaleDivisor;
                float labelssize = maxradius / LabelsScaleDivisor;

                SKPaint newskpaintTextDrawer = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = dswhite,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName(
                        "Arial",
                        SKTypefaceStyle.Bold),
                    TextSize = textsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
                };
                SKPaint newskpaintLabelsDrawer = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = dswhite,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName(
                        "Arial",
                        SKTypefaceStyle.Bold),
                    TextSize = labelssize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
                };

                DrawOutlineControl(canvas);
                // Shows valuedimmer with a percent sign; this method does not set valuedimmer
                // itself.
                string dimmer = valuedimmer.ToString() + "%";
                // The value sits maxradius/7 below the circle's edge and the label maxradius/5 +
                // 10 below it. With maxradius 140 and Center.Y 0, these are y = 160 and y = 178.
                canvas.DrawText(dimmer, Center.X, Center.Y + maxradius + maxradius / 7, newskpaintTextDrawer);
                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, newskpaintLabelsDrawer);
            }

            /// <summary>
            /// Draws the selector circle at the last chosen point. On the first call after
            /// construction it also places that point from the driver's current colour.
            /// </summary>
            private void DrawRGBSelector(SKCanvas canvas)
            {
                SKColor OvalControlRGBStyleSelectorColor = new SKColor(255, 255, 255, 255);
                SKPaint OvalControlRGBSelectorPaint = new SKPaint()
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = OvalControlRGBStyleSelectorColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 1.5F,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };
                if (!rgbInitialized)
                {
                    LastRGBlocationNONoffset = getRelativePoint(CurrentDriver.LastpointTapped2);
                    // The driver's channel values are cast to bytes to rebuild the colour last
                    // sent to the lamp.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                    // Scans the palette for the pixel whose hue and saturation are closest to that
                    // colour.
                    SKPoint color = GetPointFromColor(bmpRGBPallette, currentcolor);
                    // Converts bitmap pixels back to canvas units. Pixel (300, 100) with ratios of
                    // 2 becomes (150, 50), then the rectangle's top-left is added.
                    float finaloffsetx = color.X / bmpOffsetX;
                    float finaloffsety = color.Y / bmpOffsetY;

                    LastRGBlocationNONoffset = new SKPoint(finaloffsetx + rectRGBControl.Location.X, finaloffsety + rectRGBControl.Location.Y);
                    var offsetpoint2 = rectRGBControl.Location;
                    // Converts the canvas point back to bitmap pixels, giving the offset that
                    // DrawControl samples the colour from.
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - offsetpoint2.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - offsetpoint2.Y) * bmpOffsetY;

                    double currentradius;
                    // currentradius comes from IsInEllipse. The white channel is 255 minus the
                    // truncated value of 255·currentradius/(width/2). With width 250 and radius
                    // 62.5, that is 255 − 127 = 128.
                    if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out currentradius))
                    {
                        double tempwchannel = 255 / (ElipseRGB.Rectangle.Width / 2 / currentradius);
                        this.whitechannel = 255 - (int)tempwchannel;
                    }
                    // Set after the first placement, so the full palette scan runs only once per
                    // construction.
                    rgbInitialized = true;
                }
                // On every draw, the selector point is passed through getCenterPoint and stored on
                // the driver.
                CurrentDriver.LastpointTapped2 = getCenterPoint(LastRGBlocationNONoffset);
                // The selector's bounding square has half-side deviationSelector, so the oval is a
                // circle of that radius.
                float left = (float)(LastRGBlocationNONoffset.X - deviationSelector);
                float top = (float)(LastRGBlocationNONoffset.Y - deviationSelector);
                float right = (float)(LastRGBlocationNONoffset.X + deviationSelector);
                float bottom = (float)(LastRGBlocationNONoffset.Y + deviationSelector);
                SKRect rect = new SKRect(left, top, right, bottom);
                canvas.DrawOval(rect, OvalControlRGBSelectorPaint);
            }

            /// <summary>
            /// Returns the bitmap pixel nearest to the colour. It starts from the bitmap's centre,
            /// which is returned if no pixel qualifies or an exception occurs. Every pixel is
            /// visited column by column, so cost grows with width × height.
            /// </summary>
            SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                SKPoint location = new SKPoint((float)(bmp.Width / 2), (float)(bmp.Height / 2));
                
                try
                {
                    // Only pixels with a summed hue-plus-saturation difference of at most 100 can
                    // be chosen.
                    float distance = 100;
                    for (int xbmp = 0; xbmp < bmp.Width; xbmp++)
                    {
                        for (int ybmp = 0; ybmp < bmp.Height; ybmp++)
                        {
                            SKColor samplercolor = bmp.GetPixel(xbmp, ybmp);
                            // Pixels whose red, green and blue are all zero are skipped whatever
                            // their alpha, so black or fully transparent black areas never match.
                            if (samplercolor.Red > 0 || samplercolor.Green > 0 || samplercolor.Blue > 0)
                            {
                                float h1, s1, b1;
                                samplercolor.ToHsv(out h1, out s1, out b1);

                                float h2, s2, b2;
                                color.ToHsv(out h2, out s2, out b2);

                                // ToHsv reports hue in degrees and saturation as a percentage.
                                // Brightness is ignored, so a dim colour matches the palette pixel
                                // of the same hue and saturation.
                                float hdistance = Math.Abs(h1 - h2);
                                hdistance += Math.Abs(s1 - s2);

                                // Ties use <=, so among equal distances the pixel found last
                                // (highest x, then highest y) wins.
                                if (hdistance <= distance)
                                {
                                    distance = hdistance;
                                    location = new SKPoint((float)xbmp, (float)ybmp);
                                }
                            }
                        }
                    }
                }
                catch (Exception Exc)
                {

                }
                return location;
            }

            /// <summary>
            /// Dispatches touches. A press inside the palette ellipse selects colour; a press in
            /// the ring between ElipseExtBorder and ElipseIntControl goes to the base class's white
            /// handling.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                // The palette is tested before the ring, so a point inside both is treated as a
                // colour pick.
                case TouchActionType.Pressed:
                    double currentradius;
                    if (ElipseRGB.IsInEllipse(location, out currentradius))
                    {
                        SetRgbOffsetsAndRadius(location, ref currentradius, false);
                        return;
                    }
                    if (ElipseExtBorder.IsInEllipse(location))
                    {
                        if (!ElipseIntControl.IsInEllipse(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                            return;
                        }
                    }
                    break;
                // A move only continues an interaction that a press or earlier move started.
                // Moving over the palette without RGB being active does nothing.
                case TouchActionType.Moved:
                    if (ElipseRGB.IsInEllipse(location, out currentradius))
                    {
                        if (cntrlDragging == CurrentControlManagement.Rgb || cntrTapped == CurrentControlManagement.Rgb)
                        {
                            SetRgbOffsetsAndRadius(location, ref currentradius, true);
                            return;
                        }
                    }
                    else if (ElipseExtBorder.IsInEllipse(location))
                    {
                        if (!ElipseIntControl.IsInEllipse(location))
                        {
                            if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                            {
                                SetWLocation(location, true);
                                return;
                            }
                        }
                    }
                    break;
                // A release raises one final change notification when any control was active, then
                // clears both state fields for the next gesture.
                case TouchActionType.Released:
                    this.Isreleased = true;
                    if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                    {
                        base.OnLocationChanged(this, null);
                    }
                    cntrlDragging = CurrentControlManagement.Nothing;
                    cntrTapped = CurrentControlManagement.Nothing;
                    break;
                // Other touch types leave the state unchanged.
                default:
                    return;
                }
            }

            /// <summary>
            /// Stores the touch point, converts it to bitmap pixels for colour sampling, schedules
            /// a redraw, derives whitechannel from the radius reported by IsInEllipse, records
            /// whether this is a tap or a drag, and raises OnLocationChanged.
            /// </summary>
            void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    var offsetpoint = rectRGBControl.Location;
                    LastRGBlocationNONoffset = location;
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - offsetpoint.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - offsetpoint.Y) * bmpOffsetY;
                    // The redraw is what updates currentcolor, because DrawControl samples the
                    // pixel at the new offset.
                    canvasView.InvalidateSurface();

                    // This is the same radius-to-white formula as the first-time placement: the
                    // centre gives 255, and the ellipse edge gives 0.
                    double tempwchannel = 255 / (ElipseRGB.Rectangle.Width / 2 / currentradius);
                    this.whitechannel = 255 - (int)tempwchannel;
                    // Dragging and tapped are kept exclusive, so ManageEvents' Moved branch
                    // recognizes either as an active RGB gesture.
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
                    base.OnLocationChanged(this, null);
                }
                catch (Exception Exc)
                {

                }
            }

            /// <summary>
            /// Returns −1 when any channel is unknown. Otherwise it converts the brightest of red,
            /// green and blue to a percentage, rounding up any remainder. For example, a maximum of
            /// 128 gives 12800 % 255 = 50, so the result is 12800/255 + 1 ≈ 51.2; a maximum of 255
            /// gives exactly 100.
            /// </summary>
            public override float GetValueDimmer()
            {
                float a = -1;
                try
                {
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1
                            || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }
                    if (CurrentDriver.RedValue > a) { a = CurrentDriver.RedValue; }
                    if (CurrentDriver.GreenValue > a) { a = CurrentDriver.GreenValue; }
                    if (CurrentDriver.BlueValue > a) { a = CurrentDriver.BlueValue; }
                    decimal mod = (decimal)a * 100 % 255;
                    a = a * 100 / 255;
                    if (mod > 0)
                    {
                        a = a + 1;
                    }
                    if (a > 100)
                    {
                        a = 100;
                    }
                    // When all three colour channels are 0, the white channel alone sets the
                    // percentage.
                    if (a == 0)
                    {
                        a = (CurrentDriver.WhiteValue * 100) / 255;
                    }
                    // A driver that is off always reports 0. A driver that is on with a non-zero
                    // value reports the saved pre-switch-off dimmer once, and that saved value is
                    // then reset to −1.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        a = 0;
                    }
                    else if (a != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        a = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    // Keeps currentcolor aligned with the driver even before any touch.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
                }
                catch (Exception Exc)
                {

                }
                return a;
            }

        }

        /// <summary>
        /// A colour-temperature control. A left-to-right gradient fills a pill shape, and a
        /// horizontal bar across its middle holds a circular cursor. The cursor's X position maps
        /// linearly to 0–100, stored in valueTw. The ring around the control is still handled by
        /// the base class's white logic.
        /// </summary>
        private class TWControl : BaseControl
        {
            /// <summary>
            /// Built over the same rectangle as the gradient pill.
            /// </summary>
            private EllipseDrawingFigure ElipseTW;
            private int TWSelectorDivisor = 4;
            SKColor BorderSliderTWColor = new SKColor(255, 255, 255, 125);
            SKColor CursorDimmerTWColor = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// Gradient stops from left to right: light blue, white, then orange.
            /// </summary>
            SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);
            private float deviationSelector;
            SKColor OvalControlTWStyleFrameColor = new SKColor(255, 255, 255, (byte)0);
            public SKRect rectTWBorder;
            public SKRect rectTWExternal;
            SKRect rectTWControl;
            SKPaint OvalControlTWFramePaint;
            /// <summary>
            /// Canvas X of the slider cursor, recomputed on every draw.
            /// </summary>
            public float XPosTwTapped = 0;
            private float CircleDistanceTW = 0;
            private float CntrlHeight = 30;
            public SKColor currentcolor = new SKColor(255, 255, 255);
            /// <summary>
            /// Percentage per canvas unit along the bar; kinverse is canvas units per percentage
            /// point. Both are set in InitTWBorder.
            /// </summary>
            private float kintensity;
            private float kinverse;
            /// <summary>
            /// When true, the next draw places the cursor from the driver's values and then clears
            /// the flag.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            float strokeWith = 2;
            /// <summary>
            /// Doubled to 200 in InitTWBorder. The touch area therefore extends twice the bar's
            /// height above and below it.
            /// </summary>
            private int percincreaseareaandcursor = 100;
            private float deviationTW = 0;
            public bool TWInitialized;
            /// <summary>
            /// Corner radius of the slider bar's rounded rectangle.
            /// </summary>
            private SKSize szradiusrounded = new SKSize(10, 10);
            public SKPoint LastTWLocation;
            public float CursorRadius = 10;
            public float valueTw;
            /// <summary>
            /// Identifies this control as the TW kind.
            /// </summary>
            public override ControlDriver controltype
            {
                get
                {
                    return ControlDriver.TW;
                }
            }

            public TWControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, int SelectorDivisor,
                float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    OvalControlTWFramePaint = new SKPaint()
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlTWStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079F,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt,
                    };
                    CircleDistanceTW = CircleDistance;
                    // Same inset formula as the RGB control. With maxradius 200 and CircleDistance
                    // 40 it gives 190.
                    deviationTW = maxradius - CircleDistance / TWSelectorDivisor;

                    float leftTW = (float)(Center.X - deviationTW + CircleDistance + 25);
                    float topTW = (float)((float)(Center.Y - deviationTW + CircleDistance) + 25);
                    float rightTW = (float)(Center.X + deviationTW - CircleDistance - 25);
                    float bottomTW = (float)((float)(Center.Y + deviationTW - CircleDistance) - 25);

                    rectTWControl = new SKRect(leftTW, topTW, rightTW, bottomTW);
                    if (ElipseTW == null)
                    {
                        ElipseTW = new EllipseDrawingFigure();
                    }

                    ElipseTW.Rectangle = rectTWControl;
                    // These are assigned again here, after the base constructor, from the same
                    // arguments.
                    canvasView = skview;
                    CurrentDriver = curdriver;
                    this.IsLampOn = false;
                    this.CntrlHeight = 30;
                    // Must come after CircleDistanceTW, deviationTW and CntrlHeight are set,
                    // because InitTWBorder reads all three.
                    InitTWBorder();
                    cntrlDragging = CurrentControlManagement.Nothing;
                    cntrTapped = CurrentControlManagement.Nothing;
                    deviationSelector = CircleDistance / TWSelectorDivisor;

                    TWInitialized = false;
                }
                catch (Exception Exc)
                {

                }

            }
            private bool IsValidTW = true;

            /// <summary>
            /// Builds the slider bar, its scale factors, cursor size and enlarged touch area. With
            /// Center.X 0, deviationTW 190, CircleDistance 40 and height 30: left = −110 and right
            /// = 110, so width is 220; top = −30 and bottom = 30, so height is 60. kintensity ≈
            /// 0.4545, kinverse = 2.2, and CursorRadius = 30. The external area spans from −150 to
            /// 150 vertically.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    float left = (float)(Center.X - deviationTW + CircleDistanceTW + (25.0f + CntrlHeight / 2.0f));
                    float top = (float)(Center.Y - CntrlHeight);
                    float right = (float)(Center.X + deviationTW - CircleDistanceTW - (25.0f + CntrlHeight / 2.0f));
                    float bottom = (float)(Center.Y + CntrlHeight);

                    rectTWBorder = new SKRect();
                    rectTWBorder = new SKRect(left, top, right, bottom);
                    // A zero-width bar would make kintensity infinite; this is float division, so
                    // no exception is thrown.
                    kintensity = (float)(100 / rectTWBorder.Width);
                    kinverse = (float)(rectTWBorder.Width / 100);
                    CursorRadius = (float)(rectTWBorder.Height / 2);
                    int newpercincreaseareaandcursor = (percincreaseareaandcursor * 2);
                    rectTWExternal = new SKRect(left, top - (newpercincreaseareaandcursor * rectTWBorder.Height / 100), right, bottom + (newpercincreaseareaandcursor * rectTWBorder.Height / 100));
                }
                catch (Exception Exc)
                {
                }
            }

            /// <summary>
            /// Draws the outline, the valuedimmer percentage and the intensity label, using the
            /// same layout and one-time divisor remap as the RGB control.
            /// </summary>
            public void DrawText(SKCanvas Canvas)
            {
                try
                {
                    SKColor dswhite = new SKColor(255, 255, 255, 255);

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
                    float labelssize = maxradius / LabelsScaleDivisor;

                    SKPaint newskpaintTextDrawer = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = dswhite,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName(
                        "Arial",
                        SKTypefaceStyle.Bold),
                        TextSize = textsize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,
                    };
                    SKPaint newskpaintLabelsDrawer = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = dswhite,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName(
                        "Arial",
                        SKTypefaceStyle.Bold),
                        TextSize = labelssize,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0,
                    };

                    DrawOutlineControl(Canvas);
                    string dimmer = valuedimmer.ToString() + "%";
                    Canvas.DrawText(dimmer, Center.X, Center.Y + maxradius + maxradius / 7, newskpaintTextDrawer);
                    Canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + maxradius + maxradius / 5 + 10, newskpaintLabelsDrawer);
                }
                catch (Exception Exc)
                {
                }
            }

            /// <summary>
            /// Draws the base layer, the transparent frame, the gradient pill, the slider, and then
            /// the text. Later layers paint over earlier ones.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                base.DrawControl(canvas);
                canvas.DrawOval(rectTWControl, OvalControlTWFramePaint);


                using (SKPaint paint = new SKPaint())
                {
                    // With null positions, the three colours are spaced evenly from the
                    // rectangle's left edge to its right edge.
                    paint.Shader = SKShader.CreateLinearGradient(
                        new SKPoint(rectTWControl.Left, rectTWControl.Top),
                        new SKPoint(rectTWControl.Right, rectTWControl.Top),
                        new SKColor[] { FillClrTw1, FillClrTw2, FillClrTw3 },
                        null,
                        SKShaderTileMode.Repeat);
                    // Corner radii of half the height round the ends into semicircles.
                    canvas.DrawRoundRect(rectTWControl, new SKSize(rectTWControl.Height / 2, rectTWControl.Height / 2), paint);
                }

                DrawTWControl(canvas);
                DrawText(canvas);
            }

            /// <summary>
            /// Works out the cursor position for this frame, updates valueTw and the driver, then
            /// draws the bar and the cursor.
            /// </summary>
            public virtual void DrawTWControl(SKCanvas canvas)
            {
                float dimmer = 0;
                // Maps the last touch X to a percentage. A location of (0,0) is treated as no
                // touch yet, so the cursor keeps its previous X.
                dimmer = GetIntensityfromcoordinate(this.LastTWLocation);
                bool currentlocationisinit = true;
                if(this.LastTWLocation.X == 0 && this.LastTWLocation.Y == 0)
                {
                    currentlocationisinit = false;
                }

                if (currentlocationisinit)
                {
                    // Clamping keeps the cursor inside the bar even when a drag runs past its
                    // ends. With left −110, a touch at X 55 gives 165 · 0.4545 = 75, so
                    // XPosTwTapped = −110 + 75 · 2.2 = 55.
                    if (dimmer > 100)
                    {
                        dimmer = 100;
                    }
                    if (dimmer < 0)
                    {
                        dimmer = 0;
                    }
                    XPosTwTapped = rectTWBorder.Left + dimmer * kinverse;
                }

                // On the first draw, the driver-derived valueTw overrides any touch position.
                // GetValueDimmer sets valueTw from the red share of red plus green.
                if (LoadDimmerOnStart)
                {
                    GetValueDimmer();
                    XPosTwTapped = rectTWBorder.Left + valueTw * kinverse;
                    LoadDimmerOnStart = false;
                }

                // The cursor always sits on the bar's vertical centre line.
                SKPoint puntoselezionato = new SKPoint(XPosTwTapped, rectTWBorder.Top + rectTWBorder.Height / 2);
                // Rounds half away from zero, so 74.5 becomes 75.
                float intensity = (float)Math.Round(GetIntensityfromcoordinate(puntoselezionato), 0, MidpointRounding.AwayFromZero);

                bool isdragging = true;
                if(this.cntrlDragging != CurrentControlManagement.Tw && this.cntrTapped != CurrentControlManagement.Tw)
                {
                    isdragging = false;
                }
                // valueTw follows the cursor only while the slider is tapped or dragged.
                if (isdragging)
                {
                    valueTw = intensity;
                }
                // The driver receives valueTw on every draw, whether or not it changed.
                CurrentDriver.lastvalueTwDimmer = this.valueTw;

                // Stores the raw canvas point. The RGB control stores its point through
                // getCenterPoint instead.
                CurrentDriver.LastpointTapped2 = puntoselezionato;


                SKPaint paintborder = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = BorderSliderTWColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };
                SKPaint paintcursor = new SKPaint()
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
                    using (SKPaint paint = new SKPaint())
                    {
                        paint.Shader = SKShader.CreateLinearGradient(
                            new SKPoint(rectBorder.Left, rectBorder.Top),
                            new SKPoint(rectBorder.Right, rectBorder.Top),
                            new SKColor[] { new SKColor(255, 255, 255, 0) },
                            null,
                            SKShaderTileMode.Repeat);
                        // The translucent border is stroked first; the same rounded rectangle is
                        // then filled with the shader paint.
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, paintborder);
                        canvas.DrawRoundRect(rectTWBorder, szradiusrounded, paint);
                    }
                }
                catch (Exception Exc)
                {
                }

                try
                {
                    // The cursor circle's radius is half the bar height, so it spans the bar's
                    // full height.
                    canvas.DrawCircle(puntoselezionato, CursorRadius, paintcursor);
                }
                catch (Exception Exc)
                {

                }
            }
            /// <summary>
            /// Ignored unless IsValidTW is set. It stores the touch point, schedules a redraw that
            /// moves the cursor, records tap or drag, and raises OnLocationChanged.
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
                catch (Exception Exc)
                {

                }
            }

           
            /// <summary>
            /// Returns −1 without touching valuedimmer when any channel is unknown. Otherwise
            /// brightness is (red + green) as a percentage of 255, rounded up and capped at 100.
            /// For example, red 51 and green 51 give 10200/255 = 40 with no remainder, so 40.
            /// </summary>
            public override float GetValueDimmer()
            {
                decimal a = -1;
                try
                {
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1
                            || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    a = (decimal)((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255);
                    decimal mod = (decimal)(CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 % 255;
                    if (mod > 0)
                    {
                        a = a + 1;
                    }
                    if (a > 100)
                    {
                        a = 100;
                    }
                    // Same switch-off rules as the RGB control: off always gives 0, and a saved
                    // pre-switch-off value is used once and then cleared.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        a = 0;
                    }
                    else if (a != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        a = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    valuedimmer = (float)a;
                    // The cursor position is red's share of red plus green. With 51 and 51 it is
                    // 50, the middle of the bar; a larger red share moves it toward the orange
                    // end.
                    valueTw = (CurrentDriver.RedValue * 100) / (CurrentDriver.RedValue + CurrentDriver.GreenValue);
                }
                catch (Exception Exc)
                {
                }
                return valuedimmer;
            }
            /// <summary>
            /// Linear map from canvas X to percentage: the bar's left edge gives 0 and its right
            /// edge gives 100. Points outside the bar give values below 0 or above 100, which
            /// DrawTWControl clamps.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint location)
            {
                try
                {
                    return ((location.X - rectTWBorder.Left) * kintensity);
                }
                catch (Exception Exc)
                {
                    return -1;
                }
            }

            /// <summary>
            /// A press inside the enlarged touch area selects the slider; otherwise a press in the
            /// ring goes to white. Once the slider is active, moves follow the finger anywhere
            /// without a position test, and the draw-time clamp keeps the cursor on the bar.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The slider area is tested before the ring, so a press where both overlap
                        // moves the slider.
                        if (rectTWExternal.Contains(location))
                        {
                            this.IsValidTW = true;
                            SetTWLocation(location, false);
                            return;
                        }
                        if (ElipseExtBorder.IsInEllipse(location))
                        {
                            if (!ElipseIntControl.IsInEllipse(location))
                            {
                                this.IsValidW = true;
                                SetWLocation(location, false);
                                return;
                            }
                        }
                        break;
                    case TouchActionType.Moved:
                        if (this.cntrlDragging == CurrentControlManagement.Tw || this.cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                            return;
                        }
                        else
                        {
                            if (ElipseExtBorder.IsInEllipse(location))
                            {
                                if (!ElipseIntControl.IsInEllipse(location))
                                {
                                    if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                                    {
                                        SetWLocation(location, true);
                                        return;
                                    }
                                }
                            }
                        }
                        break;
                    case TouchActionType.Released:
                        this.Isreleased = true;
                        // As in the RGB control, one notification is raised on release if anything
                        // was active, then the state is cleared.
                        if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                        {
                            base.OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                    default:
                        break;
                }
            }

        }
        private partial class WWControl : BaseControl
        {
            /// <summary>
            /// A second driver, kept alongside the base control's CurrentDriver.
            /// </summary>
            public LampDriverDetails CurrentDriverIndirect { get; set; }
            public int wwangle { get; set; }
            private bool IsValidIndirect = true;
            private bool IsValidDirect = true;

            /// <summary>
            /// Both flags start as true; nothing shown here changes them.
            /// </summary>
            public bool loaddimmerDirect = true;
            public bool loaddimmerIndirect = true;
            SKPoint LastwwDirectLocation;
            SKPoint LastwwInDirectLocation;
            public bool wwdirectinitialized;
            public bool wwindirectinitialized;

            public bool ischangedDirect;
            public bool ischangedIndirect;
            public float valuedimmerDirect;
            public float valueDimmerIndirect;

            public bool isDirectOn;
            public bool isIndirectOn;

            /// <summary>
            /// Passes fixed text and label divisors of 2 and 3 to the base constructor, and starts
            /// both channels uninitialized and off.
            /// </summary>
            public WWControl(float maxradius, SKPoint Center, float CircleDistance,
                SKCanvasView skview, float angleMax, SKColor arccolor, int angleww, LampDriverDetails curdriver) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver,2,3)
            {
                this.wwangle = angleww;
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
