/*
 * Builds the scheduler details page's whole control tree in code and keeps the controls in fields
 * for the rest of the partial class. InitializeComponent lays a background image under a three-row
 * grid holding a navigation bar, a body and a footer. The body places the details grid and an
 * error message with a retry button in the same cell. Three helpers each build one repeated block,
 * attach the handlers passed in, set its row or column, and return the inner controls through out
 * parameters so the caller can store them. The details grid, error label and retry button start
 * hidden, and most label texts start empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SlotSchedulerDetailsPage : ContentPage
	{
        /// <summary>
        /// Every field is assigned in InitializeComponent, either directly or through an out
        /// parameter of a helper, so each stays null until that method has run.
        /// </summary>
        CustomNavBar NavigationBar;
        Grid GridDetails;
        Label lblTitleStart;
        TimePicker TimeStart;
        Label lblTitleEnd;
        TimePicker TimeEnd;
        Grid GridMon;
        Label lblMon;
        Grid GridTue;
        Label lblTue;
        Grid GridWed;
        Label lblWed;
        Grid GridThu;
        Label lblThu;
        Grid GridFri;
        Label lblFri;
        Grid GridSat;
        Label lblSat;
        Grid GridSun;
        Label lblSun;
        Label lblTitleEffect;
        Grid GridDimmer;
        Image imgDimmer;
        Label lblTitleDimmer;
        Label lblDimmer;
        Image imgEditDimmer;
        Grid GridScene;
        Image imgScene;
        Label lblTitleScene;
        Label lblScene;
        Image imgEditScene;
        Grid GridDynamicScene;
        Image imgDynamicScene;
        Label lblTitleDynamicScene;
        Label lblDynamicScene;
        Image imgEditDynamicScene;
        Label lblMsgError;
        Button btnRetry;
        Grid FooterGrid;
        RowDefinition FooterGridRow;
        Image imgWhere;
        Label lblWhere;
        BoxView boxWhere;

        #region layout

        /// <summary>
        /// Child order sets drawing order within a cell: the background goes into root before
        /// mainGrid so it sits beneath it, and errorGrid follows GridDetails in bodyGrid's single
        /// cell so it draws on top.
        /// </summary>
        void InitializeComponent()
        {
            var background = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            NavigationBar = new CustomNavBar();
            Grid.SetRow(NavigationBar, 0);

            GridDetails = new Grid
            {
                Padding = new Thickness(5),
                IsVisible = false
            };
            GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            GridDetails.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            GridDetails.Children.Add(CreateTimeGrid(0, TimeSpan.Zero, TimeStart_PropertyChanged, out lblTitleStart, out TimeStart));
            GridDetails.Children.Add(CreateTimeGrid(1, new TimeSpan(23, 59, 0), TimeEnd_PropertyChanged, out lblTitleEnd, out TimeEnd));

            var daysGrid = new Grid { ColumnSpacing = 1 };
            Grid.SetRow(daysGrid, 2);
            for (int i = 0; i < 7; i++)
                daysGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            GridMon = CreateDayGrid(0, GridMon_Tapped, out lblMon);
            daysGrid.Children.Add(GridMon);
            GridTue = CreateDayGrid(1, GridTue_Tapped, out lblTue);
            daysGrid.Children.Add(GridTue);
            GridWed = CreateDayGrid(2, GridWed_Tapped, out lblWed);
            daysGrid.Children.Add(GridWed);
            GridThu = CreateDayGrid(3, GridThu_Tapped, out lblThu);
            daysGrid.Children.Add(GridThu);
            GridFri = CreateDayGrid(4, GridFri_Tapped, out lblFri);
            daysGrid.Children.Add(GridFri);
            GridSat = CreateDayGrid(5, GridSat_Tapped, out lblSat);
            daysGrid.Children.Add(GridSat);
            GridSun = CreateDayGrid(6, GridSun_Tapped, out lblSun);
            daysGrid.Children.Add(GridSun);
            GridDetails.Children.Add(daysGrid);

            var effectsGrid = new Grid
            {
                RowSpacing = 2,
                Padding = new Thickness(5)
            };
            Grid.SetRow(effectsGrid, 3);
            effectsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            effectsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            lblTitleEffect = new Label
            {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.WhiteSmoke
            };
            Grid.SetRow(lblTitleEffect, 0);
            effectsGrid.Children.Add(lblTitleEffect);

            var optionsGrid = new Grid();
            Grid.SetRow(optionsGrid, 1);
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            optionsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            GridDimmer = CreateOptionGrid(0, GridDimmer_Tapped, imgEditDimmer_Tapped, out imgDimmer, out lblTitleDimmer, out lblDimmer, out imgEditDimmer);
            lblDimmer.Text = "";
            optionsGrid.Children.Add(GridDimmer);
            GridScene = CreateOptionGrid(1, GridScene_Tapped, imgEditScene_Tapped, out imgScene, out lblTitleScene, out lblScene, out imgEditScene);
            optionsGrid.Children.Add(GridScene);
            GridDynamicScene = CreateOptionGrid(2, GridDynamicScene_Clicked, imgEditDynamicScene_Tapped, out imgDynamicScene, out lblTitleDynamicScene, out lblDynamicScene, out imgEditDynamicScene);
            optionsGrid.Children.Add(GridDynamicScene);

            effectsGrid.Children.Add(optionsGrid);
            GridDetails.Children.Add(effectsGrid);

            var errorGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            errorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            errorGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            lblMsgError = new Label
            {
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke,
                IsVisible = false
            };
            Grid.SetRow(lblMsgError, 0);
            errorGrid.Children.Add(lblMsgError);

            btnRetry = new Button
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Style = (Style)Application.Current.Resources["GenericButtonStyle"],
                BackgroundColor = Color.Transparent,
                BorderWidth = 1,
                BorderColor = Color.WhiteSmoke,
                TextColor = Color.WhiteSmoke
            };
            Grid.SetRow(btnRetry, 1);
            btnRetry.Clicked += btnRetry_Clicked;
            btnRetry.IsVisible = false;
            errorGrid.Children.Add(btnRetry);

            var bodyGrid = new Grid();
            Grid.SetRow(bodyGrid, 1);
            bodyGrid.Children.Add(GridDetails);
            bodyGrid.Children.Add(errorGrid);

            FooterGridRow = new RowDefinition();
            FooterGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Padding = new Thickness(5, 5, 5, 5)
            };
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10) });
            FooterGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            FooterGrid.RowDefinitions.Add(FooterGridRow);
            FooterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            FooterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            FooterGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            imgWhere = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Opacity = 0.1,
                BackgroundColor = Color.Transparent,
                Source = "help_black.png"
            };
            Grid.SetRow(imgWhere, 0);
            Grid.SetColumn(imgWhere, 1);
            FooterGrid.Children.Add(imgWhere);

            lblWhere = new Label
            {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.None,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black,
                Opacity = 0.1,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(lblWhere, 1);
            Grid.SetColumn(lblWhere, 1);
            FooterGrid.Children.Add(lblWhere);

            boxWhere = new BoxView
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRowSpan(boxWhere, 2);
            Grid.SetColumn(boxWhere, 1);
            var whereTap = new TapGestureRecognizer();
            whereTap.Tapped += imgWhere_Tapped;
            boxWhere.GestureRecognizers.Add(whereTap);
            FooterGrid.Children.Add(boxWhere);

            var logo = new Image
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "logo_navigation_bar.png",
                IsVisible = true
            };
            Grid.SetRow(logo, 3);
            Grid.SetColumnSpan(logo, 3);
            FooterGrid.Children.Add(logo);

            var footer = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromHex("#F1F3F5")
            };
            Grid.SetRow(footer, 2);
            footer.Children.Add(FooterGrid);

            var mainGrid = new Grid { ColumnSpacing = 0 };
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.Children.Add(NavigationBar);
            mainGrid.Children.Add(bodyGrid);
            mainGrid.Children.Add(footer);

            var root = new Grid();
            root.Children.Add(background);
            root.Children.Add(mainGrid);

            Content = root;
        }

        /// <summary>
        /// The start picker begins at 0:00 and the end picker at 23:59.
        /// </summary>
        Grid CreateTimeGrid(int row, TimeSpan time, PropertyChangedEventHandler timeChanged, out Label title, out TimePicker picker)
        {
            var grid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.FromHex("#11FFFFFF")
            };
            Grid.SetRow(grid, row);

            title = new Label
            {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke,
                IsVisible = true
            };
            Grid.SetRow(title, 0);
            grid.Children.Add(title);

            picker = new TimePicker
            {
                Time = time,
                TextColor = Color.WhiteSmoke,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(picker, 1);
            // The handler is attached to PropertyChanged as a whole, so it fires for every
            // property change on the picker, not only for Time.
            picker.PropertyChanged += timeChanged;
            grid.Children.Add(picker);

            return grid;
        }

        /// <summary>
        /// Columns 0 to 6 run from Monday to Sunday in InitializeComponent.
        /// </summary>
        Grid CreateDayGrid(int column, EventHandler tapped, out Label label)
        {
            // The colour string is ARGB, so 0x33 gives white at about 20% opacity, against about
            // 7% (0x11) for the time and option tiles.
            var grid = new Grid { BackgroundColor = Color.FromHex("#33FFFFFF") };
            Grid.SetColumn(grid, column);
            var tap = new TapGestureRecognizer();
            // The recognizer sits on the whole cell, so a tap anywhere in it raises the handler,
            // not only a tap on the label text.
            tap.Tapped += tapped;
            grid.GestureRecognizers.Add(tap);

            label = new Label
            {
                FontFamily = "Arial",
                Text = "",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke
            };
            grid.Children.Add(label);

            return grid;
        }

        /// <summary>
        /// Builds one effect tile. The image and title share row 0, with the image at the top start
        /// and the title at the bottom centre. The value label and edit icon share row 1.
        /// </summary>
        Grid CreateOptionGrid(int column, EventHandler gridTapped, EventHandler editTapped, out Image image, out Label title, out Label value, out Image edit)
        {
            var grid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.FromHex("#11FFFFFF")
            };
            Grid.SetColumn(grid, column);
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            var gridTap = new TapGestureRecognizer();
            gridTap.Tapped += gridTapped;
            grid.GestureRecognizers.Add(gridTap);

            image = new Image
            {
                Source = "",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(image, 0);
            grid.Children.Add(image);

            title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(title, 0);
            grid.Children.Add(title);

            value = new Label
            {
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(value, 1);
            grid.Children.Add(value);

            // The edit icon starts hidden. It has its own tap recognizer, separate from the
            // tile's, so it calls a different handler from a tap on the rest of the tile.
            edit = new Image
            {
                Source = "edit.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false
            };
            Grid.SetRow(edit, 1);
            var editTap = new TapGestureRecognizer();
            editTap.Tapped += editTapped;
            edit.GestureRecognizers.Add(editTap);
            grid.Children.Add(edit);

            return grid;
        }

        #endregion
    }
}
