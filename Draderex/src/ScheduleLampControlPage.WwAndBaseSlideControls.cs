/*
 * Draws and handles touch input for two controls: a ring split into a left "direct" half and a
 * right "indirect" half, each filled by a percentage arc, and a horizontal pill-shaped slider with
 * one intensity value. The touch handlers only store the raw touch point, set the active-part
 * markers, invalidate the canvas and raise a change event. The next draw pass turns the stored
 * point into a 0–100 value, clamps it, writes it back to the driver object and paints it.
 * cntrlDragging and cntrTapped carry the active part from Pressed through Moved to Released.
 * One-shot flags load the driver's stored value on the first draw. A partial RGBW control
 * declaration adds fields and its driver kind.
 */
using System;
using Xamarin.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        partial class WWControl : BaseControl
        {
            /// <summary>
            /// Paints the static frame first and then the two value arcs, and only then the
            /// percentage texts. The texts read the driver values that DrawwDirectControl and
            /// DrawwInDirectControl write back, so they always show the value from this same pass.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                try
                {
                    // Thin round-joined stroke shared by the outer and inner ring outlines and by
                    // the four end lines that close the ring halves.
                    SKPaint wwPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Stroke,
                        Color = arccolor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 2f,
                        StrokeMiter = 0f,
                        StrokeJoin = SKStrokeJoin.Round,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    // Frame drawing has its own empty catch, so a failure here still lets the
                    // value arcs and texts be drawn.
                    try
                    {
                        //stampo il path che indica lo spazio circolare occupato
                        using (SKPath pathB = new SKPath())
                        {
                            // Each half is a 172-degree arc; one starts at -90+wwangle and one at
                            // 90+wwangle. The first ends at 82+wwangle, so an 8-degree gap sits
                            // before the second starts, and the same gap repeats at the other
                            // side. For example, with wwangle 0 the halves cover -90..82 and
                            // 90..262.
                            pathB.AddArc(rectBorder, -90 + wwangle, 172);
                            pathB.AddArc(rectBorder, 90 + wwangle, 172);
                            canvas.DrawPath(pathB, OvalBorderStyleFramePaint);
                        }

                        //stampo il path che indica la sagoma di tutto il controllo
                        using (SKPath pathB = new SKPath())
                        {
                            // The same two-arc pattern on the outer rectangle marks the outside
                            // edge of the ring that the user touches.
                            pathB.AddArc(rectExternalControl, -90 + wwangle, 172);
                            pathB.AddArc(rectExternalControl, 90 + wwangle, 172);
                            canvas.DrawPath(pathB, wwPaint);
                        }

                        //stampo il path che indica la sagoma di tutto il controllo
                        using (SKPath pathB = new SKPath())
                        {
                            // The inner edge of the ring; together with the outer arcs and the
                            // four lines below it forms two closed bands.
                            pathB.AddArc(rectInternalControl, -90 + wwangle, 172);
                            pathB.AddArc(rectInternalControl, 90 + wwangle, 172);
                            canvas.DrawPath(pathB, wwPaint);
                        }

                        //linee 
                        float rextH = rectExternalControl.Height / 2;
                        // Half-heights are used as radii for both x and y offsets, so the end
                        // lines sit correctly only when these rectangles are circles.
                        float rintH = rectInternalControl.Height / 2;

                        // wwangle is in degrees here and converted for Math.Cos/Math.Sin. The sine
                        // gives the horizontal offset and the cosine the vertical one, measured
                        // from straight up or down. For example, wwangle 30 with a radius of 100
                        // gives offW 50 and offH about 86.6.
                        double offextH = rextH * Math.Cos(wwangle * Math.PI / 180);
                        double offextW = rextH * Math.Sin(wwangle * Math.PI / 180);
                        double offintH = rintH * Math.Cos(wwangle * Math.PI / 180);
                        double offintW = rintH * Math.Sin(wwangle * Math.PI / 180);

                        // Outer-radius points mirrored around the center: the ± on x picks the
                        // left or right side, and the ± on y picks top or bottom.
                        float p1x1 = (float)(Center.X - offextW);
                        float p1x2 = (float)(Center.X + offextW);
                        float p1y1 = (float)(Center.Y - offextH);
                        float p1y2 = (float)(Center.Y + offextH);

                        float p2x1 = (float)(Center.X - offintW);
                        float p2x2 = (float)(Center.X + offintW);
                        float p2y1 = (float)(Center.Y - offintH);
                        float p2y2 = (float)(Center.Y + offintH);

                        // Each line joins an outer point to the inner point with the same signs,
                        // so the four lines are radial strokes at the top-left, bottom-left,
                        // top-right and bottom-right ends of the ring halves.
                        canvas.DrawLine(p1x1, p1y1, p2x1, p2y1, wwPaint);
                        canvas.DrawLine(p1x1, p1y2, p2x1, p2y2, wwPaint);
                        canvas.DrawLine(p1x2, p1y1, p2x2, p2y1, wwPaint);
                        canvas.DrawLine(p1x2, p1y2, p2x2, p2y2, wwPaint);
                    }
                    catch (Exception)
                    {

                    }

                    //l'angolo di stroke è uguale per tutte le patite critiche del controllo. così facendo mi evito i crash
                    //per cambiamenti di tipologia di disegno
                    SKPaint arcPaint = new SKPaint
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

                    // Both methods share arcPaint and run before the texts. Each also updates its
                    // driver's last value and tapped point as a side effect of drawing.
                    DrawwDirectControl(canvas, arcPaint);
                    DrawwInDirectControl(canvas, arcPaint);

                    SKColor correctionColor = new SKColor(
                            (byte)255,
                            (byte)255,
                            (byte)255,
                            (byte)255);

                    SKPaint tbPaint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = correctionColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,

                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                        TextSize = maxradius/8,
                        TextAlign = SKTextAlign.Center,

                        IsVerticalText = false,
                        TextScaleX = 1f,
                        TextSkewX = 0f,
                    };

                    SKPaint tbPaint2 = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = correctionColor,
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Normal),
                        TextSize = maxradius / 10,
                        TextAlign = SKTextAlign.Center,

                        IsVerticalText = false,
                        TextScaleX = 1f,
                        TextSkewX = 0f,
                    };

                        // Direct value and label go in the left quarter of the inner area, with
                        // the number above the center and the label below it; the indirect pair
                        // mirrors this on the right.
                        string wwdirectperc = CurrentDriver.lastvaluewwDirect.ToString() + "%";
                        canvas.DrawText(wwdirectperc, Center.X - rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height / 6, tbPaint);
                        canvas.DrawText(AppResources.txtDirect, Center.X - rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, tbPaint2);

                        // The indirect percentage comes from the separate CurrentDriverIndirect
                        // object, which DrawwInDirectControl updated just before.
                        string wwindirectperc = CurrentDriverIndirect.lastvalueInDirect.ToString() + "%";
                        canvas.DrawText(wwindirectperc, Center.X + rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height / 6, tbPaint);
                        canvas.DrawText(AppResources.txtIndirect, Center.X + rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, tbPaint2);
                }
                catch (Exception)
                {

                }

            }
            /// <summary>
            /// The ring draws no separate outline; the frame is painted inside DrawControl.
            /// </summary>
            public override void DrawOutlineControl(SKCanvas canvas)
            {

            }

            /// <summary>
            /// Converts the last touch on the left half into a 0–100 direct value, snaps the value
            /// at the ends while dragging, stores it in CurrentDriver and draws the filled arc.
            /// YPosArc is compared against ±90 and works on the degree scale. directangle is passed
            /// to Math.Cos/Math.Sin, so it is treated as radians. getDegreeToRadian and
            /// getRadianToDegree are the helpers used to move between the two.
            /// </summary>
            void DrawwDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {

                //il valore con cui lavoro all'interno del metodo è valuedimmer
                //ma di fatto si prende l'ultimo valore preso precedentemente dal dimmer
                float valuedimmerlocal = 0;
                // Starting value 80 is overwritten on every path except initialization with a
                // negative stored value.
                float YPosArc = 80;
                bool isgraphicupdate = false;

                // Angle of the stored touch point; the minus sign flips it to the orientation used
                // by the cos/sin placement below.
                double directangle = -getAngleFromPoint(LastwwDirectLocation);

                // Degrees of arc per percent. With wwangle 4, (180-8)/100 = 1.72, so 100% sweeps
                // 172 degrees, the same span as the frame halves.
                float kangle = (180f - wwangle * 2f) / 100f;

                //recupero il punto di tatto partendo da lastvaluedimmer
                bool isnormalcondition = true;

                // One-shot load of the stored driver value. The flag is cleared even when the
                // getter returns its -1 failure marker, so the current valuedimmerDirect is then
                // kept.
                if (loaddimmerDirect)
                {
					float temp_valuedimmerDirect = GetValueDimmerDirect();
					if (temp_valuedimmerDirect > -1)
                    {
                        valuedimmerDirect = temp_valuedimmerDirect;
                    }
                    loaddimmerDirect = false;
                }

                // The first draw places the dot from the stored value instead of from a touch. It
                // also marks isgraphicupdate so that LastwwDirectLocation is moved onto the circle
                // below.
                if (!wwdirectinitialized)
                {
                    // Rebuilds the stored tapped point into canvas space. It is overwritten later
                    // in this pass because isgraphicupdate is set.
                    LastwwDirectLocation = getRelativePoint(CurrentDriver.LastpointTapped1);

                    //l'angolo di posizionamento devia in funzione del valuedimmer che arriva da fuori
                    if (valuedimmerDirect == 0)
                    {
                        // Zero puts the dot straight up, at the start of the left half.
                        YPosArc = -90;
                    }
                    else if (valuedimmerDirect >= 50)
                    {
                        // Values from 50 upward use +270 instead of -90, which is the same
                        // direction plus 360, to stay within -180..180. With wwangle 4: 50 gives
                        // 180, 75 gives 137 and 100 gives 94.
                        YPosArc = (-wwangle) - valuedimmerDirect * kangle + 270;
                    }
                    else if (valuedimmerDirect > 0)
                    {
                        // Below 50 the angle runs down the left side from the top. With wwangle 4,
                        // 25 gives -4-43-90 = -137.
                        YPosArc = (-wwangle) - valuedimmerDirect * kangle - 90;
                    }

                    // The degree position is converted to the angle used for the dot.
                    // isnormalcondition is cleared, so YPosArc is not rebuilt from it and keeps
                    // the exact degree value.
                    directangle = (float)getRadianToDegree(YPosArc);
                    wwdirectinitialized = true;
                    isnormalcondition = false;
                    isgraphicupdate = true;
                }


                //sposto il dot sulla base di dove è stato triggerato il tocco
                if (isnormalcondition)
                {
                    // In normal passes the degree position comes from the touch angle rather than
                    // from the stored value.
                    YPosArc = (float)getDegreeToRadian(directangle);
                }

                //qui posso avere o -90, o tra +90 e -90 o 90
                if (YPosArc > -90 - wwangle && YPosArc < 90 + wwangle)
                {
                    // Any angle strictly between -90-wwangle and 90+wwangle (the right half and
                    // the gaps) counts as 0 for the direct side.
                    valuedimmerlocal = 0;
                }
                else if (YPosArc < (-90) + wwangle)
                {
                    // Upper-left quadrant: the distance from -90-wwangle divided by kangle, so
                    // -137 gives 43/1.72 = 25. From 90+wwangle up to 180, the else branch counts
                    // 50 plus the distance to 180, so 137 gives 75, 180 gives 50 and 94 gives 100.
                    valuedimmerlocal = (float)Math.Round(Math.Abs((YPosArc + 90 + wwangle) / kangle), 0, MidpointRounding.AwayFromZero);
                }
                else
                {
                    //mi comporto diversamente se sono andato oltre l'angolo 90
                    //in questo caso devo valutare due situazioni
                    valuedimmerlocal = (float)Math.Round(50 + (180 - YPosArc) / kangle, 0, MidpointRounding.AwayFromZero);
                }

                //sposto il dot sulla base di dove è stato triggerato il tocco. se sto draggando posso correggere il centro sulla base di alcune condizioni
                bool action = true;
                // Snapping applies only while dragging the direct side, not on a single tap.
                if (cntrlDragging == CurrentControlManagement.wwDirect)
                {
                    // A drag that started near zero and crosses over the top into the right half
                    // is pinned at 0 and the dot at -90. IsValidDirect is cleared so that
                    // SetwwDirectLocation ignores further moves until the next press.
                    if (CurrentDriver.lastvaluewwDirect < 10 && YPosArc > -90 - wwangle && YPosArc < 0)
                    {
                        action = false;
                        valuedimmerDirect = 0;
                        IsValidDirect = false;
                        isgraphicupdate = true;
                        YPosArc = -90;
                        directangle = (float)getRadianToDegree(-90);
                    }
                    // The mirror case at the bottom: coming from above 90 into the lower-right,
                    // the value is pinned at 100 and the dot at 90+wwangle.
                    if (CurrentDriver.lastvaluewwDirect > 90 && YPosArc < 90 + wwangle && YPosArc > 0)
                    {
                        action = false;
                        valuedimmerDirect = 100;
                        IsValidDirect = false;
                        isgraphicupdate = true;
                        YPosArc = 90 + wwangle;
                        directangle = (float)getRadianToDegree(YPosArc); ;
                    }
                }

                // Without a snap the angle-derived value is used; with a snap the pinned 0 or 100
                // is kept, since valuedimmerlocal would be 0 in those ranges.
                if (action)
                {
                    valuedimmerDirect = valuedimmerlocal;
                }

                //c'è il check sui valori. il valore valuedimmer non deve superare mai i valori di 0 o di 100
                if (valuedimmerDirect > 100)
                {
                    // Clamping keeps the stored and drawn value within 0..100 whatever the angle
                    // maths produced.
                    valuedimmerDirect = 100;
                }
                if (valuedimmerDirect < 0)
                {
                    valuedimmerDirect = 0;
                }

                //calcolo x, y sulla base dell'angolo restituito dalla tap interaction
                float xspot = (float)(maxradius * Math.Cos(directangle));
                // Dot position on the circle of radius maxradius around Center, computed from the
                // radian angle.
                float yspot = (float)(maxradius * Math.Sin(directangle));

                //simulo il tocco
                if (isgraphicupdate)
                {
                    // The stored location is replaced only after initialization or a snap, so the
                    // dot jumps to the computed spot; ordinary touches keep the raw point.
                    LastwwDirectLocation = new SKPoint(Center.X + xspot, Center.Y + yspot);
                }

                //mantengo aggiornati i valori dell'RGBW
                CurrentDriver.lastvaluewwDirect = (float)Math.Round(valuedimmerDirect, 0, MidpointRounding.AwayFromZero);
                // The value is rounded away from zero before storing, so 24.5 becomes 25. The
                // tapped point is kept as getCenterPoint's form of the location, which
                // getRelativePoint turns back on the next initialization.
                CurrentDriver.LastpointTapped1 = getCenterPoint(LastwwDirectLocation);

                try
                {
                    //DISEGNO IL RETTANGOLO TRATTEGGIATO
                    using (SKPath path = new SKPath())
                    {
                        // The arc starts at 270-wwangle, just left of the top, and a negative
                        // sweep runs counterclockwise down the left side. 25% with kangle 1.72
                        // sweeps -43, ending at 223, the same as -137.
                        path.AddArc(rectArc, 270 - wwangle, -(valuedimmerDirect) * kangle);
                        canvas.DrawPath(path, arcPaint);
                    }
                }
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Mirror of DrawwDirectControl for the right half. It stores the value in
            /// CurrentDriverIndirect and measures the value from -90+wwangle clockwise.
            /// </summary>
            void DrawwInDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {

                //il valore con cui lavoro all'interno del metodo è valuedimmer
                //ma di fatto si prende l'ultimo valore preso precedentemente dal dimmer
                float valuedimmerlocal = 0;
                float YPosArc = 80;
                bool isgraphicupdate = false;

                // Same sign flip as the direct side; the angle later feeds Math.Cos/Math.Sin.
                double IndirectAngle = -getAngleFromPoint(LastwwInDirectLocation);
                float kangle = (180f - wwangle * 2f) / 100f;

                //recupero il punto di tatto partendo da lastvaluedimmer
                bool isnormalcondition = true;

                // One-shot stored-value load. A -1 result keeps the previous valueDimmerIndirect,
                // and the flag is cleared either way.
                if (loaddimmerIndirect)
                {
					float temp_valueDimmerIndirect = GetValueDimmerInDirect();
					if (temp_valueDimmerIndirect > -1)
                    {
                        valueDimmerIndirect = temp_valueDimmerIndirect;
                    }
                    loaddimmerIndirect = false;
                }
                
                // On the first draw the position comes from the stored value, and the dot is then
                // moved onto the circle.
                if (!wwindirectinitialized)
                {
                    LastwwInDirectLocation = getRelativePoint(CurrentDriverIndirect.LastpointTapped1);

                    //l'angolo di posizionamento devia in funzione del valuedimmer che arriva da fuori
                    if (valueDimmerIndirect == 0)
                    {
                        // Zero sits at the start of the right half, just past the top gap.
                        YPosArc = -90 +wwangle;
                    }
                    else 
                    {
                        // The angle grows clockwise from -90+wwangle. With wwangle 4 and kangle
                        // 1.72: 25 gives -43, 50 gives 0 and 100 gives 86.
                        YPosArc = wwangle + valueDimmerIndirect * kangle - 90;
                    }
                    IndirectAngle = (float)getRadianToDegree(YPosArc);
                    wwindirectinitialized = true;
                    isnormalcondition = false;
                    isgraphicupdate = true;
                }

                //sposto il dot sulla base di dove è stato triggerato il tocco
                if (isnormalcondition)
                {
                    // In normal passes the degree position is derived from the touch angle.
                    YPosArc = (float)getDegreeToRadian(IndirectAngle);
                }


                //qui posso avere o -90, o tra +90 e -90 o 90
                if (YPosArc >  -90 -wwangle && YPosArc < -90 + wwangle)
                {
                    // Only the thin band inside the top gap, between -90-wwangle and -90+wwangle,
                    // reads as 0 here.
                    valuedimmerlocal = 0;
                }
                else if (YPosArc > 0)
                {
                    // The lower-right part counts up from 50, so 43 degrees gives 43/1.72 + 50 =
                    // 75.
                    valuedimmerlocal = (float)Math.Round(Math.Abs((YPosArc) / kangle + 50), 0, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // The rest counts down from 50, so -43 gives 25. This Math.Round uses the
                    // default to-even midpoint rule, unlike the other branch.
                    valuedimmerlocal = (float)Math.Round((50 - Math.Abs((YPosArc) / kangle)));
                }

                //sposto il dot sulla base di dove è stato triggerato il tocco. se sto draggando posso correggere il centro sulla base di alcune condizioni
                bool action = true;
                // Snapping applies only while dragging the indirect side.
                if (cntrlDragging == CurrentControlManagement.wwIndirect)
                {
                    // From a value under 10, a drag back past the top into the left is pinned at 0
                    // with the dot at -90. Both validity flags are cleared, so neither side
                    // accepts moves until the next press.
                    if (CurrentDriverIndirect.lastvalueInDirect < 10 && YPosArc < -90 + wwangle && YPosArc > -180)
                    {
                        action = false;
                        valueDimmerIndirect = 0;
                        IsValidIndirect = false;
                        IsValidDirect = false;
                        isgraphicupdate = true;
                        YPosArc = -90;
                        IndirectAngle = (float)getRadianToDegree(-90);
                    }
                    // From above 90, a drag into the lower area beyond 90-wwangle is pinned at 100
                    // with the dot at 90+wwangle.
                    if (CurrentDriverIndirect.lastvalueInDirect > 90 && YPosArc > 90 - wwangle && YPosArc < 180)
                    {
                        action = false;
                        valueDimmerIndirect = 100;
                        IsValidDirect = false;
                        IsValidIndirect = false;
                        isgraphicupdate = true;
                        YPosArc = 90 + wwangle;
                        IndirectAngle = (float)getRadianToDegree(YPosArc); ;
                    }
                }

                // The angle-derived value is used unless a snap pinned it.
                if (action)
                {
                    valueDimmerIndirect = valuedimmerlocal;
                }

                //c'è il check sui valori. il valore valuedimmer non deve superare mai i valori di 0 o di 100
                if (valueDimmerIndirect > 100)
                {
                    // Keeps the indirect value within 0..100.
                    valueDimmerIndirect = 100;
                }
                if (valueDimmerIndirect < 0)
                {
                    valueDimmerIndirect = 0;
                }

                //calcolo x, y sulla base dell'angolo restituito dalla tap interaction
                float xspot = (float)(maxradius * Math.Cos(IndirectAngle));
                // Dot position from the radian angle on the maxradius circle.
                float yspot = (float)(maxradius * Math.Sin(IndirectAngle));

                //simulo il tocco
                if (isgraphicupdate)
                {
                    // The dot is moved only after initialization or a snap.
                    LastwwInDirectLocation = new SKPoint(Center.X + xspot, Center.Y + yspot);
                }

                //mantengo aggiornati i valori dell'RGBW
                CurrentDriverIndirect.lastvalueInDirect = (float)Math.Round(valueDimmerIndirect, 0, MidpointRounding.AwayFromZero);
                // Stores the value rounded away from zero and the tapped point in getCenterPoint's
                // form for the next initialization.
                CurrentDriverIndirect.LastpointTapped1 = getCenterPoint(LastwwInDirectLocation);

                try
                {
                    //DISEGNO IL RETTANGOLO TRATTEGGIATO
                    using (SKPath path = new SKPath())
                    {
                        // A positive sweep from -90+wwangle runs clockwise down the right side;
                        // 25% with kangle 1.72 ends at -43.
                        path.AddArc(rectArc, -90 + wwangle, (valueDimmerIndirect) * kangle);
                        canvas.DrawPath(path, arcPaint);
                    }
                }
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Only touches inside the ring, between the outer border ellipse and the inner control
            /// ellipse, are handled; presses or moves in the middle or outside are ignored.
            /// </summary>
            public override void ManageEvents(TouchTracking.TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {

                    case TouchTracking.TouchActionType.Pressed:

                        // Press handling needs both tests: inside the outer border and not inside
                        // the inner ellipse.
                        if (ElipseExtBorder.IsInEllipse(location))
                        {
                            if (!ElipseIntControl.IsInEllipse(location))
                            {
                                // The side of the center picks the half. Only that half's flag is
                                // set, so a later move cannot drive the other half.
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

                        }
                        break;

                    case TouchTracking.TouchActionType.Moved:
                        
                        if (ElipseExtBorder.IsInEllipse(location))
                        {
                            if (!ElipseIntControl.IsInEllipse(location))
                            {
                                // Moves are forwarded only to the half that an earlier press or
                                // move made active. The single | evaluates both comparisons but
                                // gives the same result as ||.
                                if (cntrlDragging == CurrentControlManagement.wwIndirect | cntrTapped == CurrentControlManagement.wwIndirect)
                                {
                                    // Crossing to the left within a vertical band from Center.Y/4
                                    // to Center.Y*7/4 invalidates the indirect half, so this move
                                    // and later ones are dropped. For example, Center.Y 200 gives
                                    // a band of 50..350.
                                    if (location.X < Center.X && (location.Y > Center.Y / 4) && location.Y < Center.Y + ((3 * Center.Y) / 4))
                                    {
                                        IsValidIndirect = false;
                                    }

                                    SetwwIndirectLocation(location, true);
                                }

                                if (cntrlDragging == CurrentControlManagement.wwDirect | cntrTapped == CurrentControlManagement.wwDirect)
                                {
                                    // The same band check for the direct half, triggered by
                                    // crossing to the right.
                                    if (location.X > Center.X && (location.Y > Center.Y / 4) && location.Y < Center.Y + ((3 * Center.Y) / 4))
                                    {
                                        IsValidDirect = false;
                                    }

                                    SetwwDirectLocation(location, true);
                                }
                            }
                            else
                            {
                                // A move into the inner ellipse is ignored without updating
                                // anything.
                                break;
                            }
                        }
                        
                        break;

                    case TouchTracking.TouchActionType.Released:

                        // On release, a final change event is raised only if some part was active.
                        // Both markers are then reset so that later moves are ignored until a new
                        // press.
                        Isreleased = true;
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
            /// Stores the raw indirect touch and requests a redraw. The conversion to a value
            /// happens in DrawwInDirectControl during that redraw. It does nothing while
            /// IsValidIndirect is false.
            /// </summary>
            void SetwwIndirectLocation(SKPoint location, bool isdragging)
            {
                try
                {
                    if (IsValidIndirect)
                    {
                        LastwwInDirectLocation = location;
                        // Invalidation only schedules the redraw, so the value is not yet updated
                        // when the change event below fires.
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            // A drag and a tap are kept exclusive, so exactly one marker names the
                            // active half.
                            cntrlDragging = CurrentControlManagement.wwIndirect;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.wwIndirect;
                        }
                        // Sets the per-side flag that keeps isChanged reporting true.
                        ischangedIndirect = true;
                        OnLocationChanged(this, null);
                    }
                }
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Direct-side counterpart: stores the raw touch, schedules a redraw and raises the
            /// change event only while IsValidDirect is true.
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
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Reads the stored direct level as BllWhiteValue divided by 10. It returns -1 when
            /// WhiteValue is -1 or lower or when an exception occurs, and callers treat -1 as "keep
            /// the current value".
            /// </summary>
            public float GetValueDimmerDirect()
            {
                try
                {
                    // WhiteValue only decides whether a stored value exists; the returned number
                    // comes from BllWhiteValue.
                    if (CurrentDriver.WhiteValue > -1)
                    {
                        return CurrentDriver.BllWhiteValue / 10;
                    }
                }
                catch (Exception)
                {

                }
                // -1 is the failure marker checked by the > -1 tests in the draw methods.
                return -1;
            }

            /// <summary>
            /// Same lookup as GetValueDimmerDirect, but on the indirect driver.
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
                catch (Exception)
                {

                }
                return -1;
            }

            /// <summary>
            /// Reports a change while either half's flag is set, even if the base flag was cleared.
            /// </summary>
            public override bool isChanged
            {
                get
                {
                    if (ischangedDirect || ischangedIndirect || base.isChanged)
                    {
                        return true;
                    }
                    else
                        return false;
                }
                set
                {
                    // Setting true always reaches the base flag.
                    if (value == true)
                    {
                        base.isChanged = true;
                    }
                    else if (!ischangedDirect && !ischangedIndirect)
                    {
                        // Setting false clears the base flag only when neither half has pending
                        // changes. The per-side flags are never reset here, so the getter keeps
                        // returning true while either is set.
                        base.isChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Horizontal pill slider for a single intensity. The touch X is stored, and each draw maps
        /// it linearly onto rectBorder's width as 0–100, clamps it, stores it in the driver and
        /// paints the bar, cursor and texts.
        /// </summary>
        class BaseSlideControl : ICUstomControl
        {
            public SKCanvasView canvasView;
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;

            public SKPoint Center;
            public SKRect rectBorder;
            public SKRect rectExternal;
            /// <summary>
            /// Border, cursor, fill end and text colours are all opaque white except the start of
            /// the fill gradient.
            /// </summary>
            SKColor borderclr = new SKColor(
                    (byte)255,
                    (byte)255,
                    (byte)255,
                    (byte)255);

            /// <summary>
            /// Fully transparent, so the gradient fades in from nothing at the left edge.
            /// </summary>
            SKColor fillclr1 = new SKColor(
                    (byte)10,
                    (byte)10,
                    (byte)10,
                    (byte)0);

            SKColor fillclr2 = new SKColor(
                    (byte)255,
                    (byte)255,
                    (byte)255,
                    (byte)255);

            /// <summary>
            /// Defined with alpha 100, but cursorPaint draws with borderclr.
            /// </summary>
            SKColor cursorclr = new SKColor(
                    (byte)255,
                    (byte)255,
                    (byte)255,
                    (byte)100);

            /// <summary>
            /// One-shot flag: the first DrawControl loads the driver's stored value and then clears
            /// it.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            float strokeWith = 2f;
            float CircleDistance;
            float CntrlHeight;
            public float CursorRadius = 10f;

            public SKPoint LastWLocation;
            public bool IsValidW = true;

            public float valuedimmer;
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }

            /// <summary>
            /// Percent per pixel and pixels per percent, both computed in InitBorder from
            /// rectBorder's width. They stay 0 until InitBorder succeeds.
            /// </summary>
            float kintensity = 0;
            float kinverse = 0;
            public float XPosTapped;
            public float maxradius;
            /// <summary>
            /// Doubled in InitBorder to give the pixel margin that enlarges the touch area.
            /// </summary>
            int percincreaseareaandcursor = 100;
            SKSize szradiusrounded = new SKSize(10, 10);
            /// <summary>
            /// Center and radius set the bar's horizontal span, and cntrlheight sets its
            /// half-height. InitBorder must run after these fields are set, because it derives the
            /// rectangles and scale factors from them.
            /// </summary>
            public BaseSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
            {
                Id = System.Guid.NewGuid();
                Center = center;
                maxradius = radiusMax;
                CircleDistance = Distancebetweencircle;
                canvasView = skview;
                CurrentDriver = curdriver;
                IsLampOn = false;
                CircleDistance = Distancebetweencircle;
                CntrlHeight = cntrlheight;

                InitBorder();
                
                // Starts with no part active, so Moved events are ignored until a press inside
                // rectExternal.
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;
                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }

            /// <summary>
            /// Builds the bar rectangle, the enlarged touch rectangle, the scale factors, the
            /// cursor size and the corner radius. For example, Center (200,300), maxradius 150,
            /// CircleDistance 30 and CntrlHeight 10 give a bar of (80,290)-(320,310), 240 wide and
            /// 20 high.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();


                    // The bar spans the diameter minus CircleDistance on each side and
                    // 2*CntrlHeight in height.
                    float Xleft = (float)(Center.X - maxradius + CircleDistance);
                    float Ytop = (float)(Center.Y - CntrlHeight);
                    float Xright = (float)(Center.X + maxradius - CircleDistance);
                    float Ybottom = (float)(Center.Y + CntrlHeight);

                    rectBorder = new SKRect(Xleft, Ytop, Xright, Ybottom);

                    //il rect esterno deve essere leggermente più grande, Per renderlo granular, Per quello x e y sono calcolati sulla base dell'asse y
                    int PercIncrease = percincreaseareaandcursor * 2;

                    // x grows by a fixed 200 pixels per side, and y by 200% of the bar height per
                    // side. In the example this gives (-120,250)-(520,350), so touches well beside
                    // the bar still count.
                    rectExternal = new SKRect(Xleft - PercIncrease, Ytop - PercIncrease * rectBorder.Height / 100, Xright + PercIncrease, Ybottom + PercIncrease * rectBorder.Height / 100);

                    // With a 240-pixel bar, kintensity is about 0.4167 percent per pixel and
                    // kinverse is 2.4 pixels per percent.
                    kintensity = 100 / rectBorder.Width;
                    kinverse = rectBorder.Width / 100;

                    // The cursor radius is 110% of the bar height, 22 in the example, so the
                    // cursor is wider than the bar.
                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;

                    // A corner radius of half the height gives fully rounded ends.
                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);

                }
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Stores the raw touch for the next draw, schedules a redraw, marks a tap or a drag on
            /// the white slider and raises the change event. It does nothing while IsValidW is
            /// false.
            /// </summary>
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
                catch (Exception)
                {

                }
            }

            public event EventHandler LocationChanged;
            /// <summary>
            /// Ignores the e argument and raises LocationChanged with null arguments. isChanged is
            /// set only when a handler is attached.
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
                catch (Exception)
                {

                }
            }

            /// <summary>
            /// Public entry point that routes to the virtual DrawControl, so subclasses replace the
            /// drawing.
            /// </summary>
            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
            }
            public virtual void DrawControl(SKCanvas canvas)
            {

                float valueDimmer = 0;
                // The point is converted with no clamp here; the clamp follows only when a touch
                // exists.
                valueDimmer = GetIntensityfromcoordinate(LastWLocation);

                bool isdragging = true;
                // A location of (0,0), the default SKPoint, is read as "never touched". In that
                // case XPosTapped keeps its previous value.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    isdragging = false;
                }

                if (isdragging)
                {
                    if (valueDimmer > 100)
                    {
                        valueDimmer = 100;
                    }
                    if (valueDimmer < 0)
                    {
                        valueDimmer = 0;
                    }
                    // The clamped value is mapped back to pixels, so any touch beyond the bar ends
                    // lands on an end. In the example, X 140 gives 25% and stays at 140, while X
                    // 400 gives about 133%, clamped to 100, at X 320.
                    XPosTapped = rectBorder.Left + (valueDimmer * kinverse);
                }

                // Runs after the touch step, so on the first draw the stored driver value wins
                // over any touch. A -1 result leaves XPosTapped unchanged.
                if (LoadDimmerOnStart)
                {
                    float tempValueDimmer = GetValueDimmer();
                    if (tempValueDimmer > -1)
                    {
                        XPosTapped = rectBorder.Left + (tempValueDimmer * kinverse);
                    }
                    LoadDimmerOnStart = false;
                }

                // The cursor is always drawn on the bar's vertical middle.
                SKPoint locationtodraw = new SKPoint(XPosTapped, rectBorder.Top + rectBorder.Height / 2);

                // The value is read back from the final cursor X and rounded away from zero, so
                // the stored value matches what is drawn.
                float valueDimLocal = (float)Math.Round(GetIntensityfromcoordinate(locationtodraw), 0, MidpointRounding.AwayFromZero);
                valuedimmer = valueDimLocal;

                // Unlike the ring, this stores the absolute canvas point as the tapped point.
                CurrentDriver.lastvaluedimmer = valuedimmer;

                CurrentDriver.LastpointTapped1 = locationtodraw;

                SKPaint outlinePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith,
                };
                SKPaint cursorPaint = new SKPaint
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
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, outlinePaint);
                    using (SKPaint fillPaint = new SKPaint())
                    {

                        // Horizontal gradient from transparent at the left edge to white at the
                        // right, painted over the outlined pill.
                        fillPaint.Shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top), new SKPoint(rectBorder.Right, rectBorder.Top), new SKColor[] { fillclr1, fillclr2 }, new float[] { 0, 1 }, SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, fillPaint);
                    }
                }
                catch (Exception)
                {

                }

                try
                {
                    // Cursor circle centered on the current value's point.
                    canvas.DrawCircle(locationtodraw, CursorRadius, cursorPaint);
                }
                catch (Exception)
                {

                }

                SKColor correctionColor = new SKColor(
                                (byte)255,
                                (byte)255,
                                (byte)255,
                                (byte)255);

                SKPaint tbPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = correctionColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,

                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = maxradius/ TextScaleDivisor,
                    TextAlign = SKTextAlign.Center,

                    IsVerticalText = false,
                    TextScaleX = 1f,
                    TextSkewX = 0f,
                };

                SKPaint tbPaint2 = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = correctionColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = maxradius / LabelsScaleDivisor,
                    TextAlign = SKTextAlign.Center,

                    IsVerticalText = false,
                    TextScaleX = 1f,
                    TextSkewX = 0f,
                };

                    // The percentage goes below the control at Center.Y + r/2 + r/14, where r is
                    // maxradius. The label goes further down by CntrlHeight, with r/10 instead of
                    // r/14. Text sizes scale with maxradius over the two divisors.
                    string strvalue = valuedimmer.ToString() + "%";
                    float radiustmp = maxradius/2;
                    canvas.DrawText(strvalue, Center.X, Center.Y + radiustmp + radiustmp/7, tbPaint);
                    canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + radiustmp + radiustmp/5 + CntrlHeight, tbPaint2);
            }

            /// <summary>
            /// Gives the value to show on first load: BllWhiteValue/10, forced to 0 when the driver
            /// is off. It returns -1 if anything throws, which makes DrawControl keep the current
            /// position.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal valuedimmerfinal = decimal.MinusOne;
                    valuedimmerfinal = (decimal)(CurrentDriver.BllWhiteValue / 10);

                    // IsDriverOn equal to 0 always yields 0, whatever the stored level.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        valuedimmerfinal = 0;
                    }
                    else if (valuedimmerfinal != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        // A saved pre-switch-off level replaces a non-zero stored level once.
                        // Resetting it to -1 consumes it, so later loads use BllWhiteValue again.
                        valuedimmerfinal = (decimal)CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    return (float)valuedimmerfinal;
                }
                catch (Exception)
                {

                }
                return -1;
            }


            /// <summary>
            /// Linear map from X to percent, measured from rectBorder.Left; the parameter hides the
            /// field of the same name. In the example, X 200 gives (200-80)*0.4167 = 50, and points
            /// outside the bar give values below 0 or above 100.
            /// </summary>
            float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    return ((LastWLocation.X - rectBorder.Left) * kintensity);
                }
                catch (Exception)
                {
                    return -1;
                }
            }

            public ControlDriver controltype
            {
                get
                {
                    return ControlDriver.W;
                }
            }
            public bool Isreleased { get; set; }
            public virtual bool isChanged
            {
                get;
                set;
            }

            /// <summary>
            /// The interface's valuedimmer reads and writes CurrentDriver.lastvaluedimmer, not the
            /// public field. The two agree only because DrawControl copies one into the other.
            /// </summary>
            float ICUstomControl.valuedimmer { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }
            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; }

            public System.Guid Id { get; set; }

            public bool IsChangeState { get; set; }

            public LampDriverDetails CurrentDriver { get; set; }

            /// <summary>
            /// A press must fall inside the enlarged rectExternal. Moves are accepted anywhere once
            /// the slider is active, and the clamp in DrawControl keeps the value in range.
            /// </summary>
            public virtual void ManageEvents(TouchTracking.TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {

                    case TouchTracking.TouchActionType.Pressed:
                        // A press re-enables the slider and registers a tap.
                        if (rectExternal.Contains(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }
                        break;

                    case TouchTracking.TouchActionType.Moved:
                        // Only a drag or tap started by a press continues; the single | evaluates
                        // both sides with the same result as ||.
                        if (cntrlDragging == CurrentControlManagement.White | cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                        }

                        break;

                    case TouchTracking.TouchActionType.Released:

                        // On release, a final change event is raised if the slider was active, and
                        // both markers are cleared.
                        Isreleased = true;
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
            /// The interface entry forwards to the virtual ManageEvents, so overrides in subclasses
            /// also receive touches through the interface.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchTracking.TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }
        }

        partial class RGBWSlideControl : BaseControl
        {
            /// <summary>
            /// Holds the ellipse, rectangle, paint, palette bitmap with its offsets, and last RGB
            /// points for this control. These fields are declared here, and nothing in these lines
            /// reads them.
            /// </summary>
            EllipseDrawingFigure ElipseRGB;
            float deviationSelector;
            public bool rgbInitialized;
            SKRect rectRGBControl;
            SKPaint OvalControlRGBFramePaint;
            /// <summary>
            /// Overrides the base control's driver kind to report RGB.
            /// </summary>
            public override ControlDriver controltype
            {
                get
                {
                    return ControlDriver.RGB;
                }
            }

            SKBitmap bmpRGBPallette;
            float bmpOffsetX;
            float bmpOffsetY;

            SKPoint LastRGBLocationOffset;
            SKPoint LastRGBlocationNONoffset;
            public SKRect rectExternal;
            float CntrlHeight;
            /// <summary>
            /// Percent-per-pixel and pixels-per-percent factors, declared with a starting value of
            /// 0.
            /// </summary>
            float kintensity = 0;
            float kinverse = 0;
            public float XPosTapped;
        }
    }
}
