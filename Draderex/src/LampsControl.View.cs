/*
 * Builds the lamp control page's layout in code: a background image under a five-row grid holding
 * a header, a drawing canvas with a wait spinner and an error label in the same row, and a footer
 * of five scene buttons plus an options strip. Tap areas are transparent BoxViews added after the
 * image or label they cover, so they lie on top and catch taps across the whole cell. Most header
 * and footer controls start hidden, and scene labels and option texts start empty.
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
        #region Layout
        /// <summary>
        /// All five rows keep the default star height when created; only rows 1, 2 and 3 receive
        /// content here.
        /// </summary>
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
        /// <summary>
        /// The canvas starts hidden, and touches are read by a TouchEffect with Capture set on its
        /// parent grid, not on the canvas itself.
        /// </summary>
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
        /// Children added later to the same cell draw above earlier ones: BoxRight therefore covers
        /// btnRefresh, and RaiseChild brings btnSwitch back above BoxRight so its own tap fires.
        /// </summary>
        private void InitializeComponent()
        {
            // The key of this page's subscription to the app timer (App.StartTimer): pages left
            // without one share the null key and stop each other's timer.
            ClassId = nameof(LampsControl);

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
            TapGestureRecognizer refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += btnRefresh_Tapped;
            BoxRight.GestureRecognizers.Add(refreshTap);
            headerGrid.Children.Add(BoxRight);
            headerGrid.RaiseChild(btnSwitch);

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

        /// <summary>
        /// Places the icon in row 0 of SceneGrid column 'column', which runs from 0 to 4 for the
        /// five scenes.
        /// </summary>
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

        /// <summary>
        /// The label sits in row 1 under its icon, cutting long text at the tail.
        /// </summary>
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
            // Spanning both rows lets a tap on either the icon or its label reach 'tapped'.
            Grid.SetRowSpan(box, 2);
            Grid.SetColumn(box, column);
            TapGestureRecognizer tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            box.GestureRecognizers.Add(tap);
            return box;
        }
        #endregion
    }
}
