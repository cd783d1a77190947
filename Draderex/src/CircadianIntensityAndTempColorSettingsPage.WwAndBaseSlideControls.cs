/*
 * Draws and handles touch for two controls on a settings page. One is a ring whose left arc shows
 * a "direct" percentage and whose right arc shows an "indirect" percentage. The other is a
 * horizontal slider whose cursor shows an intensity percentage. Touch handlers only store the
 * touched point, mark which gesture is active and request a repaint. The draw methods then turn
 * the stored point into a percentage, clamp it to 0..100 and write the value and point back into
 * the driver objects. Stored driver values are loaded once, on the first draw after their load
 * flags are set, and the Released event raises LocationChanged and resets the gesture trackers.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        #region BaseClasses

        private partial class WWControl: BaseControl
        {
            /// <summary>
            /// Paints the ring outline and divider lines, then both value arcs, then both
            /// percentages with their labels. DrawwDirectControl and DrawwInDirectControl also
            /// recompute the percentages and write them to the drivers, so the text drawn
            /// afterwards shows the values from this same pass.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                try
                {
                    // The outline has its own try block, so a failure while drawing it still lets
                    // the value arcs and the text be drawn.
                    try
                    {
                        SKPaint wwBackGroundPaintB = new SKPaint
                        {
                            Style = SKPaintStyle.Stroke,
                            Color = arccolor,
                            BlendMode = SKBlendMode.SrcOver,
                            IsAntialias = true,
                            StrokeWidth = 2,
                            StrokeMiter = 0,
                            StrokeJoin = SKStrokeJoin.Round,
                            StrokeCap = SKStrokeCap.Butt
                        };
                        // Each outline is two 172-degree arcs starting at -90 + wwangle and 90 +
                        // wwangle, which leaves two 8-degree gaps. With wwangle 10 the arcs run
                        // -80 to 92 and 100 to 272. The same pair is traced on the border
                        // rectangle with the frame paint, then on the external and internal
                        // rectangles with the 2-pixel stroke.
                        using (SKPath p1 = new SKPath())
                        {
                            p1.AddArc(rectBorder, -90 + wwangle, 172f);
                            p1.AddArc(rectBorder, 90 + wwangle, 172f);

                            canvas.DrawPath(p1, OvalBorderStyleFramePaint);
                        }
                        using (SKPath p1 = new SKPath())
                        {
                            p1.AddArc(rectExternalControl, -90 + wwangle, 172);
                            p1.AddArc(rectExternalControl, 90 + wwangle, 172);

                            canvas.DrawPath(p1, wwBackGroundPaintB);
                        }

                        using (SKPath p1 = new SKPath())
                        {
                            p1.AddArc(rectInternalControl, -90 + wwangle, 172f);
                            p1.AddArc(rectInternalControl, 90 + wwangle, 172f);

                            canvas.DrawPath(p1, wwBackGroundPaintB);
                        }
                        // Half of each height serves as the radius. The divider segments join the
                        // outer and inner rings at wwangle degrees either side of the vertical
                        // axis, so sine gives the horizontal offset and cosine the vertical one.
                        // For example, wwangle 30 and rExt 100 give distye 50 and distxe about
                        // 86.6.
                        float rExt = rectExternalControl.Height / 2;
                        float rint = rectInternalControl.Height / 2;
                        float distxe = Convert.ToSingle(rExt * Math.Cos(wwangle * Math.PI / 180));
                        float distye = Convert.ToSingle(rExt * Math.Sin(wwangle * Math.PI / 180));


                        float distxi = Convert.ToSingle(rint * Math.Cos(wwangle * Math.PI / 180));
                        float distyi = Convert.ToSingle(rint * Math.Sin(wwangle * Math.PI / 180));

                        float x1 = Center.X - distye;
                        float x1b = Center.X + distye;

                        float x2 = Center.X - distyi;
                        float x2b = Center.X + distyi;

                        float y1 = Center.Y - distxe;
                        float y1b = Center.Y + distxe;

                        float y2 = Center.Y - distxi;
                        float y2b = Center.Y + distxi;
                        // Left-hand dividers, from the outer ring to the inner ring, at the top
                        // (y1) and at the bottom (y1b).
                        canvas.DrawLine(x1, y1, x2, y2, wwBackGroundPaintB);
                        canvas.DrawLine(x1, y1b, x2, y2b, wwBackGroundPaintB);

                        // Right-hand dividers, mirroring the left pair across Center.X.
                        canvas.DrawLine(x1b, y1, x2b, y2, wwBackGroundPaintB);
                        canvas.DrawLine(x1b, y1b, x2b, y2b, wwBackGroundPaintB);
                    }
                    catch (Exception ex)
                    {}

                    // Both value arcs share this paint, stroked at strokeangleWidth.
                    var wDirectBackGroundPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = arccolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = strokeangleWidth,
                        StrokeMiter = strokeangleWidth,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap =  SKStrokeCap.Butt
                    };
                    // Keep this order: these two calls update lastvaluewwDirect and
                    // lastvalueInDirect, which the text below reads.
                    DrawwDirectControl(canvas, wDirectBackGroundPaint);

                    DrawwInDirectControl(canvas, wDirectBackGroundPaint);
                    SkiaSharp.SKColor WColor = new SKColor(255, 255, 255, 255);

                    // Font sizes scale with maxradius. A radius of 200 gives 25 for the
                    // percentages and 20 for the labels.
                    float width = maxradius / 8f;
                    float widthheight = maxradius / 10f;

                    var txtWPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = WColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName(
                                        "Arial",
                                        SKTypefaceStyle.Bold),
                        TextSize = width,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                    };

                    var txtWPaintLbl = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = WColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName(
                                        "Arial",
                                        SKTypefaceStyle.Normal),
                        TextSize = widthheight,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                    };
                    // The direct text sits a quarter of the inner width left of center and the
                    // indirect text a quarter to the right. In each case the value is placed a
                    // sixth of the inner height above center and the label a sixth below.
                    var txtWDirect = CurrentDriver.lastvaluewwDirect.ToString() + "%";
                    canvas.DrawText(txtWDirect, Center.X - (rectInternalControl.Width / 4), Center.Y - (rectInternalControl.Height / 6), txtWPaint);
                    canvas.DrawText(AppResources.txtDirect, Center.X - (rectInternalControl.Width / 4), Center.Y + (rectInternalControl.Height / 6), txtWPaintLbl);

                    var txtWIndDirect = CurrentDriverIndirect.lastvalueInDirect.ToString() + "%";
                    canvas.DrawText(txtWIndDirect, Center.X + (rectInternalControl.Width / 4), Center.Y - (rectInternalControl.Height / 6), txtWPaint);
                    canvas.DrawText(AppResources.txtIndirect, Center.X + (rectInternalControl.Width / 4), Center.Y + (rectInternalControl.Height / 6), txtWPaintLbl);
                }
                catch (Exception ex)
                {}
            }

            /// <summary>
            /// Intentionally empty: the ring has no separate outline pass.
            /// </summary>
            public override void DrawOutlineControl(SKCanvas canvas)
            {}

            /// <summary>
            /// Turns the last left-side touch into the direct percentage, applies end snapping
            /// while dragging, stores the result in CurrentDriver and draws the arc. valueRedAngle
            /// is in degrees on the same scale as the arc's end angle, wrapped into -180..180.
            /// angle is the value handed to Math.Cos and Math.Sin, which take radians.
            /// </summary>
            void DrawwDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float valueRed = 0;
                float valueRedAngle = 80;
                bool isSetStart = false;
                
                double angle = -getAngleFromPoint(LastwwDirectLocation);
                // Degrees of arc per percent: the usable half-circle minus wwangle at each end.
                // With wwangle 10 this is 160 / 100 = 1.6.
                float temp = (180f - (wwangle * 2f)) / 100f;
                
                bool InternalChange = true;

                // One-time load of the stored dimmer. A result of -1 means nothing is stored, and
                // the current valuedimmerDirect is kept.
                if(loaddimmerDirect)
                {
                    float value = GetValueDimmerDirect();

                    if (value > -1)
                    {
                        valuedimmerDirect = value;
                    }
                    loaddimmerDirect = false;
                }
                // On the first pass the position comes from the stored value, not from the touch.
                // Each formula gives the arc end angle 270 - wwangle - v*temp, with 360 subtracted
                // below 50 to stay in -180..180. With wwangle 10: v 25 gives -140, v 50 gives 180,
                // v 75 gives 140 and v 100 gives 100.
                if (!wwdirectinitialized)
                {
                    LastwwDirectLocation = getRelativePoint(CurrentDriver.LastpointTapped1);

                    if(valuedimmerDirect == 0)
                    {
                        valueRedAngle = -90;
                    }
                    else if (valuedimmerDirect >= 50)
                    {
                        valueRedAngle = -wwangle - (valuedimmerDirect * temp) + 270;
                    }
                    else if (valuedimmerDirect > 0)
                    {
                        valueRedAngle = -wwangle - (valuedimmerDirect * temp) - 90;
                    }


                // InternalChange false keeps the touch-derived conversion below from overwriting
                // this angle. isSetStart moves LastwwDirectLocation onto the value's position.
                angle = (float)getRadianToDegree(valueRedAngle);
                    wwdirectinitialized = true;
                    InternalChange = false;

                    isSetStart = true;
                }


                if (InternalChange)
                {
                    // On later passes the angle derived from the last touch is converted back to
                    // the degree scale of valueRedAngle.
                    valueRedAngle = (float)getDegreeToRadian(angle);
                }

                // This inverts the formulas above. Angles in (-90 - wwangle, 90 + wwangle), the
                // right side, read 0. With wwangle 10, -140 gives |(-140 + 100) / 1.6| = 25. 140
                // gives 50 + 40 / 1.6 = 75. 100 gives 100.
                if (valueRedAngle > -90 - wwangle && valueRedAngle < 90 + wwangle)
                {
                    valueRed = 0;
                }
                else if (valueRedAngle < -90 + wwangle)
                {
                    valueRed = (float)Math.Round(Math.Abs(((valueRedAngle + 90 + wwangle) / temp)), 0, MidpointRounding.AwayFromZero);
                }
                else
                {
                    valueRed = (float)Math.Round(50 + ((180 - valueRedAngle) / temp), 0, MidpointRounding.AwayFromZero);
                }
                bool changevalue = true;
                // Snapping applies only while the direct side is being dragged. If the value was
                // under 10 and the angle enters (-90 - wwangle, 0), it is pinned to 0 at -90. If
                // the value was over 90 and the angle enters (0, 90 + wwangle), it is pinned to
                // 100. Clearing IsValidDirect makes SetwwDirectLocation ignore further moves until
                // a new left-side press.
                if (cntrlDragging == CurrentControlManagement.wwDirect)
                {
                    if (CurrentDriver.lastvaluewwDirect < 10 && valueRedAngle > -90 - wwangle && valueRedAngle < 0)
                    {
                        changevalue = false;
                        valuedimmerDirect = 0;
                        IsValidDirect = false;
                        isSetStart = true;
                        valueRedAngle = -90;
                        angle = (float)getRadianToDegree(-90);
                    }
                    if (CurrentDriver.lastvaluewwDirect > 90 && valueRedAngle < 90 + wwangle && valueRedAngle > 0)
                    {
                        changevalue = false;
                        valuedimmerDirect = 100;
                        IsValidDirect = false;
                        isSetStart = true;
                        valueRedAngle = 90 + wwangle;
                        angle = (float)getRadianToDegree(valueRedAngle);
                    }
                    
                }

                // Without snapping, the touch-derived percentage is taken.
                if (changevalue)
                {
                    valuedimmerDirect = valueRed;
                }

                // Keeps the stored percentage within 0..100 whatever angle was computed.
                if (valuedimmerDirect > 100)
                    valuedimmerDirect = 100;
                if (valuedimmerDirect < 0)
                    valuedimmerDirect = 0;

                // A point at distance maxradius from Center along angle. It is used only when
                // isSetStart places the handle at a value-derived position.
                float x = (float)(maxradius * Math.Cos(angle));
                float y = (float)(maxradius * Math.Sin(angle));

                if (isSetStart)
                {
                    LastwwDirectLocation = new SKPoint(Center.X + x, Center.Y + y);
                }

                
                // The rounded percentage and the point passed through getCenterPoint are kept on
                // the driver. The first-pass branch reads that point back through
                // getRelativePoint.
                CurrentDriver.lastvaluewwDirect = (float)Math.Round(valuedimmerDirect, 0, MidpointRounding.AwayFromZero); 
                CurrentDriver.LastpointTapped1 = getCenterPoint(LastwwDirectLocation);


                try
                {
                    using (SKPath p1 = new SKPath())
                    {
                        // The arc starts at 270 - wwangle and sweeps counterclockwise by
                        // value*temp. With wwangle 10 and value 50 it runs from 260 to 180.
                        p1.AddArc(rectArc, 270 - wwangle, -valuedimmerDirect * temp);

                        canvas.DrawPath(p1, arcPaint);
                    }
                }
                catch (Exception ex)
                {

                }
            }

            /// <summary>
            /// Right-side counterpart of DrawwDirectControl. Here the arc grows clockwise from -90
            /// + wwangle, and the result goes to CurrentDriverIndirect.
            /// </summary>
            void DrawwInDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float valueRed = 0;
                float valueRedAngle = 80;
                bool isSetStart = false;

                double angle = -getAngleFromPoint(LastwwInDirectLocation);
                float temp = (180f - (wwangle * 2f)) / 100f;
                bool InternalChange = true;

                // One-time load of the stored indirect dimmer, where -1 keeps the current value.
                if (loaddimmerIndirect)
                {
                    float value = GetValueDimmerInDirect();

                    if (value > -1)
                    {
                        valueDimmerIndirect = value;
                    }
                    loaddimmerIndirect = false;
                }
                // The first-pass end angle is -90 + wwangle + v*temp. With wwangle 10: v 0 gives
                // -80, v 50 gives 0 and v 100 gives 80.
                if (!wwindirectinitialized)
                {
                    LastwwInDirectLocation = getRelativePoint(CurrentDriverIndirect.LastpointTapped1);

                    if(valueDimmerIndirect == 0)
                    {
                        valueRedAngle = -90 + wwangle;
                    }
                    else
                    {
                        valueRedAngle = wwangle + (valueDimmerIndirect * temp) - 90;
                    }


                // Same role as in the direct method: use the value's position and move the handle
                // there.
                angle = (float)getRadianToDegree(valueRedAngle);
                    wwindirectinitialized = true;
                    InternalChange = false;

                    isSetStart = true;
                }


                if (InternalChange)
                {
                    valueRedAngle = (float)getDegreeToRadian(angle);
                }

                // The band (-90 - wwangle, -90 + wwangle) around the top reads 0. Positive angles
                // give 50 + a / temp, so 80 gives 100. Other angles give 50 - |a / temp|, so -40
                // gives 25. Left-side angles such as -140 give negative results, which the clamp
                // below turns into 0. This last branch uses Math.Round's default rounding to even.
                if (valueRedAngle > -90 - wwangle && valueRedAngle < -90 + wwangle)
                {
                    valueRed = 0;
                }
                else if (valueRedAngle > 0)
                {
                    valueRed = (float)Math.Round(Math.Abs((valueRedAngle / temp) + 50), 0, MidpointRounding.AwayFromZero);
                }
                else
                {
                    valueRed = (float)Math.Round(50 - Math.Abs(valueRedAngle / temp));
                }
                bool changevalue = true;
                // Snapping while the indirect side is dragged. Under 10 with the angle in (-180,
                // -90 + wwangle) pins the value to 0 at -90. Over 90 with the angle in (90 -
                // wwangle, 180) pins it to 100 at 90 + wwangle. Both validity flags are cleared,
                // so neither side follows moves until the next press.
                if (cntrlDragging == CurrentControlManagement.wwIndirect)
                {
                    if (CurrentDriverIndirect.lastvalueInDirect < 10 && valueRedAngle < -90 + wwangle && valueRedAngle > -180)
                    {
                        changevalue = false;
                        valueDimmerIndirect = 0;
                        IsValidIndirect = false;
                        IsValidDirect = false;
                        isSetStart = true;
                        valueRedAngle = -90;
                        angle = (float)getRadianToDegree(-90);
                    }
                    if (CurrentDriverIndirect.lastvalueInDirect > 90 && valueRedAngle > 90 - wwangle && valueRedAngle < 180)
                    {
                        changevalue = false;
                        valueDimmerIndirect = 100;
                        IsValidDirect = false;
                        IsValidIndirect = false;
                        isSetStart = true;
                        valueRedAngle = 90 + wwangle;
                        angle = (float)getRadianToDegree(valueRedAngle);
                    }

                }

                if (changevalue)
                {
                    valueDimmerIndirect = valueRed;
                }

                // Clamps the indirect percentage to 0..100, which also covers the out-of-range
                // results of the branches above.
                if (valueDimmerIndirect > 100)
                    valueDimmerIndirect = 100;
                if (valueDimmerIndirect < 0)
                    valueDimmerIndirect = 0;

                float x = (float)(maxradius * Math.Cos(angle));
                float y = (float)(maxradius * Math.Sin(angle));

                if (isSetStart)
                {
                    LastwwInDirectLocation = new SKPoint(Center.X + x, Center.Y + y);
                }


                // Stores the rounded indirect percentage and touch point on the indirect driver,
                // for reading back on a first pass.
                CurrentDriverIndirect.lastvalueInDirect = (float)Math.Round(valueDimmerIndirect, 0, MidpointRounding.AwayFromZero);
                CurrentDriverIndirect.LastpointTapped1 = getCenterPoint(LastwwInDirectLocation);

                try
                {
                    using (SKPath p1 = new SKPath())
                    {
                        // With wwangle 10 and value 50 the arc runs from -80 to 0.
                        p1.AddArc(rectArc, -90 + wwangle, valueDimmerIndirect * temp);

                        canvas.DrawPath(p1, arcPaint);
                    }
                }
                catch (Exception ex)
                {

                }


            }

            /// <summary>
            /// Sends ring touches to one side. A press picks the side by X relative to Center,
            /// moves update only the side picked by that press, and release notifies listeners and
            /// clears the trackers.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // Only presses in the band between the outer border ellipse and the inner
                        // ellipse count. Touches in the middle or outside the ring are ignored.
                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            // Setting one validity flag and clearing the other ensures that only
                            // the pressed side follows the gesture.
                            if (location.X > Center.X)
                            {
                                IsValidIndirect = true;
                                IsValidDirect = false;
                                SetwwIndirectLocation(location, false);
                            }
                            else
                            {
                                IsValidDirect = true;
                                IsValidIndirect = false;
                                SetwwDirectLocation(location, false);
                            }
                        }


                        break;

                    case TouchActionType.Moved:
                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            // The | operator evaluates both sides but gives the same result as ||.
                            // If a right-side drag crosses into the left half with Y between
                            // Center.Y/4 and Center.Y*7/4 (50..350 when Center.Y is 200), the
                            // indirect side stops following. Outside that band this check leaves
                            // the flag unchanged.
                            if (cntrlDragging == CurrentControlManagement.wwIndirect |
                                cntrTapped == CurrentControlManagement.wwIndirect)
                            {
                                if (location.X < Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + (3 * Center.Y / 4))
                                {
                                    IsValidIndirect = false;
                                }
                                SetwwIndirectLocation(location, true);
                            }

                            // Mirror check for a left-side drag crossing to the right half.
                            if (cntrlDragging == CurrentControlManagement.wwDirect |
                                cntrTapped == CurrentControlManagement.wwDirect)
                            {
                                if (location.X > Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + (3 * Center.Y / 4))
                                {
                                    IsValidDirect = false;
                                }
                                SetwwDirectLocation(location, true);
                            }
                        }

                        break;

                    // LocationChanged is raised only if a tap or drag was active. Both trackers
                    // are then reset, so moves do nothing until the next accepted press.
                    case TouchActionType.Released:
                        {
                            Isreleased = true;
                            if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                            {
                                OnLocationChanged(this, null);
                            }
                                
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }

                        break;
                }
            }

            /// <summary>
            /// Stores the raw touch only while IsValidIndirect is set. The percentage itself is
            /// derived during the repaint that InvalidateSurface requests. isdragging decides which
            /// tracker holds wwIndirect, and either way Moved keeps routing here. ischangedIndirect
            /// keeps isChanged true.
            /// </summary>
            void SetwwIndirectLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidIndirect)
                    {
                        LastwwInDirectLocation = location;
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            cntrlDragging = CurrentControlManagement.wwIndirect;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.wwIndirect;
                        }

                        ischangedIndirect = true;
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Direct-side counterpart: stores the point while IsValidDirect is set, records tap or
            /// drag, sets ischangedDirect and raises the change event.
            /// </summary>
            void SetwwDirectLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidDirect)
                    {
                        LastwwDirectLocation = location;
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            cntrlDragging = CurrentControlManagement.wwDirect;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.wwDirect;
                        }

                        ischangedDirect = true;
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex)
                {
                }
            }

            /// <summary>
            /// Returns BllWhiteValue scaled down by ten (750 gives 75), but only when WhiteValue is
            /// not negative. It returns -1 otherwise or on an exception, which callers read as no
            /// stored value.
            /// </summary>
            public float GetValueDimmerDirect()
            {
                try
                {
                    if (CurrentDriver.WhiteValue > -1)
                    {
                        return CurrentDriver.BllWhiteValue / 10;
                    }
                }
                catch (Exception ex)
                {
                }
                return -1;
            }

            /// <summary>
            /// Same as GetValueDimmerDirect, but reads from CurrentDriverIndirect.
            /// </summary>
            public float GetValueDimmerInDirect()
            {
                try
                {
                    if (CurrentDriverIndirect.WhiteValue > -1)
                    {
                        return CurrentDriverIndirect.BllWhiteValue / 10;
                    }
                }
                catch (Exception ex)
                {
                }
                return -1;
            }

            /// <summary>
            /// The getter is true when either side has moved or the base flag is set. Setting true
            /// sets the base flag. Setting false clears the base flag only when neither side flag
            /// is set, and this setter does not clear the side flags themselves.
            /// </summary>
            public override bool isChanged 
            { get
                {
                    if(ischangedDirect || ischangedIndirect || base.isChanged)
                    {
                        return true;
                    }
                    return false;
                }
                set
                {
                    if(value)
                    {
                        base.isChanged = true;
                        return;
                    }

                    if(!ischangedDirect && !ischangedIndirect)
                    {
                        base.isChanged = false;
                    }
                }
            }
        }
        /// <summary>
        /// A horizontal slider. A touch stores a point, DrawControl maps its X to 0..100, draws a
        /// rounded gradient bar with a circular cursor, and writes the percentage and cursor point
        /// to CurrentDriver.
        /// </summary>
        private class BaseSlideControl :ICUstomControl
        {
            /// <summary>
            /// The view repainted after every accepted touch.
            /// </summary>
            public SKCanvasView canvasView;
            /// <summary>
            /// cntrlDragging and cntrTapped record whether the current gesture on this control is a
            /// drag or a tap. Released resets both to Nothing.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;

            /// <summary>
            /// Center of the bar and anchor for the text drawn below it.
            /// </summary>
            public SKPoint Center;
           
            public SKRect rectBorder;

            SKColor borderclr = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// The gradient runs from fillclr1, with alpha 0, at the left end to opaque white
            /// fillclr2 at the right.
            /// </summary>
            SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            SKColor fillclr2 = new SKColor(255, 255, 255, 255);
            SKColor cursorclr = new SKColor(255, 255, 255, 100);

            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }
            /// <summary>
            /// When set, the next DrawControl places the cursor from the stored dimmer and then
            /// clears this flag.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            
            
            float strokeWith = 2f;

            float CircleDistance;
            float CntrlHeight;

            
            public SKRect rectExternal;

            public float CursorRadius = 10f;
            /// <summary>
            /// The last accepted touch. The default (0,0) means no touch yet.
            /// </summary>
            public SKPoint LastWLocation;


            public float valuedimmer;

            /// <summary>
            /// kintensity is percent per pixel and kinverse is pixels per percent. Both are set by
            /// InitBorder.
            /// </summary>
            float kintensity;
            float kinverse;
            /// <summary>
            /// The cursor's X position, kept between draws.
            /// </summary>
            public float XPosTapped;

            public float maxradius;

            public bool IsValidW = true;

            #region Utilities
            /// <summary>
            /// Doubled in InitBorder to give the padding of the touch area.
            /// </summary>
            int percincreaseareaandcursor = 100;

            SKSize szradiusrounded = new SKSize(10, 10);
            /// <summary>
            /// Center, maxradius, CircleDistance and CntrlHeight are set before InitBorder runs
            /// because it reads them. The text divisors default to 8 and 10.
            /// </summary>
            public BaseSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
            {
                Id = Guid.NewGuid();
                Center = center;
                maxradius = radiusMax;
                CircleDistance = Distancebetweencircle;
                canvasView = skview;
                CurrentDriver = curdriver;
                IsLampOn = false;
                CircleDistance = Distancebetweencircle;
                CntrlHeight = cntrlheight;

                InitBorder();

                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;

                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }


            /// <summary>
            /// The bar extends maxradius - CircleDistance either side of Center.X and CntrlHeight
            /// above and below Center.Y. For center (200,300), maxradius 150, CircleDistance 20 and
            /// CntrlHeight 10, the bar is 70..330 by 290..310. The touch area grows by 200 pixels
            /// sideways and by 200% of the height vertically, giving -130..530 by 250..350.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();
                    float left = Convert.ToSingle(Center.X - maxradius + CircleDistance);
                    float top = Convert.ToSingle(Center.Y - CntrlHeight);
                    float right = Convert.ToSingle(Center.X + maxradius - CircleDistance);
                    float bottom = Convert.ToSingle(Center.Y + CntrlHeight);

                    rectBorder = new SKRect(left, top, right, bottom);

                    int percent = percincreaseareaandcursor * 2;

                    rectExternal = new SKRect(left - percent, top - (percent * rectBorder.Height / 100), right + percent, bottom + (percent * rectBorder.Height / 100));

                    // With a 260-pixel width, kintensity is about 0.385 percent per pixel and
                    // kinverse is 2.6 pixels per percent.
                    kintensity = 100 / rectBorder.Width;
                    kinverse = rectBorder.Width / 100;

                    // The cursor radius is 110% of the bar height, so 22 for a height of 20.
                    // Corner radii of half the height give rounded ends.
                    CursorRadius = rectBorder.Height + (10 * rectBorder.Height / 100);
                    szradiusrounded = new SKSize(rectBorder.Height/2,rectBorder.Height / 2);

                }
                catch (Exception ex)
                {
                }
            }
            #endregion

            public event EventHandler LocationChanged;



           

            /// <summary>
            /// Stores the touch only while IsValidW is set, records whether it is a tap or a drag
            /// so Moved keeps routing here, requests a repaint and raises the change event.
            /// </summary>
            public  void SetWLocation(SKPoint location, bool isdragging)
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
            /// isChanged is set and the event raised only when a handler is attached. With no
            /// subscriber, nothing is marked as changed.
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
            /// Flow: touch X becomes a percentage, is clamped and becomes the cursor X. The first
            /// draw may override this from the stored dimmer. The percentage is then recomputed
            /// from the cursor X, rounded and written to the driver.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {
                float value = 0;

                value = GetIntensityfromcoordinate(LastWLocation);

                // With no touch yet, XPosTapped keeps its previous value.
                bool reOrganize = true;
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    reOrganize = false;
                }

                if (reOrganize)
                {
                    if (value > 100)
                    {
                        value = 100;
                    }

                    if (value < 0)
                    {
                        value = 0;
                    }

                    // With bar left 70 and width 260, a touch at X 200 gives 50% and a cursor at
                    // 200. A touch past the right end clamps to 100%, putting the cursor at 330.
                    XPosTapped = rectBorder.Left + (value * kinverse);
                }

                // Applied once. A result of -1 keeps the position already computed.
                if(LoadDimmerOnStart)
                {
                    float valuedimier = GetValueDimmer();

                    if (valuedimier > -1)
                    {
                        XPosTapped = rectBorder.Left + (valuedimier * kinverse);
                    }
                    LoadDimmerOnStart = false;
                }
                // The cursor is centered vertically on the bar.
                var dimmerpoint = new SKPoint(XPosTapped, rectBorder.Top + (rectBorder.Height / 2));


                // Recomputing from the cursor ensures the driver gets the same rounded percentage
                // that is displayed.
                float dimm = (float)Math.Round(GetIntensityfromcoordinate(dimmerpoint), 0, MidpointRounding.AwayFromZero);
                valuedimmer = dimm;
                CurrentDriver.lastvaluedimmer = valuedimmer;
                CurrentDriver.LastpointTapped1 = dimmerpoint;

                var cntrlBorderPaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };

                var cntrlCursor = new SKPaint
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
                    // Draws the border first, then the gradient fill on the same rounded
                    // rectangle, then the cursor on top.
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, cntrlBorderPaint);
                    using (var wwStaturationPaint = new SKPaint())
                    {
                        wwStaturationPaint.Shader = SKShader.CreateLinearGradient(
                                   new SKPoint(rectBorder.Left, rectBorder.Top),
                                   new SKPoint(rectBorder.Right, rectBorder.Top),
                                   new SKColor[] { fillclr1, fillclr2 },
                                   new float[] { 0, 1 },
                                   SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, wwStaturationPaint);
                    }
                }
                catch (Exception ex)
                { }

                try
                {
                    canvas.DrawCircle(dimmerpoint, CursorRadius, cntrlCursor);
                }
                catch (Exception ex)
                {

                }

                SkiaSharp.SKColor wwColor = new SKColor(255, 255, 255, 255);

                // With maxradius 200 and the default divisors, the value text is 25 high and the
                // label 20.
                float width = maxradius / (TextScaleDivisor);
                float widthheight = maxradius / (LabelsScaleDivisor);

                var txtWsatPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = wwColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName(
                                    "Arial",
                                    SKTypefaceStyle.Bold),
                    TextSize = width,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };

                var txtWsatPaint1 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = wwColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName(
                                    "Arial",
                                    SKTypefaceStyle.Bold),
                    TextSize = widthheight,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                var txtwValue = valuedimmer.ToString() + "%";
                // With maxradius 200, the value is drawn about 114.3 below center and the label
                // 120 + CntrlHeight below center.
                var tempdist = maxradius / 2;
                    canvas.DrawText(txtwValue, Center.X, Center.Y + tempdist + ((float)tempdist / (float)7), txtWsatPaint);
                    canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + tempdist  + ((float)tempdist / (float)5) + CntrlHeight, txtWsatPaint1);

            }

            
            /// <summary>
            /// Returns BllWhiteValue scaled down by ten, or 0 when the driver is off. When a
            /// pre-switch-off dimmer is stored and the value is nonzero, it returns that stored
            /// dimmer and resets it to -1 so it is used only once. It returns -1 on an exception.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal value = decimal.MinusOne;
                    value = CurrentDriver.BllWhiteValue / 10;
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        value = 0;
                    }
                    else if (value != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        value = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    return (float)value;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }

            /// <summary>
            /// A linear map that gives 0 at the bar's left edge and 100 at its right edge. It is
            /// not clamped here.
            /// </summary>
            float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    return (LastWLocation.X - rectBorder.Left) * kintensity;
                }
                catch (Exception ex)
                {
                    return -1;
                }
            }

            public ControlDriver controltype => ControlDriver.W;

            public bool Isreleased { get; set; }
            public virtual bool isChanged { get; set; }
            /// <summary>
            /// Interface callers read and write CurrentDriver.lastvaluedimmer, not the public
            /// valuedimmer field. The two match after each DrawControl.
            /// </summary>
            float ICUstomControl.valuedimmer { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }
            public int whitechannel { get; set; }

            public bool IsLampOn { get; set; }
            public Guid Id { get; set; }

            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; } 

            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
            }

            /// <summary>
            /// A press inside the enlarged touch area re-enables IsValidW and counts as a tap.
            /// Moves are followed only after such a press. Release notifies listeners if a gesture
            /// was active, then resets the trackers.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        if (rectExternal.Contains(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }
                        break;

                    case TouchActionType.Moved:
                        if (cntrlDragging == CurrentControlManagement.White |
                            cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                        }
                        break;

                    case TouchActionType.Released:
                        {
                            Isreleased = true;
                            if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
                                OnLocationChanged(this, null);
                                
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        break;
                }
            }

            /// <summary>
            /// Forwards to the virtual ManageEvents so subclasses' overrides handle the touch.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }
        }
        private partial class RGBWSlideControl : BaseControl
        {
            /// <summary>
            /// This slider type reports itself as an RGB control.
            /// </summary>
            public override ControlDriver controltype => ControlDriver.RGB;
        
        }
        #endregion
    }
}
