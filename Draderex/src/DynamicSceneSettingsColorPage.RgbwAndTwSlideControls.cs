/*
 * Draws and drives two touch-controlled sliders on a SkiaSharp canvas: the TW control, which
 * paints an intensity bar with a round cursor, and the RGBW control, which adds a colour-palette
 * disc above its own intensity bar. The touch handlers (SetWLocation, SetTWLocation, ManageEvents,
 * SetRgbOffsetsAndRadius) only store the touched point, record whether it is a drag or a tap,
 * request a repaint and raise LocationChanged. The draw methods then turn the stored points into a
 * rounded percent and a palette colour, write them onto the shared LampDriverDetails, and paint.
 * On the first draw, the cursor positions are seeded from the driver's stored channel values,
 * guarded by LoadDimmerOnStart and rgbInitialized. The geometry built in the constructors must
 * therefore exist before any draw or touch is handled.
 */
using System;
using System.Linq;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System.Reflection;
using TouchTracking;

namespace Draderex
{
    public partial class DynamicSceneSettingsColorPage : ContentPage
    {  
        private partial class TWSlideControl:ICUstomControl
        {

            /// <summary>
            /// The surface whose InvalidateSurface call schedules the repaint that turns a stored
            /// touch point into drawn output and driver values.
            /// </summary>
            public SKCanvasView canvasView;
            /// <summary>
            /// The Set*Location methods always assign this field and cntrTapped together, so after
            /// such a call at most one of them names a control and the other is Nothing.
            /// </summary>
            public CurrentControlManagement cntrlDragging;
            public CurrentControlManagement cntrTapped;
            public SKPoint Center;
            public SKRect rectBorder;
            public SKRect rectExternal;
            public SKRect rectTWBorder;
            public SKRect rectTWExternal;
            /// <summary>
            /// Horizontal inset applied to both ends of each bar, so a bar is 2 * (maxradius -
            /// CircleDistance) wide and centred on Center.X.
            /// </summary>
            private float CircleDistance;
            private float CntrlHeight;
            /// <summary>
            /// Last touched point on the intensity bar; DrawControl treats exactly (0,0) as no
            /// touch yet and then keeps the previous cursor position.
            /// </summary>
            public SKPoint LastWLocation;
            public float valuedimmer;
            /// <summary>
            /// Percent per canvas unit along the bar (100 / bar width), set in InitBorder; kinverse
            /// below is its reciprocal, giving canvas units per percent.
            /// </summary>
            private float kintensity;            
            private float kinverse;
            /// <summary>
            /// Canvas x of the intensity cursor; it survives between draws, so a draw with no valid
            /// touch repaints the cursor where it was.
            /// </summary>
            public float XPosWTapped;
            public float XPosTwTapped;
            public int TextScaleDivisor { get; set; }
            public int LabelsScaleDivisor { get; set; }

            //clrs
            SKColor borderclr = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// Alpha 0 here and 255 in fillclr2, so the bar gradient runs from see-through on the
            /// left to opaque white on the right.
            /// </summary>
            SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            SKColor fillclr2 = new SKColor(255, 255, 255, 255);
            SKColor cursorclr = new SKColor(255, 255, 255, 100);
            SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
            SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
            SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);
            /// <summary>
            /// One-shot flag: the first DrawControl reads the dimmer from the driver and clears
            /// this, so later draws follow touches only.
            /// </summary>
            public bool LoadDimmerOnStart = true;
            //graphical parameters
            float strokeWith=2;
            /// <summary>
            /// Default only; InitBorder replaces it with 110% of the bar height.
            /// </summary>
            public float CursorRadius = 10;
            public float maxradius;
            public bool IsValidW = true;
            /// <summary>
            /// Doubled to 200 in the Init methods: the touch area grows by 200 canvas units on each
            /// side and by 200% of the bar height above and below.
            /// </summary>
            int percincreaseareaandcursor = 100;
            SKSize szradiusrounded = new SKSize(10, 10);

            //TW
            bool IsValidTW = true;
            public float valueTw;
            public SKPoint LastTWLocation;
            public bool twInitialized;
            /// <summary>
            /// Field initializers run before this body, but Center, maxradius, CircleDistance and
            /// CntrlHeight must all be assigned before InitBorder and InitTWBorder, because both
            /// read them.
            /// </summary>
            public TWSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle,
                SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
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
                // Builds the intensity bar below Center first, then the TW bar above it; both
                // share the same horizontal extent.
                InitBorder();
                InitTWBorder();
                cntrlDragging = CurrentControlManagement.Nothing;
                cntrTapped = CurrentControlManagement.Nothing;
                TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;
            }

            /// <summary>
            /// Places the TW bar with its top maxradius/2 above Center and its height CntrlHeight,
            /// plus an enlarged touch rectangle around it. Any exception is swallowed, which leaves
            /// the previous rectangles in place.
            /// </summary>
            public void InitTWBorder()
            {
                try
                {
                   
                    rectTWBorder = new SKRect();
                    float x1 = (float)(Center.X-maxradius+CircleDistance);
                    float y1 = (float)(Center.Y - maxradius/2);
                    float x2 = (float)(Center.X + maxradius - CircleDistance);
                    float y2 = (float)(Center.Y - maxradius/2+ CntrlHeight);
                    rectTWBorder = new SKRect(x1, y1, x2, y2);
                    int percentage = percincreaseareaandcursor*2;
                    // With maxradius 150, CircleDistance 20, Center (200,300) and CntrlHeight 20,
                    // the bar is x 70..330 and y 225..245, and the touch area is x -130..530 and y
                    // 185..285.
                    rectTWExternal = new SKRect(x1 - percentage, y1 - (percentage * rectTWBorder.Height / 100), x2 + percentage, y2 + (percentage * rectTWBorder.Height / 100));
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Places the intensity bar with its top maxradius/2 below Center and derives the
            /// percent/canvas conversion factors, the cursor size and the corner radius from it.
            /// </summary>
            public void InitBorder()
            {
                try
                {

                    rectBorder = new SKRect();
                    float x1 = (float)(Center.X - maxradius + CircleDistance);
                    float y1 = (float)(Center.Y  +maxradius/2);
                    float x2 = (float)(Center.X + maxradius - CircleDistance);
                    float y2 = (float)(Center.Y +maxradius/2+ CntrlHeight);
                    rectBorder = new SKRect(x1, y1, x2, y2);
                    int percentage = percincreaseareaandcursor*2;
                    rectExternal = new SKRect(x1-percentage, y1- (percentage*rectBorder.Height/100), x2+percentage, y2+ (percentage * rectBorder.Height / 100));         
                    // A 260-wide bar gives kintensity of about 0.385 and kinverse of 2.6, so 50%
                    // sits 130 units from the left edge. A zero-width bar makes these float
                    // divisions infinite rather than throwing.
                    kintensity = 100 /rectBorder.Width;
                    kinverse = rectBorder.Width/ 100;
                    // Height 20 gives a cursor radius of 20 + 2 = 22, so the cursor stands out
                    // beyond the bar.
                    CursorRadius = rectBorder.Height+10*rectBorder.Height / 100;
                    // A corner radius of half the height turns the rounded rectangle into a pill
                    // with semicircular ends.
                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
                }
                catch (Exception ex)
                {

                }
            }


            /// <summary>
            /// Does nothing while IsValidW is false. Otherwise the point is stored and only used at
            /// the next draw, where it is converted to a percent.
            /// </summary>
            public void SetWLocation( SKPoint location, bool isdragging)
            {
                try
                {
                   
                    if (IsValidW)
                    {
                        LastWLocation = location;                
                        // Only requests a repaint; the dimmer value and the driver fields are
                        // updated when DrawControl runs, not here.
                        canvasView.InvalidateSurface();
                        if (isdragging)
                        {
                            cntrlDragging= CurrentControlManagement.White;
                            cntrTapped = CurrentControlManagement.Nothing;
                        }
                        else
                        {
                            cntrlDragging = CurrentControlManagement.Nothing;
                            cntrTapped = CurrentControlManagement.White;
                        }
                        // Listeners are notified before the repaint happens, so at that moment
                        // valuedimmer still holds the previous value.
                        this.OnLocationChanged(this,null);
                    }
                    
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Same pattern as SetWLocation for the TW bar: it stores the point, switches the state
            /// to Tw, repaints and notifies. It is ignored while IsValidTW is false.
            /// </summary>
            private void SetTWLocation(  SKPoint location, bool isdragging)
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
                catch (Exception ex)
                {

                }
            }
        
            /// <summary>
            /// Raises LocationChanged with null arguments. isChanged is set only when at least one
            /// handler is attached, so without subscribers the change is not recorded.
            /// </summary>
            protected virtual void OnLocationChanged(object sender, EventArgs e)
            {
                try
                {
                   
                    if (this.LocationChanged != null)
                    {
                        isChanged = true;
                        this.LocationChanged(this, null);
                    }
                   
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Converts the stored touch point, or the driver value on the first call, into the
            /// cursor x, publishes the rounded percent to the driver, and paints the bar, cursor
            /// and two text lines. The local valuedimmer shadows the field until the field is
            /// assigned below.
            /// </summary>
            public virtual void DrawControl(SKCanvas canvas)
            {

                //wcontrol           
                float valuedimmer = 0; 
                valuedimmer=GetIntensityfromcoordinate(LastWLocation);
                bool isvalid = true;
                // An exact (0,0) point means no touch has been recorded, so the cursor keeps its
                // last x instead of jumping to the canvas origin.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    isvalid = false;
                }
                if (isvalid)
                {
                    if (valuedimmer > 100)
                    {
                        valuedimmer = 100;
                    }
                    if (valuedimmer < 0)
                    {
                        valuedimmer = 0;
                    }
                    // rectTWBorder.Left equals rectBorder.Left, because both Init methods use
                    // Center.X - maxradius + CircleDistance, so this lands on the intensity bar.
                    // The clamp above keeps the cursor within the bar.
                    XPosWTapped = rectTWBorder.Left + (valuedimmer * kinverse);             
                }
                // This runs after the touch branch, so on the first draw the driver's value
                // overrides any stored touch point. A result of -1 leaves the cursor positions
                // unchanged.
                if (LoadDimmerOnStart)
                {
                    //get the current dimmer from the driver
                    float val = GetValueDimmer();
                    if (val > -1)
                    {
                        XPosWTapped = rectBorder.Left + (val * kinverse);
                        // Seeds the TW cursor from valueTw with the same scale factor; valueTw is
                        // expected to be a percent as well.
                        XPosTwTapped = rectTWBorder.Left + (valueTw * kinverse);
                    }
                    LoadDimmerOnStart = false;
                }
                // The cursor is vertically centred on the bar, and its x is read back as a
                // percent, so the value shown always matches where the cursor is drawn.
                var WCntrlPoint = new SKPoint(XPosWTapped, rectBorder.Top + rectBorder.Height / 2);
                var val1 = (float)Math.Round(GetIntensityfromcoordinate(WCntrlPoint), 0, MidpointRounding.AwayFromZero);
                // The stored dimmer follows the cursor shown, whether it was dragged, tapped or
                // loaded from the driver.
                this.valuedimmer = val1;
               
                // The rounded percent and the cursor point are written onto the shared driver
                // details on every draw, so they track the latest repaint.
                CurrentDriver.lastvaluedimmer = this.valuedimmer;
				CurrentDriver.LastpointTapped1 = WCntrlPoint;
                SKPaint paintcntrl = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    StrokeWidth = strokeWith
                };
                SKPaint OvalBorderStyleFramePaint = new SKPaint()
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
                    // The white outline is stroked first and the gradient is then filled over the
                    // same pill; failures in either step are swallowed so that the cursor and text
                    // still draw.
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, paintcntrl);
                    using (SKPaint paint2 = new SKPaint())
                    {
                        paint2.Shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top),
                        new SKPoint(rectBorder.Right, rectBorder.Top), new SKColor[] { fillclr1, fillclr2 }, new float[] { 0, 1 }, SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, paint2);
                    }
                }
                catch (Exception ex)
                {

                }

                try
                {
                    // The cursor is a filled white circle of CursorRadius at the current percent
                    // position, drawn after the bar so that it covers it.
                    canvas.DrawCircle(WCntrlPoint,CursorRadius, OvalBorderStyleFramePaint);
                }
                catch (Exception ex)
                {

                }

                SKColor clrTw = new SKColor(255,255,255,255);
                
                // Font sizes scale with the control: maxradius 150 with divisors 8 and 10 gives
                // 18.75 and 15.
                float fontsize = maxradius/TextScaleDivisor;
                float lblfontsize = maxradius / LabelsScaleDivisor;
                SKPaint Labelpaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = clrTw,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = fontsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                SKPaint Lblpaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = clrTw,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = lblfontsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                string fontTextW =val1.ToString()+'%';
                string lblText = AppResources.txtIntensity;
                // The value baseline sits two bar heights below the bar's bottom edge (Center.Y +
                // maxradius/2 + CntrlHeight).
                float YTextPosW = +Center.Y + maxradius / 2+CntrlHeight*3;
                canvas.DrawText(fontTextW, Center.X, YTextPosW, Labelpaint);
                // The caption from AppResources.txtIntensity goes one bar height plus 10 units
                // below the percent text, both centred on Center.X.
                canvas.DrawText(lblText, Center.X, YTextPosW + CntrlHeight+10, Lblpaint);
            }

        }

        private partial class RGBWSlideControl: DynamicSceneSettingsColorPage.BaseControl
        {
            /// <summary>
            /// Builds a circular palette area and the intensity bar beneath it. CntrlHeight must be
            /// assigned before InitBorder and rectRGBControl before InitRGBBitmap, because both
            /// read them.
            /// </summary>
            public RGBWSlideControl(float maxradius, SKPoint Center, float CircleDistance,
                SKCanvasView skview, float slideheight, float angleMax, SKColor arccolor,LampDriverDetails curdriver, int txtdiv, int lbldiv)
                : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor,curdriver,txtdiv,lbldiv)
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
                        StrokeMiter = 2.002079f,
                        StrokeJoin = SKStrokeJoin.Miter,
                        StrokeCap = SKStrokeCap.Butt
                    };
                    // With maxradius 150, CircleDistance 20 and Center (200,300), this gives i = 5
                    // and radius = 145, and the palette rectangle runs from (75,155) to (325,405).
                    // That is a 250 by 250 square, so the ellipse is a circle.
                    var i = (CircleDistance / RGBSelectorDivisor);
                    var radius = maxradius - i;
                    var xo = Center.X - (radius) + CircleDistance;
                    var yo = Center.Y - radius;
                    var x1 = Center.X + (radius) - CircleDistance;
                    var y1 = Center.Y + (radius) - CircleDistance * 2;
                    rectRGBControl = new SKRect(xo, yo, x1, y1);
                    // Reuses an existing ellipse figure if there is one; in either case its
                    // rectangle is set to the palette area, and touch hit tests use it.
                    if (ElipseRGB == null)
                    {
                        ElipseRGB = new EllipseDrawingFigure();
                    }
                    ElipseRGB.Rectangle = rectRGBControl;
                    // Assigned here and not before the try block, so an exception earlier in the
                    // block leaves CntrlHeight unset for InitBorder.
                    CntrlHeight = slideheight;
                }
                catch (Exception ex)
                {

                }
                // The bitmap scale factors need rectRGBControl, which is why this call comes after
                // the try block that builds the rectangle.
                InitRGBBitmap();
                InitBorder();
                // Half-size of the selector ring: CircleDistance 20 gives a 10 by 10 ring around
                // the chosen point.
                deviationSelector = CircleDistance / RGBSelectorDivisor;
                // Forces the first DrawRGBSelector to place the selector from the driver's stored
                // colour.
                rgbInitialized = false;
            }

            /// <summary>
            /// Instance field initializers run before the base and body constructors, so the
            /// constructor already sees 4 here.
            /// </summary>
            private int RGBSelectorDivisor = 4;
            SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 255);
            /// <summary>
            /// The colour under the selector, refreshed from the palette pixel after each draw and
            /// from the driver channels in GetValueDimmer.
            /// </summary>
            public SKColor currentcolor = new SKColor(255, 255, 255);

            //graphical parameters
            float strokeWith=2;
            public float CursorRadius = 10;
            
            int percincreaseareaandcursor = 100;



            SKColor borderclr = new SKColor(255, 255, 255, 255);
            SKColor fillclr1 = new SKColor(10, 10, 10, 0);
            SKColor fillclr2 = new SKColor(255, 255, 255, 255);
            SKSize szradiusrounded = new SKSize(10, 10);

            /// <summary>
            /// Decodes the palette image embedded in the assembly and computes bitmap pixels per
            /// canvas unit on each axis. On any failure the bitmap and the factors are left as they
            /// were.
            /// </summary>
            void InitRGBBitmap()
            {
                //load the bitmap from the app package into a stream
                try
                {
                    string bitmapResourceID = "Draderex.Media.Pallette.png";
                    Assembly assembly = typeof(DynamicSceneSettingsColorPage.RGBWSlideControl).GetTypeInfo().Assembly;
                    using (System.IO.Stream stream = assembly.GetManifestResourceStream(bitmapResourceID))
                    {


                        using (var managedStream = new SKManagedStream(stream))
                        {
                            bmpRGBPallette = SKBitmap.Decode(managedStream);
                        }

                    }

                    // A 500-pixel-wide bitmap in a 250-wide rectangle gives 2, so canvas offset 10
                    // maps to pixel 20.
                    bmpOffsetX = (float)(bmpRGBPallette.Width) / rectRGBControl.Width;
                    bmpOffsetY = (float)(bmpRGBPallette.Height) / rectRGBControl.Height;
                }
                catch (Exception ex)
                {

                }
            }
            
            /// <summary>
            /// Same layout as the TW version, except that the bar's top sits at Center.Y +
            /// maxradius - CircleDistance, below the palette circle.
            /// </summary>
            public void InitBorder()
            {
                try
                {

                    rectBorder = new SKRect();
                    float x1 = (float)(Center.X - maxradius + CircleDistance);
                    // With Center (200,300), maxradius 150 and CircleDistance 20, the bar top is
                    // at y = 430, 25 units below the palette bottom at 405.
                    float y1 = (float)(Center.Y + maxradius - CircleDistance);
                    float x2 = (float)(Center.X + maxradius - CircleDistance);
                    float y2 = (float)(Center.Y + maxradius - CircleDistance + CntrlHeight);
                    rectBorder = new SKRect(x1, y1, x2, y2);
                    int percentage = percincreaseareaandcursor*2;
                    rectExternal = new SKRect(x1 - percentage, y1 - (percentage * rectBorder.Height / 100), x2 + percentage, y2 + (percentage * rectBorder.Height / 100));
                    kintensity = 100 / rectBorder.Width;
                    kinverse = rectBorder.Width/ 100;
                    CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;
                    szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Paint order matters: frame, then the base frame paint, then the palette bitmap
            /// stretched over the rectangle, then the selector and bar on top.
            /// </summary>
            public override void DrawControl(SKCanvas canvas)
            {
                canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
                canvas.DrawOval(rectRGBControl, OvalBorderStyleFramePaint);
                // The bitmap is scaled into rectRGBControl, which is why touch points are
                // converted with bmpOffsetX and bmpOffsetY to find pixels.
                canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);                
                DrawRGBSelector(canvas);
                DrawWSlideControl(canvas);
                // A zero on either axis skips the colour read, so a point on the bitmap's first
                // row or column keeps the previous colour. The read comes after drawing, so it
                // reflects the point used for this frame.
                if (this.LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
                {
                    currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
                }
            }
            /// <summary>
            /// Draws the translucent selector ring at the current palette point. On the first call
            /// it first places that point from the driver's RGB values and derives the white
            /// channel from it.
            /// </summary>
            private void DrawRGBSelector(SKCanvas canvas)
            {

                SKColor OvalControlSelectorRGBStyleFrameColor = new SKColor(255, 255, 255, 200);
                SKPaint OvalControlSelectorRGBFramePaint2 = new SKPaint()
                {
                    Style = SKPaintStyle.StrokeAndFill,
                    Color = OvalControlSelectorRGBStyleFrameColor,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,

                    StrokeWidth = 1,
                    StrokeMiter = 1.5f,
                    StrokeJoin = SKStrokeJoin.Miter,
                    StrokeCap = SKStrokeCap.Butt
                };
                // One-time seeding: the driver's colour is matched to a palette pixel, and that
                // pixel is mapped back to canvas coordinates.
                if (!rgbInitialized)
                {
                    LastRGBlocationNONoffset = this.getRelativePoint(this.CurrentDriver.LastpointTapped2);
                    this.currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue,(byte)CurrentDriver.BlueValue);
                    // This scans the whole bitmap, so it runs only here under the rgbInitialized
                    // guard and not on every frame.
                    var point = GetPointFromColor(bmpRGBPallette, this.currentcolor);
                    var x1 = point.X / bmpOffsetX;
                    var y1 = point.Y / bmpOffsetY;
                    // Pixel (250,100) with factor 2 and origin (75,155) maps to canvas (200,205);
                    // the next two lines map it back to pixel (250,100).
                    LastRGBlocationNONoffset = new SKPoint((x1 + rectRGBControl.Location.X), (y1 + rectRGBControl.Location.Y));
                    var RootLocationRGB = rectRGBControl.Location;
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - RootLocationRGB.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - RootLocationRGB.Y) * bmpOffsetY;
                    double currentradius;
                    if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out currentradius))
                    {
                        // whitechannel = 255 - 255 * currentradius / (width/2). With a 250-wide
                        // circle, currentradius 62.5 gives 255 - 127 = 128; currentradius 0
                        // divides by zero to infinity, which gives 255.
                        var ActualValue = 255 / ((ElipseRGB.Rectangle.Width / 2) / currentradius);
                        this.whitechannel = 255 - (int)ActualValue;
                    }
                    rgbInitialized = true;
                }
                // The driver's point is rewritten on every draw, so it follows the last selector
                // position even without touch input.
                this.CurrentDriver.LastpointTapped2 = this.getCenterPoint(this.LastRGBlocationNONoffset);
                var UpLeftX = (float)(LastRGBlocationNONoffset.X - deviationSelector);
                var UpLeftY = (float)(LastRGBlocationNONoffset.Y - deviationSelector);
                var BottomRightX = (float)(LastRGBlocationNONoffset.X + deviationSelector);
                var BottomRightY = (float)(LastRGBlocationNONoffset.Y + deviationSelector);
                // A square of side 2 * deviationSelector centred on the point; drawing an oval in
                // it makes a circular ring.
                var LastRGBlocationRect = new SKRect(UpLeftX, UpLeftY, BottomRightX, BottomRightY);
                canvas.DrawOval(LastRGBlocationRect, OvalControlSelectorRGBFramePaint2);
                canvas.DrawOval(LastRGBlocationRect, OvalBorderStyleFramePaint);
            }
            /// <summary>
            /// Same flow as the TW draw, but here the cursor x uses this bar's own left edge, and a
            /// driver value of -1 puts the cursor at 0%.
            /// </summary>
            public virtual void DrawWSlideControl(SKCanvas canvas)
            {
                //wcontrol           
                var valuedimmer = GetIntensityfromcoordinate(LastWLocation);
                bool isvalid = true;
                // An exact (0,0) point counts as no touch yet, so XPosTapped keeps its last value.
                if (LastWLocation.X == 0 && LastWLocation.Y == 0)
                {
                    isvalid = false;
                }
                if (isvalid)
                {
                    if (valuedimmer > 100)
                    {
                        valuedimmer = 100;
                    }
                    if (valuedimmer < 0)
                    {
                        valuedimmer = 0;
                    }
                    // Clamped to 0..100 before conversion, so a touch in the enlarged area outside
                    // the bar pins the cursor to the nearest end.
                    XPosTapped = rectBorder.Left + (valuedimmer * kinverse);                    
                }



                // First draw only: the driver's value overrides any stored touch, and the flag is
                // cleared so later draws follow touches.
                if (LoadDimmerOnStart)
                { 
                    //get the current dimmer from the driver
                    var val = GetValueDimmer();
                    if (val > -1)
                    {
                        XPosTapped = rectBorder.Left+(val * kinverse);
                    }
                    else
                    {
                        // An unknown driver state (-1) starts the cursor at the left end, that is
                        // 0%.
                        XPosTapped = rectBorder.Left;
                    }
                    LoadDimmerOnStart = false;
                }
                // The cursor point is vertically centred on the bar and read back as a percent, so
                // the displayed value matches the cursor.
                var WCntrlPoint = new SKPoint(XPosTapped, rectBorder.Top + rectBorder.Height / 2);
                // Rounds half away from zero, so 49.5 shows as 50; the whole-number value goes to
                // the field and to the driver.
                var val1 = (float)Math.Round(GetIntensityfromcoordinate(WCntrlPoint), 0, MidpointRounding.AwayFromZero);
                this.valuedimmer = val1;
                CurrentDriver.lastvaluedimmer = this.valuedimmer;
                CurrentDriver.LastpointTapped1 = WCntrlPoint;
                SKPaint paintcntrl = new SKPaint()
                {
                    Style = SKPaintStyle.Stroke,
                    Color = borderclr,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,

                    StrokeWidth = strokeWith
                };
                SKPaint paintcursor = new SKPaint()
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
                    canvas.DrawRoundRect(rectBorder, szradiusrounded, paintcntrl);
                    using (SKPaint paint2 = new SKPaint())
                    {
                        paint2.Shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top),
                        new SKPoint(rectBorder.Right, rectBorder.Top), new SKColor[] { fillclr1, fillclr2 }, new float[] { 0, 1 }, SKShaderTileMode.Repeat);
                        canvas.DrawRoundRect(rectBorder, szradiusrounded, paint2);
                    }
                }
                catch (Exception ex)
                {

                }

                try
                {
                    canvas.DrawCircle(WCntrlPoint, CursorRadius, paintcursor);
                }
                catch (Exception ex)
                {

                }

                SKColor clrTw = new SKColor(255, 255, 255, 255);
                
                float fontsize = maxradius / TextScaleDivisor;
                float lblfontsize = maxradius / LabelsScaleDivisor;
                SKPaint Labelpaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = clrTw,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = fontsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                SKPaint Lblpaint = new SKPaint()
                {
                    Style = SKPaintStyle.Fill,
                    Color = clrTw,
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
                    TextSize = lblfontsize,
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0
                };
                string fontTextW = val1.ToString() + '%';
                string lblText = AppResources.txtIntensity;
                // Places the baseline CircleDistance below the bar's bottom edge, since the bar
                // ends at Center.Y + maxradius - CircleDistance + CntrlHeight.
                float YTextPosW = +Center.Y + maxradius+CntrlHeight;
                canvas.DrawText(fontTextW, Center.X, YTextPosW, Labelpaint);

                canvas.DrawText(lblText, Center.X, YTextPosW + CntrlHeight + 10, Lblpaint);
            }
          
            /// <summary>
            /// Linear map from canvas x to percent along the bar: with Left 70 and width 260, x =
            /// 200 gives 130 * 100 / 260 = 50, and x = 330 gives 100. Points outside the bar fall
            /// below 0 or above 100; the catch returns -1.
            /// </summary>
            private float GetIntensityfromcoordinate(SKPoint LastWLocation)
            {
                try
                {
                    return (LastWLocation.X- rectBorder.Left) * kintensity;
                }
                catch (Exception ex)
                {
                    return -1;
                }               
            }

            /// <summary>
            /// Returns the first pixel, scanning column by column, whose hue difference plus
            /// saturation difference from the target is smallest and below 100. Brightness is
            /// ignored. If no pixel qualifies, the bitmap centre is returned.
            /// </summary>
            private  SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
            {
                SKPoint point = new SKPoint(bmp.Width / 2, bmp.Height / 2);
                try
                {
                    float difference = 100;
                    for (var x = 0; x < bmp.Width; x++)
                    {
                        for (var y = 0; y < bmp.Height; y++)
                        {
                            var c = bmp.GetPixel(x, y);
                            // Pure black pixels (all three channels zero) are skipped, whatever
                            // their alpha.
                            if ((c.Red > 0 | c.Green > 0 | c.Blue > 0))
                            {                               
                                float srch, srcs, srcv, destH, destS, destV;
                                c.ToHsv(out srch, out srcs, out srcv);
                                color.ToHsv(out destH, out destS, out destV);
                                // The score adds the absolute differences of hue and saturation
                                // from ToHsv; value, the third component, is never compared.
                                var differencevalue = Math.Abs(srch - destH);
                                differencevalue += Math.Abs(srcs - destS);
                                // A strict less-than means that on ties the earlier pixel in scan
                                // order is kept.
                                if (differencevalue < difference)
                                {
                                    difference = differencevalue;
                                    point = new SKPoint(x, y);
                                }                                
                            }
                        }
                    }
                   
                }
                catch (Exception ex)
                {
                    
                }
                return point;
            }

            /// <summary>
            /// The palette circle wins over the bar on press. A move only continues the control
            /// that the press or the previous move selected, and the move must stay in that
            /// control's region. Release notifies once more and clears the state.
            /// </summary>
            public override void ManageEvents(TouchActionEventArgs args,ref SKPoint location)
            {
                double currentradius;
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The ellipse test comes first, so a press inside the circle never reaches
                        // the bar, even inside the enlarged rectExternal area.
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            SetRgbOffsetsAndRadius(location, ref currentradius,false);
                            return;
                        }
                        // Presses anywhere in the enlarged rectangle around the bar select it;
                        // IsValidW is set first so that SetWLocation does not ignore the touch.
                        if (rectExternal.Contains(location))
                        {
                            IsValidW = true;
                            this.SetWLocation(location,false);
                            return;
                        }                       
                        break;
                    case TouchActionType.Moved:
                        // A move outside the circle while the palette is active, or inside the
                        // circle while the bar is active, matches neither branch, so that control
                        // stays where it was.
                        if (ElipseRGB.IsInEllipse(location, out currentradius))
                        {
                            if (cntrlDragging == CurrentControlManagement.Rgb | cntrTapped== CurrentControlManagement.Rgb)
                            {
                                SetRgbOffsetsAndRadius(location, ref currentradius, true);
                                return;
                            }
                        }
                        else
                        {
                            if (cntrlDragging == CurrentControlManagement.White| cntrTapped == CurrentControlManagement.White)
                            {
                                this.SetWLocation(location,true);
                                return;
                            }
                        }
                        break;
                    // Listeners are notified again only if a control was active, and both states
                    // are then reset, so a new press is needed to start another drag.
                    case TouchActionType.Released:
                        Isreleased = true;
                        if (cntrlDragging != CurrentControlManagement.Nothing | cntrTapped != CurrentControlManagement.Nothing)
                        {
                            this.OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;
                }
            }        
            /// <summary>
            /// Stores the canvas point and its bitmap pixel offset and recomputes the white channel
            /// from currentradius, then sets the tap or drag state and notifies listeners; the
            /// colour itself is read at the next draw.
            /// </summary>
            private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
            {
                try
                {
                    var RootLocationRGB = rectRGBControl.Location;
                    LastRGBlocationNONoffset = location;
                    LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - RootLocationRGB.X) * bmpOffsetX;
                    LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - RootLocationRGB.Y) * bmpOffsetY;
                    canvasView.InvalidateSurface();

                    // At currentradius equal to half the circle width the white channel is 0; at
                    // half of that it is 128; currentradius 0 gives 255.
                    var ActualValue = 255 / ((ElipseRGB.Rectangle.Width / 2) / currentradius);
                    this.whitechannel = 255 - (int)ActualValue;                    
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
                    this.OnLocationChanged(this, null);
                }
                catch (Exception ex)
                {

                }
            }
            /// <summary>
            /// Returns a percent (0..100), or -1 if any channel is unknown. It also refreshes
            /// currentcolor from the driver's RGB values as a side effect.
            /// </summary>
            public override float GetValueDimmer()
            {
                float currentvalue = -1;
                try
                {
                    // A -1 in any of the four channels means there is no known state, so -1 is
                    // returned before currentcolor is touched.
                    if (CurrentDriver.RedValue == -1 | CurrentDriver.BlueValue == -1 | CurrentDriver.GreenValue == -1 | CurrentDriver.WhiteValue == -1)
                    {
                        return -1;
                    }
                    if (CurrentDriver.RedValue > currentvalue)
                    {
                        currentvalue = CurrentDriver.RedValue;
                    }
                    if (CurrentDriver.GreenValue > currentvalue)
                    {
                        currentvalue = CurrentDriver.GreenValue;
                    }
                    if (CurrentDriver.BlueValue > currentvalue)
                    {
                        currentvalue = CurrentDriver.BlueValue;
                    }

                    // Percent of the brightest RGB channel, always rounded up: 128 gives 12800 /
                    // 255 = 50.2, so floor 50, and remainder 50 > 0 makes it 51; 255 gives exactly
                    // 100.
                    decimal remainder = ((decimal)currentvalue * 100) % 255;
                    currentvalue = (float)Math.Floor((currentvalue * 100) / 255);
                    if (remainder > 0)
                    {
                        currentvalue++;
                    }
                    if (currentvalue > 100)
                    {
                        currentvalue = 100;
                    }
                    // With all RGB channels at 0, the white channel is scaled to percent instead,
                    // without the round-up step, so pure white settings still show an intensity.
                    if (currentvalue == 0)
                    {
                        currentvalue = ((CurrentDriver.WhiteValue * 100) / 255);
                    }
                    // A driver that is off always reports 0, whatever its channel values.
                    if (CurrentDriver.IsDriverOn == 0)
                    {
                        currentvalue = 0;
                    }
					else if (currentvalue !=0 && CurrentDriver.DimmerValueBeforeSwitchOff!=-1)
					{
						// A saved pre-switch-off dimmer takes precedence once: it is returned and
						// then reset to -1, so later calls use the channel values again.
						currentvalue = CurrentDriver.DimmerValueBeforeSwitchOff;
						CurrentDriver.DimmerValueBeforeSwitchOff = -1;
					}
                    // The casts to byte keep only the low 8 bits of each channel value.
                    currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);

                }
                catch (Exception ex)
                {
                }
                return currentvalue;
            }
        }
    }
}
