/*
 * Builds the page's view tree in code: a header, a touch-enabled drawing canvas with wait and
 * error overlays, five scene choices and a confirm button. Most taps land on transparent BoxViews
 * laid over images, while the switch image is raised above the refresh box so it gets its own
 * taps.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        private Grid grid;
        /// <summary>
        /// No heights are set for these rows here; they stay as fields so their sizes can be
        /// changed after construction.
        /// </summary>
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
        /// <summary>
        /// Starts hidden; its parent grid's TouchEffect, with Capture on, sends touches to
        /// OnTouchEffectAction.
        /// </summary>
        private SKCanvasView canvasView;
        private ActivityIndicator WaitIndicator;
        private Label lblMsgError;
        private Grid SceneGrid;
        private Image btnScene_1;
        private Label lblScene_1;
        /// <summary>
        /// Spans both scene rows, so tapping either the icon or the label triggers the scene
        /// handler.
        /// </summary>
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
        private Button btnConfirmScene;

        private void InitializeComponent()
        {
            var rootGrid = new Grid();

            var background = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };
            rootGrid.Children.Add(background);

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

            // Header
            colLeft = new ColumnDefinition { Width = new GridLength(80) };
            colCenter = new ColumnDefinition { Width = GridLength.Star };
            colRight = new ColumnDefinition { Width = new GridLength(80) };

            var headerGrid = new Grid { Padding = new Thickness(10) };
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
            var backTap = new TapGestureRecognizer();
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
            TapGestureRecognizer switchTap = new TapGestureRecognizer();
            switchTap.Tapped += async (s, e) => await btnSwitch_Clicked();
            btnSwitch.GestureRecognizers.Add(switchTap);
            headerGrid.Children.Add(btnSwitch);

            BoxRight = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Transparent
            };
            Grid.SetColumn(BoxRight, 2);
            var refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += btnRefresh_Tapped;
            BoxRight.GestureRecognizers.Add(refreshTap);
            headerGrid.Children.Add(BoxRight);
            headerGrid.RaiseChild(btnSwitch);

            grid.Children.Add(headerGrid);

            // Drawing surface
            var touchGrid = new Grid();
            Grid.SetRow(touchGrid, 2);
            var touchEffect = new TouchEffect { Capture = true };
            touchEffect.TouchAction += OnTouchEffectAction;
            touchGrid.Effects.Add(touchEffect);

            canvasView = new SKCanvasView { IsVisible = false };
            canvasView.PaintSurface += OnCanvasViewPaintSurface;
            touchGrid.Children.Add(canvasView);
            grid.Children.Add(touchGrid);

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

            // Scenes and footer
            var bottomGrid = new Grid { RowSpacing = 0 };
            Grid.SetRow(bottomGrid, 3);
            bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            bottomGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            SceneGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                ColumnSpacing = 0,
                RowSpacing = 0
            };
            Grid.SetRow(SceneGrid, 0);
            SceneGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            SceneGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            double smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            btnScene_1 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "scena_01.png"
            };
            Grid.SetRow(btnScene_1, 0);
            Grid.SetColumn(btnScene_1, 0);
            SceneGrid.Children.Add(btnScene_1);

            lblScene_1 = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblScene_1, 1);
            Grid.SetColumn(lblScene_1, 0);
            SceneGrid.Children.Add(lblScene_1);

            BoxScene_1 = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(BoxScene_1, 2);
            Grid.SetColumn(BoxScene_1, 0);
            var scene1Tap = new TapGestureRecognizer();
            scene1Tap.Tapped += btnScene_1_Tapped;
            BoxScene_1.GestureRecognizers.Add(scene1Tap);
            SceneGrid.Children.Add(BoxScene_1);

            btnScene_2 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "scena_02.png"
            };
            Grid.SetRow(btnScene_2, 0);
            Grid.SetColumn(btnScene_2, 1);
            SceneGrid.Children.Add(btnScene_2);

            lblScene_2 = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblScene_2, 1);
            Grid.SetColumn(lblScene_2, 1);
            SceneGrid.Children.Add(lblScene_2);

            BoxScene_2 = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(BoxScene_2, 2);
            Grid.SetColumn(BoxScene_2, 1);
            var scene2Tap = new TapGestureRecognizer();
            scene2Tap.Tapped += btnScene_2_Tapped;
            BoxScene_2.GestureRecognizers.Add(scene2Tap);
            SceneGrid.Children.Add(BoxScene_2);

            btnScene_3 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "scena_03.png"
            };
            Grid.SetRow(btnScene_3, 0);
            Grid.SetColumn(btnScene_3, 2);
            SceneGrid.Children.Add(btnScene_3);

            lblScene_3 = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblScene_3, 1);
            Grid.SetColumn(lblScene_3, 2);
            SceneGrid.Children.Add(lblScene_3);

            BoxScene_3 = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(BoxScene_3, 2);
            Grid.SetColumn(BoxScene_3, 2);
            var scene3Tap = new TapGestureRecognizer();
            scene3Tap.Tapped += btnScene_3_Tapped;
            BoxScene_3.GestureRecognizers.Add(scene3Tap);
            SceneGrid.Children.Add(BoxScene_3);

            btnScene_4 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "scene_01_white.png"
            };
            Grid.SetRow(btnScene_4, 0);
            Grid.SetColumn(btnScene_4, 3);
            SceneGrid.Children.Add(btnScene_4);

            lblScene_4 = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblScene_4, 1);
            Grid.SetColumn(lblScene_4, 3);
            SceneGrid.Children.Add(lblScene_4);

            BoxScene_4 = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(BoxScene_4, 2);
            Grid.SetColumn(BoxScene_4, 3);
            var scene4Tap = new TapGestureRecognizer();
            scene4Tap.Tapped += btnScene_4_Tapped;
            BoxScene_4.GestureRecognizers.Add(scene4Tap);
            SceneGrid.Children.Add(BoxScene_4);

            btnScene_5 = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "other_white.png"
            };
            Grid.SetRow(btnScene_5, 0);
            Grid.SetColumn(btnScene_5, 4);
            SceneGrid.Children.Add(btnScene_5);

            lblScene_5 = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = smallFontSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblScene_5, 1);
            Grid.SetColumn(lblScene_5, 4);
            SceneGrid.Children.Add(lblScene_5);

            BoxScene_5 = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(BoxScene_5, 2);
            Grid.SetColumn(BoxScene_5, 4);
            var scene5Tap = new TapGestureRecognizer();
            scene5Tap.Tapped += btnScene_5_Tapped;
            BoxScene_5.GestureRecognizers.Add(scene5Tap);
            SceneGrid.Children.Add(BoxScene_5);

            bottomGrid.Children.Add(SceneGrid);

            FooterGridColumn1 = new ColumnDefinition();
            FooterGridColumn2 = new ColumnDefinition();

            FooterGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(5)
            };
            Grid.SetRow(FooterGrid, 1);
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            FooterGrid.ColumnDefinitions.Add(FooterGridColumn1);
            FooterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterGrid.ColumnDefinitions.Add(FooterGridColumn2);

            btnConfirmScene = new Button
            {
                Text = "",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["GenericButtonStyle"]
            };
            btnConfirmScene.BackgroundColor = Color.FromRgb(42, 178, 0);
            btnConfirmScene.IsVisible = true;
            Grid.SetRow(btnConfirmScene, 0);
            Grid.SetColumn(btnConfirmScene, 1);
            btnConfirmScene.Clicked += btnConfirmScene_Clicked;
            FooterGrid.Children.Add(btnConfirmScene);

            bottomGrid.Children.Add(FooterGrid);
            grid.Children.Add(bottomGrid);

            rootGrid.Children.Add(grid);
            Content = rootGrid;
        }
    }
}
