/*
 * Populates and resets the switch-button table on the device control page from the button settings
 * in App.BllSwitch. It also reads or writes a button's commands over Bluetooth, using a loop that
 * retries a fixed number of times. The same partial class holds the SkiaSharp canvas handling:
 * touches are scaled to pixel coordinates and passed to the controls in lstCustomControls, and the
 * paint handler redraws every control. Helper lookups turn a catalog name into an icon file and a
 * scene name into a numeric scene id. Bluetooth failures go through AlertErrorBLE, which replaces
 * the canvas with an error message; most other methods swallow exceptions and leave the page as it
 * was when the exception hit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.Contracts;
using TouchTracking;

using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;


namespace Draderex
{
    public partial class DeviceControl : ContentPage
    {
        /// <summary>
        /// Fills up to four table rows, one per entry of App.BllSwitch.Button, with localized text
        /// for the button's function and destination. Rows A to C are always filled; row D only
        /// when IsEnOceanConfAssociated is set. A button whose function or destination string is
        /// empty shows the not-available text in both labels and hides its edit icon. The strings
        /// are parsed with Convert.ToInt16, so a non-numeric value throws; the empty catch then
        /// ends the method and every later row keeps its previous text.
        /// </summary>
        private void FillSwitchTable()
        {
            try
            {               
                //FIRST BUTTON
                if ((App.BllSwitch.Button[0].strButtonFunction != "") && (App.BllSwitch.Button[0].strButtonDestination != ""))
                {
                    // Function codes are compared with the ButtonFunction values. A code that
                    // matches none of the four cases leaves this row's function and command labels
                    // unchanged. Only MultiClick puts the details text into the command label.
                    switch (Convert.ToInt16(App.BllSwitch.Button[0].strButtonFunction))
                    {
                        case (int)ButtonFunction.Disabled:
                            lblButtonFunction_A.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_A.Text = "";
                            lblButtonCommand_A.Text = "";
                            break;
                        case (int)ButtonFunction.OnOffToggle:
                            lblButtonFunction_A.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_A.Text = "";
                            break;
                        case (int)ButtonFunction.MultiClick:
                            lblButtonFunction_A.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_A.Text = AppResources.txtDetails;
                            break;
                        case (int)ButtonFunction.OnOffDimm:
                            lblButtonFunction_A.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_A.Text = "";
                            break;
                    }
                    // The destination is decoded only when the function label just set is not the
                    // disabled text, so a disabled row keeps the destination label blanked above.
                    if (lblButtonFunction_A.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[0].strButtonDestination))
                        {
                            case (int)ButtonDestination.WholeNetwork:
                                lblButtonDestination_A.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.WholeDevice:
                                lblButtonDestination_A.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.Group:
                                // For a group destination the label shows the configured group
                                // name, looked up from the entry at index 1 of
                                // strButtonAddressLongPush.
                                lblButtonDestination_A.Text = App.CurrentConfiguration.GetGroupName(App.BllSwitch.Button[0].strButtonAddressLongPush[1]);
                                break;
                        }
                    }
                    // The edit icon is shown for every button whose strings are present, including
                    // disabled ones.
                    imgEditButton_A.IsVisible = true;
                }
                else
                {
                    lblButtonFunction_A.Text = AppResources.txtNotAvaiable;
                    lblButtonDestination_A.Text = AppResources.txtNotAvaiable;
                    imgEditButton_A.IsVisible = false;
                }

                //SECOND BUTTON
                if ((App.BllSwitch.Button[1].strButtonFunction != "") && (App.BllSwitch.Button[1].strButtonDestination != ""))
                {
                    // Same mapping as the first row, applied to Button[1] and the _B controls.
                    switch (Convert.ToInt16(App.BllSwitch.Button[1].strButtonFunction))
                    {
                        case (int)ButtonFunction.Disabled:
                            lblButtonFunction_B.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_B.Text = "";
                            lblButtonCommand_B.Text = "";
                            break;
                        case (int)ButtonFunction.OnOffToggle:
                            lblButtonFunction_B.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_B.Text = "";
                            break;
                        case (int)ButtonFunction.MultiClick:
                            lblButtonFunction_B.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_B.Text = AppResources.txtDetails;
                            break;
                        case (int)ButtonFunction.OnOffDimm:
                            lblButtonFunction_B.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_B.Text = "";
                            break;
                    }
                    if (lblButtonFunction_B.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[1].strButtonDestination))
                        {
                            case (int)ButtonDestination.WholeNetwork:
                                lblButtonDestination_B.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.WholeDevice:
                                lblButtonDestination_B.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.Group:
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

                //THIRD BUTTON
                if ((App.BllSwitch.Button[2].strButtonFunction != "") && (App.BllSwitch.Button[2].strButtonDestination != ""))
                {
                    // Same mapping again, for Button[2] and the _C controls.
                    switch (Convert.ToInt16(App.BllSwitch.Button[2].strButtonFunction))
                    {
                        case (int)ButtonFunction.Disabled:
                            lblButtonFunction_C.Text = AppResources.txtSwitchDisabledMode;
                            lblButtonDestination_C.Text = "";
                            lblButtonCommand_C.Text = "";
                            break;
                        case (int)ButtonFunction.OnOffToggle:
                            lblButtonFunction_C.Text = AppResources.txtSwitchOnOffToggleMode;
                            lblButtonCommand_C.Text = "";
                            break;
                        case (int)ButtonFunction.MultiClick:
                            lblButtonFunction_C.Text = AppResources.txtSwitchMultiClickMode;
                            lblButtonCommand_C.Text = AppResources.txtDetails;
                            break;
                        case (int)ButtonFunction.OnOffDimm:
                            lblButtonFunction_C.Text = AppResources.txtSwitchOnOffDimmMode;
                            lblButtonCommand_C.Text = "";
                            break;
                    }
                    if (lblButtonFunction_C.Text != AppResources.txtSwitchDisabledMode)
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[2].strButtonDestination))
                        {
                            case (int)ButtonDestination.WholeNetwork:
                                lblButtonDestination_C.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.WholeDevice:
                                lblButtonDestination_C.Text = AppResources.txtWholeNetwork;
                                break;

                            case (int)ButtonDestination.Group:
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

                // Button[3] is read only when IsEnOceanConfAssociated is set; ResetSwitchTable
                // checks the same flag before touching row D.
                if (IsEnOceanConfAssociated)
                {
                    //FOURTH BUTTON
                    if ((App.BllSwitch.Button[3].strButtonFunction != "") && (App.BllSwitch.Button[3].strButtonDestination != ""))
                    {
                        switch (Convert.ToInt16(App.BllSwitch.Button[3].strButtonFunction))
                        {
                            case (int)ButtonFunction.Disabled:
                                lblButtonFunction_D.Text = AppResources.txtSwitchDisabledMode;
                                lblButtonDestination_D.Text = "";
                                lblButtonCommand_D.Text = "";
                                break;
                            case (int)ButtonFunction.OnOffToggle:
                                lblButtonFunction_D.Text = AppResources.txtSwitchOnOffToggleMode;
                                lblButtonCommand_D.Text = "";
                                break;
                            case (int)ButtonFunction.MultiClick:
                                lblButtonFunction_D.Text = AppResources.txtSwitchMultiClickMode;
                                lblButtonCommand_D.Text = AppResources.txtDetails;
                                break;
                            case (int)ButtonFunction.OnOffDimm:
                                lblButtonFunction_D.Text = AppResources.txtSwitchOnOffDimmMode;
                                lblButtonCommand_D.Text = "";
                                break;
                        }
                        if (lblButtonFunction_D.Text != AppResources.txtSwitchDisabledMode)
                        {
                            switch (Convert.ToInt16(App.BllSwitch.Button[3].strButtonDestination))
                            {
                                case (int)ButtonDestination.WholeNetwork:
                                    lblButtonDestination_D.Text = AppResources.txtWholeNetwork;
                                    break;

                                case (int)ButtonDestination.WholeDevice:
                                    lblButtonDestination_D.Text = AppResources.txtWholeNetwork;
                                    break;

                                case (int)ButtonDestination.Group:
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
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Blanks the function, destination and command labels of rows A to C and hides their edit
        /// icons. Row D is cleared only under the same IsEnOceanConfAssociated check that
        /// FillSwitchTable uses.
        /// </summary>
        private void ResetSwitchTable()
        {
            try
            {
                //BUTTON 0
                lblButtonFunction_A.Text = "";
                lblButtonDestination_A.Text = "";
                lblButtonCommand_A.Text = "";
                imgEditButton_A.IsVisible = false;

                //BUTTON 1
                lblButtonFunction_B.Text = "";
                lblButtonDestination_B.Text = "";
                lblButtonCommand_B.Text = "";
                imgEditButton_B.IsVisible = false;

                //BUTTON 2
                lblButtonFunction_C.Text = "";
                lblButtonDestination_C.Text = "";
                lblButtonCommand_C.Text = "";
                imgEditButton_C.IsVisible = false;

                if (IsEnOceanConfAssociated)
                {
                    //BUTTON 3
                    lblButtonFunction_D.Text = "";
                    lblButtonDestination_D.Text = "";
                    lblButtonCommand_D.Text = "";
                    imgEditButton_D.IsVisible = false;
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Reads the commands stored on the device for ButtonIdSelected, addressed through the
        /// first lamp driver of SelectedDevice, and on success opens a SwitchTablePopup that lists
        /// them. A loading popup covers the exchange. It is created only when WaitingPage is null,
        /// so an open one is reused, and it is removed and cleared on both the normal and the
        /// exception path.
        /// </summary>
        private async Task TryToReadSwitchCommands()
        {
            // Upper bound on read attempts. With a 600 ms wait after each failure, six failures
            // add about 3.6 s of waiting on top of the calls themselves.
            int COMMUNICATION_ATTEMPTS_MAX = 6;


            try
            {
                //counts the communication attempts done so far
                int RetryCommunicationCount = 0;

                //we need a variable to know whether we have to retry communication
                bool bRetryCommunication;

                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtLoading);
                    await Navigation.PushPopupAsync(WaitingPage, true);
                }

                // Each pass makes one read. A failure raises the count, waits 600 ms and loops
                // again. The loop ends on the first success or when the count reaches six. For
                // example, fail, fail, succeed leaves the count at 2 and the retry flag false.
                do
                {
                    bRetryCommunication = false;

                    if (!bRetryCommunication)
                    {
                        // SelectedDevice must have at least one lamp driver; an empty
                        // ListLampDrivers throws here and lands in the catch.
                        if (!await App.Bluetooth.GetDeviceReadSwitchCommands(SelectedDevice.ListLampDrivers[0].BllAddress, ButtonIdSelected))
                        {
                            //if communication failed, we need to retry communication
                            bRetryCommunication = true;
                            RetryCommunicationCount++;
                            await Task.Delay(600);
                        }
                    }
                }
                while ((RetryCommunicationCount != COMMUNICATION_ATTEMPTS_MAX) && (bRetryCommunication != false));

                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage, true);
                    WaitingPage = null;
                }

                // After six failures the flag is still true, so no popup opens and, unlike the
                // exception path, no error message is shown.
                if (!bRetryCommunication)
                {
                    // The title joins the uppercased button word, ButtonSelected, a colon and the
                    // multi-click details text; ButtonIdSelected tells the popup which button's
                    // commands to show.
                    SwitchTablePopup SwitchTablePopup = new SwitchTablePopup(AppResources.txtButton.ToUpper() + " " + ButtonSelected + ": " + AppResources.txtMultiClickDetails, ButtonIdSelected);
                    await Navigation.PushPopupAsync(SwitchTablePopup, true);
                }

            }
            catch (Exception ex)
            {
                // Closes the waiting popup before AlertErrorBLE switches the page to its error
                // view.
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage, true);
                    WaitingPage = null;
                }
                AlertErrorBLE();
            }
        }

        /// <summary>
        /// Same retry rule as TryToReadSwitchCommands: up to six sends, 600 ms after each failure.
        /// Returns true once the device has stored the command, false when every attempt failed
        /// or the Bluetooth call threw.
        /// </summary>
        private async Task<bool> TryToSetSwitchCommand(string Address, int IdButton, int IdCommand, string Command_1, string Command_2)
        {
            int COMMUNICATION_ATTEMPTS_MAX = 6;

            try
            {
                //counts the communication attempts done so far
                int RetryCommunicationCount = 0;

                //we need a variable to know whether we have to retry communication
                bool bRetryCommunication;

                // Unlike TryToReadSwitchCommands, no loading popup is shown here; the caller sees
                // only the returned bool.
                do
                {
                    bRetryCommunication = false;

                    if (!bRetryCommunication)
                    {
                        if (!await App.Bluetooth.SetSwitchCommand(Address, IdButton, IdCommand, Command_1, Command_2))
                        {
                            //if communication failed, we need to retry communication
                            bRetryCommunication = true;
                            RetryCommunicationCount++;
                            await Task.Delay(600);
                        }
                    }
                }
                while ((RetryCommunicationCount != COMMUNICATION_ATTEMPTS_MAX) && (bRetryCommunication != false));

                // The flag is false only when the last attempt succeeded, so its negation is the
                // result; for example, success on the third try returns true.
                return !bRetryCommunication;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Acts only when App.Bluetooth reports a connected device. It then disconnects each entry
        /// of the adapter's connected-device list by index. Each successful disconnect is followed
        /// by a 250 ms pause. Each failure shows the BLE error, and the loop goes on to the next
        /// index.
        /// </summary>
        private async Task TryToDisconnect()
        {
            try
            {
                if (App.Bluetooth.ConnectedDevice != null)
                {
                    for (var i = 0; i < App.Bluetooth.Adapter.ConnectedDevices.Count; i++)
                    {
                        if (await App.Bluetooth.DisconnectToKnownDeviceAsync(App.Bluetooth.Adapter.ConnectedDevices[i]))
                            await Task.Delay(250);
                        else
                            AlertErrorBLE();
                    }
                }
            }
            catch (Exception ex)
            {
                AlertErrorBLE();
            }
        }

        //******************** Canvas Management   
        private void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            try
            {
                // Touch locations arrive in view units and are scaled to canvas pixels before they
                // reach the controls.
                SKPoint pt = ConvertToPixel(args.Location);

                if (lstCustomControls.Count > 0)
                {
                    if (curcntrlindex <= lstCustomControls.Count)
                    {
                        // pt is passed by ref, so control 1 receives the point as control 0 left
                        // it. Control 1 is called only when currentdriver2 is above -1.
                        lstCustomControls[0].ManageTouchEvents(args, ref pt);
                        if (currentdriver2 > -1)
                        {
                            lstCustomControls[1].ManageTouchEvents(args, ref pt);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Stores the surface canvas in CurrentCanvas, clears it and redraws every control, so each
        /// paint starts from an empty surface.
        /// </summary>
        private void OnCanvasViewPaintSurface(object sender, SKPaintSurfaceEventArgs args)
        {
            try
            {
                CurrentCanvas = args.Surface.Canvas;
                CurrentCanvas.Clear();
                SKImageInfo info = args.Info;
                SKSurface surface = args.Surface;
                DrawControls(CurrentCanvas);
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Controls are drawn in list order, so a later control paints over an earlier one where
        /// they overlap. Items that do not implement ICUstomControl are skipped.
        /// </summary>
        private void DrawControls(SKCanvas canvas)
        {
            try
            {
                if (lstCustomControls != null && lstCustomControls.Count() > 0)
                {
                    foreach (object c in lstCustomControls)
                    {
                        if (c is ICUstomControl)
                        {
                            ((ICUstomControl)c).Draw(canvas);
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Scales each axis from the view's device-independent size to the canvas pixel size. For
        /// example, a view 360 units wide on a 1080-pixel canvas maps X = 100 to 300.
        /// </summary>
        private SKPoint ConvertToPixel(Point pt)
        {
            return new SKPoint((float)(canvasView.CanvasSize.Width * pt.X / canvasView.Width),
                               (float)(canvasView.CanvasSize.Height * pt.Y / canvasView.Height));
        }
        //********************* Canvas Management

        private void SendCommand(ICUstomControl cntrl)
        {
            // With no connected device the page is reinitialized through InitApplication and the
            // command is dropped. Otherwise only controls whose driver type is Switch are passed
            // on to SendSwitchCommand.
            try
            {
                //******************** Reinitializes the application if the device is disconnected
                if (App.Bluetooth.ConnectedDevice == null)
                {
                    InitApplication();


                }

                //******************** Treats the command
                else if (App.Bluetooth != null && App.Bluetooth.ConnectedDevice != null)
                {
                    if (cntrl.CurrentDriver.ControlType == ControlDriver.Switch)
                    {
                        SwitchControl SwitchCntrl = (SwitchControl)cntrl;
                        SendSwitchCommand(cntrl as SwitchControl);
                    }
                }
                //******************** Treats the command
            }
            catch (Exception ex)
            {

            }
        }

        private async void SendSwitchCommand(SwitchControl cntrl)
        {
        }

        /// <summary>
        /// Returns the icon of the first catalog entry whose SuffixSName equals the start of SName,
        /// or the default icon when no entry matches.
        /// </summary>
        private string GetIconFromCatalog(string SName)
        {
            try
            {
                for (int i = 0; i < App.BrandDevices.ListDevices.Count; i++)
                {
                    // Each entry takes a prefix of SName as long as its own suffix; for example,
                    // suffix "AB" matches "AB123". A null SName, or one shorter than a suffix,
                    // makes Substring throw, which ends the search and returns the default icon.
                    if (App.BrandDevices.ListDevices[i].SuffixSName == SName.Substring(0, App.BrandDevices.ListDevices[i].SuffixSName.Length))
                    {
                        return App.BrandDevices.ListDevices[i].Icon;
                    }
                }
            }
            catch (Exception)
            {

            }
            return "suspension.png";
        }

        /// <summary>
        /// Maps a displayed scene name back to its id from 1 to 10, or 0 when nothing matches. For
        /// each id it builds the name the list would show. That name is a localized default
        /// (txtScene_1 to txtScene_3, or the static-scene text plus the number for 4 to 10). It is
        /// replaced by the name stored on the devices only when every lamp in the network holds
        /// that id in its first driver under one shared name.
        /// </summary>
        private int GetSceneIdFromName(string SceneSelected)
        {
            try
            {
                const int nbrScenes = 10;

                for (int SceneId = 1; SceneId <= nbrScenes; SceneId++)
                {


                    string currentSceneName = "";
                    switch (SceneId)
                    {
                        case 1: currentSceneName = AppResources.txtScene_1; break;
                        case 2: currentSceneName = AppResources.txtScene_2; break;
                        case 3: currentSceneName = AppResources.txtScene_3; break;
                        default: currentSceneName = AppResources.txtStaticScene + " " + SceneId.ToString(); break;
                    }

                    int i;
                    string currentSceneNameInDevice = "";
                    bool everyDeviceSceneNameSame = true;

                    bool deviceVisited = false;
                    // A lamp that lacks the scene, or names it differently from the first lamp,
                    // ends this loop and keeps the default. For example, if lamps A and B both
                    // hold scene 2 as "Evening", then "Evening" resolves to 2. If B has no scene
                    // 2, only the default txtScene_2 text resolves to 2.
                    foreach (LampDetails Device in App.CurrentConfiguration.GetLampsInNetwork())
                    {
                        deviceVisited = false;

                        //Traverse all scenes in this device, 
                        //and search for the scene with the ID we need.
                        for (i = 0; i < Device.ListLampDrivers[0].ListDriverScenes.Count; i++)
                        {
                            //FIRST DRIVER. COULD BE THAT THERE ARE NO SCENES IN SECOND DRIVER AND FIRST SCENE WOULD BE IN WRONG DRIVER
                            if (Device.ListLampDrivers[0].ListDriverScenes[i].BllIdScene == SceneId)
                            {
                                deviceVisited = true;

                                if (currentSceneNameInDevice == "")
                                {
                                    //create our reference value, if we don't have it yet
                                    currentSceneNameInDevice = Device.ListLampDrivers[0].ListDriverScenes[i].BllNameScene;
                                }
                                break;
                            }
                        }

                        // After the break, i still points at the matching scene, which is why the
                        // name is read through i here. For the first lamp the reference is
                        // compared with itself.
                        if (deviceVisited)
                        {
                            //check this device is using the same name as the reference
                            if (currentSceneNameInDevice != Device.ListLampDrivers[0].ListDriverScenes[i].BllNameScene)
                            {
                                everyDeviceSceneNameSame = false;
                                break;
                            }
                        }
                        else
                        {
                            everyDeviceSceneNameSame = false;
                            break;
                        }
                    }

                    if (everyDeviceSceneNameSame)
                    {
                        // With no lamps at all the flag stays true but the reference is empty, so
                        // the default name is kept.
                        if (currentSceneNameInDevice != "")
                            currentSceneName = currentSceneNameInDevice;
                    }

                    if (currentSceneName == SceneSelected)
                    {
                        return SceneId;
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return 0;
        }

        /// <summary>
        /// Searches lamps in network order, through each lamp's first driver, for the first dynamic
        /// scene named SceneSelected. It returns that scene's id plus 10, so dynamic ids follow the
        /// 1 to 10 range of GetSceneIdFromName; dynamic id 1 becomes 11. It returns 0 when no scene
        /// matches.
        /// </summary>
        private int GetDynamicSceneIdFromName(string SceneSelected)
        {
            try
            {
                foreach (LampDetails Device in App.CurrentConfiguration.GetLampsInNetwork())
                {
                    for (int i = 0; i < Device.ListLampDrivers[0].ListDriverDynamicScenes.Count; i++)
                    {
                        if (Device.ListLampDrivers[0].ListDriverDynamicScenes[i].BllNameScene == SceneSelected)
                        {
                            return Device.ListLampDrivers[0].ListDriverDynamicScenes[i].BllIdScene + 10;
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }
            return 0;
        }

        /// <summary>
        /// Switches the page to its error view. With IsErrorEmptyGroup it shows txtError_016, hides
        /// refresh and shows the EnOcean list when one is associated. Otherwise it shows
        /// txtError_003, shows refresh and hides the EnOcean list. Both paths show the message and
        /// the back button, stop the wait indicator and hide the canvas.
        /// </summary>
        public void AlertErrorBLE(bool IsErrorEmptyGroup = false)
        {
            try
            {
                if (IsErrorEmptyGroup)
                {
                    lblMsgError.Text = AppResources.txtError_016;
                    btnRefresh.IsVisible = false;

                    if (IsEnOceanConfAssociated)
                    {
                        Grid_EnOceanList.IsVisible = true;
                    }
                }
                else
                {
                    lblMsgError.Text = AppResources.txtError_003;
                    btnRefresh.IsVisible = true;

                    if (IsEnOceanConfAssociated)
                    {
                        Grid_EnOceanList.IsVisible = false;
                    }
                }

                lblMsgError.IsVisible = true;
                WaitIndicator.IsRunning = false;
                canvasView.IsVisible = false;
                btnBack.IsVisible = true;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each of the three EnOcean slots starts as its number plus the no-EnOcean text, so
        /// unmatched slots keep that text.
        /// </summary>
        public void FillEnOceanList()
        {
            try
            {
                lblTitleEnOcean.IsVisible = true;
                lblEnOcean1.Text = "1 - " + AppResources.txtNoEnOcean;
                lblEnOcean2.Text = "2 - " + AppResources.txtNoEnOcean;
                lblEnOcean3.Text = "3 - " + AppResources.txtNoEnOcean;

                foreach (LampDetails Lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // The selected device is found by LampName, and only drivers that share the
                    // first driver's BllSName are read. IDEnOcean values 1 to 3 fill the matching
                    // slot; other ids are ignored, and a later entry with the same id overwrites
                    // an earlier one.
                    if ((Lamp.LampName == SelectedDevice.LampName))
                    {
                        foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                        {
                            if ((Driver.BllSName == Lamp.ListLampDrivers[0].BllSName) && (Driver.EnOceansConfiguration.EnOceanList.Count > 0))
                            {
                                foreach (EnOcean EnOcean in Driver.EnOceansConfiguration.EnOceanList)
                                {
                                    if (EnOcean.IDEnOcean == 1)
                                    {
                                        lblEnOcean1.Text = "1 - " + EnOcean.EnOceanName;
                                    }
                                    else if (EnOcean.IDEnOcean == 2)
                                    {
                                        lblEnOcean2.Text = "2 - " + EnOcean.EnOceanName;
                                    }
                                    else if (EnOcean.IDEnOcean == 3)
                                    {
                                        lblEnOcean3.Text = "3 - " + EnOcean.EnOceanName;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {

            }

        }
    }
}
