/*
 * Draws two touch-driven lamp controls with SkiaSharp and turns touches into colour and dimmer
 * values on a LampDriverDetails. RGBWSlideControl pairs an elliptical colour palette, drawn from
 * an embedded bitmap, with a horizontal intensity bar. TWSlideControl lays out two horizontal
 * bars, one above and one below a centre point. Touches reach ManageEvents or the Set…Location
 * methods, which store the touched point, record which part is dragged or tapped, invalidate the
 * SKCanvasView and raise LocationChanged. The next paint pass in DrawControl turns the stored
 * points into cursor positions, a rounded 0–100 percentage and a palette colour, and writes them
 * back to the driver.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TouchTracking;
using SkiaSharp;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        private partial class RGBWSlideControl : BaseControl
        {
            /// <summary>
            /// The constructor divides CircleDistance by this value twice: once to shrink the
            /// palette ellipse radius and once to size the selector ring. With CircleDistance 40
            /// that gives a 10-unit shrink and a 20-unit-wide selector.
            /// </summary>
            private int RGBSelectorDivisor = 4;
            private SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 255);
            public SKColor currentcolor = new SKColor(255, 255, 255, 255);
            private float strokeWith = 2f;
            public float CursorRadius = 10f;
            /// <summary>
            /// InitBorder uses this margin to grow the touch rectangle beyond the bar. It is
            /// doubled to 200 units on each side, and it adds 200 percent of the bar height above
            /// and below.
            /// </summary>
            private int percincreaseareaandcursor = 100;
            
            private SKColor borderclr = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// Start colour of the bar gradient. Its alpha of 0 makes the left end of the bar fully
            /// transparent, fading to the opaque white of fillclr2 on the right.
            /// </summary>
            private SKColor fillclr1 = new SKColor(10,10,10,0);
            private SKColor fillclr2 = new SKColor(255, 255, 255, 255);

            /// <summary>
            /// InitBorder replaces these corner radii with half the bar height, so both ends of the
            /// bar come out as semicircles.
            /// </summary>
            private SKSize szradiusrounded = new SKSize(10, 10);

          
            /// <summary>
            /// Builds the palette ellipse, loads the palette bitmap and lays out the intensity bar.
            /// The order matters: InitRGBBitmap divides by rectRGBControl's size, and InitBorder
            /// reads CntrlHeight, and both are set in the try block first. rgbInitialized is
            /// cleared so that the first DrawRGBSelector call places the selector from the driver's
            /// stored colour.
            /// </summary>
            public RGBWSlideControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, float slideheight, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv)
                : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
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

                    // Example: maxradius 200 and CircleDistance 40 give rad 190. The rectangle
                    // then spans X from Center.X-150 to Center.X+150 and Y from Center.Y-190 to
                    // Center.Y+110, a 300 by 300 square lifted above the centre.
                    var rad = maxradius - CircleDistance / RGBSelectorDivisor;

                    var left = (float)Center.X - rad + CircleDistance;
                    var top = (float)Center.Y - rad;
                    var right = (float)Center.X + rad - CircleDistance;
                    var bottom = (float)Center.Y + rad - CircleDistance * 2;

                    this.rectRGBControl = new SKRect(left, top, right, bottom);

                    // The ellipse figure is created once. A later call just gives it the new
                    // rectangle, which IsInEllipse then uses for hit tests.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }
                    ElipseRGB.Rectangle = this.rectRGBControl;


                    // InitBorder reads this height, so it has to be set before InitBorder runs
                    // below.
                    this.CntrlHeight = slideheight;
                    
                }
                catch (Exception e)
                {
                   
                }

                // Both calls depend on rectRGBControl and CntrlHeight from the try block above.
                this.InitRGBBitmap();
                this.InitBorder();
                
                
                // Half the side of the square drawn around the selected palette point. It is set
                // after InitBorder and is not read by it.
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                rgbInitialized = false;
            }

          

            /// <summary>
            /// Decodes the palette image embedded in the assembly and works out how many bitmap
            /// pixels fall on each canvas unit. Example: a 600-pixel-wide image shown in a
            /// 300-unit-wide rectangle gives bmpOffsetX 2, so a touch 50 units right of the
            /// rectangle's left edge maps to pixel column 100. The factors are used in both
            /// directions: touch to pixel in SetRgbOffsetsAndRadius, and pixel to canvas in
            /// DrawRGBSelector.
            /// </summary>
            private void InitRGBBitmap()
            {
                try
                {
                    var assembly = this.GetType().GetTypeInfo().Assembly;

                    // The manifest resource name is built from the default namespace plus the
                    // folder path joined by dots. It must match exactly for
                    // GetManifestResourceStream to find the image.
                    string resourceID = "Draderex.Media.Pallette.png";


                    using (Stream stream = assembly.GetManifestResourceStream(resourceID))
                    {
                        using (var bitmapstr = new SKManagedStream(stream))
                        {
                            bmpRGBPallette = SKBitmap.Decode(bitmapstr);
                        }
                    }


                    bmpOffsetX = bmpRGBPallette.Width / this.rectRGBControl.Width;
                    bmpOffsetY = bmpRGBPallette.Height / this.rectRGBControl.Height;



                }
                catch (Exception exc)
                {
                 
                }
            }

            /// <summary>
            /// Places the intensity bar under the palette and derives its touch area and scale
            /// factors. Example: maxradius 200, CircleDistance 40 and CntrlHeight 30 give a bar 320
            /// wide from Center.Y+160 to Center.Y+190. rectExternal extends that by 200 units on
            /// each side and 60 up and down. The results are kintensity 0.3125, kinverse 3.2,
            /// CursorRadius 33 and corner radii 15.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    var top = (float)Center.Y + maxradius - CircleDistance;
                    var right = (float)Center.X + maxradius - CircleDistance;
                    var bottom = (float)Center.Y + maxradius - CircleDistance + CntrlHeight;
                    rectBorder = new SKRect(left, top, right, bottom);

                    var longitudeX = percincreaseareaandcursor * 2;
                    this.rectExternal = new SKRect(left - longitudeX, top - (longitudeX*this.rectBorder.Height/100), right + longitudeX, bottom + (longitudeX*this.rectBorder.Height/100));


                    // kintensity and kinverse are reciprocals. Converting a percentage to an X
                    // offset in DrawWSlideControl and back in GetIntensityfromcoordinate therefore
                    // returns the same percentage.
                    kintensity = (100f / this.rectBorder.Width);
                    kinverse = (this.rectBorder.Width / 100f);

                    // The cursor radius is 110 percent of the bar height, so the cursor circle is
                    // taller than the bar it sits on.
                    CursorRadius = this.rectBorder.Height + (10f * this.rectBorder.Height / 100);

                    this.szradiusrounded = new SKSize((this.rectBorder.Height / 2), (this.rectBorder.Height / 2));
                }
                catch (Exception exc)
                {
                    
                }

            }

            /// <summary>
            /// Paints one frame in this order: palette frame, palette bitmap, RGB selector, then
            /// intensity bar. DrawRGBSelector must run before the sampling at the end, because on
            /// the first frame it is what sets LastRGBLocationOffset from the driver's colour.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                canvas.DrawOval(this.rectRGBControl, this.OvalControlRGBFramePaint);
                canvas.DrawOval(rectRGBControl, this.OvalBorderStyleFramePaint);
                
                // The bitmap is stretched to fill the ellipse's bounding rectangle. The bmpOffsetX
                // and bmpOffsetY factors from InitRGBBitmap describe exactly this scaling.
                canvas.DrawBitmap(this.bmpRGBPallette, this.rectRGBControl);


                this.DrawRGBSelector(canvas);
               
                
                this.DrawWSlideControl(canvas);


                // The palette is sampled only when both bitmap coordinates are non-zero. A point
                // on the top row or left column of the bitmap therefore leaves currentcolor
                // unchanged.
                if ((this.LastRGBLocationOffset.X != 0) & (this.LastRGBLocationOffset.Y != 0))
                {
                    currentcolor = bmpRGBPallette.GetPixel(
                        (int)this.LastRGBLocationOffset.X,
                        (int)this.LastRGBLocationOffset.Y);

                    
                }


            }

            /// <summary>
            /// Draws the ring marking the chosen palette point and copies that point into the
            /// driver's LastpointTapped2. On the first call it instead derives the point from the
            /// driver's red, green and blue values, so the ring opens where the stored colour lies
            /// on the palette.
            /// </summary>
            private



                void DrawRGBSelector(SKCanvas canvas)
            {
                //RGB Pointer
                SKPaint cursor = new SKPaint();
                cursor.Style = SKPaintStyle.Fill;
                cursor.Color = new SKColor(255, 255, 255, 100);
                cursor.BlendMode = SKBlendMode.SrcOver;
                cursor.IsAntialias = true;


                // The ring is drawn with StrokeAndFill, giving a semi-opaque white disc with an
                // outline, followed by a second outline from OvalBorderStyleFramePaint.
                var cursorStrokeColor = new SKColor(255, 255, 255, 200);
                var cursorStrokePaint = new SKPaint
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = cursorStrokeColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };




                if (!this.rgbInitialized)
                {
                    //default position
                    this.LastRGBlocationNONoffset = this.getRelativePoint(this.CurrentDriver.LastpointTapped2);
                    currentcolor = new SKColor((byte)this.CurrentDriver.RedValue, (byte)this.CurrentDriver.GreenValue, (byte)this.CurrentDriver.BlueValue);
                    // GetPointFromColor returns bitmap pixel coordinates. currentcolor is then
                    // replaced by the palette's own pixel at that point, so it matches what the
                    // ring shows rather than the raw driver values.
                    SKPoint curloc = GetPointFromColor(bmpRGBPallette, currentcolor);
                    currentcolor = bmpRGBPallette.GetPixel((int)curloc.X, (int)curloc.Y);

                    // Converts from bitmap to canvas, then back again. With factors of 2, pixel
                    // (120, 80) becomes the rectangle's location plus (60, 40), and the offset
                    // recomputed below comes back to (120, 80).
                    var intX = curloc.X / bmpOffsetX;
                    var intY = curloc.Y / bmpOffsetY;
                    this.LastRGBlocationNONoffset = new SKPoint(intX + this.rectRGBControl.Location.X, intY + this.rectRGBControl.Location.Y);
                    var offset = rectRGBControl.Location;
                    this.LastRGBLocationOffset.X = (this.LastRGBlocationNONoffset.X - offset.X) * bmpOffsetX;
                    this.LastRGBLocationOffset.Y = (this.LastRGBlocationNONoffset.Y - offset.Y) * bmpOffsetY;


                    //Calculate white channel from ellipse; must stay inside
                    double curx;
                    // Example: a 300-wide ellipse gives 255/150 = 1.7 per unit, so a curx of 75
                    // gives 127.5, truncated to 127, and a whitechannel of 128. A curx of 0 gives
                    // 255. When the point is outside the ellipse, whitechannel is left unchanged.
                    if (ElipseRGB.IsInEllipse(this.LastRGBlocationNONoffset, out curx))
                    {
                        var decinvert = Convert.ToDouble(255) / (this.ElipseRGB.Rectangle.Width / (float)2) * curx;
                        this.whitechannel = 255 - (int)decinvert;
                    }
                    this.rgbInitialized = true;
                }

                // This runs on every frame, not only on touch, so the driver's stored point
                // follows the selector after each repaint.
                this.CurrentDriver.LastpointTapped2 = this.getCenterPoint(this.LastRGBlocationNONoffset);

                // Builds a square of side 2 * deviationSelector centred on the selected point.
                // With deviationSelector 10 the ring is 20 units across.
                var left = (float)this.LastRGBlocationNONoffset.X - deviationSelector;
                var top = (float)this.LastRGBlocationNONoffset.Y - deviationSelector;
                var right = (float)this.LastRGBlocationNONoffset.X + deviationSelector;
                var bottom = (float)this.LastRGBlocationNONoffset.Y + deviationSelector;
                var rectRGBSelector = new SKRect(left, top, right, bottom);


                canvas.DrawOval(rectRGBSelector, cursorStrokePaint);
                canvas.DrawOval(rectRGBSelector, this.OvalBorderStyleFramePaint);
                





            }




            /// <summary>
            /// Turns the last touch on the bar into a clamped cursor position and derives the
            /// dimmer percentage from that position. It stores the percentage and point on the
            /// driver, then draws the bar, the cursor and the percentage text.
            /// </summary>
            public virtual void DrawWSlideControl(SKCanvas canvas)
            {

                float myIntensity = 0f;

                // A location of (0, 0) means no touch yet; XPosTapped then keeps its previous
                // value instead of being recomputed. The flag below is true when a touch exists,
                // despite its name.
                myIntensity = GetIntensityfromcoordinate(LastWLocation);

                var bLastLocationIsemptyZero = true;
                if (this.LastWLocation.X == 0 && this.LastWLocation.Y == 0)
                {
                    bLastLocationIsemptyZero = false;
                }



                if (bLastLocationIsemptyZero)
                {
                    // Clamping keeps the cursor on the bar even when the touch was inside
                    // rectExternal but outside rectBorder. With a 320-wide bar, a touch 400 units
                    // right of Left gives 125, which is clamped to 100, so the cursor lands at
                    // Right.
                    if (myIntensity > 100)
                    {
                        myIntensity = 100;
                    }
                    if (myIntensity < 0)
                    {
                        myIntensity = 0;
                    }

                    //aquì va il setting dell'ultimo pointtapped relativo
                    XPosTapped = rectBorder.Left + (myIntensity * kinverse);

                }

                // Runs once. On the first draw the cursor position comes from the driver through
                // GetValueDimmer, overriding any touch, and a result of -1 puts the cursor at the
                // left end. The flag is then cleared so later frames follow touches.
                if (this.LoadDimmerOnStart)
                {
                    var dimmer = this.GetValueDimmer();
                    if (dimmer > -1)
                    {
                        XPosTapped = rectBorder.Left + (dimmer * kinverse);
                    }
                    else
                    {
                        XPosTapped = rectBorder.Left;
                    }
                    this.LoadDimmerOnStart = false;
                }

                //valore assoluto intensity
                var LastPointTapped = new SKPoint((float)XPosTapped, (float)(rectBorder.Top + (rectBorder.Height / 2)));


                // The percentage is recomputed from the cursor X, not the raw touch, so it already
                // lies within 0–100. It is then rounded half away from zero: with kintensity
                // 0.3125, a cursor 161.6 units in gives 50.5, which becomes 51.
                var value = (float)Math.Round(GetIntensityfromcoordinate(LastPointTapped), 0, MidpointRounding.AwayFromZero);
                valuedimmer = value;
                // valuedimmer and the cursor point are written to the driver on every frame, so
                // anything reading the driver after a repaint sees the value shown on screen.
                this.CurrentDriver.lastvaluedimmer = this.valuedimmer;
                this.CurrentDriver.LastpointTapped1 = LastPointTapped;


                SKPaint borrdercls = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith
                }; 
                SKPaint pntpointer = new SKPaint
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
                    // The outline is drawn first, then the gradient fill over the same rounded
                    // rectangle. The fill runs from transparent dark on the left to white on the
                    // right.
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, borrdercls);

                    using (SKPaint paintGradient = new SKPaint())
                    {
                        // The gradient spans exactly the bar width, so the Repeat tiling never
                        // shows inside the bar.
                        paintGradient.Shader = SKShader.CreateLinearGradient(
                                                                            new SKPoint(rectBorder.Left, rectBorder.Top),
                                                                            new SKPoint(rectBorder.Right, rectBorder.Top),
                                                                            new SKColor[] { fillclr1, fillclr2 },
                                                                            new float[] { 0, 1 },
                                                                            SKShaderTileMode.Repeat);

                        canvas.DrawRoundRect(rectBorder, szradiusrounded, paintGradient);

                    }
                    
                }
                catch (Exception exc)
                {
                    
                }

                try
                {
                    // The cursor is centred vertically on the bar at XPosTapped, with the radius
                    // set in InitBorder.
                    canvas.DrawCircle(LastPointTapped, CursorRadius, pntpointer);   //draw cursor
                }
                catch (Exception exc)
                {
                    
                }


                var clrtxt = new SKColor(255, 255, 255, 255);
                // Text sizes scale with maxradius. For example, a divisor of 8 at maxradius 200
                // gives 25-unit text.
                var textScale = maxradius / TextScaleDivisor;
                var lblsscale = maxradius / LabelsScaleDivisor;

                

                using (SKPaint paintText = new SKPaint())
                {
                    paintText.Style = SKPaintStyle.Fill;
                    paintText.Color = clrtxt;
                    paintText.BlendMode = SKBlendMode.SrcOver;
                    paintText.IsAntialias = true;
                    paintText.Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold);
                    paintText.TextSize = textScale;
                    paintText.TextAlign = SKTextAlign.Center;
                    paintText.IsVerticalText = false;
                    paintText.TextScaleX = 1.0f;
                    paintText.TextSkewX = 0.0f;

                    SKPaint paintLbl = new SKPaint();
                    paintLbl.Style = SKPaintStyle.Fill;
                    paintLbl.Color = clrtxt;
                    paintLbl.BlendMode = SKBlendMode.SrcOver;
                    paintLbl.IsAntialias = true;
                    paintLbl.Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold);
                    paintLbl.TextSize = lblsscale;
                    paintLbl.TextAlign = SKTextAlign.Center;
                    paintLbl.IsVerticalText = false;
                    paintLbl.TextScaleX = 1.0f;
                    paintLbl.TextSkewX = 0.0f;


                    var value_str = valuedimmer.ToString() + "%";

                    // The percentage baseline sits CircleDistance below the bar's bottom edge,
                    // since the bar ends at Center.Y + maxradius - CircleDistance + CntrlHeight.
                    // The label sits a further CntrlHeight + 10 lower.
                    var yCornerText = this.Center.Y + this.maxradius + this.CntrlHeight;

                    canvas.DrawText(value_str, this.Center.X, yCornerText, paintText);
                    canvas.DrawText(AppResources.txtIntensity, this.Center.X, yCornerText + this.CntrlHeight + 10, paintLbl);
                }

            }

            /// <summary>
            /// Converts an X coordinate into a percentage of the bar width, measured from
            /// rectBorder.Left; Y is ignored. There is no clamping: X left of the bar gives a
            /// negative value and X right of it gives more than 100, so callers clamp. Example:
            /// with a 320-wide bar, X = Left + 80 gives 25.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    return (LastWLocation.X - rectBorder.Left) * kintensity;
                }
                catch (Exception exc)
                {
                    return -1;
                }
            }




            /// <summary>
            /// Finds the palette pixel whose hue and saturation are closest to the given colour by
            /// scanning every pixel, column by column, with one GetPixel call per pixel. Pure black
            /// pixels are skipped and brightness is not compared, so colours that differ only in
            /// brightness land on the same point. Ties keep the earliest pixel, because only a
            /// strictly smaller score replaces the best. If no pixel scores under 100, the bitmap
            /// centre is returned.
            /// </summary>
            SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                SKPoint p = new SKPoint(bmp.Width / 2, bmp.Height / 2);
                try
                {
                    float _tolerance = 100f;
                    for (int x = 0; x < bmp.Width; x++)
                    {
                        for (int y = 0; y < bmp.Height; y++)
                        {
                            var pixel = bmp.GetPixel(x, y);
                            if (pixel.Red > 0 | pixel.Green > 0 | pixel.Blue > 0)
                            {
                                float pHue, pSat, pVal, cHue, cSat, cVal;
                                pixel.ToHsv(out pHue, out pSat, out pVal);
                                color.ToHsv(out cHue, out cSat, out cVal);
                                // The score adds the hue difference (SkiaSharp gives hue in
                                // degrees, 0–360) and the saturation difference (0–100). For
                                // example, hue 30 against 40 with saturation 80 against 70 scores
                                // 20.
                                var h = Math.Abs(pHue - cHue);
                                h = h + Math.Abs(pSat - cSat);
                                if (h < _tolerance)
                                {
                                    _tolerance = h;
                                    p = new SKPoint(x, y);
                                }
                            }
                        }
                    }
                }
                catch (Exception exc)
                {
                    
                }
                return p;
            }


            //Manage events
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                double currentradius;
                switch (args.Type)
                {
                    //Is necessary validate if the tap is inside Bg, Rgb alsoo Slideres
                    //if falses, you must return..
                    case TouchActionType.Pressed:

                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            this.SetRgbOffsetsAndRadius(location, ref currentradius, false);
                        }
                        else
                        {
                            // A press outside both the ellipse and rectExternal changes nothing,
                            // and the moves that follow are ignored as well. IsValidW is set here
                            // so that SetWLocation accepts the touch.
                            if (rectExternal.Contains(location))
                            {
                                this.IsValidW = true;
                                this.SetWLocation(location, false);
                            }
                        }
                        break;

                    case TouchActionType.Moved:



                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            if ((this.cntrlDragging == CurrentControlManagement.Rgb) | (this.cntrTapped == CurrentControlManagement.Rgb))
                            {
                                this.SetRgbOffsetsAndRadius(location, ref currentradius, true);

                            }
                        }
                        else
                        {
                            //Is to slide areas

                            if ((this.cntrlDragging == CurrentControlManagement.White) | (this.cntrTapped == CurrentControlManagement.White))
                            {
                                this.SetWLocation(location, true);
                            }
                        }


                        break;
                    case TouchActionType.Released:
                       this.Isreleased = true;
                        // The event is raised with null arguments, like the calls in
                        // SetRgbOffsetsAndRadius and SetWLocation.
                        if (this.cntrlDragging != CurrentControlManagement.Nothing | this.cntrTapped != CurrentControlManagement.Nothing)
                        {
                            this.OnLocationChanged(this, null);
                        }

                        // Clearing both states ends the gesture, so a Moved event that arrives
                        // without a new Pressed is ignored by the checks above.
                        this.cntrlDragging = CurrentControlManagement.Nothing;
                        this.cntrTapped = CurrentControlManagement.Nothing;

                        break;

                }
            }

           

            /// <summary>
            /// Records the touched palette point in canvas and bitmap coordinates, recomputes
            /// whitechannel from currentradius, marks RGB as dragged or tapped and raises
            /// LocationChanged. The repaint requested here is what samples currentcolor at the new
            /// bitmap point in DrawControl. Example: a touch 50 right of and 30 below
            /// rectRGBControl's corner, with factors of 2, gives a bitmap offset of (100, 60).
            /// </summary>
            private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    //Offset of location
                    SKPoint offset = rectRGBControl.Location;
                    this.LastRGBlocationNONoffset = location;
                    this.LastRGBLocationOffset.X = (this.LastRGBlocationNONoffset.X - offset.X) * bmpOffsetX;
                    this.LastRGBLocationOffset.Y = (this.LastRGBlocationNONoffset.Y - offset.Y) * bmpOffsetY;

                    this.canvasView.InvalidateSurface();



                    //Calculate white channel of rgbw from ellipse; must stay inside
                    
                    var decinvert = Convert.ToDouble(255) / (this.ElipseRGB.Rectangle.Width / (float)2) * currentradius;
                    // This uses the same formula as DrawRGBSelector: 255 at a currentradius of 0,
                    // falling to 0 at half the ellipse width.
                    this.whitechannel = 255 - (int)decinvert;
                    

                    // One of the two states ends up holding Rgb, so the Moved branch in
                    // ManageEvents keeps routing to the palette whether the gesture began as a tap
                    // or a drag.
                    if (isdragging)
                    {
                        this.cntrlDragging = CurrentControlManagement.Rgb;
                        this.cntrTapped = CurrentControlManagement.Nothing;
                    }
                    else
                    {
                        this.cntrlDragging = CurrentControlManagement.Nothing;
                        this.cntrTapped = CurrentControlManagement.Rgb;
                    }


                    this.OnLocationChanged(this, null);
                }
                catch (Exception exc)
                {
                }
            }



            /// <summary>
            /// Converts the driver's stored channel values into a 0–100 dimmer percentage, based on
            /// the brightest of red, green and blue. It returns -1 when any of the four channels is
            /// -1. Every call that passes that check also overwrites currentcolor with the driver's
            /// red, green and blue.
            /// </summary>
            public override float GetValueDimmer()
            {
                float vdim = -1;
                try
                {
                
                    if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 || CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }

                    if (CurrentDriver.RedValue > vdim)
                    {
                        vdim = CurrentDriver.RedValue;
                    }


                    if (CurrentDriver.GreenValue > vdim)
                    {
                        vdim = CurrentDriver.GreenValue;
                    }


                    if (CurrentDriver.BlueValue > vdim)
                    {
                        vdim = CurrentDriver.BlueValue;
                    }
                    // The percentage is rounded up: the remainder test adds 1 whenever max·100 is
                    // not a multiple of 255, so a channel maximum of 128 gives 12800/255 ≈ 50.2,
                    // floored to 50, then 51. A maximum of 255 gives exactly 100 with no bump.
                    decimal remainder = ((decimal)vdim * 100) % 255;

                    vdim = (float)Math.Floor((vdim * 100) / 255);
                    if (remainder > 0)
                    {
                        vdim++;
                    }


                    // The cap covers channel values above 255. For example, 256 gives 101 after
                    // the round-up, and the cap brings it back to 100.
                    if (vdim > 100)
                    {
                        vdim = 100;
                    }

                    // The result is zero only when red, green and blue are all 0; the white
                    // channel then sets the level, so a WhiteValue of 255 gives 100.
                    if (vdim == 0)
                    {
                        vdim = (CurrentDriver.WhiteValue * 100) / 255; ;
                    }

                    // A switched-off driver always reports 0. Otherwise a non-zero level is
                    // replaced once by DimmerValueBeforeSwitchOff. That value is then reset to -1,
                    // so later calls go back to using the channels.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        vdim = 0;
                    }
                    else if (vdim != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        vdim = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    this.currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);



                }
                catch (Exception exc)
                {
                    
                }

                return vdim;
            }
            
        }


        private partial class TWSlideControl : ICUstomControl
        {
            //General Properties


            public SKCanvasView canvasView;
            /// <summary>
            /// SetWLocation and SetTWLocation put their own control into one of this pair and
            /// Nothing into the other. DrawControl checks the pair to decide whether the white bar
            /// is active.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;

            public SKPoint Center;
            /// <summary>
            /// rectBorder is the white intensity bar below Center, and rectExternal is its enlarged
            /// touch area.
            /// </summary>
            public SKRect rectBorder;
            public SKRect rectExternal;



            /// <summary>
            /// The TW bar above Center and its enlarged touch area, both built by InitTWBorder.
            /// </summary>
            public SKRect rectTWBorder;
            public SKRect rectTWExternal;

            //White Specific
            private float CircleDistance;
            private float CntrlHeight;
            public SKPoint LastWLocation;
            public float valuedimmer;

            /// <summary>
            /// Percent-per-unit and units-per-percent factors, taken from rectBorder's width alone.
            /// The TW bar spans the same X range, so the same factors fit it too.
            /// </summary>
            private float kintensity;
            private float kinverse;

            /// <summary>
            /// Cursor X positions on the white bar and on the TW bar, set in DrawControl.
            /// </summary>
            public float XPosWTapped;
            public float XPosTwTapped;


            public float maxradius;


            //TW specific
            public float valueTw;
            public SKPoint LastTWLocation;
            public bool twInitialized;


            public int TextScaleDivisor { get; set; }

            public int LabelsScaleDivisor { get; set; }

            //color properties
            private SKColor borderclr = new SKColor(255, 255, 255, 255);
            private SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            private SKColor fillclr2 = new SKColor(255, 255, 255, 255);
            private SKColor cursorclr = new SKColor(255, 255, 255, 100);

            private SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            private SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            private SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);

            /// <summary>
            /// Read by DrawControl: the first draw takes the cursor positions from the driver and
            /// then clears this flag.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            private float strokeWith = 2f;


            

            public float CursorRadius = 10f;

            /// <summary>
            /// When IsValidW or IsValidTW is false, SetWLocation or SetTWLocation drops the touch
            /// with no repaint and no event.
            /// </summary>
            public bool IsValidW = true;
            private bool IsValidTW = true;
            private int percincreaseareaandcursor = 100;
           




            //radii of wslidecontrol
            private SKSize szradiusrounded = new SKSize(10, 10);

            /// <summary>
            /// Stores the geometry and the driver, then lays out both bars. Center, maxradius,
            /// CircleDistance and CntrlHeight must be set before InitBorder and InitTWBorder run,
            /// because both read them. The text divisors default to 8 and 10, so with radiusMax 200
            /// the text is 25 units high and the labels 20.
            /// </summary>
            public TWSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
            {
                Id = Guid.NewGuid();

                this.Center = center;
                this.maxradius = radiusMax;
                this.CircleDistance = Distancebetweencircle;
                this.canvasView = skview;

                this.CurrentDriver = curdriver;
                this.IsLampOn = false;


                this.CircleDistance = Distancebetweencircle;
                this.CntrlHeight = cntrlheight;

            
                InitBorder();
                this.InitTWBorder();



                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;



                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }


            /// <summary>
            /// The TW bar spans the same X range as the white bar but starts maxradius/2 above
            /// Center; maxradius 200 and CntrlHeight 30 put it from Center.Y-100 to Center.Y-70.
            /// Its touch area extends 200 units on each side and twice the bar height up and down.
            /// Unlike InitBorder, it sets no scale factors or cursor size.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                    rectTWBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    var top = (float)Center.Y - (maxradius / 2);
                    var right = (float)Center.X + maxradius - CircleDistance;
                    var bottom = (float)Center.Y - (maxradius / 2) + CntrlHeight;
                    rectTWBorder = new SKRect(left, top, right, bottom);

                    //External

                    var longitudeX = percincreaseareaandcursor * 2;
                    this.rectTWExternal = new SKRect(left - longitudeX, top - (longitudeX * this.rectTWBorder.Height / 100), right + longitudeX, bottom + (longitudeX * this.rectTWBorder.Height / 100));
                }
                catch (Exception exc)
                {
                    
                }

            }




            /// <summary>
            /// The white bar mirrors the TW bar below Center, running down from Center.Y +
            /// maxradius/2 by CntrlHeight. With maxradius 200, CircleDistance 40 and CntrlHeight 30
            /// it is 320 wide, from Center.Y+100 to Center.Y+130. That gives kintensity 0.3125,
            /// kinverse 3.2, CursorRadius 33 and corner radii 15.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();
                    var left = (float)Center.X - maxradius + CircleDistance;
                    var top = (float)Center.Y + (maxradius / 2);
                    var right = (float)Center.X + maxradius - CircleDistance;
                    var bottom = (float)Center.Y + (maxradius / 2) + CntrlHeight;
                    rectBorder = new SKRect(left, top, right, bottom);

                    //External

                    var longitudeX = percincreaseareaandcursor * 2;
                    this.rectExternal = new SKRect(left - longitudeX, top - (longitudeX * this.rectBorder.Height / 100), right + longitudeX, bottom + (longitudeX * this.rectBorder.Height / 100));



                    kintensity = (100f / this.rectBorder.Width);
                    kinverse = (this.rectBorder.Width / 100f);

                    CursorRadius = this.rectBorder.Height + (10f * this.rectBorder.Height / 100);

                    this.szradiusrounded = new SKSize((this.rectBorder.Height / 2), (this.rectBorder.Height / 2));
                }
                catch (Exception exc)
                {
                 
                }

            }









            /// <summary>
            /// Stores the touch for the white bar, requests a repaint and raises LocationChanged;
            /// DrawControl then turns LastWLocation into the cursor and the percentage. isdragging
            /// decides whether the bar is recorded as dragged or tapped, and DrawControl treats
            /// either as active.
            /// </summary>
            public void SetWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    
                    if (this.IsValidW)
                    {
                        LastWLocation = location;
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            this.cntrlDragging = CurrentControlManagement.White;
                            this.cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            this.cntrlDragging = CurrentControlManagement.Nothing;
                            this.cntrTapped = CurrentControlManagement.White;
                        }
                        this.OnLocationChanged(this, null);
                    }
                }
                catch (Exception exc)
                {
                 
                }
            }

            /// <summary>
            /// Follows the same steps for the TW bar: it stores LastTWLocation and marks Tw as
            /// dragged or tapped.
            /// </summary>
            private void SetTWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (this.IsValidTW)
                    {
                        LastTWLocation = location;
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            this.cntrlDragging = CurrentControlManagement.Tw;
                            this.cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            this.cntrlDragging = CurrentControlManagement.Nothing;
                            this.cntrTapped = CurrentControlManagement.Tw;
                        }
                        this.OnLocationChanged(this, null);
                        
                    }


                   
                }
                catch (Exception exc)
                {
                    
                }
            }


            /// <summary>
            /// isChanged is set only when a handler is attached, so with no subscribers a change
            /// leaves the flag untouched. The sender and arguments passed in are not forwarded:
            /// handlers receive this control and null.
            /// </summary>
            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                try
                {
                    if (LocationChanged != null)
                    {
                        this.isChanged = true;
                        LocationChanged(this, null);
                    }
                }
                catch (Exception exc)
                {
                    
                }

            }


            /// <summary>
            /// Clamps the last white-bar touch to 0–100, places the cursor, then paints the bar in
            /// rectBorder, the cursor and the text. The first draw instead places the white cursor
            /// from GetValueDimmer and the TW cursor from valueTw, but only when GetValueDimmer
            /// returns more than -1.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {
                float myIntensity = 0f;



                myIntensity = GetIntensityfromcoordinate(LastWLocation);

                var bLastLocationIsemptyZero = true;
                if (this.LastWLocation.X == 0 && this.LastWLocation.Y == 0)
                {
                    bLastLocationIsemptyZero = false;
                }
                if (bLastLocationIsemptyZero)
                {
                    if (myIntensity > 100)
                    {
                        myIntensity = 100;
                    }
                    if (myIntensity < 0)
                    {
                        myIntensity = 0;
                    }

                    //aquì va il setting dell'ultimo pointtapped relativo
                    XPosWTapped = rectTWBorder.Left + (myIntensity * kinverse);
                }



                if (this.LoadDimmerOnStart)
                {
                    var dimmer = this.GetValueDimmer();
                    if (dimmer > -1)
                    {
                        XPosWTapped = rectBorder.Left + (dimmer * kinverse);
                        this.XPosTwTapped = rectTWBorder.Left + (this.valueTw * kinverse);
                    }
                    
                    this.LoadDimmerOnStart = false;
                }



                // The cursor is centred vertically on rectBorder at XPosWTapped.
                var LastPointTapped = new SKPoint((float)XPosWTapped, (float)(rectBorder.Top + (rectBorder.Height / 2))); ;

                //handler intensity management
                var value = (float)Math.Round(GetIntensityfromcoordinate(LastPointTapped), 0, MidpointRounding.AwayFromZero);
                // valuedimmer follows the cursor only while the white bar is being dragged or
                // tapped, and valuedimmer is written to the driver below.
                var bisslidding = true;
                if (this.cntrlDragging != CurrentControlManagement.White && this.cntrTapped != CurrentControlManagement.White)
                {
                    
                    bisslidding = false;
                }
                if (bisslidding)
                {
                    valuedimmer = value;
                }
                
                this.CurrentDriver.lastvaluedimmer = this.valuedimmer;
                this.CurrentDriver.LastpointTapped1 = LastPointTapped;

                SKPaint borrdercls = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith
                }; 
                SKPaint pntpointer = new SKPaint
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
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, borrdercls);

                    using (SKPaint paintGradient = new SKPaint())
                    {
                        paintGradient.Shader = SKShader.CreateLinearGradient(
                                                                            new SKPoint(rectBorder.Left, rectBorder.Top),
                                                                            new SKPoint(rectBorder.Right, rectBorder.Top),
                                                                            new SKColor[] { fillclr1, fillclr2 },
                                                                            new float[] { 0, 1 },
                                                                            SKShaderTileMode.Repeat);

                        canvas.DrawRoundRect(rectBorder, szradiusrounded, paintGradient);

                    }
                }
                catch (Exception exc)
                {
                    
                }

                try
                {
                    canvas.DrawCircle(LastPointTapped, CursorRadius, pntpointer);   //draw cursor
                }
                catch (Exception exc)
                {
                    
                }


            

                var clrtxt = new SKColor(255, 255, 255, 255);

                // With the default divisors 8 and 10 and a maxradius of 200, this gives 25-unit
                // text and 20-unit labels.
                var textScale = maxradius / TextScaleDivisor;
                var lblsscale = maxradius / LabelsScaleDivisor;


                using (SKPaint paintText = new SKPaint())
                {
                    paintText.Style = SKPaintStyle.Fill;
                    paintText.Color = clrtxt;
                    paintText.BlendMode = SKBlendMode.SrcOver;
                    paintText.IsAntialias = true;
                    paintText.Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold);
                    paintText.TextSize = textScale;
                    paintText.TextAlign = SKTextAlign.Center;
                    paintText.IsVerticalText = false;
                    paintText.TextScaleX = 1.0f;
                    paintText.TextSkewX = 0.0f;

                    SKPaint paintLbl = new SKPaint();
                    paintLbl.Style = SKPaintStyle.Fill;
                    paintLbl.Color = clrtxt;
                    paintLbl.BlendMode = SKBlendMode.SrcOver;
                    paintLbl.IsAntialias = true;
                    paintLbl.Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold);
                    paintLbl.TextSize = lblsscale;
                    paintLbl.TextAlign = SKTextAlign.Center;
                    paintLbl.IsVerticalText = false;
                    paintLbl.TextScaleX = 1.0f;
                    paintLbl.TextSkewX = 0.0f;


                    // Shows value, the percentage under the cursor in this frame. This can differ
                    // from valuedimmer when the white bar is not being touched.
                    var value_str = value.ToString() + "%";

                    // The baseline sits two bar heights below the bar's bottom edge at Center.Y +
                    // maxradius/2 + CntrlHeight. With CntrlHeight 30 it is 60 units under the bar,
                    // and the label is a further 40 lower.
                    var yCornerText = this.Center.Y + (this.maxradius / 2) + (this.CntrlHeight * 3);

                    canvas.DrawText(value_str, this.Center.X, yCornerText, paintText);
                    canvas.DrawText(AppResources.txtIntensity, this.Center.X, yCornerText + this.CntrlHeight + 10, paintLbl);
                }

            }

        }


    }
}
