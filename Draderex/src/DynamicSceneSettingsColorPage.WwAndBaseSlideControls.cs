

/*
 * Turns touches into dimmer percentages and paints them with SkiaSharp. There are two controls: a
 * ring split into a left and a right arc, each setting its own 0–100 value, and a horizontal bar
 * setting one value. Touch handling only stores the raw point, marks which part is tapped or
 * dragged, requests a repaint and raises LocationChanged. The repaint turns the stored point into
 * a snapped, clamped percentage and writes it back to the driver objects. A Pressed inside the
 * control must come first, since Moved only acts on the part that Pressed selected. A third class
 * only declares fields and its control type.
 */
using FFImageLoading.Forms;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using System;
using System.Runtime.InteropServices;

using TouchTracking;

using UXDivers.Artina.Shared;

using Xamarin;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {
        #region Variables
        private partial class WWControl : BaseControl
        {
            /// <summary>
            /// Paints the ring in three passes. First the outline and the two bands with their
            /// radial end lines. Then the two value arcs, whose draw methods also recompute and
            /// store both percentages. Then the two percentages with their labels. The outer catch
            /// swallows any exception, so a throw in one pass silently skips the rest of the frame.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                try
                {
                    #region disegna l'area di arco

                    // Thin 2-pixel stroke shared by the inner and outer rings and the closing
                    // lines; the outline itself uses OvalBorderStyleFramePaint.
                    using (SKPaint paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = arccolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 2,
                        StrokeMiter = 0,
                        StrokeJoin = SKStrokeJoin.Round,
                        StrokeCap = SKStrokeCap.Butt
                    })
                    {
                        try
                        {
                            using (SKPath borderandarrowpath = new SKPath())
                            {
                                // Two 172-degree arcs, each sweeping clockwise in Skia's y-down
                                // angles. One starts wwangle past the top and one wwangle past the
                                // bottom. This leaves an 8-degree gap after each, so the ring is
                                // drawn as two halves.
                                borderandarrowpath.AddArc(rectBorder, -90 + wwangle, 172);
                                borderandarrowpath.AddArc(rectBorder, 90 + wwangle, 172);
                                canvas.DrawPath(borderandarrowpath, OvalBorderStyleFramePaint);
                            }
                            using (SKPath extpath = new SKPath())
                            {
                                extpath.AddArc(rectExternalControl, -90 + wwangle, 172);
                                extpath.AddArc(rectExternalControl, 90 + wwangle, 172);
                                canvas.DrawPath(extpath, paint);
                            }
                            using (SKPath intpath = new SKPath())
                            {
                                intpath.AddArc(rectInternalControl, -90 + wwangle, 172);
                                intpath.AddArc(rectInternalControl, 90 + wwangle, 172);
                                canvas.DrawPath(intpath, paint);
                            }

                            // Both radii come from the rectangle heights, and the line endpoints
                            // below are placed on circles of those radii.
                            float radiusext = rectExternalControl.Height / 2;
                            float radiusint = rectInternalControl.Height / 2;

                            // These are the vertical (cosa) and horizontal (sina) offsets of a
                            // point wwangle degrees away from the vertical axis; e.g. wwangle 10
                            // and radius 100 give sina ≈ 17.4 and cosa ≈ 98.5.
                            double cosa = radiusext * Math.Cos(wwangle * Math.PI / 180);
                            double sina = radiusext * Math.Sin(wwangle * Math.PI / 180);

                            double cosaint = radiusint * Math.Cos(wwangle * Math.PI / 180);
                            double sinaint = radiusint * Math.Sin(wwangle * Math.PI / 180);

                            // Mirroring the offsets gives four points per ring, one per quadrant,
                            // each wwangle away from straight up or straight down.
                            var posxleftext = Center.X - sina;
                            var posxrightext = Center.X + sina;

                            var posyleftext = Center.Y - cosa;
                            var posyrightext = Center.Y + cosa;

                            var posxleftint = Center.X - sinaint;
                            var posxrightint = Center.X + sinaint;

                            var posyleftint = Center.Y - cosaint;
                            var posyrightint = Center.Y + cosaint;


                            // closing lines
                            canvas.DrawLine((float)posxleftext, (float)posyleftext, (float)posxleftint, (float)posyleftint, paint);
                            // After the upper-left line above, this and the next two lines join
                            // outer and inner points of the lower-left, upper-right and
                            // lower-right quadrants, giving the bands their straight ends.
                            canvas.DrawLine((float)posxleftext, (float)posyrightext, (float)posxleftint, (float)posyrightint, paint);
                            canvas.DrawLine((float)posxrightext, (float)posyleftext, (float)posxrightint, (float)posyleftint, paint);
                            canvas.DrawLine((float)posxrightext, (float)posyrightext, (float)posxrightint, (float)posyrightint, paint);

                        }
                        catch (Exception ex) { }
                    }
                    #endregion


                    #region disegna i cursori

                    // Wider stroke used for the value arcs; both cursor methods draw with this
                    // same paint.
                    using (SKPaint paint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = arccolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = strokeangleWidth,
                        StrokeMiter = strokeangleWidth,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    })
                    {
                        // Direct is processed before indirect. Both touch the shared IsValidDirect
                        // flag, and the indirect snap clears it too.
                        DrawwDirectControl(canvas, paint);
                        DrawwInDirectControl(canvas, paint);
                    }
                    #endregion

                    #region disegna le scritte

                    var ctrlcolor = new SKColor(255, 255, 255, 255);
                    // Value text is an eighth of maxradius and label text a tenth, e.g. maxradius
                    // 160 gives 20 and 16.
                    float textw1 = maxradius / 8;
                    float textw2 = maxradius / 10;

                    using (SKPaint paintb = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = ctrlcolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = textw1,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                    })
                    {

                        using (SKPaint paintb2 = new SKPaint()
                        {
                            Style = SKPaintStyle.Fill,
                            Color = ctrlcolor,
                            BlendMode = SKBlendMode.SrcOver,
                            IsAntialias = true,
                            Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Normal),
                            TextSize = textw2,
                            TextAlign = SKTextAlign.Center,
                            IsVerticalText = false,
                            TextScaleX = 1,
                            TextSkewX = 0
                        })
                        {

                            // The left half shows the direct percentage stored by
                            // DrawwDirectControl earlier in this same frame. The label sits below
                            // it, a quarter of the inner ring's width left of center.
                            string lastValueDimmer = CurrentDriver.lastvaluewwDirect.ToString() + "%";
                            canvas.DrawText(lastValueDimmer, Center.X - rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height / 6, paintb);
                            canvas.DrawText(AppResources.txtDirect, Center.X - rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, paintb2);


                            // The right half mirrors this for the indirect value, a quarter width
                            // right of center.
                            string lastValueDimmer2 = CurrentDriverIndirect.lastvalueInDirect.ToString() + "%";
                            canvas.DrawText(lastValueDimmer2, Center.X + rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height / 6, paintb);
                            canvas.DrawText(AppResources.txtIndirect, Center.X + rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, paintb2);

                        }
                    }
                    #endregion
                }

                catch (Exception ex)
                {
                }
            }
            public override void DrawOutlineControl(SKCanvas canvas)
            {

            }


            /// <summary>
            /// Turns the stored direct touch point into a 0–100 value on the left half of the ring
            /// and snaps it at the ends while dragging. It saves value and point to CurrentDriver,
            /// then draws the value arc.
            /// </summary>
            void DrawwDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float ValueWDimmer = 0;
                float angleFromDimmer = 80;

                bool needcalculatex = false;
                // angle starts from the last touch point; in this method it is the value handed to
                // Math.Cos and Math.Sin, so it is in radians there.
                double angle = -getAngleFromPoint(LastwwDirectLocation);

                // kk is degrees of arc per percent: with wwangle 10, kk = 160 / 100 = 1.6, so 100%
                // spans 160 degrees.
                float kk = ((180f - wwangle * 2f) / 100f);
                bool revert = true;
                // One-shot preload: the driver's value replaces valuedimmerDirect unless
                // GetValueDimmerDirect returns its -1 no-value result. The flag is cleared either
                // way.
                if (loaddimmerDirect)
                {
                    float dimmervalue = GetValueDimmerDirect();
                    if (dimmervalue > -1)
                    {
                        valuedimmerDirect = dimmervalue;
                    }
                    loaddimmerDirect = false;
                }

                // First pass only: the angle is rebuilt from valuedimmerDirect instead of the
                // touch point. Values under 50 land above the left side and values from 50 land
                // below it. E.g. with wwangle 10 and kk 1.6, 25 gives -10 - 40 - 90 = -140 and 75
                // gives -10 - 120 + 270 = 140.
                if (!wwdirectinitialized)
                {
                    // Reads back the point that the end of this method stores through
                    // getCenterPoint.
                    LastwwDirectLocation = getRelativePoint(CurrentDriver.LastpointTapped1);

                    if (valuedimmerDirect == 0)
                    {
                        angleFromDimmer = (-90);
                    }
                    else if (valuedimmerDirect >= 50)
                    {
                        angleFromDimmer = -wwangle - valuedimmerDirect * kk + 270;
                    }
                    else if (valuedimmerDirect > 0)
                    {
                        angleFromDimmer = -wwangle - valuedimmerDirect * kk - 90;
                    }
                    // getRadianToDegree turns the degree value into angle, which later feeds
                    // Math.Cos and Math.Sin.
                    angle = (float)getRadianToDegree(angleFromDimmer);
                    wwdirectinitialized = true;
                    // revert false keeps the degree value just computed instead of rebuilding it
                    // from angle.
                    revert = false;
                    needcalculatex = true;
                }



                // On normal passes the degree value used for the range checks is rebuilt from
                // angle via getDegreeToRadian.
                if (revert)
                {
                    angleFromDimmer = (float)getDegreeToRadian(angle);
                }


                // Angles inside (-90 - wwangle, 90 + wwangle), the right half plus the gaps, give
                // 0. Angles at or below -90 - wwangle rise from 0 toward 50, and angles at or
                // above 90 + wwangle fall from 100 toward 50. E.g. with wwangle 10 and kk 1.6:
                // -140 gives |(-140 + 100) / 1.6| = 25, -180 gives 50, 140 gives 50 + 40 / 1.6 =
                // 75 and 100 gives 100.
                if (angleFromDimmer > -90 - wwangle && angleFromDimmer < 90 + wwangle)
                {
                    //not valid
                    ValueWDimmer = 0;

                }
                else if (angleFromDimmer < -90 + wwangle)
                {
                    //from -0 to 50
                    ValueWDimmer = (float)Math.Round(Math.Abs((angleFromDimmer + 90 + wwangle) / kk), 0, MidpointRounding.AwayFromZero);

                }
                else
                {
                    //from 50 to 100
                    ValueWDimmer = (float)Math.Round(50 + (180 - angleFromDimmer) / kk, 0, MidpointRounding.AwayFromZero);

                }

                //validate
                bool isvalidinput = true;
                // Only while dragging this arc. A drag under 10% that reaches angles between -90 -
                // wwangle and 0 snaps to 0. One above 90% that reaches 0 to 90 + wwangle snaps to
                // 100, so the value cannot jump between the ends. Clearing IsValidDirect makes
                // SetwwDirectLocation ignore moves until a press on the left half sets it again.
                if (cntrlDragging == CurrentControlManagement.wwDirect)
                {
                    if (CurrentDriver.lastvaluewwDirect < 10 && angleFromDimmer > -90 - wwangle && angleFromDimmer < 0)
                    {//turn off
                        isvalidinput = false;
                        valuedimmerDirect = 0;
                        IsValidDirect = false;
                        needcalculatex = true;
                        angleFromDimmer = -90;
                        // The cursor goes straight up, the 0% end.
                        angle = (float) getRadianToDegree(-90);
                    }
                    if (CurrentDriver.lastvaluewwDirect > 90 && angleFromDimmer < 90 + wwangle && angleFromDimmer > 0)
                    {
                        isvalidinput = false;
                        valuedimmerDirect = 100;
                        IsValidDirect = false;
                        needcalculatex = true;
                        angleFromDimmer = 90 + wwangle;
                        // The cursor goes to 90 + wwangle, the 100% end.
                        angle = (float)getRadianToDegree(angleFromDimmer);

                    }
                }

                // Without a snap the computed value is taken; the clamps below keep the result
                // within 0–100 in every case.
                if (isvalidinput)
                {
                    valuedimmerDirect = ValueWDimmer;
                }
                if (valuedimmerDirect > 100)
                {
                    valuedimmerDirect = 100;
                }
                if (valuedimmerDirect < 0)
                {
                    valuedimmerDirect = 0;
                }

                // Point on the maxradius circle at angle. It replaces the stored touch point only
                // when the angle was rebuilt (first pass or snap), so the saved point sits on the
                // arc.
                float x = (float)(maxradius * Math.Cos(angle));
                float y = (float)(maxradius * Math.Sin(angle));
                if (needcalculatex)
                {
                    LastwwDirectLocation = new SKPoint(Center.X + x, Center.Y + y);
                }


                // The value is rounded half away from zero before storing, e.g. 24.5 becomes 25.
                CurrentDriver.lastvaluewwDirect = (float)Math.Round(valuedimmerDirect, 0, MidpointRounding.AwayFromZero);
                CurrentDriver.LastpointTapped1 = getCenterPoint(LastwwDirectLocation);

                #region disegna cursore 1
                try
                {
                    using (SKPath dimmerpath = new SKPath())
                    {
                        // Starts at 270 - wwangle, i.e. just left of the top. The negative sweep
                        // of value × kk runs counter-clockwise down the left side; 100% with kk
                        // 1.6 sweeps 160 degrees.
                        dimmerpath.AddArc(rectArc, 270 - wwangle, -valuedimmerDirect * kk);
                        canvas.DrawPath(dimmerpath, arcPaint);
                    }
                }
                catch { }
                #endregion
            }
            /// <summary>
            /// Same pipeline for the right half, stored on CurrentDriverIndirect. 0 is near the top
            /// and the value rises clockwise down the right side.
            /// </summary>
            void DrawwInDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float ValueWDimmer = 0;
                float angleFromDimmer = 80;

                bool needcalculatex = false;
                double angle = -getAngleFromPoint(LastwwInDirectLocation);

                float kk = ((180f - wwangle * 2f) / 100f);
                bool revert = true;
                // Same one-shot preload as the direct half, from GetValueDimmerInDirect.
                if (loaddimmerIndirect)
                {
                    float dimmervalue = GetValueDimmerInDirect();
                    if (dimmervalue > -1)
                    {
                        valueDimmerIndirect = dimmervalue;
                    }
                    loaddimmerIndirect = false;
                }
                // First pass: 0 maps to -90 + wwangle, other values to wwangle + value × kk - 90.
                // E.g. with wwangle 10 and kk 1.6, 25 gives -40 and 75 gives 40.
                if (!wwindirectinitialized)
                {
                    LastwwInDirectLocation = getRelativePoint(CurrentDriverIndirect.LastpointTapped1);
                    if (valueDimmerIndirect == 0)
                    {
                        angleFromDimmer = (-90 + wwangle);
                    }
                    else
                    {
                        angleFromDimmer = wwangle + valueDimmerIndirect * kk - 90;
                    }
                    angle = (float)getRadianToDegree(angleFromDimmer);
                    wwindirectinitialized = true;
                    revert = false;
                    needcalculatex = true;
                }


                if (revert)
                {
                    angleFromDimmer = (float)getDegreeToRadian(angle);
                }


                // Only the gap around the top, (-90 - wwangle, -90 + wwangle), reads as 0.
                // Positive angles give 50 + angle / kk and the rest give 50 - |angle / kk|. With
                // kk 1.6: 40 gives 75, -40 gives 25, -80 gives 0 and 80 gives 100. The last branch
                // rounds to even (12.5 gives 12). Angles further round the left side fall outside
                // 0–100 and are clamped below.
                if (angleFromDimmer > -90 - wwangle && angleFromDimmer < -90 + wwangle)
                {//not valid
                    ValueWDimmer = 0;
                }
                else if (angleFromDimmer > 0)
                {
                    // 0 -> 50
                    ValueWDimmer = (float)Math.Round(Math.Abs(angleFromDimmer / kk + 50), 0, MidpointRounding.AwayFromZero);

                }
                else
                {
                    // 50 -> 100
                    ValueWDimmer = (float)Math.Round(50 - Math.Abs(angleFromDimmer / kk));

                }

                //validate
                bool isvalidinput = true;
                // While dragging this arc, a drag under 10% that reaches between -180 and -90 +
                // wwangle snaps to 0. One above 90% that reaches between 90 - wwangle and 180
                // snaps to 100. Both snaps clear IsValidDirect and IsValidIndirect, so neither
                // half accepts moves until the next press.
                if (cntrlDragging == CurrentControlManagement.wwIndirect)
                {
                    if (CurrentDriverIndirect.lastvalueInDirect < 10 && angleFromDimmer < -90 + wwangle && angleFromDimmer > -180)
                    {//turn off
                        isvalidinput = false;
                        valueDimmerIndirect = 0;
                        IsValidIndirect = false;
                        IsValidDirect = false;
                        needcalculatex = true;
                        // The 0% snap puts the cursor straight up; the 100% snap below uses 90 +
                        // wwangle.
                        angleFromDimmer = -90;
                        angle = (float)getRadianToDegree(-90);
                    }
                    if (CurrentDriverIndirect.lastvalueInDirect > 90 && angleFromDimmer > 90 - wwangle && angleFromDimmer < 180)
                    {
                        isvalidinput = false;
                        valueDimmerIndirect = 100;
                        IsValidDirect = false;
                        IsValidIndirect = false;
                        needcalculatex = true;
                        angleFromDimmer = 90 + wwangle;
                        angle = (float)getRadianToDegree(angleFromDimmer);
                    }
                }

                if (isvalidinput)
                {
                    valueDimmerIndirect = ValueWDimmer;
                }
                if (valueDimmerIndirect > 100)
                {
                    valueDimmerIndirect = 100;
                }
                if (valueDimmerIndirect < 0)
                {
                    valueDimmerIndirect = 0;
                }

                // As in the direct method, the stored point moves onto the maxradius circle only
                // when the angle was rebuilt.
                float x = (float)(maxradius * Math.Cos(angle));
                float y = (float)(maxradius * Math.Sin(angle));
                if (needcalculatex)
                {
                    LastwwInDirectLocation = new SKPoint(Center.X + x, Center.Y + y);
                }


                // Rounded half away from zero; the point is stored through getCenterPoint, as for
                // the direct half.
                CurrentDriverIndirect.lastvalueInDirect = (float)Math.Round(valueDimmerIndirect, 0, MidpointRounding.AwayFromZero);
                CurrentDriverIndirect.LastpointTapped1 = getCenterPoint(LastwwInDirectLocation);

                #region disegna cursore 1
                try
                {
                    using (SKPath dimmerpath = new SKPath())
                    {
                        // Starts just right of the top at -90 + wwangle and sweeps clockwise by
                        // value × kk down the right side.
                        dimmerpath.AddArc(rectArc, -90 + wwangle, valueDimmerIndirect * kk);
                        canvas.DrawPath(dimmerpath, arcPaint);
                    }
                }
                catch { }
                #endregion
            }

            /// <summary>
            /// A press inside the outer ellipse but outside the inner one picks a half by x: right
            /// is indirect, left is direct. Only that half is enabled. Moves inside the ring update
            /// the selected half; moves outside are ignored but keep the selection. Release
            /// notifies once more if a half was active and clears the selection.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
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
                            return;
                        }
                        break;
                    case TouchActionType.Moved:

                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            #region ww indirect

                            // Moving the indirect half onto the left side within a band from
                            // Center.Y / 4 to 1.75 × Center.Y disables it. That call and later
                            // moves are then ignored. E.g. Center.Y 200 gives a band from 50 to
                            // 350.
                            if (cntrlDragging == CurrentControlManagement.wwIndirect || cntrTapped == CurrentControlManagement.wwIndirect)
                            {
                                if (location.X < Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + 3 * Center.Y / 4)
                                {
                                    IsValidIndirect = false;
                                }

                                SetwwIndirectLocation(location, true);
                            }

                            #endregion

                            #region wwdirect

                            // Same rule for the direct half, triggered by moving onto the right
                            // side within that band.
                            if (cntrlDragging == CurrentControlManagement.wwDirect || cntrTapped == CurrentControlManagement.wwDirect)
                            {
                                if (location.X > Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + 3 * Center.Y / 4)
                                {
                                    IsValidDirect = false;
                                }

                                SetwwDirectLocation(location, true);
                            }
                            #endregion
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        // A final LocationChanged is raised only if a half was selected, so each
                        // tap or drag ends with one notification.
                        if ((cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing))
                            OnLocationChanged(this, null);
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }
            /// <summary>
            /// When the indirect half is enabled, stores the raw point and requests a repaint. The
            /// value is derived from the point only in DrawwInDirectControl during that repaint.
            /// isdragging chooses between dragged state, which enables the snap rules, and tapped
            /// state.
            /// </summary>
            private void SetwwIndirectLocation(SKPoint location, bool isdragging)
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
                        // ischangedIndirect keeps isChanged true even when isChanged is later set
                        // false.
                        ischangedIndirect = true;
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception ex) { }
            }
            /// <summary>
            /// Direct-half counterpart with the same order: store the point, request a repaint, set
            /// drag or tap state, flag the change, notify.
            /// </summary>
            private void SetwwDirectLocation(SKPoint location, bool isdragging)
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
                catch (Exception ex) { }
            }
            /// <summary>
            /// Preload percentage: the driver's BllWhiteValue divided by 10 (e.g. 500 gives 50),
            /// when WhiteValue is greater than -1. Otherwise, or if reading the driver throws, it
            /// returns -1 and the caller keeps its current value.
            /// </summary>
            public float GetValueDimmerDirect()
            {
                try
                {
                    if (CurrentDriver.WhiteValue > -1) return CurrentDriver.BllWhiteValue / 10;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }
            /// <summary>
            /// Same as GetValueDimmerDirect but reads CurrentDriverIndirect.
            /// </summary>
            public float GetValueDimmerInDirect()
            {
                try
                {
                    if (CurrentDriverIndirect.WhiteValue > -1) return CurrentDriverIndirect.BllWhiteValue / 10;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }
            #region override function

            /// <summary>
            /// Reports a change if either half flag or the base flag is set. Setting true only sets
            /// the base flag. Setting false clears the base flag only when neither half flag is
            /// set, and never clears the half flags. So the getter keeps returning true while
            /// either half flag stays set.
            /// </summary>
            public override bool isChanged
            {
                get
                {
                    if (ischangedDirect || ischangedIndirect || base.isChanged) return true;
                    return false;
                }
                set
                {
                    if (value)
                        base.isChanged = true;
                    else
                    {
                        if (!ischangedDirect && !ischangedIndirect) base.isChanged = false;
                    }


                }
            }
            #endregion
        }
        /// <summary>
        /// Horizontal slider for one intensity value. Touch points set an x position, and each
        /// repaint maps it linearly onto 0–100 across the bar. It then writes the value to
        /// CurrentDriver and draws the bar, cursor, value and label.
        /// </summary>
        class BaseSlideControl : ICUstomControl
        {
            #region dichiarazioni
            public SKCanvasView canvasView;
            /// <summary>
            /// At most one of these two holds White at a time; SetWLocation sets one and resets the
            /// other, and Released resets both to Nothing.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
            public SKPoint Center;


            /// <summary>
            /// rectBorder is the visible bar; rectExternal is a larger area that only decides
            /// whether a press selects the slider.
            /// </summary>
            public SKRect rectBorder;
            public SKRect rectExternal;

            #region hide
            float CircleDistance;

            float CntrlHeight;

            /// <summary>
            /// Last raw touch point; DrawControl treats (0,0) as no touch yet.
            /// </summary>
            public SKPoint LastWLocation;
            public float valuedimmer;
            /// <summary>
            /// kintensity converts an x offset from the bar's left edge to percent and kinverse
            /// converts back; InitBorder sets both.
            /// </summary>
            float kintensity;
            float kinverse;
            /// <summary>
            /// Cursor x kept across repaints, changed only by a touch or the one-time preset.
            /// </summary>
            public float XPosTapped;
            public float maxradius;
            #endregion hide

            #region public

            private SKColor borderclr = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// Gradient stops: the left end is fully transparent, the right end opaque white.
            /// </summary>
            private SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            private SKColor fillclr2 = new SKColor(255, 255, 255, 255);

            private SKColor cursorclr = new SKColor(255, 255, 255, 100);
            /// <summary>
            /// When true, the next DrawControl places the cursor from the driver's stored value
            /// once and then clears it.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            private float strokeWith = 2;


            /// <summary>
            /// InitBorder replaces this with 110% of the bar height.
            /// </summary>
            public float CursorRadius = 10;

            public bool IsValidW = true;

            /// <summary>
            /// Doubled to 200 in InitBorder. rectExternal extends 200 pixels left and right of the
            /// bar and twice the bar height above and below.
            /// </summary>
            private int percincreaseareaandcursor = 100;

            #endregion
            /// <summary>
            /// Value text size is maxradius divided by this, label size maxradius divided by
            /// LabelsScaleDivisor; the constructor defaults are 8 and 10.
            /// </summary>
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }
            SKSize szradiusrounded = new SKSize(10, 10);
            #endregion
            #region constructors
            /// <summary>
            /// Stores geometry and the driver before calling InitBorder, which reads Center,
            /// maxradius, CircleDistance and CntrlHeight. The lamp starts marked off and nothing is
            /// selected.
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
            #endregion
            /// <summary>
            /// The bar spans maxradius minus CircleDistance each side of center and CntrlHeight
            /// above and below. E.g. Center (200, 300), maxradius 150, CircleDistance 20 and
            /// CntrlHeight 10 give (70, 290) to (330, 310), 260 wide. That yields kintensity ≈
            /// 0.385, kinverse 2.6, CursorRadius 22 and corner radius 10, which rounds the ends
            /// fully.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();

                    float x1 = (float)(Center.X - maxradius + CircleDistance);
                    float y1 = (float)(Center.Y - CntrlHeight);
                    float x2 = (float)(Center.X + maxradius - CircleDistance);
                    float y2 = (float)(Center.Y + CntrlHeight);
                    rectBorder = new SKRect(x1, y1, x2, y2);

                    int CornerExtInc = percincreaseareaandcursor * 2;
                    // With that example bar the press area runs from x -130 to 530 and y 250 to
                    // 350.
                    rectExternal = new SKRect(x1 - CornerExtInc, y1 - CornerExtInc * rectBorder.Height / 100, x2 + CornerExtInc, y2 + CornerExtInc * rectBorder.Height / 100);


                    kintensity = (float)(100 / rectBorder.Width);
                    kinverse = (float)(rectBorder.Width / 100);

                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;

                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);					
				}
				catch (Exception ex)
				{
				}
			}
			/// <summary>
			/// Stores the raw point when the slider is enabled and requests a repaint. The value is
			/// computed later, in DrawControl. isdragging chooses drag or tap state, then
			/// LocationChanged is raised.
			/// </summary>
			public void SetWLocation(SKPoint location, bool isdragging)
			{
				try
				{
					if (IsValidW)
					{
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
				}
				catch (Exception ex)
				{
				}
			}

            #region event handler control
            /// <summary>
            /// Marks the control changed and raises LocationChanged only when a handler is
            /// attached. The sender is this control and the event args are null.
            /// </summary>
            protected virtual void OnLocationChanged(Object sender, EventArgs e)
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

            public event EventHandler LocationChanged;
            #endregion

            #region metodi di disegno

            /// <summary>
            /// The last touch's x is converted to percent, clamped to 0–100 and mapped back to a
            /// cursor x on the bar. E.g. with the bar from x 70 to 330, a touch at 200 gives 50%
            /// and x 200, and a touch at 400 clamps to 100% and x 330.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {
                float intensity = 0;
                intensity = GetIntensityfromcoordinate(LastWLocation);

                //condizioni per ignorare il disegno
                bool isvalid = true;

                // (0,0) is the unset default, so with no touch yet XPosTapped stays as it was.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    isvalid = false;
                }

                if (isvalid)
                {
                    if (intensity > 100) intensity = 100;
                    if (intensity < 0) intensity = 0;
                    XPosTapped = rectBorder.Left + intensity * kinverse;
                }

                #region dimmer preset
                // On the first draw only, the driver's stored value, when there is one, overrides
                // the touch position.
                if (LoadDimmerOnStart)
                {
                    try
                    {


                        float dimmervalue = GetValueDimmer();
                        if (dimmervalue > -1)
                        {
                            XPosTapped = rectBorder.Left + dimmervalue * kinverse;
                        }
                        LoadDimmerOnStart = false;
                    }
                    catch (Exception ex)
                    {
                    }
                }
                #endregion 

                // The cursor sits at the vertical middle of the bar.
                SKPoint p = new SKPoint(XPosTapped, rectBorder.Top + rectBorder.Height / 2);

                #region aggiornamento valori correnti
                // Recomputed from the cursor x and rounded half away from zero (49.5 becomes 50),
                // then written to the driver together with the cursor point.
                var currentintensity = (float)Math.Round(GetIntensityfromcoordinate(p), 0, MidpointRounding.AwayFromZero);
                valuedimmer = currentintensity;
                CurrentDriver.lastvaluedimmer = valuedimmer;

                CurrentDriver.LastpointTapped1 = p;
                #endregion

                #region disegna slider
                using (SKPaint paint = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith
                })
                {
                    using (SKPaint paint2 = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = borderclr,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = strokeWith,
                        StrokeMiter = strokeWith,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    })
                    {
                        try
                        {
                            // The stroked outline is drawn first. The same rounded rectangle is
                            // then filled with a left-to-right gradient, transparent to white.
                            canvas.DrawRoundRect(rectBorder, szradiusrounded, paint);
                            using (SKPaint paint2b = new SKPaint())
                            {
                                paint2b.Shader = SKShader.CreateLinearGradient(
                                   new SKPoint(rectBorder.Left, rectBorder.Top),
                                   new SKPoint(rectBorder.Right, rectBorder.Top),
                                   new SKColor[] { fillclr1, fillclr2 },
                                   new float[] { 0, 1 },
                                   SKShaderTileMode.Repeat);
                                canvas.DrawRoundRect(rectBorder, szradiusrounded, paint2b);
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                        try
                        {
                            // The filled cursor is drawn last so it covers the bar.
                            canvas.DrawCircle(p, CursorRadius, paint2);
                        }
                        catch (Exception ex)
                        {
                        }


                    }
                }
                #endregion

                #region valori e labels
                var ctrlcolor = new SKColor(255, 255, 255, 255);
                float textw1 = maxradius / TextScaleDivisor;
                float textw2 = maxradius / LabelsScaleDivisor;
                using (SKPaint paint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = ctrlcolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = textw1,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                })
                {
                    using (SKPaint paint2 = new SKPaint()
                    {
                        Style = SKPaintStyle.Fill,
                        Color = ctrlcolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = textw2,
                        TextAlign = SKTextAlign.Center,
                        IsVerticalText = false,
                        TextScaleX = 1,
                        TextSkewX = 0
                    })
                    {

                        string lastValueDimmer = valuedimmer.ToString() + "%";

                        // The value sits radius1 + radius1 / 7 below center and the label radius1
                        // + radius1 / 5 + CntrlHeight below. E.g. maxradius 150, Center.Y 300 and
                        // CntrlHeight 10 give y ≈ 385.7 and 400.
                        float radius1 = maxradius / 2;
                        canvas.DrawText(lastValueDimmer, Center.X, (float)(Center.Y + radius1 + radius1 / 7), paint);
                        canvas.DrawText(AppResources.txtIntensity, Center.X, (float)(Center.Y + radius1 + radius1 / 5 + CntrlHeight), paint2);
                    }
                }
                #endregion

            }
            #endregion
            #region core
            /// <summary>
            /// Preset value is BllWhiteValue / 10, forced to 0 when IsDriverOn is 0. When the lamp
            /// is on with a nonzero value, a pending DimmerValueBeforeSwitchOff (not -1) replaces
            /// it. That value is consumed by resetting it to -1, so it applies once. Any exception
            /// returns -1, which DrawControl treats as no preset.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal ValueWDimmer = -1;

                    ValueWDimmer = (decimal)(CurrentDriver.BllWhiteValue / 10);

                    if (CurrentDriver.IsDriverOn == 0)
                    {//lampada custom spenta
                        ValueWDimmer = 0;
                    }
                    else
                    {
                        if (ValueWDimmer != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                        {
                            ValueWDimmer = (decimal)CurrentDriver.DimmerValueBeforeSwitchOff;
                            CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                        }
                    }
                    return (float)ValueWDimmer;
                }
                catch (Exception ex)
                {
                    return -1;
                }
            }

            /// <summary>
            /// Linear map from x to percent with no clamping. The parameter shadows the field of
            /// the same name, so it works for any point passed in.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    return (float)((LastWLocation.X - rectBorder.Left) * kintensity);
                }
                catch (Exception ex)
                {
                    return -1;
                }
            }
            #region ICustomControl
            /// <summary>
            /// Identifies this control as the W type.
            /// </summary>
            public ControlDriver controltype { get { return ControlDriver.W; } }
            public bool Isreleased { get; set; }
            public virtual bool isChanged { get; set; }
            /// <summary>
            /// The interface's valuedimmer reads and writes the driver's lastvaluedimmer rather
            /// than the field; DrawControl assigns both the same value on each draw.
            /// </summary>
            float ICUstomControl.valuedimmer { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }

            #endregion
            #endregion core
            #region interfaccia
            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; }
            public Guid Id { get; set; }
            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; }
            /// <summary>
            /// Painting entry point; the virtual DrawControl lets derived controls replace the
            /// drawing.
            /// </summary>
            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
                return;
            }
            /// <summary>
            /// A press anywhere in rectExternal enables and taps the slider. Moves are not
            /// hit-tested, so once selected, a drag keeps updating it even outside the bar. Release
            /// raises a final LocationChanged if the slider was selected and clears the selection.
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
                            return;
                        }
                        break;
                    case TouchActionType.Moved:
                        if (cntrlDragging == CurrentControlManagement.White || cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                            return;
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        if ((cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing))
                            OnLocationChanged(this, null);
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }

            /// <summary>
            /// Explicit interface entry that forwards to the virtual ManageEvents, so overrides
            /// receive the touches.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }
            #endregion interfaccia
        }

        partial class RGBWSlideControl : BaseControl
        {
            private EllipseDrawingFigure ElipseRGB;
            float deviationSelector;
            public bool rgbInitialized;

            private SKRect rectRGBControl;

            private SKPaint OvalControlRGBFramePaint;

            private SKBitmap bmpRGBPallette;
            private float bmpOffsetX;
            private float bmpOffsetY;

            private SKPoint LastRGBLocationOffset;
            private SKPoint LastRGBlocationNONoffset;

            #region deprecated

            public SKRect rectExternal;

            float CntrlHeight;

            float kintensity;
            float kinverse;
            public float XPosTapped;
            #endregion

            #region ICustomControl
            /// <summary>
            /// Reports this control as the RGB type.
            /// </summary>
            public override ControlDriver controltype { get { return ControlDriver.RGB; } }
            #endregion
        }
        #endregion
    }

}
