/*
 * Draws two touch-driven lamp controls on a SkiaSharp canvas and keeps the selected lamp driver in
 * step with them. TWSlideControl sets out an intensity bar below its centre and a second bar above
 * it, then draws the intensity bar with a round cursor, a percentage and a caption.
 * RGBWSlideControl draws a colour wheel from an embedded palette image, with a selector ring and
 * the same kind of intensity bar underneath. Touches reach RGBWSlideControl through ManageEvents,
 * which moves the selector or the bar cursor, records whether it was a tap or a drag, asks the
 * canvas to redraw and raises LocationChanged. Each draw pass then turns the cursor positions into
 * a 0–100 intensity and a palette colour and writes the intensity and cursor point back to
 * CurrentDriver. On the first draw, the cursors start from the driver's stored values instead of
 * from a touch.
 */
using Plugin.BLE.Abstractions.Contracts;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using TouchTracking;
using Xamarin.Forms;
namespace Draderex
{
	public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
	{
		#region TWSlideControl
		private partial class TWSlideControl : ICUstomControl
		{
			public SKCanvasView canvasView;
			#region Properties
			#endregion      
			/// <summary>
			/// Together with cntrTapped, this records which bar a touch is acting on; SetWLocation
			/// and SetTWLocation set one of the pair and clear the other, so a touch counts as
			/// either a drag or a tap.
			/// </summary>
			public CurrentControlManagement cntrlDragging;
			public CurrentControlManagement cntrTapped;
			private SKColor borderclr = new SKColor(255, 255, 255, 255);
			/// <summary>
			/// fillclr1 to fillclr2 is the gradient across the bar, from a fully transparent dark
			/// colour at the left to opaque white at the right.
			/// </summary>
			private SKColor fillclr1 = new SKColor(10, 10, 10, 0);
			private SKColor fillclr2 = new SKColor(255, 255, 255, 255);
			private SKColor cursorclr = new SKColor(255, 255, 255, 100);
			private SKColor FillClrTw1 = new SKColor(159, 206, 250, 255);
			private SKColor FillClrTw2 = new SKColor(255, 255, 255, 255);
			private SKColor FillClrTw3 = new SKColor(238, 142, 21, 255);
			/// <summary>
			/// One-shot flag: the first DrawControl places the cursor from GetValueDimmer and then
			/// clears it, so later draws follow touches only.
			/// </summary>
			public bool LoadDimmerOnStart = true;
			//for border
			private float strokeWith = 2;
			/// <summary>
			/// InitBorder overwrites this with 110% of the bar height.
			/// </summary>
			public float CursorRadius = 10;
			public SKPoint Center;
			private float CircleDistance;
			private float CntrlHeight;
			public bool IsValidW = true;
			/// <summary>
			/// Sets the size of the enlarged hit rectangles: the bar grows by twice this value in
			/// pixels to the left and right, and by twice its own height above and below.
			/// </summary>
			private int percincreaseareaandcursor = 100;
			public SKRect rectBorder;
			public SKRect rectExternal;
			private SKSize szradiusrounded = new SKSize(10, 10);
			/// <summary>
			/// DrawControl treats (0,0) as "no touch yet" and then keeps the previous cursor X.
			/// </summary>
			public SKPoint LastWLocation = new SKPoint();
			public float valuedimmer;
			/// <summary>
			/// kintensity turns a pixel offset from the bar's left edge into percent, and kinverse
			/// turns percent back into pixels; InitBorder derives both from the bar width.
			/// </summary>
			private float kintensity;
			private float kinverse;
			/// <summary>
			/// Screen X of the intensity cursor, kept between draws so the cursor stays put when no
			/// new touch arrives.
			/// </summary>
			public float XPosWTapped;
			public float XPosTwTapped;
			public int TextScaleDivisor { get; set; }
			public int LabelsScaleDivisor { get; set; }
			public float maxradius;

			//for tw         
			public SKRect rectTWBorder;
			public SKRect rectTWExternal;
			public float valueTw;
			public SKPoint LastTWLocation = new SKPoint();
			private bool IsValidTW = true;


			public bool twInitialized;

			/// <summary>
			/// The geometry fields must be stored before InitBorder and InitTWBorder run, because
			/// both build their rectangles from Center, maxradius, CircleDistance and CntrlHeight.
			/// </summary>
			public TWSlideControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float cntrlheight, LampDriverDetails curdriver, int txtScaleDivisor = 8, int lblscaledivisor = 10)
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
				InitTWBorder();
				cntrlDragging = CurrentControlManagement.Nothing;
				cntrTapped = CurrentControlManagement.Nothing;
				TextScaleDivisor = txtScaleDivisor;
				LabelsScaleDivisor = lblscaledivisor;
			}

			/// <summary>
			/// Places the second bar above Center, with its top maxradius / 2 above Center, its
			/// height equal to CntrlHeight and the same X range as the intensity bar. It leaves
			/// kintensity and kinverse untouched; InitBorder's values also fit this bar because the
			/// widths are equal.
			/// </summary>
			public void InitTWBorder()
			{
				try
				{
					rectTWBorder = new SKRect();
					float left = (float)(Center.X - maxradius + CircleDistance);
					float top = (float)(Center.Y - (float)(maxradius / 2));
					float right = (float)(Center.X + maxradius - CircleDistance);
					float bottom = (float)(Center.Y - maxradius / 2 + CntrlHeight);
					rectTWBorder = new SKRect(left, top, right, bottom);
					// Example: percincreaseareaandcursor 100 gives 200 px of extra width on each
					// side, and a 20 px high bar gains 40 px above and below.
					var maxIntersect = percincreaseareaandcursor * 2;
					rectTWExternal = new SKRect(left - maxIntersect, top - maxIntersect * rectTWBorder.Height / 100, right + maxIntersect, bottom + maxIntersect * rectTWBorder.Height / 100);
				}
				catch (Exception)
				{
				}
			}
			/// <summary>
			/// Places the intensity bar below Center, starting maxradius / 2 under it and
			/// CntrlHeight tall, indented by CircleDistance on both sides. It then derives the
			/// scale factors, cursor size and corner radius from that bar.
			/// </summary>
			public void InitBorder()
			{
				try
				{
					rectBorder = new SKRect();
					float left = (float)(Center.X - maxradius + CircleDistance);
					float top = (float)(Center.Y + (float)(maxradius / 2));
					float right = (float)(Center.X + maxradius - CircleDistance);
					float bottom = (float)(Center.Y + maxradius / 2 + CntrlHeight);
					rectBorder = new SKRect(left, top, right, bottom);
					var maxIntersect = percincreaseareaandcursor * 2;
					rectExternal = new SKRect(left - maxIntersect, top - maxIntersect * rectBorder.Height / 100, right + maxIntersect, bottom + maxIntersect * rectBorder.Height / 100);
					// Example: a 300 px wide bar gives kintensity 1/3, so a cursor 150 px from the
					// left edge reads 50%, and kinverse 3 maps 50% back to 150 px.
					kintensity = 100 / rectBorder.Width;
					kinverse = rectBorder.Width / 100;
					// Example: a 20 px high bar gives a 22 px cursor radius, which is larger than
					// the bar; a corner radius of half the height makes the ends fully round.
					CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;
					szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Stores the touch point only while IsValidW holds and requests a redraw, so that
			/// DrawControl turns the point into a value. It then tags the state as a White drag or
			/// tap before raising the change event.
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
			/// <summary>
			/// Follows the same flow as SetWLocation for the upper bar, gated by IsValidTW and
			/// tagging the state as Tw.
			/// </summary>
			private void SetTWLocation(SKPoint location, bool isdragging)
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
				catch (Exception)
				{
				}
			}
			/// <summary>
			/// isChanged is set only when LocationChanged has a handler; with no subscriber, a
			/// touch still moves the cursor but raises nothing.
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
			/// Turns the stored touch into a cursor X and seeds that X from the driver on the first
			/// call. It then writes the intensity and cursor point to CurrentDriver and paints the
			/// bar, cursor, percentage and caption.
			/// </summary>
			public virtual void DrawControl(SKCanvas canvas)
			{
				var _barHeight = 0f;
				_barHeight = GetIntensityfromcoordinate(LastWLocation);
				var setLocationupdate = true;
				// A stored point of exactly (0,0) counts as no touch, so XPosWTapped keeps its
				// earlier value.
				if(LastWLocation.X == 0 && LastWLocation.Y == 0)
				{
					setLocationupdate = false;
				}
				if (setLocationupdate)
				{
					if (_barHeight > 100)
					{
						_barHeight = 100;
					}
					if (_barHeight < 0)
					{
						_barHeight = 0;
					}
					// Measured from the upper bar's left edge, which is computed the same way as
					// rectBorder.Left. Example: 75% on a 300 px bar puts the cursor 225 px right
					// of that edge.
					XPosWTapped = rectTWBorder.Left + _barHeight * kinverse;
				}

				if (LoadDimmerOnStart)
				{
					var lastDimmerVal = GetValueDimmer();
					// A negative result means there are no stored driver values, so the cursor
					// stays where the touch logic put it; valueTw places the upper cursor with the
					// same scale.
					if (lastDimmerVal > -1)
					{
						XPosWTapped = rectBorder.Left + lastDimmerVal * kinverse;
						XPosTwTapped = rectTWBorder.Left + valueTw * kinverse;
					}
					LoadDimmerOnStart = false;
				}
				// The cursor is centred vertically on the bar, and its X is read back into a
				// percent so the shown number matches the drawn position.
				var point = new SKPoint(XPosWTapped, rectBorder.Top + rectBorder.Height / 2);


				// Rounded half away from zero, so 49.5 becomes 50.
				var valuedimmerTemp = (float)Math.Round(GetIntensityfromcoordinate(point), 0, MidpointRounding.AwayFromZero);
				var callscreenactions = true;
				// valuedimmer follows the cursor only while the bar is dragged or tapped, and
				// CurrentDriver.lastvaluedimmer takes the same value.
				if (cntrlDragging != CurrentControlManagement.White && cntrTapped != CurrentControlManagement.White)
				{
					callscreenactions = false;
				}
				if (callscreenactions)
				{
					valuedimmer = valuedimmerTemp;
				}

				// Written on every draw; outside a White touch, this repeats the last touched
				// value rather than valuedimmerTemp.
				CurrentDriver.lastvaluedimmer = valuedimmer;
				CurrentDriver.LastpointTapped1 = point;

				var borderFrame = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					Color = borderclr,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = strokeWith,
				};
				var cursorFrame = new SKPaint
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
					// rectangle; the gradient runs along the top edge, so the colour changes only
					// from left to right.
					canvas.DrawRoundRect(rectBorder, szradiusrounded, borderFrame);
					using (var shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top), new SKPoint(rectBorder.Right, rectBorder.Top), new[] { fillclr1, fillclr2 }
						, new float[] { 0, 1 }, SKShaderTileMode.Repeat))
					using (var fill = new SKPaint { Shader = shader })
						canvas.DrawRoundRect(rectBorder, szradiusrounded, fill);
				}
				catch (Exception) { }
				try
				{
					canvas.DrawCircle(point, CursorRadius, cursorFrame);
				}
				catch (Exception) { }
				var txtColor = new SKColor(255, 255, 255, 255);
				// Text scales with maxradius; with maxradius 200 and the default divisors 8 and
				// 10, the percentage is 25 px and the caption 20 px.
				var txtSize = maxradius / TextScaleDivisor;
				var labelSize = maxradius / LabelsScaleDivisor;
				var paint = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = txtSize,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0,
				};
				var paintlabel = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = labelSize,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0
				};
				// Shows the rounded cursor value, which can differ from valuedimmer while the bar
				// is not being touched.
				var _txt = valuedimmerTemp.ToString() + "%";
				// The percentage sits three bar heights below the bar's top, and the caption sits
				// one bar height plus 10 px under it.
				var calcdistancelabel = Center.Y + maxradius / 2 + CntrlHeight * 3;
				canvas.DrawText(_txt, Center.X, calcdistancelabel, paint);
				canvas.DrawText(AppResources.txtIntensity, Center.X, calcdistancelabel + CntrlHeight + 10, paintlabel);
			}
		}
		#endregion
		#region RGBWSlider Control
		private partial class RGBWSlideControl : BaseControl
		{
		
			//for RGB
			private int RGBSelectorDivisor = 4;
			private SKColor OvalControlRGBStyleFrameColor = new SKColor(255, 255, 255, 255);
			public SKColor currentcolor = new SKColor(255, 255, 255);
			private SKPaint OvalControlRGBFramePaint;
			public bool rgbInitialized;
			private EllipseDrawingFigure ElipseRGB;
			private SKRect rectRGBControl = new SKRect();
			/// <summary>
			/// bmpOffsetX and bmpOffsetY give palette-image pixels per canvas pixel and are used to
			/// map in both directions.
			/// </summary>
			SKBitmap bmpRGBPallette;
			float bmpOffsetX;
			float bmpOffsetY;
			/// <summary>
			/// LastRGBLocationOffset is the selector position in palette-image pixels, and
			/// LastRGBlocationNONoffset is the same point in canvas coordinates.
			/// </summary>
			SKPoint LastRGBLocationOffset = new SKPoint();
			SKPoint LastRGBlocationNONoffset = new SKPoint();
			//for border
			public SKRect rectExternal;
			private float strokeWith = 2;
			public float CursorRadius = 10;
			/// <summary>
			/// Half the side of the selector ring: CircleDistance / RGBSelectorDivisor.
			/// </summary>
			private float deviationSelector;
			private float CntrlHeight;
			private int percincreaseareaandcursor = 100;
			private SKColor borderclr = new SKColor(255, 255, 255, 255);
			private SKColor fillclr1 = new SKColor(10, 10, 10, 0);
			private SKColor fillclr2 = new SKColor(255, 255, 255, 255);
			private float kintensity;
			private float kinverse;
			private SKSize szradiusrounded = new SKSize(10, 10);
			public float XPosTapped;
			/// <summary>
			/// rectRGBControl is built before InitRGBBitmap because the bitmap scale divides by its
			/// size, and CntrlHeight is set before InitBorder because the bar height uses it.
			/// Setting rgbInitialized to false makes the first draw place the selector from the
			/// driver's colour.
			/// </summary>
			public RGBWSlideControl(float maxradius, SKPoint Center, float CircleDistance, SKCanvasView skview, float slideheight, float angleMax, SKColor arccolor, LampDriverDetails curdriver, int txtdiv, int lbldiv) : base(maxradius, Center, CircleDistance, skview, angleMax, arccolor, curdriver, txtdiv, lbldiv)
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
					// Example: maxradius 200 and CircleDistance 40 give an ellipse radius of 190
					// and a 300 x 300 rectangle, since width and height both work out to 2 × 190 −
					// 2 × 40.
					var ellispemaxradius = maxradius - CircleDistance / RGBSelectorDivisor;
					var left = (float)(Center.X - ellispemaxradius + CircleDistance);
					var top = (float)(Center.Y - ellispemaxradius);
					var right = (float)(Center.X + ellispemaxradius - CircleDistance);
					var bottom = (float)(Center.Y + ellispemaxradius - CircleDistance * 2);
					rectRGBControl = new SKRect(left, top, right, bottom);
					if (ElipseRGB == null)
					{
						ElipseRGB = new EllipseDrawingFigure();
					}
					ElipseRGB.Rectangle = rectRGBControl;
					CntrlHeight = slideheight;
				}
				catch (Exception)
				{
					
				}
				InitRGBBitmap();
				InitBorder();
				deviationSelector = (float)(CircleDistance / RGBSelectorDivisor);
				rgbInitialized = false;

			}
			private void InitRGBBitmap()
			{
				try
				{
					// GetManifestResourceStream finds an embedded resource only by its exact full
					// name.
					string fileName = "Draderex.Media.Pallette.png";
					using (System.IO.Stream stream = this.GetType().GetTypeInfo().Assembly.GetManifestResourceStream(fileName))
					using (var managedStream = new SKManagedStream(stream))
					{
						bmpRGBPallette = SKBitmap.Decode(managedStream);
					}
					// Example: a 600 px wide image shown in a 300 px wide rectangle gives 2, so a
					// touch 100 px inside the rectangle maps to image column 200.
					bmpOffsetX = (float)bmpRGBPallette.Width / rectRGBControl.Width;
					bmpOffsetY = (float)bmpRGBPallette.Height / rectRGBControl.Height;
				}
				catch (Exception)
				{

				}
			}
			/// <summary>
			/// Places the bar with its top at Center.Y + maxradius − CircleDistance and makes it
			/// CntrlHeight tall. The scale factors, cursor radius and corner radius follow the same
			/// rules as TWSlideControl.InitBorder.
			/// </summary>
			public void InitBorder()
			{
				try
				{
					rectBorder = new SKRect();
					var left = (float)(Center.X - maxradius + CircleDistance);
					var top = (float)(Center.Y + maxradius - CircleDistance);
					var right = (float)(Center.X + maxradius - CircleDistance);
					var bottom = (float)(Center.Y + maxradius - (float)(CircleDistance) + CntrlHeight);
					rectBorder = new SKRect(left, top, right, bottom);
					var maxIntersect = percincreaseareaandcursor * 2;
					rectExternal = new SKRect(left - maxIntersect, top - maxIntersect * rectBorder.Height / 100, right + maxIntersect, bottom + maxIntersect * rectBorder.Height / 100);
					kintensity = 100 / rectBorder.Width;
					kinverse = rectBorder.Width / 100;
					CursorRadius = rectBorder.Height + 10 * rectBorder.Height / 100;
					szradiusrounded = new SKSize(rectBorder.Height / 2, rectBorder.Height / 2);
				}
				catch (Exception)
				{
				}
			}
			/// <summary>
			/// Draw order sets the layering: the two oval frames, then the palette stretched into
			/// the same rectangle, then the selector and the bar on top. Afterwards the colour is
			/// re-read from the palette, but the read is skipped when either image coordinate is 0.
			/// </summary>
			public override void DrawControl(SKCanvas canvas)
			{
				canvas.DrawOval(rectRGBControl, OvalControlRGBFramePaint);
				canvas.DrawOval(rectRGBControl, OvalBorderStyleFramePaint);
				canvas.DrawBitmap(bmpRGBPallette, rectRGBControl);
				DrawRGBSelector(canvas);
				DrawWSlideControl(canvas);
				if (LastRGBLocationOffset.X != 0 && LastRGBLocationOffset.Y != 0)
				{
					currentcolor = bmpRGBPallette.GetPixel((int)LastRGBLocationOffset.X, (int)LastRGBLocationOffset.Y);
				}

			}

			/// <summary>
			/// Paints the selector ring at the last canvas point. On the first call, it first finds
			/// where the driver's stored colour lies in the palette and moves the selector there.
			/// </summary>
			private void DrawRGBSelector(SKCanvas canvas)
			{
				SKPaint oPaintCursorRGBFrame = new SKPaint();
				oPaintCursorRGBFrame.Style = SKPaintStyle.Fill;
				oPaintCursorRGBFrame.Color = new SKColor(255, 255, 255, 100);
				oPaintCursorRGBFrame.BlendMode = SKBlendMode.SrcOver;
				oPaintCursorRGBFrame.IsAntialias = true;
				var stuCursorRGBFrame = new SKColor(255, 255, 255, 200);
				var cursorRGBFrame = new SKPaint
				{
					Style = SKPaintStyle.StrokeAndFill,
					Color = stuCursorRGBFrame,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = 1,
					StrokeMiter = 1.5f,
					StrokeJoin = SKStrokeJoin.Miter,
					StrokeCap = SKStrokeCap.Butt,
				};
				if (!rgbInitialized)
				{
					LastRGBlocationNONoffset = getRelativePoint(CurrentDriver.LastpointTapped2);
					currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
					// The closest palette pixel replaces the stored colour, so currentcolor
					// becomes a colour the wheel contains.
					var pointFromColor = GetPointFromColor(bmpRGBPallette, currentcolor);
					currentcolor = bmpRGBPallette.GetPixel((int)pointFromColor.X, (int)pointFromColor.Y);
					// Maps the image pixel back to the canvas by dividing by the scale and adding
					// the rectangle origin; the lines after it redo the forward mapping so both
					// selector fields agree.
					var coordX = (float)pointFromColor.X / bmpOffsetX;
					var coordY = (float)pointFromColor.Y / bmpOffsetY;
					LastRGBlocationNONoffset = new SKPoint((float)coordX + rectRGBControl.Location.X, (float)coordY + rectRGBControl.Location.Y);
					var loc = rectRGBControl.Location;
					LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - loc.X) * bmpOffsetX;
					LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - loc.Y) * bmpOffsetY;
					double currR;
					if (ElipseRGB.IsInEllipse(LastRGBlocationNONoffset, out currR))
					{
						// The formula is white = 255 − 255 × r / (wheel width / 2). Example: width
						// 300 and r 75 give 127.5, truncated to 127, so whitechannel is 128. r 0
						// makes the divisor infinite, which gives 0 and a whitechannel of 255.
						double parcialwhite = 255 / ((float)ElipseRGB.Rectangle.Width / 2 / currR);
						whitechannel = (255 - (int)parcialwhite);
					}
					rgbInitialized = true;
				}

				CurrentDriver.LastpointTapped2 = getCenterPoint(LastRGBlocationNONoffset);
				// The ring is drawn in a square of side 2 × deviationSelector around the point;
				// with CircleDistance 40, that side is 20 px.
				var left1 = (float)(LastRGBlocationNONoffset.X - deviationSelector);
				var top1 = (float)(LastRGBlocationNONoffset.Y - deviationSelector);
				var right1 = (float)(LastRGBlocationNONoffset.X + deviationSelector);
				var bottom1 = (float)(LastRGBlocationNONoffset.Y + deviationSelector);
				var rectSelectorColor = new SKRect(left1, top1, right1, bottom1);

				canvas.DrawOval(rectSelectorColor, cursorRGBFrame);
				canvas.DrawOval(rectSelectorColor, OvalBorderStyleFramePaint);
			}
			/// <summary>
			/// Uses the same layout and value logic as TWSlideControl.DrawControl. The differences
			/// are that valuedimmer follows the cursor on every draw and that a missing stored
			/// value starts the cursor at 0%.
			/// </summary>
			public virtual void DrawWSlideControl(SKCanvas canvas)
			{
				var _barHeight = 0f;
				_barHeight = GetIntensityfromcoordinate(LastWLocation);

				var setLocationupdate = true;
				if (LastWLocation.X == 0 && LastWLocation.Y == 0)
				{
					setLocationupdate = false;
				}
				if (setLocationupdate)
				{
					if (_barHeight > 100)
					{
						_barHeight = 100;
					}
					if (_barHeight < 0)
					{
						_barHeight = 0;
					}
					XPosTapped = rectBorder.Left + (float)_barHeight * kinverse;
				}

				if (LoadDimmerOnStart)
				{
					var _barHeight1 = GetValueDimmer();
					if (_barHeight1 > -1)
					{
						XPosTapped = rectBorder.Left + (float)_barHeight1 * kinverse;
					}
					else
					{
						XPosTapped = rectBorder.Left;
					}
					LoadDimmerOnStart = false;
				}
				var point = new SKPoint(XPosTapped, rectBorder.Top + rectBorder.Height / 2);
				// The percent comes from the cursor X, rounded half away from zero; this value is
				// both shown and written to the driver.
				var valuedimmerTemp = (float)Math.Round(GetIntensityfromcoordinate(point), 0, MidpointRounding.AwayFromZero);
				valuedimmer = valuedimmerTemp;
				CurrentDriver.lastvaluedimmer = valuedimmer;
				CurrentDriver.LastpointTapped1 = point;
				
				var borderFrame = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					Color = borderclr,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = strokeWith,
				};
				var cursorFrame = new SKPaint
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
					canvas.DrawRoundRect(rectBorder, szradiusrounded, borderFrame);
					using (var shader = SKShader.CreateLinearGradient(new SKPoint(rectBorder.Left, rectBorder.Top), new SKPoint(rectBorder.Right, rectBorder.Top), new[] { fillclr1, fillclr2 }
						, new float[] { 0, 1 }, SKShaderTileMode.Repeat))
					using (var fill = new SKPaint { Shader = shader })
						canvas.DrawRoundRect(rectBorder, szradiusrounded, fill);
				}
				catch (Exception) { }
				try
				{
					canvas.DrawCircle(point, CursorRadius, cursorFrame);
				}
				catch (Exception) { }
				var txtColor = new SKColor(255, 255, 255, 255);
				var txtSize = maxradius / TextScaleDivisor;
				var labelSize = maxradius / LabelsScaleDivisor;
				var paint = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = txtSize,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0,
				};
				var paintlabel = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = txtColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					Typeface = SKTypeface.FromFamilyName("Arial", SKTypefaceStyle.Bold),
					TextSize = labelSize,
					TextAlign = SKTextAlign.Center,
					IsVerticalText = false,
					TextScaleX = 1,
					TextSkewX = 0
				};
				var _txt = valuedimmer.ToString() + "%";
				// The percentage sits one bar height below Center.Y + maxradius, and the caption a
				// further bar height plus 10 px down.
				var calcdistancelabel = Center.Y + maxradius + CntrlHeight;
				canvas.DrawText(_txt, Center.X, calcdistancelabel, paint);
				canvas.DrawText(AppResources.txtIntensity, Center.X, calcdistancelabel + CntrlHeight + 10, paintlabel);
			}
			/// <summary>
			/// The result is not clamped: points left or right of the bar give values below 0 or
			/// above 100, which DrawWSlideControl clamps before placing the cursor. Example: 330 px
			/// from the left edge of a 300 px bar gives 110.
			/// </summary>
			private float GetIntensityfromcoordinate(SKPoint LastWLocation)
			{
				try
				{
					var myIntensity = (LastWLocation.X - rectBorder.Left) * kintensity;
					return myIntensity;
				}
				catch (Exception) { return -1; }
			}
			/// <summary>
			/// Searches every pixel for the one closest in hue plus saturation, ignoring brightness
			/// and skipping pixels whose red, green and blue are all zero. A pixel counts only if
			/// its score is under 100; if none does, the image centre is returned.
			/// </summary>
			private SKPoint GetPointFromColor(SKBitmap bmp, SKColor color)
			{
				var p = new SKPoint(bmp.Width / 2, bmp.Height / 2);
				try
				{
					var mindif = 100f;
					for (int i = 0; i < bmp.Width; i++)
					{
						for (int j = 0; j < bmp.Height; j++)
						{
							var colorpallette = bmp.GetPixel(i, j);
							if (colorpallette.Red > 0 | colorpallette.Green > 0 | colorpallette.Blue > 0)
							{
								float colorH, colorS, colorV;
								colorpallette.ToHsv(out colorH, out colorS, out colorV);
								float difcolorH, difcolorS, difcolorV;

								color.ToHsv(out difcolorH, out difcolorS, out difcolorV);

								// ToHsv gives hue in degrees and saturation in percent, and both
								// add into one score. Ties keep the first pixel found, scanning
								// column by column.
								var subH = Math.Abs(colorH - difcolorH);
								subH = subH + Math.Abs(colorS - difcolorS);
								if (subH < mindif)
								{
									mindif = subH;
									p = new SKPoint(i, j);
								}

							}
						}

					}
				}
				catch (Exception)
				{
				}
				return p;
			}
			
			/// <summary>
			/// Routes touches: a press inside the wheel selects colour, and a press elsewhere
			/// inside the enlarged bar area selects intensity. Moves update only the control the
			/// press chose, and a release raises one last change before clearing the state.
			/// </summary>
			public override void ManageEvents(TouchTracking.TouchActionEventArgs args, ref SkiaSharp.SKPoint location)
			{
				double currentradius;
				switch (args.Type)
				{
					case TouchActionType.Entered:
						break;
					case TouchActionType.Pressed:
						// The wheel is tested first, so a point inside both the wheel and
						// rectExternal goes to the colour selector.
						if (ElipseRGB.IsInEllipse(location, out currentradius))
						{
							SetRgbOffsetsAndRadius(location, ref currentradius, false);
						}
						else if (rectExternal.Contains(location))
						{
							IsValidW = true;
							SetWLocation(location, false);
						}
						break;
					case TouchActionType.Moved:
						if (ElipseRGB.IsInEllipse(location, out currentradius))
						{
							// While colour is active, a drag that leaves the wheel is ignored
							// rather than passed to the bar, and the reverse holds for the bar.
							if (cntrlDragging == CurrentControlManagement.Rgb
								| cntrTapped == CurrentControlManagement.Rgb)
								SetRgbOffsetsAndRadius(location, ref currentradius, true);
						}
						else
						{
							if (cntrlDragging == CurrentControlManagement.White | cntrTapped == CurrentControlManagement.White)
								SetWLocation(location, true);
						}
						break;
					case TouchActionType.Released:
						Isreleased = true;
						// Fires only if a press had hit one of the controls, so a release
						// elsewhere raises nothing.
						if (cntrlDragging != CurrentControlManagement.Nothing
							|| cntrTapped != CurrentControlManagement.Nothing)
						{
							OnLocationChanged(this, null);
						}
						cntrlDragging = CurrentControlManagement.Nothing;
						cntrTapped = CurrentControlManagement.Nothing;
						break;
					default:
						break;
				}
			}

			/// <summary>
			/// Moves the selector to a canvas point and converts it to palette pixels for the next
			/// draw's colour read. It also updates the white channel from the hit-test radius and
			/// tags the state as a colour tap or drag before notifying listeners.
			/// </summary>
			private void SetRgbOffsetsAndRadius(SKPoint location, ref double currentradius, bool isdragging)
			{
				try
				{
					var loc = rectRGBControl.Location;
					LastRGBlocationNONoffset = location;
					LastRGBLocationOffset.X = (LastRGBlocationNONoffset.X - loc.X) * bmpOffsetX;
					LastRGBLocationOffset.Y = (LastRGBlocationNONoffset.Y - loc.Y) * bmpOffsetY;
					canvasView.InvalidateSurface();
					double parcialwhite = 255 / ((float)ElipseRGB.Rectangle.Width / 2 / currentradius);
					whitechannel = (255 - (int)parcialwhite);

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
					OnLocationChanged(this, null);

				}
				catch (Exception)
				{
				}
			}

			/// <summary>
			/// Estimates the intensity percent from the driver's stored channels, returning −1 when
			/// any channel is −1. It takes the largest of red, green and blue, scales it to 0–100
			/// and rounds up. It falls back to white when the colour is black, returns 0 while the
			/// driver is off, and gives a saved pre-switch-off value priority once.
			/// </summary>
			public override float GetValueDimmer()
			{
				var auxdimmer = -1f;
				try
				{
					if (CurrentDriver.RedValue == -1 || CurrentDriver.BlueValue == -1 ||
					CurrentDriver.GreenValue == -1 || CurrentDriver.WhiteValue == -1)
					{
						return -1;
					}
					if (CurrentDriver.RedValue > auxdimmer)
					{
						auxdimmer = CurrentDriver.RedValue;
					}
					if (CurrentDriver.GreenValue > auxdimmer)
					{
						auxdimmer = CurrentDriver.GreenValue;
					}
					if (CurrentDriver.BlueValue > auxdimmer)
					{
						auxdimmer = CurrentDriver.BlueValue;
					}
					// The remainder decides the round-up. Example: a largest channel of 128 gives
					// 12800 % 255 = 50, so 12800 / 255 ≈ 50.2 becomes ≈ 51.2; a channel of 255
					// leaves remainder 0 and gives exactly 100.
					var partialauxdimmer = ((decimal)auxdimmer * 100) % 255;
					auxdimmer = (auxdimmer * 100) / 255;
					if (partialauxdimmer > 0)
					{
						auxdimmer = auxdimmer + 1;
					}
					if (auxdimmer > 100)
					{
						auxdimmer = 100;
					}
					// Black RGB falls back to the white channel; for example, white 255 gives 100.
					if (auxdimmer == 0)
					{
						auxdimmer = CurrentDriver.WhiteValue * 100 / 255;
					}
					if (CurrentDriver.IsDriverOn == 0)
					{
						auxdimmer = 0;
					}
					else if (auxdimmer != 0)
					{
						// The saved value is consumed: resetting it to −1 means only the first
						// call after switching on uses it.
						if (CurrentDriver.DimmerValueBeforeSwitchOff != -1)
						{
							auxdimmer = CurrentDriver.DimmerValueBeforeSwitchOff;
							CurrentDriver.DimmerValueBeforeSwitchOff = -1;
						}
					}
					// Also refreshes currentcolor from the raw stored channels.
					currentcolor = new SKColor((byte)CurrentDriver.RedValue, (byte)CurrentDriver.GreenValue, (byte)CurrentDriver.BlueValue);
				}
				catch (Exception)
				{

				}
				return auxdimmer;
			}
		}
		#endregion
	}
}
