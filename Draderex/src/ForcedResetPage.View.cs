/*
 * Builds the page's whole view tree in code and keeps the controls that other code fills or shows
 * in fields. InitializeComponent puts a layout grid inside a gray page grid. In that layout grid,
 * row 1 holds the header, row 2 a scrolling body and row 3 a footer with two buttons. Small static
 * factories build the section headers and detail rows. Place sets a view's grid row, column and
 * span and returns the view, so each control can be added inline. Labels start with empty text.
 * The push destination, power-on level, details, sensor section and both buttons start hidden.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using System.Text.RegularExpressions;

namespace Draderex
{
    public partial class ForcedResetPage : ContentPage
    {
        Grid GridLayout;
        /// <summary>
        /// Row 0 of GridLayout, kept in a field; nothing is placed in it here, since header, body
        /// and footer sit in rows 1 to 3.
        /// </summary>
        RowDefinition HeaderGridRow;
        Grid GridHeader;
        Image btnBack;
        Image imgLamp;
        Label lblLampName;
        Image IconParameters;
        Label lblInfo;
        Grid GridInfo;
        Label lblTitleBrand;
        Label lblBrand;
        Label lblTitleModel;
        Label lblModel;
        Grid GridIcon;
        Label lblTitleIcon;
        Label lblIcon;
        Image IconSettings;
        Label lblSettings;
        Grid GridSettings;
        Grid GridType;
        Label lblTitleType;
        Label lblType;
        Grid GridPushDestination;
        Label lblTitlePushDestination;
        Label lblPushDestination;
        Grid GridPowerOnLevel;
        Label lblTitlePowerOnLevel;
        Label lblPowerOnLevel;
        Grid GridDetails;
        Label lblDetails;
        Label imgDetails;
        /// <summary>
        /// Transparent box spread over the details label and icon columns; it is added after them,
        /// so it sits on top and takes their taps.
        /// </summary>
        BoxView boxDetails;
        Grid GridTitlePirSensor;
        Image IconPirSensor;
        Label lblTitlePirSensor;
        Grid GridBodyPirSensor;
        Label lblTitlePirSensorMode;
        Label lblPirSensorMode;
        Label lblTitlePirSensorTime;
        Label lblPirSensorTime;
        Grid FooterGrid;
        RowDefinition FooterGridRow;
        Button btnChangeSName;
        Button lblButton;

        /// <summary>
        /// Creates every control field, so it must run before any of those fields is read.
        /// </summary>
        void InitializeComponent()
        {
            var pageGrid = new Grid { BackgroundColor = Color.Gray };

            GridLayout = new Grid { ColumnSpacing = 0, RowSpacing = 0, Margin = new Thickness(1) };
            HeaderGridRow = new RowDefinition();
            GridLayout.RowDefinitions.Add(HeaderGridRow);
            AddRows(GridLayout, new GridLength(100), GridLength.Star, GridLength.Auto);

            // header with back button, lamp image and lamp name
            GridHeader = new Grid { Padding = new Thickness(0, 5, 0, 0) };
            Grid.SetRow(GridHeader, 1);
            AddRows(GridHeader, GridLength.Auto, GridLength.Auto);

            btnBack = new Image
            {
                HorizontalOptions = LayoutOptions.Start,
                Margin = new Thickness(10),
                BackgroundColor = Color.Transparent,
                Source = "back.png"
            };
            var backTap = new TapGestureRecognizer();
            backTap.Tapped += btnBack_Tapped;
            btnBack.GestureRecognizers.Add(backTap);
            GridHeader.Children.Add(Place(btnBack, 0, 0, 3));

            imgLamp = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 70,
                WidthRequest = 70
            };
            GridHeader.Children.Add(Place(imgLamp, 0, 0, 3));

            lblLampName = new Label
            {
                FontSize = 20,
                Text = " ",
                Font = ArialFont,
                TextColor = Color.WhiteSmoke,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            GridHeader.Children.Add(Place(lblLampName, 1, 0, 3));
            GridLayout.Children.Add(GridHeader);

            // scrollable body
            var scrollView = new ScrollView();
            Grid.SetRow(scrollView, 2);
            var bodyGrid = new Grid();
            Grid.SetRow(bodyGrid, 1);
            AddRows(bodyGrid, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto,
                GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);

            // info section
            IconParameters = CreateSectionIcon("settings_icon_white.png");
            lblInfo = CreateSectionTitle();
            lblInfo.Text = "";
            bodyGrid.Children.Add(Place(CreateSectionHeader(IconParameters, lblInfo), 0));

            GridInfo = new Grid { RowSpacing = 0 };
            Grid.SetRow(GridInfo, 1);
            AddRows(GridInfo, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto,
                GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);

            lblTitleBrand = CreateTitleLabel();
            lblBrand = CreateValueLabel(true);
            GridInfo.Children.Add(Place(CreateDetailRow(lblTitleBrand, lblBrand), 0));

            lblTitleModel = CreateTitleLabel();
            lblModel = CreateValueLabel(false);
            GridInfo.Children.Add(Place(CreateDetailRow(lblTitleModel, lblModel), 1));

            lblTitleIcon = CreateTitleLabel();
            lblIcon = CreateValueLabel(false);
            GridIcon = Place(CreateDetailRow(lblTitleIcon, lblIcon), 2);
            GridInfo.Children.Add(GridIcon);
            bodyGrid.Children.Add(GridInfo);

            // settings section
            IconSettings = CreateSectionIcon("settings_icon_white.png");
            lblSettings = CreateSectionTitle();
            lblSettings.Text = "";
            bodyGrid.Children.Add(Place(CreateSectionHeader(IconSettings, lblSettings), 2));

            GridSettings = new Grid { RowSpacing = 0 };
            Grid.SetRow(GridSettings, 3);
            AddRows(GridSettings, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);

            lblTitleType = CreateTitleLabel();
            lblType = CreateValueLabel(false);
            GridType = Place(CreateDetailRow(lblTitleType, lblType), 0);
            GridSettings.Children.Add(GridType);

            lblTitlePushDestination = CreateTitleLabel();
            lblPushDestination = CreateValueLabel(true);
            GridPushDestination = Place(CreateDetailRow(lblTitlePushDestination, lblPushDestination), 1);
            GridPushDestination.IsVisible = false;
            GridSettings.Children.Add(GridPushDestination);

            lblTitlePowerOnLevel = CreateTitleLabel();
            lblPowerOnLevel = CreateValueLabel(true);
            GridPowerOnLevel = Place(CreateDetailRow(lblTitlePowerOnLevel, lblPowerOnLevel), 3);
            GridPowerOnLevel.IsVisible = false;
            GridSettings.Children.Add(GridPowerOnLevel);

            GridDetails = new Grid { RowSpacing = 0, VerticalOptions = LayoutOptions.Start };
            Grid.SetRow(GridDetails, 4);
            AddRows(GridDetails, new GridLength(35), new GridLength(1));
            AddColumns(GridDetails, GridLength.Star, GridLength.Auto, GridLength.Auto);

            lblDetails = new Label
            {
                Text = "",
                Font = ArialFont,
                FontAttributes = FontAttributes.Italic,
                TextColor = Color.LightGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            GridDetails.Children.Add(Place(lblDetails, 0, 1));

            imgDetails = new Label
            {
                TextColor = Color.LightGray,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Style = FindStyle("FontIcon"),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0),
                IsVisible = false
            };
            GridDetails.Children.Add(Place(imgDetails, 0, 2));

            boxDetails = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            var detailsTap = new TapGestureRecognizer();
            detailsTap.Tapped += imgDetails_Tapped;
            boxDetails.GestureRecognizers.Add(detailsTap);
            GridDetails.Children.Add(Place(boxDetails, 0, 1, 2));
            GridSettings.Children.Add(GridDetails);
            bodyGrid.Children.Add(GridSettings);

            // pir sensor section
            IconPirSensor = CreateSectionIcon("sensor_icon.png");
            lblTitlePirSensor = CreateSectionTitle();
            GridTitlePirSensor = Place(CreateSectionHeader(IconPirSensor, lblTitlePirSensor), 6);
            GridTitlePirSensor.IsVisible = false;
            bodyGrid.Children.Add(GridTitlePirSensor);

            GridBodyPirSensor = new Grid { RowSpacing = 0, IsVisible = false };
            Grid.SetRow(GridBodyPirSensor, 7);
            AddRows(GridBodyPirSensor, GridLength.Auto, GridLength.Auto);

            lblTitlePirSensorMode = CreateTitleLabel();
            lblPirSensorMode = CreateValueLabel(true);
            lblPirSensorMode.TextColor = Color.WhiteSmoke;
            GridBodyPirSensor.Children.Add(Place(CreateDetailRow(lblTitlePirSensorMode, lblPirSensorMode), 0));

            lblTitlePirSensorTime = CreateTitleLabel();
            lblTitlePirSensorTime.TextColor = Color.WhiteSmoke;
            lblPirSensorTime = CreateValueLabel(true);
            lblPirSensorTime.TextColor = Color.WhiteSmoke;
            GridBodyPirSensor.Children.Add(Place(CreateDetailRow(lblTitlePirSensorTime, lblPirSensorTime), 1));
            bodyGrid.Children.Add(GridBodyPirSensor);

            scrollView.Content = bodyGrid;
            GridLayout.Children.Add(scrollView);

            // footer with action buttons
            var footerStack = new StackLayout { Spacing = 5, VerticalOptions = LayoutOptions.End };
            Grid.SetRow(footerStack, 3);

            FooterGrid = new Grid { ColumnSpacing = 0, RowSpacing = 5, Padding = new Thickness(5) };
            AddRows(FooterGrid, GridLength.Auto, GridLength.Auto);
            FooterGridRow = new RowDefinition();
            FooterGrid.RowDefinitions.Add(FooterGridRow);

            btnChangeSName = new Button
            {
                Text = "",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = FindStyle("GenericButtonStyle")
            };
            btnChangeSName.Clicked += btnChangeSName_Clicked;
            btnChangeSName.IsVisible = false;
            FooterGrid.Children.Add(Place(btnChangeSName, 0));

            lblButton = new Button
            {
                Text = "",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = FindStyle("GenericButtonStyle")
            };
            lblButton.Clicked += ActionButtonClicked;
            lblButton.IsVisible = false;
            FooterGrid.Children.Add(Place(lblButton, 1));

            footerStack.Children.Add(FooterGrid);
            GridLayout.Children.Add(footerStack);

            pageGrid.Children.Add(GridLayout);
            Content = pageGrid;
        }

        static Font ArialFont
        {
            // Converts the family name into a new Font on every access; nothing is cached.
            get { return (Font)new FontTypeConverter().ConvertFromInvariantString("Arial"); }
        }

        static Style FindStyle(string key)
        {
            // Application.Current must be set, and the key must exist in its resources and hold a
            // Style, or the lookup or the cast fails.
            return (Style)Application.Current.Resources[key];
        }

        static T Place<T>(T view, int row, int column = 0, int columnSpan = 1) where T : View
        {
            // columnSpan defaults to 1 and column to 0, so Place(view, 2) puts the view in the
            // single cell at row 2, column 0.
            Grid.SetRow(view, row);
            Grid.SetColumn(view, column);
            Grid.SetColumnSpan(view, columnSpan);
            return view;
        }

        static void AddRows(Grid grid, params GridLength[] heights)
        {
            foreach (var height in heights)
                grid.RowDefinitions.Add(new RowDefinition { Height = height });
        }

        static void AddColumns(Grid grid, params GridLength[] widths)
        {
            foreach (var width in widths)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
        }

        static Image CreateSectionIcon(string source)
        {
            return new Image
            {
                Margin = new Thickness(10, 0, 0, 0),
                VerticalOptions = LayoutOptions.End,
                Source = source
            };
        }

        static Label CreateSectionTitle()
        {
            return new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.WhiteSmoke
            };
        }

        static Grid CreateSectionHeader(Image icon, Label title)
        {
            var grid = new Grid();
            AddRows(grid, new GridLength(40), new GridLength(2));
            AddColumns(grid, GridLength.Auto, GridLength.Star);
            grid.Children.Add(Place(icon, 0, 0));
            grid.Children.Add(Place(title, 0, 1));
            // Row 1 is only 2 units high, so this box draws a divider under the icon and title.
            grid.Children.Add(Place(new BoxView { VerticalOptions = LayoutOptions.Start, Color = Color.WhiteSmoke }, 1, 0, 3));
            return grid;
        }

        static Label CreateTitleLabel()
        {
            return new Label
            {
                Text = "",
                Font = ArialFont,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 0, 0)
            };
        }

        static Label CreateValueLabel(bool isVisible)
        {
            return new Label
            {
                Text = "",
                Font = ArialFont,
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0),
                IsVisible = isVisible
            };
        }

        static Grid CreateDetailRow(Label title, Label value)
        {
            var grid = new Grid { RowSpacing = 0 };
            AddRows(grid, new GridLength(35), new GridLength(1));
            AddColumns(grid, GridLength.Star, new GridLength(20));
            // Title and value share the star cell at row 0 and are kept apart only by their Start
            // and End alignment. The 20-unit column stays empty, and the one-unit row 1 carries
            // the divider.
            grid.Children.Add(Place(title, 0));
            grid.Children.Add(Place(value, 0));
            grid.Children.Add(Place(new BoxView { VerticalOptions = LayoutOptions.Start, Color = Color.LightGray }, 1, 0, 2));
            return grid;
        }

    }
}
