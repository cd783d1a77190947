/*
 * Builds the circadian settings page's whole layout in code, with no XAML. A background image sits
 * under a five-row grid that holds three areas: a header with back, refresh and switch controls in
 * row 1, a touch-tracked canvas in row 2, and scene buttons with a confirm button in row 3.
 * Transparent BoxViews laid over the images take the taps, so a whole cell responds, not just the
 * picture. The canvas, the refresh image, the switch image, both lamp-name labels and the error
 * label start hidden.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        #region Layout
        private Grid grid;
        /// <summary>
        /// The five row definitions get no heights here, so any row sizing is set through these
        /// fields.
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
        /// <summary>
        /// Transparent overlay on column 0 that takes the back taps in place of the back image
        /// beneath it.
        /// </summary>
        private BoxView BoxLeft;
        private Image imgLamp;
        private Label lblLampNameLandPhone;
        private Label lblLampName;
        private Image btnRefresh;
        private Image btnSwitch;
        /// <summary>
        /// Refresh tap overlay on column 2; btnSwitch is raised above it afterwards so taps on the
        /// switch reach the switch.
        /// </summary>
        private BoxView BoxRight;
        /// <summary>
        /// Touch input comes from the TouchEffect on the canvas's parent grid, not from this view.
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
        /// <summary>
        /// These columns flank the star column that holds the confirm button; their widths are not
        /// set here.
        /// </summary>
        private ColumnDefinition FooterGridColumn1;
        private ColumnDefinition FooterGridColumn2;
        private Button btnConfirmScene;
        #endregion

        /// <summary>
        /// costruisce il layout della pagina
        /// </summary>
        private void InitializeComponent()
        {
            var background = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            // griglia principale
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

            // intestazione
            colLeft = new ColumnDefinition { Width = new GridLength(80) };
            colCenter = new ColumnDefinition { Width = GridLength.Star };
            colRight = new ColumnDefinition { Width = new GridLength(80) };

            var headerGrid = new Grid { Padding = new Thickness(10) };
            headerGrid.ColumnDefinitions.Add(colLeft);
            headerGrid.ColumnDefinitions.Add(colCenter);
            headerGrid.ColumnDefinitions.Add(colRight);
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Grid.SetRow(headerGrid, 1);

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
            var switchTap = new TapGestureRecognizer();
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

            // area del canvas con i cursori
            var canvasGrid = new Grid();
            Grid.SetRow(canvasGrid, 2);
            var touchEffect = new TouchEffect { Capture = true };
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

            // scene e pulsante di conferma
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

            AddSceneButton(SceneGrid, 0, "scena_01.png", btnScene_1_Tapped, out btnScene_1, out lblScene_1, out BoxScene_1);
            AddSceneButton(SceneGrid, 1, "scena_02.png", btnScene_2_Tapped, out btnScene_2, out lblScene_2, out BoxScene_2);
            AddSceneButton(SceneGrid, 2, "scena_03.png", btnScene_3_Tapped, out btnScene_3, out lblScene_3, out BoxScene_3);
            AddSceneButton(SceneGrid, 3, "scene_01_white.png", btnScene_4_Tapped, out btnScene_4, out lblScene_4, out BoxScene_4);
            AddSceneButton(SceneGrid, 4, "other_white.png", btnScene_5_Tapped, out btnScene_5, out lblScene_5, out BoxScene_5);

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
            btnConfirmScene.Clicked += btnConfirmScene_Clicked;
            Grid.SetRow(btnConfirmScene, 0);
            Grid.SetColumn(btnConfirmScene, 1);
            FooterGrid.Children.Add(btnConfirmScene);

            bottomGrid.Children.Add(FooterGrid);
            grid.Children.Add(bottomGrid);

            var root = new Grid();
            root.Children.Add(background);
            root.Children.Add(grid);

            Content = root;
        }

        /// <summary>
        /// aggiunge alla griglia delle scene immagine, etichetta e area di tocco di una scena
        /// </summary>
        private void AddSceneButton(Grid sceneGrid, int column, string imageFile, EventHandler tapped, out Image image, out Label label, out BoxView box)
        {
            image = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = imageFile
            };
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, column);
            sceneGrid.Children.Add(image);

            label = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            sceneGrid.Children.Add(label);

            // Added last and spanning both rows, so it lies above the image and label and catches
            // taps for the whole scene cell.
            box = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(box, 2);
            Grid.SetColumn(box, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            box.GestureRecognizers.Add(tap);
            sceneGrid.Children.Add(box);
        }
    }
}
