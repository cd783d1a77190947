/*
 * Draws touch-operated dimmer controls on a SkiaSharp canvas and handles their touches: a
 * horizontal white-intensity slider, a ring whose left half sets a direct level and right half an
 * indirect level, and the setup of an RGBW slider. Touch events reach ManageEvents. It picks the
 * part that was hit and stores the touch point through a Set...Location method. It also marks that
 * part as tapped or dragged, invalidates the canvas and raises LocationChanged. The percentage is
 * not worked out at touch time but in the next draw pass. That pass turns the stored point, or on
 * the first draw the driver's saved level, into a 0-100 value. The shared state is the
 * LampDriverDetails objects: every draw writes its level fields and LastpointTapped1 back to them,
 * and the first draw reads saved values from them.
 */
using System;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using TouchTracking;
using Xamarin.Forms;
using System.Linq;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        #region internal classes


        /// <summary>
        /// Horizontal slider that maps the X offset of a touch inside rectBorder to a 0-100
        /// intensity. It reports itself as ControlDriver.W and keeps its result in
        /// CurrentDriver.lastvaluedimmer.
        /// </summary>
        private class BaseSlideControl: ICUstomControl
        {
            /// <summary>
            /// Invalidated on every accepted touch, so that DrawControl works out the new value on
            /// the next paint.
            /// </summary>
            public SKCanvasView canvasView;

            /// <summary>
            /// Set to White while a finger drags the slider. SetWLocation keeps this and cntrTapped
            /// mutually exclusive, and Released resets both to Nothing.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
                      
            /// <summary>
            /// Reference point for the track rectangle and for the positions of the value and label
            /// text.
            /// </summary>
            public SKPoint Center;
            /// <summary>
            /// Visible slider track: its Left edge is 0% and its Right edge 100%. InitBorder
            /// recomputes it from Center, so the fixed rectangle set in the constructor does not
            /// last.
            /// </summary>
            public SKRect rectBorder;
            /// <summary>
            /// Enlarged hit area checked on Pressed, so a touch somewhat outside the track still
            /// grabs the slider.
            /// </summary>
            public SKRect rectExternal;

            #region implementing ICustomControl
            /// <summary>
            /// Explicit interface member that reads and writes CurrentDriver.lastvaluedimmer
            /// directly. The public valuedimmer field of the same name is a separate copy, which
            /// DrawControl keeps in step.
            /// </summary>
            float ICUstomControl.valuedimmer
            {
                get
                {
                    return CurrentDriver.lastvaluedimmer;
                }
                set
                {
                    CurrentDriver.lastvaluedimmer = value;
                }
            }
            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; }
            public Guid Id { get; set; }
            public bool IsChangeState { get; set; }
            public LampDriverDetails CurrentDriver { get; set; }
            #endregion
            /// <summary>
            /// Raised through OnLocationChanged after each accepted touch, and on release when the
            /// slider was in use.
            /// </summary>
            public event EventHandler LocationChanged;

            private float CircleDistance;
            private float CntrlHeight;

            /// <summary>
            /// Raw touch point. DrawControl treats exactly (0,0) as meaning no touch has been
            /// stored yet.
            /// </summary>
            public SKPoint LastWLocation;
            public float valuedimmer;
            /// <summary>
            /// Percent per unit of track width (100 / width). kinverse is its reciprocal, units per
            /// percent.
            /// </summary>
            private float kintensity;
            private float kinverse;
            /// <summary>
            /// Cursor X. It persists between draws, so it keeps its last value when no new touch is
            /// stored.
            /// </summary>
            public float XPosTapped;

            public float maxradius = 0;
            private SKColor borderclr = new SKColor(255, 255, 255, 255);
            private SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            private SKColor fillclr2 = new SKColor(255, 255, 255, 255);
            private SKColor cursorclr = new SKColor(255, 255, 255, 100);

            /// <summary>
            /// Makes the first DrawControl place the cursor from the driver's saved level; it is
            /// then cleared, so later draws follow touches only.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            float strokeWith = 2;
            public float CursorRadius = 10;
            public bool IsValidW = true; //control that indicate if the current tapped point is inside the rect

            /// <summary>
            /// InitBorder doubles this to a margin of 200 units on each side of rectExternal, and
            /// also uses it as a percentage of the track height vertically.
            /// </summary>
            int percincreaseareaandcursor = 100;

            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }


            /// <summary>
            /// Corner radii of the rounded track. InitBorder sets both to half the track height,
            /// which makes the ends fully round.
            /// </summary>
            private SKSize szradiusrounded = new SKSize(10, 10);
            /// <summary>
            /// Stores the geometry and the driver. InitBorder then derives the track, the hit area,
            /// the scale factors and the cursor size. The slider starts with no touch state, and
            /// the text size divisors default to 8 and 10.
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

                // Provisional rectangle; InitBorder replaces it two lines later.
                rectBorder = new SKRect(10, 10, 470, 470);

                InitBorder();
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;

                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }

            /// <summary>
            /// The track runs horizontally from Center.X - maxradius + CircleDistance to Center.X +
            /// maxradius - CircleDistance, and vertically CntrlHeight above and below Center.Y.
            /// Example: Center (240,240), maxradius 200, CircleDistance 20 and CntrlHeight 15 give
            /// a track from (60,225) to (420,255), 360 wide and 30 high.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    rectBorder = new SKRect();
                    float w1 = Center.X - maxradius + CircleDistance;
                    float w2 = (float)(Center.Y - CntrlHeight);
                    float w3 = (float)(Center.X + maxradius - CircleDistance);
                    float w4 = (float)(Center.Y + CntrlHeight);

                    rectBorder = new SKRect(w1, w2, w3, w4);

                    // factor is 200. With a track height of 30, rectExternal becomes (-140,165) to
                    // (620,315): 200 units wider on each side and 60 units (200% of the height)
                    // taller above and below.
                    int factor = percincreaseareaandcursor * 2;
                    rectExternal = new SKRect(w1 - factor, w2 - factor * rectBorder.Height / 100, w3 + factor, w4 + factor * rectBorder.Height / 100);

                    // For a width of 360, kintensity is about 0.278 percent per unit and kinverse
                    // is 3.6 units per percent. A zero width gives infinite factors rather than an
                    // exception, because float division does not throw.
                    kintensity = (100 / rectBorder.Width);
                    kinverse = rectBorder.Width / 100;
                    // The cursor radius is 110% of the track height, 33 for a height of 30, so the
                    // cursor circle overhangs the track.
                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;

                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
                }
                catch (Exception ex)
                {

                }
            }

            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
            }

            /// <summary>
            /// Accepts a touch only while IsValidW is set. It stores the point and requests a
            /// redraw; the value itself is derived later in DrawControl. It then records whether
            /// this is a drag or a tap and raises the change notification.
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
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Sets isChanged only when at least one LocationChanged handler is attached. With no
            /// subscriber, the change flag stays as it was.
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
            /// Works out the value from the cursor position on every draw. A stored touch sets
            /// XPosTapped, clamped to the track. The first draw may override that with the driver's
            /// saved level. The percentage is then read back from XPosTapped, rounded and stored on
            /// the driver, and only after that are the track, cursor and text painted.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {
                float intensity = 0;

                intensity = GetIntensityfromcoordinate(LastWLocation);

                bool isbmpalorderset = true;
                // A touch point of exactly (0,0) counts as no touch, so XPosTapped keeps its
                // previous value.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                    isbmpalorderset = false;
                if (isbmpalorderset)
                {
                    // Clamping pulls touches made in the enlarged hit area back onto the track.
                    // With the example track, a touch at X=500 gives about 122, which becomes 100
                    // and puts XPosTapped at 420. A touch at X=240 gives 50 and puts XPosTapped at
                    // 240.
                    if (intensity > 100) intensity = 100;
                    if (intensity < 0) intensity = 0;
                    XPosTapped = rectBorder.Left + (intensity * kinverse);
                }

                // This runs after the touch mapping, so on the first draw the saved level wins. A
                // result of -1 leaves XPosTapped unchanged. Example: a saved level of 75 gives
                // XPosTapped = 60 + 75 * 3.6 = 330.
                if (LoadDimmerOnStart)
                {
                    float loadvalueDimmer = GetValueDimmer();
                    if (loadvalueDimmer > -1)
                        XPosTapped = rectBorder.Left + (loadvalueDimmer * kinverse);
                    LoadDimmerOnStart = false;
                }

                // The cursor centre sits at the vertical middle of the track.
                SKPoint  lastpoint = new SKPoint(XPosTapped, rectBorder.Top + rectBorder.Height / 2);

                // Rounds half away from zero, so 49.5 becomes 50. This rounded value is the one
                // the text shows and the driver receives.
                float valueattapped = (float)Math.Round(GetIntensityfromcoordinate(lastpoint), 0, MidpointRounding.AwayFromZero);
                valuedimmer = valueattapped;

                // Writes the level and the cursor point to the shared driver object, where the
                // ring control reads LastpointTapped1 on its first draw.
                CurrentDriver.lastvaluedimmer = valuedimmer;
                CurrentDriver.LastpointTapped1 = lastpoint;

                SKPaint OvalControlStyleFramePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = borderclr, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, StrokeWidth = strokeWith };
                SKPaint circlecursorStyle = new SKPaint { Style = SKPaintStyle.Fill, Color = borderclr, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, StrokeWidth = strokeWith, StrokeMiter = strokeWith, StrokeJoin = SKStrokeJoin.Miter, StrokeCap = SKStrokeCap.Butt };
                try
                {
                    // The frame is drawn first, then a gradient fill over the same rounded
                    // rectangle, going from transparent dark at the left edge to opaque white at
                    // the right. If this drawing throws, the track is skipped but the cursor and
                    // text are still attempted.
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, OvalControlStyleFramePaint);

                    using (SKPaint ovShaderPaint = new SKPaint())
                    {
                        ovShaderPaint.Shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top), new SKPoint(rectBorder.Right, rectBorder.Top), new SKColor[] { fillclr1, fillclr2 }, new float[] { 0.0f, 1.0f }, SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, ovShaderPaint);
                    }
                }
                catch (Exception)
                {
                }
                try
                {
                    canvas.DrawCircle(lastpoint, CursorRadius, circlecursorStyle);
                }
                catch (Exception)
                {

                }
                //DRAW TEXT
                SKColor ColorText = new SKColor(255, 255, 255, 255);
                // Text sizes scale with maxradius. With maxradius 200 and the default divisors,
                // the value text is 25 units and the label 20.
                float xtextfactor = maxradius / TextScaleDivisor;
                float xlabelfactor = maxradius / LabelsScaleDivisor;
                SKPaint StylePaint = new SKPaint { Style = SKPaintStyle.Fill, Color = ColorText, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold), TextSize = xtextfactor, TextAlign = SKTextAlign.Center, IsVerticalText = false, TextScaleX = 1f, TextSkewX = 0f };
                SKPaint StyleLabelPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = ColorText, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold), TextSize = xlabelfactor, TextAlign = SKTextAlign.Center, IsVerticalText = false, TextScaleX = 1f, TextSkewX = 0f };

                string strvaluechnl = valuedimmer.ToString() + "%";
                // With maxradius 200, yText is 100. The value is drawn at about Center.Y + 114.3
                // and the label at Center.Y + 120 + CntrlHeight, both centred on Center.X.
                float yText= maxradius / 2;
                canvas.DrawText(strvaluechnl, Center.X, Center.Y + yText + yText / 7, StylePaint);
                canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y + yText + (yText / 5) + CntrlHeight, StyleLabelPaint);
            }

            /// <summary>
            /// Returns the level to restore on the first draw: BllWhiteValue divided by 10. It
            /// returns 0 when IsDriverOn is 0. It returns the pending DimmerValueBeforeSwitchOff
            /// when that value is set and the stored level is non-zero. It returns -1 on any
            /// exception. Example: BllWhiteValue 750 on a driver that is on, with nothing pending,
            /// gives 75.
            /// </summary>
            public virtual float GetValueDimmer()
            {
                try
                {
                    decimal LastWhiteValue = decimal.MinusOne;
                    LastWhiteValue = (decimal)(CurrentDriver.BllWhiteValue / 10);
                    if (CurrentDriver.IsDriverOn == 0)
                        LastWhiteValue = 0;
                    else
                    if (LastWhiteValue != 0 && CurrentDriver.DimmerValueBeforeSwitchOff!=-1)
                    {
                        // Consumes the pending value: resetting it to -1 means only the first call
                        // after it was set restores it.
                        LastWhiteValue = (decimal)CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                    return (float)LastWhiteValue;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }

            /// <summary>
            /// A linear mapping of X only; Y is ignored. The result is not clamped here, so points
            /// left of the track give negative values and points right of it give values above 100.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    float lvalue = (LastWLocation.X - rectBorder.Left) * kintensity;
                    return lvalue;
                }
                catch (Exception ex)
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

            public virtual bool isChanged { get; set; }

            /// <summary>
            /// Interface entry point for touches. It forwards to the virtual ManageEvents so that
            /// subclasses can replace the handling.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                this.ManageEvents(args, ref location);                
            }

            /// <summary>
            /// Pressed inside rectExternal re-enables the slider and records a tap. Moved is
            /// followed only while a tap or drag on this slider is active. Released raises the
            /// change event only if the slider was in use, then clears both states so that later
            /// moves are ignored.
            /// </summary>
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        if (this.rectExternal.Contains(location))
                        {
                            this.IsValidW = true;
                            this.SetWLocation(location, false);
                        }                        
                        break;
                    case TouchActionType.Moved:
                        if (this.cntrlDragging == CurrentControlManagement.White || this.cntrTapped == CurrentControlManagement.White)
                        {
                            this.SetWLocation(location, true);
                        }                        
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        if (this.cntrlDragging != CurrentControlManagement.Nothing || this.cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }
                        this.cntrlDragging = CurrentControlManagement.Nothing;
                        this.cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }                
            }

        }

        private partial class WWControl : BaseControl
        {
            /// <summary>
            /// Paints the ring outlines, the divider lines at the gaps, both channel arcs, and the
            /// two percentages with their labels. The channel helpers run before the text, so the
            /// text shows the values they have just stored on the drivers.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                try
                {
                    //anello in esterno
                    SKPaint paint1 = new SKPaint { Style = SKPaintStyle.Stroke, Color = arccolor, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, StrokeWidth = 2, StrokeMiter = 0, StrokeJoin = SKStrokeJoin.Round, StrokeCap = SKStrokeCap.Butt };

                    try
                    {

                        #region draw control external border

                        // Each outline is two 172-degree arcs, one starting at the top (-90) and
                        // one at the bottom (90) in Skia's clockwise-from-right angles, both
                        // shifted by wwangle. That draws 344 of 360 degrees and leaves two
                        // 8-degree gaps.
                        using (var path = new SKPath())
                        {
                            path.AddArc(rectBorder, -90 + wwangle, 172);
                            path.AddArc(rectBorder, 90 + wwangle, 172);
                            canvas.DrawPath(path, OvalBorderStyleFramePaint);
                        }

                        using (var path = new SKPath())
                        {
                            path.AddArc(rectExternalControl, -90 + wwangle, 172);
                            path.AddArc(rectExternalControl, 90 + wwangle, 172);
                            canvas.DrawPath(path, paint1);
                        }


                        using (var path = new SKPath())
                        {
                            path.AddArc(rectInternalControl, -90 + wwangle, 172);
                            path.AddArc(rectInternalControl, 90 + wwangle, 172);
                            canvas.DrawPath(path, paint1);
                        }

                        #endregion

                        #region draw external center divider
                        // The horizontal offset of the divider ends uses the sine of wwangle and
                        // the vertical offset the cosine. With wwangle 0, the X offsets are zero,
                        // so the four lines fall on two vertical segments at the top and bottom of
                        // the ring, each running from the outer ellipse to the inner one.
                        float RadiusExt = rectExternalControl.Height / 2;
                        float RadiusInt = rectInternalControl.Height / 2;

                        float RadiusExt_X = (float)(RadiusExt * Math.Cos(wwangle * Math.PI / 180));
                        float RadiusExt_Y = (float)(RadiusExt * Math.Sin(wwangle * Math.PI / 180));

                        float RadiusInt_X = (float)(RadiusInt * Math.Cos(wwangle * Math.PI / 180));
                        float RadiusInt_Y = (float)(RadiusInt * Math.Sin(wwangle * Math.PI / 180));

                        float X3 = Center.X - RadiusExt_Y;
                        float X4 = Center.X + RadiusExt_Y;
                        float Y3 = Center.Y - RadiusExt_X;
                        float Y4 = Center.Y + RadiusExt_X;

                        float X3m = Center.X - RadiusInt_Y;
                        float X4m = Center.X + RadiusInt_Y;
                        float Y3m = Center.Y - RadiusInt_X;
                        float Y4m = Center.Y + RadiusInt_X;


                        canvas.DrawLine(X3, Y3, X3m, Y3m, paint1);
                        canvas.DrawLine(X3, Y4, X3m, Y4m, paint1);
                        canvas.DrawLine(X4, Y3, X4m, Y3m, paint1);
                        canvas.DrawLine(X4, Y4, X4m, Y4m, paint1);
                        #endregion
                    }
                    catch (Exception ex)
                    {

                    }
                    //Arc painter
                    SKPaint arcPainter = new SKPaint { Style = SKPaintStyle.Stroke, Color = arccolor, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, StrokeWidth = strokeangleWidth, StrokeMiter = strokeangleWidth, StrokeJoin = SKStrokeJoin.Miter, StrokeCap = SKStrokeCap.Butt };
                    //draw wwDirect control
                    DrawwDirectControl(canvas, arcPainter);
                    //draw wwInDirect control
                    DrawwInDirectControl(canvas, arcPainter);

                    SKColor ColorText = new SKColor(255, 255, 255, 255);
                    float xtextfactor = maxradius / 8;
                    float xlabelfactor =  maxradius / 10;
                    SKPaint StylePaint = new SKPaint { Style = SKPaintStyle.Fill, Color = ColorText, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold), TextSize = xtextfactor, TextAlign = SKTextAlign.Center, IsVerticalText = false, TextScaleX = 1f, TextSkewX = 0f };
                    SKPaint StyleLabelPaint = new SKPaint { Style = SKPaintStyle.Fill, Color = ColorText, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Normal), TextSize = xlabelfactor, TextAlign = SKTextAlign.Center, IsVerticalText = false, TextScaleX = 1f, TextSkewX = 0f };

                    // The direct value and label sit a quarter of the inner width left of Center,
                    // and the indirect pair the same distance to the right. Values are drawn a
                    // sixth of the inner height above Center, labels a sixth below.
                    string strvaluechnl = CurrentDriver.lastvaluewwDirect.ToString() + "%";
                    canvas.DrawText(strvaluechnl, Center.X - rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height/6, StylePaint);
                    canvas.DrawText(AppResources.txtDirect, Center.X - rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, StyleLabelPaint);


                    string strvaluechnlwwIn = CurrentDriverIndirect.lastvalueInDirect.ToString() + "%";
                    canvas.DrawText(strvaluechnlwwIn, Center.X + rectInternalControl.Width / 4, Center.Y - rectInternalControl.Height / 6, StylePaint);
                    canvas.DrawText(AppResources.txtIndirect, Center.X + rectInternalControl.Width / 4, Center.Y + rectInternalControl.Height / 6, StyleLabelPaint);
                }
                catch (Exception ex)
                {
                    
                }
            }

            public override void DrawOutlineControl(SKCanvas canvas)
            {
            }
            /// <summary>
            /// Left-half arc for the direct channel. kwwangle is degrees per percent: the usable
            /// span is 180 minus twice wwangle, so wwangle 10 gives 160 degrees, or 1.6 degrees per
            /// percent. On the first call the stored level becomes an angle. On later calls the
            /// stored touch point becomes an angle through getAngleFromPoint and getDegreeToRadian,
            /// and that angle becomes a percentage.
            /// </summary>
            void DrawwDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float xvaluealign = 0;

                float angle = 80;
                bool ischangedCursor = false;
                double altangle = -getAngleFromPoint(LastwwDirectLocation);
                float kwwangle = (180 - (wwangle * 2)) / 100f;
                bool checkangle = true;
                // Restores the driver's level once. A result of -1 from GetValueDimmerDirect
                // leaves valuedimmerDirect unchanged.
                if(loaddimmerDirect)
                {
                    float loadvalueDimmerDirect = GetValueDimmerDirect();
                    if (loadvalueDimmerDirect > -1)
                        valuedimmerDirect = loadvalueDimmerDirect;
                    loaddimmerDirect = false;
                }
                // First-call mapping from level to angle, with wwangle 10: level 75 gives -10 -
                // 120 + 270 = 140, level 25 gives -10 - 40 - 90 = -140, and level 0 gives -90. The
                // branches below map these angles back to 75, 25 and 0.
                if (!wwdirectinitialized)
                {
                    LastwwDirectLocation = getRelativePoint(CurrentDriver.LastpointTapped1);
                    if (valuedimmerDirect == 0)
                    {
                        angle = -90;
                    }
                    else
                    if (valuedimmerDirect >= 50)
                        angle = -wwangle - (valuedimmerDirect * kwwangle) + 270;
                    else if (valuedimmerDirect > 0)
                        angle = -wwangle - (valuedimmerDirect * kwwangle) - 90;

                    altangle = (float)getRadianToDegree(angle);
                    wwdirectinitialized = true;
                    checkangle = false;
                    ischangedCursor = true;
                }


                if (checkangle)
                    angle = (float)getDegreeToRadian(altangle);

                #region deterimine wwangle value
                //calcolo effettivo valore
                if (angle > -90 - wwangle && angle < 90 + wwangle)//true dimmer lvl=0
                {
                    xvaluealign = 0;
                }
                else
                if (angle < -90 + wwangle)//prime letture dopo lo 0
                {
                    xvaluealign = (float)Math.Round(Math.Abs((angle + 90 + wwangle) / kwwangle), 0, MidpointRounding.AwayFromZero);
                }
                else//dopo letture dopo il 50%
                {
                    xvaluealign = (float)Math.Round((50 + (180 - angle) / kwwangle), 0, MidpointRounding.AwayFromZero);
                }
                #endregion

                #region managing lower limit dimmer
                bool IsLowerDimmerexcluded = true;
                // Applies only during a drag. If the level was under 10 and the finger swings into
                // (-90 - wwangle, 0), the level is pinned to 0. If it was over 90 and the finger
                // swings into (0, 90 + wwangle), it is pinned to 100. Either case clears
                // IsValidDirect, so SetwwDirectLocation ignores further moves until a new press,
                // and the cursor is put at the end position.
                if (cntrlDragging == CurrentControlManagement.wwDirect)
                {
                    if (CurrentDriver.lastvaluewwDirect < 10 && angle > -90 - wwangle && angle < 0) //blocca angle <-90°
                    {
                        IsLowerDimmerexcluded = false;
                        valuedimmerDirect = 0;
                        IsValidDirect = false;
                        ischangedCursor = true;
                        angle = -90f;
                        altangle = (float)getRadianToDegree(-90);
                    }
                    if (CurrentDriver.lastvaluewwDirect > 90 && angle < 90 + wwangle && angle > 0) //blocca angle<90°
                    {
                        IsLowerDimmerexcluded = false;
                        valuedimmerDirect = 100;
                        IsValidDirect = false;
                        ischangedCursor = true;
                        angle = 90 + wwangle;
                        altangle = (float)getRadianToDegree(angle);
                    }
                }
                #endregion
                if (IsLowerDimmerexcluded)
                    valuedimmerDirect = xvaluealign;//assegnazione valore al cursore

                #region limit value
                // Final clamp to the 0-100 range, covering both computed and pinned values.
                if (valuedimmerDirect > 100)
                    valuedimmerDirect = 100;
                if (valuedimmerDirect < 0)
                    valuedimmerDirect = 0;
                #endregion

                // Cursor point on a circle of radius maxradius around Center. altangle is passed
                // to Math.Cos and Math.Sin, which take radians. This point replaces the touch
                // point only when the angle was set in this call (first call or pinned); otherwise
                // the raw touch point is kept.
                float X2 = (float)(maxradius * Math.Cos(altangle));
                float Y2 = (float)(maxradius * Math.Sin(altangle));

                if (ischangedCursor)
                    LastwwDirectLocation = new SKPoint(Center.X + X2, Center.Y + Y2);

                // Stores the rounded level, which the text shows. It writes the cursor point back
                // through getCenterPoint to LastpointTapped1, the field the first call reads
                // through getRelativePoint.
                CurrentDriver.lastvaluewwDirect = (float)Math.Round(valuedimmerDirect, 0, MidpointRounding.AwayFromZero);
                CurrentDriver.LastpointTapped1 = getCenterPoint(LastwwDirectLocation);

                #region draw wwDirect arc
                try
                {
                    using (var path = new SKPath())
                    {
                        // Starts at 270 - wwangle, just left of the top, and sweeps
                        // counterclockwise by level times kwwangle. At 100% with wwangle 10 it
                        // runs from 260 through 180 to 100, covering the left side.
                        path.AddArc(rectArc, 270 - wwangle, -valuedimmerDirect * kwwangle);
                        canvas.DrawPath(path, arcPaint);
                    }
                }
                catch (Exception ex)
                {

                }
                #endregion
            }

            /// <summary>
            /// Right-half arc for the indirect channel on CurrentDriverIndirect. It uses the same
            /// degrees-per-percent factor as the direct arc, but its own angle mapping, its own
            /// limits and its own first-call restore.
            /// </summary>
            void DrawwInDirectControl(SKCanvas canvas, SKPaint arcPaint)
            {
                float xvaluealign = 0;

                float angle = 80;
                bool ischangedCursor = false;
                double altangle = -getAngleFromPoint(LastwwInDirectLocation);
                float kwwangle = (180 - (wwangle * 2)) / 100f;
                bool checkangle = true;
                if (loaddimmerIndirect)
                {
                    float loadvalueDimmerDirect = GetValueDimmerInDirect();
                    if (loadvalueDimmerDirect > -1)
                        valueDimmerIndirect = loadvalueDimmerDirect;
                    loaddimmerIndirect = false;
                }

                // Level to angle, with wwangle 10: 0 gives -80, 50 gives 10 + 80 - 90 = 0, 75
                // gives 40, and 100 gives 80.
                if (!wwindirectinitialized)
                {
                    LastwwInDirectLocation = getRelativePoint(CurrentDriverIndirect.LastpointTapped1);
                    if (valueDimmerIndirect == 0)
                    {
                        angle = -90 + wwangle;
                    }
                    else
                    {
                        angle = wwangle + (valueDimmerIndirect * kwwangle) - 90;
                    }
                    altangle = (float)getRadianToDegree(angle);
                    wwindirectinitialized = true;
                    checkangle = false;
                    ischangedCursor = true;
                }


                if (checkangle)
                    angle = (float)getDegreeToRadian(altangle);

                #region deterimine value
                //calcolo effettivo valore
                if (angle > -90 - wwangle && angle < -90 + wwangle)//true dimmer lvl=0
                {
                    xvaluealign = 0;
                }
                else
                if (angle > 0)//prime letture dopo lo 0
                {
                    xvaluealign = (float)Math.Round(Math.Abs((angle / kwwangle) + 50), 0, MidpointRounding.AwayFromZero);
                }
                else//dopo letture dopo il 50%
                {
                    xvaluealign = (float)Math.Round(((50 - Math.Abs((angle / kwwangle)))));
                }
                #endregion

                #region managing lower limit dimmer
                bool IsLowerDimmerexcluded = true;
                // Applies only during a drag. Under 10 with the angle in (-180, -90 + wwangle),
                // the level is pinned to 0. Over 90 with the angle in (90 - wwangle, 180), it is
                // pinned to 100. Both cases clear IsValidIndirect and IsValidDirect, so neither
                // half accepts moves until a new press.
                if (cntrlDragging == CurrentControlManagement.wwIndirect)
                {
                    if (CurrentDriverIndirect.lastvalueInDirect < 10 && angle < -90 + wwangle && angle > -180) //blocca angle <-90°
                    {
                        IsLowerDimmerexcluded = false;
                        valueDimmerIndirect = 0;
                        IsValidIndirect = false;
                        IsValidDirect = false;
                        ischangedCursor = true;
                        angle = -90f;
                        altangle = (float)getRadianToDegree(-90);
                    }
                    if (CurrentDriverIndirect.lastvalueInDirect > 90 && angle > 90 - wwangle && angle < 180) //blocca angle<90°
                    {
                        IsLowerDimmerexcluded = false;
                        valueDimmerIndirect = 100;
                        IsValidDirect = false;
                        IsValidIndirect = false;
                        ischangedCursor = true;
                        angle = 90 + wwangle;
                        altangle = (float)getRadianToDegree(angle);
                    }
                }
                #endregion
                if (IsLowerDimmerexcluded)
                    valueDimmerIndirect = xvaluealign;

                #region limit value
                if (valueDimmerIndirect > 100)
                    valueDimmerIndirect = 100;
                if (valueDimmerIndirect < 0)
                    valueDimmerIndirect = 0;
                #endregion

                // Same cursor rebuild as for the direct arc; it replaces the touch point only when
                // the angle was set in this call.
                float X2 = (float)(maxradius * Math.Cos(altangle));
                float Y2 = (float)(maxradius * Math.Sin(altangle));

                if (ischangedCursor)
                    LastwwInDirectLocation = new SKPoint(Center.X + X2, Center.Y + Y2);

                // Stores the rounded indirect level and the cursor point on the indirect driver;
                // the first call reads that point back.
                CurrentDriverIndirect.lastvalueInDirect = (float)Math.Round(valueDimmerIndirect, 0, MidpointRounding.AwayFromZero);
                CurrentDriverIndirect.LastpointTapped1 = getCenterPoint(LastwwInDirectLocation);

                #region draw wwInDirect arc
                try
                {
                    using (var path = new SKPath())
                    {
                        // Starts at -90 + wwangle, just right of the top, and sweeps clockwise. At
                        // 100% with wwangle 10 it spans -80 to 80, covering the right side.
                        path.AddArc(rectArc, -90 + wwangle, valueDimmerIndirect * kwwangle);
                        canvas.DrawPath(path, arcPaint);
                    }
                }
                catch (Exception ex)
                {

                }
                #endregion
            }

            /// <summary>
            /// Press and move are handled only where ElipseExtBorder.IsInEllipse is true and
            /// ElipseIntControl.IsInEllipse is false. A press picks the channel by which side of
            /// Center.X it lands on (right is indirect, left is direct) and disables the other
            /// half, so one press drives one channel.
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
                                SetwwIndirectLocation(location, false); //...setta la posizione
                            }
                            else
                            {
                                IsValidDirect = true;
                                IsValidIndirect = false;
                                SetwwDirectLocation(location, false); //...setta la posizione
                            }
                        }
                        break;
                    case TouchActionType.Moved:
                        if (ElipseExtBorder.IsInEllipse(location) && !ElipseIntControl.IsInEllipse(location))
                        {
                            // Moving onto the other half inside the band Center.Y / 4 < Y < 7/4 of
                            // Center.Y disables the active channel before the set call, so that
                            // move is ignored. With Center.Y 240 the band runs from 60 to 420. The
                            // non-short-circuit | evaluates both comparisons and gives the same
                            // result as ||.
                            if (cntrlDragging == CurrentControlManagement.wwIndirect | cntrTapped == CurrentControlManagement.wwIndirect)
                            {
                                if (location.X < Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + (3 * Center.Y / 4))
                                {
                                    IsValidIndirect = false;
                                }

                                SetwwIndirectLocation(location, true); //...setta la posizione
                            }
                            if (cntrlDragging == CurrentControlManagement.wwDirect | cntrTapped == CurrentControlManagement.wwDirect)
                            {
                                if (location.X > Center.X && location.Y > Center.Y / 4 && location.Y < Center.Y + (3 * Center.Y / 4))
                                {
                                    IsValidDirect = false;
                                }
                                SetwwDirectLocation(location, true); //...setta la posizione
                            }
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        // Both states are cleared after the event, so a new press is needed before
                        // Moved affects either channel again.
                        if (this.cntrlDragging != CurrentControlManagement.Nothing || this.cntrTapped != CurrentControlManagement.Nothing) //richiama l'evento solo se l'utente deve aver interagito con i cursori
                        {
                            OnLocationChanged(this, null);
                        }
                        this.cntrlDragging = CurrentControlManagement.Nothing;
                        this.cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }
            
            /// <summary>
            /// Same pattern as SetWLocation, for the right half. It also sets ischangedIndirect,
            /// which the isChanged override reports. Because cntrlDragging and cntrTapped are
            /// shared, selecting one channel clears the other's state.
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
            /// Left-half counterpart of SetwwIndirectLocation; it sets ischangedDirect and the
            /// wwDirect states.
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
            /// Level to restore for the direct arc: BllWhiteValue / 10 when WhiteValue is above -1.
            /// Otherwise, or on an exception, it returns -1, which tells DrawwDirectControl to keep
            /// its current value.
            /// </summary>
            public float GetValueDimmerDirect()
            {
                try
                {
                    if (CurrentDriver.WhiteValue > -1)
                        return CurrentDriver.BllWhiteValue / 10;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }

            /// <summary>
            /// Same rule applied to CurrentDriverIndirect for the indirect arc.
            /// </summary>
            public float GetValueDimmerInDirect()
            {
                try
                {
                    if (CurrentDriverIndirect.WhiteValue > -1)
                        return CurrentDriverIndirect.BllWhiteValue / 10;
                }
                catch (Exception ex)
                {
                }
                return -1;
            }


            /// <summary>
            /// Reports a change when either channel flag or the base flag is set. Setting true
            /// touches only the base flag. Setting false clears the base flag only when neither
            /// channel flag is set and never clears the channel flags, so the getter stays true
            /// while either one is set.
            /// </summary>
            public override bool isChanged
            {
                get
                {
                    if (this.ischangedDirect || this.ischangedIndirect || base.isChanged)
                        return true;
                    return false;
                }
                set
                {
                    if (value == true)
                        base.isChanged = true;
                    else
                    {
                        if (!ischangedDirect && !ischangedIndirect)
                            base.isChanged = false;
                    }
                }
            }
        }

        private partial class RGBWSlideControl : BaseControl
        {
            private EllipseDrawingFigure ElipseRGB;
            /// <summary>
            /// Set at the end of the constructor to CircleDistance divided by RGBSelectorDivisor,
            /// for example 5 when CircleDistance is 20.
            /// </summary>
            float deviationSelector;

            public bool rgbInitialized = false;

            private SKRect rectRGBControl;

            private SKPaint OvalControlRGBFramePaint;

            private SKBitmap bmpRGBPallette;
            private float bmpOffsetX;
            private float bmpOffsetY;

            private SKPoint LastRGBLocationOffset;
            private SKPoint LastRGBlocationNONoffset;

            public SKRect rectExternal;


            float CntrlHeight;

            public override ControlDriver controltype
            {
                get
                {
                    return ControlDriver.RGB;
                }
            }

            /// <summary>
            /// Divisor applied to CircleDistance, both for the inset of the RGB rectangle and for
            /// deviationSelector.
            /// </summary>
            int RGBSelectorDivisor = 4;
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 255);

            public SKColor currentcolor = new SKColor(255, 255, 255);
            float strokeWith = 2;
            public float CursorRadius = 10;

            int percincreaseareaandcursor = 100;

            SKColor borderclr = new SKColor(255, 255, 255, 255);
            SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            SKColor fillclr2 = new SKColor(255, 255, 255, 255);

            SKSize szradiusrounded = new SKSize(10, 10);
            private float kintensity;
            private float kinverse;
            public float XPosTapped;
            /// <summary>
            /// Builds the frame paint and the RGB rectangle and ellipse, keeps the slider height,
            /// then runs InitRGBBitmap and InitBorder. rgbInitialized ends up false.
            /// </summary>
            public RGBWSlideControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, float slideheight, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv)
                : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
            {
                try
                {
                    OvalControlRGBFramePaint = new SKPaint { Style = SKPaintStyle.Stroke, Color = OvalControlRGBStyleFrameColor, BlendMode = SKBlendMode.SrcOver, IsAntialias = true, StrokeWidth = 1, StrokeMiter = 2.002079f, StrokeJoin = SKStrokeJoin.Miter, StrokeCap = SKStrokeCap.Butt };

                    // Division binds before subtraction. With maxradius 200 and CircleDistance 20,
                    // factor is 195, so the rectangle runs from (Center.X - 175, Center.Y - 195)
                    // to (Center.X + 175, Center.Y + 155). Its bottom is raised by twice
                    // CircleDistance, so it is not vertically centred on Center.
                    float factor = maxradius - CircleDistance / RGBSelectorDivisor;

                    float RGBRect1 = (float)(Center.X - factor + CircleDistance);
                    float RGBRect2 = (float)(Center.Y - factor);
                    float RGBRect3 = (float)(Center.X + factor - CircleDistance);
                    float RGBRect4 = (float)(Center.Y + factor - (CircleDistance * 2));

                    rectRGBControl = new SKRect(RGBRect1, RGBRect2, RGBRect3, RGBRect4);

                    // Creates the figure when it is absent, then gives it the RGB rectangle as its
                    // bounds.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }
                    ElipseRGB.Rectangle = rectRGBControl;

                    CntrlHeight = slideheight;
                }
                catch (Exception ex)
                {

                }

                // These calls sit outside the try block, so they still run if the rectangle setup
                // throws.
                InitRGBBitmap();
                InitBorder();
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                rgbInitialized = false;
            }
        }

        #endregion
    }
}
