using Draderex.Models;
using Plugin.BLE.Abstractions.Exceptions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnOceanSettingsPage : ContentPage
    {
        bool EnableDisable;     //Stato del dispositivo: On/Off (bistabile)
        bool m_Mode;            //mode Switch On/Off (le due On)
        bool m_Mode1;           //Stato switch mode1 per il singolo device (associato o non associato in LOCAL)
        bool m_Group;           //Indica se il device è all'interno di un gruppo selezionatos
        bool m_Broadcast;       //Indica se il device è all'interno di un gruppo di broadcast selezionato
        bool Edit;              //Se vengono scelti dalle list View action e scene -> controllo e modifica

        string NameDeviseMode1;         //Nome del device che ha impostato mode1 a true

        public string m_Command;    //Contiene il comando da inviare al device

        public EnOceanSettingsPage()
        {
            // InitializeComponent creates NavigationBar, so it must run before the handler is
            // attached.
            InitializeComponent();
            NavigationBar.OnLeftImageTapped += NavigationBar_OnLeftImageTapped;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            int Timer;

            var host = EnOceanUtils.currentdevice;

            //Dove mi trovo: Setting o Edit
            if (ApplicationModel.GetInstance().Comefrom== "Edit")
            {
                NavigationBar.labelMiddle = "Settings_Edit";
                Edit = true;
                // Comefrom is cleared once read. A later OnAppearing, such as returning from
                // DelayTimePage with "SettingsPage", keeps the previous Edit flag and title.
                ApplicationModel.GetInstance().Comefrom = "";
            }
            else if (ApplicationModel.GetInstance().Comefrom == "Setting")
            {
                NavigationBar.labelMiddle = "Settings";
                Edit = false;
                ApplicationModel.GetInstance().Comefrom = "";
            }

            // host.idMaster must resolve to a device, because its nameDevice is read below without
            // a check.
            var device = EnOceanUtils.FindDeviceById(host.idMaster); //device a cui appartiene il device corrente

            //Formatto le label
            lblEnableDisable.TextColor=Color.FromHex(Constants.DisableColor);


            //Recupero dati dal device corrente
            //Attach Command
            m_Command = host.Command;
            if (m_Command == null)
            { m_Command = Constants.FF60Hex80; } //IMP: DEVE ESSERE SEMPRE IMPOSTATO DA ESTERNO; Default: Off and Local Mode

            //Attach Timer
            Timer = host.Timer;
            // A stored timer of 0 is taken as unset and replaced by the default.
            if (Timer == 0)
            { Timer = Constants.TIMERDEFAULT; }

            //Attach NameDeviseMode1
            NameDeviseMode1 = host.NameDeviseMode1;

            //Attach if m_Mode1
            if (NameDeviseMode1 == null)
            {
                m_Mode1 = false;
                NameDeviseMode1 = "";
            }
            else
            { 
                // Only null means no device holds mode1. An empty name coming from the host still
                // counts as set and locks GridMode1.
                m_Mode1 = true;
            }
         

            //Controllo che device mi trovo e le info di stato
            if (device.nameDevice== "Dimmer" || device.nameDevice=="DimmerConPot" ||
                device.nameDevice=="HeliosHF" || device.nameDevice=="Bento" ||
                device.nameDevice=="Volare" || device.nameDevice=="Lupine" ||
                device.nameDevice=="" || device.nameDevice=="" || device.nameDevice=="" || device.nameDevice=="")
            {
                //Attach EnableDisable
                string Disable = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                // Only the exact off string counts as OFF. Any other command, including the Mode1
                // and Mode2 ones, shows the switch as ON.
                if (m_Command == Disable) { EnableDisable = false; swEnableDisable.IsToggled = false; lblEnableDisable.Text = "OFF"; }
                else { EnableDisable = true; swEnableDisable.IsToggled = true; lblEnableDisable.Text = "ON"; }
                //Attach Mode1
                string Mode1 = EnOceanUtils.DimmerAddress + Constants.FFFMode1;
                if (m_Command == Mode1) 
                { 
                    m_Mode = true; 
                    imgMode1.Source= "checkbox_T.png"; 
                }
                else 
                { 
                    m_Mode = false; 
                    imgMode1.Source = "checkbox_F.png"; 
                }
                //Attach Mode2
                string Mode2 = EnOceanUtils.DimmerAddress + Constants.FF60Hex63 + Timer.ToString("X2") + Constants.Hex81;
                // Timer is formatted as two upper-case hex digits, e.g. 30 gives "1E" and 5 gives
                // "05". Mode2 is recognised only when the stored command was built with this exact
                // timer and address.
                if (m_Command == Mode2) 
                { 
                    imgEditMode2.IsVisible = true;
                }
                else
                {
                    imgEditMode2.IsVisible = false;                  
                }
            }

            //Foramtto GridMode1 da abilitare o meno
            if (m_Mode1) //se è stato selezionato un device che non è collegabile
            {
                // While another device holds mode1, the Mode1 panel is dimmed and ignores taps.
                GridMode1.Opacity = 0.4;
                GridMode1.IsEnabled = false;
            }
            else
            {
                GridMode1.Opacity = 1;
                GridMode1.IsEnabled = true;
            }
        }

        #region CHANGE VALUE

        //Cambio valore in Local
        void SetControllD2LocalMode()
        {

            // The lookup here is by deviceId, not idMaster. If nothing is found, nothing is saved.
            var device = EnOceanUtils.FindDeviceById(EnOceanUtils.currentdevice.deviceId);                  //device selezionato
            var instance = DatabaseManager.GetInstance();

            if (device != null)
            {
                // Inside this branch lblMode2.Text must be a number followed by two characters,
                // e.g. "30 s" parses as 30. Shorter or non-numeric text makes Int32.Parse or
                // Substring throw.
                if (device.nameDevice == "Dimmer" || device.nameDevice == "DimmerConPot" ||
                   device.nameDevice == "HeliosHF" || device.nameDevice == "Bento" ||
                   device.nameDevice == "Volare" || device.nameDevice == "Lupine" ||
                   device.nameDevice == "" || device.nameDevice == "" || device.nameDevice == "" || device.nameDevice == "")
                {

                    //Aggiorno localmente
                    var d = new Device
                    {
                        nameDevice = device.nameDevice,
                        idDevice = device.idDevice,
                        Name = device.Name,
                        deviceId = device.deviceId,
                        deviceName = device.deviceName,
                        state = device.state,
                        type = device.type,  //relativo a Madre o Figlio
                        typefather = device.typefather, //relativo a Madre o Figlio
                        RSSI = device.RSSI,
                        peripheral = device.peripheral,
                        pgp = device.pgp,
                        allDevice = device.allDevice,

                        Command = m_Command,    //salva il comando inviato
                        Timer = Int32.Parse(lblMode2.Text.Substring(0, lblMode2.Text.Length - 2)),
                        ModeSelected = device.ModeSelected,
                        idMaster = device.idMaster,
                        NameDeviseMode1 = NameDeviseMode1,
                    };
                    // j counts only the matching devices, starting at 1, and is passed with each
                    // one to UpdateDataDevice.
                    int j = 1;
                    //Aggiorna tutti i device figlio del master
                    foreach (var element in EnOceanUtils.modelUtilsinstance.allDevice)
                    {
                        // Every device sharing the same idMaster gets the same Command and Timer,
                        // so all linked devices store the command just sent.
                        if (element.idMaster == device.idMaster)
                        {
                            element.Command = m_Command;
                            element.Timer = d.Timer;
                            instance.UpdateDataDevice(element, j);
                            j++;
                        }
                    }
                    
                    // An empty name never overwrites the current device name.
                    if (device.Name != "") { EnOceanUtils.currentdevice.Name = device.Name; }
                    EnOceanUtils.currentdevice.nameDevice = device.nameDevice;
                    EnOceanUtils.currentdevice.Command = d.Command;
                    EnOceanUtils.currentdevice.ModeSelected = d.ModeSelected;
                    EnOceanUtils.currentdevice.Timer = d.Timer;
                    EnOceanUtils.currentdevice.NameDeviseMode1 = NameDeviseMode1;
                }
            }
        }
        #endregion

        #region SWITCH
        //CHANGE MODE ON SWITCH EnableDisable
        async void swEnableDisable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) //On/Off Switch
        {
            // PropertyChanged fires for every property of the switch, not only IsToggled. When the
            // switch state is unchanged, no branch below sends anything, but the state is still
            // saved at the end.
            var sw = sender as Switch;
            if (sw != null)
            {
                // The message is shown, but the toggle still goes on to the branches below.
                if(m_Mode1)
                {
                    string Addr = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                    showMessageWithTimer(Addr, NameDeviseMode1);
                }

                ApplicationModel.GetInstance().EnableDisable = sw.IsToggled;
                if (sw.IsToggled) { lblEnableDisable.Text = "ON"; }  //Led sempre verde quando ON
                else { lblEnableDisable.Text = "OFF"; lblEnableDisable.TextColor = Color.FromHex(Constants.DisableColor); } //Luminaria, senza nessuna actions

                if (!EnableDisable && sw.IsToggled) //Accendo Luminaria
                {
                    m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80; //Accendo
                    EnOceanUtils.m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                    await EnOceanBluetooth.GetInstance().SendCommand(m_Command);
                }
                else if (ApplicationModel.GetInstance().ModeSelected != 0 && EnableDisable && !sw.IsToggled) //Spengo luminaria perchè sono in actions o senes
                {
                    m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80; //Spengo
                    EnOceanUtils.m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                    await EnOceanBluetooth.GetInstance().SendCommand(m_Command);
                    // ModeSelected is reset, so the next switch-off takes the plain path and
                    // closes the page.
                    ApplicationModel.GetInstance().ModeSelected = 0;
                }
                else if (ApplicationModel.GetInstance().ModeSelected== 0 && EnableDisable && !sw.IsToggled) //Spego luminamia standard e faccio vedere il log
                {
                    //Attivo immagine red
                    ApplicationModel.GetInstance().ChResultImage = true;
                    m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80; //Spengo
                    EnOceanUtils.m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                    await EnOceanBluetooth.GetInstance().SendCommand(m_Command);
                    ApplicationModel.GetInstance().ModeSelected = 0;
                    // Only the plain off case, with ModeSelected at 0, closes the page. The state
                    // is still saved after the pop.
                    await this.Navigation.PopModalAsync();
                }
                // EnableDisable still holds the previous state while the branches above run, since
                // each compares it with the new sw.IsToggled. It must be updated only here, after
                // them; set earlier, no branch would ever match.
                EnableDisable = sw.IsToggled;
                SetControllD2LocalMode();
            }
        }

        //CHANGE MODE ON SWITCH
        async void swMode_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) //Mode 1/2 Switch
        {
            var sw = sender as Switch;
            if (sw != null)
            {
            }
        }
        #endregion

        #region ACTIONS
        void imgHelpMode1_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("ATTENTION", "The device to be controlled must be recalled first", "CLOSE");
        }

        async void imgMode1_Tapped(object sender, EventArgs e)
        {
            // Each tap flips the mode: checked sends the Mode1 command, unchecked sends the off
            // command. Both cases send first and then save.
            m_Mode = !m_Mode;
            if (m_Mode)
            {
                imgMode1.Source = "checkbox_T.png";
                m_Command = EnOceanUtils.DimmerAddress + Constants.FFFMode1;
                EnOceanUtils.m_Command = EnOceanUtils.DimmerAddress + Constants.FFFMode1;

                await EnOceanBluetooth.GetInstance().SendCommand(m_Command);
                SetControllD2LocalMode();
            }
            else
            {
                imgMode1.Source = "checkbox_F.png";
                m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;
                EnOceanUtils.m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex80;

                await EnOceanBluetooth.GetInstance().SendCommand(m_Command);
                SetControllD2LocalMode();            
            }
        }

        async void imgHelpMode2_Tapped(object sender, EventArgs e)
        {
            Application.Current.MainPage.DisplayAlert("ATTENTION", "The device to be controlled must be recalled first", "CLOSE");
        }

        void imgEditMode2_Tapped(object sender, EventArgs e)
        {
            //Apro finestra per inserire valore
            m_Command = EnOceanUtils.DimmerAddress + Constants.FF60Hex63 + EnOceanUtils.ModeTimer.ToString("X2") + Constants.Hex81;
            // "SettingsPage" matches neither "Edit" nor "Setting" in OnAppearing, so on return the
            // page keeps its current mode and title.
            ApplicationModel.GetInstance().Comefrom = "SettingsPage";
            // The push is not awaited, so the save below runs at once, with the timer still shown
            // in lblMode2.
            Navigation.PushModalAsync(new DelayTimePage());

            SetControllD2LocalMode();
            lblMode2.IsVisible = false;
        }
        #endregion

        #region CHANGE VALUE Potenza, Dissolvenza, Tempo Delay
        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the hardware back button, so the page closes only through
            // the navigation bar's left image.
            return true;
        }
        #endregion

        #region GESTOR TOOLBAR SETTINGS
        async void NavigationBar_OnLeftImageTapped(object sender, EventArgs e)
        {
            await this.Navigation.PopModalAsync();
        }
        #endregion

        #region LAYOUT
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
        /// The alpha byte 0x11 (17 of 255) gives a white overlay of about 7%.
        /// </summary>
        static readonly Color PanelColor = Color.FromHex("#11FFFFFF");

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
        /// Row 0 sizes to the title and row 1 takes the rest. Children added without Grid.SetRow
        /// land in row 0, which is where the section title goes.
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
        /// The tap is attached to the whole panel. Row 0 holds the image and title, and row 1 the
        /// value, help and edit items.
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
        /// Value labels start hidden and sit in row 1 of their panel.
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
        /// Edit images start hidden; imgEditMode2 is shown in OnAppearing only when the stored
        /// command is the Mode2 command.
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
        /// Each call adds a new recognizer, so attaching twice to the same view would fire the
        /// handler twice.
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
