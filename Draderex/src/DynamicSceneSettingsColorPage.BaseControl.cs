/*
 * Draws a ring-shaped dimmer control on a SkiaSharp canvas and turns touches on the ring into a
 * brightness percentage stored on the lamp driver. The constructor builds several concentric
 * squares around Center from maxradius and CircleDistance, then derives the arc rectangle that
 * runs along the middle of the ring, so the Init calls must run in that order. Touches come in
 * through ManageEvents, directly or through the ICUstomControl interface; it records the finger
 * point with SetWLocation, which requests a repaint and raises LocationChanged. DrawControl then
 * turns the stored point into a clockwise angle from the top, clamps it to the usable sweep of 360
 * minus maxangle, and writes the resulting percentage back to CurrentDriver. RGBControl inherits
 * all of this and only reports a different control type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using TouchTracking;
using SkiaSharp.Views.Forms;

namespace Draderex
{
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {



        /// <summary>
        /// One circular dimmer: geometry, paints, touch state and the last touched point live in
        /// this instance, and the dimmer value is shared with the page through CurrentDriver.
        /// </summary>
        private class BaseControl : ICUstomControl
        {
            /// <summary>
            /// CircleDistance and maxradius must be assigned before the Init calls, because every
            /// rectangle and the border stroke width are computed from them. InitArc must come
            /// after InitExtRect and InitIntRect, because it reads the two rectangles they produce.
            /// </summary>
            public BaseControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview,float angleMax,SKColor colorarc,LampDriverDetails curdriver,int txtScaleDivisor=2,int lblscaledivisor=3)
            {
                Id = Guid.NewGuid();
                Center = center;
                maxradius = radiusMax;
                maxangle = angleMax;
                CircleDistance = Distancebetweencircle;
                canvasView = skview;
                arccolor = colorarc;
                CurrentDriver = curdriver;
                IsLampOn = false;

                InitBorder();
                InitNewBorder();
                InitExtRect();
                InitIntRect();
                InitArc();

                // Both interaction states start empty, so a Moved event is ignored until a Pressed
                // event lands on the ring.
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;

                // The divisors are assigned after the Init calls because only DrawControl reads
                // them. It divides maxradius by them to size the value text and the label.
                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;

            }

            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }

            /// <summary>
            /// Fully transparent colour for the gap arc. Because DrawControl draws that arc with
            /// BlendMode.Src, the zero alpha replaces the pixels under it instead of leaving them
            /// as they were.
            /// </summary>
            public SKColor maxareacolor = new SKColor(255, 255, 255, 0);

            public EllipseDrawingFigure ElipseExtBorder;
            public SKPoint Center;
            /// <summary>
            /// When true, the next DrawControl sets the arc from the driver's stored brightness,
            /// then clears the flag, so this happens once.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            public SKColor arccolor;

            /// <summary>
            /// These opaque white colours are used for the outer border strokes that
            /// DrawOutlineControl draws.
            /// </summary>
            SKColor OvalBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            SKColor OvalBorderStyleFrameColor = new SKColor(255, 255, 255, 255);

            SKPaint OvalBorderStyleFillPaint = null;
            public SKPaint OvalBorderStyleFramePaint = null;
            /// <summary>
            /// Square of side 2*maxradius centred on Center. Its ellipse is the outer limit for
            /// accepting touches.
            /// </summary>
            public SKRect rectBorder;

            public EllipseDrawingFigure ElipseNewBorder;
            SKColor OvalNewBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            SKColor OvalNewBorderStyleFrameColor = new SKColor(255, 255, 255, 255);

            SKPaint OvalNewBorderStyleFillPaint = null;
            public SKPaint OvalNewBorderStyleFramePaint = null;
            /// <summary>
            /// Square inset by CircleDistance+15 from the outer border. Touches inside its ellipse
            /// are rejected, so only the band between the two borders responds.
            /// </summary>
            public SKRect rectNewBorder;

            public EllipseDrawingFigure ElipseExtControl;
            /// <summary>
            /// Zero-alpha colours: the fills drawn with SrcOver leave the canvas unchanged. The
            /// frames use Src, which clears the pixels under their 1-pixel strokes.
            /// </summary>
            SKColor OvalControlExtStyleFillColor = new SKColor(230, 230, 230, 0);
            SKColor OvalControlExtStyleFrameColor = new SKColor(255, 255, 255, 0);

            SKPaint OvalControlExtStyleFillPaint = null;
            SKPaint OvalControlExtStyleFramePaint = null;
            /// <summary>
            /// Square inset by 15 from the outer border. It is the outer edge of the coloured arc
            /// band.
            /// </summary>
            public SKRect rectExternalControl;

            public EllipseDrawingFigure ElipseIntControl;

            SKColor OvalControlInternStyleFillColor =  new SKColor(230, 230, 230, 0);
            SKColor OvalControlInternStyleFrameColor = new SKColor(255, 255, 255, 0) ;

            SKPaint OvalControlInternStyleFillPaint = null;
            SKPaint OvalControlInternStyleFramePaint = null;
            /// <summary>
            /// Square inset by CircleDistance from the outer border. It is the inner edge of the
            /// coloured arc band.
            /// </summary>
            public SKRect rectInternalControl;

            /// <summary>
            /// Current arc sweep in degrees, measured clockwise from 12 o'clock. Its range is 0 to
            /// 360 minus maxangle.
            /// </summary>
            public float angletapped = 0;
            /// <summary>
            /// Size in degrees of the gap just before 12 o'clock that the value arc cannot enter.
            /// For example, maxangle 60 leaves a usable sweep of 300 degrees.
            /// </summary>
            public float maxangle;
            public float maxradius;
            public SKCanvasView canvasView;

            /// <summary>
            /// Percentage (0-100) that DrawControl last computed. The interface property of the
            /// same name reads and writes CurrentDriver.lastvaluedimmer instead.
            /// </summary>
            public float valuedimmer;

            /// <summary>
            /// Last accepted finger position in canvas coordinates. The default (0,0) is treated by
            /// DrawControl as "no position yet".
            /// </summary>
            public SKPoint LastWLocation;

            public event EventHandler LocationChanged;

            /// <summary>
            /// White in cntrlDragging means a drag is in progress, and White in cntrTapped means a
            /// press started on the ring. ManageEvents resets both to Nothing on release.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
            /// <summary>
            /// When false, SetWLocation ignores new positions. DrawControl clears it when a drag
            /// jumps across the gap, and the next press on the ring sets it again.
            /// </summary>
            public bool IsValidW = true;
            public SKRect rectArc;
            /// <summary>
            /// Ring thickness set by InitArc, used as the arc stroke width and as twice the knob
            /// radius.
            /// </summary>
            public float strokeangleWidth = 0;
            public float CircleDistance = 0;

            /// <summary>
            /// Re-running an Init method keeps the existing EllipseDrawingFigure and only updates
            /// its Rectangle, so hit tests follow a changed Center or maxradius. Any exception is
            /// swallowed and leaves the earlier values in place.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    OvalBorderStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalBorderStyleFillColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true
                    };
                    // Stroke width is one sixth of CircleDistance. For example, CircleDistance 36
                    // gives a 6-pixel outer border line.
                    OvalBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalBorderStyleFrameColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true,
                        StrokeWidth = CircleDistance / 6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Round
                    };



                    // Bounding square of a circle of radius maxradius. For example, Center
                    // (200,200) and maxradius 100 give (100,100)-(300,300).
                    float left = (float)(Center.X - (maxradius));
                    float top = (float)(Center.Y - (maxradius));
                    float right = (float)(Center.X + (maxradius));
                    float bottom = (float)(Center.Y + (maxradius));


                    rectBorder = new SKRect(left, top, right, bottom);

                   

                    if (ElipseExtBorder == null)
                    {
                        ElipseExtBorder = new EllipseDrawingFigure();
                    }
                    ElipseExtBorder.Rectangle = rectBorder;
                }
                catch (Exception e)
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
                        Color = OvalNewBorderStyleFillColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true
                    };
                    OvalNewBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalNewBorderStyleFrameColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true,
                        StrokeWidth = CircleDistance/6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Round
                    };

                    // Each side moves inward by CircleDistance+15. With maxradius 100 and
                    // CircleDistance 35, the rejected inner circle has radius 50.
                    float left = (float)(Center.X - (maxradius) +CircleDistance+15);
                    float top = (float)(Center.Y - (maxradius) +CircleDistance+15);
                    float right = (float)(Center.X + (maxradius) -CircleDistance-15);
                    float bottom = (float)(Center.Y + (maxradius) -CircleDistance-15);


                    rectNewBorder = new SKRect(left, top, right, bottom);
                    
                    if (ElipseNewBorder == null)
                    {
                        ElipseNewBorder = new EllipseDrawingFigure();
                    }
                    ElipseNewBorder.Rectangle = rectNewBorder;
                }
                catch (Exception e)
                {

                }
            }
            public void InitExtRect()
            {
                try
                {


                    // The fill uses SrcOver with zero alpha, so it draws nothing visible.
                    OvalControlExtStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalControlExtStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalControlExtStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlExtStyleFrameColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.00207901f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Round
                    };

                    // The inset of 15 sets the outer edge of the arc band to maxradius-15.
                    float left = (float)(Center.X - (maxradius) +15);
                    float top = (float)(Center.Y - (maxradius) +15);
                    float right = (float)(Center.X + (maxradius) -15);
                    float bottom = (float)(Center.Y + (maxradius) -15);


                    rectExternalControl = new SKRect(left, top, right, bottom);

                    if (ElipseExtControl == null)
                    {
                        ElipseExtControl = new EllipseDrawingFigure();
                    }
                    ElipseExtControl.Rectangle = rectExternalControl;
                }
                catch (Exception e)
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
                        Color = OvalControlInternStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true
                    };
                    OvalControlInternStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlInternStyleFrameColor,
                        BlendMode = SKBlendMode.Src,
                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = 2.00207901f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Round
                    };

                    // The inset of CircleDistance sets the inner edge of the arc band to
                    // maxradius-CircleDistance.
                    float left = (float)(Center.X - (maxradius) + CircleDistance);
                    float top = (float)(Center.Y - (maxradius) + CircleDistance);
                    float right = (float)(Center.X + (maxradius) - CircleDistance);
                    float bottom = (float)(Center.Y + (maxradius) - CircleDistance);


                    rectInternalControl = new SKRect(left, top, right, bottom);

                    if (ElipseIntControl == null)
                    {
                        ElipseIntControl = new EllipseDrawingFigure();
                    }

                    ElipseIntControl.Rectangle = rectInternalControl;
                }
                catch (Exception e)
                {

                }
            }
            /// <summary>
            /// Centres the arc stroke inside the band between the external and internal ellipses.
            /// </summary>
            public void InitArc()
            {
                try
                {
                    var externalradius = rectExternalControl.Width / 2;
                    var internalradius = rectInternalControl.Width / 2;
                    // Band thickness works out to CircleDistance-15. For example, maxradius 100
                    // and CircleDistance 35 give radii 85 and 65, so the width is 20.
                    strokeangleWidth = externalradius - internalradius;
                    var halfdiffradius = strokeangleWidth / 2;
                    // Insetting the external square by half the band width puts the stroke's
                    // centre line midway between the two ellipses. In that example, rectArc has
                    // radius 75, and a 20-wide stroke fills 65 to 85.
                    rectArc = new SKRect(rectExternalControl.Left + halfdiffradius, rectExternalControl.Top + halfdiffradius, rectExternalControl.Right - halfdiffradius, rectExternalControl.Bottom - halfdiffradius);
                }
                catch (Exception e)
                {

                }
            }
            /// <summary>
            /// Stores a new finger position and records whether it came from a drag (Moved) or a
            /// first press (Pressed).
            /// </summary>
            public void SetWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidW)
                    {
                        LastWLocation = location;
                        // Only requests a repaint; the angle and value are computed later, when
                        // DrawControl runs with LastWLocation.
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
                       
                        // Raises LocationChanged on every accepted position, and ManageEvents
                        // raises it once more on release.
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception e)
                {

                }
            }
            /// <summary>
            /// Converts LastWLocation into angletapped and valuedimmer, stores the value on
            /// CurrentDriver, then paints the gap arc, the value arc, the knob, the outline rings
            /// and the two texts.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {


                // Despite the variable name, this holds degrees: Atan2 with the Y axis flipped
                // gives -180 to 180, counter-clockwise from 3 o'clock, with up positive.
                float angleradians = (float)(180 * getAngleFromPoint(LastWLocation) / Math.PI);
                bool isvalidLocation = true;

               
              
                
                // (0,0) is the default SKPoint, so before any touch the angle from the previous
                // draw is kept.
                if (LastWLocation.X == 0 && LastWLocation.Y==0)
                {
                    isvalidLocation = false;
                }
                if (isvalidLocation)
                {
                    // Converts to degrees clockwise from 12 o'clock. The upper-left quadrant needs
                    // 450-x to stay positive; for example, 135 gives 315.
                    if (angleradians > 90 && angleradians < 180)
                    {
                        angletapped = (int)Math.Round(450 - angleradians, MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        // Examples of this branch: 90 (top) gives 0, 0 (right) gives 90, and -90
                        // (bottom) gives 180.
                        angletapped = (int)Math.Round(90 - angleradians, MidpointRounding.AwayFromZero);
                    }
                    // Clamps into the usable sweep. With maxangle 60, a touch at 330 is held at
                    // 300.
                    if (angletapped > 360 - maxangle)
                    {
                        angletapped = 360 - maxangle;
                    }
                }

                
                if (LoadDimmerOnStart)
                {
                    float value=GetValueDimmer();
                    if (value > -1)
                    {
                        // Maps a percentage onto the sweep. For example, 50 with maxangle 60 gives
                        // 150 degrees. The -1 failure value from GetValueDimmer leaves the angle
                        // alone.
                        angletapped = value * (360 - maxangle) / 100;
                    }
                    LoadDimmerOnStart = false;
                }
                

                // Percentage of the usable sweep, rounded half away from zero. For example, 150 of
                // 300 gives 50, and 151 of 300 gives 50.33, which rounds to 50.
                float currentValue = (float)Math.Round(100 * angletapped / (360 - maxangle),0,MidpointRounding.AwayFromZero);




                var allowmodify = true;

                // While dragging, a jump from under 10% to over 60% is taken as sliding across the
                // gap backwards. The value is pinned at 0 and further moves are blocked until the
                // next press.
                if (cntrlDragging == CurrentControlManagement.White)
                {
                    if (CurrentDriver.lastvaluedimmer < 10 && currentValue > 60)
                    {
                        angletapped = 0;
                        allowmodify = false;
                        valuedimmer = 0;
                        IsValidW = false;
                        // The point straight above Center gives 90 degrees, which converts to an
                        // angle of 0 on the next draw.
                        LastWLocation = new SKPoint(Center.X, Center.Y - maxradius);
                    }
                    // The mirror case: from over 90% to under 40% pins the value at 100.
                    if (CurrentDriver.lastvaluedimmer > 90 && currentValue < 40)
                        {
                        angletapped = 360 - maxangle;
                        allowmodify = false;
                        valuedimmer = 100;
                        IsValidW = false;
                        // One pixel left of top gives slightly over 90 degrees, so the 450-x
                        // branch yields nearly 360, which the clamp reduces to the full sweep.
                        LastWLocation = new SKPoint(Center.X-1, Center.Y - maxradius);
                    }
                } 

                
                if (allowmodify)
                {
                    valuedimmer = currentValue;
                }
                // The value is written back to the driver on every draw, and the jump test above
                // compares against it the next time.
                CurrentDriver.lastvaluedimmer = valuedimmer;
                // Stores the touch point in radius units relative to Center (see getCenterPoint).
                CurrentDriver.LastpointTapped1 = getCenterPoint(LastWLocation);

                // New paints are created on each draw; StrokeCap.Round gives the value arc rounded
                // ends.
                SKPaint OvalControlStylePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = arccolor,
                    BlendMode = SKBlendMode.Src,
                    IsAntialias = true,
                    StrokeWidth = strokeangleWidth,
                    StrokeMiter = strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Round
                };


                SKPaint OvalControlMaxStylePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = maxareacolor,
                    BlendMode = SKBlendMode.Src,
                    IsAntialias = true,
                    StrokeWidth = strokeangleWidth,
                    StrokeMiter = strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Round
                };
                
                try
                {
                    using (var path = new SKPath())
                    {
                        // Skia angles run clockwise from 3 o'clock, so -90 is 12 o'clock. This arc
                        // covers the maxangle degrees just before the top, and Src with the
                        // transparent colour clears that gap.
                        path.AddArc(rectArc, (float)(-90 - maxangle), maxangle);
                        canvas.DrawPath(path, OvalControlMaxStylePaint);
                    }
                }
                catch (Exception e)
                {

                }

                try
                {
                    using (var path = new SKPath())
                    {
                        // The value arc starts at 12 o'clock and sweeps angletapped degrees
                        // clockwise.
                        path.AddArc(rectArc, -90, angletapped);
                        canvas.DrawPath(path, OvalControlStylePaint);


                        // The white knob is drawn only above 5%. At lower values there is no knob,
                        // only the arc's round cap.
                        if (valuedimmer > 5)
                        {
                            SKPaint OvalControlStylePaint2 = new SKPaint
                            {
                                Style = SKPaintStyle.Fill,
                                Color = new SKColor(255, 255, 255),
                                BlendMode = SKBlendMode.Src,
                                IsAntialias = true,
                                StrokeWidth = 2,
                                StrokeMiter = 2,
                                StrokeJoin = SKStrokeJoin.Miter,
                                StrokeCap = SKStrokeCap.Round
                            };
                            // The knob sits at the end point of the value arc, and its diameter
                            // equals the ring thickness.
                            canvas.DrawCircle(path.LastPoint.X, path.LastPoint.Y, (float)(strokeangleWidth / 2), OvalControlStylePaint2);
                        }

                    }

                }

                catch (Exception e)
                {

                }




                SKColor textcolor = new SKColor(255, 255, 255);
                // Text size is inversely proportional to the divisor. With maxradius 100 and the
                // defaults 2 and 3, the value text is 50 and the label is about 33.3.
                float txtsize = (float)((maxradius) /TextScaleDivisor);
                float lblsize = (float)((maxradius) /LabelsScaleDivisor);


                SKPaint LeftTxtPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = textcolor,
                    BlendMode = SKBlendMode.Src,
                    IsAntialias = true,

                    Typeface = SKTypeface.FromFamilyName(
                       "Arial",
                       SKTypefaceStyle.Bold),
                    TextSize = txtsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1f,
                    TextSkewX = 0f

                };

                SKPaint RightTxtPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = textcolor,
                    BlendMode = SKBlendMode.Src,
                    IsAntialias = true,

                    Typeface = SKTypeface.FromFamilyName(
                       "Arial",
                       SKTypefaceStyle.Bold),
                    TextSize = lblsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1f,
                    TextSkewX = 0f

                };




                // The outline is drawn after the arcs, so the border strokes lie on top of them.
                DrawOutlineControl(canvas);
                // The percentage is a whole number from the rounding above, or exactly 0 or 100
                // from the jump cases.
                var txtvalue = valuedimmer.ToString() + "%";

                // With centred alignment, the value's baseline sits one text height below Center,
                // and the label's baseline sits one label height above it.
                canvas.DrawText(txtvalue, Center.X, Center.Y + (txtsize), LeftTxtPaint);

                canvas.DrawText(AppResources.txtIntensity, Center.X , Center.Y - (lblsize), RightTxtPaint);


            }

            /// <summary>
            /// Reads the driver's stored brightness as a percentage, and returns -1 if reading it
            /// throws.
            /// </summary>
            public virtual float GetValueDimmer()
            {

                try
                {
                    decimal cleardimmer = -1;

                    // The raw driver value is divided by 10; for example, 750 gives 75.
                    cleardimmer= (CurrentDriver.BllWhiteValue / 10);

                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        //si forca il valore a 0 perchè se è spento potreste avere dei valori residui perchè per standby si spegne parzialmente
                        cleardimmer = 0;
                    }
                    else if (
                        cleardimmer != 0
                        && CurrentDriver.DimmerValueBeforeSwitchOff != -1
                        )
                    {
                        // A saved pre-switch-off value replaces the current one only when the
                        // current one is not 0. It is then reset to -1, so it is used once.
                        cleardimmer =
                            CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    return (float)cleardimmer;

                }
                catch (Exception e)
                {

                }
                return -1;

            }

            /// <summary>
            /// Draws the rings in order: the outer border stroke, the external and internal control
            /// ovals, and finally the inner border stroke.
            /// </summary>
            public virtual void DrawOutlineControl(SKCanvas canvas)
            {
                try
                {

                    canvas.DrawOval(rectBorder, OvalBorderStyleFramePaint);
                    // These four calls draw with zero-alpha paints. The fills change nothing, and
                    // the Src frames clear thin rings on the edges of the arc band.
                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFillPaint);
                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFramePaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFillPaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFramePaint);



                    canvas.DrawOval(rectNewBorder, OvalNewBorderStyleFramePaint);


                }
                catch (Exception e)
                {

                }
            }



            /// <summary>
            /// Does nothing when there are no subscribers; in that case isChanged is not set
            /// either.
            /// </summary>
            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                try
                {
                    if (LocationChanged != null)
                    {
                        
                        isChanged = true;

                        // Passes null as event args, so handlers must not rely on them.
                        LocationChanged(this, null);
                        
                    }
                }
                catch (Exception)
                {

                }
            }
            /// <summary>
            /// Returns the angle in radians of the point around Center, with the Y difference
            /// flipped so points above Center give positive angles. A point directly right of
            /// Center gives 0, and one directly above gives π/2.
            /// </summary>
            public float getAngleFromPoint(SKPoint locationreference)
            {
                try
                {
                    float diffX = (float)(locationreference.X - Center.X);
                    return (float)Math.Atan2((float)(Center.Y - locationreference.Y), diffX);
                }
                catch (Exception e)
                {

                }
                return 0;
            }
            /// <summary>
            /// Multiplies by 180/π, so an input of π returns 180.
            /// </summary>
            public decimal getDegreeToRadian(double angle)
            {
                return (decimal)(180.0 / Math.PI * angle);
            }
            /// <summary>
            /// Multiplies by π/180, so an input of 180 returns π.
            /// </summary>
            public decimal getRadianToDegree(double angle)
            {
                return (decimal)(angle * (Math.PI / 180.0));
            }
            /// <summary>
            /// Converts polar to Cartesian around the origin, not around Center, with standard
            /// maths orientation. For example, angle 0 and module 10 give (10,0).
            /// </summary>
            public SKPoint getPointFromAngle(float angleRadian, float module)
            {
                float x = 0;
                float y = 0;
                try
                {
                    x = (float)(module * Math.Cos(angleRadian));
                    y = (float)(module * Math.Sin(angleRadian));
                }
                catch (Exception e)
                {

                }

                return new SKPoint(x, y);
            }
            /// <summary>
            /// Touch handling: a press inside the ring band starts an interaction, moves are
            /// followed only while one is active and inside the band, and release ends it.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args,  ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The band is inside the outer border ellipse and outside the inner border
                        // ellipse; presses elsewhere are ignored.
                        if ((ElipseExtBorder.IsInEllipse(location)) &&
                            (!ElipseNewBorder.IsInEllipse(location)))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }

                        break;
                    case TouchActionType.Moved:
                        // A move that leaves the band is dropped, so the last position inside it
                        // is kept.
                        if (
                            ((cntrlDragging == CurrentControlManagement.White)||(cntrTapped== CurrentControlManagement.White))
                            &&
                            (ElipseExtBorder.IsInEllipse(location)) &&
                            (!ElipseNewBorder.IsInEllipse(location)))
                        {
                            SetWLocation(location, true);
                        }


                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        // LocationChanged fires on release only if a press or drag was active, so
                        // a release after a press outside the ring raises nothing.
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
            /// Maps a canvas point to radius units relative to Center. For example, with Center
            /// (100,100) and maxradius 100, the point (150,100) gives (0.5,0).
            /// </summary>
            public SKPoint getCenterPoint(SKPoint relativepoint)
            {
                float x = (float)((relativepoint.X - Center.X) / maxradius);
                float y = (float)((relativepoint.Y - Center.Y) / maxradius);
                return new SKPoint(x, y);
            }
            /// <summary>
            /// Inverse of getCenterPoint: (0.5,0) maps back to (150,100) with the same Center and
            /// radius.
            /// </summary>
            public SKPoint getRelativePoint(SKPoint pointfromCenter)
            {
                float x = (Center.X + pointfromCenter.X * maxradius);
                float y = (Center.Y + pointfromCenter.Y * maxradius);
                return new SKPoint(x, y);
            }
            #region ICUstomControl
            /// <summary>
            /// The interface members forward to the virtual methods, so subclasses change behaviour
            /// by overriding ManageEvents and DrawControl.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args,  ref SKPoint location)
            {
                ManageEvents( args, ref location);
            }

            void ICUstomControl.Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
            }

            /// <summary>
            /// Identifies this class as the white-channel dimmer; RGBControl overrides it.
            /// </summary>
            public virtual ControlDriver controltype { get { return ControlDriver.W; } }
            /// <summary>
            /// Unlike the public valuedimmer field, the interface value is stored on CurrentDriver,
            /// so every control sharing that driver sees the same number.
            /// </summary>
            float ICUstomControl.valuedimmer
            { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }

            #endregion

            /// <summary>
            /// Set to true by every release event; this class never resets it.
            /// </summary>
            public bool Isreleased { get; set; }

            public int whitechannel { get; set; }
            public Guid Id { get; set; }

            public LampDriverDetails CurrentDriver { get; set; }

            public bool IsLampOn { get; set; }
            public bool IsChangeState { get; set; }
             /// <summary>
             /// Set to true when LocationChanged is raised to at least one subscriber.
             /// </summary>
             public virtual bool isChanged { get; set; }
        }

        private partial class RGBControl : BaseControl
        {
            /// <summary>
            /// Hit-test ellipse kept alongside rectRGBControl, in the same way the base class pairs
            /// each rectangle with an EllipseDrawingFigure.
            /// </summary>
            EllipseDrawingFigure ElipseRGB;
            public bool rgbInitialized = false;

            float deviationSelector;

            SKRect rectRGBControl;
            SKPaint OvalControlRGBFramePaint = null;
            SKBitmap bmpRGBPallette = null;
            float bmpOffsetX = 0;
            float bmpOffsetY = 0;

            SKPoint LastRGBLocationOffset;
            SKPoint LastRGBlocationNONoffset;

            /// <summary>
            /// Only controltype is overridden here, so touch handling and drawing are inherited
            /// from BaseControl unchanged.
            /// </summary>
            public override ControlDriver controltype { get { return ControlDriver.RGB; } }
        }
    }
}
