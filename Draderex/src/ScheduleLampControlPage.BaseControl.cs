/*
 * Binds the page's named XAML elements to fields and defines a circular dimmer control drawn with
 * SkiaSharp. BaseControl builds concentric square bounds from a center, a maximum radius and a
 * ring distance. It turns a touch inside the outer ring into a clockwise angle from the top, and
 * maps that angle to a 0–100 value kept both locally and on the driver details. Touch input flows
 * through ManageEvents to SetWLocation, which stores the point, invalidates the canvas and raises
 * LocationChanged; DrawControl later reads that stored point to compute and paint the arc, outline
 * and percentage. RGBControl derives from BaseControl and reports a different control type.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using TouchTracking;
using SkiaSharp;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        /// <summary>
        /// Loads the page's XAML and assigns each named element to its field by looking it up by
        /// name, so it must run before any of these fields is read.
        /// </summary>
        private void __InitComponentRuntime() {
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(ScheduleLampControlPage));
            grid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grid");
            rw0 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "rw0");
            rw1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "rw1");
            rw2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "rw2");
            rw3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "rw3");
            rw4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.RowDefinition>(this, "rw4");
            colLeft = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ColumnDefinition>(this, "colLeft");
            colCenter = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ColumnDefinition>(this, "colCenter");
            colRight = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ColumnDefinition>(this, "colRight");
            btnBack = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnBack");
            BoxLeft = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxLeft");
            imgLamp = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "imgLamp");
            lblLampNameLandPhone = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblLampNameLandPhone");
            lblLampName = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblLampName");
            btnRefresh = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnRefresh");
            btnSwitch = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnSwitch");
            BoxRight = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxRight");
            canvasView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::SkiaSharp.Views.Forms.SKCanvasView>(this, "canvasView");
            WaitIndicator = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ActivityIndicator>(this, "WaitIndicator");
            lblMsgError = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblMsgError");
            SceneGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "SceneGrid");
            btnScene_1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnScene_1");
            lblScene_1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblScene_1");
            BoxScene_1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxScene_1");
            btnScene_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnScene_2");
            lblScene_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblScene_2");
            BoxScene_2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxScene_2");
            btnScene_3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnScene_3");
            lblScene_3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblScene_3");
            BoxScene_3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxScene_3");
            btnScene_4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnScene_4");
            lblScene_4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblScene_4");
            BoxScene_4 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxScene_4");
            btnScene_5 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Image>(this, "btnScene_5");
            lblScene_5 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lblScene_5");
            BoxScene_5 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.BoxView>(this, "BoxScene_5");
            FooterGrid = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "FooterGrid");
            FooterGridColumn1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ColumnDefinition>(this, "FooterGridColumn1");
            FooterGridColumn2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ColumnDefinition>(this, "FooterGridColumn2");
            btnConfirmScene = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "btnConfirmScene");
        }
    private partial class RGBControl : BaseControl
    {
        /// <summary>
        /// Only declared here, alongside the bitmap and offset fields below; the RGB drawing logic
        /// that uses them is not part of this class body.
        /// </summary>
        private EllipseDrawingFigure ElipseRGB;
        private float deviationSelector = 40;// distance between arc and image of the selector of RGB
        public bool rgbInitialized = false;
        SKRect rectRGBControl;
        private SKPaint OvalControlRGBFramePaint;
        /// <summary>
        /// Overrides the base value W so callers can tell an RGB control from a plain white dimmer.
        /// </summary>
        public override ControlDriver controltype
        {
            get { return ControlDriver.RGB; }
        }
        SKBitmap bmpRGBPallette;
        float bmpOffsetX;
        float bmpOffsetY;
        SKPoint LastRGBLocationOffset;
        SKPoint LastRGBlocationNONoffset;


     }
     /// <summary>
     /// Implements ICUstomControl by forwarding touch handling to ManageEvents and drawing to
     /// DrawControl. The interface's valuedimmer property reads and writes
     /// CurrentDriver.lastvaluedimmer, not the public valuedimmer field.
     /// </summary>
     private class BaseControl : ICUstomControl
     {
            /// <summary>
            /// Canvas coordinates of the control's center; every rectangle, angle and normalized
            /// point in this class is measured from it.
            /// </summary>
            public SKPoint Center;
            /// <summary>
            /// Set to true by OnLocationChanged, and only when a listener is attached; nothing in
            /// this class resets it.
            /// </summary>
            public virtual Boolean isChanged
            {
                get; set;
            }
            /// <summary>
            /// Set on every touch release; this class never clears it.
            /// </summary>
            public Boolean Isreleased
            {
                get; set;
            }
            public Int32 whitechannel
            {
                get; set;
            }
            public Guid Id
            {
                get; set;
            }
            public Boolean IsLampOn { get; set; }
            public Boolean IsChangeState { get; set; }
            /// <summary>
            /// Hit-test ellipse for the outer edge of the control; touches count only when inside
            /// it and outside ElipseNewBorder.
            /// </summary>
            public EllipseDrawingFigure ElipseExtBorder;

            public LampDriverDetails CurrentDriver { get; set; }

            /// <summary>
            /// Divisors applied to maxradius for the text sizes, e.g. maxradius 120 with divisors 2
            /// and 3 gives a 60-unit percentage and a 40-unit label.
            /// </summary>
            public int TextScaleDivisor { get; set;}
            public int LabelsScaleDivisor { get; set; }

            public EllipseDrawingFigure ElipseExtControl;
            public EllipseDrawingFigure ElipseIntControl;
            public EllipseDrawingFigure ElipseNewBorder;
            public SKColor arccolor;
            /// <summary>
            /// Alpha is 0, so the arc drawn with this color over the unreachable segment is
            /// invisible unless the color is changed.
            /// </summary>
            public SKColor maxareacolor = new SKColor(255, 255, 255, 0);
            /// <summary>
            /// While true, the next DrawControl seeds the angle from GetValueDimmer and then clears
            /// the flag, so the stored value is restored exactly once.
            /// </summary>
            public Boolean LoadDimmerOnStart = true;
            /// <summary>
            /// Width between the outer and inner control ovals; it also sets the border stroke
            /// width (divided by 6) and the inset of the inner borders.
            /// </summary>
            public float CircleDistance;
            /// <summary>
            /// Degrees of the circle left unused; the value range is spread over 360 - maxangle
            /// degrees.
            /// </summary>
            public float maxangle;
            public SKRect rectBorder;
            private SKColor OvalBorderStyleFillColor = new SKColor(255, 255, 255, 255) ;
            private SKPaint OvalBorderStyleFillPaint;
            private SKColor OvalBorderStyleFrameColor = new SKColor(255, 255, 255, 255);
            public SKPaint OvalBorderStyleFramePaint;
            public SKRect rectNewBorder;
            private SKColor OvalNewBorderStyleFillColor = new SKColor(255, 255, 255, 255);
            private SKPaint OvalNewBorderStyleFillPaint;
            private SKColor OvalNewBorderStyleFrameColor = new SKColor(255, 255, 255, 255);
            public SKPaint OvalNewBorderStyleFramePaint;
            public SKRect rectExternalControl;
            private SKColor OvalControlExtStyleFillColor = new SKColor(230, 230, 230, 0);
            private SKPaint OvalControlExtStyleFillPaint;
            private SKColor OvalControlExtStyleFrameColor = new SKColor(255, 255, 255, 0);
            private SKPaint OvalControlExtStyleFramePaint;
            public SKRect rectInternalControl;
            private SKColor OvalControlInternStyleFillColor = new SKColor(230, 230, 230, 0);
            private SKPaint OvalControlInternStyleFillPaint;
            private SKColor OvalControlInternStyleFrameColor = new SKColor(255, 255, 255, 0);
            private SKPaint OvalControlInternStyleFramePaint;
            /// <summary>
            /// Degrees clockwise from the top of the circle, kept between 0 and 360 - maxangle.
            /// </summary>
            public float angletapped;
            public float maxradius;
            public SKCanvasView canvasView;
            /// <summary>
            /// Percentage from 0 to 100 shown in the center and copied to
            /// CurrentDriver.lastvaluedimmer on each draw.
            /// </summary>
            public float valuedimmer;
            /// <summary>
            /// Last touch point in canvas coordinates; (0,0) is treated as no touch yet.
            /// </summary>
            public SKPoint LastWLocation;
            /// <summary>
            /// Cleared when a drag jumps across the end limits in DrawControl; SetWLocation ignores
            /// input until a new press inside the ring sets it back to true.
            /// </summary>
            public Boolean IsValidW =true;
            /// <summary>
            /// After SetWLocation at most one of this and cntrTapped is White; both go back to
            /// Nothing on release.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
            /// <summary>
            /// Bounds of the value arc's centerline, inset so a stroke of strokeangleWidth fills
            /// the band between the outer and inner control ovals.
            /// </summary>
            public SKRect rectArc;
            public Single strokeangleWidth;

            public event EventHandler LocationChanged;


        /// <summary>
        /// Stores the geometry and then builds the rectangles. Example with center (200,200),
        /// radiusMax 120 and distance 30: the border radius is 120, the external control radius is
        /// 105, the internal control radius is 90 and the new border radius is 75.
        /// </summary>
        public BaseControl(float radiusMax,
                                     SKPoint center,
                                     float Distancebetweencircle,
                                     SKCanvasView skview,
                                      float angleMax,
                                     SKColor colorarc,
                                      LampDriverDetails curdriver,
                                      int txtScaleDivisor = 2,
                                      int lblscaledivisor = 3)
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

            // Order matters: the border methods read CircleDistance and Center set above, and
            // InitArc reads the rectangles produced by InitExtRect and InitIntRect.
            InitBorder();
            InitNewBorder();
            InitExtRect();
            InitIntRect();
            InitArc();


            // No control is tapped or dragged until the first touch arrives.
            this.cntrlDragging = CurrentControlManagement.Nothing;
            this.cntrTapped = CurrentControlManagement.Nothing;

            TextScaleDivisor = txtScaleDivisor;
            LabelsScaleDivisor = lblscaledivisor;
        }

    

        /// <summary>
        /// Builds the outer border paints and the square of side 2 * maxradius around Center. The
        /// ellipse object is created only once and otherwise gets the new rectangle. Any exception
        /// is swallowed, leaving earlier values in place.
        /// </summary>
        public void InitBorder()
        {
            try
            {
                OvalBorderStyleFillPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = OvalBorderStyleFillColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true
                };
                // Stroke width scales with the ring distance, e.g. CircleDistance 30 gives 5.
                OvalBorderStyleFramePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = OvalBorderStyleFrameColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = CircleDistance / 6,
                    StrokeMiter = 1,
                    StrokeJoin = SKStrokeJoin.Bevel,
                    StrokeCap = SKStrokeCap.Butt
                };

                float left = (float)(Center.X - maxradius);
                float top = (float)(Center.Y - maxradius);
                float right = (float)(Center.X + maxradius);
                float bottom = (float)(Center.Y + maxradius);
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

        /// <summary>
        /// Builds the innermost border, inset by CircleDistance + 15 from the outer edge; this
        /// gives a non-empty rectangle only while maxradius exceeds that inset.
        /// </summary>
        public void InitNewBorder()
        {
            try
            {
                OvalNewBorderStyleFillPaint = new SKPaint
                {
                    Style = SKPaintStyle.Fill,
                    Color = OvalNewBorderStyleFillColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true
                };

                OvalNewBorderStyleFramePaint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = OvalNewBorderStyleFrameColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = CircleDistance / 6,
                    StrokeMiter = 1,
                    StrokeJoin = SKStrokeJoin.Bevel,
                    StrokeCap = SKStrokeCap.Butt
                };
                // With maxradius 120 and CircleDistance 30, the inset is 45 and the radius is 75;
                // touches inside this oval are ignored by ManageEvents.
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
            catch (Exception e)
            {
            }
        }


        /// <summary>
        /// Builds the external control oval, inset 15 from the border; its default fill and frame
        /// colors have alpha 0, so it only shows if those colors change.
        /// </summary>
        public void InitExtRect()
        {
            try
            {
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
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 2.0020790100097656f,
                    StrokeJoin = SKStrokeJoin.Bevel,
                    StrokeCap = SKStrokeCap.Butt
                };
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
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Builds the internal control oval, inset by CircleDistance from the border; the band
        /// between it and the external oval is where the value arc is painted.
        /// </summary>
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
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = 1,
                    StrokeMiter = 2.0020790100097656f,
                    StrokeJoin = SKStrokeJoin.Bevel,
                    StrokeCap = SKStrokeCap.Butt
                };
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
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Derives the arc stroke from the two control ovals. With radii 105 and 90,
        /// strokeangleWidth is 15 and rectArc is inset 7.5, giving a centerline radius of 97.5, so
        /// the stroke covers exactly radius 90 to 105.
        /// </summary>
        public void InitArc()
        {
            try
            {
                float linknernalcircle = rectExternalControl.Width / 2;
                float intertCircledistance = rectInternalControl.Width / 2;
                strokeangleWidth = linknernalcircle - intertCircledistance;
                float radiusarc = strokeangleWidth / 2;
                rectArc = new SKRect(rectExternalControl.Left + radiusarc,
                      rectExternalControl.Top + radiusarc,
                      rectExternalControl.Right - radiusarc,
                      rectExternalControl.Bottom - radiusarc);
            }
            catch (Exception e)
            {
            }
        }
         /// <summary>
         /// Records a touch unless IsValidW is false. It invalidates the canvas so DrawControl
         /// recomputes from the new point, marks the touch as a drag or a tap, and raises
         /// LocationChanged.
         /// </summary>
         public void SetWLocation(SKPoint location, Boolean isdragging)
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
            catch (Exception e)
            {
            }

        }

        /// <summary>
        /// Converts LastWLocation to an angle and a percentage, applies the end limits, saves the
        /// result on the driver, and paints the arcs, outline and text; the arc paints are rebuilt
        /// on every call.
        /// </summary>
        public virtual void DrawControl(SKCanvas canvas)
        {

            float angle = 90;
            // getAngleFromPoint returns radians counterclockwise from the right, so this gives
            // degrees in -180..180.
            angle = (float)(180 * getAngleFromPoint(LastWLocation) / Math.PI);
            bool IsValidTap = true;
            // A stored point of (0,0) means no touch yet, so angletapped keeps its previous value.
            if (LastWLocation.X == 0 && LastWLocation.Y == 0)
            {
                IsValidTap = false;
            }
            if (IsValidTap)
            {
                // Turns the counterclockwise angle into a clockwise angle from the top: 90 (top)
                // gives 0, 0 (right) gives 90, -90 (bottom) gives 180, and 135 (upper left) gives
                // 450 - 135 = 315.
                if (angle > 90 && angle < 180)
                {
                    angletapped = (int)Math.Round(450 - angle, MidpointRounding.AwayFromZero);
                }
                else
                {
                    angletapped = (int)Math.Round(90 - angle, MidpointRounding.AwayFromZero);
                }

                // Caps the angle at the usable sweep, e.g. maxangle 30 caps it at 330.
                if (angletapped > (360 - maxangle))
                {
                    angletapped = (360 - maxangle);
                }

            }

            if (LoadDimmerOnStart)
            {
                // A result of -1 means nothing to restore; otherwise a percentage is turned into
                // degrees, e.g. 50 with maxangle 30 gives 165.
                float newvaluedimmer = GetValueDimmer();
                if (newvaluedimmer > -1)
                {
                    angletapped = newvaluedimmer * (360 - maxangle) / 100;
                }
                LoadDimmerOnStart = false;
            }




            //il valore è sempre da 0 a 100
            float pconout = (float)Math.Round(100 * (angletapped) / (360 - maxangle), 0, MidpointRounding.AwayFromZero);
            // Example: 165 degrees out of 330 gives 50.
            Boolean isvalid = true;
            // During a drag, a jump from at most 2 to above 90, or from at least 98 to below 10,
            // means the finger crossed the gap at the top. The value is pinned to the end it came
            // from and further drags are blocked.
            if (cntrlDragging == CurrentControlManagement.White)
            {
                //start controll to value limit
                if (CurrentDriver.lastvaluedimmer <= 2 && pconout > 90)
                {
                    angletapped = 0;
                    isvalid = false;
                    valuedimmer = 0;
                    IsValidW = false;
                    // Stores a point straight above the center, which maps back to angle 0 on the
                    // next draw.
                    LastWLocation = new SKPoint(Center.X , Center.Y - maxradius);
                }
                if (CurrentDriver.lastvaluedimmer >= 98 && pconout < 10)
                {
                    angletapped = 360 - maxangle;
                    isvalid = false;
                    valuedimmer = 100;
                    IsValidW = false;
                    // One unit left of the top gives an atan2 angle just over 90, so 450 minus it
                    // rounds to 360 and is capped at 360 - maxangle, reproducing 100.
                    LastWLocation = new SKPoint(Center.X-1, Center.Y - maxradius);
                }
                //end controll to value limit
            }

            if (isvalid)
            {

                valuedimmer = pconout;
            }
            // The next draw's limit checks compare against this stored value.
            CurrentDriver.lastvaluedimmer = valuedimmer;
            // Saves the touch point normalized by maxradius relative to Center (see
            // getCenterPoint).
            CurrentDriver.LastpointTapped1 = getCenterPoint(LastWLocation);

            SKPaint OvalWArcStyleFillPaintTracking = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = arccolor,
                BlendMode = SKBlendMode.SrcOver,
                IsAntialias = true,
                StrokeWidth = strokeangleWidth,
                StrokeMiter = strokeangleWidth,
                StrokeJoin = SKStrokeJoin.Bevel,
                StrokeCap = SKStrokeCap.Butt
            };

            // Paints the unreachable segment from -90 - maxangle up to the top; in Skia, -90 is
            // the top and positive sweeps go clockwise.
            SKPaint OvalWArcStyleFillPaintNoVisible = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = maxareacolor,
                BlendMode = SKBlendMode.SrcOver,
                IsAntialias = true,
                StrokeWidth = strokeangleWidth,
                StrokeMiter = strokeangleWidth,
                StrokeJoin = SKStrokeJoin.Bevel,
                StrokeCap = SKStrokeCap.Butt
            };

            try
            {
                using (var path = new SKPath())
                {
                    path.AddArc(rectArc, -90-maxangle, maxangle);
                    canvas.DrawPath(path, OvalWArcStyleFillPaintNoVisible);
                }
            }
            catch (Exception e)
            {
            }

            try
            {
                using (var path = new SKPath())
                {
                    // Starts at the top and sweeps clockwise by angletapped, so the arc length
                    // tracks the value.
                    path.AddArc(rectArc, -90, angletapped);
                    canvas.DrawPath(path, OvalWArcStyleFillPaintTracking);

                    // The end marker is drawn only above 5 percent, with radius strokeangleWidth /
                    // 2 so it fills the band width; path.LastPoint is the arc's end.
                    if(valuedimmer > 5)
                    {
                    SKPaint OvalWArcStyleFillPaintPoint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = new SKColor(255, 255, 255, 255),
                        BlendMode = SKBlendMode.SrcOver,
                        IsAntialias = true,
                        StrokeWidth = 2,
                        StrokeMiter = 2,
                        StrokeJoin = SKStrokeJoin.Bevel,
                        StrokeCap = SKStrokeCap.Butt
                    };

                    canvas.DrawCircle(path.LastPoint.X, path.LastPoint.Y, strokeangleWidth / 2, OvalWArcStyleFillPaintPoint);
                    }
                }
            }
            catch (Exception e)
            {
            }

            SKColor txtcolor = new SKColor(255, 255, 255, 255);
            // Text sizes follow the control's size through the two divisors.
            float txtscale = (float)(maxradius / this.TextScaleDivisor);
            float txtlblscale = (float)(maxradius / this.LabelsScaleDivisor);
            SKPaint textPaint = new SKPaint
            {
                    Style = SKPaintStyle.Fill,
                    Color = txtcolor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = txtscale,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
            };

            SKPaint lblPaint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = txtcolor,
                BlendMode = SKBlendMode.SrcOver,
                IsAntialias = true,
                Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                TextSize = txtlblscale,
                TextAlign = SKTextAlign.Center,
                IsVerticalText = false,
                TextScaleX = 1,
                TextSkewX = 0,
            };
            // Outline ovals are painted after the arcs and so overlay them.
            DrawOutlineControl(canvas);

            // The percentage is drawn one text size below the center, and the intensity label one
            // label size above it.
            String strprocVal = valuedimmer.ToString() + "%";
            canvas.DrawText(strprocVal, Center.X, Center.Y + txtscale, textPaint);
            canvas.DrawText(AppResources.txtIntensity, Center.X, Center.Y - txtlblscale, lblPaint);

        }

        /// <summary>
        /// Gives the value to restore on first draw. BllWhiteValue is divided by 10 (500 gives 50),
        /// and a driver that is off yields 0. A nonzero value with a saved pre-switch-off value
        /// returns the saved one and resets it to -1, so only the first call restores it; any
        /// exception yields -1, which DrawControl treats as nothing to restore.
        /// </summary>
        public virtual float GetValueDimmer()
        {
            try
            {
                decimal retval = -1;

                //vedi valore negativo:significa che non ripristino niente...
                retval = CurrentDriver.BllWhiteValue / 10;
                if (CurrentDriver.IsDriverOn == 0)
                {
                    retval = 0;
                }
                else if (retval != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                {
                    retval = CurrentDriver.DimmerValueBeforeSwitchOff;
                    //questo valore devi preservarlo finche non confermi le scene/.. altrimenti qui perdi dati
                    CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                }
                return (float)retval;

            }
            catch (Exception e)
            {
            }
            return -1;
        }



        /// <summary>
        /// Draws the border frame, the external and internal ovals (fill then frame), and finally
        /// the innermost border frame.
        /// </summary>
        public virtual void DrawOutlineControl(SKCanvas canvas)
        {
            try
            {
                canvas.DrawOval(rectBorder, OvalBorderStyleFramePaint);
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
        /// Fires only when a listener is attached, and only then sets isChanged; listener
        /// exceptions are swallowed.
        /// </summary>
        protected virtual void OnLocationChanged(object sender, EventArgs e)
        {
            try
            {
                if (LocationChanged != null)
                {
                    isChanged  = true;
                    LocationChanged(this, null);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Computes the rotation angle relative to the rotation control given a certain location
        /// </summary>
        /// <param name="locationreference">The location that will be used to compute the angle</param>
        /// <returns></returns>
    public float getAngleFromPoint(SKPoint locationreference)
        {
            try
            {
                // The result is in radians from -π to π, 0 pointing right and positive
                // counterclockwise, because the canvas y axis grows downward; e.g. a point
                // straight above Center gives π/2.
                float x = locationreference.X - this.Center.X;
                float y = this.Center.Y - locationreference.Y;//the y axis of the canvas is in reverse order
                return (float)(Math.Atan2(y, x));
            }
            catch (Exception e)
            {
            return 0;
            }

        }

        public decimal getDegreeToRadian(double angle)
        {
            // Multiplies by 180/π, so π gives 180.
            return (decimal)(180 / Math.PI * angle);
        }
        public decimal getRadianToDegree(double angle)
        {
            // Multiplies by π/180, so 180 gives π.
            return (decimal)(angle * (Math.PI / 180.0));
        }

        //Return in a reference with 0,0 Top left for angles and for arguments
        public SKPoint getPointFromAngle(float angleRadian, float module)
        {
            // The result is an offset from the origin, not from Center, and (0,0) if the
            // computation throws.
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
        /// Handles three touch phases. Pressed inside the band between the outer border and the
        /// innermost border re-enables input and records a tap. Moved follows the finger only while
        /// a white tap or drag is active and the point stays in the band. Released raises
        /// LocationChanged once more if anything was active, then clears both states.
        /// </summary>
        public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
        {
            switch (args.Type)
            {
                case TouchActionType.Pressed:
                    if ((ElipseExtBorder.IsInEllipse(location)) && (!ElipseNewBorder.IsInEllipse(location)))
                    {
                        IsValidW = true;
                        SetWLocation(location, false);
                    }
                    break;
                case TouchActionType.Moved:
                    if ((cntrlDragging == CurrentControlManagement.White |
                        cntrTapped == CurrentControlManagement.White) &&
                        (ElipseExtBorder.IsInEllipse(location)) &&
                        (!ElipseNewBorder.IsInEllipse(location)))
                    {
                        SetWLocation(location, true);
                    }

                    break;
                case TouchActionType.Released:
                    // The event is raised before the states are cleared, so listeners still see
                    // which action just ended.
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

        public SKPoint getCenterPoint(SKPoint relativepoint)
        {
            // Example: Center (200,200), maxradius 120 and point (260,200) give (0.5, 0);
            // getRelativePoint reverses this.
            return new SKPoint((relativepoint.X - Center.X) / maxradius, (relativepoint.Y - Center.Y) / maxradius);
        }

        public SKPoint getRelativePoint(SKPoint pointfromCenter)
        {
            return new SKPoint(Center.X + pointfromCenter.X*maxradius, Center.Y + pointfromCenter.Y*maxradius);
        }

        void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
        {
            ManageEvents(args, ref location);
        }

        void ICUstomControl.Draw(SKCanvas canvas)
        {
            DrawControl(canvas);
        }

        /// <summary>
        /// Reads and writes the driver's stored value, so interface callers see what the last draw
        /// saved rather than the local field.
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


        /// <summary>
        /// Base controls report W; RGBControl overrides this with RGB.
        /// </summary>
        public virtual ControlDriver controltype
        {
            get { return ControlDriver.W; }
        }


    }
    }
}
