/*
 * Lets the user compose the command a master lamp sends at power-up: an effect (On, Off, Dimmer or
 * Scene), a delay in hours, minutes and seconds, and a destination. Taps on the effect cards and
 * the delay steppers change the screen directly, while the dimmer, scene, lamp and group popups
 * report back through App.EndOperation, which the page listens to only while it is visible. Every
 * accepted change enables Save; Save puts up a loading popup and calls SavePowerOnTxCommand, and
 * once a save has happened the OK of the alert replaces an opened command in the stored
 * configuration and closes the page.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page's state and wiring: the elements its code layout (PowerOnTxCommandSettingsPage.View.cs)
    /// creates, the constructors the list page calls, the answers of its pickers and the Save and
    /// Previous buttons of the navigation bar.
    /// </summary>
    public partial class PowerOnTxCommandSettingsPage : ContentPage
    {
        // Elements of the code layout
        CustomNavBar NavigationBar;
        /// <summary>
        /// An option card's BackgroundColor is its selected state: "#88FFFFFF" when selected and
        /// "#33FFFFFF" otherwise, which GridOn_Tapped and GridOff_Tapped both test and set.
        /// </summary>
        Grid GridDetails;
        Grid GridOn;
        Grid GridOff;
        Grid GridDimmer;
        Grid GridScene;
        Grid GridSingleLamp;
        Grid GridGroups;
        Grid GridBroadcast;
        Grid FooterGrid;
        RowDefinition FooterGridRow;
        Switch swEnableDisable;
        Label lblEnableDisable;
        Label lblHH;
        Label lblMM;
        Label lblSS;
        Label lblOn;
        Label lblOff;
        Label lblDimmer;
        Label lblScene;
        Label lblSingleLamp;
        Label lblGroups;
        Label lblBroadcast;
        Label lblTitleDelayTime;
        Label lblTitleEffect;
        Label lblTitleOn;
        Label lblTitleOff;
        Label lblTitleDimmer;
        Label lblTitleScene;
        Label lblTitleDestination;
        Label lblTitleSingleLamp;
        Label lblTitleGroups;
        Label lblTitleBroadcast;
        Image imgOn;
        Image imgOff;
        Image imgDimmer;
        Image imgScene;
        Image imgSingleLamp;
        Image imgGroups;
        Image imgBroadcast;
        Image imgEditDimmer;
        Image imgEditScene;
        Image imgEditSingleLamp;
        Image imgEditGroups;
        Image imgHHPlus;
        Image imgHHLess;
        Image imgMMPlus;
        Image imgMMLess;
        Image imgSSPlus;
        Image imgSSLess;
        BoxView boxHHPlus;
        BoxView boxHHLess;
        BoxView boxMMPlus;
        BoxView boxMMLess;
        BoxView boxSSPlus;
        BoxView boxSSLess;

        // The master lamp that sends the command at power-up, the command being built and, when
        // an existing command was opened, that command.
        LampDetails LampMaster;
        /// <summary>
        /// The OK handler removes the opened command's entries except the one that compares equal
        /// to Power, so Power must be the command the save stored or the new entry is removed too.
        /// </summary>
        PowerOnTxCommand Power;
        /// <summary>
        /// Null for a new command; set by the editing constructor and cleared once the OK handler
        /// has replaced it.
        /// </summary>
        PowerOnTxCommand SelectedPowerOnTxCommand;
        NetworkInfo CurrentNetwork;
        /// <summary>
        /// The OK answer in App_EndOperation acts only while this is true; an OK before any save
        /// leaves the page open.
        /// </summary>
        bool IsPowerOnTxCommandSaved = false;
        // What was sent, compared with what the device reports back
        string strDelayTime = "";
        string strEffect1 = "";
        string strEffect2 = "";
        string strDestination = "";
        int WAIT_NEXT_COMMAND = 500;

        /// <summary>
        /// While this holds a popup, Save does not push another one.
        /// </summary>
        LoadingPopupPage LoadingPopup;
        AlertPopup Alert;

        /// <summary>
        /// A new command sent by Master.
        /// </summary>
        public PowerOnTxCommandSettingsPage(LampDetails Master) : this()
        {
            // The chained parameterless constructor runs before this body, so the layout elements
            // already exist when InitPage runs.
            LampMaster = Master;
            // The page keeps the network current at creation, while the OK handler writes through
            // App.CurrentConfiguration as it is at that moment.
            CurrentNetwork = App.CurrentConfiguration;
            InitPage();
        }

        /// <summary>
        /// An existing command: its master and its settings are shown.
        /// </summary>
        public PowerOnTxCommandSettingsPage(PowerOnTxCommand Command) : this()
        {
            SelectedPowerOnTxCommand = Command;
            CurrentNetwork = App.CurrentConfiguration;
            // The list shows the master as "<label>: <name>"; a bare name is matched as it is.
            LampMaster = GetLampMasterAddress(Command) ?? CurrentNetwork.AppBllNetworkDetails.ListNwkLamps.FirstOrDefault(l => l.LampName == Command.Master);
            InitPage();
            // Loaded after InitPage so the stored settings replace what InitPage put on screen.
            LoadPowerOnTxCommandConfiguration(Command);
            // Switched off last, after loading, so an unchanged command starts with Save disabled;
            // the next edit enables it.
            NavigationBar.IsSaveEnabled = false;
        }

        void InitPage()
        {
            // The system bar and its back button are off; the page's CustomNavBar supplies Save
            // and Previous instead.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
            SetNavBarProperty();
            SetLabelText();
            SetFooterGridRowHeight();
            SetDelayDefaultTime();
            SetLabelFontSizeBasedOnOs();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Subscriptions are added on each appearance and removed on each disappearance, so
                // they stay balanced and the page reacts to App.EndOperation only while it is
                // visible.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception) { }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception) { }
            base.OnDisappearing();
        }

        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                await Navigation.PopAsync();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// SavePowerOnTxCommand closes the top popup on every outcome, so the loading popup goes
        /// up first.
        /// </summary>
        async void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
        {
            try
            {
                if (LoadingPopup == null)
                {
                    LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtSendingParameterInProgress, false);
                    await Navigation.PushPopupAsync(LoadingPopup);
                }
                SavePowerOnTxCommand();
            }
            catch (Exception) { }
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Each popup answer arrives here tagged by e.Type; a usable answer is shown on its
                // card label and enables Save, anything else leaves the page as it is.
                if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    // Dimmer level, e.g. "50%"
                    if (e.Data != null && e.Data.ToString() != "")
                    {
                        lblDimmer.Text = e.Data.ToString();
                        lblDimmer.IsVisible = true;
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventScenePopup)
                {
                    // An answer equal to the stored-scene text is ignored, like an empty one.
                    if (e.Data != null && e.Data.ToString() != "" && e.Data.ToString() != AppResources.txtStoredScene)
                    {
                        lblScene.Text = e.Data.ToString();
                        lblScene.IsVisible = true;
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedItem)
                {
                    if (e.Data != null)
                    {
                        // e.Data must be a LampDetails; any other type throws
                        // InvalidCastException, which the catch swallows with the label unchanged.
                        lblSingleLamp.Text = ((LampDetails)e.Data).LampName;
                        lblSingleLamp.IsVisible = true;
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventSelectedGroup)
                {
                    if (e.Data != null)
                    {
                        // Group choices also arrive as LampDetails, and the label takes their
                        // LampName.
                        lblGroups.Text = ((LampDetails)e.Data).LampName;
                        lblGroups.IsVisible = true;
                        NavigationBar.IsSaveEnabled = true;
                    }
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // OK of the "saved" alert: an opened command is replaced by the one just
                    // saved, and the page closes.
                    if (e.Data != null && e.Data.ToString() == AppResources.txtOK && IsPowerOnTxCommandSaved)
                    {
                        // Only an opened command needs cleanup; a new one just closes the page.
                        if (SelectedPowerOnTxCommand != null)
                        {
                            foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                            {
                                foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                                {
                                    // Walks every driver of every lamp: if the save stored Power
                                    // under the opened command's ID, that entry stays and every
                                    // other entry with that ID is removed.
                                    Driver.ListDriverPowerOnTxCommands.RemoveAll(p => p.IDPowerOnTxCommand == SelectedPowerOnTxCommand.IDPowerOnTxCommand && p != Power);
                                }
                            }
                            SelectedPowerOnTxCommand = null;
                            // The configuration string is rebuilt before it is written, so the
                            // file holds the lamp lists as just pruned.
                            App.CurrentConfiguration.UpdateConfigurationString();
                            await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                            if (App.CurrentUser.CloudEnabled == true)
                            {
                                App.CurrentConfiguration.CheckForCloudRefresh();
                            }
                            App.Settings.SaveListNetworks();
                            App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                        }
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// On, Off, Dimmer and Scene form one choice: selecting On clears the other three cards'
        /// marks, labels and edit icons, while the destination cards are left alone.
        /// </summary>
        async void GridOn_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A tap on the card already selected does nothing, so it does not enable Save.
                if (GridOn.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    // Fades to 0.25 and back in 125 ms each, about 250 ms, with the state swapped
                    // while the card is dim; Save is enabled only after the fade returns.
                    await GridOn.FadeTo(0.25, 125, Easing.CubicIn);
                    imgOn.Source = "check.png";
                    lblOn.IsVisible = true;
                    GridOn.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgOff.Source = "";
                    lblOff.IsVisible = false;
                    GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgDimmer.Source = "";
                    lblDimmer.IsVisible = false;
                    imgEditDimmer.IsVisible = false;
                    GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgScene.Source = "";
                    lblScene.IsVisible = false;
                    imgEditScene.IsVisible = false;
                    GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    await GridOn.FadeTo(1, 125, Easing.CubicIn);
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Mirror of GridOn_Tapped with the roles of On and Off swapped.
        /// </summary>
        async void GridOff_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOff.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOff.FadeTo(0.25, 125, Easing.CubicIn);
                    imgOff.Source = "check.png";
                    lblOff.IsVisible = true;
                    GridOff.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgOn.Source = "";
                    lblOn.IsVisible = false;
                    GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgDimmer.Source = "";
                    lblDimmer.IsVisible = false;
                    imgEditDimmer.IsVisible = false;
                    GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgScene.Source = "";
                    lblScene.IsVisible = false;
                    imgEditScene.IsVisible = false;
                    GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    await GridOff.FadeTo(1, 125, Easing.CubicIn);
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception) { }
        }

        // The delay steppers: hours 0-23, minutes and seconds 0-59. Each label holds the number
        // and its unit letter ("10s").
        void boxHHPlus_Tapped(object sender, EventArgs e) { StepDelay(lblHH, imgHHPlus, "h", 1, 23); }
        /// <summary>
        /// The Less taps pass the same Max with Step -1; the lower limit 0 is fixed in StepDelay.
        /// </summary>
        void boxHHLess_Tapped(object sender, EventArgs e) { StepDelay(lblHH, imgHHLess, "h", -1, 23); }
        void boxMMPlus_Tapped(object sender, EventArgs e) { StepDelay(lblMM, imgMMPlus, "m", 1, 59); }
        void boxMMLess_Tapped(object sender, EventArgs e) { StepDelay(lblMM, imgMMLess, "m", -1, 59); }
        void boxSSPlus_Tapped(object sender, EventArgs e) { StepDelay(lblSS, imgSSPlus, "s", 1, 59); }
        void boxSSLess_Tapped(object sender, EventArgs e) { StepDelay(lblSS, imgSSLess, "s", -1, 59); }

        /// <summary>
        /// Worked example: "12m" plus 1 drops the last character, parses 12, gives 13 and writes
        /// "13m". At "59m" plus 1 the result 60 exceeds Max, and at "0h" minus 1 it is below 0, so
        /// the label stays and Save is not enabled: values stop at the ends rather than wrap.
        /// </summary>
        async void StepDelay(Label lblValue, Image imgArrow, string strUnit, int Step, int Max)
        {
            try
            {
                // The arrow pulses (scale to 1.3, a 50 ms pause, back to 1) before the value
                // changes, so the label updates about 150 ms after the tap.
                await imgArrow.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(50);
                await imgArrow.ScaleTo(1, 50, Easing.Linear);
                // A label without a number before its last character, such as an empty one, throws
                // here and the catch leaves the value unchanged.
                int Value = Convert.ToInt32(lblValue.Text.Substring(0, lblValue.Text.Length - 1)) + Step;
                if (Value >= 0 && Value <= Max)
                {
                    lblValue.Text = Value.ToString() + strUnit;
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception) { }
        }
    }
}
