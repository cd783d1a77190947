/*
 * Shows the settings of one DALI lamp driver and lets the user add it to the current network,
 * remove it, rename it or change its icon. It talks to the network over Bluetooth with text
 * commands built as "SMS LN", then the lamp's network address, then a suffix. OnAppearing
 * subscribes to connection-lost and popup-result events and calls InitApplication, which sends the
 * opening commands, reads the supported device types and chooses between a green add button and a
 * red remove button. Popups opened by the tap handlers report back through App_EndOperation, which
 * routes each answer by event type and button colour. Every change edits
 * App.CurrentConfiguration's lamp list, saves it and checks for a cloud refresh, and
 * OnDisappearing sends closing commands and pops every popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

using UXDivers.Artina.Shared;

using Rg.Plugins.Popup.Extensions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using static Draderex.App;

namespace Draderex
{
    public partial class DaliItemConfigPage : ContentPage
    {
        /// <summary>
        /// THIS PAGE FREEZE COMMUNICATION BLE
        /// </summary>
        /// 
        LoadingPopupPage LoadingWaitIndicatorPage;
        /// <summary>
        /// True while this page has pushed a loading popup that it has not yet removed. Every push
        /// is guarded by !bLoadingPopupEnabled, and the flag is set before the await, so this page
        /// never stacks two loaders. Every removal clears the flag and then calls PopAllPopupAsync,
        /// which takes down all open popups and not only the loader.
        /// </summary>
        bool bLoadingPopupEnabled;

        /// <summary>
        /// Popup references used as guards: a new alert is pushed only when the matching field is
        /// null, and the code sets it back to null as soon as PushPopupAsync returns. The check
        /// therefore only blocks a second alert while a push is still being awaited. OnAppearing
        /// clears all three each time the page shows.
        /// </summary>
        AlertPopup Alert = null;
        AlertChoosePopup AlertChoose = null;
        AlertForcedPopup AlertForced = null;
        /// <summary>
        /// Type picker opened by imgType_Tapped; the user's choice does not come back here but
        /// arrives as an EventTypePopup in App_EndOperation.
        /// </summary>
        TypeSettingsPopup Popup;

        /// <summary>
        /// Filled in OnAppearing from the first driver's BllSName.
        /// </summary>
        string PrioritySName = "";

        // *************************************************************
        // Wait between commands to give time to interpret the message *
        // *************************************************************
        int WAIT_NEXT_COMMAND = 500;

        // ***********************
        // Network and Lamp data *
        // ***********************
        LampDetails SelectedLamp;

        // *************
        // Icons Lamp *
        // *************
        string IconSelectedLamp;
        /// <summary>
        /// Dashboard form of the chosen icon, found by mapping the icon to a catalog id in
        /// App.BrandIcons and back to a dashboard icon. InsertLampFromConfig stores it as the
        /// lamp's BackgroundImage, while IconSelectedLamp becomes its Icon.
        /// </summary>
        string IconDashboardSelectedLamp;

        // ********************************
        // Lamp delete without connection *
        // ********************************
        bool IsDeviceNotReachable;
        /// <summary>
        /// Set once DeleteLampFromConfigDeviceNotReachable succeeds; the next OK answer in
        /// App_EndOperation then clears it and closes the page instead of asking for confirmation
        /// again. IsDeviceNotReachable, set only by the constructor, makes InitApplication and
        /// FindStopOperation skip their opening and closing commands.
        /// </summary>
        bool IsNotReachableDeviceDeleted;

        /// <summary>
        /// Name typed in the input popup while the lamp is not yet in the network. App_EndOperation
        /// stores it here, and InsertLampFromConfig checks it with CheckDeviceNameInserted and, on
        /// success, writes it to LampName and Title.
        /// </summary>
        string strNewLampName;

        // **************
        // DALI Table *
        // **************
        int[,] DaliLinearTable = new int[,] {
                                              //Control Table
                                              //DALI command           
                                              {  0,    0 },
                                              {  1,    1 },
                                              {  2,   27 },
                                              {  3,   42 },
                                              {  4,   53 },
                                              {  5,   61 },
                                              {  6,   68 },
                                              {  7,   73 },
                                              {  8,   78 },
                                              {  9,   83 },
                                              { 10,   87 },
                                              { 11,   90 },
                                              { 12,   93 },
                                              { 13,   96 },
                                              { 14,   99 },
                                              { 15,  101 },
                                              { 16,  104 },
                                              { 17,  106 },
                                              { 18,  108 },
                                              { 19,  110 },
                                              { 20,  112 },
                                              { 21,  114 },
                                              { 22,  116 },
                                              { 23,  117 },
                                              { 24,  119 },
                                              { 25,  120 },
                                              { 26,  121 },
                                              { 27,  123 },
                                              { 28,  124 },
                                              { 29,  125 },
                                              { 30,  127 },
                                              { 31,  128 },
                                              { 32,  129 },
                                              { 33,  130 },
                                              { 34,  131 },
                                              { 35,  132 },
                                              { 36,  133 },
                                              { 37,  134 },
                                              { 38,  135 },
                                              { 39,  136 },
                                              { 40,  137 },
                                              { 41,  138 },
                                              { 42,  139 },
                                              { 43,  140 },
                                              { 44,  141 },
                                              { 45,  142 },
                                              { 47,  143 },
                                              { 48,  144 },
                                              { 50,  145 },
                                              { 51,  146 },
                                              { 53,  147 },
                                              { 54,  148 },
                                              { 55,  149 },
                                              { 57,  150 },
                                              { 59,  151 },
                                              { 60,  152 },
                                              { 62,  153 },
                                              { 64,  154 },
                                              { 65,  155 },
                                              { 67,  156 },
                                              { 69,  157 },
                                              { 71,  158 },
                                              { 73,  159 },
                                              { 75,  160 },
                                              { 77,  161 },
                                              { 79,  162 },
                                              { 81,  163 },
                                              { 84,  164 },
                                              { 86,  165 },
                                              { 88,  166 },
                                              { 91,  167 },
                                              { 93,  168 },
                                              { 96,  169 },
                                              { 98,  170 },
                                              { 101, 171 },
                                              { 104, 172 },
                                              { 107, 173 },
                                              { 110, 174 },
                                              { 113, 175 },
                                              { 116, 176 },
                                              { 119, 177 },
                                              { 123, 178 },
                                              { 126, 179 },
                                              { 129, 180 },
                                              { 133, 181 },
                                              { 137, 182 },
                                              { 141, 183 },
                                              { 144, 184 },
                                              { 148, 185 },
                                              { 153, 186 },
                                              { 157, 187 },
                                              { 161, 188 },
                                              { 166, 189 },
                                              { 170, 190 },
                                              { 175, 191 },
                                              { 180, 192 },
                                              { 185, 193 },
                                              { 190, 194 },
                                              { 195, 195 },
                                              { 200, 196 },
                                              { 206, 197 },
                                              { 212, 198 },
                                              { 218, 199 },
                                              { 224, 200 },
                                              { 230, 201 },
                                              { 236, 202 },
                                              { 243, 203 },
                                              { 249, 204 },
                                              { 256, 205 },
                                              { 263, 206 },
                                              { 271, 207 },
                                              { 278, 208 },
                                              { 286, 209 },
                                              { 294, 210 },
                                              { 302, 211 },
                                              { 310, 212 },
                                              { 319, 213 },
                                              { 328, 214 },
                                              { 337, 215 },
                                              { 346, 216 },
                                              { 356, 217 },
                                              { 366, 218 },
                                              { 376, 219 },
                                              { 386, 220 },
                                              { 397, 221 },
                                              { 408, 222 },
                                              { 419, 223 },
                                              { 431, 224 },
                                              { 443, 225 },
                                              { 455, 226 },
                                              { 468, 227 },
                                              { 481, 228 },
                                              { 494, 229 },
                                              { 508, 230 },
                                              { 522, 231 },
                                              { 536, 232 },
                                              { 551, 233 },
                                              { 566, 234 },
                                              { 582, 235 },
                                              { 598, 236 },
                                              { 615, 237 },
                                              { 632, 238 },
                                              { 649, 239 },
                                              { 667, 240 },
                                              { 686, 241 },
                                              { 705, 242 },
                                              { 724, 243 },
                                              { 744, 244 },
                                              { 765, 245 },
                                              { 786, 246 },
                                              { 808, 247 },
                                              { 830, 248 },
                                              { 853, 249 },
                                              { 877, 250 },
                                              { 901, 251 },
                                              { 926, 252 },
                                              { 952, 253 },
                                              { 978, 254 },
                                              { 1000,254 }
                                            };

        /// <summary>
        /// Device-type names that the driver reports as supported, rebuilt on every
        /// CreateListTypeOptions call. ManageSupportedDeviceType reads its first entry when only
        /// one type is reported. imgType_Tapped passes it to the type picker when BllFwVersion is
        /// 180 or more, and only when it is not empty.
        /// </summary>
        List<string> ListOptions = new List<string>();

        /// <summary>
        /// Takes the lamp to show and whether it can be reached. isNotReachable stays fixed for the
        /// page's life. It skips the opening commands in InitApplication and the closing ones in
        /// FindStopOperation, and it routes deletion through the path that only edits the saved
        /// configuration.
        /// </summary>
        public DaliItemConfigPage(LampDetails DaliLamp, bool isNotReachable = false)
        {
            InitializeComponent();

            try
            {
                // Header and footer rows are collapsed on Android and on every iOS model other
                // than Iphone_X. On Iphone_X the header row gets 50 units and the footer 20 (50 −
                // 30).
                if (Device.RuntimePlatform == "Android")
                {
                    HeaderGridRow.Height = 0.0;
                    FooterGridRow.Height = 0.0;
                }
                else
                {
                    if (App.IosModel == ModelsIos.Iphone_X)
                    {
                        HeaderGridRow.Height = 50;
                        FooterGridRow.Height = 50 - 30;
                    }
                    else
                    {
                        HeaderGridRow.Height = 0.0;
                        FooterGridRow.Height = 0.0;
                    }
                }

                // The navigation bar and back arrow are hidden, so btnBack_Tapped provides the
                // in-page way back through Closethis.
                NavigationPage.SetHasNavigationBar(this, false);
                NavigationPage.SetHasBackButton(this, false); //Remove back navigation arrow

                lblTitleBrand.Text = AppResources.txtTitleCompany;
                lblTitleModel.Text = AppResources.txtTitleModel;
                lblTitleType.Text = AppResources.txtTitleType;
                lblSettings.Text = AppResources.txtTitleSettings;
                lblTitleDaliAddr.Text = AppResources.txtTitleDaliAddr;
                lblTitleIcon.Text = AppResources.txtIcon;
                lblTitleUserLampName.Text = AppResources.txtUserLampName; 

                SelectedLamp = new LampDetails();

                SelectedLamp = DaliLamp;
                IsDeviceNotReachable = isNotReachable;

            }
            catch (Exception) { }
        }

        /// <summary>
        /// ON APPEARING
        /// </summary>
        /// 
        protected override void OnAppearing()
        {
            base.OnAppearing();
                         
            try
            {               
                // Cleared on each appearance so that a reference left over from before the page
                // disappeared cannot block new alerts.
                AlertChoose = null;
                AlertForced = null;
                Alert = null;

                // Handlers are added only when App.Bluetooth exists and are removed in
                // OnDisappearing under the same check. Because this runs on every appearance,
                // leaving out the removal would make each handler fire once per past appearance.
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.DeviceConnectionLost += Adapter_DeviceConnectionLost;
                    App.EndOperation += App_EndOperation;
                }

                // ListLampDrivers[0] is read throughout the page, so the lamp must carry at least
                // one driver. With none, this line throws, the catch swallows the exception and
                // InitApplication is never called, leaving the labels empty.
                PrioritySName = SelectedLamp.ListLampDrivers[0].BllSName;

                lblLampName.Text = SelectedLamp.LampName;
                IconSelectedLamp = SelectedLamp.Icon;
                // The dashboard icon is found by mapping the lamp's icon to a catalog id and that
                // id back to a dashboard icon; this goes through the catalog, not straight from
                // the stored value.
                IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog(SelectedLamp.Icon));

                imgLamp.Source = IconSelectedLamp;

                // InitApplication is async void and is not awaited, so OnAppearing returns while
                // its Bluetooth commands and delays are still running.
                InitApplication();

            }
            catch (Exception) { /* Do nothing */}
        }


        /// <summary>
        /// The work is posted to the main thread because CheckConnectionLost pushes popups and
        /// changes lblButton, which must happen on the UI thread.
        /// </summary>
        private void Adapter_DeviceConnectionLost(object sender, Plugin.BLE.Abstractions.EventArgs.DeviceErrorEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() => {
                CheckConnectionLost();
            });
        }


        /// <summary>
        /// Reports the lost connection through AlertErrorBLE, which also removes any loader and
        /// hides the action button, so no add or remove can start afterwards.
        /// </summary>
        private async void CheckConnectionLost()
        {
            try
            {
                await AlertErrorBLE();
            }
            catch (Exception) { }
        }


        /// <summary>
        /// ON DISAPPEARING
        /// </summary>
        /// 
        protected async override void OnDisappearing()
        {
            /// <summary>
            /// ON DISAPPEARING
            /// POP ALL POPUP
            /// </summary>
            /// 
            try
            {
                // Unsubscribing first stops popup answers and connection-lost events from reaching
                // this page while it closes.
                if (App.Bluetooth != null)
                {
                    App.Bluetooth.Adapter.DeviceConnectionLost -= Adapter_DeviceConnectionLost;
                    App.EndOperation -= App_EndOperation;
                }
                // The closing commands are awaited before the popups are popped, so any open
                // loader or alert stays up while FindStopOperation sends its three commands, with
                // about 1.5 s of waits in all.
                await FindStopOperation();
                await Navigation.PopAllPopupAsync();                
            }
            catch (Exception) { /* Do nothing */}
            base.OnDisappearing();
        }


        /// <summary>
        /// Pops this page off the navigation stack; called by the back button and from the OK
        /// branch of App_EndOperation. It is async void, so callers carry on before the pop
        /// finishes.
        /// </summary>
        private async void Closethis()
        {
            try
            {
                ///
                /// End page
                /// 
                await Navigation.PopAsync();
            }
            catch (Exception) { /* Do nothing */}            
        }


        /// <summary>
        /// Single entry point for answers from popups, raised through App.EndOperation. The
        /// lblButton colour gives the page state. Red means the lamp is already in the network, so
        /// edits are saved at once. Any other colour means the lamp is still to be added, so
        /// answers feed InsertLampFromConfig.
        /// </summary>
        private async void App_EndOperation(object sender, EndOperationEventArgs e)
        {
            try
            {
                /// <summary>
                /// Manage poup input text respond
                /// </summary>
                if (e.Type == EnumEventType.EventInputPopup)
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            // Red: rename the saved lamp, with the labels changing only when
                            // UpdateLampNameInConfig returns true. Otherwise the text is the name
                            // for a new lamp and the whole insert sequence starts.
                            if (lblButton.BackgroundColor == Color.Red)
                            {
                                if (await UpdateLampNameInConfig(SelectedLamp.IdLamp, (string)e.Data))
                                {
                                    lblUserLampName.Text = (string)e.Data;
                                    lblLampName.Text = (string)e.Data;
                                }
                            }
                            else
                            {
                                /// <summary>
                                /// Messagge to Add
                                /// </summary>
                                strNewLampName = (string)e.Data;
                                await InsertLampFromConfig();
                            }
                        }
                    }
                    catch (Exception) { }
                }

                /// <summary>
                /// Manage icon choosen
                /// </summary> 
                else if (e.Type == EnumEventType.EventIconPopup)
                {
                    try
                    {
                        if (e.Data != null)
                        {
                            // The popup's value is mapped to a catalog id and then to both icon
                            // forms, so the stored icon is the catalog's own entry rather than the
                            // raw popup text.
                            IconDashboardSelectedLamp = App.BrandIcons.GetDashboardIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog((string)e.Data));
                            IconSelectedLamp = App.BrandIcons.GetIconFromCatalog(App.BrandIcons.GetIconIdFromCatalog((string)e.Data));
                            imgLamp.Source = IconSelectedLamp;

                            lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);
                            SelectedLamp.Icon = IconSelectedLamp;

                            // Only a lamp already in the network (red button) is saved now. For a
                            // lamp still to be added, the new icon waits in IconSelectedLamp and
                            // SelectedLamp.Icon until InsertLampFromConfig stores it.
                            if (lblButton.BackgroundColor == Color.Red) await UpdateIconInConfig(SelectedLamp.IdLamp, SelectedLamp.Icon);
                        }
                    }
                    catch (Exception) { }
                }

                /// <summary>
                /// Manage Choose Alert when removing Lamp
                /// </summary>
                else if (e.Type == EnumEventType.EventChoosePopup)
                {
                    try
                    {
                        // Cleared first so that the confirmation popup below passes its null check
                        // even if an earlier reference was still set.
                        AlertChoose = null;

                        // The remove button's popup is built with txtCancel.ToUpper(), so its
                        // cancel answer is compared in upper case here; a cancel or null answer
                        // does nothing.
                        if (e.Data != null && (string)e.Data != AppResources.txtCancel.ToUpper())
                        {
                            // OK answers. For an unreachable lamp not yet deleted, OK opens the
                            // delete confirmation. Once IsNotReachableDeviceDeleted is set, the
                            // next OK clears it and closes the page. For a reachable lamp, OK just
                            // closes the page.
                            if ((string)e.Data == AppResources.txtOK)
                            {
                                if (IsDeviceNotReachable)         
                                {
                                    if (!IsNotReachableDeviceDeleted)
                                    {
                                        if (AlertChoose == null)
                                        {
                                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtConfirmDelete, AppResources.txtConfirm, AppResources.txtCancel);
                                            await Navigation.PushPopupAsync(AlertChoose);

                                            //Without waiting forced  Close any Alert
                                            AlertChoose = null;
                                        }
                                    }
                                    else
                                    {
                                        IsNotReachableDeviceDeleted = false;
                                        Closethis();
                                    }
                                }
                                else
                                {
                                    Closethis();
                                }
                            }
                            else if ((string)e.Data == AppResources.txtConfirm)
                            {

                                // Confirm answers delete the lamp. An unreachable lamp is only
                                // removed from the saved configuration, and this handler shows the
                                // completion alert itself. A reachable one goes through
                                // DeleteLampFromConfig, which sends its Bluetooth command and
                                // shows its own alert.
                                if (IsDeviceNotReachable)
                                {
                                   if(await DeleteLampFromConfigDeviceNotReachable())
                                    {
                                        // Marking the lamp deleted makes the next OK answer close
                                        // the page instead of asking again.
                                        IsNotReachableDeviceDeleted = true;

                                        //Delete operation completed
                                        if (Alert == null)
                                        {
                                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true);
                                            await Navigation.PushPopupAsync(Alert);
                                            Alert = null;
                                        }

                                    }

                                }
                                else
                                {
                                    await DeleteLampFromConfig();
                                }
                            }
                        }
                    }
                    catch (Exception) { }
                }
                else if (e.Type == EnumEventType.EventTypePopup && e.Data.ToString().Trim() != "")
                {
                    // The picker's choice is shown and written to the first driver's BllDeviceType
                    // in memory only. InsertLampFromConfig later compares it with txtType_W to
                    // choose between its two command sets. A null Data throws in ToString and is
                    // swallowed by the outer catch.
                    lblType.Text = e.Data.ToString();
                    SelectedLamp.ListLampDrivers[0].BllDeviceType = e.Data.ToString();
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Fills the page for SelectedLamp in this order: show the loader, send the two opening
        /// commands (reachable lamps only), read the supported types, fill the labels, choose the
        /// action button, show the unreachable warning, then pop every popup. Any exception skips
        /// the remaining steps.
        /// </summary>
        public async void InitApplication()
        {
            /// <summary>
            /// INIT APPLICATION FUNCTION
            /// ENABLE BLE READER
            /// SHARED ICONS
            /// CHECK INIT STEP
            /// </summary>
            /// 
            /// <returns></returns>
            try
            {
                // Show wait popup
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, "");
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                if (!IsDeviceNotReachable)
                {
                    // Each command is the prefix "SMS LN", the lamp's address from FindAddrDevice
                    // and a suffix; this first one also carries the driver's BllAddress followed
                    // by spaces. The 500 ms wait after each gives the receiver time to handle it
                    // before the next arrives.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAa" + SelectedLamp.ListLampDrivers[0].BllAddress + "     ", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "FON", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                }

                // Awaited before the labels are filled; lblType is set inside
                // ManageSupportedDeviceType and is not overwritten below.
                await ManageSupportedDeviceType();

                //Brand
                lblBrand.IsVisible = true;
                lblBrand.Text = SelectedLamp.ListLampDrivers[0].BllCompanyName;

                //Model
                lblModel.IsVisible = true;
                lblModel.Text = SelectedLamp.ListLampDrivers[0].BllDeviceModel;

                //Type
                lblType.IsVisible = true;

                //Address Dali
                lblDaliAddr.IsVisible = true;
                lblDaliAddr.Text = SelectedLamp.ListLampDrivers[0].BllAddress;

                //Icon
                lblIcon.IsVisible = true;
                // The icon label shows the catalog's name for IconSelectedLamp, which OnAppearing
                // copied from the lamp before this call.
                lblIcon.Text = App.BrandIcons.GetIconNameFromCatalog(IconSelectedLamp);

                //User lamp name
                lblUserLampName.Text = SelectedLamp.LampName;

                /// <summary>
                /// DEVICE NOT IN NETWORK
                /// ONLY FOR DALI SENSOR
                /// </summary>
                /// 
                if (SelectedLamp.ListLampDrivers[0].BllSName == "DALI")
                {
                    // BllSName "DALI" marks a driver not yet in the network: the icon can be
                    // chosen and the green button offers to add it. InsertLampFromConfig changes
                    // BllSName to "BLL DALI", so any other value counts as already in the network
                    // and gets the red remove button. Both button texts end with the network name
                    // in quotes.
                    imgIcon.IsVisible = true;
                    boxIcon.IsEnabled = true;

                    lblButton.Text = " " + AppResources.txtMessageAdd.ToUpper() + "\"" + CurrentConfiguration.AppBllNetworkDetails.NwkName + "\" ";
                    // The colour is part of the logic: App_EndOperation and ActionButtonClicked
                    // test BackgroundColor == Color.Red to choose between edit or remove and add,
                    // so any non-red colour means add.
                    lblButton.BackgroundColor = Color.FromHex("#2AB200");
                    lblButton.IsVisible = true;
                }
                /// <summary>
                /// DEVICE  IN NETWORK
                /// </summary>
                /// 
                else
                {
                    lblButton.Text = " " + AppResources.txtMessageLess.ToUpper() + "\"" + CurrentConfiguration.AppBllNetworkDetails.NwkName + "\" ";
                    lblButton.BackgroundColor = Color.Red;
                    lblButton.IsVisible = true;
                    
                }



                /// <summary>
                ///  DEVICE NOT REACHABLE
                /// </summary>
                /// 
                if (IsDeviceNotReachable)
                {
                    // Unreachable lamps also get a warning block; the action button stays visible,
                    // but ActionButtonClicked answers it with a warning instead of the delete
                    // confirmation.
                    lblWarning.IsVisible = true;
                    lblWarning.Text = AppResources.txtWarningNotReachableDevice;
                    GridTitleWarning.IsVisible = true;
                    lblTitleWarning.Text = AppResources.txtWarning;
                    Box_Warning.IsVisible = true;
                }

                // PopAllPopupAsync removes every popup, not just the loader, so any alert pushed
                // earlier in this method is closed too.
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }

            }
            catch (Exception) { /* Do nothing */}

        }


        /// <summary>
        /// MANAGE LAMP TYPE
        /// </summary>
        private async Task ManageSupportedDeviceType()
        {
            // Only lamps with BllFwVersion of 180 or more are asked for supported device types;
            // lower values simply show the stored BllDeviceType. BllFwVersion must be numeric,
            // otherwise Convert.ToInt32 throws and lblType is left as it was.
            try
            {
                if(Convert.ToInt32(SelectedLamp.ListLampDrivers[0].BllFwVersion) >= 180)
                {
                    // ResetFindValues runs before the three queries whose stored replies
                    // CreateListTypeOptions reads afterwards.
                    App.Bluetooth.ResetFindValues();
                    //Check if can get supported Device Type
                    if (!await GetSupportedDeviceType())
                    {
                        // If any of the three queries fails, an alert is shown and the method
                        // returns without setting lblType.
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorToGetSupportedDaliDriverDeviceType, false);
                        await Navigation.PushPopupAsync(Alert);
                        //Without waiting forced  Close any Alert
                        Alert = null;
                        return;
                    }
                    else
                    {
                        //We have found supported device type byte
                        //Now we can Create a proper ListOptions
                        if(CreateListTypeOptions().Count > 1)
                        {
                            // Two options (W and TW) keep the stored type on screen and enable the
                            // picker. CreateListTypeOptions runs again for the == 1 test and
                            // refills ListOptions from the same reply. A null result throws on
                            // Count and is swallowed, so lblType is left unset.
                            lblType.Text = SelectedLamp.ListLampDrivers[0].BllDeviceType;
                            imgType.IsVisible = true;
                            imgType.IsEnabled = true;
                        }
                        else
                        {
                            if(CreateListTypeOptions().Count == 1)
                            {
                                //Read take position as is 
                                lblType.Text = ListOptions[0];
                                // With exactly one option, that option is shown and the picker is
                                // hidden and disabled; for example, a reply containing only "06"
                                // shows txtType_W. With no options, the stored BllDeviceType is
                                // shown.
                                imgType.IsVisible = false;
                                imgType.IsEnabled = false;
                            }
                            else
                            {
                                lblType.Text = SelectedLamp.ListLampDrivers[0].BllDeviceType;
                            }
                        }                          
                    }
                }
                else
                {
                    lblType.Text = SelectedLamp.ListLampDrivers[0].BllDeviceType;
                }      
            }
            catch (Exception){ /* Do nothing */ }

        }


        /// <summary>
        /// Queries the driver through GetDaliDriverSupportedDeviceTypeFirstThree, then SecondFive,
        /// then LastTwo, with a 500 ms wait between them, and stops at the first one that fails.
        /// The driver number is formatted with two digits, so driver 3 is sent as "03". Returns
        /// true only when all three succeed; an exception gives false.
        /// </summary>
        private async Task<bool> GetSupportedDeviceType()
        {
            try
            {
                if (await App.Bluetooth.GetDaliDriverSupportedDeviceTypeFirstThree(FindAddrDevice(SelectedLamp.IdLamp), SelectedLamp.ListLampDrivers[0].DaliDriverNumber.ToString("D2")))
                {
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    if (await App.Bluetooth.GetDaliDriverSupportedDeviceTypeSecondFive(FindAddrDevice(SelectedLamp.IdLamp), SelectedLamp.ListLampDrivers[0].DaliDriverNumber.ToString("D2")))
                    {
                        await Task.Delay(WAIT_NEXT_COMMAND);

                        if (await App.Bluetooth.GetDaliDriverSupportedDeviceTypeLastTwo(FindAddrDevice(SelectedLamp.IdLamp), SelectedLamp.ListLampDrivers[0].DaliDriverNumber.ToString("D2")))
                        {
                            return true;

                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception) {
                return false;
            }
        }


        /// <summary>
        /// CLEANING UP DEVICE AND CHANNELS
        /// </summary>
        private async Task FindStopOperation()
        {
            try
            {
                // Runs from OnDisappearing. For a reachable lamp it sends three closing commands
                // with a 500 ms wait after each; nothing is sent for an unreachable lamp.
                if (!IsDeviceNotReachable)
                {
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "FOF", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "WF1001", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);

                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAaff     ", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                }
            }
            catch (Exception) { /* Do nothing */ }
        }


        /// <summary>
        /// FIND DALI DEVICE ADDRESS
        /// </summary>
        /// <returns></returns>
        private string FindAddrDevice(string IdLamp)
        {
            // Looks up IdLamp in the current network's lamp list and returns that lamp's
            // first-driver BllAddress, but only if its BllMac is non-empty; otherwise the search
            // goes on. It returns "" when no entry qualifies or on any exception, and commands are
            // then sent with nothing between "SMS LN" and the suffix. It is called again for every
            // command.
            try
            {
                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (IdLamp == Lamp.IdLamp)
                    {
                        if (Lamp.ListLampDrivers[0].BllMac != "")
                        {
                            return Lamp.ListLampDrivers[0].BllAddress;
                        }
                    }
                }

                return "";
            }
            catch (Exception) { return ""; }
        }


        /// <summary>
        /// DELETE LAMP FROM CONFIG (LESS BUTTON RED)
        /// </summary>
        /// <returns></returns>
        private async Task<bool> DeleteLampFromConfig()
        {
            // Removes a reachable lamp's driver: it shows the loader, sends one Bluetooth command,
            // edits the network list, saves, removes the loader and shows the completion alert.
            // Returns true on success.
            try
            {
                // Show wait popup
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtDeletingLamp);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                
                // This is the only Bluetooth step of the deletion; a throw here jumps to the catch
                // before the configuration is touched.
                await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAc032    ", true);
                await Task.Delay(WAIT_NEXT_COMMAND);

                // A lamp matches on IdLamp and on the first driver's BllAddress. Its first driver
                // is removed, and the lamp itself goes only when no drivers remain. The break
                // matters because RemoveAt(i) shifts the list. With no match nothing is removed,
                // but the configuration is still saved below.
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    if (SelectedLamp.IdLamp == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].IdLamp)
                    {
                        if (SelectedLamp.ListLampDrivers[0].BllAddress == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress)
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(0);
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count == 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                            }
                            App.CurrentConfiguration.UpdateConfigurationString();
                            break;
                        }
                    }
                }

                // Save sequence shared by every edit on this page: rebuild the configuration
                // string, save it compressed under the network id, ask for a cloud refresh when
                // the user has cloud enabled, save the network list, then call CheckIfRefreshcloud
                // for this network.
                App.CurrentConfiguration.UpdateConfigurationString(); 
                await App.Settings.SaveCompressionConfigurationFile(CurrentConfiguration.IDNetwork, CurrentConfiguration.ConfigurationString);
                if(App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // Hide wait popup
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }

                //Delete operation completed
                if (Alert == null)
                {
                    // The completion alert is pushed only after the loader is gone, because
                    // popping the loader uses PopAllPopupAsync and would also close this alert.
                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampDeleted, false, true);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }

                return true;
            }
            catch (Exception)
            {
                // Any failure, in the Bluetooth step or in saving, is reported to the user as a
                // lost Bluetooth connection, and false is returned.
                await AlertErrorBLE();
                return false;
            }
        }


        /// <summary>
        /// DELETE LAMP WHEN NOT REACHABLE
        /// </summary>
        /// <returns></returns>
        private async Task<bool> DeleteLampFromConfigDeviceNotReachable()
        {
            // Same removal and save as DeleteLampFromConfig, but with no Bluetooth command and no
            // completion alert. When this returns true, App_EndOperation shows that alert itself
            // and sets IsNotReachableDeviceDeleted.
            try
            {
                // Show wait popup
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtDeletingLamp);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    if (SelectedLamp.IdLamp == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].IdLamp)
                    {
                        if (SelectedLamp.ListLampDrivers[0].BllAddress == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[0].BllAddress)
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.RemoveAt(0);
                            if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count == 0)
                            {
                                App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.RemoveAt(i);
                            }
                            App.CurrentConfiguration.UpdateConfigurationString();
                            break;
                        }
                    }
                }

                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(CurrentConfiguration.IDNetwork, CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                // Hide wait popup
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }

                return true;
            }
            catch (Exception)
            {
                await AlertErrorBLE();
                return false;
            }
        }



        /// <summary>
        /// INSERT LAMP
        /// </summary>
        /// 
        private async Task<bool> InsertLampFromConfig()
        {
            // Adds a driver that is not yet in the network. BllSName must still be "DALI" and the
            // name must pass CheckDeviceNameInserted; otherwise an error popup is shown and
            // nothing is sent. Returns true in both cases, and false only after an exception,
            // which is reported as a Bluetooth error.
            try
            {
                // Show wait popup
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDaliDevices);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                /// <summary>
                /// CHECK NAME
                /// </summary>
                if (SelectedLamp.ListLampDrivers[0].BllSName == "DALI" && CheckDeviceNameInserted(strNewLampName) == true)
                {             
                    // The preparation commands go out in this fixed order before any scene is
                    // written; all use the lamp's network address from FindAddrDevice.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "FOF", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAc032    ", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAaff     ", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAdtr255  ", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DAc045    ", true);

                    // From here on, every command targets this driver by putting its BllAddress
                    // after "DCa".
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "f0003", true);
                    await Task.Delay(WAIT_NEXT_COMMAND);
                                 
                    // A BllDeviceType equal to txtType_W selects the first sequence; any other
                    // value, including txtType_TW, takes the else branch.
                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
                    {
                        // Level values come from the linear table. 100 lies between rows 98 and
                        // 101, so row 98's value 170 is used and D3 gives "d170". The later steps
                        // send 500 as "d229" and 1000 as "d254".
                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue(100).ToString("D3"), true); //Coldwhite 100
                        await Task.Delay(1000);

                        // Scenes 1 to 3 are stored in one of two ways. BllFwVersion 103 or 104
                        // takes a single "s0N" command. Any other value sends "c033" and then "c"
                        // plus GetDaliSetStaticSceneValue(N); for example, scene 1 gives "c065".
                        // Int32.Parse throws on a non-numeric version, which ends the insert in
                        // the catch.
                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion)==103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s01", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c"+GetDaliSetStaticSceneValue(1), true);    
                        }

                        await Task.Delay(1000);

                        // After the first scene the loader is swapped for one showing
                        // txtConfiguringScene. PopAllPopupAsync also clears any other popup open
                        // at this point.
                        if (bLoadingPopupEnabled)
                        {
                            bLoadingPopupEnabled = false;
                            await Navigation.PopAllPopupAsync();
                        }
                        if (!bLoadingPopupEnabled)
                        {
                            bLoadingPopupEnabled = true;
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringScene);
                            await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                        }

                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue(500).ToString("D3"), true); //Coldwhite 500
                        await Task.Delay(1000);

                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s02", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(2), true);
                        }

                        await Task.Delay(1000);
                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue(1000).ToString("D3"), true); //Coldwhite 1000
                        await Task.Delay(1000);
                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s03", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(3), true);
                        }
                        
                        await Task.Delay(1000);

                    }
                    else //TW
                    {
                        // The level is set once to the table value for 1000 ("d254"). Each scene
                        // then gets "t" plus a four-digit value: 0 gives "t0000", 500 gives
                        // "t0500" and 1000 gives "t1000", each followed by a 1.5 s wait.
                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "d" + GetDaliLinearTableValue(1000).ToString("D3"), true);
                        await Task.Delay(1000);
                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + 0.ToString("D4"), true);
                        await Task.Delay(1500);

                        // Here BllFwVersion 103, 104 or above 180 uses "s0N". The value 180 itself
                        // and all other values use the "c033" pair. In the W branch only 103 and
                        // 104 use "s0N".
                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) > 180)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s01", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(1), true);
                        }
                       
                        await Task.Delay(1000);


                        if (bLoadingPopupEnabled)
                        {
                            bLoadingPopupEnabled = false;
                            await Navigation.PopAllPopupAsync();
                        }
                        if (!bLoadingPopupEnabled)
                        {
                            bLoadingPopupEnabled = true;
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringScene);
                            await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                        }

                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + 500.ToString("D4"), true);
                        await Task.Delay(1500);

                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) > 180)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s02", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(2), true);
                        }

                        await Task.Delay(1000);

                        await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "t" + 1000.ToString("D4"), true);
                        await Task.Delay(1500);

                        if (Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 103 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) == 104 || Int32.Parse(SelectedLamp.ListLampDrivers[0].BllFwVersion) > 180)
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "s03", true);
                            await Task.Delay(1000);
                        }
                        else
                        {
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c033", true);
                            await Task.Delay(1000);
                            await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "DCa" + SelectedLamp.ListLampDrivers[0].BllAddress + "c" + GetDaliSetStaticSceneValue(3), true);
                        }
                        
                        await Task.Delay(1000);
                    }

                    // After this last command the driver is marked as networked. Changing BllSName
                    // from "DALI" to "BLL DALI" is what gives the lamp the red remove button the
                    // next time InitApplication runs.
                    await App.Bluetooth.SendCommand("SMS LN" + FindAddrDevice(SelectedLamp.IdLamp) + "FON", true);
                    /// <summary>
                    /// UPDATE CONFIGURATION
                    /// </summary>

                    SelectedLamp.ListLampDrivers[0].BllSName = "BLL DALI";
                    // The new name goes to both LampName and Title, and the two icon forms go to
                    // Icon and BackgroundImage. The lamp is then appended to the network list, so
                    // FindAddrDevice finds it if its first driver's BllMac is set.
                    SelectedLamp.LampName = SelectedLamp.Title = strNewLampName;
                    SelectedLamp.Icon = IconSelectedLamp;
                    SelectedLamp.BackgroundImage = IconDashboardSelectedLamp;
                    SelectedLamp.ExtraBackgroundColor = Color.FromHex("#2AB200");
                    App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Add(SelectedLamp);
                    App.CurrentConfiguration.UpdateConfigurationString();
                    await App.Settings.SaveCompressionConfigurationFile(CurrentConfiguration.IDNetwork, CurrentConfiguration.ConfigurationString);
                    if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                    App.Settings.SaveListNetworks();
                    App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                    

                    // Hide wait popup
                    if (bLoadingPopupEnabled)
                    {
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync();
                    }

                    lblLampName.Text = strNewLampName;
                    lblUserLampName.Text = strNewLampName;
                    // The icon picker and the action button are hidden once the lamp has been
                    // added.
                    imgIcon.IsVisible = false;
                    boxIcon.IsEnabled = false;

                    //Action button not more useful
                    lblButton.IsVisible = false;            

                    /// <summary>
                    /// DEVICE CREATED
                    /// </summary>
                    if (Alert == null)
                    {
                        // The success alert comes after the loader is removed, for the same reason
                        // as in DeleteLampFromConfig.
                        Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtLampInserted, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }



                }
                else
                {
                    /// <summary>
                    /// DEVICE NAME NOT INSERTED
                    /// </summary>
                    /// 
                    // Hide wait popup
                    if (bLoadingPopupEnabled)
                    {
                        // Reached when the name is empty or already used, or when BllSName is no
                        // longer "DALI". The loader is removed before the error popup because
                        // PopAllPopupAsync would close that popup too.
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync();
                    }

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtError_000, AppResources.txtBadLampName, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }

                return true;
            }
            catch (Exception) {
                await AlertErrorBLE();
                return false;
            }
        }



        /// <summary>
        /// Maps a control value to a command value using DaliLinearTable, whose 159 rows have first
        /// columns rising from 0 to 1000. Rows are scanned in order. An exact match returns its own
        /// second column. Otherwise the first larger key returns the row before it, so gaps round
        /// down: 46, which is absent, gives row 45's 142, and 1000 matches the last row, 254.
        /// </summary>
        private int GetDaliLinearTableValue(int ControlValue)
        {
            /// <summary>
            /// LINEAR LIGHT CONTROL TABLE
            /// </summary>
            /// <returns></returns>
            try
            {
                // The bound 159 is the table's row count. Values above 1000 run out the loop and
                // return -1. A negative value reaches DaliLinearTable[-1, 1], whose exception is
                // caught and also gives -1.
                for (int i = 0; i < 159 ; i++)
                {
                    if (ControlValue == DaliLinearTable[i, 0])
                    {
                        return DaliLinearTable[i, 1];
                    }

                    if (ControlValue < DaliLinearTable[i, 0])
                    {
                        return DaliLinearTable[i - 1, 1];
                    }
                }
            }
            catch (Exception) { }

            return -1;
        }


        /// <summary>
        /// Returns the three-digit suffix for a scene id: ids 1 to 10 give "065" to "074", that is
        /// 64 plus the id, zero-padded. InsertLampFromConfig places it after "c". Any other id
        /// gives "", which leaves the command as a bare "c".
        /// </summary>
        public string GetDaliSetStaticSceneValue(int SceneId)
        {
            try
            {
                switch (SceneId)
                {
                    case 1:
                        return "065";

                    case 2:
                        return "066";

                    case 3:
                        return "067";

                    case 4:
                        return "068";

                    case 5:
                        return "069";

                    case 6:
                        return "070";

                    case 7:
                        return "071";

                    case 8:
                        return "072";

                    case 9:
                        return "073";

                    case 10:
                        return "074";

                    default:
                    break;
                }
            }
            catch (Exception) {}

            return "";
        }




        /// <summary>
        /// SURE TO HIDE THIS IS LAMP EVEN NOT IN RANGE ?
        /// </summary>
        /// 
        public async Task AlertErrorBLE()
        {
            // Shared failure report for connection loss and failed operations. It removes any
            // loader, hides the action button so no add or remove can start from this view, and
            // shows the not-found alert unless an alert is being pushed.
            try
            {
                // Hide wait popup
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;

                    await Navigation.PopAllPopupAsync();
                }

                lblButton.IsVisible = false;

                if (Alert == null)
                {
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtConnectionBleNotFound, false, true);
                    await Navigation.PushPopupAsync(Alert);
                    Alert = null;
                }
            }
            catch (Exception) { /* Do nothing */}
        }


        /// <summary>
        /// CHECK IF NEW NAME ALREADY UTILIZED
        /// </summary>
        /// <param name="NewName"></param>
        /// <returns></returns>
        private bool CheckDeviceNameInserted(string NewName)
        {
            // Returns true only for a non-empty name that no lamp in the current network already
            // has. The comparison is exact and case-sensitive, so "Kitchen" and "kitchen" count as
            // different names. Any exception gives false.
            try
            {
                if (NewName == "")
                {
                    return false;
                }

                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (Lamp.LampName == NewName)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (Exception) { return false; }
        }


        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Plays a grow-and-shrink tap animation (1.3×, 50 ms each way, 100 ms hold) before
                // leaving; the other tap handlers use the same pattern.
                await btnBack.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnBack.ScaleTo(1, 50, Easing.Linear);

                Closethis();
            }
            catch (Exception) { }
        }


        private async void imgType_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Acts only while the picker icon is visible.
                if (imgType.IsVisible == true)
                {
                    await imgType.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgType.ScaleTo(1, 50, Easing.Linear);

                    // BllFwVersion below 180 gets the fixed picker, TypeSettingsPopup(false).
                    // Values of 180 or more get a picker built from ListOptions, and nothing opens
                    // when that list is empty. The choice returns through App_EndOperation as
                    // EventTypePopup.
                    if (Convert.ToInt32(SelectedLamp.ListLampDrivers[0].BllFwVersion) < 180)
                    {
                        Popup = new TypeSettingsPopup(false);
                        await Navigation.PushPopupAsync(Popup);
                    }
                    else
                    {
                        if(ListOptions.Count > 0)
                        {
                            Popup = new TypeSettingsPopup(ListOptions);
                            await Navigation.PushPopupAsync(Popup);
                        }
                    }
                }
            }
            catch (Exception) { }
        }


        private List<string> CreateListTypeOptions()
        {
            try
            {
                // Only the FirstThree reply is parsed. Its first three characters are skipped, and
                // the rest is searched for "06" (W) and "08" (TW). Each call refills the same
                // ListOptions field. A reply shorter than three characters makes Substring throw,
                // and null is returned.
                ListOptions.Clear();
                if (App.Bluetooth.strDaliSupportedDeviceTypeFirstThree.Trim() != "")
                {
                    string Type = App.Bluetooth.strDaliSupportedDeviceTypeFirstThree.Substring(3);
                    if (Type.Contains("06"))
                    {
                        // W is added before TW, so when both are present ListOptions[0] is W.
                        ListOptions.Add(AppResources.txtType_W);
                    }
                    if (Type.Contains("08"))
                    {
                        ListOptions.Add(AppResources.txtType_TW);
                    }
                }

                return ListOptions;
            }
            catch (Exception) { return null; }
        }


        
        private async void imgIcon_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgIcon.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgIcon.ScaleTo(1, 50, Easing.Linear);

                // Opens the icon picker; the choice comes back as EventIconPopup in
                // App_EndOperation and is saved at once only for a lamp already in the network.
                IconSettingsPopup Popup = new IconSettingsPopup();
                await Navigation.PushPopupAsync(Popup);
            }
            catch (Exception) { throw; }

        }



        /// <summary>
        /// ActionButtonClicked
        /// </summary>
        /// 
        private async void ActionButtonClicked(object sender, EventArgs e)
        {
            // With the red button, a reachable lamp gets the delete confirmation, pushed only when
            // no choose or forced alert is referenced. An unreachable lamp gets the warning alert
            // first, and an OK answer reaching App_EndOperation then opens the confirmation. With
            // any other colour, an input popup asks for the new lamp's name, prefilled with the
            // current one.
            try
            {
                await lblButton.ScaleTo(1.1, 50, Easing.Linear);
                await Task.Delay(100);
                await lblButton.ScaleTo(1, 50, Easing.Linear);


                // ****************************
                // Check if lamp change color *
                // ****************************
                if (lblButton.BackgroundColor == Color.Red)
                {

                    if (!IsDeviceNotReachable)
                    {
                        /// <summary>
                        /// ASK IF DELETE LAMP: CAN BE COMMUNICATOR
                        /// </summary>
                        if (AlertChoose == null && AlertForced == null)
                        {
                            AlertChoose = new AlertChoosePopup(AppResources.txtAttention, String.Format(AppResources.txtConfirmDelete), AppResources.txtConfirm, AppResources.txtCancel.ToUpper());
                            await Navigation.PushPopupAsync(AlertChoose);
                        }
                    }
                    else
                    {

                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtWarningNotReachableDeviceMsg, false, true);
                            await Navigation.PushPopupAsync(Alert);
                            //Without waiting forced  Close any Alert
                            Alert = null;
                        }
                    }
                }
                else
                {
                    /// <summary>
                    /// ADD LAMP IN THE NETWORK: SELECT NEW NAME
                    /// </summary>
                    InputPopup Popup = new InputPopup(AppResources.txtNewLamp, SelectedLamp.LampName);
                    // The typed name arrives as EventInputPopup; because the button is not red,
                    // App_EndOperation stores it in strNewLampName and runs InsertLampFromConfig.
                    await Navigation.PushPopupAsync(Popup);
                }
            }
            catch (Exception) { }
        }


        private async void boxUserLampName_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgUserLampName.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgUserLampName.ScaleTo(1, 50, Easing.Linear);

                // Opens the rename popup prefilled with the current user name, or with the generic
                // txtLampName when the label is empty or null. The answer goes through the
                // EventInputPopup branch, so on a non-red button it starts an insert instead of a
                // rename.
                if (lblUserLampName.Text != "" && lblUserLampName.Text != null)
                {
                    InputPopup Popup = new InputPopup(AppResources.txtNewLampName, lblUserLampName.Text);
                    await Navigation.PushPopupAsync(Popup);
                }
                else
                {
                    InputPopup Popup = new InputPopup(AppResources.txtNewLampName, AppResources.txtLampName);
                    await Navigation.PushPopupAsync(Popup);
                }
            }
            catch (Exception) { }
        }


        /// <summary>
        /// Renames every lamp in the network list whose IdLamp matches, ignoring case. The inner
        /// loop over drivers only decides whether a lamp is visited: a lamp with no drivers is
        /// skipped, and break leaves only the inner loop, so the scan continues to later lamps. The
        /// shared save sequence then runs. Returns true unless something throws.
        /// </summary>
        private async Task<bool> UpdateLampNameInConfig(string IDLamp, string NewLampName)
        {
            try
            {
                /// <summary>
                /// CONFIGURING DEVICE
                /// </summary>
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }


                for (int Network = 0; Network < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; Network++)
                {
                    for (int Comm = 0; Comm < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].ListLampDrivers.Count; Comm++)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].IdLamp.ToUpper() == IDLamp.ToUpper())
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].LampName = NewLampName;
                            break;
                        }
                    }
                }

                App.CurrentConfiguration.UpdateConfigurationString(); // Update configuration string
                await App.Settings.SaveCompressionConfigurationFile(CurrentConfiguration.IDNetwork, CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                




                // Hide wait popup
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }
                return true;
            }
            catch (Exception) { return false; }
        }



        /// <summary>
        /// Uses the same matching and saving as UpdateLampNameInConfig but writes Icon instead of
        /// LampName. It is called only while the button is red, that is, for lamps already in the
        /// network.
        /// </summary>
        private async Task<bool> UpdateIconInConfig(string IDLamp, string Icon)
        {
            try
            {
                /// <summary>
                /// CONFIGURING DEVICE
                /// </summary>
                if (!bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = true;
                    LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice);
                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }


                for (int Network = 0; Network < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; Network++)
                {
                    for (int Comm = 0; Comm < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].ListLampDrivers.Count; Comm++)
                    {
                        if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].IdLamp.ToUpper() == IDLamp.ToUpper())
                        {
                            App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[Network].Icon = Icon;
                            break;
                        }
                    }
                }

                App.CurrentConfiguration.UpdateConfigurationString(); // Update configuration string
                await App.Settings.SaveCompressionConfigurationFile(CurrentConfiguration.IDNetwork, CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled) App.CurrentConfiguration.CheckForCloudRefresh();
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);





                // Hide wait popup
                if (bLoadingPopupEnabled)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync();
                }
                return true;
            }
            catch (Exception) { return false; }
        }
    }
}
