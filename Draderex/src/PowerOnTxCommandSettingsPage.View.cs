/*
 * Builds the power-on command settings page entirely in code. A root grid draws a styled
 * background image under a three-row layout: a navigation bar, a details area and a footer with a
 * logo. The details area stacks three equal-height sections: a delay time set with an on/off
 * switch and hour, minute and second steppers, four effect tiles, and three destination tiles.
 * Small static factories create each repeated element, set its grid row or column before the
 * caller adds it, and attach the tap handler passed in.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class PowerOnTxCommandSettingsPage : ContentPage
    {
        /// <summary>
        /// Shared background of the delay panel and of every tile made by CreateTile.
        /// </summary>
        static readonly Color TileColor = Color.FromHex("#11FFFFFF");

        public PowerOnTxCommandSettingsPage()
        {
            InitializeComponent();            
        }

        /// <summary>
        /// Children are added in drawing order, so later ones cover earlier ones in the same cell.
        /// The root adds the background first so the layout sits above it.
        /// </summary>
        private void InitializeComponent()
        {
            var background = new Image
            {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            var layout = new Grid
            {
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            NavigationBar = new CustomNavBar();
            Grid.SetRow(NavigationBar, 0);
            layout.Children.Add(NavigationBar);

            var detailsHost = new Grid();
            Grid.SetRow(detailsHost, 1);

            GridDetails = new Grid
            {
                Padding = new Thickness(5),
                IsVisible = true,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };

            // Delay time
            var delaySection = CreateSection(0);
            lblTitleDelayTime = CreateSectionTitle();
            delaySection.Children.Add(lblTitleDelayTime);

            var delayPanel = new Grid
            {
                BackgroundColor = TileColor,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(delayPanel, 1);

            var enablePanel = new Grid();
            Grid.SetColumn(enablePanel, 0);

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
            Grid.SetRow(lblEnableDisable, 0);
            enablePanel.Children.Add(lblEnableDisable);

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
            swEnableDisable.Toggled += swEnableDisable_Toggled;
            enablePanel.Children.Add(swEnableDisable);

            delayPanel.Children.Add(enablePanel);

            var timePanel = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetColumn(timePanel, 1);

            imgHHPlus = CreateArrowImage(0, 0, "plus.png");
            timePanel.Children.Add(imgHHPlus);
            boxHHPlus = CreateArrowTarget(0, 0, boxHHPlus_Tapped);
            timePanel.Children.Add(boxHHPlus);
            lblHH = CreateTimeLabel(0);
            timePanel.Children.Add(lblHH);
            imgHHLess = CreateArrowImage(2, 0, "less.png");
            timePanel.Children.Add(imgHHLess);
            boxHHLess = CreateArrowTarget(2, 0, boxHHLess_Tapped);
            timePanel.Children.Add(boxHHLess);

            imgMMPlus = CreateArrowImage(0, 1, "plus.png");
            timePanel.Children.Add(imgMMPlus);
            boxMMPlus = CreateArrowTarget(0, 1, boxMMPlus_Tapped);
            timePanel.Children.Add(boxMMPlus);
            lblMM = CreateTimeLabel(1);
            timePanel.Children.Add(lblMM);
            imgMMLess = CreateArrowImage(2, 1, "less.png");
            timePanel.Children.Add(imgMMLess);
            boxMMLess = CreateArrowTarget(2, 1, boxMMLess_Tapped);
            timePanel.Children.Add(boxMMLess);

            imgSSPlus = CreateArrowImage(0, 2, "plus.png");
            timePanel.Children.Add(imgSSPlus);
            boxSSPlus = CreateArrowTarget(0, 2, boxSSPlus_Tapped);
            timePanel.Children.Add(boxSSPlus);
            lblSS = CreateTimeLabel(2);
            timePanel.Children.Add(lblSS);
            imgSSLess = CreateArrowImage(2, 2, "less.png");
            timePanel.Children.Add(imgSSLess);
            boxSSLess = CreateArrowTarget(2, 2, boxSSLess_Tapped);
            timePanel.Children.Add(boxSSLess);

            delayPanel.Children.Add(timePanel);
            delaySection.Children.Add(delayPanel);
            GridDetails.Children.Add(delaySection);

            // Effect
            var effectSection = CreateSection(1);
            lblTitleEffect = CreateSectionTitle();
            effectSection.Children.Add(lblTitleEffect);

            var effectTiles = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(effectTiles, 1);

            GridOn = CreateTile(0, GridOn_Tapped);
            imgOn = CreateTileImage();
            GridOn.Children.Add(imgOn);
            lblTitleOn = CreateTileTitle();
            GridOn.Children.Add(lblTitleOn);
            lblOn = CreateTileValue("");
            GridOn.Children.Add(lblOn);
            effectTiles.Children.Add(GridOn);

            GridOff = CreateTile(1, GridOff_Tapped);
            imgOff = CreateTileImage();
            GridOff.Children.Add(imgOff);
            lblTitleOff = CreateTileTitle();
            GridOff.Children.Add(lblTitleOff);
            lblOff = CreateTileValue("");
            GridOff.Children.Add(lblOff);
            effectTiles.Children.Add(GridOff);

            GridDimmer = CreateTile(2, GridDimmer_Tapped);
            imgDimmer = CreateTileImage();
            GridDimmer.Children.Add(imgDimmer);
            lblTitleDimmer = CreateTileTitle();
            GridDimmer.Children.Add(lblTitleDimmer);
            lblDimmer = CreateTileValue("");
            GridDimmer.Children.Add(lblDimmer);
            imgEditDimmer = CreateEditImage(imgEditDimmer_Tapped);
            GridDimmer.Children.Add(imgEditDimmer);
            effectTiles.Children.Add(GridDimmer);

            GridScene = CreateTile(3, GridScene_Tapped);
            imgScene = CreateTileImage();
            GridScene.Children.Add(imgScene);
            lblTitleScene = CreateTileTitle();
            GridScene.Children.Add(lblTitleScene);
            lblScene = CreateTileValue(null);
            GridScene.Children.Add(lblScene);
            imgEditScene = CreateEditImage(imgEditScene_Tapped);
            GridScene.Children.Add(imgEditScene);
            effectTiles.Children.Add(GridScene);

            effectSection.Children.Add(effectTiles);
            GridDetails.Children.Add(effectSection);

            // Destination
            var destinationSection = CreateSection(2);
            lblTitleDestination = CreateSectionTitle();
            destinationSection.Children.Add(lblTitleDestination);

            var destinationTiles = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(destinationTiles, 1);

            GridSingleLamp = CreateTile(0, GridSingleLamp_Tapped);
            imgSingleLamp = CreateTileImage();
            GridSingleLamp.Children.Add(imgSingleLamp);
            lblTitleSingleLamp = CreateTileTitle();
            GridSingleLamp.Children.Add(lblTitleSingleLamp);
            lblSingleLamp = CreateTileValue("");
            GridSingleLamp.Children.Add(lblSingleLamp);
            imgEditSingleLamp = CreateEditImage(imgEditSingleLamp_Tapped);
            GridSingleLamp.Children.Add(imgEditSingleLamp);
            destinationTiles.Children.Add(GridSingleLamp);

            GridGroups = CreateTile(1, GridGroups_Tapped);
            imgGroups = CreateTileImage();
            GridGroups.Children.Add(imgGroups);
            lblTitleGroups = CreateTileTitle();
            GridGroups.Children.Add(lblTitleGroups);
            lblGroups = CreateTileValue("");
            GridGroups.Children.Add(lblGroups);
            imgEditGroups = CreateEditImage(imgEditGroups_Tapped);
            GridGroups.Children.Add(imgEditGroups);
            destinationTiles.Children.Add(GridGroups);

            GridBroadcast = CreateTile(2, GridBroadcast_Tapped);
            imgBroadcast = CreateTileImage();
            GridBroadcast.Children.Add(imgBroadcast);
            lblTitleBroadcast = CreateTileTitle();
            GridBroadcast.Children.Add(lblTitleBroadcast);
            lblBroadcast = CreateTileValue("");
            GridBroadcast.Children.Add(lblBroadcast);
            destinationTiles.Children.Add(GridBroadcast);

            destinationSection.Children.Add(destinationTiles);
            GridDetails.Children.Add(destinationSection);

            detailsHost.Children.Add(GridDetails);
            layout.Children.Add(detailsHost);

            // Footer
            var footer = new StackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromHex("#F1F3F5")
            };
            Grid.SetRow(footer, 2);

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

            footer.Children.Add(FooterGrid);
            layout.Children.Add(footer);

            var root = new Grid();
            root.Children.Add(background);
            root.Children.Add(layout);
            Content = root;
        }

        static Grid CreateSection(int row)
        {
            // Row 0 sizes to the title, and row 1 takes the remaining height for the section's
            // panel, which callers place with Grid.SetRow(..., 1).
            var section = new Grid
            {
                RowSpacing = 2,
                Padding = new Thickness(2),
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetRow(section, row);
            return section;
        }

        static Label CreateSectionTitle()
        {
            var title = new Label
            {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.WhiteSmoke
            };
            Grid.SetRow(title, 0);
            return title;
        }

        /// <summary>
        /// Plus arrows go in row 0 and less arrows in row 2. The column picks hours, minutes or
        /// seconds (0, 1, 2).
        /// </summary>
        static Image CreateArrowImage(int row, int column, string source)
        {
            var image = new Image
            {
                HeightRequest = 20,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Source = source,
                IsVisible = true
            };
            Grid.SetRow(image, row);
            Grid.SetColumn(image, column);
            return image;
        }

        /// <summary>
        /// The transparent box fills the same cell as an arrow image. Because it is added after the
        /// image, it lies on top and takes the taps, giving a hit area as large as the cell rather
        /// than the 20-unit-high image.
        /// </summary>
        static BoxView CreateArrowTarget(int row, int column, EventHandler tapped)
        {
            var box = new BoxView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            Grid.SetRow(box, row);
            Grid.SetColumn(box, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            box.GestureRecognizers.Add(tap);
            return box;
        }

        /// <summary>
        /// Sits in row 1, between the plus arrow above and the less arrow below in the same column.
        /// </summary>
        static Label CreateTimeLabel(int column)
        {
            var label = new Label
            {
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                TextColor = Color.WhiteSmoke,
                IsVisible = true
            };
            Grid.SetRow(label, 1);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// The tap recognizer is attached to the whole tile grid, so the handler is tied to the
        /// tile rather than to any single child.
        /// </summary>
        static Grid CreateTile(int column, EventHandler tapped)
        {
            var tile = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = TileColor,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            Grid.SetColumn(tile, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            tile.GestureRecognizers.Add(tap);
            return tile;
        }

        /// <summary>
        /// Image and title share row 0, with the image pinned to the top-left and the title aligned
        /// to the bottom center.
        /// </summary>
        static Image CreateTileImage()
        {
            var image = new Image
            {
                Source = "",
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(image, 0);
            return image;
        }

        static Label CreateTileTitle()
        {
            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(title, 0);
            return title;
        }

        /// <summary>
        /// Starts hidden. The text passed is empty for most tiles and null for the scene tile.
        /// </summary>
        static Label CreateTileValue(string text)
        {
            var value = new Label
            {
                Text = text,
                FontFamily = "Arial",
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = false,
                TextColor = Color.WhiteSmoke,
                HorizontalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(value, 1);
            return value;
        }

        /// <summary>
        /// Starts hidden in the bottom-right of row 1, the same row as the value label. Its own
        /// recognizer calls the given handler.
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
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            image.GestureRecognizers.Add(tap);
            return image;
        }
    }
}
