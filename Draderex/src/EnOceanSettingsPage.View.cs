/*
 * Builds the settings page's view tree in code: a background image under a main grid with a
 * navigation bar, a details area and a footer. InitializeComponent assembles three sections
 * (on/off switch, two operating modes, five destinations) from small static factory helpers. Each
 * helper sets its element's Grid row or column before returning it, so placement comes from those
 * attached values and not from the order of Children.Add calls. Tappable panels and help/edit
 * icons get their handlers through AddTap. Most labels start with empty text, and value labels and
 * edit icons start hidden, so other code must fill them in and show them.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnOceanSettingsPage : ContentPage
    {
        #region ACTIONS
        /// <summary>
        /// Both help handlers show the same alert through the application's main page rather than
        /// through this page.
        /// </summary>
        void imgHelpMode1_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("ATTENTION", "The device to be controlled must be recalled first", "CLOSE");
        }

        async void imgHelpMode2_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("ATTENTION", "The device to be controlled must be recalled first", "CLOSE");
        }

        #endregion

        #region LAYOUT
        /// <summary>
        /// These fields are assigned only inside InitializeComponent and are null until it has run.
        /// </summary>
        CustomNavBar NavigationBar;
        Grid GridDetails;
        Label lblTitleDelayTime;
        Label lblEnableDisable;
        Switch swEnableDisable;
        Label lblTitleOperatingModes;
        Grid GridMode1;
        Image imgMode1;
        Label lblTitleMode1;
        Label lblMode1;
        Image imgHelpMode1;
        Grid GridMode2;
        Image imgMode2;
        Label lblTitleMode2;
        Label lblMode2;
        Image imgEditMode2;
        Image imgHelpMode2;
        Label lblTitleDestination;
        Grid GridLocal;
        Image imgLocal;
        Label lblTitleLocal;
        Label lblLocal;
        Grid GridLocalAndGroups;
        Image imgLocalAndGroups;
        Label lblTitleLocalAndGroups;
        Label lblLocalAndGroups;
        Grid GridLocalAndBroadcast;
        Image imgLocalAndBroadcast;
        Label lblTitleLocalAndBroadcast;
        Label lblLocalAndBroadcast;
        Grid GridGroups;
        Image imgGroups;
        Label lblTitleGroups;
        Label lblGroups;
        Image imgEditGroups;
        Grid GridBroadcast;
        Image imgBroadcast;
        Label lblTitleBroadcast;
        Label lblBroadcast;
        Grid FooterGrid;
        RowDefinition FooterGridRow;

        /// <summary>
        /// ARGB hex: alpha 0x11 is 17 of 255, about 7 percent white. It gives the faint tint shared
        /// by the on/off panel and every tappable panel.
        /// </summary>
        static readonly Color PanelColor = Color.FromHex("#11FFFFFF");

        /// <summary>
        /// The main grid stacks the navigation bar (row 0, auto), the details (row 1, star, taking
        /// the leftover height) and the footer (row 2, auto). The background image is added to the
        /// root before the main grid, so it is drawn underneath.
        /// </summary>
        void InitializeComponent()
        {
            var background = new Image();
            background.Style = (Style)Application.Current.Resources["BackroundStyle"];

            NavigationBar = new CustomNavBar();

            //Sezione On/Off
            lblTitleDelayTime = CreateSectionTitle();
            lblEnableDisable = new Label
            {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke,
                IsVisible = true,
                Margin = new Thickness(10, 0, 0, 0)
            };
            swEnableDisable = new Switch
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsToggled = true,
                IsEnabled = true,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRow(swEnableDisable, 1);
            swEnableDisable.PropertyChanged += swEnableDisable_PropertyChanged;

            var enableDisableGrid = new Grid();
            enableDisableGrid.Children.Add(lblEnableDisable);
            enableDisableGrid.Children.Add(swEnableDisable);

            var enableDisablePanel = new Grid { BackgroundColor = PanelColor };
            Grid.SetRow(enableDisablePanel, 1);
            enableDisablePanel.Children.Add(enableDisableGrid);

            var enableDisableSection = CreateSection(0);
            enableDisableSection.Children.Add(lblTitleDelayTime);
            enableDisableSection.Children.Add(enableDisablePanel);

            //Sezione modi operativi
            lblTitleOperatingModes = CreateSectionTitle();

            GridMode1 = CreatePanel(0, GridMode1_Tapped);
            imgMode1 = CreatePanelImage();
            lblTitleMode1 = CreatePanelTitle();
            lblMode1 = CreatePanelValue();
            imgHelpMode1 = CreateHelpImage(imgHelpMode1_Tapped);
            GridMode1.Children.Add(imgMode1);
            GridMode1.Children.Add(lblTitleMode1);
            GridMode1.Children.Add(lblMode1);
            GridMode1.Children.Add(imgHelpMode1);

            GridMode2 = CreatePanel(1, GridMode2_Tapped);
            imgMode2 = CreatePanelImage();
            lblTitleMode2 = CreatePanelTitle();
            lblMode2 = CreatePanelValue();
            imgEditMode2 = CreateEditImage(imgEditMode2_Tapped);
            imgHelpMode2 = CreateHelpImage(imgHelpMode2_Tapped);
            GridMode2.Children.Add(imgMode2);
            GridMode2.Children.Add(lblTitleMode2);
            GridMode2.Children.Add(lblMode2);
            GridMode2.Children.Add(imgEditMode2);
            GridMode2.Children.Add(imgHelpMode2);

            var modesGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(modesGrid, 1);
            modesGrid.Children.Add(GridMode1);
            modesGrid.Children.Add(GridMode2);

            var modesSection = CreateSection(1);
            modesSection.Children.Add(lblTitleOperatingModes);
            modesSection.Children.Add(modesGrid);

            //Sezione destinazione
            lblTitleDestination = CreateSectionTitle();

            GridLocal = CreatePanel(0, GridLocal_Tapped);
            imgLocal = CreatePanelImage();
            lblTitleLocal = CreatePanelTitle();
            lblTitleLocal.FontSize = 12;
            lblLocal = CreatePanelValue();
            GridLocal.Children.Add(imgLocal);
            GridLocal.Children.Add(lblTitleLocal);
            GridLocal.Children.Add(lblLocal);

            GridLocalAndGroups = CreatePanel(1, GridLocalAndGroups_Tapped);
            imgLocalAndGroups = CreatePanelImage();
            lblTitleLocalAndGroups = CreatePanelTitle();
            lblTitleLocalAndGroups.LineBreakMode = LineBreakMode.WordWrap;
            lblTitleLocalAndGroups.FontSize = 12;
            lblLocalAndGroups = CreatePanelValue();
            GridLocalAndGroups.Children.Add(imgLocalAndGroups);
            GridLocalAndGroups.Children.Add(lblTitleLocalAndGroups);
            GridLocalAndGroups.Children.Add(lblLocalAndGroups);

            GridLocalAndBroadcast = CreatePanel(2, GridLocalAndBroadcast_Tapped);
            imgLocalAndBroadcast = CreatePanelImage();
            lblTitleLocalAndBroadcast = CreatePanelTitle();
            lblTitleLocalAndBroadcast.FontSize = 12;
            lblLocalAndBroadcast = CreatePanelValue();
            GridLocalAndBroadcast.Children.Add(imgLocalAndBroadcast);
            GridLocalAndBroadcast.Children.Add(lblTitleLocalAndBroadcast);
            GridLocalAndBroadcast.Children.Add(lblLocalAndBroadcast);

            GridGroups = CreatePanel(3, GridGroups_Tapped);
            imgGroups = CreatePanelImage();
            lblTitleGroups = CreatePanelTitle();
            lblTitleGroups.FontSize = 12;
            lblGroups = CreatePanelValue();
            imgEditGroups = CreateEditImage(imgEditGroups_Tapped);
            GridGroups.Children.Add(imgGroups);
            GridGroups.Children.Add(lblTitleGroups);
            GridGroups.Children.Add(lblGroups);
            GridGroups.Children.Add(imgEditGroups);

            GridBroadcast = CreatePanel(4, GridBroadcast_Tapped);
            imgBroadcast = CreatePanelImage();
            lblTitleBroadcast = CreatePanelTitle();
            lblTitleBroadcast.FontSize = 12;
            lblBroadcast = CreatePanelValue();
            GridBroadcast.Children.Add(imgBroadcast);
            GridBroadcast.Children.Add(lblTitleBroadcast);
            GridBroadcast.Children.Add(lblBroadcast);

            var destinationGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(destinationGrid, 1);
            destinationGrid.Children.Add(GridLocal);
            destinationGrid.Children.Add(GridLocalAndGroups);
            destinationGrid.Children.Add(GridLocalAndBroadcast);
            destinationGrid.Children.Add(GridGroups);
            destinationGrid.Children.Add(GridBroadcast);

            var destinationSection = CreateSection(2);
            destinationSection.Children.Add(lblTitleDestination);
            destinationSection.Children.Add(destinationGrid);

            //Dettagli
            GridDetails = new Grid
            {
                Padding = new Thickness(5),
                IsVisible = true,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            GridDetails.Children.Add(enableDisableSection);
            GridDetails.Children.Add(modesSection);
            GridDetails.Children.Add(destinationSection);

            var detailsContainer = new Grid();
            Grid.SetRow(detailsContainer, 1);
            detailsContainer.Children.Add(GridDetails);

            //Footer
            FooterGridRow = new RowDefinition();
            FooterGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(10) },
                    new RowDefinition { Height = GridLength.Auto },
                    FooterGridRow
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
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

            var mainGrid = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            mainGrid.Children.Add(NavigationBar);
            mainGrid.Children.Add(detailsContainer);
            mainGrid.Children.Add(footer);

            var root = new Grid();
            root.Children.Add(background);
            root.Children.Add(mainGrid);

            Content = root;
        }

        /// <summary>
        /// Gives a two-row section: an auto-height title in row 0 and star-height content in row 1.
        /// The row argument places the section in GridDetails, where 0 is on/off, 1 is modes and 2
        /// is destinations.
        /// </summary>
        static Grid CreateSection(int row)
        {
            var grid = new Grid
            {
                RowSpacing = 2,
                Padding = new Thickness(2),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(grid, row);
            return grid;
        }

        static Label CreateSectionTitle()
        {
            return new Label
            {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.WhiteSmoke
            };
        }

        /// <summary>
        /// The column argument picks a star column in the parent grid. The modes use 0 and 1 of two
        /// columns, and the destinations use 0 to 4 of five columns. The whole panel surface is
        /// tappable.
        /// </summary>
        static Grid CreatePanel(int column, EventHandler tapped)
        {
            var grid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = PanelColor,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetColumn(grid, column);
            AddTap(grid, tapped);
            return grid;
        }

        static Image CreatePanelImage()
        {
            return new Image
            {
                Source = "",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
        }

        static Label CreatePanelTitle()
        {
            return new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
        }

        /// <summary>
        /// Goes in the panel's second row, below the title, and stays hidden until other code sets
        /// IsVisible.
        /// </summary>
        static Label CreatePanelValue()
        {
            var label = new Label
            {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(label, 1);
            return label;
        }

        /// <summary>
        /// Sits at the bottom-left of the panel's second row and carries its own tap handler.
        /// </summary>
        static Image CreateHelpImage(EventHandler tapped)
        {
            var image = new Image
            {
                Source = "help.png",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                IsVisible = true,
                Margin = new Thickness(5, 0, 0, 5)
            };
            Grid.SetRow(image, 1);
            AddTap(image, tapped);
            return image;
        }

        /// <summary>
        /// Sits at the bottom-right of the panel's second row and starts hidden.
        /// </summary>
        static Image CreateEditImage(EventHandler tapped)
        {
            var image = new Image
            {
                Source = "edit.png",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.End,
                IsVisible = false
            };
            Grid.SetRow(image, 1);
            AddTap(image, tapped);
            return image;
        }

        /// <summary>
        /// Each call adds a new recognizer, so calling it twice on the same view would run the
        /// handler twice per tap.
        /// </summary>
        static void AddTap(View view, EventHandler tapped)
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            view.GestureRecognizers.Add(tap);
        }
        #endregion
    }
}
