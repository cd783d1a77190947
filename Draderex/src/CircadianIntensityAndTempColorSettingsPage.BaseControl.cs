/*
 * Draws and drives a round dimmer dial on an SkiaSharp canvas and keeps the chosen level in the
 * lamp driver. The constructor computes four concentric rectangles and the arc rectangle from the
 * centre, outer radius and ring width. Touch input goes through ManageEvents to SetWLocation,
 * which stores the last touch point, requests a redraw and raises LocationChanged. Each
 * DrawControl call turns that point into a clockwise angle from the top and then into a 0–100
 * percentage. It writes the result to CurrentDriver and paints the arc, the knob, the outlines and
 * the text. RGBControl derives from BaseControl and only changes the reported control type.
 */
using System;
using Xamarin.Forms;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using System.Runtime.InteropServices;

using TouchTracking;

using System.Xml.Serialization;

using Rg.Plugins.Popup.Services;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Circular intensity control whose state moves from touches to LastWLocation, then from
        /// the next draw to angletapped, valuedimmer and CurrentDriver.
        /// </summary>
        private class BaseControl : ICUstomControl
        {
            public Guid Id { get; set; }
            /// <summary>
            /// Dial centre in canvas coordinates; every rectangle, angle and normalised point is
            /// computed from it.
            /// </summary>
            public SKPoint Center;
            public EllipseDrawingFigure ElipseExtBorder;
            public EllipseDrawingFigure ElipseExtControl;
            public EllipseDrawingFigure ElipseIntControl;
            public EllipseDrawingFigure ElipseNewBorder;
            /// <summary>
            /// Ring width: the internal control ellipse is inset by this amount from the outer
            /// radius, and the frame strokes of both borders are a sixth of it.
            /// </summary>
            public float CircleDistance;
            public float maxradius;
            /// <summary>
            /// Size in degrees of the sector left out of the dial, just counterclockwise of the
            /// top; the usable sweep is 360 - maxangle, e.g. 40 gives 320 degrees.
            /// </summary>
            public float maxangle;

            /// <summary>
            /// Colour of the excluded sector; its alpha is 0, so by default that sector is painted
            /// fully transparent.
            /// </summary>
            public SKColor maxareacolor = new SKColor(255, 255, 255, 0);
            public SKColor arccolor;

            public SKRect rectBorder;

            private SKPaint OvalBorderStyleFillPaint;
            public SKPaint OvalBorderStyleFramePaint;

            private SKColor OvalBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            private SKColor OvalBorderStyleFrameColor = new SKColor(255, 255, 255, 255);

            public SKRect rectNewBorder;
            private SKPaint OvalNewBorderStyleFillPaint;
            public SKPaint OvalNewBorderStyleFramePaint;

            private SKColor OvalNewBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            private SKColor OvalNewBorderStyleFrameColor = new SKColor(255, 255, 255, 255);

            public SKRect rectExternalControl;
            private SKPaint OvalControlExtStyleFillPaint;
            private SKPaint OvalControlExtStyleFramePaint;

            private SKColor OvalControlExtStyleFillColor = new SKColor(230, 230, 230, 0);
            private SKColor OvalControlExtStyleFrameColor = new SKColor(255, 255, 255, 0);

            public SKRect rectInternalControl;
            private SKPaint OvalControlInternStyleFillPaint;
            private SKPaint OvalControlInternStyleFramePaint;

            private SKColor OvalControlInternStyleFillColor = new SKColor(230, 230, 230, 0);
            private SKColor OvalControlInternStyleFrameColor = new SKColor(255, 255, 255, 0);

            /// <summary>
            /// Clockwise angle in degrees from the top of the dial to the current level, kept
            /// between 0 and 360 - maxangle.
            /// </summary>
            public float angletapped;

            public SKCanvasView canvasView = null;

            /// <summary>
            /// Percentage shown in the centre and copied to CurrentDriver.lastvaluedimmer on every
            /// draw.
            /// </summary>
            public float valuedimmer;
            /// <summary>
            /// Last accepted touch point in canvas coordinates; (0,0) is read by DrawControl as "no
            /// touch yet".
            /// </summary>
            public SKPoint LastWLocation;
            /// <summary>
            /// cntrlDragging is White while a move is being tracked and cntrTapped is White after a
            /// press; SetWLocation keeps at most one of them White, and Released clears both.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;

            /// <summary>
            /// Set to false when a drag snaps at 0% or 100%, so later moves are ignored until the
            /// next press sets it back to true.
            /// </summary>
            public bool IsValidW = true;

            /// <summary>
            /// Rectangle whose border runs through the middle of the band between the external and
            /// internal control ellipses, so a stroke of strokeangleWidth fills that band exactly.
            /// </summary>
            public SKRect rectArc;
            public float strokeangleWidth;
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }

            public bool Isreleased { get; set; }
            public int whitechannel { get; set; }

            public bool IsLampOn { get; set; }
            public bool IsChangeState { get;set; }
            public virtual bool isChanged { get; set; }

            public LampDriverDetails CurrentDriver { get; set; }


            public event EventHandler LocationChanged;


            /// <summary>
            /// Stores the geometry before the Init calls because each of them reads Center,
            /// maxradius and CircleDistance. InitArc must run after InitExtRect and InitIntRect
            /// because it reads their rectangles.
            /// </summary>
            public BaseControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float angleMax, SKColor colorarc, LampDriverDetails curdriver, int txtScaleDivisor = 2, int lblscaledivisor = 3)
            {
                this.Id = Guid.NewGuid();
                this.Center = center;
                this.maxradius = radiusMax;
                this.maxangle = angleMax;
                this.CircleDistance = Distancebetweencircle;
                this.canvasView = skview;
                this.arccolor = colorarc;
                this.CurrentDriver = curdriver;
                this.IsLampOn = false;
                this.InitBorder();
                this.InitNewBorder();
                this.InitExtRect();
                this.InitIntRect();
                this.InitArc();
                this.cntrlDragging = CurrentControlManagement.Nothing;
                this.cntrTapped = CurrentControlManagement.Nothing;
                this.TextScaleDivisor = txtScaleDivisor;
                this.LabelsScaleDivisor = lblscaledivisor;
            }


            /// <summary>
            /// Makes the first DrawControl load the level from the driver instead of from a touch;
            /// it is cleared after that first draw.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            public void InitBorder()
            {
                try
                {
                    // The fill paint is built here, but DrawOutlineControl only strokes rectBorder
                    // with the frame paint.
                    OvalBorderStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = this.OvalBorderStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = this.OvalBorderStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = CircleDistance / 6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    float sxc, syc, exc, eyc;

                    #region Set rectangular coordinate values
                    // Outer border square: the full maxradius around Center, e.g. centre (200,200)
                    // and radius 100 give (100,100)-(300,300).
                    sxc = (float)(Center.X - maxradius);
                    syc = (float)(Center.Y - maxradius);
                    exc = (float)(Center.X + maxradius);
                    eyc = (float)(Center.Y + maxradius);

                    this.rectBorder = new SKRect(sxc, syc, exc, eyc);
                    // The figure object is reused if it already exists, so calling this again only
                    // moves its rectangle.
                    if (ElipseExtBorder == null)
                    {
                        ElipseExtBorder = new EllipseDrawingFigure();
                    }
                    ElipseExtBorder.Rectangle = rectBorder;
                    #endregion
                }
                catch (Exception)
                {

                }
            }


            public void InitNewBorder()
            {
                try
                {
                    OvalNewBorderStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = this.OvalNewBorderStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalNewBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = this.OvalNewBorderStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = CircleDistance / 6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    float sxc, syc, exc, eyc;

                    #region Set rectangular coordinate values
                    // Innermost ellipse, radius maxradius - CircleDistance - 15, e.g. 100 - 30 -
                    // 15 = 55. ManageEvents ignores touches inside it, so only the ring around the
                    // text reacts.
                    sxc = (float)(Center.X - maxradius + CircleDistance + 15);
                    syc = (float)(Center.Y - maxradius + CircleDistance + 15);
                    exc = (float)(Center.X + maxradius - CircleDistance - 15);
                    eyc = (float)(Center.Y + maxradius - CircleDistance - 15);

                    this.rectNewBorder = new SKRect(sxc, syc, exc, eyc);
                    if (ElipseNewBorder == null)
                    {
                        ElipseNewBorder = new EllipseDrawingFigure();
                    }
                    ElipseNewBorder.Rectangle = rectNewBorder;
                    #endregion
                }
                catch (Exception)
                {

                }
            }


            public void InitExtRect()
            {
                try
                {
                    OvalControlExtStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = this.OvalControlExtStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalControlExtStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = this.OvalControlExtStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    float sxc, syc, exc, eyc;

                    #region Set rectangular coordinate values
                    // External control ellipse, radius maxradius - 15, e.g. 85 for maxradius 100;
                    // it is the outer edge of the coloured arc band.
                    sxc = (float)(Center.X - maxradius + 15);
                    syc = (float)(Center.Y - maxradius + 15);
                    exc = (float)(Center.X + maxradius - 15);
                    eyc = (float)(Center.Y + maxradius - 15);

                    this.rectExternalControl = new SKRect(sxc, syc, exc, eyc);
                    if (ElipseExtControl == null)
                    {
                        ElipseExtControl = new EllipseDrawingFigure();
                    }
                    ElipseExtControl.Rectangle = rectExternalControl;
                    #endregion
                }
                catch (Exception)
                {

                }
            }


            public void InitIntRect()
            {
                try
                {
                    OvalControlInternStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = this.OvalControlInternStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalControlInternStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = this.OvalControlInternStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    float sxc, syc, exc, eyc;

                    #region Set rectangular coordinate values
                    // Internal control ellipse, radius maxradius - CircleDistance, e.g. 70 for
                    // maxradius 100 and CircleDistance 30; it is the inner edge of the arc band.
                    sxc = (float)(Center.X - maxradius + this.CircleDistance);
                    syc = (float)(Center.Y - maxradius + this.CircleDistance);
                    exc = (float)(Center.X + maxradius - this.CircleDistance);
                    eyc = (float)(Center.Y + maxradius - this.CircleDistance);

                    this.rectInternalControl = new SKRect(sxc, syc, exc, eyc);
                    if (ElipseIntControl == null)
                    {
                        ElipseIntControl = new EllipseDrawingFigure();
                    }
                    ElipseIntControl.Rectangle = rectInternalControl;
                    #endregion
                }
                catch (Exception)
                {

                }
            }


            public void InitArc()
            {
                try
                {
                    float exs, int_;
                    // Half widths are the two radii, so the stroke width equals CircleDistance -
                    // 15, e.g. 85 - 70 = 15.
                    exs = rectExternalControl.Width / 2;
                    int_ = rectInternalControl.Width / 2;

                    this.strokeangleWidth = exs - int_;

                    // Insets the external rectangle by half the stroke: a radius of 85 - 7.5 =
                    // 77.5 makes a 15-wide stroke cover radii 70 to 85.
                    float mo = strokeangleWidth / 2;
                    this.rectArc = new SKRect(
                        rectExternalControl.Left + mo,
                        rectExternalControl.Top + mo,
                        rectExternalControl.Right - mo,
                        rectExternalControl.Bottom - mo
                        );
                }
                catch (Exception)
                {

                }
            }


            public void SetWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    // A drag that already snapped to an end is dropped here until the next press.
                    if (IsValidW)
                    {
                        this.LastWLocation = location;
                        // Only requests a redraw; the angle and percentage are computed later in
                        // DrawControl from LastWLocation.
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            this.cntrlDragging = CurrentControlManagement.White;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            this.cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.White;
                        }
                        // Raises LocationChanged on every accepted press or move, not only on
                        // release.
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception)
                {

                }
            }


            public virtual void DrawControl(SKCanvas canvas)
            {
                // Calcola l'angolo
                float sAngle = 90;
                // Converts the radian result of getAngleFromPoint to degrees in the math
                // convention: 0 on the right, 90 at the top, counterclockwise positive.
                sAngle = (float)(180 * getAngleFromPoint(LastWLocation) / System.Math.PI);
                bool bLast = true;

                // A default (0,0) point means no touch has been stored, so angletapped keeps its
                // previous value.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    bLast = false;
                }

                if (bLast)
                {
                    // Turns math degrees into clockwise degrees from the top. Top 90 → 0, right 0
                    // → 90, bottom -90 → 180; the top-left quadrant needs the wrap, e.g. 135 → 450
                    // - 135 = 315.
                    if (sAngle > 90 && sAngle < 180)
                        angletapped = (int)System.Math.Round(450 - sAngle, MidpointRounding.AwayFromZero);
                    else
                        angletapped = (int)System.Math.Round(90 - sAngle, MidpointRounding.AwayFromZero);
                    // Clamps into the usable sweep, e.g. with maxangle 40 a touch at math 100°
                    // gives 350, which becomes 320, i.e. 100%.
                    if (angletapped > 360 - maxangle)
                    {
                        angletapped = 360 - maxangle;
                    }
                }

                if (LoadDimmerOnStart)
                {
                    // A return of -1 means the value could not be read, and angletapped is then
                    // left as it is.
                    float valoreiniziale = this.GetValueDimmer();
                    if (valoreiniziale > -1)
                    {
                        // Percentage to angle, e.g. 50% with maxangle 40 gives 50 * 320 / 100 =
                        // 160 degrees.
                        angletapped = valoreiniziale * (360 - maxangle) / 100;
                    }
                    LoadDimmerOnStart = false;
                }

                // Angle back to a rounded percentage, e.g. 160 / 320 → 50, 319 / 320 → 100.
                float dimmer = (float)System.Math.Round((double)(100f * angletapped / (360f - maxangle)), 0, MidpointRounding.AwayFromZero);

                bool bset = true;
                // While dragging, a jump between the two ends across the excluded sector is taken
                // as crossing the top, and the level is held at the end it came from.
                if (cntrlDragging == CurrentControlManagement.White)
                {
                    // Coming from 0–2% and now above 90% means the drag crossed the top
                    // counterclockwise; it snaps to 0 and parks the point straight above the
                    // centre, which maps back to angle 0 on later draws.
                    if (CurrentDriver.lastvaluedimmer <= 2 && dimmer > 90)
                    {
                        angletapped = 0;
                        bset = false;
                        valuedimmer = 0;
                        IsValidW = false;
                        LastWLocation = new SKPoint(Center.X, Center.Y - maxradius);
                    }

                    // Coming from 98% or more and now below 10% means it crossed clockwise; it
                    // snaps to 100%. The point is set one pixel left of the top so that the next
                    // draw gives about 359 degrees, which is clamped to 360 - maxangle.
                    if (CurrentDriver.lastvaluedimmer >= 98 && dimmer < 10)
                    {
                        angletapped = 360 - maxangle;
                        bset = false;
                        valuedimmer = 100;
                        IsValidW = false;
                        LastWLocation = new SKPoint(Center.X - 1, Center.Y - maxradius);
                    }
                }


                if (bset)
                    valuedimmer = dimmer;

                // The driver always receives the shown percentage, including a snapped 0 or 100.
                CurrentDriver.lastvaluedimmer = valuedimmer;
                // Stores the touch point normalised by maxradius, so it is independent of the dial
                // size on the canvas.
                CurrentDriver.LastpointTapped1 = this.getCenterPoint(LastWLocation);


                SKPaint paintarc = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = this.arccolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = this.strokeangleWidth,
                    StrokeMiter = this.strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };

                SKPaint paintarc2 = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = this.maxareacolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = this.strokeangleWidth,
                    StrokeMiter = this.strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };


                try
                {
                    using (SKPath path = new SKPath())
                    {
                        // Skia arc angles run clockwise from the positive x axis, so -90 is the
                        // top; this sweep covers the excluded sector, which ends at the top.
                        path.AddArc(rectArc, -90 - maxangle, maxangle);
                        canvas.DrawPath(path, paintarc2);
                    }
                }
                catch (Exception)
                {

                }


                try
                {
                    using (SKPath path = new SKPath())
                    {
                        // Level arc from the top, clockwise by angletapped degrees.
                        path.AddArc(rectArc, -90, angletapped);
                        canvas.DrawPath(path, paintarc);

                        // The round knob is drawn only above 5%.
                        if (valuedimmer > 5)
                        {
                            SKPaint pointerpaint1 = new SKPaint
                            {
                                Style = SKPaintStyle.Fill,
                                Color = new SKColor(255, 255, 255, 255),
                                BlendMode = SKBlendMode.SrcOver,
                                IsAntialias = true,
                                StrokeWidth = 2,
                                StrokeMiter = 2,
                                StrokeJoin = SKStrokeJoin.Miter,
                                StrokeCap = SKStrokeCap.Butt
                            };
                            // path.LastPoint is the end of the level arc; the knob radius is half
                            // the band width, so its diameter matches the band.
                            canvas.DrawCircle(path.LastPoint.X, path.LastPoint.Y, this.strokeangleWidth / 2, pointerpaint1);
                        }
                    }
                }
                catch (Exception)
                {

                }


                SKColor color = new SKColor(255, 255, 255, 255);

                // Text sizes scale with the dial: with the default divisors, maxradius 100 gives a
                // 50-point value and a 33.3-point label.
                float sizetxt = maxradius / TextScaleDivisor;
                float sizepic = maxradius / LabelsScaleDivisor;
                var paint2 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = sizetxt,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                var paint3 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = color,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = sizepic,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                // Outlines are drawn after the arcs, so their strokes appear on top of the arc
                // band.
                this.DrawOutlineControl(canvas);
                string txt = valuedimmer.ToString() + @"%";
                // Text is centred horizontally on Center; the value's baseline is below the centre
                // and the label's baseline is above it.
                canvas.DrawText(txt, this.Center.X, this.Center.Y + sizetxt, paint2);
                canvas.DrawText(AppResources.txtIntensity, this.Center.X, this.Center.Y - sizepic, paint3);
            }


            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal decVal = -1;
                    // Starts from the driver's white value divided by 10; DrawControl treats the
                    // result as a percentage.
                    decVal = (decimal)(CurrentDriver.BllWhiteValue / 10);
                    // A driver that is off always reports 0, whatever its stored values.
                    if (this.CurrentDriver.IsDriverOn == 0)
                    {
                        decVal = 0;
                    }
                    else
                    {
                        // A saved level from before switch-off replaces the value once and is then
                        // reset to -1, so later reads use BllWhiteValue again.
                        if ((decVal != 0) && (CurrentDriver.DimmerValueBeforeSwitchOff != -1))
                        {
                            decVal = (decimal)CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }
                    return (float)decVal;
                }
                catch (Exception)
                {

                }
                // Reached only after an exception; -1 tells DrawControl not to load a starting
                // value.
                return -1;
            }


            public virtual void DrawOutlineControl(SKCanvas canvas)
            {
                try
                {
                    // Draws from the outside in: outer frame, external fill and frame, internal
                    // fill and frame, then the innermost frame. With the default colours only the
                    // two border frames are opaque.
                    canvas.DrawOval(rectBorder, OvalBorderStyleFramePaint);
                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFillPaint);
                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFramePaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFillPaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFramePaint);
                    canvas.DrawOval(rectNewBorder, OvalNewBorderStyleFramePaint);
                }
                catch (Exception)
                {

                }
            }


            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                try
                {
                    // Without subscribers isChanged is not set.
                    if (LocationChanged != null)
                    {
                        isChanged = true;
                        LocationChanged(this, null);
                    }
                }
                catch (Exception)
                {

                }
            }


            /// <summary>
            /// ottiene l'angolo da un punto sulla circonferenza rispetto all'asse orizzontale in radianti
            /// </summary>
            public float getAngleFromPoint(SKPoint locationreference)
            {
                try
                {
                    // Screen y grows downward, so the y difference is taken as Center.Y - point.Y
                    // to get a counterclockwise angle with the top at +π/2. Atan2 returns a value
                    // in [-π, π].
                    float ls = (float)(locationreference.X - Center.X);
                    return (float)System.Math.Atan2((double)(float)(Center.Y - locationreference.Y), (double)ls);
                }
                catch (Exception)
                {
                    return 0;
                }
            }


            public decimal getDegreeToRadian(double angle)
            {
                // Multiplies the input by 180/π; a result outside the range of decimal makes the
                // cast throw OverflowException.
                return (decimal)(57.29577951308232 * angle);
            }


            public decimal getRadianToDegree(double angle)
            {
                // Multiplies the input by π/180 and returns it as a decimal.
                return (decimal)(angle * 0.017453292519943295);
            }


            /// <summary>
            /// The result is relative to the origin, not to Center, and uses y-up math axes. To
            /// undo getAngleFromPoint, add x to Center.X and subtract y from Center.Y.
            /// </summary>
            public SKPoint getPointFromAngle(float angleRadian, float module)
            {
                float x = 0, y = 0;
                try
                {
                    x = (float)(module * System.Math.Cos((double)angleRadian));
                    y = (float)(module * System.Math.Sin((double)angleRadian));
                }
                catch (Exception)
                {

                }
                return new SKPoint(x, y);
            }


            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // A press counts only in the ring between the outer border and the
                        // innermost ellipse; it also clears a snap lock from the previous drag.
                        if (ElipseExtBorder.IsInEllipse(location) && (!ElipseNewBorder.IsInEllipse(location)))
                        {
                            IsValidW = true;
                            this.SetWLocation(location, false);
                        }
                        break;

                    case TouchActionType.Moved:
                        // Moves are followed only after a press or move on this control and only
                        // inside the outer border; points in the inner disc are skipped without
                        // ending the drag.
                        if (((this.cntrlDragging == CurrentControlManagement.White || this.cntrTapped == CurrentControlManagement.White)) && (ElipseExtBorder.IsInEllipse(location)))
                        {
                            if (!ElipseNewBorder.IsInEllipse(location))
                                this.SetWLocation(location, true);
                        }
                        break;

                    case TouchActionType.Released:
                        Isreleased = true;
                        // Release raises LocationChanged once more if a press or drag was active,
                        // then resets both states, so a later move without a new press is ignored.
                        if (cntrlDragging != CurrentControlManagement.Nothing)
                        {
                            this.OnLocationChanged(this, null);
                        }
                        else if (cntrTapped != CurrentControlManagement.Nothing)
                        {
                            this.OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }


            public SKPoint getCenterPoint(SKPoint relativepoint)
            {
                // Normalises a canvas point to radius units around the centre, e.g. centre
                // (200,200), maxradius 100 and point (200,100) give (0,-1).
                return new SKPoint((relativepoint.X - Center.X) / maxradius, (relativepoint.Y - Center.Y) / maxradius);
            }


            public SKPoint getRelativePoint(SKPoint pointfromCenter)
            {
                // Inverse of getCenterPoint: (0,-1) with the same centre and radius gives
                // (200,100) again.
                return new SKPoint(Center.X + pointfromCenter.X * maxradius, Center.Y + pointfromCenter.Y * maxradius);
            }


            /// <summary>
            /// The interface members forward to the virtual methods, so subclass overrides also
            /// take effect when the control is used through ICUstomControl.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                this.ManageEvents(args, ref location);
            }


            void ICUstomControl.Draw(SKCanvas canvas)
            {
                this.DrawControl(canvas);
            }


            public virtual ControlDriver controltype
            {
                get { return ControlDriver.W; }
            }


            /// <summary>
            /// Through the interface, this reads and writes CurrentDriver.lastvaluedimmer, not the
            /// valuedimmer field of this class.
            /// </summary>
            float ICUstomControl.valuedimmer
            {
                get
                {
                    return this.CurrentDriver.lastvaluedimmer;
                }
                set
                {
                    this.CurrentDriver.lastvaluedimmer = value;
                }
            }
        }


        private partial class RGBControl : BaseControl
        {
            private EllipseDrawingFigure ElipseRGB;

            float deviationSelector;

            public bool rgbInitialized = false;

            private SKRect rectRGBControl;
            private SKPaint OvalControlRGBFramePaint;

            private SKBitmap bmpRGBPallette;
            private float bmpOffsetX, bmpOffsetY;

            private SKPoint LastRGBLocationOffset;
            private SKPoint LastRGBlocationNONoffset;


            /// <summary>
            /// Reports RGB instead of W; the drawing and touch handling are those of BaseControl
            /// unless overridden elsewhere in the class.
            /// </summary>
            public override ControlDriver controltype
            {
                get { return ControlDriver.RGB; }
            }
        }
    }
}
