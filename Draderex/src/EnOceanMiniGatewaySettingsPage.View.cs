/*
 * Builds the settings page's visual tree in code: a background image sits under a three-row layout
 * of navigation bar, details area and footer. The details area stacks a titled enable/disable
 * switch panel above a table. The table has a header and five button rows, A to E, and a hidden
 * error label shares the table's grid cell. CreateButtonRow builds each table row and hands its
 * controls back through out parameters into the page's fields. Each row starts hidden and
 * disabled, so other code must fill in the label text and reveal the rows.
 */
using System;

using Device = Xamarin.Forms.Device;
using Xamarin.Forms;

namespace Draderex {
    public partial class EnOceanMiniGatewaySettingsPage : ContentPage {
        private void InitializeComponent() {
            var backgroundImage = new Image {
                Style = (Style)Application.Current.Resources["BackroundStyle"]
            };

            NavigationBar = new CustomNavBar();
            Grid.SetRow(NavigationBar, 0);

            lblTitleDelayTime = new Label {
                FontFamily = "Arial",
                Text = "",
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                TextColor = Color.WhiteSmoke
            };
            Grid.SetRow(lblTitleDelayTime, 0);

            lblEnableDisable = new Label {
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

            swEnableDisable = new Switch {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                IsToggled = true,
                IsEnabled = true,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetRow(swEnableDisable, 1);
            swEnableDisable.PropertyChanged += swEnableDisable_PropertyChanged;

            var switchGrid = new Grid {
                Children = { lblEnableDisable, swEnableDisable }
            };
            var switchPanel = new Grid {
                BackgroundColor = Color.FromHex("#11FFFFFF"),
                Children = { switchGrid }
            };
            Grid.SetRow(switchPanel, 1);

            Grid_EnableDisable = new Grid {
                RowSpacing = 2,
                Padding = new Thickness(2),
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { lblTitleDelayTime, switchPanel }
            };
            Grid.SetRow(Grid_EnableDisable, 0);

            lblMsgError = new Label {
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
            var messageGrid = new Grid {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Children = { lblMsgError }
            };
            Grid.SetRow(messageGrid, 1);

            lblTitleButton = CreateHeaderLabel(0);
            lblTitleButton.Text = "  ";
            lblTitleButton.Margin = new Thickness(10, 0, 20, 0);
            lblTitleFunction = CreateHeaderLabel(1);
            lblTitleDestination = CreateHeaderLabel(2);
            lblTitleCommand = CreateHeaderLabel(3);

            var headerLine = new BoxView {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.WhiteSmoke
            };
            Grid.SetRow(headerLine, 1);
            Grid.SetColumn(headerLine, 0);
            Grid.SetColumnSpan(headerLine, 4);

            var headerGrid = new Grid {
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(2) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { lblTitleButton, lblTitleFunction, lblTitleDestination, lblTitleCommand, headerLine }
            };
            Grid.SetRow(headerGrid, 0);

            CreateButtonRow(1, LayoutOptions.Start, boxButtonCommand_A_Tapped, boxEditButton_A_Tapped,
                out Grid_ButtonA, out lblButtonA, out lblButtonFunction_A, out lblButtonDestination_A,
                out lblButtonCommand_A, out boxButtonCommand_A, out imgEditButton_A, out boxEditButton_A);
            CreateButtonRow(2, LayoutOptions.Start, boxButtonCommand_B_Tapped, boxEditButton_B_Tapped,
                out Grid_ButtonB, out lblButtonB, out lblButtonFunction_B, out lblButtonDestination_B,
                out lblButtonCommand_B, out boxButtonCommand_B, out imgEditButton_B, out boxEditButton_B);
            CreateButtonRow(3, LayoutOptions.Center, boxButtonCommand_C_Tapped, boxEditButton_C_Tapped,
                out Grid_ButtonC, out lblButtonC, out lblButtonFunction_C, out lblButtonDestination_C,
                out lblButtonCommand_C, out boxButtonCommand_C, out imgEditButton_C, out boxEditButton_C);
            CreateButtonRow(4, LayoutOptions.Center, boxButtonCommand_D_Tapped, boxEditButton_D_Tapped,
                out Grid_ButtonD, out lblButtonD, out lblButtonFunction_D, out lblButtonDestination_D,
                out lblButtonCommand_D, out boxButtonCommand_D, out imgEditButton_D, out boxEditButton_D);
            CreateButtonRow(5, LayoutOptions.Center, boxButtonCommand_E_Tapped, boxEditButton_E_Tapped,
                out Grid_ButtonE, out lblButtonE, out lblButtonFunction_E, out lblButtonDestination_E,
                out lblButtonCommand_E, out boxButtonCommand_E, out imgEditButton_E, out boxEditButton_E);

            ButtonsDetailsGrid = new Grid {
                RowSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { headerGrid, Grid_ButtonA, Grid_ButtonB, Grid_ButtonC, Grid_ButtonD, Grid_ButtonE }
            };
            Grid.SetRow(ButtonsDetailsGrid, 1);

            GridDetails = new Grid {
                Padding = new Thickness(5),
                IsVisible = true,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                Children = { Grid_EnableDisable, messageGrid, ButtonsDetailsGrid }
            };

            var detailsHost = new Grid {
                Children = { GridDetails }
            };
            Grid.SetRow(detailsHost, 1);

            FooterGridRow = new RowDefinition();

            var footerLogo = new Image {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = "logo_navigation_bar.png",
                IsVisible = true
            };
            Grid.SetRow(footerLogo, 3);
            Grid.SetColumnSpan(footerLogo, 3);

            FooterGrid = new Grid {
                ColumnSpacing = 0,
                RowSpacing = 5,
                Padding = new Thickness(5, 5, 5, 5),
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = new GridLength(10) },
                    new RowDefinition { Height = GridLength.Auto },
                    FooterGridRow
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { footerLogo }
            };

            var footer = new StackLayout {
                Spacing = 0,
                VerticalOptions = LayoutOptions.End,
                BackgroundColor = Color.FromHex("#F1F3F5"),
                Children = { FooterGrid }
            };
            Grid.SetRow(footer, 2);

            var pageLayout = new Grid {
                ColumnSpacing = 0,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { NavigationBar, detailsHost, footer }
            };

            Content = new Grid {
                Children = { backgroundImage, pageLayout }
            };
        }

        /// <summary>
        /// Makes a bold caption-size header label in row 0 of the given column of the four-column
        /// header grid.
        /// </summary>
        private static Label CreateHeaderLabel(int column) {
            var label = new Label {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                TextColor = Color.WhiteSmoke,
                Text = ""
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }

        private static Label CreateRowLabel(int column, LayoutOptions horizontal) {
            var label = new Label {
                Text = "",
                FontFamily = "Arial",
                HorizontalOptions = horizontal,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, column);
            return label;
        }

        /// <summary>
        /// The transparent box stretches to fill its column, so the whole cell responds to taps
        /// rather than only the visible text or icon.
        /// </summary>
        private static BoxView CreateTapArea(int column, EventHandler tapped) {
            var box = new BoxView {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Color = Color.Transparent
            };
            Grid.SetColumn(box, column);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            box.GestureRecognizers.Add(tap);
            return box;
        }

        private static void CreateButtonRow(int row, LayoutOptions nameAlignment, EventHandler commandTapped, EventHandler editTapped,
            out Grid rowGrid, out Label nameLabel, out Label functionLabel, out Label destinationLabel,
            out Label commandLabel, out BoxView commandBox, out Image editImage, out BoxView editBox) {
            nameLabel = CreateRowLabel(0, nameAlignment);
            // Uses the same margin as lblTitleButton in the header.
            nameLabel.Margin = new Thickness(10, 0, 20, 0);
            functionLabel = CreateRowLabel(1, LayoutOptions.Start);
            destinationLabel = CreateRowLabel(2, LayoutOptions.Start);

            commandLabel = new Label {
                Text = "",
                FontFamily = "Arial",
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.LightGray,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(commandLabel, 0);

            commandBox = CreateTapArea(0, commandTapped);

            editImage = new Image {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0),
                Source = "edit.png",
                Scale = 0.5,
                IsVisible = false
            };
            Grid.SetColumn(editImage, 1);

            editBox = CreateTapArea(1, editTapped);

            // Column 3 of the row is split into two equal halves: the command text with its tap
            // area on the left, and the edit icon with its tap area on the right.
            var commandGrid = new Grid {
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            // The tap boxes are added after the label and image, so they are drawn on top and
            // receive the taps.
            commandGrid.Children.Add(commandLabel);
            commandGrid.Children.Add(commandBox);
            commandGrid.Children.Add(editImage);
            commandGrid.Children.Add(editBox);
            Grid.SetRow(commandGrid, 0);
            Grid.SetColumn(commandGrid, 3);

            var separator = new BoxView {
                VerticalOptions = LayoutOptions.Start,
                Color = Color.LightGray
            };
            // The separator sits in the 1-unit-high second row and spans all four columns as a
            // dividing line.
            Grid.SetRow(separator, 1);
            Grid.SetColumnSpan(separator, 4);

            rowGrid = new Grid {
                RowSpacing = 0,
                IsVisible = false,
                IsEnabled = false,
                RowDefinitions = {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = new GridLength(1) }
                },
                ColumnDefinitions = {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            Grid.SetRow(rowGrid, row);
            rowGrid.Children.Add(nameLabel);
            rowGrid.Children.Add(functionLabel);
            rowGrid.Children.Add(destinationLabel);
            rowGrid.Children.Add(commandGrid);
            rowGrid.Children.Add(separator);
        }
    }
}
