/*
 * Builds the page's whole view tree in code: a background image under a five-row grid holding a
 * header, a touch-enabled colour canvas, and a bottom area with five scene buttons and a footer.
 * InitializeComponent creates each control and keeps it in a field, so the class's handlers can
 * later show, hide or fill it. It also wires taps, clicks, touch and paint events to handler
 * methods of the class. Most tappable areas are transparent BoxViews added after an image or label
 * in the same cell, so the box sits on top and receives the tap. The static helpers build the
 * repeated scene controls, and AddScene places them in SceneGrid, so SceneGrid must exist before
 * AddScene is called.
 */
using System;
using SkiaSharp.Views.Forms;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
	public partial class DynamicSceneSettingsColorPage : ContentPage
	{
		/// <summary>
		/// Main five-row grid. Only rows 1, 2 and 3 receive children here, so rows 0 and 4 affect
		/// the layout only through their heights.
		/// </summary>
		private Grid grid;
		/// <summary>
		/// The row definitions are created without a height and kept as fields, so other code can
		/// size the page's bands.
		/// </summary>
		private RowDefinition rw0;
		private RowDefinition rw1;
		private RowDefinition rw2;
		private RowDefinition rw3;
		private RowDefinition rw4;
		/// <summary>
		/// The two 80-unit side columns frame the header's centre column, which takes the remaining
		/// width.
		/// </summary>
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
		private Button btnConfirmScene;
		private Label lblOptions;
		private BoxView BoxViewOptions;
		private BoxView BoxOptions;
		private Button btnXConfirmScene;
		private Image btnXOptions;
		private Label lblXOptions;
		private BoxView BoxXOptions;

		/// <summary>
		/// Child order matters throughout: in a Grid cell, a child added later is drawn above
		/// earlier ones and gets touches first.
		/// </summary>
		private void InitializeComponent ()
		{
			var background = new Image { Style = GetResourceStyle ("BackroundStyle") };

			rw0 = new RowDefinition ();
			rw1 = new RowDefinition ();
			rw2 = new RowDefinition ();
			rw3 = new RowDefinition ();
			rw4 = new RowDefinition ();
			grid = new Grid { RowSpacing = 0 };
			grid.RowDefinitions.Add (rw0);
			grid.RowDefinitions.Add (rw1);
			grid.RowDefinitions.Add (rw2);
			grid.RowDefinitions.Add (rw3);
			grid.RowDefinitions.Add (rw4);

			// Header
			colLeft = new ColumnDefinition { Width = new GridLength (80) };
			colCenter = new ColumnDefinition { Width = GridLength.Star };
			colRight = new ColumnDefinition { Width = new GridLength (80) };
			var headerGrid = new Grid { Padding = new Thickness (10) };
			headerGrid.ColumnDefinitions.Add (colLeft);
			headerGrid.ColumnDefinitions.Add (colCenter);
			headerGrid.ColumnDefinitions.Add (colRight);
			// Header row 0 is star-sized for the buttons and lamp image; row 1 is auto-sized so it
			// is only as tall as lblLampName.
			headerGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			headerGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			btnBack = new Image {
				HorizontalOptions = LayoutOptions.Start,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				Source = "back.png",
				IsVisible = true
			};
			headerGrid.Children.Add (btnBack, 0, 0);

			BoxLeft = new BoxView {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			// BoxLeft covers the same cell as btnBack and is added after it, so taps anywhere in
			// the left column go to btnBack_Tapped rather than only taps on the icon.
			BoxLeft.GestureRecognizers.Add (CreateTap (btnBack_Tapped));
			headerGrid.Children.Add (BoxLeft, 0, 0);

			imgLamp = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = true
			};
			headerGrid.Children.Add (imgLamp, 1, 0);

			lblLampNameLandPhone = new Label {
				Text = "",
				FontFamily = "Arial",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				IsVisible = false
			};
			// Children.Add with left, right, top, bottom uses exclusive ends, so 0, 3, 0, 1 spans
			// all three header columns in row 0.
			headerGrid.Children.Add (lblLampNameLandPhone, 0, 3, 0, 1);

			lblLampName = new Label {
				Text = "",
				FontFamily = "Arial",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				IsVisible = false
			};
			// Spans all three columns in the auto-sized row 1 under the header icons.
			headerGrid.Children.Add (lblLampName, 0, 3, 1, 2);

			btnRefresh = new Image {
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				Source = "refresh.png",
				IsVisible = false
			};
			// btnRefresh, btnSwitch and BoxRight all share column 2, row 0.
			headerGrid.Children.Add (btnRefresh, 2, 0);

			btnSwitch = new Image {
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				Aspect = Aspect.AspectFit,
				IsVisible = false
			};
			// The lambda awaits btnSwitch_Clicked so the tap handler can run asynchronous work.
			btnSwitch.GestureRecognizers.Add (CreateTap (async (s, e) => await btnSwitch_Clicked ()));
			headerGrid.Children.Add (btnSwitch, 2, 0);

			BoxRight = new BoxView {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			BoxRight.GestureRecognizers.Add (CreateTap (btnRefresh_Tapped));
			headerGrid.Children.Add (BoxRight, 2, 0);
			// BoxRight was added after btnSwitch and would cover it. RaiseChild moves btnSwitch
			// back on top, so taps on the switch image reach its own recognizer, while the rest of
			// the cell still triggers btnRefresh_Tapped.
			headerGrid.RaiseChild (btnSwitch);

			// Header goes in column 0, row 1 of the main grid.
			grid.Children.Add (headerGrid, 0, 1);

			// Colour canvas
			var touchEffect = new TouchEffect { Capture = true };
			// The effect is attached to the wrapping grid rather than the canvas. Because the
			// canvas starts hidden, the cell still reports touches to OnTouchEffectAction.
			touchEffect.TouchAction += OnTouchEffectAction;
			var canvasGrid = new Grid ();
			canvasGrid.Effects.Add (touchEffect);
			// Hidden at first. The canvas is drawn by OnCanvasViewPaintSurface whenever it
			// repaints.
			canvasView = new SKCanvasView { IsVisible = false };
			canvasView.PaintSurface += OnCanvasViewPaintSurface;
			canvasGrid.Children.Add (canvasView);
			grid.Children.Add (canvasGrid, 0, 2);

			WaitIndicator = new ActivityIndicator {
				HorizontalOptions = LayoutOptions.Center,
				Color = Color.White,
				IsRunning = false
			};
			// WaitIndicator and lblMsgError share row 2 with the canvas and overlay it in the same
			// cell.
			grid.Children.Add (WaitIndicator, 0, 2);

			lblMsgError = new Label {
				Text = "",
				FontFamily = "Arial",
				FontAttributes = FontAttributes.Bold,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				TextColor = Color.WhiteSmoke,
				IsVisible = false
			};
			grid.Children.Add (lblMsgError, 0, 2);

			// Scenes and footer
			var bottomGrid = new Grid { RowSpacing = 0 };
			// Two equal star rows split the bottom band in half: scenes on top, footer below.
			bottomGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			bottomGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });

			SceneGrid = new Grid {
				VerticalOptions = LayoutOptions.Center,
				ColumnSpacing = 0,
				RowSpacing = 0
			};
			// Scene images use the star row and their captions the auto row beneath them.
			SceneGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			SceneGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Auto });

			// Each scene is built the same way: image, caption label, then a tap box. AddScene's
			// first argument is the zero-based column, so scene n lands in column n-1.
			btnScene_1 = CreateSceneImage ("scena_01.png");
			lblScene_1 = CreateSceneLabel ();
			BoxScene_1 = CreateSceneBox (btnScene_1_Tapped);
			AddScene (0, btnScene_1, lblScene_1, BoxScene_1);

			btnScene_2 = CreateSceneImage ("scena_02.png");
			lblScene_2 = CreateSceneLabel ();
			BoxScene_2 = CreateSceneBox (btnScene_2_Tapped);
			AddScene (1, btnScene_2, lblScene_2, BoxScene_2);

			btnScene_3 = CreateSceneImage ("scena_03.png");
			lblScene_3 = CreateSceneLabel ();
			BoxScene_3 = CreateSceneBox (btnScene_3_Tapped);
			AddScene (2, btnScene_3, lblScene_3, BoxScene_3);

			btnScene_4 = CreateSceneImage ("scene_01_white.png");
			lblScene_4 = CreateSceneLabel ();
			BoxScene_4 = CreateSceneBox (btnScene_4_Tapped);
			AddScene (3, btnScene_4, lblScene_4, BoxScene_4);

			btnScene_5 = CreateSceneImage ("other_white.png");
			lblScene_5 = CreateSceneLabel ();
			BoxScene_5 = CreateSceneBox (btnScene_5_Tapped);
			AddScene (4, btnScene_5, lblScene_5, BoxScene_5);

			// No column definitions are added to SceneGrid; its five columns come only from the
			// indices passed to AddScene.
			bottomGrid.Children.Add (SceneGrid, 0, 0);

			FooterGridColumn1 = new ColumnDefinition ();
			FooterGridColumn2 = new ColumnDefinition ();
			FooterGrid = new Grid {
				VerticalOptions = LayoutOptions.End,
				ColumnSpacing = 0,
				RowSpacing = 0,
				Padding = new Thickness (5)
			};
			FooterGrid.RowDefinitions.Add (new RowDefinition { Height = GridLength.Star });
			// Footer columns 0 and 2 get their width from FooterGridColumn1 and FooterGridColumn2,
			// which are set nowhere here. The middle column takes the remaining space.
			FooterGrid.ColumnDefinitions.Add (FooterGridColumn1);
			FooterGrid.ColumnDefinitions.Add (new ColumnDefinition { Width = GridLength.Star });
			FooterGrid.ColumnDefinitions.Add (FooterGridColumn2);

			btnConfirmScene = new Button {
				Text = "",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Style = GetResourceStyle ("GenericButtonStyle"),
				BackgroundColor = Color.FromRgb (42, 178, 0),
				IsVisible = false
			};
			// Both confirm buttons share btnConfirmScene_Clicked, so either one runs the same
			// confirmation.
			btnConfirmScene.Clicked += btnConfirmScene_Clicked;
			FooterGrid.Children.Add (btnConfirmScene, 1, 0);

			lblOptions = new Label {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End,
				TranslationY = 0,
				FontSize = Device.GetNamedSize (NamedSize.Medium, typeof (Label)),
				TextColor = Color.WhiteSmoke,
				FontFamily = "Arial",
				FontAttributes = FontAttributes.Bold,
				Text = "",
				IsVisible = false
			};
			FooterGrid.Children.Add (lblOptions, 1, 0);

			// A strip 2 units high and 100 wide, aligned to the bottom of the middle cell, under
			// the bottom-aligned lblOptions.
			BoxViewOptions = new BoxView {
				HeightRequest = 2,
				VerticalOptions = LayoutOptions.End,
				HorizontalOptions = LayoutOptions.Center,
				WidthRequest = 100,
				BackgroundColor = Color.WhiteSmoke,
				IsVisible = false
			};
			FooterGrid.Children.Add (BoxViewOptions, 1, 0);

			BoxOptions = new BoxView {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				IsVisible = false
			};
			// BoxOptions is added last in the middle cell and has no tap recognizer here, so any
			// handler must be attached elsewhere.
			FooterGrid.Children.Add (BoxOptions, 1, 0);

			btnXConfirmScene = new Button {
				Text = "",
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Style = GetResourceStyle ("GenericButtonStyle"),
				BackgroundColor = Color.FromRgb (42, 178, 0),
				IsVisible = false
			};
			btnXConfirmScene.Clicked += btnConfirmScene_Clicked;
			// The second group in column 2 repeats the middle column's confirm, icon, label and
			// overlay pattern.
			FooterGrid.Children.Add (btnXConfirmScene, 2, 0);

			btnXOptions = new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				BackgroundColor = Color.Transparent,
				Source = "settings_icon_white.png",
				IsVisible = false
			};
			FooterGrid.Children.Add (btnXOptions, 2, 0);

			lblXOptions = new Label {
				Text = "",
				FontFamily = "Arial",
				LineBreakMode = LineBreakMode.TailTruncation,
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize (NamedSize.Micro, typeof (Label)),
				TextColor = Color.WhiteSmoke,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.End,
				IsVisible = false
			};
			FooterGrid.Children.Add (lblXOptions, 2, 0);

			BoxXOptions = new BoxView {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
				IsVisible = false
			};
			FooterGrid.Children.Add (BoxXOptions, 2, 0);

			bottomGrid.Children.Add (FooterGrid, 0, 1);

			grid.Children.Add (bottomGrid, 0, 3);

			var rootGrid = new Grid ();
			// The background is added first, so it is drawn beneath the main grid in the same
			// single cell.
			rootGrid.Children.Add (background);
			rootGrid.Children.Add (grid);
			Content = rootGrid;
		}

		private static Style GetResourceStyle (string key)
		{
			// The key must exist in the application-level resources and map to a Style; any other
			// value type makes the cast throw InvalidCastException.
			return (Style)Application.Current.Resources[key];
		}

		private static TapGestureRecognizer CreateTap (EventHandler handler)
		{
			// A new recognizer is created per call, so a handler's recognizer is never shared
			// between views.
			var tap = new TapGestureRecognizer ();
			tap.Tapped += handler;
			return tap;
		}

		private static Image CreateSceneImage (string source)
		{
			return new Image {
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				BackgroundColor = Color.Transparent,
				Source = source
			};
		}

		private static Label CreateSceneLabel ()
		{
			return new Label {
				Text = "",
				FontFamily = "Arial",
				LineBreakMode = LineBreakMode.TailTruncation,
				FontAttributes = FontAttributes.None,
				FontSize = Device.GetNamedSize (NamedSize.Small, typeof (Label)),
				TextColor = Color.WhiteSmoke,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start
			};
		}

		/// <summary>
		/// Returns a transparent, cell-filling overlay whose only job is to catch taps for the
		/// given handler.
		/// </summary>
		private static BoxView CreateSceneBox (EventHandler tapped)
		{
			var box = new BoxView {
				BackgroundColor = Color.Transparent,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill
			};
			box.GestureRecognizers.Add (CreateTap (tapped));
			return box;
		}

		private void AddScene (int column, Image image, Label label, BoxView box)
		{
			SceneGrid.Children.Add (image, column, 0);
			SceneGrid.Children.Add (label, column, 1);
			// The box spans one column and both rows; for column 2 it covers column 2, rows 0–1.
			// It is added after the image and label, so it sits on top and takes taps on either.
			SceneGrid.Children.Add (box, column, column + 1, 0, 2);
		}
	}
}
