/*
 * Holds the state and event wiring of a page that edits one EnOcean switch attached to a gateway
 * lamp. Three constructors fill in the gateway, configuration, key, name and button count, then
 * share InitPage, which builds the view, sets up the navigation bar and prepares the button rows.
 * Handlers are attached on each appearance and removed on each disappearance, so popup answers
 * arriving through App.EndOperation are handled only while the page is visible. Those answers are
 * routed by event type: menu choices, multi-click rows, edited commands and confirm or OK replies.
 * ButtonIdSelected and ButtonSelected are set when a row is tapped and tell the later popup
 * answers which button they belong to.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page's state and wiring: an EnOcean switch on a mini gateway. Each button row shows
    /// the button's function and destination (edited through the row's edit box) and, in
    /// multi-click mode, its command table (the row's command box); Save stores the switch in the
    /// gateway's EnOcean configuration.
    /// </summary>
    public partial class EnOceanMiniGatewaySettingsPage : ContentPage
    {
        // Elements of the code layout (EnOceanMiniGatewaySettingsPage.View.cs)
        CustomNavBar NavigationBar;
        Label lblTitleDelayTime;
        Label lblEnableDisable;
        Switch swEnableDisable;
        Grid Grid_EnableDisable;
        Label lblMsgError;
        Label lblTitleButton;
        Label lblTitleFunction;
        Label lblTitleDestination;
        Label lblTitleCommand;
        /// <summary>
        /// One field per row, A to E; the tap handlers below pass the matching field together with
        /// index 0-4 and the letter, so the three must stay aligned.
        /// </summary>
        Grid Grid_ButtonA, Grid_ButtonB, Grid_ButtonC, Grid_ButtonD, Grid_ButtonE;
        Label lblButtonA, lblButtonB, lblButtonC, lblButtonD, lblButtonE;
        Label lblButtonFunction_A, lblButtonFunction_B, lblButtonFunction_C, lblButtonFunction_D, lblButtonFunction_E;
        Label lblButtonDestination_A, lblButtonDestination_B, lblButtonDestination_C, lblButtonDestination_D, lblButtonDestination_E;
        Label lblButtonCommand_A, lblButtonCommand_B, lblButtonCommand_C, lblButtonCommand_D, lblButtonCommand_E;
        BoxView boxButtonCommand_A, boxButtonCommand_B, boxButtonCommand_C, boxButtonCommand_D, boxButtonCommand_E;
        Image imgEditButton_A, imgEditButton_B, imgEditButton_C, imgEditButton_D, imgEditButton_E;
        BoxView boxEditButton_A, boxEditButton_B, boxEditButton_C, boxEditButton_D, boxEditButton_E;
        Grid ButtonsDetailsGrid;
        Grid GridDetails;
        Grid FooterGrid;
        RowDefinition FooterGridRow;

        // The gateway, the switch and the button being edited (0-4, "A"-"E")
        LampDetails LampMaster;
        /// <summary>
        /// Four is only a default; every constructor overwrites it from NButtons.
        /// </summary>
        int NumberOfButtons = 4;
        /// <summary>
        /// True only through the editing constructor; it decides whether Save starts enabled, both
        /// in InitPage and after Refresh.
        /// </summary>
        bool IsEditMode = false;
        /// <summary>
        /// Passed only by the first constructor; the other two leave it false.
        /// </summary>
        bool IsEnOceanConfAlreadyExist = false;
        EnOceanConfiguration EnOceanConf;
        /// <summary>
        /// Stays empty when the page is opened for editing, because that constructor passes no key
        /// or name.
        /// </summary>
        string strConfigurationKey = "";
        string strEnOceanName = "";
        EnOceanConfiguration EnOceanConfigurationToSave_tmp;
        EnOcean EnOceanToSave_tmp;
        /// <summary>
        /// Index 0 is button A. It changes only together with ButtonSelected, in ShowCommandTable
        /// and ShowButtonMenu, and is the index TryToSetCommand receives.
        /// </summary>
        int ButtonIdSelected = 0;
        string ButtonSelected = "A";

        // Connection
        private const int CONNECTION_ATTEMPTS_MAX = 3;
        bool isStrartIntialization = false;
        bool bRetryConnection = false;
        int RetryConnectionCount;
        // The switch table is read in portrait (the page has no landscape layout)
        bool LandScape = false;
        /// <summary>
        /// Set at the end of InitPage even when its try block fails, so switch changes made while
        /// the controls are first filled are not treated as user edits.
        /// </summary>
        bool IsPageInitialized = false;
        /// <summary>
        /// Unlike the handlers, this flag survives disappearing, so coming back from a popup or
        /// another page does not call InitApplication again.
        /// </summary>
        bool IsTableRequested = false;

        /// <summary>
        /// These are non-null while this page's own popup is open. The null checks before pushing
        /// stop a second popup from being stacked on the first.
        /// </summary>
        LoadingPopupPage LoadingPopup;
        AlertPopup Alert;
        AlertChoosePopup AlertChoose;

        /// <summary>
        /// A new switch (Key, Name, NButtons buttons) on a gateway that already has the EnOcean
        /// configuration Conf.
        /// </summary>
        public EnOceanMiniGatewaySettingsPage(LampDetails Master, EnOceanConfiguration Conf, string Key, int NButtons, string Name, bool IsConfAlreadyExist)
        {
            LampMaster = Master;
            EnOceanConf = Conf;
            strConfigurationKey = Key;
            NumberOfButtons = NButtons;
            strEnOceanName = Name;
            IsEnOceanConfAlreadyExist = IsConfAlreadyExist;
            InitPage();
        }

        /// <summary>
        /// A new switch (Key, Name, NButtons buttons) on the gateway Master.
        /// </summary>
        public EnOceanMiniGatewaySettingsPage(LampDetails Master, string Key, int NButtons, string Name)
        {
            // EnOceanConf stays null and IsEditMode stays false here.
            LampMaster = Master;
            strConfigurationKey = Key;
            NumberOfButtons = NButtons;
            strEnOceanName = Name;
            InitPage();
        }

        /// <summary>
        /// The configuration Conf of the gateway Master, opened for editing.
        /// </summary>
        public EnOceanMiniGatewaySettingsPage(LampDetails Master, EnOceanConfiguration Conf, int NButtons, bool IsEdit)
        {
            // The key and name stay empty; the switch comes from Conf.
            LampMaster = Master;
            EnOceanConf = Conf;
            NumberOfButtons = NButtons;
            IsEditMode = IsEdit;
            InitPage();
        }

        /// <summary>
        /// InitializeComponent runs outside the try, so a layout failure reaches the constructor.
        /// Failures after it are caught, and the page is still marked initialized.
        /// </summary>
        void InitPage()
        {
            InitializeComponent();
            try
            {
                // The page draws its own CustomNavBar, so the platform bar and back button are
                // hidden.
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);

                NavigationBar.Title = AppResources.titleEnOcean;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = true;
                // A new switch can be stored as it is; an edited one once something changed.
                NavigationBar.IsSaveEnabled = !IsEditMode;
                // With no current configuration, the subtitle shows an error text instead of a
                // network name.
                NavigationBar.Subtitle = (App.CurrentConfiguration != null) ? App.CurrentConfiguration.NetworkName : AppResources.txtError_006;
                // The footer row is collapsed to zero height.
                FooterGridRow.Height = 0;

                lblTitleDelayTime.Text = AppResources.txtActivation;
                lblEnableDisable.Text = AppResources.txtEnableDisable;
                lblTitleFunction.Text = AppResources.txtTitleFunction;
                lblTitleDestination.Text = AppResources.txtTitleDestination;
                lblTitleCommand.Text = AppResources.txtTitleCommand;

                // Order matters: the rows are first laid out for the button count, then given
                // default values, then adjusted to the switch state. The switch handler calls the
                // same SetControlsBasedOnSwitch later.
                SetButtonsNumber(NumberOfButtons);
                SetDefaultControlValue();
                SetControlsBasedOnSwitch();
            }
            catch (Exception) { }
            IsPageInitialized = true;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Each subscription here has a matching removal in OnDisappearing. Without the
                // removal, every return to the page would add another handler, and each popup
                // answer would be handled more than once.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick += NavigationBar_btnSave_EventClick;
                NavigationBar.btnRefresh_EventClick += NavigationBar_btnRefresh_EventClick;

                // The switch table is read on the first appearance; Refresh reads it again after
                // an error.
                if (!IsTableRequested)
                {
                    IsTableRequested = true;
                    InitApplication();
                }
            }
            catch (Exception) { }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
                NavigationBar.btnSave_EventClick -= NavigationBar_btnSave_EventClick;
                NavigationBar.btnRefresh_EventClick -= NavigationBar_btnRefresh_EventClick;
            }
            catch (Exception) { }
            base.OnDisappearing();
        }

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // App.EndOperation is shared by all pages, so the page filters by event type;
                // e.Data carries the popup's answer as text.
                if (e.Type == App.EnumEventType.EventMenuPopup)
                {
                    // Button menu, function menu or destination menu
                    if (e.Data != null && e.Data.ToString() != "")
                        OptionMenuSelection(e.Data.ToString());
                }
                else if (e.Type == App.EnumEventType.EventSwitchPopup)
                {
                    // A row of the multi-click table, "<click> <command>": edit it
                    if (e.Data == null)
                        return;
                    string strRow = e.Data.ToString();
                    // For a row "<click><rest>", the popup receives the click prefix and the
                    // remaining text unchanged, separator included. The first matching prefix in
                    // this list wins.
                    string[] Clicks = { AppResources.txtClick_1, AppResources.txtClick_2, AppResources.txtClick_3, AppResources.txtClick_4, AppResources.txtClick_5 };
                    foreach (string strClick in Clicks)
                    {
                        if (strRow.StartsWith(strClick))
                        {
                            EditSwitchCommandPopup popup = new EditSwitchCommandPopup(strClick, strRow.Substring(strClick.Length));
                            await Navigation.PushPopupAsync(popup, true);
                            break;
                        }
                    }
                }
                else if (e.Type == App.EnumEventType.EventSwitchEditCommandPopup)
                {
                    // "<click>;<type>;<value>" for the button whose table is open
                    if (e.Data != null)
                        await TryToSetCommand(ButtonIdSelected, e.Data.ToString());
                }
                else if (e.Type == App.EnumEventType.EventChoosePopup)
                {
                    // This is read before clearing, because it tells whether this page's
                    // AlertChoose is the popup answering. Clearing it lets a later Previous press
                    // ask again.
                    bool IsMyQuestion = (AlertChoose != null);
                    AlertChoose = null;
                    if (e.Data == null)
                        return;
                    // Confirm of "leave without saving", or OK of the "saved" alert
                    if ((IsMyQuestion && e.Data.ToString() == AppResources.txtConfirm) || e.Data.ToString() == AppResources.txtOK)
                    {
                        await Navigation.PopAsync();
                    }
                }
            }
            catch (Exception) { }
        }

        async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // When Save is both visible and enabled, there are unsaved changes, so the user is
                // asked before leaving; otherwise the page pops at once. The answer comes back
                // through App_EndOperation.
                if (NavigationBar.IsSaveEnabled && NavigationBar.IsSaveVisible)
                {
                    if (AlertChoose == null)
                    {
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnOceanMode2NotSavedChangesMsg, AppResources.txtConfirm, AppResources.txtCancel);
                        await Navigation.PushPopupAsync(AlertChoose);
                    }
                }
                else
                {
                    await Navigation.PopAsync();
                }
            }
            catch (Exception) { }
        }

        void NavigationBar_btnRefresh_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Shows the controls an error had hidden and puts Save back to its initial state
                // for the mode before calling InitApplication again.
                lblMsgError.IsVisible = false;
                ButtonsDetailsGrid.IsVisible = true;
                Grid_EnableDisable.IsVisible = true;
                NavigationBar.IsSaveVisible = true;
                NavigationBar.IsSaveEnabled = !IsEditMode;
                InitApplication();
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Writes enable/disable to the gateway, reads it back and stores the switch in the
        /// gateway's EnOcean configuration.
        /// </summary>
        async void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Order matters: the loading popup opens first, then the configuration built by
                // SaveEnOceanConfiguration is sent and read back. Only a successful read-back
                // leads to anything being stored locally.
                await OpenLoadingPopup(AppResources.txtEnOceanConfigurationSavingInProgress);
                await SendCommandToSetEnOceanConfiguration(SaveEnOceanConfiguration());
                if (await ReadEnOceanConfiguration())
                {
                    AssignEnOceanToDriver(EnOceanConfigurationToSave_tmp);
                    // The configuration string is rebuilt before it is saved compressed under the
                    // network ID. The cloud refresh check runs only for users with cloud enabled.
                    App.CurrentConfiguration.UpdateConfigurationString();
                    await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                    if (App.CurrentUser.CloudEnabled)
                    {
                        App.CurrentConfiguration.CheckForCloudRefresh();
                    }
                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                    // The loading popup is closed before the alert is pushed, so the two popups do
                    // not overlap.
                    await CloseLoadingPopup();
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtEnOceanConfigurationSavedCorrectly, false, true, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
                else
                {
                    await CloseLoadingPopup();
                    if (Alert == null)
                    {
                        // The failure text adds the status and mode last reported by
                        // App.Bluetooth.
                        Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtEnOceanConfigurationSavedFailed +
                                                   "\r\nSTATUS: " + App.Bluetooth.strEnOceanStatus +
                                                   "\r\nMODE: " + App.Bluetooth.strEnOceanMode, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception still closes the loading popup, so the page is not left covered.
                await CloseLoadingPopup();
            }
        }

        void swEnableDisable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // PropertyChanged fires for every property of the switch, so only IsToggled
                // counts, and only after InitPage has finished.
                if (e.PropertyName == Switch.IsToggledProperty.PropertyName && IsPageInitialized)
                {
                    SetControlsBasedOnSwitch();
                    // Any toggle enables Save, even one that returns the switch to its first
                    // state.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception) { }
        }

        // The command box of a row opens the button's multi-click table (multi-click function
        // only); the edit box opens the button's function/destination menu.
        void boxButtonCommand_A_Tapped(object sender, EventArgs e) { ShowCommandTable(0, "A", lblButtonCommand_A); }
        void boxButtonCommand_B_Tapped(object sender, EventArgs e) { ShowCommandTable(1, "B", lblButtonCommand_B); }
        void boxButtonCommand_C_Tapped(object sender, EventArgs e) { ShowCommandTable(2, "C", lblButtonCommand_C); }
        void boxButtonCommand_D_Tapped(object sender, EventArgs e) { ShowCommandTable(3, "D", lblButtonCommand_D); }
        void boxButtonCommand_E_Tapped(object sender, EventArgs e) { ShowCommandTable(4, "E", lblButtonCommand_E); }
        void boxEditButton_A_Tapped(object sender, EventArgs e) { ShowButtonMenu(0, "A", imgEditButton_A); }
        void boxEditButton_B_Tapped(object sender, EventArgs e) { ShowButtonMenu(1, "B", imgEditButton_B); }
        void boxEditButton_C_Tapped(object sender, EventArgs e) { ShowButtonMenu(2, "C", imgEditButton_C); }
        void boxEditButton_D_Tapped(object sender, EventArgs e) { ShowButtonMenu(3, "D", imgEditButton_D); }
        void boxEditButton_E_Tapped(object sender, EventArgs e) { ShowButtonMenu(4, "E", imgEditButton_E); }

        async void ShowCommandTable(int IdButton, string strButton, Label lblCommand)
        {
            try
            {
                // The table opens only when the row's command label shows txtDetails. The button
                // is recorded before the read, so the following EventSwitchPopup and
                // EventSwitchEditCommandPopup answers apply to it.
                if (lblCommand.Text == AppResources.txtDetails)
                {
                    ButtonIdSelected = IdButton;
                    ButtonSelected = strButton;
                    await TryToReadSwitchCommands();
                }
            }
            catch (Exception) { }
        }

        async void ShowButtonMenu(int IdButton, string strButton, Image imgEdit)
        {
            try
            {
                // A hidden edit icon makes the row ignore taps. Both ScaleTo steps (0.8, then 0.5,
                // 50 ms each) are awaited, so the press animation ends before the menu opens.
                if (imgEdit.IsVisible)
                {
                    await imgEdit.ScaleTo(0.8, 50, Easing.Linear);
                    await imgEdit.ScaleTo(0.5, 50, Easing.Linear);
                    ButtonIdSelected = IdButton;
                    ButtonSelected = strButton;
                    SwitchMenuOptions(strButton);
                }
            }
            catch (Exception) { }
        }
    }
}
