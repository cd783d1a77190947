/*
 * Draws the page's round level dial and drives its options panel and scene buttons. The
 * constructor needs a page model with CurrentPageDraderex and its LampsInScene set. Otherwise it
 * only shows the error label. Each repaint reads the selected lamp's level and maximum from
 * CurrentPage and the look from getStroke and getSizeColorLevels. From these it draws a background
 * disc, an optional ring, an arc and the level digits. Refresh, the scene buttons and the options
 * panel call into UpdateControlValue, Checklamp and UpdateScene.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using TouchTracking;
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        // Members of another program (its PageModel / UpdateScene / LampsControlCircleCanvasViewViewModel),
        // cut unchanged from LampsControl.View.cs; the page uses the handlers of the same names in .Buttons.cs and .Bluetooth.cs.

        public LampsControl(PageModel mCurrentPage)
        {
            InitializeComponent();

            if (mCurrentPage.CurrentPageDraderex == null || mCurrentPage.CurrentPageDraderex.LampsInScene == null)
            {
                // Returns before CurrentPage and CurrentPageDraderex are assigned, so Checklamp
                // and the footer check do not run.
                lblMsgError.IsVisible = true;
                return;
            }

            CurrentPage = mCurrentPage;
            CurrentPageDraderex = mCurrentPage.CurrentPageDraderex;

            Checklamp();

            //Lumx check
            string Mdl = String.Empty;
            if (CurrentPage.CurrentLamp != null)
                try { Mdl = CurrentPage.CurrentLamp.Model.Substring(0, 4).ToUpper(); } catch { }

            if (Mdl == Constants.STRG_LX)
                FooterGrid.IsVisible = false;
        }

        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            await Navigation.PopAsync();
        }

        //Refresh lamp status
        private async void btnRefresh_Tapped(object sender, EventArgs e)
        {
            // Checklamp runs only after the control values have been updated.
            await UpdateControlValue();
            Checklamp();
        }

        #region canvasView_PaintSurface
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            float mHScale = 1.0106f;
            float mVScale = 1.0019f;
            // The scale is anchored at the origin, so all the fixed coordinates below (centre
            // 140,140) stretch slightly to the right and downward.
            canvas.Scale(mHScale, mVScale, 0, 0);

            // AntiAlias option
            SKPaint antiAlias = new SKPaint()
            {
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High
            };

            //White circle around
            SKPaint whitePaint = new SKPaint()
            {
                Color = SKColor.Parse("#FFFFFF"),
                IsAntialias = true,
                StrokeWidth = 0,
                Style = SKPaintStyle.Fill
            };
            canvas.DrawCircle(140, 140, 125, whitePaint);

            // The getStroke values 55 and 95 select a ring drawn as a 50- or 75-wide stroke. Any
            // other value gives a white filled disc. A value of 1 skips this second circle
            // entirely.
            var stroke = getStroke();
            if (stroke == 55)
            {
                whitePaint.Color = Color.FromHex("#2f2d34").ToSKColor();
                whitePaint.Style = SKPaintStyle.Stroke;
                whitePaint.StrokeWidth = 50f;
            }
            else if (stroke == 95)
            {
                whitePaint.Color = Color.FromHex("#585759").ToSKColor();
                whitePaint.Style = SKPaintStyle.Stroke;
                whitePaint.StrokeWidth = 75f;
            }
            else
            {
                whitePaint.Color = SKColor.Parse("#FFFFFF");
                whitePaint.IsAntialias = true;
                whitePaint.StrokeWidth = 0f;
                whitePaint.Style = SKPaintStyle.Fill;
            }
            if(stroke != 1)
                canvas.DrawCircle(140, 140, 110, whitePaint);

            //Add note: 20/01/20 - Begin
            CurrentPage.InitialStage = 0;
            CurrentPage.CurrentStage = 0;
            // With a level of 0 or below, only the background circles are drawn: no arc and no
            // digits.
            double mLevel = LampsControlCircleCanvasViewViewModel.GetLevel(CurrentPage.CurrentSelectedLamp.DriverLevel);
            if (mLevel > 0)
            {
                mLevel = Convert.ToDouble(Math.Round(mLevel, 0).ToString());
                double CirclePrc = mLevel / 100;
                int ResultMaxLevel = (int)(LampsControlCircleCanvasViewViewModel.GetMaxLevel(CurrentPage.CurrentSelectedLamp.DriverLightThreshold, CurrentPage.CurrentSelectedLamp.DriverMaxLevel) * 10);
                // Integer arithmetic: if GetMaxLevel returns 50, ResultMaxLevel is 500 and the arc
                // spans 360*500/1000 = 180 degrees.
                int CircleSizeAngle = 360 * ResultMaxLevel / 1000;

                stroke = getStroke();
                if(stroke==55)
                    whitePaint = new SKPaint
                    {
                        Color = Color.FromHex("#585759").ToSKColor(),
                        IsAntialias = true,
                        StrokeWidth = 50f,
                        Style = SKPaintStyle.Stroke
                    };
                else
                    whitePaint = new SKPaint
                    {
                        Color = Color.FromRgb(255, 151, 0).ToSKColor(),
                        IsAntialias = true,
                        StrokeWidth = 20f,
                        Style = SKPaintStyle.Fill
                    };

                if(stroke!=1)
                    canvas.DrawArc(new SKRect(30f, 30f, 251f, 250f), 180 - (CircleSizeAngle / 2), CircleSizeAngle, true, whitePaint);

                //Current
                var c = getSizeColorLevels();
                var c2 = c.Item2;

                //Aux
                string sprite = (mLevel < 10) ? "0" + Math.Round(mLevel, 0) : "" + Math.Round(mLevel, 0);

                // Only when getStroke is 1 does the text get a colour: c.Item2, or orange when
                // that is null. For every other stroke the colour is SKColor.Empty.
                whitePaint.Color = (stroke == 1) 
                    ? Color.FromRgb(255, 151, 0).ToSKColor() != null
                       ? c2==null? Color.FromRgb(255, 151, 0).ToSKColor(): c2
                       : SKColor.Empty
                    : SKColor.Empty;

                whitePaint.StrokeWidth = c.Item1;

                // The rectangle's centre is (70,70), and every digit position below is offset from
                // it.
                SKRect rectutemp = new SKRect(1, 2, 139, 138);
                canvas.DrawBitmap(new SKBitmap(), rectutemp);
                if (mLevel > 0)
                {
                    whitePaint.Style = SKPaintStyle.Stroke;
                    // Splitting on '0' separates the digits around a zero. "07" gives print1 ""
                    // and print2 "7". "20" gives print1 "2" and print2 "".
                    string[] printArray = sprite.ToString().Split('0');
                    String print1 = printArray[0];
                    String print2 = printArray[printArray.Length - 1];

                    if (sprite.ToString() != 100.ToString())
                    {
                        // The digits are drawn at size 75 when getSizeColorLevels supplied a
                        // colour, and at size 35 otherwise.
                        whitePaint.TextSize = c.Item2!=null?75:35;
                        if (print2.ToString() != "")
                        {
                            // A non-empty second part is drawn 20 right of centre; an empty one is
                            // drawn at 15.
                            canvas.DrawText("" + print2, rectutemp.MidX + 20, rectutemp.MidY + 30, whitePaint);
                        }
                        else
                        {
                            canvas.DrawText("" + print2, rectutemp.MidX + 15, rectutemp.MidY + 30, whitePaint);
                        }
                        if (print1.ToString() != "")
                        {
                            canvas.DrawText("" + print1, rectutemp.MidX - 40, rectutemp.MidY + 30, whitePaint);
                        }
                    }
                    else
                    {
                        // A level of 100 is drawn as one string at size 55, further left, so that
                        // the three digits fit.
                        whitePaint.TextSize = 55;
                        whitePaint.IsAntialias = true;
                        canvas.DrawText(sprite, rectutemp.MidX - 47, rectutemp.MidY + 25, whitePaint);
                    }
                }
                // These settings are applied after all the text on this pass has been drawn.
                whitePaint.TextAlign = SKTextAlign.Center;
                whitePaint.TextSize = 26;
            }
            //Add note: 20/01/20 - End
        }
        #endregion

        #region Options
        //Open Menu options
        private void btnSwitch_Tapped(object sender, EventArgs e)
        {
            lblOptions.IsVisible = false;
            BoxOptions.IsVisible = false;

            btnRefresh.IsVisible = false;
            btnSwitch.IsVisible = false;

            // Slides the options box from its current offset up to 0 over 250 ms at 16 ms steps.
            // The finished callback pins it at 0.
            Animation animation = new Animation(
                        (v) => BoxViewOptions.TranslationY = v,
                        BoxViewOptions.TranslationY, 0,
                        Easing.SinIn);
            // Both open and close commit under the handle "MyAnimation". Starting one therefore
            // aborts the other if it is still running.
            animation.Commit(this, "MyAnimation", 16, 250, Easing.CubicInOut, (v, c) => BoxViewOptions.TranslationY = 0, () => false);

            lblXOptions.IsVisible = true;
            BoxXOptions.IsVisible = true;

            BoxViewOptions.IsVisible = true;
        }

        //Close Menu options
        private void btnXOptions_Tapped(object sender, EventArgs e)
        {
            Animation animation = new Animation(
                        (v) => BoxViewOptions.TranslationY = v,
                        BoxViewOptions.TranslationY, 120,
                        Easing.SinIn);
            // The tween ends at 120, but the finished callback then sets the offset to 200. The
            // repeat callback returns true.
            animation.Commit(this, "MyAnimation", 16, 250, Easing.CubicInOut, (v, c) => BoxViewOptions.TranslationY = 200, () => true);

            lblOptions.IsVisible = true;
            BoxOptions.IsVisible = true;

            btnRefresh.IsVisible = true;
            btnSwitch.IsVisible = true;

            lblXOptions.IsVisible = false;
            BoxXOptions.IsVisible = false;
        }

        #endregion

        #region Scenes

        private async void btnScene_1_Tapped(object sender, EventArgs e)
        {
            // Each scene button passes its fixed scene name to UpdateScene and awaits it.
            await UpdateScene("Scene_1");
        }

        private async void btnScene_2_Tapped(object sender, EventArgs e)
        {
            await UpdateScene("Scene_2");
        }

        private async void btnScene_3_Tapped(object sender, EventArgs e)
        {
            await UpdateScene("Scene_3");
        }

        private async void btnScene_4_Tapped(object sender, EventArgs e)
        {
            await UpdateScene("Scene_4");
        }

        private async void btnScene_5_Tapped(object sender, EventArgs e)
        {
            await UpdateScene("Scene_5");
        }

        #endregion
    }
}
