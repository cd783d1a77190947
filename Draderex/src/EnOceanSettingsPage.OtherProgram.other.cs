using Draderex.Models;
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

    }
}
