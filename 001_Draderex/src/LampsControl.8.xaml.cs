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
        #region Layout
        private Grid grid;
        private RowDefinition rw0;
        private RowDefinition rw1;
        private RowDefinition rw2;
        private RowDefinition rw3;
        private RowDefinition rw4;
        private ColumnDefinition colLeft;
        private ColumnDefinition colCenter;
        private ColumnDefinition colRight;
        private Image btnBack;
        private BoxView BoxLeft;
        private Image imgLamp;
        private Label lblLampNameLandPhone;
        private Label lblLampName;
        private Image btnRefresh;
        private Image btnSwitch;
        private BoxView BoxRight;
        private SKCanvasView canvasView;
        private ActivityIndicator WaitIndicator;
        private Label lblMsgError;
        private Grid SceneGrid;
        private Image btnScene_1;
        private Label lblScene_1;
        private BoxView BoxScene_1;
        private Image btnScene_2;
        private Label lblScene_2;
        private BoxView BoxScene_2;
        private Image btnScene_3;
        private Label lblScene_3;
        private BoxView BoxScene_3;
        private Image btnScene_4;
        private Label lblScene_4;
        private BoxView BoxScene_4;
        private Image btnScene_5;
        private Label lblScene_5;
        private BoxView BoxScene_5;
        private Grid FooterGrid;
        private ColumnDefinition FooterGridColumn1;
        private ColumnDefinition FooterGridColumn2;
        private Label lblOptions;
        private BoxView BoxViewOptions;
        private BoxView BoxOptions;
        private Image btnXOptions;
        private Label lblXOptions;
        private BoxView BoxXOptions;

        /// <summary>
        /// Rows 0 and 4 hold no content. All five rows keep the default star height, so each takes
        /// a fifth of the page.
        /// </summary>
        private void InitializeComponent()
        {
            //Background
            Image background = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            //Main grid
            rw0 = new RowDefinition();
            rw1 = new RowDefinition();
            rw2 = new RowDefinition();
            rw3 = new RowDefinition();
            rw4 = new RowDefinition();
            grid = new Grid { RowSpacing = 0 };
            grid.RowDefinitions.Add(rw0);
            grid.RowDefinitions.Add(rw1);
            grid.RowDefinitions.Add(rw2);
            grid.RowDefinitions.Add(rw3);
            grid.RowDefinitions.Add(rw4);

            //Header
            colLeft = new ColumnDefinition { Width = new GridLength(80) };
            colCenter = new ColumnDefinition { Width = GridLength.Star };
            colRight = new ColumnDefinition { Width = new GridLength(80) };
            Grid headerGrid = new Grid { Padding = new Thickness(10) };
            Grid.SetRow(headerGrid, 1);
            headerGrid.ColumnDefinitions.Add(colLeft);
            headerGrid.ColumnDefinitions.Add(colCenter);
            headerGrid.ColumnDefinitions.Add(colRight);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            btnBack = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "back.png",
                IsVisible = true
            };
            Grid.SetRow(btnBack, 0);
            Grid.SetColumn(btnBack, 0);
            headerGrid.Children.Add(btnBack);

            BoxLeft = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(BoxLeft, 0);
            TapGestureRecognizer backTap = new TapGestureRecognizer();
            backTap.Tapped += btnBack_Tapped;
            BoxLeft.GestureRecognizers.Add(backTap);
            headerGrid.Children.Add(BoxLeft);

            imgLamp = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = true
            };
            Grid.SetRow(imgLamp, 0);
            Grid.SetColumn(imgLamp, 1);
            headerGrid.Children.Add(imgLamp);

            lblLampNameLandPhone = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            Grid.SetRow(lblLampNameLandPhone, 0);
            Grid.SetColumnSpan(lblLampNameLandPhone, 3);
            headerGrid.Children.Add(lblLampNameLandPhone);

            lblLampName = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };
            Grid.SetRow(lblLampName, 1);
            Grid.SetColumnSpan(lblLampName, 3);
            headerGrid.Children.Add(lblLampName);

            btnRefresh = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "refresh.png",
                IsVisible = false
            };
            Grid.SetRow(btnRefresh, 0);
            Grid.SetColumn(btnRefresh, 2);
            headerGrid.Children.Add(btnRefresh);

            btnSwitch = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                IsVisible = false
            };
            Grid.SetRow(btnSwitch, 0);
            Grid.SetColumn(btnSwitch, 2);
            headerGrid.Children.Add(btnSwitch);

            BoxRight = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(BoxRight, 2);
            TapGestureRecognizer refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += btnRefresh_Tapped;
            BoxRight.GestureRecognizers.Add(refreshTap);
            headerGrid.Children.Add(BoxRight);

            grid.Children.Add(headerGrid);

            //Canvas
            Grid canvasGrid = new Grid();
            Grid.SetRow(canvasGrid, 2);
            TouchEffect touchEffect = new TouchEffect { Capture = true };
            touchEffect.TouchAction += OnTouchEffectAction;
            canvasGrid.Effects.Add(touchEffect);
            canvasView = new SKCanvasView { IsVisible = false };
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            canvasGrid.Children.Add(canvasView);
            grid.Children.Add(canvasGrid);

            WaitIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White,
                IsRunning = false
            };
            Grid.SetRow(WaitIndicator, 2);
            grid.Children.Add(WaitIndicator);

            lblMsgError = new Label
            {
                Margin = new Thickness(15),
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke,
                IsVisible = false
            };
            Grid.SetRow(lblMsgError, 2);
            grid.Children.Add(lblMsgError);

            //Footer
            Grid footerContainer = new Grid { RowSpacing = 0 };
            Grid.SetRow(footerContainer, 3);
            footerContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            footerContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            SceneGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(SceneGrid, 0);
            SceneGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            SceneGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            btnScene_1 = CreateSceneButton(0, "scena_01.png");
            lblScene_1 = CreateSceneLabel(0);
            BoxScene_1 = CreateSceneBox(0, btnScene_1_Tapped);
            btnScene_2 = CreateSceneButton(1, "scena_02.png");
            lblScene_2 = CreateSceneLabel(1);
            BoxScene_2 = CreateSceneBox(1, btnScene_2_Tapped);
            btnScene_3 = CreateSceneButton(2, "scena_03.png");
            lblScene_3 = CreateSceneLabel(2);
            BoxScene_3 = CreateSceneBox(2, btnScene_3_Tapped);
            btnScene_4 = CreateSceneButton(3, "scene_01_white.png");
            lblScene_4 = CreateSceneLabel(3);
            BoxScene_4 = CreateSceneBox(3, btnScene_4_Tapped);
            btnScene_5 = CreateSceneButton(4, "other_white.png");
            lblScene_5 = CreateSceneLabel(4);
            BoxScene_5 = CreateSceneBox(4, btnScene_5_Tapped);

            SceneGrid.Children.Add(btnScene_1);
            SceneGrid.Children.Add(lblScene_1);
            SceneGrid.Children.Add(BoxScene_1);
            SceneGrid.Children.Add(btnScene_2);
            SceneGrid.Children.Add(lblScene_2);
            SceneGrid.Children.Add(BoxScene_2);
            SceneGrid.Children.Add(btnScene_3);
            SceneGrid.Children.Add(lblScene_3);
            SceneGrid.Children.Add(BoxScene_3);
            SceneGrid.Children.Add(btnScene_4);
            SceneGrid.Children.Add(lblScene_4);
            SceneGrid.Children.Add(BoxScene_4);
            SceneGrid.Children.Add(btnScene_5);
            SceneGrid.Children.Add(lblScene_5);
            SceneGrid.Children.Add(BoxScene_5);
            footerContainer.Children.Add(SceneGrid);

            FooterGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(5)
            };
            Grid.SetRow(FooterGrid, 1);
            FooterGridColumn1 = new ColumnDefinition();
            FooterGridColumn2 = new ColumnDefinition();
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            FooterGrid.ColumnDefinitions.Add(FooterGridColumn1);
            FooterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterGrid.ColumnDefinitions.Add(FooterGridColumn2);

            lblOptions = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TranslationY = 0,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.WhiteSmoke,
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                Text = "",
                IsVisible = false
            };
            Grid.SetRow(lblOptions, 0);
            Grid.SetColumn(lblOptions, 1);
            FooterGrid.Children.Add(lblOptions);

            BoxViewOptions = new BoxView
            {
                HeightRequest = 2,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                BackgroundColor = Color.WhiteSmoke,
                IsVisible = false
            };
            Grid.SetRow(BoxViewOptions, 0);
            Grid.SetColumn(BoxViewOptions, 1);
            FooterGrid.Children.Add(BoxViewOptions);

            BoxOptions = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(BoxOptions, 0);
            Grid.SetColumn(BoxOptions, 1);
            FooterGrid.Children.Add(BoxOptions);

            btnXOptions = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                Source = "settings_icon_white.png",
                IsVisible = false
            };
            Grid.SetRow(btnXOptions, 0);
            Grid.SetColumn(btnXOptions, 2);
            FooterGrid.Children.Add(btnXOptions);

            lblXOptions = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false
            };
            Grid.SetRow(lblXOptions, 0);
            Grid.SetColumn(lblXOptions, 2);
            FooterGrid.Children.Add(lblXOptions);

            BoxXOptions = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(BoxXOptions, 0);
            Grid.SetColumn(BoxXOptions, 2);
            FooterGrid.Children.Add(BoxXOptions);

            footerContainer.Children.Add(FooterGrid);
            grid.Children.Add(footerContainer);

            Grid root = new Grid();
            root.Children.Add(background);
            root.Children.Add(grid);
            Content = root;
        }

        private Image CreateSceneButton(int column, string icon)
        {
            Image button = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = icon
            };
            Grid.SetRow(button, 0);
            Grid.SetColumn(button, column);
            return button;
        }

        private Label CreateSceneLabel(int column)
        {
            Label label = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            return label;
        }

        private BoxView CreateSceneBox(int column, EventHandler tapped)
        {
            BoxView box = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            // The box spans icon and label rows and is added after them, so a tap on either
            // reaches this handler.
            Grid.SetRowSpan(box, 2);
            Grid.SetColumn(box, column);
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            box.GestureRecognizers.Add(tap);
            return box;
        }
        #endregion

        public LampsControl(PageModel mCurrentPage)
        {
            InitializeComponent();

            // Without page data the error label is shown and the constructor stops here.
            // CurrentPage is then not assigned and Checklamp never runs.
            if (mCurrentPage.CurrentPageDraderex == null || mCurrentPage.CurrentPageDraderex.LampsInScene == null)
            {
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
            // Awaiting the update first means Checklamp sees the refreshed values.
            await UpdateControlValue();
            Checklamp();
        }

        #region canvasView_PaintSurface
        void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            SKImageInfo info = args.Info;
            SKSurface surface = args.Surface;
            SKCanvas canvas = surface.Canvas;

            // Scales about the top-left corner, so every fixed coordinate below grows by about
            // 1.06% horizontally and 0.19% vertically. For example, x 140 lands near 141.5.
            float mHScale = 1.0106f;
            float mVScale = 1.0019f;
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
            // All geometry uses fixed coordinates centred on (140,140) and does not follow
            // info.Width or info.Height.
            canvas.DrawCircle(140, 140, 125, whitePaint);

            // The getStroke result picks the ring: 55 gives a dark 50px ring, 95 a grey 75px ring,
            // and anything else a white fill. A value of 1 draws no ring at all.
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
            // Both stages are reset to 0 on every repaint, not only on first draw.
            CurrentPage.CurrentStage = 0;
            // Worked example: a max level of 75.0 gives ResultMaxLevel 750 and CircleSizeAngle
            // 360*750/1000 = 270. The arc then starts at 180-135 = 45 and sweeps 270, centred on
            // 180 degrees. Integer division drops any fraction.
            double mLevel = LampsControlCircleCanvasViewViewModel.GetLevel(CurrentPage.CurrentSelectedLamp.DriverLevel);
            if (mLevel > 0)
            {
                mLevel = Convert.ToDouble(Math.Round(mLevel, 0).ToString());
                double CirclePrc = mLevel / 100;
                int ResultMaxLevel = (int)(LampsControlCircleCanvasViewViewModel.GetMaxLevel(CurrentPage.CurrentSelectedLamp.DriverLightThreshold, CurrentPage.CurrentSelectedLamp.DriverMaxLevel) * 10);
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

                // Text colour stays SKColor.Empty unless stroke is 1. Then it uses c.Item2, or
                // orange when that is null.
                whitePaint.Color = (stroke == 1) 
                    ? Color.FromRgb(255, 151, 0).ToSKColor() != null
                       ? c2==null? Color.FromRgb(255, 151, 0).ToSKColor(): c2
                       : SKColor.Empty
                    : SKColor.Empty;

                whitePaint.StrokeWidth = c.Item1;

                // Digit positions come from this rect: MidX = 70 and MidY = 70. Tens go near x 30
                // and units near x 90, both at y 100 before scaling.
                SKRect rectutemp = new SKRect(1, 2, 139, 138);
                canvas.DrawBitmap(new SKBitmap(), rectutemp);
                if (mLevel > 0)
                {
                    whitePaint.Style = SKPaintStyle.Stroke;
                    // Splitting on '0' separates the two digits: "07" gives print1 "" and print2
                    // "7", and "40" gives print1 "4" and print2 "".
                    string[] printArray = sprite.ToString().Split('0');
                    String print1 = printArray[0];
                    String print2 = printArray[printArray.Length - 1];

                    if (sprite.ToString() != 100.ToString())
                    {
                        whitePaint.TextSize = c.Item2!=null?75:35;
                        if (print2.ToString() != "")
                        {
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
                        // "100" is drawn whole at size 55, shifted 47 left so three digits fit.
                        whitePaint.TextSize = 55;
                        whitePaint.IsAntialias = true;
                        canvas.DrawText(sprite, rectutemp.MidX - 47, rectutemp.MidY + 25, whitePaint);
                    }
                }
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

            Animation animation = new Animation(
                        (v) => BoxViewOptions.TranslationY = v,
                        BoxViewOptions.TranslationY, 0,
                        Easing.SinIn);
            // Both animations commit under the handle "MyAnimation" on this page, so starting one
            // stops the other if it is still running.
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
            // On finish the underline is placed at 200, not the 120 it animates toward.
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
