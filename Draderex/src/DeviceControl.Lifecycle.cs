/*
 * Shows a wall switch, connects to it over Bluetooth and applies the button settings chosen in
 * popups. The constructor stores the device and zeroes the stored screen size, so the first
 * OnSizeAllocated calls InitApplication; later calls come from a resize that changes both
 * dimensions and from a lost connection. OnAppearing and OnDisappearing add and remove the
 * App.EndOperation and connection-lost handlers in pairs. App_EndOperation routes each popup
 * result to the menu handler, the rename, the multi-click editor or the command setter. All of
 * these act on the button held in ButtonSelected and ButtonIdSelected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using SkiaSharp;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The page-level half of the wall switch page: construction, state, screen size, appearing,
    /// the start of the application (connect and read the switch) and the popup results that
    /// drive the switch settings (function, destination, multi-click commands, rename).
    /// </summary>
    public partial class DeviceControl : ContentPage
    {
        #region State
        private int RadiusDivisor = 5;
        private float maxangle = 5f;
        private SKColor arccolor = new SKColor(255, 255, 255, 255);
        private double spacerow = 2;

        private int CONNECTION_ATTEMPTS_MAX = 6;
        private SKCanvas CurrentCanvas;
        /// <summary>
        /// Set while InitApplication runs. Because InitApplication awaits TryToConnect, a call
        /// arriving during that wait sees true and returns at once.
        /// </summary>
        private bool isStartInitialization = false;
        /// <summary>
        /// Last size given by OnSizeAllocated. Zero until the first layout, so that the first
        /// layout always counts as a change.
        /// </summary>
        private double ScreenW;
        private double ScreenH;
        private bool LandScape = false;
        private LampDetails SelectedDevice = null;
        private bool IsEnOceanConfAssociated = false;
        /// <summary>
        /// Three buttons (A, B, C), or four when EnOcean entries exist.
        /// </summary>
        private int numberOfButtons = 3;
        /// <summary>
        /// The popup results in App_EndOperation and OptionMenuSelection apply to the button named
        /// here and its numeric id below.
        /// </summary>
        private string ButtonSelected = "";
        private int ButtonIdSelected = 0;
        private LoadingPopupPage WaitingPage = null;
        /// <summary>
        /// Controls the timer tick sends. Null entries are skipped when sending and count as
        /// released.
        /// </summary>
        private List<ICUstomControl> lstCustomControls = new List<ICUstomControl>();
        private float maxsize;
        private float maxradius;
        private float CircleDistance;
        private SKPoint Center;
        private SKPoint Center2;
        private bool bRetryConnection = false;
        private int RetryConnectionCount = 0;
        /// <summary>
        /// Keeps StartTimer from registering the page twice. It is cleared when every control is
        /// released or when the tick throws.
        /// </summary>
        private bool timerrunning;
        ControlDriver currentdrivertype;
        int curcntrlindex;
        int currentdriver;
        int currentdriver2;
        #endregion

        /// <summary>
        /// A device opened without EnOcean entries gets the three-button layout.
        /// </summary>
        public DeviceControl(LampDetails Lamp) : this(Lamp, false)
        {
        }

        /// <summary>
        /// hasEnOcean: the device has EnOcean entries, shown in the header, and a fourth button.
        /// </summary>
        public DeviceControl(LampDetails Lamp, bool hasEnOcean)
        {
            // An exception anywhere in construction is caught and dropped, so fields set after the
            // failing line keep their defaults.
            try
            {
                InitializeComponent();
                SelectedDevice = Lamp;
                IsEnOceanConfAssociated = hasEnOcean;
                numberOfButtons = hasEnOcean ? 4 : 3;

                // Zeroing the stored size makes the first OnSizeAllocated start the page.
                ScreenW = 0;
                ScreenH = 0;
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false);

                this.Title = SelectedDevice.LampName;
                lblLampName.Text = lblLampNameLandPhone.Text = SelectedDevice.LampName;
                // The icon comes from the first driver's SName. A device with no drivers gets
                // "suspension.png".
                imgLamp.Source = SelectedDevice.ListLampDrivers.Count > 0 ? GetIconFromCatalog(SelectedDevice.ListLampDrivers[0].BllSName) : "suspension.png";

                lblTitleFunction.Text = AppResources.txtTitleFunction;
                lblTitleDestination.Text = AppResources.txtTitleDestination;
                lblTitleCommand.Text = AppResources.txtTitleCommand;
                lblButtonA.Text = "A";
                lblButtonB.Text = "B";
                lblButtonC.Text = "C";
                lblButtonD.Text = "D";
                // Button D's grid is shown only in the four-button layout.
                Grid_Button_D.IsVisible = IsEnOceanConfAssociated;

                // Drawing starts on the first driver and control, as a switch. The second driver
                // index starts at -1.
                currentdriver = 0;
                currentdriver2 = -1;
                currentdrivertype = ControlDriver.Switch;
                curcntrlindex = 0;
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // As in LampsControl: the page is rebuilt only when both dimensions change.
            if (width != ScreenW && height != ScreenH)
            {
                // Example: rotating from 400x800 to 800x400 changes both dimensions, so the page
                // is rebuilt. A change from 400x800 to 400x500 keeps the width and is ignored.
                ScreenW = width;
                ScreenH = height;
                // A square size counts as portrait.
                LandScape = ScreenW > ScreenH;

                InitApplication();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // OnDisappearing removes both handlers, so repeated appearances leave one
                // subscription each.
                App.EndOperation += App_EndOperation;
                // With no Bluetooth object yet, connection loss is not watched during this
                // appearance. OnDisappearing checks for null in the same way.
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.DeviceConnectionLost += OnDeviceConnectionLost;
                }

                // Limited users only look at the switch: no options.
                if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited || App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited)
                {
                    lblOptions.IsVisible = false;
                    BoxViewOptions.IsVisible = false;
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    lblXOptions.IsVisible = true;
                    btnXOptions.IsVisible = true;
                    FooterGridColumn1.Width = 100;
                    FooterGridColumn2.Width = 100;
                    lblXOptions.Text = AppResources.txtOptions;
                }
                else
                {
                    // Elsewhere the footer columns collapse and the upper-case options label is
                    // used.
                    FooterGridColumn1.Width = 0;
                    FooterGridColumn2.Width = 0;
                    lblOptions.Text = AppResources.txtOptions.ToUpper();
                    lblOptions.IsVisible = true;
                    BoxViewOptions.IsVisible = true;
                }
            }
            catch (Exception ex)
            {
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.DeviceConnectionLost -= OnDeviceConnectionLost;
                }
            }
            catch (Exception ex)
            {
            }
            // The base call runs after the handlers are removed.
            base.OnDisappearing();
        }

        /// <summary>
        /// The handler is marshalled to the main thread before reconnecting. The
        /// isStartInitialization guard drops it if a start is already running.
        /// </summary>
        private void OnDeviceConnectionLost(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                InitApplication();
            });
        }

        /// <summary>
        /// Connects to the switch and reads its buttons. A second call while one is waiting on
        /// Bluetooth does nothing.
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                if (isStartInitialization == false)
                {
                    isStartInitialization = true;
                    // Graphics are set up before connecting and again after a successful
                    // connection, which is followed by a redraw.
                    InitBluetooth();
                    Initgraphics();
                    if (IsEnOceanConfAssociated)
                    {
                        FillEnOceanList();
                    }
                    // With Bluetooth off, the canvas is replaced by the error text and the refresh
                    // and back buttons.
                    if (App.Bluetooth.IsBleStateOn == true)
                    {
                        if (SelectedDevice.ListLampDrivers.Count > 0)
                        {
                            // TryToConnect shows the Bluetooth error itself when it fails.
                            if (await TryToConnect(SelectedDevice.ListLampDrivers, App.Bluetooth.ConnectedDevice == null))
                            {
                                Initgraphics();
                                canvasView.InvalidateSurface();
                            }
                        }
                        else
                        {
                            // A device with no drivers has nothing to connect to, so the Bluetooth
                            // error is shown directly.
                            AlertErrorBLE(true);
                        }
                    }
                    else
                    {
                        canvasView.IsVisible = false;
                        WaitIndicator.IsRunning = false;
                        btnRefresh.IsVisible = true;
                        btnBack.IsVisible = true;
                        lblMsgError.Text = AppResources.txtError_002;
                        lblMsgError.IsVisible = true;
                    }
                    // Cleared so that a later refresh, resize or connection loss can start again.
                    isStartInitialization = false;
                }
            }
            catch (Exception ex)
            {
                // The catch also clears the guard; without it, every later start would be ignored.
                isStartInitialization = false;
            }
        }

        #region TIMER TO MANAGE SENDING
        /// <summary>
        /// As in LampsControl: every second the controls changed by a touch are sent, and the page
        /// leaves the app timer once every control is released.
        /// </summary>
        public bool tick_MasterTimerRefresh()
        {
            // The tick acts only while this page's ClassId is subscribed. It still returns
            // App.CheckTimerEnd's answer either way.
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Each flag is cleared before sending, so a touch during the send marks
                        // the control again for the next tick. ToList takes a snapshot before the
                        // loop.
                        foreach (var cntrl in lstCustomControls.Where(c => c != null && c.isChanged).ToList())
                        {
                            cntrl.isChanged = false;
                            SendCommand(cntrl);
                        }
                    });
                    // This check runs on the timer's thread right away; it does not wait for the
                    // sends queued above. Once every control is released, the page leaves the app
                    // timer.
                    if (lstCustomControls.All(c => c == null || c.Isreleased))
                    {
                        timerrunning = false;
                        App.StopTimerForSubscriber(this.ClassId);
                    }
                }
                catch
                {
                    timerrunning = false;
                }
            }
            return App.CheckTimerEnd();
        }

        public void StartTimer()
        {
            // Repeated calls while the timer runs do nothing.
            if (timerrunning == false)
            {
                App.StartTimer(tick_MasterTimerRefresh, this.ClassId);
                timerrunning = true;
            }
        }
        #endregion

        #region PopupCallbacks
        /// <summary>
        /// Results of the popups this page opens: the options menus (edit a button's function or
        /// destination, rename the device), the rename input, the multi-click table and the
        /// command editor.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // Each case acts only when Data is a string; other data is ignored.
                switch (e.Type)
                {
                    case App.EnumEventType.EventMenuPopup:
                        if (e.Data is string MenuMode)
                        {
                            await OptionMenuSelection(MenuMode);
                        }
                        break;
                    case App.EnumEventType.EventInputPopup:
                        if (e.Data is string NewName)
                        {
                            await RenameDevice(NewName);
                        }
                        break;
                    case App.EnumEventType.EventSwitchPopup:
                        if (e.Data is string Row)
                        {
                            // A row of the table is the click label followed by its command text.
                            foreach (string Click in new[] { AppResources.txtClick_1, AppResources.txtClick_2, AppResources.txtClick_3, AppResources.txtClick_4, AppResources.txtClick_5 })
                            {
                                // The first label in the array that prefixes the row wins; the
                                // loop then stops. For a row made of label L and text T, the
                                // editor receives L and T.
                                if (Row.StartsWith(Click))
                                {
                                    EditSwitchCommandPopup popup = new EditSwitchCommandPopup(Click, Row.Substring(Click.Length));
                                    await Navigation.PushPopupAsync(popup, true);
                                    break;
                                }
                            }
                        }
                        break;
                    case App.EnumEventType.EventSwitchEditCommandPopup:
                        if (e.Data is string NewCommand)
                        {
                            // The new command goes to the button held in ButtonIdSelected.
                            await TryToSetCommand(ButtonIdSelected, NewCommand);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private async Task OptionMenuSelection(string MenuMode)
        {
            // Menu results are matched against the localized resource texts, so a choice is acted
            // on only when its text equals one of them exactly.
            if (MenuMode == AppResources.txtTitleFunction)
            {
                SwitchFunctionOptions(ButtonSelected);
            }
            else if (MenuMode == AppResources.txtTitleDestination)
            {
                SwitchDestinationOptions(ButtonSelected);
            }
            else if (MenuMode == AppResources.txtSwitchOnOffToggleMode)
            {
                await TryToSetFunction((int)ButtonFunction.OnOffToggle);
            }
            else if (MenuMode == AppResources.txtSwitchOnOffDimmMode)
            {
                await TryToSetFunction((int)ButtonFunction.OnOffDimm);
            }
            else if (MenuMode == AppResources.txtSwitchMultiClickMode)
            {
                await TryToSetFunction((int)ButtonFunction.MultiClick);
            }
            else if (MenuMode == AppResources.txtSwitchDisabledMode)
            {
                await TryToSetFunction((int)ButtonFunction.Disabled);
            }
            else if (MenuMode == AppResources.txtWholeNetwork)
            {
                // A null destination stands for the whole network.
                await TryToSetDestination(null);
            }
            else if (MenuMode.StartsWith(AppResources.txtGroup + ": "))
            {
                // The destination menu shows each group as "Group: name".
                string GroupName = MenuMode.Substring((AppResources.txtGroup + ": ").Length);
                // If several groups share the name, the first one is used.
                Group DestinationGroup = App.CurrentConfiguration.GetAllExistedGroup().FirstOrDefault(g => g.Name == GroupName);
                if (DestinationGroup != null)
                {
                    await TryToSetDestination(DestinationGroup);
                }
            }
            else if (MenuMode == AppResources.txtMenuRenameDevice)
            {
                // The popup starts with the current name. Its answer comes back as EventInputPopup
                // and goes to RenameDevice.
                InputPopup popup = new InputPopup(AppResources.txtMenuRenameDevice, SelectedDevice.LampName, false);
                await Navigation.PushPopupAsync(popup, true);
            }
        }

        /// <summary>
        /// The name must be non-empty and used by no other device of the network; the
        /// configuration is then saved as the other renames do.
        /// </summary>
        private async Task RenameDevice(string NewName)
        {
            // An unchanged name saves nothing.
            if (NewName == SelectedDevice.LampName)
            {
                return;
            }
            // Only the exact empty string is rejected as empty; a name of spaces passes. A name
            // used by any lamp of the network is refused.
            if (NewName == "" || App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Any(l => l.LampName == NewName))
            {
                AlertPopup thePopup = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName);
                await Navigation.PushPopupAsync(thePopup);
                return;
            }

            // Every lamp that carries the old name takes the new one.
            foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                if (Lamp.LampName == SelectedDevice.LampName)
                {
                    Lamp.LampName = NewName;
                }
            }
            // The page's own device object, its title and both name labels are updated as well.
            SelectedDevice.LampName = NewName;
            this.Title = NewName;
            lblLampName.Text = lblLampNameLandPhone.Text = NewName;

            // The configuration string is rebuilt before the compressed file is written, so the
            // saved file holds the new name. The cloud refresh runs only for cloud users, and the
            // network list is saved last.
            App.CurrentConfiguration.UpdateConfigurationString();
            await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
            if (App.CurrentUser.CloudEnabled)
            {
                App.CurrentConfiguration.CheckForCloudRefresh();
            }
            App.Settings.SaveListNetworks();
            App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
        }
        #endregion
    }
}
