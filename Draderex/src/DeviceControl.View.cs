/*
 * Builds the device control page in code: a background image under a five-row grid, with the
 * header in row 1, the touch and drawing area in row 2, and the button table plus footer in row 3.
 * Most labels start empty and many views start hidden, for other members of the class to fill and
 * reveal. Taps are taken by transparent BoxViews laid over images and labels.
 */
using SkiaSharp.Views.Forms;
using TouchTracking;
using Xamarin.Forms;

namespace	Draderex
{
	public	partial	class	DeviceControl	:	ContentPage
	{
        #region Layout
        private Image btnBack;
        /// <summary>
        /// BoxLeft shares btnBack's cell and is added after it, so it sits on top and receives the
        /// back taps.
        /// </summary>
        private BoxView BoxLeft;
        private Image imgLamp;
        private Label lblLampNameLandPhone;
        private Label lblLampName;
        private Image btnRefresh;
        private BoxView BoxRight;
        private Label lblTitleEnOcean;
        private Label lblEnOcean1;
        private Label lblEnOcean2;
        private Label lblEnOcean3;
        private Grid Grid_EnOceanList;
        private ActivityIndicator WaitIndicator;
        private Label lblMsgError;
        /// <summary>
        /// canvasView is added last to the touch grid, so it draws over the wait indicator and
        /// error label; the touch effect on that grid sends touches to OnTouchEffectAction.
        /// </summary>
        private SKCanvasView canvasView;
        private Label lblTitleButton;
        private Label lblTitleFunction;
        private Label lblTitleDestination;
        private Label lblTitleCommand;
        private Label lblButtonA;
        private Label lblButtonFunction_A;
        private Label lblButtonDestination_A;
        private Label lblButtonCommand_A;
        private BoxView boxButtonCommand_A;
        private Image imgEditButton_A;
        private BoxView boxEditButton_A;
        private Grid Grid_Button_A;
        private Label lblButtonB;
        private Label lblButtonFunction_B;
        private Label lblButtonDestination_B;
        private Label lblButtonCommand_B;
        private BoxView boxButtonCommand_B;
        private Image imgEditButton_B;
        private BoxView boxEditButton_B;
        private Grid Grid_Button_B;
        private Label lblButtonC;
        private Label lblButtonFunction_C;
        private Label lblButtonDestination_C;
        private Label lblButtonCommand_C;
        private BoxView boxButtonCommand_C;
        private Image imgEditButton_C;
        private BoxView boxEditButton_C;
        private Grid Grid_Button_C;
        private Label lblButtonD;
        private Label lblButtonFunction_D;
        private Label lblButtonDestination_D;
        private Label lblButtonCommand_D;
        private BoxView boxButtonCommand_D;
        private Image imgEditButton_D;
        private BoxView boxEditButton_D;
        /// <summary>
        /// Grid_Button_D starts hidden, unlike the rows for buttons A to C.
        /// </summary>
        private Grid Grid_Button_D;
        private Grid ButtonsDetailsGrid;
        private Label lblOptions;
        private BoxView BoxViewOptions;
        private BoxView BoxOptions;
        private Image btnXOptions;
        private Label lblXOptions;
        private BoxView BoxXOptions;
        private Grid FooterGrid;
        private Grid grid;
        private ColumnDefinition colLeft;
        private ColumnDefinition colCenter;
        private ColumnDefinition colRight;
        /// <summary>
        /// Both footer side columns keep the default star width, so the three footer columns start
        /// equal.
        /// </summary>
        private ColumnDefinition FooterGridColumn1;
        private ColumnDefinition FooterGridColumn2;
        /// <summary>
        /// rw0 to rw4 get no height here, so each keeps the default star height and the five rows
        /// start equal; rows 0 and 4 hold no child.
        /// </summary>
        private RowDefinition rw0;
        private RowDefinition rw1;
        private RowDefinition rw2;
        private RowDefinition rw3;
        private RowDefinition rw4;
        #endregion

        private void InitializeComponent()
        {
            var backgroundImage = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            //
            // Header : back button, lamp, names, refresh button, EnOcean information
            //
            btnBack = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "back.png",
                IsVisible = true
            };

            BoxLeft = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += btnBack_Tapped;
            BoxLeft.GestureRecognizers.Add(backTap);

            imgLamp = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = true
            };

            lblLampNameLandPhone = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };

            lblLampName = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false
            };

            btnRefresh = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                BackgroundColor = Color.Transparent,
                Source = "refresh.png",
                IsVisible = false
            };

            BoxRight = new BoxView
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Transparent
            };
            var refreshTap = new TapGestureRecognizer();
            refreshTap.Tapped += btnRefresh_Tapped;
            BoxRight.GestureRecognizers.Add(refreshTap);

            lblTitleEnOcean = new Label
            {
                Text = "EnOcean:",
                TextColor = Color.WhiteSmoke,
                FontSize = 11,
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Start
            };

            lblEnOcean1 = new Label
            {
                Text = "",
                TextColor = Color.WhiteSmoke,
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Start
            };

            lblEnOcean2 = new Label
            {
                Text = "",
                TextColor = Color.WhiteSmoke,
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Start
            };

            lblEnOcean3 = new Label
            {
                Text = "",
                TextColor = Color.WhiteSmoke,
                FontSize = 11,
                HorizontalOptions = LayoutOptions.Start
            };

            Grid_EnOceanList = new Grid
            {
                IsVisible = false,
                Margin = new Thickness(15, 25, 15, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            Grid_EnOceanList.Children.Add(lblTitleEnOcean, 0, 0);
            Grid_EnOceanList.Children.Add(lblEnOcean1, 0, 1);
            Grid_EnOceanList.Children.Add(lblEnOcean2, 0, 2);
            Grid_EnOceanList.Children.Add(lblEnOcean3, 0, 3);

            var headerGrid = new Grid
            {
                Padding = new Thickness(10),
                ColumnDefinitions =
                {
                    (colLeft = new ColumnDefinition { Width = new GridLength(110) }),
                    (colCenter = new ColumnDefinition { Width = GridLength.Star }),
                    (colRight = new ColumnDefinition { Width = new GridLength(110) })
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            headerGrid.Children.Add(btnBack, 0, 0);
            headerGrid.Children.Add(BoxLeft, 0, 0);
            headerGrid.Children.Add(imgLamp, 1, 0);
            headerGrid.Children.Add(lblLampNameLandPhone, 0, 3, 0, 1);
            headerGrid.Children.Add(lblLampName, 0, 3, 1, 2);
            headerGrid.Children.Add(btnRefresh, 2, 0);
            headerGrid.Children.Add(BoxRight, 2, 0);
            headerGrid.Children.Add(Grid_EnOceanList, 2, 3, 0, 2);

            //
            // Touch area : wait indicator, error message, drawing surface
            //
            WaitIndicator = new ActivityIndicator
            {
                HorizontalOptions = LayoutOptions.Center,
                Color = Color.White,
                IsRunning = false
            };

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

            canvasView = new SKCanvasView
            {
                IsVisible = false
            };
            canvasView.PaintSurface += OnCanvasViewPaintSurface;

            var touchGrid = new Grid();
            var touchEffect = new TouchEffect { Capture = true };
            touchEffect.TouchAction += OnTouchEffectAction;
            touchGrid.Effects.Add(touchEffect);
            touchGrid.Children.Add(WaitIndicator);
            touchGrid.Children.Add(lblMsgError);
            touchGrid.Children.Add(canvasView);

            //
            // Button details : title row and buttons A ~ D
            //
            double captionSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Caption, typeof(Label));
            double microSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Micro, typeof(Label));
            double mediumSize = Xamarin.Forms.Device.GetNamedSize(NamedSize.Medium, typeof(Label));

            lblTitleButton = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = captionSize,
                TextColor = Color.WhiteSmoke,
                Text = "  ",
                Margin = new Thickness(10, 0, 20, 0)
            };

            lblTitleFunction = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = captionSize,
                TextColor = Color.WhiteSmoke,
                Text = ""
            };

            lblTitleDestination = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = captionSize,
                TextColor = Color.WhiteSmoke,
                Text = ""
            };

            lblTitleCommand = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = captionSize,
                TextColor = Color.WhiteSmoke,
                Text = ""
            };

            var titleLine = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.WhiteSmoke
            };

            var titleGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(2) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            titleGrid.Children.Add(lblTitleButton, 0, 0);
            titleGrid.Children.Add(lblTitleFunction, 1, 0);
            titleGrid.Children.Add(lblTitleDestination, 2, 0);
            titleGrid.Children.Add(lblTitleCommand, 3, 0);
            titleGrid.Children.Add(titleLine, 0, 4, 1, 2);

            // Button A
            lblButtonA = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 20, 0)
            };

            lblButtonFunction_A = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonDestination_A = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonCommand_A = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Italic,
                FontSize = microSize,
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            boxButtonCommand_A = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var commandTapA = new TapGestureRecognizer();
            commandTapA.Tapped += boxButtonCommand_A_Tapped;
            boxButtonCommand_A.GestureRecognizers.Add(commandTapA);

            imgEditButton_A = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Source = "edit.png",
                Scale = 0.5,
                IsVisible = false
            };

            boxEditButton_A = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var editTapA = new TapGestureRecognizer();
            editTapA.Tapped += boxEditButton_A_Tapped;
            boxEditButton_A.GestureRecognizers.Add(editTapA);

            var commandGridA = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            commandGridA.Children.Add(lblButtonCommand_A, 0, 0);
            commandGridA.Children.Add(boxButtonCommand_A, 0, 0);
            commandGridA.Children.Add(imgEditButton_A, 1, 0);
            commandGridA.Children.Add(boxEditButton_A, 1, 0);

            var separatorA = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.LightGray
            };

            Grid_Button_A = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid_Button_A.Children.Add(lblButtonA, 0, 0);
            Grid_Button_A.Children.Add(lblButtonFunction_A, 1, 0);
            Grid_Button_A.Children.Add(lblButtonDestination_A, 2, 0);
            Grid_Button_A.Children.Add(commandGridA, 3, 0);
            Grid_Button_A.Children.Add(separatorA, 0, 4, 1, 2);

            // Button B
            lblButtonB = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 20, 0)
            };

            lblButtonFunction_B = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonDestination_B = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonCommand_B = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Italic,
                FontSize = microSize,
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            boxButtonCommand_B = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var commandTapB = new TapGestureRecognizer();
            commandTapB.Tapped += boxButtonCommand_B_Tapped;
            boxButtonCommand_B.GestureRecognizers.Add(commandTapB);

            imgEditButton_B = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Source = "edit.png",
                Scale = 0.5,
                IsVisible = false
            };

            boxEditButton_B = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var editTapB = new TapGestureRecognizer();
            editTapB.Tapped += boxEditButton_B_Tapped;
            boxEditButton_B.GestureRecognizers.Add(editTapB);

            var commandGridB = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            commandGridB.Children.Add(lblButtonCommand_B, 0, 0);
            commandGridB.Children.Add(boxButtonCommand_B, 0, 0);
            commandGridB.Children.Add(imgEditButton_B, 1, 0);
            commandGridB.Children.Add(boxEditButton_B, 1, 0);

            var separatorB = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.LightGray
            };

            Grid_Button_B = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid_Button_B.Children.Add(lblButtonB, 0, 0);
            Grid_Button_B.Children.Add(lblButtonFunction_B, 1, 0);
            Grid_Button_B.Children.Add(lblButtonDestination_B, 2, 0);
            Grid_Button_B.Children.Add(commandGridB, 3, 0);
            Grid_Button_B.Children.Add(separatorB, 0, 4, 1, 2);

            // Button C
            lblButtonC = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 20, 0)
            };

            lblButtonFunction_C = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonDestination_C = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonCommand_C = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Italic,
                FontSize = microSize,
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            boxButtonCommand_C = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var commandTapC = new TapGestureRecognizer();
            commandTapC.Tapped += boxButtonCommand_C_Tapped;
            boxButtonCommand_C.GestureRecognizers.Add(commandTapC);

            imgEditButton_C = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Source = "edit.png",
                Scale = 0.5,
                IsVisible = false
            };

            boxEditButton_C = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var editTapC = new TapGestureRecognizer();
            editTapC.Tapped += boxEditButton_C_Tapped;
            boxEditButton_C.GestureRecognizers.Add(editTapC);

            var commandGridC = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            commandGridC.Children.Add(lblButtonCommand_C, 0, 0);
            commandGridC.Children.Add(boxButtonCommand_C, 0, 0);
            commandGridC.Children.Add(imgEditButton_C, 1, 0);
            commandGridC.Children.Add(boxEditButton_C, 1, 0);

            var separatorC = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.LightGray
            };

            Grid_Button_C = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid_Button_C.Children.Add(lblButtonC, 0, 0);
            Grid_Button_C.Children.Add(lblButtonFunction_C, 1, 0);
            Grid_Button_C.Children.Add(lblButtonDestination_C, 2, 0);
            Grid_Button_C.Children.Add(commandGridC, 3, 0);
            Grid_Button_C.Children.Add(separatorC, 0, 4, 1, 2);

            // Button D
            lblButtonD = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(10, 0, 20, 0)
            };

            lblButtonFunction_D = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonDestination_D = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            lblButtonCommand_D = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Italic,
                FontSize = microSize,
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };

            boxButtonCommand_D = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var commandTapD = new TapGestureRecognizer();
            commandTapD.Tapped += boxButtonCommand_D_Tapped;
            boxButtonCommand_D.GestureRecognizers.Add(commandTapD);

            imgEditButton_D = new Image
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Source = "edit.png",
                Scale = 0.5,
                IsVisible = false
            };

            boxEditButton_D = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var editTapD = new TapGestureRecognizer();
            editTapD.Tapped += boxEditButton_D_Tapped;
            boxEditButton_D.GestureRecognizers.Add(editTapD);

            var commandGridD = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            commandGridD.Children.Add(lblButtonCommand_D, 0, 0);
            commandGridD.Children.Add(boxButtonCommand_D, 0, 0);
            commandGridD.Children.Add(imgEditButton_D, 1, 0);
            commandGridD.Children.Add(boxEditButton_D, 1, 0);

            var separatorD = new BoxView
            {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.LightGray
            };

            Grid_Button_D = new Grid
            {
                RowSpacing = 0,
                IsVisible = false,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid_Button_D.Children.Add(lblButtonD, 0, 0);
            Grid_Button_D.Children.Add(lblButtonFunction_D, 1, 0);
            Grid_Button_D.Children.Add(lblButtonDestination_D, 2, 0);
            Grid_Button_D.Children.Add(commandGridD, 3, 0);
            Grid_Button_D.Children.Add(separatorD, 0, 4, 1, 2);

            ButtonsDetailsGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            ButtonsDetailsGrid.Children.Add(titleGrid, 0, 0);
            ButtonsDetailsGrid.Children.Add(Grid_Button_A, 0, 1);
            ButtonsDetailsGrid.Children.Add(Grid_Button_B, 0, 2);
            ButtonsDetailsGrid.Children.Add(Grid_Button_C, 0, 3);
            ButtonsDetailsGrid.Children.Add(Grid_Button_D, 0, 4);

            //
            // Footer : options
            //
            lblOptions = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TranslationY = 0,
                FontSize = mediumSize,
                TextColor = Color.WhiteSmoke,
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                Text = "",
                IsVisible = false
            };

            BoxViewOptions = new BoxView
            {
                HeightRequest = 2,
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                WidthRequest = 100,
                BackgroundColor = Color.WhiteSmoke,
                IsVisible = false
            };

            BoxOptions = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            var optionTap = new TapGestureRecognizer();
            optionTap.Tapped += btnOptionClicked;
            BoxOptions.GestureRecognizers.Add(optionTap);

            btnXOptions = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                BackgroundColor = Color.Transparent,
                Source = "settings_icon_white.png",
                IsVisible = false
            };

            lblXOptions = new Label
            {
                Text = "",
                FontFamily = "Arial",
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.None,
                FontSize = microSize,
                TextColor = Color.WhiteSmoke,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false
            };

            BoxXOptions = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            var xOptionTap = new TapGestureRecognizer();
            xOptionTap.Tapped += btnXOptionClicked;
            BoxXOptions.GestureRecognizers.Add(xOptionTap);

            FooterGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    (FooterGridColumn1 = new ColumnDefinition()),
                    new ColumnDefinition { Width = GridLength.Star },
                    (FooterGridColumn2 = new ColumnDefinition())
                }
            };
            FooterGrid.Children.Add(lblOptions, 1, 0);
            FooterGrid.Children.Add(BoxViewOptions, 1, 0);
            FooterGrid.Children.Add(BoxOptions, 1, 0);
            FooterGrid.Children.Add(btnXOptions, 2, 0);
            FooterGrid.Children.Add(lblXOptions, 2, 0);
            FooterGrid.Children.Add(BoxXOptions, 2, 0);

            var bottomGrid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            bottomGrid.Children.Add(ButtonsDetailsGrid, 0, 0);
            bottomGrid.Children.Add(FooterGrid, 0, 1);

            //
            // Page
            //
            grid = new Grid
            {
                RowSpacing = 0,
                RowDefinitions =
                {
                    (rw0 = new RowDefinition()),
                    (rw1 = new RowDefinition()),
                    (rw2 = new RowDefinition()),
                    (rw3 = new RowDefinition()),
                    (rw4 = new RowDefinition())
                }
            };
            grid.Children.Add(headerGrid, 0, 1);
            grid.Children.Add(touchGrid, 0, 2);
            grid.Children.Add(bottomGrid, 0, 3);

            var pageGrid = new Grid();
            pageGrid.Children.Add(backgroundImage);
            pageGrid.Children.Add(grid);

            Content = pageGrid;
        }
    }

}
