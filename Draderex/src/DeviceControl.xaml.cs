/*
 * Lays out and drives a device's switch-configuration screen. It sizes five grid rows and places
 * one or two drawn switch controls from the screen size, handles taps on four button slots and on
 * the option icons, and exchanges commands with the connected device over Bluetooth. Slot taps
 * record the slot label in ButtonSelected and its index 0–3 in ButtonIdSelected, and the TryToSet
 * methods later read that index to choose the slot to write. TryToConnect resets the switch table,
 * builds App.BllSwitch, connects with retries and refills the table. The TryToSet methods share
 * the WaitingPage field, so they open a waiting popup only when none is open, and they close it
 * and null the field on both success and exception.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SkiaSharp.Views.Forms;
using System.Threading.Tasks;
using SkiaSharp;
using Rg.Plugins.Popup.Extensions;
using Plugin.BLE.Abstractions;
using ZXing;
using Syncfusion.SfCalendar.XForms;

namespace Draderex
{
	public partial class DeviceControl : ContentPage
	{
        #region CUSTOM CONTROLS FOR SWITCH PAGE - INIT VIEW AND CONTROLS

        /// <summary>
        /// Works out the canvas centre, control radius and row heights for the current orientation
        /// and idiom, then rebuilds lstCustomControls. Grid rows are in layout units, while the
        /// SKPoint centres and maxsize are multiplied by App.ScreenDensity because they are canvas
        /// pixels.
        /// </summary>
        private void Initgraphics()
        {
            try
            {
                double extraspace = 1.0;
                double controlspace = spacerow;
                double SCREEN_DIVISOR = 0;
                float controlheight = 0;
                float devicelabelheight = 0;
                // currentdriver2 is reset on every call and is set again only in landscape.
                // Portrait therefore always draws a single control.
                currentdriver2 = -1;
                const int DIV_TEXT_10 = 5;
                const int DIV_TEXT_15 = 3;
                const int DIV_VALUE_TEXT_5 = 8;
                const int DIV_VALUE_TEXT_10 = 5;

                // Default text divisors (3 and 5). Only portrait screens narrower than 1024 switch
                // to 5 and 8.
                int iDivText = DIV_TEXT_15;
                int iDivValueText = DIV_VALUE_TEXT_10;


                // SCREEN_DIVISOR sets how much of extraspace moves between rw1, rw2 and rw3.
                // Tablets move a quarter and phones move a half or less.
                if (Device.Idiom == TargetIdiom.Tablet)
                {
                    SCREEN_DIVISOR = 4;
                }
                else
                {
                    SCREEN_DIVISOR = 2;
                }

                // Landscape: the driver after currentdriver, if there is one, is drawn beside it
                // as a second control.
                if (ScreenW > ScreenH)
                {
                    int tmpint = currentdriver + 1;
                    if (tmpint < SelectedDevice.ListLampDrivers.Count) currentdriver2 = tmpint;
                    // The label area is 60% of the height. With ScreenH 400 and density 2,
                    // devicelabelheight is 240 and maxsize is 480 pixels.
                    devicelabelheight = (float)(ScreenH * 0.6); maxsize = (float)(devicelabelheight * App.ScreenDensity);
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        imgLamp.IsVisible = false; lblLampName.IsVisible = false; lblLampNameLandPhone.IsVisible = true;
                        // Landscape tablets drop the top and bottom spacer rows, so extraspace is
                        // (ScreenH − 0.6·ScreenH)/2 = 0.2·ScreenH.
                        controlspace = 0.0;
                        extraspace = (float)((ScreenH - devicelabelheight) / 2);
                        controlheight = (float)(ScreenH * App.ScreenDensity / 2 - extraspace * App.ScreenDensity);
                    }
                    else
                    {
                        imgLamp.IsVisible = true; lblLampName.IsVisible = true; lblLampNameLandPhone.IsVisible = false;
                        // Phone example with ScreenH 400 and spacerow 20: extraspace = (400 − 240
                        // − 40)/2 = 60, and controlheight = 400·2/2 − (60 + 20)·2 = 240 pixels.
                        extraspace = (float)((ScreenH - devicelabelheight - 2 * controlspace) / 2);
                        controlheight = (float)(ScreenH * App.ScreenDensity / 2 - (extraspace + spacerow) * App.ScreenDensity);
                    }
                    // With two controls, the centres sit at one quarter and three quarters of the
                    // width. With ScreenW 800 and density 2, that is x 400 and x 1200.
                    if (currentdriver2 > -1)
                    {
                        Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 4f, controlheight);
                        Center2 = new SKPoint(App.ScreenDensity * (float)ScreenW * 0.75f, controlheight);
                    }
                    else Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2f, controlheight);

                    // In every branch the five rows add up to ScreenH. Phone example: 20 + 45 +
                    // 270 + 45 + 20 = 400. An empty driver list leaves the rows unchanged.
                    if (SelectedDevice.ListLampDrivers.Count > 1)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            rw0.Height = new GridLength(controlspace);
                            rw1.Height = new GridLength(extraspace - extraspace / SCREEN_DIVISOR);
                            rw2.Height = new GridLength(devicelabelheight + extraspace / SCREEN_DIVISOR);
                            rw3.Height = new GridLength(extraspace);
                            rw4.Height = new GridLength(controlspace);
                        }
                        else
                        {
                            rw0.Height = new GridLength(controlspace);
                            rw1.Height = new GridLength(extraspace - extraspace / SCREEN_DIVISOR / 2);
                            rw2.Height = new GridLength((double)(devicelabelheight + extraspace / SCREEN_DIVISOR));
                            rw3.Height = new GridLength(extraspace - extraspace / SCREEN_DIVISOR / 2);
                            rw4.Height = new GridLength(controlspace);
                        }

                    }
                    else if (SelectedDevice.ListLampDrivers.Count == 1)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            rw0.Height = new GridLength(controlspace);
                            rw1.Height = new GridLength(extraspace);
                            rw2.Height = new GridLength(devicelabelheight);
                            rw3.Height = new GridLength(extraspace);
                            rw4.Height = new GridLength(controlspace);
                        }
                        else
                        {
                            rw0.Height = new GridLength(controlspace);
                            rw1.Height = new GridLength(extraspace);
                            rw2.Height = new GridLength(devicelabelheight);
                            rw3.Height = new GridLength(extraspace);
                            rw4.Height = new GridLength(controlspace);
                        }
                    }
                }
                else
                {
                    // Portrait: the label is 90% of the width. With ScreenW 400, ScreenH 800,
                    // spacerow 20 and density 2: label 360, extraspace 200, controlheight 800 −
                    // 220·2 = 360 pixels.
                    devicelabelheight = (float)(ScreenW * 0.9); maxsize = (float)(devicelabelheight * App.ScreenDensity);
                    extraspace = (float)((ScreenH - devicelabelheight - 2 * controlspace) / 2);

                    imgLamp.IsVisible = true; lblLampName.IsVisible = true; lblLampNameLandPhone.IsVisible = false;

                    controlheight = (float)(ScreenH * App.ScreenDensity / 2 - (extraspace + spacerow) * App.ScreenDensity);
                    Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2f, controlheight);
                    // Narrow portrait screens use the larger divisors 5 and 8 for the control's
                    // text sizes.
                    if (ScreenW < 1024)
                    {
                        iDivText = DIV_TEXT_10;
                        iDivValueText = DIV_VALUE_TEXT_5;
                    }
                    // Shifts extraspace/4 from the top spacer to the bottom one. In the example
                    // the rows are 20, 150, 360, 250, 20, which total 800.
                    rw0.Height = new GridLength(controlspace);
                    rw1.Height = new GridLength(extraspace - extraspace / SCREEN_DIVISOR / 2);
                    rw2.Height = new GridLength(devicelabelheight);
                    rw3.Height = new GridLength(extraspace + extraspace / SCREEN_DIVISOR / 2);
                    rw4.Height = new GridLength(controlspace);
                }
                // The radius keeps 20 pixels of margin inside half of maxsize, so maxsize 480
                // gives maxradius 220. CircleDistance is that radius split by RadiusDivisor.
                maxradius = maxsize / 2 - 20;
                CircleDistance = (float)maxradius / RadiusDivisor;
                // Clearing first keeps repeated layout passes from stacking old controls behind
                // the new ones.
                lstCustomControls.Clear();
                InitDisplayedControl(Center, currentdriver, iDivText, iDivValueText);
                if (currentdriver2 > -1)
                {
                    InitDisplayedControl(Center2, currentdriver2, iDivText, iDivValueText);
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the drawn control for one driver at the given centre and subscribes to its
        /// LocationChanged. It also leaves currentdrivertype holding the type of the last driver
        /// initialised.
        /// </summary>
        private void InitDisplayedControl(SKPoint cntrlcenter, int cntrldriver, int txtdivisor = 4, int lbldivisor = 5)
        {
            try
            {
                currentdrivertype = SelectedDevice.ListLampDrivers[cntrldriver].ControlType;
                ICUstomControl cntrl = null;

               // Only ControlDriver.Switch produces a control here.
               if (currentdrivertype == ControlDriver.Switch)
                { 

                    cntrl = new SwitchControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor,
                        SelectedDevice.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                }
                
              
                // Every control that is added reports movement through Cntrl_LocationChanged,
                // which starts the page timer.
                lstCustomControls.Add(cntrl);
                cntrl.LocationChanged += Cntrl_LocationChanged;
            }
            catch (Exception ex)
            {
            }
        }

        private void Cntrl_LocationChanged(object sender, EventArgs e)
        {
            StartTimer();
        }

        #endregion

        #region BUTTON FUNCTIONS EVENTS
        /// <summary>
        /// Pulses the refresh icon and then reinitialises the application. A tap while the adapter
        /// is scanning only plays the animation.
        /// </summary>
        private async void btnRefresh_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnRefresh.ScaleTo(1.3, 50);
                await Task.Delay(100);
                await btnRefresh.ScaleTo(1, 50);
                if (!App.Bluetooth.Adapter.IsScanning) InitApplication();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Plays the same pulse, then closes this modal page.
        /// </summary>
        private async void btnBack_Tapped(object sender, EventArgs e)
        {
            try
            {
                await btnBack.ScaleTo(1.3, 50);
                await Task.Delay(100);
                await btnBack.ScaleTo(1, 50);

                await Navigation.PopModalAsync();

            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Slot A handler. It acts only when the slot shows a command label. It records the slot's
        /// name and index 0 for later popups and writes, then reads the switch commands. Slots B, C
        /// and D do the same with indices 1, 2 and 3.
        /// </summary>
        private async void boxButtonCommand_A_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (lblButtonCommand_A.Text != "")
                {
                    await lblButtonCommand_A.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblButtonCommand_A.ScaleTo(1, 50);

                    // ButtonSelected comes from the slot name label, not from the command label
                    // that was tapped.
                    ButtonSelected = lblButtonA.Text;
                    ButtonIdSelected = 0;
                    await TryToReadSwitchCommands();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Slot B: index 1.
        /// </summary>
        private async void boxButtonCommand_B_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (lblButtonCommand_B.Text != "")
                {
                    await lblButtonCommand_B.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblButtonCommand_B.ScaleTo(1, 50);

                    ButtonSelected = lblButtonB.Text;
                    ButtonIdSelected = 1;
                    await TryToReadSwitchCommands();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Slot C: index 2.
        /// </summary>
        private async void boxButtonCommand_C_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (lblButtonCommand_C.Text != "")
                {
                    await lblButtonCommand_C.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblButtonCommand_C.ScaleTo(1, 50);

                    ButtonSelected = lblButtonC.Text;
                    ButtonIdSelected = 2;

                    await TryToReadSwitchCommands();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Slot D: index 3.
        /// </summary>
        private async void boxButtonCommand_D_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (lblButtonCommand_D.Text != "")
                {
                    await lblButtonCommand_D.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblButtonCommand_D.ScaleTo(1, 50);

                    ButtonSelected = lblButtonD.Text;
                    ButtonIdSelected = 3;

                    await TryToReadSwitchCommands();
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Edit icon for slot D. It only responds when the icon is visible. It selects index 3 and
        /// opens the function/destination menu. The pulse ends at 0.5 scale, the icon's resting
        /// size in these handlers.
        /// </summary>
        private async void boxEditButton_D_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditButton_D.IsVisible)
                {
                    await imgEditButton_D.ScaleTo(0.8, 50);
                    await Task.Delay(100);
                    await imgEditButton_D.ScaleTo(0.5, 50);

                    ButtonSelected = lblButtonD.Text;
                    ButtonIdSelected = 3;
                    SwitchMenuOptions(lblButtonD.Text);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Edit icon for slot C: index 2.
        /// </summary>
        private async void boxEditButton_C_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditButton_C.IsVisible)
                {
                    await imgEditButton_C.ScaleTo(0.8, 50);
                    await Task.Delay(100);
                    await imgEditButton_C.ScaleTo(0.5, 50);

                    ButtonSelected = lblButtonC.Text;
                    ButtonIdSelected = 2;
                    SwitchMenuOptions(lblButtonC.Text);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Edit icon for slot B: index 1.
        /// </summary>
        private async void boxEditButton_B_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditButton_B.IsVisible)
                {
                    await imgEditButton_B.ScaleTo(0.8, 50);
                    await Task.Delay(100);
                    await imgEditButton_B.ScaleTo(0.5, 50);

                    ButtonSelected = lblButtonB.Text;
                    ButtonIdSelected = 1;
                    SwitchMenuOptions(lblButtonB.Text);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Edit icon for slot A: index 0.
        /// </summary>
        private async void boxEditButton_A_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditButton_A.IsVisible)
                {
                    await imgEditButton_A.ScaleTo(0.8, 50);
                    await Task.Delay(100);
                    await imgEditButton_A.ScaleTo(0.5, 50);

                    ButtonSelected = lblButtonA.Text;
                    ButtonIdSelected = 0;
                    SwitchMenuOptions(lblButtonA.Text);
                }
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Opens the options popup, which currently offers only renaming the device. The popup
        /// appears only while the canvas is visible and a device is connected.
        /// </summary>
        private async void btnOptionClicked(object sender, EventArgs e)
        {
            OptionsMenuPopup _MenuOptions = null;

            try
            {
                if (lblOptions.IsEnabled)
                {
                    // Disabling the label during the awaits means a second tap in that window is
                    // ignored, so the popup is not pushed twice.
                    lblOptions.IsEnabled = false;
                    if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                    {
                        await lblOptions.ScaleTo(1.3, 50);
                        await Task.Delay(100);
                        await lblOptions.ScaleTo(1, 50);

                        _MenuOptions = new OptionsMenuPopup(new List<string> { AppResources.txtMenuRenameDevice },
                        AppResources.txtOptions.ToUpper(), AppResources.txtClose.ToUpper());

                        await Navigation.PushPopupAsync(_MenuOptions);
                    }
                }
                lblOptions.IsEnabled = true;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Same as btnOptionClicked, but it guards on lblXOptions while animating btnXOptions.
        /// </summary>
        private async void btnXOptionClicked(object sender, EventArgs e)
        {
            OptionsMenuPopup _MenuOptions = null;

            try
            {
                if (lblXOptions.IsEnabled)
                {
                    lblXOptions.IsEnabled = false;
                    if (canvasView.IsVisible && App.Bluetooth.ConnectedDevice != null)
                    {
                        await btnXOptions.ScaleTo(1.3, 50);
                        await Task.Delay(100);
                        await btnXOptions.ScaleTo(1, 50);
                        _MenuOptions = new OptionsMenuPopup(new List<string> { AppResources.txtMenuRenameDevice },
                                            AppResources.txtOptions.ToUpper(), AppResources.txtClose.ToUpper());

                        await Navigation.PushPopupAsync(_MenuOptions);
                    }
                }
                lblXOptions.IsEnabled = true;
            }
            catch (Exception ex)
            { }
        }
        #endregion

        #region SWITCH MENUS AND OPTIONS EVENTS

        /// <summary>
        /// Two-entry menu for a slot: function first, destination second. The title is the
        /// edit-button text followed by the slot name.
        /// </summary>
        private async void SwitchMenuOptions(string strButton)
        {
            OptionsMenuPopup MenuOptions = null;
            List<string> lstOptions = new List<string>();

            try
            {
                lstOptions.Add(AppResources.txtTitleFunction);
                lstOptions.Add(AppResources.txtTitleDestination);

                MenuOptions = new OptionsMenuPopup(lstOptions, AppResources.txtEditButton.ToUpper() +
                                                  strButton, AppResources.txtClose.ToUpper());
                await Navigation.PushPopupAsync(MenuOptions);
            }
            catch (Exception ex)            { }
        }

        /// <summary>
        /// Four function modes in a fixed order: toggle, dimm, multi-click, disabled.
        /// </summary>
        private async void SwitchFunctionOptions(string strButton)
        {
            OptionsMenuPopup MenuOptions = null;
            List<string> lstOptions = new List<string>();
            try
            {
                lstOptions.Add(AppResources.txtSwitchOnOffToggleMode);
                lstOptions.Add(AppResources.txtSwitchOnOffDimmMode);
                lstOptions.Add(AppResources.txtSwitchMultiClickMode);
                lstOptions.Add(AppResources.txtSwitchDisabledMode);


                MenuOptions = new OptionsMenuPopup(lstOptions, AppResources.txtEditFunctionButton.ToUpper()
                                                        + strButton, AppResources.txtClose.ToUpper());
                await Navigation.PushPopupAsync(MenuOptions);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Destination menu. Entry 0 is the whole network, and entry i + 1 is the i-th group in the
        /// order GetAllExistedGroup returns.
        /// </summary>
        private async void SwitchDestinationOptions(string strButton)
        {
            OptionsMenuPopup MenuOptions = null;
            List<string> lstOptions = new List<string>();
            try
            {
                lstOptions.Add(AppResources.txtWholeNetwork);
                foreach (Group grp in App.CurrentConfiguration.GetAllExistedGroup())
                {
                    lstOptions.Add(AppResources.txtGroup + ": " + grp.Name);
                }
                MenuOptions = new OptionsMenuPopup(lstOptions, AppResources.txtEditDestinationButton.ToUpper() + strButton, AppResources.txtClose.ToUpper());
                await Navigation.PushPopupAsync(MenuOptions);

            }
            catch (Exception ex)
            {
            }
        }

        #endregion

        #region BLUETOOTH FUNCTIONS

        /// <summary>
        /// Creates the shared Ble instance on first use. It starts a scan only while Bluetooth
        /// reports its state as on, so with the radio off nothing is scanned.
        /// </summary>
        private async void InitBluetooth()
        {
            try
            {
                if (App.Bluetooth == null)
                {
                    App.Bluetooth = new Ble();
                }
                if (App.Bluetooth.IsBleStateOn)
                {
                    await App.Bluetooth.StartScanForDevices(false);
                }
            }
            catch (Exception ex)
            {
            }
        }

        #region OPERATIONAL FUNCTIONS - TRYTOCONNECT, TRYTOSET, TRYTOSETCOMMAND

        /// <summary>
        /// Shows the wait state, builds App.BllSwitch, then loops: connect and send the password
        /// when FullOperations is set, then read the switch table in portrait. It returns true
        /// after a pass with no failure, and otherwise returns false and shows the BLE error.
        /// </summary>
        private async Task<bool> TryToConnect(List<LampDriverDetails> ListLampDrivers, bool FullOperations)
        {
            try
            {
                bool LampDirectIndirect = false;

                // The table is cleared before any I/O, so a failed connection leaves it empty
                // rather than stale.
                ResetSwitchTable();

                WaitIndicator.IsRunning = true;
                canvasView.IsVisible = false;
                btnRefresh.IsVisible = false;
                btnBack.IsVisible = false;
                if (IsEnOceanConfAssociated)
                {
                    Grid_EnOceanList.IsVisible = true;
                }
                lblMsgError.Text = ""; lblMsgError.IsVisible = false;

                // An empty driver list returns here with the wait indicator still running and the
                // canvas hidden.
                if (ListLampDrivers.Count == 0) return false;

                // A four-button SwitchBll is built only for an associated EnOcean configuration
                // with at least four buttons. Every other case uses three.
                if (IsEnOceanConfAssociated)
                {
                    if (numberOfButtons < 4) App.BllSwitch = new SwitchBll(3);
                    else App.BllSwitch = new SwitchBll(4);
                }
                else App.BllSwitch = new SwitchBll(3);

                // Each failed step adds one to RetryConnectionCount. The loop stops after a clean
                // pass or when the count equals CONNECTION_ATTEMPTS_MAX. Example: with a maximum
                // of 3 and every read failing, counts 1, 2 and 3 end the loop with
                // bRetryConnection still true.
                RetryConnectionCount = 0;
                do
                {
                    bRetryConnection = false;
                    if (FullOperations)
                    {
                        // Connection uses the current driver's BllSName, while the switch read
                        // below always addresses driver 0.
                        if (await App.Bluetooth.ConnectToKnownDeviceAsync(ListLampDrivers[currentdriver].BllSName))
                        {
                            await App.Bluetooth.SendPasswordToConnectedDevice(ListLampDrivers[currentdriver].BllHwPassword);
                        }
                        else
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            await Task.Delay(200);
                        }
                    }

                    // A connect failure skips the read in the same pass. In landscape, no read is
                    // attempted. When FullOperations is false in landscape, one pass succeeds
                    // without any I/O.
                    if (!bRetryConnection && !LandScape && !LampDirectIndirect)
                    {
                        if (await App.Bluetooth.GetDeviceReadSwitch(ListLampDrivers[0].BllAddress))
                        {
                            FillSwitchTable();
                        }
                        else
                        {
                            bRetryConnection = true;
                            RetryConnectionCount++;
                            // A failed read waits 600 ms before the next pass, and a failed
                            // connect waits 200 ms.
                            await Task.Delay(600);
                        }
                    }

                } while ((RetryConnectionCount != CONNECTION_ATTEMPTS_MAX) && bRetryConnection);

                // On success the canvas and back button return, but refresh stays hidden.
                if (!bRetryConnection)
                {
                    WaitIndicator.IsRunning = false;
                    canvasView.IsVisible = true;
                    btnRefresh.IsVisible = false;
                    btnBack.IsVisible = true;
                    if (IsEnOceanConfAssociated)
                    {
                        Grid_EnOceanList.IsVisible = true;
                    }
                    lblMsgError.Text = ""; lblMsgError.IsVisible = false;
                    return true;
                }

                AlertErrorBLE(false);

                return false;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes the chosen function mode for slot ButtonIdSelected on driver 0 and refreshes the
        /// switch table only when the write succeeds. The waiting popup is pushed only if no other
        /// one is open.
        /// </summary>
        private async Task TryToSetFunction(int Function)
        {
            try
            {
                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
                    await Navigation.PushPopupAsync(WaitingPage);
                }

                if (await App.Bluetooth.SetSwitchFunction(SelectedDevice.ListLampDrivers[0].BllAddress, Function, ButtonIdSelected))
                {
                    FillSwitchTable();
                }

                // Nulling WaitingPage after removal lets the next TryToSet call push a fresh
                // popup.
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
            }
            catch (Exception ex)
            {
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
            }
        }

        /// <summary>
        /// Writes a slot's destination, then stores the group id in one of four per-slot fields
        /// chosen by ButtonIdSelected 0–3. It then resends all four ids, refreshes the table on
        /// success and saves the configuration. A null group means the whole network.
        /// </summary>
        private async Task TryToSetDestination(Group DestinationGroup = null)
        {
            try
            {
                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
                    await Navigation.PushPopupAsync(WaitingPage);
                }

                bool bResult;
                if (DestinationGroup != null)
                {
                    bResult = await App.Bluetooth.SetSwitchDestination(SelectedDevice.ListLampDrivers[0].BllAddress, DestinationGroup.Address, ButtonIdSelected);
                    // Any other index sets no field. The id is recorded whether or not the write
                    // succeeded.
                    switch (ButtonIdSelected)
                    {
                        case 0:
                            SelectedDevice.ListLampDrivers[0].BllFirstGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 1:
                            SelectedDevice.ListLampDrivers[0].BllSecondGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 2:
                            SelectedDevice.ListLampDrivers[0].BllThirdGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 3:
                            SelectedDevice.ListLampDrivers[0].BllFourthGroupId = DestinationGroup.Id.ToString();
                            break;
                    }
                    

                }
                else
                {
                    // Without a group, the device receives the address "FFFF" and the slot's
                    // stored id becomes "0".
                    bResult = await App.Bluetooth.SetSwitchDestination(SelectedDevice.ListLampDrivers[0].BllAddress, "FFFF", ButtonIdSelected);
                    switch (ButtonIdSelected)
                    {
                        case 0:
                        SelectedDevice.ListLampDrivers[0].BllFirstGroupId = "0";
                            break;
                        case 1:
                        SelectedDevice.ListLampDrivers[0].BllSecondGroupId = "0";
                            break;
                        case 2:
                        SelectedDevice.ListLampDrivers[0].BllThirdGroupId = "0";
                            break;
                        case 3:
                        SelectedDevice.ListLampDrivers[0].BllFourthGroupId = "0";
                            break;
                    }
                    
                }

                // Pauses 400 ms after the destination write before sending the combined command.
                await Task.Delay(400);
                // The four ids are concatenated with no separator. Example: address "0012" with
                // ids "3", "0", "0", "7" gives "SMS LN0012WS1053007 ".
                await App.Bluetooth.SendCommand("SMS LN" +
                                    SelectedDevice.ListLampDrivers[0].BllAddress + "WS105" +
                                    SelectedDevice.ListLampDrivers[0].BllFirstGroupId +
                                    SelectedDevice.ListLampDrivers[0].BllSecondGroupId +
                                    SelectedDevice.ListLampDrivers[0].BllThirdGroupId +
                                    SelectedDevice.ListLampDrivers[0].BllFourthGroupId + " ", true);
                if (bResult)
                {
                    FillSwitchTable();
                }

                // The configuration string is rebuilt before it is saved, so the compressed file
                // holds the new group ids. The cloud check runs only for cloud-enabled users.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(
                                            App.CurrentConfiguration.IDNetwork,
                                            App.CurrentConfiguration.ConfigurationString);
                if (App.CurrentUser.CloudEnabled)
                {
                    App.CurrentConfiguration.CheckForCloudRefresh();
                }
                App.Settings.SaveListNetworks();
                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
            }
            catch (Exception ex)
            {
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
            }
        }

        /// <summary>
        /// Parses NewCommand as "click;type;argument" into a click index and two five-character
        /// fields. It sends them with TryToSetSwitchCommand for IdButton on driver 0.
        /// </summary>
        private async Task TryToSetCommand(int IdButton, string NewCommand)
        {
            try
            {
                int IdCommand = 0;
                string Command_1 = "";
                string Command_2 = "";

                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConfiguringDevice, false);
                    await Navigation.PushPopupAsync(WaitingPage);
                }

                // A string with fewer than two fields, or a dimmer value that does not parse,
                // throws inside this method. The catch then only closes the waiting popup.
                string[] returnparse = NewCommand.Split(';');
                // The first click label contained in field 0 wins. If none matches, IdCommand
                // stays 0.
                if (returnparse[0].ToUpper().Contains(AppResources.txtClick_1.ToUpper()))
                {
                    IdCommand = 0;
                }
                else if (returnparse[0].ToUpper().Contains(AppResources.txtClick_2.ToUpper()))
                {
                    IdCommand = 1;
                }
                else if (returnparse[0].ToUpper().Contains(AppResources.txtClick_3.ToUpper()))
                {
                    IdCommand = 2;
                }
                else if (returnparse[0].ToUpper().Contains(AppResources.txtClick_4.ToUpper()))
                {
                    IdCommand = 3;
                }
                else if (returnparse[0].ToUpper().Contains(AppResources.txtClick_5.ToUpper()))
                {
                    IdCommand = 4;
                }


                // Disabled and scene-off are exact matches and are checked first. The scene and
                // dimmer types match when the resource text contains field 1. If nothing matches,
                // both fields stay empty strings.
                if (returnparse[1].ToUpper() == AppResources.txtSwitchDisabledMode.ToUpper())
                {
                    Command_1 = Command_2 = "     ";
                }
                else if (returnparse[1].ToUpper() == AppResources.txtScene_4_OFF.ToUpper())
                {
                    Command_1 = "WF100";
                    Command_2 = "0    ";
                }
                else if (AppResources.txtCommandType_StaticScene.ToUpper().Contains(returnparse[1].ToUpper()))
                {
                    // Scene ids are padded to three digits, so scene 7 gives "GS007". That keeps
                    // Command_1 at five characters, like "WF100" and the blank field.
                    Command_1 = "GS" + GetSceneIdFromName(returnparse[2]).ToString("D3");
                    Command_2 = "     ";
                }
                else if (AppResources.txtCommandType_DynamicScene.ToUpper().Contains(returnparse[1].ToUpper()))
                {
                    Command_1 = "GS" + GetDynamicSceneIdFromName(returnparse[2]).ToString("D3");
                    Command_2 = "     ";
                }
                else if (AppResources.txtCommandType_Dimmer.ToUpper().Contains(returnparse[1].ToUpper()))
                {
                    // The argument's last character is dropped and the number is multiplied by
                    // ten, then padded to five digits. For "75%": 75, then 750, then "00750".
                    Command_1 = "WI106";
                    Command_2 = (Convert.ToInt32(returnparse[2].Substring(0, returnparse[2].Length - 1)) * 10).ToString("D5");
                }

                // IdButton comes from the caller, not from ButtonIdSelected, but ButtonSelected
                // still supplies the popup title below.
                bool bResult = await TryToSetSwitchCommand(SelectedDevice.ListLampDrivers[0].BllAddress, IdButton, IdCommand, Command_1, Command_2);

                // Only when the device stored the command is the table popup pushed, while the
                // waiting popup is still open. The waiting popup is then removed by reference, so
                // the table stays on top. A failed send shows the BLE error view instead.
                if (bResult)
                {
                    SwitchTablePopup _MenuOptions = new SwitchTablePopup(AppResources.txtButton.ToUpper() + " "
                                                    +  ButtonSelected + ": " + AppResources.txtMultiClickDetails,
                                                    IdButton);
                    await Navigation.PushPopupAsync(_MenuOptions);
                }

                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
                if (!bResult)
                    AlertErrorBLE();
            }
            catch (Exception ex)
            {
                // On an exception no table popup and no BLE alert appear. Only the waiting popup
                // is closed.
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
            }
        }
        #endregion

        #endregion
	}
}
