/*
 * Draws and drives a circular dimmer control for one lamp driver on a SkiaSharp canvas, nested
 * inside LampsControl. The constructor derives four concentric ellipse rectangles and an arc
 * rectangle from a center, a maximum radius and a ring distance. Touches reach ManageEvents, which
 * stores the last point through SetWLocation; that requests a repaint and raises LocationChanged.
 * DrawControl turns the stored point into a clockwise angle from the top, maps it to a 0–100
 * value, writes it to the shared LampDriverDetails, and paints the arc, knob, ovals and text.
 * RGBControl derives from it and reports another control type.
 */
using System;
using Xamarin.Forms;


using Xamarin.Forms.Xaml;

using System.Net.Http;
using System.Net.Http.Headers;


using ZXing;
using ZXing.Common;
using ZXing.QrCode;
using ZXing.QrCode.Internal;

using System.Net.NetworkInformation;
using Plugin.Media;

using Plugin.Media.Abstractions;


using Plugin.BLE.Abstractions;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;
using SkiaSharp;
using SkiaSharp.Views.Forms;

using Syncfusion.SfCalendar.XForms;
using System.ServiceModel;


using TouchTracking;

using FFImageLoading.Forms;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        /// <summary>
        /// Implements ICUstomControl explicitly, forwarding to virtual methods so derived controls
        /// such as RGBControl can override drawing and touch handling.
        /// </summary>
        private class BaseControl : ICUstomControl
        {
            /// <summary>
            /// Screen-space center shared by every rectangle, the angle math and the normalized
            /// coordinates of getCenterPoint and getRelativePoint.
            /// </summary>
            public SKPoint Center;


            /// <summary>
            /// Outer hit-test ellipse covering rectBorder; touches must fall inside it to be
            /// accepted by ManageEvents.
            /// </summary>
            public EllipseDrawingFigure ElipseExtBorder;
            /// <summary>
            /// Ellipse for rectExternalControl, built in InitExtRect.
            /// </summary>
            public EllipseDrawingFigure ElipseExtControl;
            /// <summary>
            /// Ellipse for rectInternalControl, built in InitIntRect.
            /// </summary>
            public EllipseDrawingFigure ElipseIntControl;
            /// <summary>
            /// Inner hit-test ellipse covering rectNewBorder; touches inside it are rejected, so
            /// only the ring between this and ElipseExtBorder responds.
            /// </summary>
            public EllipseDrawingFigure ElipseNewBorder;
            public bool Isreleased { get; set; }

            /// <summary>
            /// Alpha is 0, so by default the excluded sector drawn with this color is invisible.
            /// </summary>
            public SKColor maxareacolor = new SKColor(255, 255, 255, 0);
            public SKColor arccolor;
            /// <summary>
            /// Inset of the internal oval from the outer edge; it also sets the border stroke width
            /// (CircleDistance / 6) and, through InitArc, the arc thickness.
            /// </summary>
            public float CircleDistance;
            /// <summary>
            /// Size in degrees of the sector at the top that the value arc may not enter; the
            /// usable sweep is 360 - maxangle, which is the divisor for every percentage conversion
            /// in DrawControl.
            /// </summary>
            public float maxangle;
            /// <summary>
            /// When true, the next DrawControl seeds the angle from the driver's stored value
            /// through GetValueDimmer and then clears itself, so the seeding happens once.
            /// </summary>
            public bool LoadDimmerOnStart = true;

            /// <summary>
            /// palette border
            /// </summary>
            public SKRect rectBorder;
            SKPaint OvalBorderStyleFillPaint;

            public SKPaint OvalBorderStyleFramePaint;

            SKColor OvalBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            SKColor OvalBorderStyleFrameColor = new SKColor(255, 255, 255, 255);



            /// <summary>
            /// new palette border
            /// </summary>
            public SKRect rectNewBorder;
            SKPaint OvalNewBorderStyleFillPaint;

            public SKPaint OvalNewBorderStyleFramePaint;

            SKColor OvalNewBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            SKColor OvalNewBorderStyleFrameColor = new SKColor(255, 255, 255, 255);





            /// <summary>
            /// palette border
            /// </summary>
            public SKRect rectExternalControl;
            SKPaint OvalControlExtStyleFillPaint;

            SKPaint OvalControlExtStyleFramePaint;

            SKColor OvalControlExtStyleFillColor = new SKColor(230, 230, 230, 0);
            SKColor OvalControlExtStyleFrameColor = new SKColor(255, 255, 255, 0);





            /// <summary>
            /// palette border
            /// </summary>
            public SKRect rectInternalControl;
            SKPaint OvalControlInternStyleFillPaint;

            SKPaint OvalControlInternStyleFramePaint;

            SKColor OvalControlInternStyleFillColor = new SKColor(230, 230, 230, 0);
            SKColor OvalControlInternStyleFrameColor = new SKColor(255, 255, 255, 0);


            /// <summary>
            /// Clockwise sweep in degrees from the top of the circle, kept in the range up to 360 -
            /// maxangle; it is the sweep passed to AddArc.
            /// </summary>
            public float angletapped;
            /// <summary>
            /// Gate for SetWLocation: DrawControl clears it when a drag wraps past the ends, and a
            /// new Pressed event sets it again.
            /// </summary>
            public bool IsValidW = true;
            public float maxradius;
            public SKCanvasView canvasView;
            /// <summary>
            /// Percentage last computed by DrawControl; distinct from the explicit
            /// ICUstomControl.valuedimmer, which reads and writes CurrentDriver.lastvaluedimmer.
            /// </summary>
            public float valuedimmer;

            /// <summary>
            /// Last accepted touch point in screen coordinates; (0,0) is treated by DrawControl as
            /// no touch yet, leaving angletapped unchanged.
            /// </summary>
            public SKPoint LastWLocation;


            /// <summary>
            /// Set to White while a drag is in progress; together with cntrTapped it tells
            /// ManageEvents whether Moved and Released belong to this control.
            /// </summary>
            public CurrentControlManagement cntrlDragging;

            public CurrentControlManagement cntrTapped;


            /// <summary>
            /// Raised from OnLocationChanged, only when a subscriber is attached, on each accepted
            /// touch and on a Released that ends one.
            /// </summary>
            public event EventHandler LocationChanged;

            public SKRect rectArc;
            /// <summary>
            /// Thickness of the value arc, computed in InitArc and also used for the knob radius.
            /// </summary>
            public float strokeangleWidth;

            /// <summary>
            /// The Init calls must stay in this order: InitArc reads the widths of
            /// rectExternalControl and rectInternalControl, so it must follow InitExtRect and
            /// InitIntRect.
            /// </summary>
            public BaseControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float angleMax, SKColor colorarc, LampDriverDetails curdriver, int txtScaleDivisor = 2, int lblscaledivisor = 3)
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

                // With Center (200,200), radiusMax 100 and Distancebetweencircle 30, rectBorder
                // spans 100..300, rectExternalControl 115..285, rectInternalControl 130..270 and
                // rectNewBorder 145..255 on both axes.
                InitBorder();
                InitNewBorder();
                InitExtRect();
                InitIntRect();
                InitArc();
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;


                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }



            /// <summary>
            /// Builds the outermost square of side 2 * maxradius around Center and its stroke
            /// paint; the ellipse object is reused if it already exists, so calling this again
            /// after moving Center only updates its rectangle.
            /// </summary>
            public void InitBorder()
            {
                try
                {

                    this.OvalBorderStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalBorderStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,

                        IsAntialias = true



                    };


                    // Stroke width scales with the ring distance, e.g. 30 / 6 = 5 pixels.
                    this.OvalBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalBorderStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = CircleDistance / 6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt

                    };



                    // Calcolo dimensioni del rettangolo contenete l'ellisse rispetto alla locazione centrale del rettangolo
                    float left = (float)(Center.X - maxradius);
                    float top = (float)(Center.Y - maxradius);
                    float right = (float)(Center.X + maxradius);
                    float bottom = (float)(Center.Y + maxradius);



                    rectBorder = new SKRect(left, top, right, bottom);
                    // Creating the figure only once keeps any reference held elsewhere valid
                    // across repeated Init calls.
                    if (ElipseExtBorder == null)
                    {
                        ElipseExtBorder = new EllipseDrawingFigure();

                    }
                    ElipseExtBorder.Rectangle = rectBorder;



                }
                catch (Exception ex)
                {

                }

            }

            /// <summary>
            /// Builds the innermost border, inset by CircleDistance + 15 on every side, which also
            /// bounds the dead zone that ManageEvents ignores.
            /// </summary>
            public void InitNewBorder()
            {
                try
                {

                    this.OvalNewBorderStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalNewBorderStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,

                        IsAntialias = true



                    };


                    this.OvalNewBorderStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalNewBorderStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,

                        StrokeWidth = CircleDistance / 6,
                        StrokeMiter = 1,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt

                    };



                    // Calcolo dimensioni del rettangolo contenete l'ellisse rispetto alla locazione centrale del rettangolo
                    float left = (float)(Center.X - maxradius + CircleDistance + 15);
                    float top = (float)(Center.Y - maxradius + CircleDistance + 15);
                    float right = (float)(Center.X + maxradius - CircleDistance - 15);
                    float bottom = (float)(Center.Y + maxradius - CircleDistance - 15);



                    rectNewBorder = new SKRect(left, top, right, bottom);
                    if (ElipseNewBorder == null)
                    {
                        ElipseNewBorder = new EllipseDrawingFigure();

                    }
                    ElipseNewBorder.Rectangle = rectNewBorder;



                }
                catch (Exception ex)
                {

                }

            }


            /// <summary>
            /// Builds the outer edge of the value ring, inset 15 pixels from rectBorder; both
            /// paints use alpha 0 colors, so it is invisible unless the colors change.
            /// </summary>
            public void InitExtRect()
            {
                try
                {


                    this.OvalControlExtStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalControlExtStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true

                    };


                    this.OvalControlExtStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlExtStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,

                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = (float)2.002079,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt

                    };
                    // Calcolo dimensioni del rettangolo contenete l'ellisse rispetto alla locazione centrale del rettangolo
                    float left = (float)(Center.X - maxradius + 15);
                    float top = (float)(Center.Y - maxradius + 15);
                    float right = (float)(Center.X + maxradius - 15);
                    float bottom = (float)(Center.Y + maxradius - 15);



                    rectExternalControl = new SKRect(left, top, right, bottom);
                    if (ElipseExtControl == null)
                    {
                        ElipseExtControl = new EllipseDrawingFigure();

                    }
                    ElipseExtControl.Rectangle = rectExternalControl;


                }
                catch (Exception ex)
                {

                }

            }
            /// <summary>
            /// Builds the inner edge of the value ring, inset CircleDistance from rectBorder; like
            /// the external oval its default colors are fully transparent.
            /// </summary>
            public void InitIntRect()
            {
                try
                {


                    this.OvalControlInternStyleFillPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = OvalControlInternStyleFillColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true

                    };


                    this.OvalControlInternStyleFramePaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = OvalControlInternStyleFrameColor,
                        BlendMode = SKBlendMode.SrcOver,

                        IsAntialias = true,
                        StrokeWidth = 1,
                        StrokeMiter = (float)2.002079,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt

                    };
                    // Calcolo dimensioni del rettangolo contenete l'ellisse rispetto alla locazione centrale del rettangolo
                    float left = (float)(Center.X - maxradius + CircleDistance);
                    float top = (float)(Center.Y - maxradius + CircleDistance);
                    float right = (float)(Center.X + maxradius - CircleDistance);
                    float bottom = (float)(Center.Y + maxradius - CircleDistance);



                    rectInternalControl = new SKRect(left, top, right, bottom);
                    if (ElipseIntControl == null)
                    {
                        ElipseIntControl = new EllipseDrawingFigure();

                    }
                    ElipseIntControl.Rectangle = rectInternalControl;


                }
                catch (Exception ex)
                {

                }

            }

            /// <summary>
            /// Places the arc midway between the external and internal ovals so a stroke as wide as
            /// their radius gap fills the ring exactly.
            /// </summary>
            public void InitArc()
            {
                try
                {


                    float radiusExternCntrl = this.rectExternalControl.Width / 2;
                    float radiusInternCntrl = this.rectInternalControl.Width / 2;

                    // The radius difference equals CircleDistance - 15; with the sample values, 85
                    // - 70 = 15.
                    float deviation = (float)(radiusExternCntrl - radiusInternCntrl);
                    strokeangleWidth = deviation;
                    float offsetx = strokeangleWidth / 2;
                    // Insetting by half the stroke centres the stroke on radius 77.5 in the
                    // example, so the 15-pixel stroke covers radii 70..85.
                    rectArc = new SKRect(this.rectExternalControl.Left +
                        offsetx,
                        this.rectExternalControl.Top +
                        offsetx,
                        this.rectExternalControl.Right -
                        offsetx,
                        this.rectExternalControl.Bottom - offsetx);
                }


                catch (Exception ex)
                {

                }

            }

            /// <summary>
            /// Does nothing while IsValidW is false, which is how DrawControl blocks further drag
            /// updates after snapping to an end.
            /// </summary>
            public void SetWLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (this.IsValidW)
                    {

                        LastWLocation = location;



                        canvasView.InvalidateSurface();

                        // A drag and a tap are kept mutually exclusive: exactly one of the two
                        // state fields is White after this call.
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
                catch (Exception ex) { }
            }

            /// <summary>
            /// Runs on every repaint; it recomputes the angle from LastWLocation, converts it to a
            /// percentage, may clamp at the ends during a drag, stores the result on CurrentDriver,
            /// then draws.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {




                float floatAngleCursorRad = 90;



                // Converts the radians from getAngleFromPoint to degrees measured counterclockwise
                // from the right, in the range -180..180.
                floatAngleCursorRad = (float)((180 * getAngleFromPoint(this.LastWLocation)) / Math.PI);

                bool IsLastLocationNotOffsetted = true;

                if (this.LastWLocation.X == 0 && this.LastWLocation.Y == 0)
                {
                    IsLastLocationNotOffsetted = false;
                }



                if (IsLastLocationNotOffsetted)
                {

                    // Maps counterclockwise-from-right to clockwise-from-top: top (90) gives 0,
                    // right (0) gives 90, bottom (-90) gives 180, and upper left (135) falls in
                    // this branch giving 450 - 135 = 315.
                    if (floatAngleCursorRad > 90 && floatAngleCursorRad < 180)
                    {
                        this.angletapped = (int)Math.Round((float)(450 - floatAngleCursorRad), MidpointRounding.AwayFromZero);

                    }
                    else
                    {
                        this.angletapped = (int)Math.Round((float)(90 - floatAngleCursorRad), MidpointRounding.AwayFromZero);
                    }
                    // Keeps the sweep out of the excluded sector; with maxangle 60 anything above
                    // 300 becomes 300.
                    if (angletapped > 360 - maxangle)
                        this.angletapped = 360 - maxangle;


                }


                // Overrides the touch angle on the first draw: a stored value of 50 with maxangle
                // 60 gives 50 * 300 / 100 = 150 degrees.
                if (this.LoadDimmerOnStart)
                {
                    float lastivalueofstrippedwhite = GetValueDimmer();
                    // GetValueDimmer returns -1 on failure, in which case the angle from the touch
                    // point is kept.
                    if (lastivalueofstrippedwhite > -1)
                    {
                        this.angletapped = lastivalueofstrippedwhite * (360 - maxangle) / 100;
                    }
                    this.LoadDimmerOnStart = false;

                }


                // Inverse of the seeding formula: 150 degrees of a 300-degree range gives 50,
                // rounded half away from zero.
                float barvalue = (float)((100 * angletapped) / (360 - maxangle));

                barvalue = (float)Math.Round(barvalue, 0, MidpointRounding.AwayFromZero);




                bool IsOkvalue = true;
                if (cntrlDragging == CurrentControlManagement.White)

                {
                    // A drag that jumps from near 0 to above 90 crossed the top going
                    // counterclockwise; the value is pinned to 0 and IsValidW is cleared so
                    // further moves are ignored until the next press.
                    if (CurrentDriver.lastvaluedimmer <= 2 && barvalue > 90)
                    {
                        this.angletapped = 0;
                        IsOkvalue = false;
                        valuedimmer = 0;
                        IsValidW = false;
                        // Moves the stored point to straight above the center, which yields angle
                        // 0 on the next repaint.
                        this.LastWLocation = new SKPoint(Center.X, Center.Y - maxradius);

                    }
                    if (CurrentDriver.lastvaluedimmer >= 98 && barvalue < 10)
                    {
                        //bar is eq 360 set 0% back to 100% value
                        this.angletapped = 360 - this.maxangle;
                        IsOkvalue = false;
                        valuedimmer = 100;
                        IsValidW = false;
                        // One pixel left of the top gives about 90.6 degrees with maxradius 100,
                        // so 450 - 90.6 rounds to 359 and the clamp then reduces it to the full
                        // sweep.
                        this.LastWLocation = new SKPoint(Center.X - 1, Center.Y - maxradius);

                    }
                }


                // When an end was pinned, valuedimmer already holds 0 or 100 and the rounded
                // barvalue is discarded.
                if (IsOkvalue)
                    this.valuedimmer = barvalue;
                // Writing back here means the wrap checks above compare against the value from the
                // previous repaint.
                CurrentDriver.lastvaluedimmer = valuedimmer;

                // Stores the point in maxradius units relative to the center, e.g. (0.5, -0.5),
                // rather than in screen pixels.
                CurrentDriver.LastpointTapped1 = this.getCenterPoint(LastWLocation);

                SKPaint draftPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = arccolor,
                    BlendMode = SKBlendMode.SrcOver,

                    IsAntialias = true,
                    StrokeWidth = strokeangleWidth,
                    StrokeMiter = strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt

                };
                SKPaint draftPaint2 = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = maxareacolor,
                    BlendMode = SKBlendMode.SrcOver,

                    IsAntialias = true,
                    StrokeWidth = strokeangleWidth,
                    StrokeMiter = strokeangleWidth,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt

                };
                try
                {
                    using (SKPath path = new SKPath())
                    {

                        // Skia measures angles clockwise from the right, so -90 is the top; this
                        // paints the maxangle-degree sector just counterclockwise of the top in
                        // maxareacolor.
                        path.AddArc(rectArc, -90 - maxangle, maxangle);
                        canvas.DrawPath(path, draftPaint2);
                    }
                }
                catch (Exception ex)
                {

                }
                try
                {
                    using (SKPath path = new SKPath())
                    {
                        // Paints the value sweep clockwise from the top, matching how angletapped
                        // was derived.
                        path.AddArc(rectArc, -90, angletapped);
                        canvas.DrawPath(path, draftPaint);
                        // Above 5 percent a white dot of diameter strokeangleWidth marks the arc's
                        // end point, taken from the path's last point.
                        if (valuedimmer > 5)
                        {
                            SKPaint paintx1 = new SKPaint
                            {
                                Style = SKPaintStyle.Fill,
                                Color = new SKColor(255, 255, 255, 255),
                                BlendMode = SKBlendMode.SrcOver,

                                IsAntialias = true,
                                StrokeWidth = 2,

                                StrokeMiter = 2,
                                StrokeJoin = SKStrokeJoin.Miter,
                                StrokeCap = SKStrokeCap.Butt

                            }; // Center dot   
                            canvas.DrawCircle(path.LastPoint.X, path.LastPoint.Y, strokeangleWidth / 2, paintx1);

                        }
                    }
                }
                catch (Exception ex)
                {

                }
                /// Print values of the control






                SKColor colorText = new SKColor(255, 255, 255, 255);

                // With maxradius 100 and the default divisors, the value text is 50 and the label
                // 33.3 pixels high.
                float maxradiusInt1 = maxradius / TextScaleDivisor;
                float maxradiusInt2 = maxradius / LabelsScaleDivisor;

                SKPaint paint1 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = colorText,
                    BlendMode = SKBlendMode.SrcOver,

                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = maxradiusInt1,


                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,


                };





                SKPaint paint2 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = colorText,
                    BlendMode = SKBlendMode.SrcOver,

                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = maxradiusInt2,


                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,


                };


                // Outlines are drawn after the arcs, so they lie on top of them; the text is drawn
                // last.
                DrawOutlineControl(canvas);



                String strValue = this.valuedimmer.ToString() + "%";
                // Centered horizontally; the baseline sits one text height below the center,
                // placing the value under the middle while the label sits above it.
                canvas.DrawText(strValue, Center.X, Center.Y + maxradiusInt1, paint1);


                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y - maxradiusInt2, paint2);








            }


            /// <summary>
            /// Returns the driver's white level as a percentage, or -1 if an exception occurs;
            /// DrawControl calls it only on the first repaint.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal dimmervaluetoconvert = decimal.MinusOne;
                    // Divides the stored white level by 10 to get a percentage, so 750 becomes 75.
                    dimmervaluetoconvert = Convert.ToDecimal(CurrentDriver.BllWhiteValue / 10); //BLL €[0,1000]

                    // A driver reported as off always reads as 0, whatever level is stored.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        dimmervaluetoconvert = 0;
                    }
                    else
                    {
                        if (dimmervaluetoconvert != 0)
                        {
                            // A saved pre-switch-off level takes precedence once and is then reset
                            // to -1, so later reads fall back to the stored white level.
                            if (CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                            {
                                dimmervaluetoconvert = CurrentDriver.DimmerValueBeforeSwitchOff;
                                CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                            }

                        }


                    }

                    return (float)dimmervaluetoconvert;
                }
                catch (Exception ex)
                {

                }
                return -1;
            }

            /// <summary>
            /// Draws the outer border stroke, the external and internal ovals (fill then frame) and
            /// the inner border stroke, in that order, with the paints set up by the Init methods.
            /// </summary>
            public virtual void DrawOutlineControl(SKCanvas canvas)
            {
                try
                {

                    //////// OVAL BORDER STYLE
                    canvas.DrawOval(rectBorder, OvalBorderStyleFramePaint);

                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFillPaint);
                    canvas.DrawOval(rectExternalControl, OvalControlExtStyleFramePaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFillPaint);
                    canvas.DrawOval(rectInternalControl, OvalControlInternStyleFramePaint);

                    canvas.DrawOval(rectNewBorder, OvalNewBorderStyleFramePaint);

                }
                catch (Exception ex) { }


            }


            /// <summary>
            /// Sets isChanged only when someone is listening; the e argument is ignored and null is
            /// always passed on.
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
                catch (Exception ex) { }
            }

            /// <summary>
            /// Get the angle in Radian between location and Center
            /// </summary>
            /// <param name="locationreference"></param>
            /// <returns></returns>
            public float getAngleFromPoint(SKPoint locationreference)
            {
                try
                {


                    float X = (float)(locationreference.X - Center.X);

                    // The Y difference is reversed because screen Y grows downward; this makes
                    // above the center a positive angle, e.g. a point straight above gives π/2.
                    return (float)Math.Atan2(Center.Y - locationreference.Y, X);
                }
                catch (Exception ex) { return 0; }
            }



            /// <summary>
            /// Convert in degree
            /// </summary>
            /// <returns></returns>
            public decimal getDegreeToRadian(double angle)
            {
                // Multiplies by 180/π, so its input is taken as radians and its result is in
                // degrees.
                return (decimal)(180 / Math.PI * angle);
            }

            /// <summary>
            /// Convert in Radian
            /// </summary>
            /// <returns></returns>
            public decimal getRadianToDegree(double angle)
            {
                // Multiplies by π/180, so its input is taken as degrees and its result is in
                // radians.
                return (decimal)((angle) * (Math.PI / 180));
            }

            /// <summary>
            /// Calculate X,Y with correct sign from angle in radiant and module giving the center relative coordinate system
            /// </summary>
            /// <returns></returns>
            public SKPoint getPointFromAngle(float angleRadian, float module)
            {
                // The result is an offset from the origin, not a screen point; Center is not added
                // and Y is not flipped.
                float x = 0;
                float y = 0;
                try
                {
                    x = (float)(module * Math.Cos(angleRadian));
                    y = (float)(module * Math.Sin(angleRadian));
                }
                catch (Exception ex) { }
                return new SKPoint(x, y);





            }

            /// <summary>
            /// Accepts a press only in the ring between the outer and inner hit ellipses; moves
            /// count only after such a press or drag, and a release ends the interaction.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {




                switch (args.Type)
                {

                    case TouchTracking.TouchActionType.Pressed:
                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseNewBorder.IsInEllipse(location))
                        {
                            // Re-enables updates that DrawControl may have blocked after an end
                            // snap, so each new press can move the value again.
                            this.IsValidW = true;
                            SetWLocation(location, false);
                        }

                        break;

                    case TouchTracking.TouchActionType.Moved:

                        // Requires that this control already owns the gesture, so a finger that
                        // pressed elsewhere and slides into the ring is ignored.
                        if ((this.cntrlDragging == CurrentControlManagement.White || this.cntrTapped == CurrentControlManagement.White)
                            && ElipseExtBorder.IsInEllipse(location) && !ElipseNewBorder.IsInEllipse(location))
                        {
                            SetWLocation(location, true);


                        }
                        break;


                    case TouchTracking.TouchActionType.Released:

                        this.Isreleased = true;


                        // Raises one final change notification only if this control handled the
                        // gesture, then clears both states so the next Moved is ignored until a
                        // new press.
                        if (cntrlDragging != CurrentControlManagement.Nothing ||
                            cntrTapped != CurrentControlManagement.Nothing)
                        {



                            OnLocationChanged(this, null);
                        }

                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;


                        break;



                }
            }



            /// <summary>
            /// Given a point relative on screen give the value of X,Y from center of our block
            /// </summary>
            /// <param name="relativepoint"></param>
            /// <returns></returns>
            public SKPoint getCenterPoint(SKPoint relativepoint)
            {
                // Divides by maxradius so a point on the outer border is at distance 1: with
                // Center (200,200) and maxradius 100, (250,150) becomes (0.5,-0.5).
                return new SKPoint((float)(relativepoint.X - Center.X) / this.maxradius,
                    (float)(relativepoint.Y - Center.Y) / this.maxradius);


            }

            /// <summary>
            /// Given a point from center give the value of X,Y relative screen
            /// </summary>
            /// <param name="pointfromCenter"></param>
            /// <returns></returns>
            public SKPoint getRelativePoint(SKPoint pointfromCenter)
            {
                // Inverse of getCenterPoint: (0.5,-0.5) maps back to (250,150) with the same
                // center and radius.
                return new SKPoint((float)(Center.X + pointfromCenter.X * maxradius),
                    (float)(Center.Y + pointfromCenter.Y * maxradius));


            }


            /// <summary>
            /// Explicit interface members route through the virtual methods, so overrides in
            /// derived classes are used through ICUstomControl.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }


            void ICUstomControl.Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
            }





            public virtual ControlDriver controltype
            {
                get
                {

                    return ControlDriver.W;
                }
            }




            /// <summary>
            /// Maps the interface value to CurrentDriver.lastvaluedimmer, which DrawControl updates
            /// on each repaint, rather than to this class's valuedimmer field.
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

            public int whitechannel { get; set; }
            public Guid Id { get; set; }
            public bool IsLampOn { get; set; }

            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; }
            public virtual bool isChanged { get; set; }
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }
        }

        private partial class RGBControl : BaseControl
        {

            EllipseDrawingFigure ElipseRGB;
            float deviationSelector;
            public bool rgbInitialized;
            SKRect rectRGBControl;
            SKPaint OvalControlRGBFramePaint;
            SKBitmap bmpRGBPallette;
            float bmpOffsetX;
            float bmpOffsetY;
            SKPoint LastRGBLocationOffset;
            SKPoint LastRGBlocationNONoffset;
            /// <summary>
            /// Overrides the base W type so callers can tell this control apart from the white
            /// dimmer.
            /// </summary>
            public override ControlDriver controltype
            {
                get
                {

                    return ControlDriver.RGB;
                }
            }

        }
    }
}
