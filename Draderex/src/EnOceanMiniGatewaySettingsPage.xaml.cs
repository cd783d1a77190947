/*
 * Sets up a Bluetooth LE settings page for a switch: InitApplication checks the radio and connects
 * to a lamp driver, and rows A to E are shown and filled from App.BllSwitch.Button[0] to [4].
 * Edits pass through chained popups. SwitchMenuOptions offers Function or Destination, and
 * OptionMenuSelection routes each chosen resource string to SwitchFunctionOptions,
 * SwitchDestinationOptions, TryToSetFunction or TryToSetDestination, which write to the first
 * driver and redraw the table. These methods read the fields ButtonSelected, ButtonIdSelected and
 * NumberOfButtons but do not assign them, and LoadingPopup holds the single loading overlay
 * between OpenLoadingPopup and CloseLoadingPopup. Every method swallows its exceptions, so a
 * failure leaves the UI as far as it had got.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Threading.Tasks;

using Xamarin.Forms;

using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;

namespace Draderex
{
    public partial class EnOceanMiniGatewaySettingsPage : ContentPage
    {
        #region UI FUNCTIONS

        /// <summary>
        /// This function sets the UI based on the number of buttons in the dimmer
        /// </summary>
        /// <param name="NumberOfButtons">Number of buttons</param>
        private void SetButtonsNumber(int NumberOfButtons)
        {
            // Reveals rows cumulatively: 3 shows and enables A, B and C and sets their letters.
            // Rows past the count are never hidden, and a value outside 1 to 5 changes nothing.
            // The parameter shadows the NumberOfButtons field, which this method does not update,
            // and ResetSwitchTable and FillSwitchTable switch on that field.
            try
            {
                switch (NumberOfButtons)
                {
                    case 1:
                        Grid_ButtonA.IsVisible = true;
                        Grid_ButtonA.IsEnabled = true;
                        lblButtonA.Text = "A";
                        break;
                    case 2:
                        Grid_ButtonA.IsVisible = true;
                        Grid_ButtonA.IsEnabled = true;
                        Grid_ButtonB.IsVisible = true;
                        Grid_ButtonB.IsEnabled = true;
                        lblButtonA.Text = "A";
                        lblButtonB.Text = "B";
                        break;
                    case 3:
                        Grid_ButtonA.IsVisible = true;
                        Grid_ButtonA.IsEnabled = true;
                        Grid_ButtonB.IsVisible = true;
                        Grid_ButtonB.IsEnabled = true;
                        Grid_ButtonC.IsVisible = true;
                        Grid_ButtonC.IsEnabled = true;
                        lblButtonA.Text = "A";
                        lblButtonB.Text = "B";
                        lblButtonC.Text = "C";
                        break;
                    case 4:
                        Grid_ButtonA.IsVisible = true;
                        Grid_ButtonA.IsEnabled = true;
                        Grid_ButtonB.IsVisible = true;
                        Grid_ButtonB.IsEnabled = true;
                        Grid_ButtonC.IsVisible = true;
                        Grid_ButtonC.IsEnabled = true;
                        Grid_ButtonD.IsVisible = true;
                        Grid_ButtonD.IsEnabled = true;
                        lblButtonA.Text = "A";
                        lblButtonB.Text = "B";
                        lblButtonC.Text = "C";
                        lblButtonD.Text = "D";
                        break;
                    case 5:
                        Grid_ButtonA.IsVisible = true;
                        Grid_ButtonA.IsEnabled = true;
                        Grid_ButtonB.IsVisible = true;
                        Grid_ButtonB.IsEnabled = true;
                        Grid_ButtonC.IsVisible = true;
                        Grid_ButtonC.IsEnabled = true;
                        Grid_ButtonD.IsVisible = true;
                        Grid_ButtonD.IsEnabled = true;
                        Grid_ButtonE.IsVisible = true;
                        Grid_ButtonE.IsEnabled = true;
                        lblButtonA.Text = "A";
                        lblButtonB.Text = "B";
                        lblButtonC.Text = "C";
                        lblButtonD.Text = "D";
                        lblButtonE.Text = "E";
                        break;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function added the behavior to the Enable/disable switch based on the and if is toggeled or not
        /// </summary>
        private void SetControlsBasedOnSwitch()
        {
            // Only the destination title and the whole button grid change. The switch row itself
            // is not touched.
            try
            {
                // When off, both controls are disabled and dimmed to half opacity, so they stay
                // visible but ignore input. Turning the switch on restores full opacity and input.
                if (swEnableDisable.IsToggled == false)
                {
                    lblTitleDestination.IsEnabled = false;
                    lblTitleDestination.Opacity = 0.50;

                    ButtonsDetailsGrid.IsEnabled = false;
                    ButtonsDetailsGrid.Opacity = 0.50;
                }
                else
                {
                    lblTitleDestination.IsEnabled = true;
                    lblTitleDestination.Opacity = 1;

                    ButtonsDetailsGrid.IsEnabled = true;
                    ButtonsDetailsGrid.Opacity = 1;
                }
            }
            catch (Exception) { }
        }

        #endregion

        #region BACKEND FUNCTIONS

        /// <summary>
        /// This function checks the Bluetooth, if OK then tries to connect to the device
        /// </summary>
        public async void InitApplication()
        {
            // isStrartIntialization guards against re-entry. This method is async void, so a
            // second call made while the first is still awaiting a connection would otherwise
            // start a parallel connect. The flag is cleared at the end and in the catch, so a
            // thrown exception does not lock the page.
            try
            {
                if (!isStrartIntialization)
                {
                    isStrartIntialization = true;

                    InitBluetooth();

                    // InitBluetooth runs first, and only then is IsBleStateOn read to choose
                    // between connecting and the radio-off message.
                    if (App.Bluetooth.IsBleStateOn)
                    {
                        bool result = false;
                        // An empty driver list leaves nothing to connect to. AlertErrorBLE(true)
                        // reports it with the empty-group message instead of the connection error.
                        if (LampMaster.ListLampDrivers.Count > 0)
                        {
                            // Three cases: with no device connected, connect fresh. If the
                            // connected device's name matches one of the drivers, TryToConnect is
                            // called with false. If a different device is connected, it is
                            // disconnected first and a fresh connection follows.
                            if (App.Bluetooth.ConnectedDevice == null)
                            {
                                result = await TryToConnect(LampMaster.ListLampDrivers, true);
                            }
                            else
                            {
                                if (IsAlreadyConnected(LampMaster.ListLampDrivers))
                                {
                                    result = await TryToConnect(LampMaster.ListLampDrivers, false);
                                }
                                else
                                {
                                    // The disconnect is awaited before connecting, so the two
                                    // Bluetooth operations never overlap.
                                    await TryToDisconnect();
                                    result = await TryToConnect(LampMaster.ListLampDrivers, true);
                                }
                            }

                            // Whichever of the three paths ran, a false result shows the
                            // connection error with a refresh option. A success leaves the UI as
                            // TryToConnect left it.
                            if (!result) { AlertErrorBLE(); }
                        }
                        else
                        {
                            AlertErrorBLE(true);
                        }

                    }
                    else
                    {
                        // With Bluetooth off, the overlay is removed, saving is hidden and
                        // disabled, and refresh is offered so the user can retry once the radio is
                        // on.
                        await CloseLoadingPopup();
                        NavigationBar.IsSaveVisible = false;
                        NavigationBar.IsSaveEnabled = false;
                        NavigationBar.IsRefreshVisible = true;
                        lblMsgError.Text = AppResources.txtError_002;
                        lblMsgError.IsVisible = true;
                    }



                    isStrartIntialization = false;
                }
            }
            catch (Exception) { isStrartIntialization = false; }
        }
        /// <summary>
        /// This function check if the connected device is already connected or not
        /// </summary>
        /// <param name="DriverDeviceList"></param>
        /// <returns></returns>
        private bool IsAlreadyConnected(List<LampDriverDetails> DriverDeviceList)
        {
            // Compares every driver with every device the adapter reports as connected, matching
            // on each name after its first eight characters. Two names that differ only in those
            // leading characters therefore count as the same device. A name shorter than eight
            // characters throws, and the catch returns false, which InitApplication treats as a
            // different device and disconnects.
            try
            {
                foreach (LampDriverDetails Driver in DriverDeviceList)
                {
                    foreach (IDevice device in App.Bluetooth.BluetoothLE.Adapter.ConnectedDevices)
                    {
                        if (device.Name.Substring(8) == Driver.BllSName.Substring(8)) { return true; }
                    }
                }

                return false;
            }
            catch (Exception) { return false; }
        }
        /// <summary>
        /// /This function pops up the loading popup 
        /// </summary>
        /// <param name="strText"></param>
        /// <returns></returns>
        private async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                // Only one overlay exists at a time. If LoadingPopup is already set, the call does
                // nothing, so a second call neither stacks a popup nor changes the text shown.
                if (LoadingPopup == null)
                {
                    // Both branches build the same kind of popup. An empty strText gives an empty
                    // third argument.
                    if (strText != "")
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText, false);
                    }
                    else
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "", false);
                    }

                    await Navigation.PushPopupAsync(LoadingPopup, true);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function closes the loading popup 
        /// </summary>
        /// <returns></returns>
        private async Task CloseLoadingPopup()
        {
            // Calling this with nothing open does nothing, which lets the error paths call it
            // unconditionally.
            try
            {
                if (LoadingPopup != null)
                {
                    // LoadingPopup is cleared only after the removal completes, so the next
                    // OpenLoadingPopup can push a fresh overlay. If removal throws, the field
                    // keeps its value, and later opens push nothing until a close succeeds.
                    await Navigation.RemovePopupPageAsync(LoadingPopup, true);
                    LoadingPopup = null;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function closes the loading popup end shows an error message
        /// </summary>
        /// <param name="IsErrorEmptyGroup"></param>
        public async void AlertErrorBLE(bool IsErrorEmptyGroup = false)
        {
            // Two outcomes. With IsErrorEmptyGroup, the empty-group message is shown and refresh
            // is hidden, leaving save and the grids as they were. Otherwise the connection error
            // is shown, refresh is offered, save is hidden and disabled, and the button grid and
            // the enable-switch row are hidden. The overlay closes last, after the message is
            // visible.
            try
            {
                if (IsErrorEmptyGroup)
                {
                    lblMsgError.Text = AppResources.txtError_016;
                    NavigationBar.IsRefreshVisible = false;
                }
                else
                {
                    lblMsgError.Text = AppResources.txtError_003;
                    NavigationBar.IsRefreshVisible = true;
                    NavigationBar.IsSaveVisible = false;
                    NavigationBar.IsSaveEnabled = false;

                    ButtonsDetailsGrid.IsVisible = false;
                    Grid_EnableDisable.IsVisible = false;
                }

                lblMsgError.IsVisible = true;
                await CloseLoadingPopup();
            }
            catch (Exception){}
        }
        /// <summary>
        /// This function clears the table with the button setting
        /// </summary>
        private void ResetSwitchTable()
        {
            try
            {
                // Clears the function, destination and command text and hides the edit icon for
                // the first NumberOfButtons rows: 2 clears A and B only. Later rows keep their
                // text, and a value outside 1 to 5 clears nothing.
                switch (NumberOfButtons)
                {
                    case 1:
                         
                            lblButtonFunction_A.Text = "";
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            imgEditButton_A.IsVisible = false;

                        break;
                    case 2:
                       
                            lblButtonFunction_A.Text = "";
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            imgEditButton_A.IsVisible = false;

                            lblButtonFunction_B.Text = "";
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            imgEditButton_B.IsVisible = false;

                        break;
                    case 3:
                        
                            lblButtonFunction_A.Text = "";
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            imgEditButton_A.IsVisible = false;

                            lblButtonFunction_B.Text = "";
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            imgEditButton_B.IsVisible = false;

                            lblButtonFunction_C.Text = "";
                            lblButtonDestination_C.Text = "";
                            lblButtonCommand_C.Text = "";
                            imgEditButton_C.IsVisible = false;

                        break;
                    case 4:
                        
                            lblButtonFunction_A.Text = "";
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            imgEditButton_A.IsVisible = false;

                            lblButtonFunction_B.Text = "";
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            imgEditButton_B.IsVisible = false;

                            lblButtonFunction_C.Text = "";
                            lblButtonDestination_C.Text = "";
                            lblButtonCommand_C.Text = "";
                            imgEditButton_C.IsVisible = false;

                            lblButtonFunction_D.Text = "";
                            lblButtonDestination_D.Text = "";
                            lblButtonCommand_D.Text = "";
                            imgEditButton_D.IsVisible = false;

                        break;
                    case 5:
                        
                            lblButtonFunction_A.Text = "";
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            imgEditButton_A.IsVisible = false;

                            lblButtonFunction_B.Text = "";
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            imgEditButton_B.IsVisible = false;

                            lblButtonFunction_C.Text = "";
                            lblButtonDestination_C.Text = "";
                            lblButtonCommand_C.Text = "";
                            imgEditButton_C.IsVisible = false;

                            lblButtonFunction_D.Text = "";
                            lblButtonDestination_D.Text = "";
                            lblButtonCommand_D.Text = "";
                            imgEditButton_D.IsVisible = false;

                            lblButtonFunction_E.Text = "";
                            lblButtonDestination_E.Text = "";
                            lblButtonCommand_E.Text = "";
                            imgEditButton_E.IsVisible = false;

                        break;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function fills the table with the button setting
        /// </summary>
        private void FillSwitchTable()
        {
            try
            {
                // Fills rows in order, A up to the NumberOfButtons-th row, each from its own index
                // of App.BllSwitch.Button. Each FillTableButton call catches its own exceptions,
                // so one bad entry does not stop the rows after it.
                switch (NumberOfButtons)
                {
                    case 1:
                            FillTableButtonA();
                        break;
                    case 2:
                            FillTableButtonA();
                            FillTableButtonB();
                        break;
                    case 3:
                            FillTableButtonA();
                            FillTableButtonB();
                            FillTableButtonC();     
                        break;
                    case 4:
                            FillTableButtonA();
                            FillTableButtonB();
                            FillTableButtonC();
                            FillTableButtonD();
                        break;
                    case 5:
                            FillTableButtonA();
                            FillTableButtonB();
                            FillTableButtonC();
                            FillTableButtonD();
                            FillTableButtonE();
                        break;
                }  
            }
            catch (Exception){}
        }
        /// <summary>
        /// This function fills the Table with the Button A values
        /// </summary>
        private void FillTableButtonA()
        {
            // Row A reads App.BllSwitch.Button[0]. Both the function and destination strings must
            // be non-empty. Otherwise the row shows the not-available text and loses its edit
            // icon, and its command text is left as it was.
            try
            {
                if ((App.BllSwitch.Button[0].strButtonFunction != "") && (App.BllSwitch.Button[0].strButtonDestination != ""))
                {
                    // The function codes are the ones OptionMenuSelection writes: 0 disabled, 1
                    // on/off toggle, 2 multi-click, 4 on/off dimm. Only multi-click puts the
                    // details text in the command label. Any other number leaves the labels
                    // unchanged, and a non-numeric string makes Convert.ToInt16 throw into the
                    // catch before the edit icon is set.
                    switch (Convert.ToInt16(App.BllSwitch.Button[0].strButtonFunction))
                    {
                        case 0:
                            lblButtonFunction_A.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            break;
                        case 1:
                            lblButtonFunction_A.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_A.Text = "";
                            break;
                        case 2:
                            lblButtonFunction_A.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_A.Text = AppResources.txtDetails;
                            break;
                        case 4:
                            lblButtonFunction_A.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_A.Text = "";
                            break;
                    }

                    // The destination is decoded only when the function label is not the disabled
                    // text, so a disabled button keeps an empty destination. The test reads the
                    // label, so for an unhandled code it depends on whatever text the row held
                    // before.
                    if (lblButtonFunction_A.Text != AppResources.txtSwitchDisabledMode)
                    {
                        // Destination codes 0 and 1 both show the whole network. Code 2 looks up a
                        // group name from index 1 of strButtonAddressLongPush. Other values leave
                        // the destination label unchanged.
                        switch (Convert.ToInt16(App.BllSwitch.Button[0].strButtonDestination))
                        {
                            case 0:
                                lblButtonDestination_A.Text = AppResources.txtWholeNetwork;
                                break;
                            case 1:
                                lblButtonDestination_A.Text = AppResources.txtWholeNetwork;
                                break;
                            case 2:
                                lblButtonDestination_A.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[0].strButtonAddressLongPush[1]);
                                break;
                        }
                    }

                    // The edit icon appears for every row whose two strings are present, disabled
                    // rows included, which lets a disabled button be switched back on.
                    imgEditButton_A.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_A.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_A.Text = AppResources.txtNotAvaiable;
                    imgEditButton_A.IsVisible = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function fills the Table with the Button B values
        /// </summary>
        private void FillTableButtonB()
        {
            // Same decoding as row A, applied to row B from App.BllSwitch.Button[1]. A change to
            // the code mapping has to be repeated in all five FillTableButton methods to keep the
            // rows consistent.
            try
            {
                if ((App.BllSwitch.Button[1].strButtonFunction != "") && (App.BllSwitch.Button[1].strButtonDestination != ""))
                {
                    switch (Convert.ToInt16(App.BllSwitch.Button[1].strButtonFunction))
                    {
                        case 0:
                            lblButtonFunction_B.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            break;
                        case 1:
                            lblButtonFunction_B.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_B.Text = "";
                            break;
                        case 2:
                            lblButtonFunction_B.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_B.Text = AppResources.txtDetails;
                            break;
                        case 4:
                            lblButtonFunction_B.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_B.Text = "";
                            break;
                    }

                    if (lblButtonFunction_B.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[1].strButtonDestination))
                        {
                            case 0:
                                lblButtonDestination_B.Text = AppResources.txtWholeNetwork;
                                break;
                            case 1:
                                lblButtonDestination_B.Text = AppResources.txtWholeNetwork;
                                break;
                            case 2:
                                // Code 2 resolves the group name from Button[1]'s own
                                // strButtonAddressLongPush, not from the ids stored on the driver
                                // by TryToSetDestination.
                                lblButtonDestination_B.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[1].strButtonAddressLongPush[1]);
                                break;
                        }
                    }

                    imgEditButton_B.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_B.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_B.Text = AppResources.txtNotAvaiable;
                    imgEditButton_B.IsVisible = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function fills the Table with the Button C values
        /// </summary>
        private void FillTableButtonC()
        {
            // Row C reads App.BllSwitch.Button[2] with the same function and destination codes as
            // rows A and B.
            try
            {
                if ((App.BllSwitch.Button[2].strButtonFunction != "") && (App.BllSwitch.Button[2].strButtonDestination != ""))
                {
                    switch (Convert.ToInt16(App.BllSwitch.Button[2].strButtonFunction))
                    {
                        case 0:
                            lblButtonFunction_C.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_C.Text = "";
                            lblButtonCommand_C.Text = "";
                            break;
                        case 1:
                            lblButtonFunction_C.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_C.Text = "";
                            break;
                        case 2:
                            lblButtonFunction_C.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_C.Text = AppResources.txtDetails;
                            break;
                        case 4:
                            lblButtonFunction_C.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_C.Text = "";
                            break;
                    }

                    if (lblButtonFunction_C.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[2].strButtonDestination))
                        {
                            case 0:
                                lblButtonDestination_C.Text = AppResources.txtWholeNetwork;
                                break;
                            case 1:
                                lblButtonDestination_C.Text = AppResources.txtWholeNetwork;
                                break;
                            case 2:
                                lblButtonDestination_C.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[2].strButtonAddressLongPush[1]);
                                break;
                        }
                    }

                    imgEditButton_C.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_C.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_C.Text = AppResources.txtNotAvaiable;
                    imgEditButton_C.IsVisible = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function fills the Table with the Button D values
        /// </summary>
        private void FillTableButtonD()
        {
            // Row D reads App.BllSwitch.Button[3]. It is the last row whose group id
            // TryToSetDestination stores on the driver.
            try
            {
                if ((App.BllSwitch.Button[3].strButtonFunction != "") && (App.BllSwitch.Button[3].strButtonDestination != ""))
                {
                    switch (Convert.ToInt16(App.BllSwitch.Button[3].strButtonFunction))
                    {
                        case 0:
                            lblButtonFunction_D.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_D.Text = "";
                            lblButtonCommand_D.Text = "";
                            break;
                        case 1:
                            lblButtonFunction_D.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_D.Text = "";
                            break;
                        case 2:
                            lblButtonFunction_D.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_D.Text = AppResources.txtDetails;
                            break;
                        case 4:
                            lblButtonFunction_D.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_D.Text = "";
                            break;
                    }

                    if (lblButtonFunction_D.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[3].strButtonDestination))
                        {
                            case 0:
                                lblButtonDestination_D.Text = AppResources.txtWholeNetwork;
                                break;
                            case 1:
                                lblButtonDestination_D.Text = AppResources.txtWholeNetwork;
                                break;
                            case 2:
                                lblButtonDestination_D.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[3].strButtonAddressLongPush[1]);
                                break;
                        }
                    }

                    imgEditButton_D.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_D.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_D.Text = AppResources.txtNotAvaiable;
                    imgEditButton_D.IsVisible = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function fills the Table with the Button E values
        /// </summary>
        private void FillTableButtonE()
        {
            // Row E reads App.BllSwitch.Button[4]. If the Button collection has fewer than five
            // entries, the index throws into the catch and the row is left as it was.
            try
            {
                if ((App.BllSwitch.Button[4].strButtonFunction != "") && (App.BllSwitch.Button[4].strButtonDestination != ""))
                {
                    switch (Convert.ToInt16(App.BllSwitch.Button[4].strButtonFunction))
                    {
                        case 0:
                            lblButtonFunction_E.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_E.Text = "";
                            lblButtonCommand_E.Text = "";
                            break;
                        case 1:
                            lblButtonFunction_E.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_E.Text = "";
                            break;
                        case 2:
                            lblButtonFunction_E.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_E.Text = AppResources.txtDetails;
                            break;
                        case 4:
                            lblButtonFunction_E.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_E.Text = "";
                            break;
                    }

                    if (lblButtonFunction_E.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[4].strButtonDestination))
                        {
                            case 0:
                                lblButtonDestination_E.Text = AppResources.txtWholeNetwork;
                                break;
                            case 1:
                                lblButtonDestination_E.Text = AppResources.txtWholeNetwork;
                                break;
                            case 2:
                                lblButtonDestination_E.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[4].strButtonAddressLongPush[1]);
                                break;
                        }
                    }

                    imgEditButton_E.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_E.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_E.Text = AppResources.txtNotAvaiable;
                    imgEditButton_E.IsVisible = false;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function tries to get the MultiClick commands and show the popup 
        /// </summary>
        private async Task TryToReadSwitchCommands()
        {
            // Reads the multi-click commands of ButtonIdSelected from the first driver, with up to
            // six attempts and a 600 ms wait after each failure. If the third call succeeds, the
            // loop ends after two waits, about 1.2 s. If all six fail, the loop stops with
            // bRetryCommunication still true after about 3.6 s, and no popup appears.
            int COMMUNICATION_ATTEMPTS_MAX = 6;

            try
            {
                await OpenLoadingPopup(AppResources.txtLoading);

                //get the value of the selected button
                int RetryCommunicationCount = 0;
                bool bRetryCommunication = false;
                do
                {
                    // Reset on each pass, so only the latest attempt decides whether the loop
                    // repeats.
                    bRetryCommunication = false;

                    //try to do a get and if cannot read, retry
                    if (bRetryCommunication == false)
                    {
                        // The address is that of the first entry in LampMaster.ListLampDrivers. An
                        // empty list throws into the catch, which still closes the overlay.
                        if ((await App.Bluetooth.GetDeviceReadSwitchCommands(LampMaster.ListLampDrivers[0].BllAddress, ButtonIdSelected)) == false)
                        {
                            bRetryCommunication = true;
                            RetryCommunicationCount++;
                            await Task.Delay(600);
                        }
                    }

                }
                while ((RetryCommunicationCount != COMMUNICATION_ATTEMPTS_MAX) && (bRetryCommunication != false));

                // The overlay closes whether or not the read succeeded, and before any result
                // popup is pushed.
                await CloseLoadingPopup();
                if (bRetryCommunication == false)
                {
                    //show the popup
                    SwitchTablePopup MultiClickView = new SwitchTablePopup(AppResources.txtButton.ToUpper() + " " + ButtonSelected + ": " + AppResources.txtMultiClickDetails, ButtonIdSelected);
                    // The title joins the upper-cased button word, a space, the ButtonSelected
                    // text, ': ' and the multi-click details text. The popup itself receives
                    // ButtonIdSelected.
                    await Navigation.PushPopupAsync(MultiClickView, true);
                }
            }
            catch (Exception) { await CloseLoadingPopup(); }
        }
        /// <summary>
        /// This functions cerate a pup-up menu with options (main option)
        /// </summary>
        /// <param name="strButton"></param>
        private async void SwitchMenuOptions(string strButton)
        {
            // Offers exactly two entries, the function and destination titles, which
            // OptionMenuSelection matches to open the next menu. The header is the upper-cased
            // edit text with strButton appended directly, so any spacing must come from the
            // resource or the argument.
            OptionsMenuPopup Popup = null;
            List<string> ButtomMenuOptions = new List<string>();

            try
            {
                //get the options
                ButtomMenuOptions.Add(AppResources.txtTitleFunction);
                ButtomMenuOptions.Add(AppResources.txtTitleDestination);

                //create the template
                Popup = new OptionsMenuPopup(ButtomMenuOptions, AppResources.txtEditButton.ToUpper() + strButton, AppResources.txtClose.ToUpper());

                //launch the popup
                await Navigation.PushPopupAsync(Popup, true);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function handles the option chosen in the pop-up menus
        /// </summary>
        /// <param name="MenuMode"></param>
        private async void OptionMenuSelection(string MenuMode)
        {
            // MenuMode is compared in order with the resource strings that this class's menus
            // offer, and the first equal text wins, so those texts must stay distinct. Function
            // choices map to the codes FillTableButton decodes (toggle 1, dimm 4, multi-click 2,
            // disabled 0). Whole network passes null. Anything unmatched falls through to the
            // group branch.
            try
            {
                if (MenuMode == AppResources.txtMenuRenameDevice)
                {
                    InputPopup RenamePopup = new InputPopup(AppResources.txtMenuRenameDevice, LampMaster.LampName, false);
                    await Navigation.PushPopupAsync(RenamePopup, true);
                }
                else if (MenuMode == AppResources.txtTitleFunction)
                {
                    // ButtonSelected, a display text, is passed on only for the next menu's
                    // header. The later write calls use ButtonIdSelected.
                    SwitchFunctionOptions(ButtonSelected);
                }
                else if (MenuMode == AppResources.txtTitleDestination)
                {
                    SwitchDestinationOptions(ButtonSelected);
                }
                else if (MenuMode == AppResources.txtSwitchOnOffToggleMode)
                {
                    await TryToSetFunction(1);
                }
                else if (MenuMode == AppResources.txtSwitchOnOffDimmMode)
                {
                    await TryToSetFunction(4);
                }
                else if (MenuMode == AppResources.txtSwitchMultiClickMode)
                {
                    await TryToSetFunction(2);
                }
                else if (MenuMode == AppResources.txtSwitchDisabledMode)
                {
                    await TryToSetFunction(0);
                }
                else if (MenuMode == AppResources.txtWholeNetwork)
                {
                    // Null selects the whole-network path in TryToSetDestination.
                    await TryToSetDestination(null);
                }
                else
                {
                    //the option is a group
                    MenuMode = MenuMode.Replace(AppResources.txtGroup + ": ", "");
                    // Strips the prefix that SwitchDestinationOptions adds, then resolves the bare
                    // name to an id and the id to a Group. A group named Kitchen, listed as the
                    // group word plus ': Kitchen', becomes 'Kitchen' before the lookup.
                    await TryToSetDestination(App.CurrentConfiguration.GetGroup(App.CurrentConfiguration.GetGroupId(MenuMode)));
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This functions cerate a pup-up menu with options (chiose the function from the response)
        /// </summary>
        /// <param name="strButton"></param>
        private async void SwitchFunctionOptions(string strButton)
        {
            // Lists the four function modes. OptionMenuSelection turns these same texts into
            // function codes, so any text change here must match there.
            OptionsMenuPopup Popup = null;
            List<string> ButtomMenuOptions = new List<string>();

            try
            {
                //get the options
                ButtomMenuOptions.Add(AppResources.txtSwitchOnOffToggleMode);
                ButtomMenuOptions.Add(AppResources.txtSwitchOnOffDimmMode);
                ButtomMenuOptions.Add(AppResources.txtSwitchMultiClickMode);
                ButtomMenuOptions.Add(AppResources.txtSwitchDisabledMode);

                //create the template
                Popup = new OptionsMenuPopup(ButtomMenuOptions, AppResources.txtEditFunctionButton.ToUpper() + strButton, AppResources.txtClose.ToUpper());

                //launch the popup
                await Navigation.PushPopupAsync(Popup, true);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This functions cerate a pup-up menu with options (chiose the destination from the response)
        /// </summary>
        /// <param name="strButton"></param>
        private async void SwitchDestinationOptions(string strButton)
        {
            // Lists the whole network first, then one entry per group from GetAllExistedGroup,
            // each prefixed by the group word and ': ' so OptionMenuSelection can strip it back to
            // the bare name. With no groups, only the whole-network entry is offered.
            OptionsMenuPopup Popup = null;
            List<string> ButtomMenuOptions = new List<string>();

            try
            {
                //get the options
                ButtomMenuOptions.Add(AppResources.txtWholeNetwork);
                foreach(Group group in App.CurrentConfiguration.GetAllExistedGroup()) { ButtomMenuOptions.Add(AppResources.txtGroup + ": " + group.Name); }             

                //create the template
                Popup = new OptionsMenuPopup(ButtomMenuOptions, AppResources.txtEditDestinationButton.ToUpper() + strButton, AppResources.txtClose.ToUpper());

                //launch the popup
                await Navigation.PushPopupAsync(Popup, true);
            }
            catch (Exception) { }
        }
        /// <summary>
        /// This function tries to set the function to the selected button
        /// </summary>
        /// <param name="Function"></param>
        private async Task TryToSetFunction(int Function)
        {
            // Writes the chosen code to ButtonIdSelected on the first driver in a single attempt
            // with no retry. The table is redrawn from App.BllSwitch only when the write reports
            // success, and the overlay closes either way.
            try
            {
                await OpenLoadingPopup(AppResources.txtConfiguringDevice);

                if (await App.Bluetooth.SetSwitchFunction(LampMaster.ListLampDrivers[0].BllAddress, Function, ButtonIdSelected))
                {
                    FillSwitchTable();
                }

                await CloseLoadingPopup();
            }
            catch (Exception) { await CloseLoadingPopup(); }
        }
        /// <summary>
        /// This function tries to set the destination to the selected button
        /// </summary>
        /// <param name="DestinationGroup"></param>
        private async Task TryToSetDestination(Group DestinationGroup = null)
        {
            // A null group means the whole network: the device is sent FFFF as the address, and
            // the button's stored group id becomes "0". Otherwise the group's Address is sent and
            // its Id stored. Only ButtonIdSelected values 0 to 3 have a stored slot, so any other
            // value updates none of the four.
            try
            {
                await OpenLoadingPopup(AppResources.txtConfiguringDevice);
                bool Result;

                if (DestinationGroup != null)
                {
                    Result = await App.Bluetooth.SetSwitchDestination(LampMaster.ListLampDrivers[0].BllAddress, DestinationGroup.Address, ButtonIdSelected);
             
                    // The slot is set regardless of Result, and the combined command below reads
                    // these four fields.
                    switch (ButtonIdSelected)
                    {
                        case 0:
                            LampMaster.ListLampDrivers[0].BllFirstGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 1:
                            LampMaster.ListLampDrivers[0].BllSecondGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 2:
                            LampMaster.ListLampDrivers[0].BllThirdGroupId = DestinationGroup.Id.ToString();
                            break;
                        case 3:
                            LampMaster.ListLampDrivers[0].BllFourthGroupId = DestinationGroup.Id.ToString();
                            break;
                    }
                }
                else
                {
                    // FFFF is the literal sent for the whole-network choice in place of a group
                    // Address.
                    Result = await App.Bluetooth.SetSwitchDestination(LampMaster.ListLampDrivers[0].BllAddress, "FFFF", ButtonIdSelected);

                    switch (ButtonIdSelected)
                    {
                        case 0:
                            LampMaster.ListLampDrivers[0].BllFirstGroupId = "0";
                            break;
                        case 1:
                            LampMaster.ListLampDrivers[0].BllSecondGroupId = "0";
                            break;
                        case 2:
                            LampMaster.ListLampDrivers[0].BllThirdGroupId = "0";
                            break;
                        case 3:
                            LampMaster.ListLampDrivers[0].BllFourthGroupId = "0";
                            break;
                    }
                }

                // A fixed 400 ms pause separates the destination write from the combined group-id
                // command.
                await Task.Delay(400);
                // The four stored group ids are joined with no separator between them, so the
                // device sees one run of characters. This line must stay after the switch above so
                // the id just assigned is part of it. The command is sent even when the destination
                // write failed.
                await App.Bluetooth.SendCommand("SMS LN" + LampMaster.ListLampDrivers[0].BllAddress + "WS105" + LampMaster.ListLampDrivers[0].BllFirstGroupId + LampMaster.ListLampDrivers[0].BllSecondGroupId +  LampMaster.ListLampDrivers[0].BllThirdGroupId + LampMaster.ListLampDrivers[0].BllFourthGroupId + " ", true);


                // The table is redrawn only on success, but the configuration below is rebuilt,
                // saved and pushed on either outcome.
                if (Result)
                {
                    FillSwitchTable();
                }

                // UpdateConfigurationString must run before the save, because the save writes the
                // ConfigurationString it rebuilds, keyed by this network's IDNetwork.
                App.CurrentConfiguration.UpdateConfigurationString();
                await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);

                // Set New Configuration to Cloud
                if (App.CurrentUser.CloudEnabled) { App.CurrentConfiguration.CheckForCloudRefresh(); }

                // SaveListNetworks and CheckIfRefreshcloud run whether or not cloud is enabled for
                // the current user. Only CheckForCloudRefresh depends on that flag.
                App.Settings.SaveListNetworks();

                App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);

                await CloseLoadingPopup();
            }
            catch (Exception) { await CloseLoadingPopup(); }
        }

        #endregion

    }
}
