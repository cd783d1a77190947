/*
 * Draws a three-button switch panel with SkiaSharp and turns touches on it into a chosen button
 * index plus a change notification. The constructor derives the whole layout from one radius,
 * builds an outer rounded frame and three pill-shaped buttons side by side, and prepares the
 * paints that DrawControl later uses. Touches arrive through ManageTouchEvents, which hit-tests
 * the button ellipses, records the pressed button in LastButtonPressed, requests a redraw of the
 * canvas view and raises LocationChanged. The dimmer value seen through the ICUstomControl
 * interface is kept on the attached LampDriverDetails, not in the class field of the same name.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Services;
using SkiaSharp.Views.Forms;
using TouchTracking;
using SkiaSharp;

namespace Draderex
{
	public partial class DeviceControl : ContentPage
	{

		enum DeviceOrientation
		{
			Portrait,
			Landscape
		}

		/// <summary>
		/// SwitchControl sets its two state fields only to Nothing and Switch; the other members
		/// are not assigned by the code here.
		/// </summary>
		enum CurrentControlManagement
		{
			Rgb,
			White,
			Tw,
			wwDirect,
			wwIndirect,
			Unknow,
			Switch,
			Nothing
		};

		enum Clovepart
		{
			first,
			second,
			third,
			fourth
		};

		#region Interface and circle structure

		/// <summary>
		/// Contract through which the page draws a control and forwards touch events to it;
		/// SwitchControl implements Draw and ManageTouchEvents by passing straight on to its
		/// virtual DrawControl and ManageEvents.
		/// </summary>
		public interface ICUstomControl
		{
			void Draw(SKCanvas canvas);

			void ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location);

			event EventHandler LocationChanged;

			ControlDriver controltype { get; }

			bool Isreleased { get; set; }

			bool isChanged { get; set; }

			float valuedimmer { get; set; }

			int whitechannel { get; set; }

			bool IsLampOn{get;set;}

			Guid Id { get; set; }

			bool IsChangeState { get; set; }

			LampDriverDetails CurrentDriver { get; set; }
		}

        private class SwitchControl : ICUstomControl
		{
			#region Local Declarations

			public Guid Id { get; set; }
			public bool IsChangeState { get; set; }
			public SKPoint Center;

			#endregion

			#region Local variables

			SKColor OvalBorderStyleFillColor = new SKColor(0xFF, 0xFF, 0xFF, 0xFF);
			SKColor OvalBorderStyleFrameColor = new SKColor(0xFF, 0xFF, 0xFF, 0xFF);

			/// <summary>
			/// Hit-test shapes for the frame and buttons; each is created once and later Init calls
			/// only replace its Rectangle with the matching SKRect.
			/// </summary>
			public EllipseDrawingFigure ElipseExtBorder = null;
			public EllipseDrawingFigure EllipseCenterButton = null;
			public EllipseDrawingFigure EllipseLeftButton = null;
			public EllipseDrawingFigure EllipseRightButton = null;

			public virtual bool isChanged
			{
				get;
				set;
			}

			public SKColor maxareacolor = new SKColor(0xFF, 0xFF, 0xFF, 0x00);
			public SKColor arccolor = new SKColor(0xFF, 0xFF, 0xFF, 0x00);

			public bool LoadDimmerOnStart = true;

			public float CircleDistance = 0;
			public float maxangle = 0;
			public SKRect rectBorder;

			public SKRect CenterButton;
			public SKRect LeftButton;
			public SKRect RightButton;

			float ButtonArea = 0;
			float ButtonWidth = 0;

			public SKPaint OvalBorderStyleFramePaint;
			public SKPaint OvalBorderStyleFrameSelectedPaint;
			public SKPaint LabelValuePaint;

			SKPaint OvalBorderStyleFillPaint;
			SKPaint OvalBorderStyleSelectedPaint;

			public event EventHandler LocationChanged;
			public float angletapped = 0;
			public float maxradius = 0;

			public float BorderWidth = 0;
			public float BorderHeight = 0;

			public SKCanvasView canvasView = null;
			/// <summary>
			/// Read and written only through the class; the interface property of the same name
			/// goes to CurrentDriver.lastvaluedimmer instead.
			/// </summary>
			public float valuedimmer = 0;
			public bool LeftButtonTapped = false;
			public bool CenterButtonTapped = false;
			public bool RightButtonTapped = false;
			public CurrentControlManagement cntrlDragging = CurrentControlManagement.Nothing;
			public CurrentControlManagement cntrTapped = CurrentControlManagement.Nothing;
			/// <summary>
			/// Index of the button last pressed: 0 left, 1 center, 2 right. Release does not clear
			/// it, so a LocationChanged handler can still read it after the finger lifts.
			/// </summary>
			public int LastButtonPressed = 0;

			public int TextScaleDivisor
			{
				get;
				set;
			}

			public int LabelsScaleDivisor
			{
				get;
				set;
			}

			public LampDriverDetails CurrentDriver
			{
				get;
				set;
			}

			#endregion

			#region Constructor

			/// <summary>
			/// Order matters: the geometry fields must be set before InitBorder and InitButtons
			/// read them, and LabelsScaleDivisor must be set before LabelValuePaint takes its text
			/// size from maxradius / LabelsScaleDivisor. With radiusMax 135 and the default divisor
			/// 3 the label text is 45 units tall.
			/// </summary>
			public SwitchControl(float radiusMax, SKPoint center, float Distancebetweencircle, SKCanvasView skview, float angleMax, SKColor colorarc, LampDriverDetails curdriver, int txtScaleDivisor=2, int lblscaledivisor=3)
			{
				Id = Guid.NewGuid();
                Center = center;
                BorderHeight = radiusMax;
				// Fixes the panel's aspect ratio: radiusMax 135 gives BorderWidth 100, so the
				// frame is wider than it is tall.
				BorderWidth = radiusMax / 1.35f;
				maxradius = radiusMax;
				maxangle = angleMax;
				CircleDistance = Distancebetweencircle;
				canvasView = skview;

				arccolor = colorarc;

				CurrentDriver = curdriver;

				IsLampOn = false; 

				InitBorder();
				InitButtons();

				cntrlDragging = CurrentControlManagement.Nothing;
				cntrTapped = CurrentControlManagement.Nothing;

				TextScaleDivisor = txtScaleDivisor;
                LabelsScaleDivisor = lblscaledivisor;

				OvalBorderStyleFillPaint = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = OvalBorderStyleFillColor,
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true
				};

				OvalBorderStyleSelectedPaint = new SKPaint
				{
					Style = SKPaintStyle.Fill,
					Color = new SKColor(0x00, 0x94, 0xFF),
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true
				};

				// Stroke width is one sixth of Distancebetweencircle, so a distance of 12 gives
				// 2-unit outlines on the frame and all three buttons.
				OvalBorderStyleFramePaint = new SKPaint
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

				OvalBorderStyleFrameSelectedPaint = new SKPaint
				{
					Style = SKPaintStyle.Stroke,
					Color = new SKColor(0x00, 0x94, 0xFF),
					BlendMode = SKBlendMode.SrcOver,
					IsAntialias = true,
					StrokeWidth = CircleDistance / 6,
					StrokeMiter = 1,
					StrokeJoin = SKStrokeJoin.Miter,
					StrokeCap = SKStrokeCap.Butt
				};

				LabelValuePaint = new SKPaint
				{
                    Style = SKPaintStyle.Fill,
                    Color = new SKColor(0x34, 0x8E, 0xB3),
                    BlendMode = SKBlendMode.SrcOver,
                    IsAntialias = true,
                    Typeface = SKTypeface.FromFamilyName("Arial",SKTypefaceStyle.Bold),
                    TextSize = maxradius / LabelsScaleDivisor, //altezza testo
                    TextAlign = SKTextAlign.Center,
                    IsVerticalText = false,
                    TextScaleX = 1,
                    TextSkewX = 0,
				};
            }
			#endregion

            #region Layout

            /// <summary>
            /// BorderHeight is the horizontal half-extent and BorderWidth the vertical one. With
            /// Center (200,150) and radiusMax 135 the frame runs from 65 to 335 across and from 50
            /// to 250 down. DrawControl only reads the stored rectangle, so this must run again
            /// after Center or the sizes change.
            /// </summary>
            public void InitBorder()
            {
                try
                {
                    float left = (float)Center.X - BorderHeight;
                    float top = (float)Center.Y - BorderWidth;
                    float rigth = (float)Center.X + BorderHeight;
                    float bottom = (float)Center.Y + BorderWidth;

                    rectBorder = new SKRect(left, top, rigth, bottom);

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
			/// ButtonArea is two thirds of BorderHeight and is the spacing between button centers;
			/// ButtonWidth is two thirds of ButtonArea. With BorderHeight 135 and Center (200,150):
			/// ButtonArea 90 and ButtonWidth 60, so the buttons are centered at X 110, 200 and 290
			/// with 30-unit gaps. Each button is inset vertically by BorderWidth/5 = 20, spanning Y
			/// 70 to 230.
			/// </summary>
			public void InitButtons()
			{
				try
				{
					ButtonArea = BorderHeight * 2 / 3;
					ButtonWidth = ButtonArea - (ButtonArea / 3);

					float left = (float)Center.X - (ButtonWidth / 2);
					float top = (float)Center.Y - BorderWidth + (BorderWidth / 5);
					float rigth = (float)Center.X + (ButtonWidth / 2);
					float bottom = (float)Center.Y + BorderWidth - (BorderWidth / 5);

					CenterButton = new SKRect(left, top, rigth, bottom);

					if (EllipseCenterButton == null)
					{
						EllipseCenterButton = new EllipseDrawingFigure();
					}

					EllipseCenterButton.Rectangle = CenterButton;

                    float leftB = (float)Center.X - ButtonArea - ButtonWidth / 2;
                    float topB = (float)Center.Y - BorderWidth + BorderWidth / 5;
                    float rigthB = (float)Center.X - ButtonArea + ButtonWidth / 2;
                    float bottomB = (float)Center.Y + BorderWidth - BorderWidth / 5;

                    LeftButton = new SKRect(leftB, topB, rigthB, bottomB);

					if (EllipseLeftButton == null)
					{
						EllipseLeftButton = new EllipseDrawingFigure();
					}

					EllipseLeftButton.Rectangle = LeftButton;

                    float leftL = (float)Center.X + ButtonArea - ButtonWidth / 2;
                    float topL = (float)Center.Y - BorderWidth + BorderWidth / 5;
                    float rigthL = (float)Center.X + ButtonArea + ButtonWidth / 2;
                    float bottomL = (float)Center.Y + BorderWidth - BorderWidth / 5;

                    RightButton = new SKRect(leftL, topL, rigthL, bottomL);

					if (EllipseRightButton == null)
					{
						EllipseRightButton = new EllipseDrawingFigure();
					}

					EllipseRightButton.Rectangle = RightButton;
                }
                catch (Exception ex)
                {

                }
            }
			#endregion

			#region Local Methods

			/// <summary>
			/// Runs on both press and release: it requests a repaint, marks the control as tapped
			/// and raises LocationChanged, whether or not a button was hit.
			/// </summary>
			public void SetButtonTapped()
			{
				try
				{
					canvasView.InvalidateSurface();
					cntrlDragging = CurrentControlManagement.Nothing;
					cntrTapped = CurrentControlManagement.Switch;
					OnLocationChanged(this, null);
				}
				catch (Exception ex)
				{

				}
			}

			#endregion

			#region Interface Methods

			/// <summary>
			/// The frame's corner radius is height/8; a corner radius of half the height makes each
			/// button pill-shaped. Each button gets a white dot 0.3 of its height below Center.Y
			/// with radius height/7, so a 160-tall button has its dot 48 below center with radius
			/// about 22.9. The letter's baseline sits half the text size below the dot center,
			/// which places the label over the dot.
			/// </summary>
			public virtual void DrawControl(SKCanvas canvas)
			{
				try
				{

					canvas.DrawRoundRect(rectBorder, new SKSize(rectBorder.Height / 8, rectBorder.Height / 8), OvalBorderStyleFramePaint);

					canvas.DrawRoundRect(LeftButton,new SKSize(LeftButton.Height / 2, LeftButton.Height / 2), OvalBorderStyleFramePaint);
                    canvas.DrawRoundRect(CenterButton, new SKSize(CenterButton.Height / 2, CenterButton.Height / 2), OvalBorderStyleFramePaint);
                    canvas.DrawRoundRect(RightButton, new SKSize(RightButton.Height / 2, RightButton.Height / 2), OvalBorderStyleFramePaint);

                    canvas.DrawCircle(new SKPoint(Center.X - ButtonArea, Center.Y + LeftButton.Height / 2 - LeftButton.Height / 5), LeftButton.Height / 7, OvalBorderStyleFillPaint);
                    canvas.DrawCircle(new SKPoint(Center.X, Center.Y + CenterButton.Height / 2 - CenterButton.Height / 5), CenterButton.Height  / 7, OvalBorderStyleFillPaint);
                    canvas.DrawCircle(new SKPoint(Center.X + ButtonArea, Center.Y + RightButton.Height / 2 - RightButton.Height / 5), RightButton.Height / 7, OvalBorderStyleFillPaint);

                    canvas.DrawText("A", Center.X - ButtonArea ,Center.Y + LeftButton.Height / 2 - LeftButton.Height / 5 + (maxradius / LabelsScaleDivisor) / 2, LabelValuePaint);
                    canvas.DrawText("B", Center.X, Center.Y + CenterButton.Height / 2 - CenterButton.Height / 5 + (maxradius / LabelsScaleDivisor) / 2, LabelValuePaint);
                    canvas.DrawText("C", Center.X + ButtonArea, Center.Y + RightButton.Height / 2 - RightButton.Height / 5 + (maxradius / LabelsScaleDivisor) / 2, LabelValuePaint);


				}
                catch (Exception ex)
                {

                }
            }

			/// <summary>
			/// Sets isChanged only when at least one handler is attached. It raises the event with
			/// this and null, ignoring the sender and args passed in.
			/// </summary>
			protected virtual void OnLocationChanged(object sender, EventArgs e)
			{
				try
				{
					if (this.LocationChanged != null)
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
			/// The Y delta is reversed because screen Y grows downward. The result is in radians
			/// from -π to π, measured counterclockwise from the positive X axis, so a point
			/// straight above Center gives π/2.
			/// </summary>
			public float getAngleFromPoint(SKPoint locationreference)
			{
				try
				{
					float deltax = (float)(locationreference.X - Center.X);
					float deltay = (float)(Center.Y - locationreference.Y);
					return (float)Math.Atan2(deltay, deltax);
				}
				catch (Exception ex)
				{
					return 0;
				}
			}

			/// <summary>
			/// Multiplies the input by 180/π, so π gives 180. The decimal cast has no surrounding
			/// catch, so NaN or infinite input throws OverflowException.
			/// </summary>
			public decimal getDegreeToRadian(double angle)
			{		
				double degree = 180 / Math.PI;
				double radian = degree * angle;
				return (decimal)radian;
			}

			/// <summary>
			/// Multiplies the input by π/180, so 90 gives about 1.5708; the same decimal conversion
			/// rule applies.
			/// </summary>
			public decimal getRadianToDegree(double angle)
			{
				double radian = Math.PI / 180;
				double degree = angle * radian;

				return (decimal)degree;
			}

			/// <summary>
			/// Returns an offset from the origin, not from Center, so callers must add Center
			/// themselves. Sin is not negated, so positive angles point down the screen, the
			/// reverse of getAngleFromPoint; angle 0 with module 50 gives (50,0).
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
				catch (Exception ex)
				{
					
				}

				return new SKPoint(x,y);
			}

			/// <summary>
			/// A press records a button only while no button flag is set. The flags are cleared
			/// only on release, so a second press before release keeps the first choice. The left
			/// button is checked first.
			/// </summary>
			public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
			{
				switch (args.Type)
				{
					case TouchActionType.Pressed:

						if (EllipseLeftButton.IsInEllipse(location))
						{
							if (!LeftButtonTapped && !CenterButtonTapped && !RightButtonTapped)
							{
								LeftButtonTapped = true;
								CenterButtonTapped = false;
								RightButtonTapped = false;

								LastButtonPressed = 0;
							}
						}
						else if (EllipseCenterButton.IsInEllipse(location))
						{
							if (!LeftButtonTapped && !CenterButtonTapped && !RightButtonTapped)
							{
								LeftButtonTapped = false;
								CenterButtonTapped = true;
								RightButtonTapped = false;

								LastButtonPressed = 1;
							}
						}
						else if (EllipseRightButton.IsInEllipse(location))
						{
							if (!LeftButtonTapped && !CenterButtonTapped && !RightButtonTapped)
							{
								LeftButtonTapped = false;
								CenterButtonTapped = false;
								RightButtonTapped = true;

								LastButtonPressed = 2;
							}
						}

						SetButtonTapped();

					break;
					// Isreleased is set true here and never reset by this class. After a press
					// cntrTapped is Switch, so a release raises LocationChanged from this check,
					// clears the state, and then SetButtonTapped raises it again, leaving
					// cntrTapped at Switch.
					case TouchActionType.Released:

						Isreleased = true;	

					    if (cntrlDragging != CurrentControlManagement.Nothing || cntrTapped != CurrentControlManagement.Nothing)
					    {
					        OnLocationChanged(this, null);
					    }

						cntrlDragging = CurrentControlManagement.Nothing;
						cntrTapped = CurrentControlManagement.Nothing;

						LeftButtonTapped = false;
					    CenterButtonTapped = false;
					    RightButtonTapped = false;

						SetButtonTapped();

					break;
				}
			}

			/// <summary>
			/// Expresses a canvas point relative to Center in units of BorderHeight; with
			/// BorderHeight 135, a point 135 to the right of Center gives (1,0). getRelativePoint
			/// below reverses this.
			/// </summary>
			public SKPoint getCenterPoint(SKPoint relativepoint)
			{
				float x = (relativepoint.X - Center.X) / BorderHeight;
				float y = (relativepoint.Y - Center.Y) / BorderHeight;
				return new SKPoint(x, y);
			}

			public SKPoint getRelativePoint(SKPoint pointfromCenter)
			{
				float x = Center.X + pointfromCenter.X * BorderHeight;
				float y = Center.Y + pointfromCenter.Y * BorderHeight;
				return new SKPoint(x, y);
			}

			#endregion

			#region ICUstomControl implementation

			void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
			{
				ManageEvents(args, ref location);
			}

			void ICUstomControl.Draw(SKCanvas canvas)
			{
				DrawControl(canvas);
			}

			/// <summary>
			/// Reports ControlDriver.W for every instance.
			/// </summary>
			public virtual ControlDriver controltype
			{
				get
				{
					return ControlDriver.W;
				}
			}

			/// <summary>
			/// Reads and writes CurrentDriver.lastvaluedimmer, so the value stays with the driver.
			/// There is no catch here, so a null CurrentDriver throws NullReferenceException on
			/// either access.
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

			public bool Isreleased
			{
				get;
				set;
			}
			public int whitechannel
			{
				get;
				set;
			}

			#endregion

			public bool IsLampOn { get; set; }
		}
		#endregion
	}
}
