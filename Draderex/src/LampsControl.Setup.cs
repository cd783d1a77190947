/*
 * Handles setup for the lamp control page. It checks new lamp and scene names, extracts the scene
 * and lamp names from stored scene strings, finds the DALI interface lamp of the network or of a
 * group, connects to the selected lamp over Bluetooth, and builds the circular on-screen controls
 * for its drivers. InitApplication drives startup: it connects through TryToConnect, then
 * Initgraphics lays out rows and circle geometry for portrait or landscape, and
 * InitDisplayedControl creates one control per shown driver in lstCustomControls. User changes
 * reach the device through a timer. StartTimer subscribes tick_MasterTimerRefresh, which on the
 * main thread moves changed controls into lstControlsPendingData and sends them one per tick,
 * until canstoptimer reports nothing queued and every control released. currentdriver and
 * currentdriver2 pick which drivers are on screen, and ManageSwitchButton shows the icon of the
 * driver the switch button leads to.
 */
using Plugin.BLE;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

using SkiaSharp;
using SkiaSharp.Views.Forms;

using Plugin.BLE.Abstractions.Contracts;

namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        /// <summary>
        /// Accepts a new lamp name only when it is non-empty and no lamp in the network list
        /// already has exactly that name. The comparison is case-sensitive, so "Lamp" and "lamp"
        /// can both exist. Any exception also yields false.
        /// </summary>
        bool CheckDeviceNameInserted(string NewName)
        {
            try
            {
                if (NewName == "")
                {
                    return false;
                }
                foreach (var el in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (el.LampName == NewName)
                    {
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts a scene name of 1 to 20 characters that no scene on the selected lamp's drivers
        /// already uses. A null name fails at the Length check and the catch returns false.
        /// </summary>
        bool CheckSceneNameInserted(string NewName)
        {
            try
            {
                if (NewName == "" || NewName.Length > 20)
                {
                    return false;
                }
                // Keeping the name of the scene being edited counts as valid, so saving a scene
                // under its own name is not reported as a duplicate.
                if (NewName != NameSceneToUpdate)
                {
                    // Searches every network lamp whose name equals the selected lamp's name, and
                    // compares each scene of each of its drivers by exact string match.
                    foreach (var el in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (el.LampName == SelectedLamp.LampName)
                        {
                            foreach (var drv in el.ListLampDrivers)
                            {
                                foreach (var sce2 in drv.ListDriverScenes)
                                {
                                    if (sce2.BllNameScene == NewName)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the part of a stored scene string before its last '[', with the character just
        /// before the bracket dropped. For "Relax [Lamp1]" the '[' is at index 6, so characters 0
        /// to 4 give "Relax". Empty input gives "".
        /// </summary>
        string GetSceneNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] ScenNamebytes = new byte[StoredSceneName.Length];
                if (StoredSceneName != "")
                {
                    int i = StoredSceneName.Length - 1;
                    // Scans backwards from the end for the last '[' (0x5B); the char-to-byte cast
                    // keeps only the low 8 bits. With no '[' at all, the index goes below zero,
                    // the indexer throws and the catch returns "".
                    for (; (byte)StoredSceneName[i] != 0x5B; i--)
                    {
                    }
                    int j = 0;
                    // Stopping below i - 1 skips the separator in front of the bracket. With '['
                    // at index 0 or 1 nothing is copied and j stays 0.
                    for (; j < (i - 1); j++)
                    {
                        ScenNamebytes[j] = (byte)StoredSceneName[j];
                    }
                    // Hands the buffer, together with the count j of copied bytes, to the
                    // Bluetooth helper for conversion.
                    return App.Bluetooth.BytesToString(ScenNamebytes, j);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// With a lamp id, returns the driver list of the network lamp with that id whose first
        /// driver has a non-empty BllMac. With a null id it uses CurrentGroup: it returns the
        /// drivers of the first group device whose first driver's short name is not "BLL DALI" in
        /// any letter case, and otherwise looks up the group's first device by id. Returns null
        /// when nothing matches, and also through the catch, for example when a lamp has no drivers
        /// and index 0 throws.
        /// </summary>
        List<LampDriverDetails> GetDriverBllDaliInterface(string IdLamp)
        {
            try
            {
                if (IdLamp != null)
                {
                    foreach (var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if (lamp.IdLamp == IdLamp)
                        {
                            // A lamp whose first driver has an empty BllMac is passed over, and
                            // the search continues with the next lamp of the same id.
                            if (lamp.ListLampDrivers[0].BllMac != "")
                            {
                                return lamp.ListLampDrivers;
                            }
                        }
                    }
                }
                else
                {
                    if (CurrentGroup != null)
                    {
                        foreach (var lamp in CurrentGroup.DevicesInGroup)
                        {
                            // Checks only the first driver of each device. ToUpper makes "Bll
                            // Dali" and "BLL DALI" compare equal.
                            if (lamp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
                            {
                                return lamp.ListLampDrivers;
                            }
                        }
                        if (CurrentGroup.DevicesInGroup.Count > 0)
                        {
                            // This recursive call takes the id branch, so the group device is
                            // resolved against the network list rather than returned directly.
                            return GetDriverBllDaliInterface(CurrentGroup.DevicesInGroup[0].IdLamp);
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as the id branch of GetDriverBllDaliInterface, but returns the BllAddress of
        /// the first driver. Returns "" when no lamp with that id has a first driver with a
        /// non-empty BllMac, or when an exception occurs.
        /// </summary>
        string GetAddressBllDaliInterface(string IdLamp)
        {
            try
            {
                foreach (var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (lamp.IdLamp == IdLamp)
                    {
                        if (lamp.ListLampDrivers[0].BllMac != "")
                        {
                            return lamp.ListLampDrivers[0].BllAddress;
                        }
                    }
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Finds the first device in the group whose first driver is named "BLL DALI". It returns
        /// the matching lamp from the network list, not the group's own copy, provided that entry's
        /// first driver has a non-empty BllMac. The parameter hides the page's CurrentGroup member
        /// inside this method. When nothing matches or an exception is thrown, it returns a new
        /// empty LampDetails rather than null, so callers always get an object.
        /// </summary>
        LampDetails GetBllDaliInterface(Group CurrentGroup)
        {
            try
            {
                foreach (var lamp in CurrentGroup.DevicesInGroup)
                {
                    if (lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        foreach (var lampfoud in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {
                            if ((lampfoud.IdLamp == lamp.IdLamp) && (lampfoud.ListLampDrivers[0].BllMac != ""))
                            {
                                return lampfoud;
                            }
                        }
                    }
                }
                return new LampDetails();
            }
            catch (Exception ex)
            {
                return new LampDetails();
            }
        }

        /// <summary>
        /// Returns the text between the last '[' and the ']' that follows it. For "Relax [Lamp1]"
        /// the backward scan meets ']' first, collects '1','p','m','a','L' until '[' stops it, and
        /// reversing gives "Lamp1". Empty input or an exception gives "".
        /// </summary>
        string GetLampNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] Intbytes = new byte[StoredSceneName.Length];
                byte[] ScenNamebytes = new byte[StoredSceneName.Length];
                int locnt = 0;
                bool braket = false;
                if (StoredSceneName != "")
                {
                    int len = StoredSceneName.Length - 1;
                    for (; len >= 0; len--)
                    {
                        // The '[' test comes first, so the opening bracket itself is never
                        // collected.
                        if ((byte)StoredSceneName[len] == 0x5B)
                        {
                            break;
                        }
                        // Collection starts only after a ']' has been seen, and is tested before
                        // the ']' check, so the closing bracket and anything after it are left
                        // out. Without any '[' the loop runs to index 0 and collects everything
                        // before the last ']'.
                        if (braket == true)
                        {
                            Intbytes[locnt++] = (byte)StoredSceneName[len];
                        }
                        // Another ']' met further back in the scan only keeps the flag set, so it
                        // is collected like any other character.
                        if ((byte)StoredSceneName[len] == 0x5D)
                        {
                            braket = true;
                        }

                    }
                    len = 0;
                    // Intbytes holds the name back to front; this loop copies it into
                    // ScenNamebytes in the original order.
                    for (int j = locnt - 1; j >= 0; j--)
                    {
                        ScenNamebytes[len] = Intbytes[j];
                        len++;
                    }
                    return App.Bluetooth.BytesToString(ScenNamebytes, locnt);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }
        #region TIMER TO MANAGE SENDING

        /// <summary>
        /// Timer callback registered by StartTimer, active only while this page's ClassId is among
        /// the timer subscribers. ManageCommandsBuffer is queued on the main thread because it
        /// works on the same control lists the UI updates. Once canstoptimer reports nothing queued
        /// and all controls released, the method clears the flag and drops the subscription, so a
        /// later StartTimer can register again. The callback passes App.CheckTimerEnd's result back
        /// to the timer.
        /// </summary>
        public bool tick_MasterTimerRefresh()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ManageCommandsBuffer();
                    });
                    if (this.canstoptimer)
                    {
                        timerrunning = false;
                        App.StopTimerForSubscriber(this.ClassId);
                    }
                }
                catch
                {
                    // An exception during the dispatch still clears timerrunning, so the next
                    // StartTimer call registers again.
                    timerrunning = false;
                }
            }
            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Sends at most one queued control per tick, oldest first, then queues the controls
        /// changed since the last tick. When the queue was empty on entry, a second send runs after
        /// queuing, so a single fresh change goes out in the same tick. With an empty queue and
        /// control A changed: the first send does nothing, A is queued, then A is sent. With [B]
        /// queued and A changed: B is sent and A waits for the next tick.
        /// </summary>
        public void ManageCommandsBuffer()
        {
            LampsControl.ICUstomControl cntrl = null;
            bool firsttime = false;
            if (lstControlsPendingData.Count == 0)
            {
                firsttime = true;
            }
            CheckListAndSend(ref cntrl);
            AddPendingCommands();
            if (firsttime == true)
            {
                CheckListAndSend(ref cntrl);
            }
        }

        /// <summary>
        /// Sends the head of the pending list, then removes it. cntrl is set to the sent control,
        /// and is left unchanged when the list is empty.
        /// </summary>
        private void CheckListAndSend(ref LampsControl.ICUstomControl cntrl)
        {
            if (lstControlsPendingData.Count > 0)
            {
                cntrl = lstControlsPendingData[0];
                SendCommand(cntrl);
                lstControlsPendingData.Remove(cntrl);
            }
        }

        /// <summary>
        /// Moves every control flagged as changed onto the pending list and clears its flag, so
        /// each change is queued once. List.Add does not look for an existing entry, so a control
        /// that changes again while still queued is added a second time.
        /// </summary>
        private void AddPendingCommands()
        {
            foreach (var cntrl in lstCustomControls)
            {
                if (cntrl.isChanged == true)
                {
                    lstControlsPendingData.Add(cntrl);
                    cntrl.isChanged = false;
                }
            }
        }

        /// <summary>
        /// True only when no control waits to be sent and every control in lstCustomControls is
        /// released; a null or empty control list counts as released. This keeps the timer running
        /// while the user still holds a control.
        /// </summary>
        public bool canstoptimer
        {
            get
            {
                if (lstControlsPendingData.Count > 0)
                {
                    return false;
                }
                if (lstCustomControls != null)
                {
                    if (lstCustomControls.Count > 0)
                    {
                        foreach (var cntrl in lstCustomControls)
                        {
                            if (cntrl.Isreleased == false)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// timerrunning stops the page from subscribing the same callback twice.
        /// tick_MasterTimerRefresh clears it when the timer stops.
        /// </summary>
        public void StartTimer()
        {
            if (timerrunning == false)
            {
                App.StartTimer(tick_MasterTimerRefresh, this.ClassId);
                timerrunning = true;
            }
        }
        #endregion TIMER TO MANAGE SENDING

        /// <summary>
        /// Fills the page with a demo lamp of three drivers and sets the screen to the connected
        /// state without any Bluetooth traffic. Only the first driver gets a BllDeviceType; the
        /// other two set only BllDeviceModel.
        /// </summary>
        private void Initsample()
        {
            SelectedLamp = new LampDetails(true);
            SelectedLamp.LampName = "DEMO Lamp";
            LampDriverDetails driver = new LampDriverDetails();
            driver.BllSName = "A04_TesG";
            driver.BllDeviceType = AppResources.txtType_TW;
            driver.BllDeviceModel = AppResources.txtType_TW;

            LampDriverDetails driver_2 = new LampDriverDetails();
            driver_2.BllSName = "A05_TesD";
            driver_2.BllDeviceModel = AppResources.txtType_RGB;

            LampDriverDetails driver_3 = new LampDriverDetails();
            driver_3.BllSName = "A05_TesW";
            driver_3.BllDeviceModel = AppResources.txtType_W;

            SelectedLamp.ListLampDrivers.Add(driver);
            SelectedLamp.ListLampDrivers.Add(driver_2);
            SelectedLamp.ListLampDrivers.Add(driver_3);

            currentdriver = 0;
            btnSwitch.IsVisible = true;
            WaitIndicator.IsRunning = false;
            canvasView.IsVisible = true;
            lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
            btnRefresh.IsVisible = false;
            btnBack.IsVisible = true;
            imgLamp.Source = "suspension.png";
            lblMsgError.Text = "";
            lblMsgError.IsVisible = false;
        }


        /// <summary>
        /// Startup sequence for the page. isStrartIntialization blocks a second run while this one
        /// awaits a connection, and is reset at the end and in the catch. For a real lamp it draws
        /// the controls, connects over Bluetooth and, on success, redraws them along with the
        /// switch button; sample mode only draws. Because the method is async void, the local catch
        /// is the only place its exceptions are handled.
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                if (isStrartIntialization == false)
                {
                    isStrartIntialization = true;
                    // Bluetooth is initialised before the sample check, so it also runs in sample
                    // mode.
                    InitBluetooth();
                    if (isSample == false)
                    {
                        // Controls are drawn before connecting and again after a successful
                        // connection, so they are rebuilt from the driver values as they stand
                        // after TryToConnect.
                        Initgraphics();
                        if (App.Bluetooth.IsBleStateOn == true)
                        {
                            bool gaveerror = false;
                            if (SelectedLamp.ListLampDrivers.Count > 0)
                            {
                                // A lamp behind a DALI interface is reached through the
                                // interface's drivers, found by GetDriverBllDaliInterface, rather
                                // than through its own driver list.
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    // The second TryToConnect argument is true only when no
                                    // connection is open yet, here meaning the DALI interface is
                                    // not connected. With an existing connection, false is passed.
                                    if (IsDaliInterfaceAlreadyConnected() == false)
                                    {
                                        gaveerror = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), true);
                                    }
                                    else
                                    {
                                        gaveerror = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), false);
                                    }
                                }
                                else
                                {
                                    // Same choice for a directly connected lamp, based on whether
                                    // App.Bluetooth has a ConnectedDevice.
                                    if (App.Bluetooth.ConnectedDevice == null)
                                    {
                                        gaveerror = await TryToConnect(SelectedLamp.ListLampDrivers, true);
                                    }
                                    else
                                    {
                                        gaveerror = await TryToConnect(SelectedLamp.ListLampDrivers, false);
                                    }
                                }

                                // A true result from TryToConnect leads to drawing the controls; a
                                // false result shows the Bluetooth alert.
                                if (gaveerror)
                                {
                                    Initgraphics();
                                    ManageSwitchButton();
                                    // When the first driver is reported off, the level to restore
                                    // on switch-on is worked out from its channel values.
                                    if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                                    {
                                        GetDimmerLampOff();
                                    }
                                }
                                else
                                {
                                    AlertErrorBLE();
                                }
                            }
                            else
                            {
                                // A lamp with no drivers gets the alert with true, and no
                                // connection is attempted.
                                AlertErrorBLE(true);
                            }

                        }
                        else
                        {
                            // With Bluetooth off, the canvas is hidden and the error text is
                            // shown, along with Refresh and Back buttons so the user can retry.
                            canvasView.IsVisible = false;
                            WaitIndicator.IsRunning = false;
                            btnRefresh.IsVisible = true;
                            btnBack.IsVisible = true;
                            lblMsgError.Text = AppResources.txtError_002;
                            lblMsgError.IsVisible = true;
                        }
                    }
                    else
                    {
                        Initgraphics();
                        ManageSwitchButton();
                    }
                    isStrartIntialization = false;
                }
            }
            catch (Exception ex)
            {
                isStrartIntialization = false;
            }
        }

        /// <summary>
        /// Runs only when the first driver is off. It stores in DimmerValueBeforeSwitchOff a 0 to
        /// 100 level derived from the channel values for the driver's device type, then refreshes
        /// the displayed controls and sets the fourth scene label to its ON text. Types other than
        /// W, TW, RGB and RGBW leave the stored value unchanged but still refresh. Exceptions are
        /// swallowed.
        /// </summary>
        public void GetDimmerLampOff()
        {
            try
            {
                if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                {
                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
                    {
                        // White drivers use BllWhiteValue divided by 10.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BllWhiteValue / 10;
                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
                    {
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        }
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        }
                        // Adds red and green, scales from 0..255 to 0..100, and rounds up on any
                        // remainder. Red 100 and green 50 give 15000/255 = 58 with remainder 210,
                        // so the level is 59. The sum can exceed 255, so the result is capped at
                        // 100 below.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) *100/255;
                        if ((((SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100) % 255) > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff += 1;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB)
                    {
                        // Takes the largest of the red, green and blue channels.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 0;
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        }
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        }
                        if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
                        }
                        // The remainder is taken before the value is scaled and decides whether to
                        // round up. A largest channel of 128 gives 12800/255 = 50 with remainder
                        // 50, so the stored level becomes 51; 255 gives exactly 100.
                        decimal endpoint = (((decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100) % 255);

                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff *100) / 255;
                        if (endpoint > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff += 1;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }
                        // When all colour channels are zero, the level falls back to the white
                        // channel, scaled to 0..100 without rounding up: white 200 gives 78.
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].WhiteValue * 100) / 255;
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW)
                    {
                        // RGBW is handled like RGB: the largest colour channel is scaled and
                        // rounded up, and white is used only when all colour channels are zero.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 0;
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        }
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        }
                        if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
                        }
                        decimal endpoint = (((decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100) % 255);

                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100) / 255;
                        if (endpoint > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff += 1;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].WhiteValue * 100) / 255;
                        }
                    }


                    RefreshControlDisplayed(true, true);
                    lblScene_4.Text = AppResources.txtScene_4_ON;
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Shows the switch button only when some drivers are not on screen, and sets its icon to
        /// the type of the driver it leads to. Landscape shows two controls side by side, so the
        /// next driver is two places on (adding is 2) instead of one. The button is hidden with one
        /// driver or none, in landscape with exactly two drivers, and when the only two drivers
        /// form a WW pair. Exceptions, such as currentdriver out of range, are swallowed.
        /// </summary>
        public void ManageSwitchButton()
        {
            try
            {
                int adding = 1;

                if (LandScape)
                {
                    adding = 2;
                }
                if (SelectedLamp.ListLampDrivers != null)
                {
                    if (SelectedLamp.ListLampDrivers.Count > 1)
                    {
                        if (LandScape == false || SelectedLamp.ListLampDrivers.Count > 2)
                        {
                            // Two drivers where the current one is WW form a single WW pair drawn
                            // as one control, so there is no other driver to switch to.
                            if ((SelectedLamp.ListLampDrivers.Count == 2) && (SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[
                                currentdriver].ControlType == ControlDriver.WWIndirect))
                            {
                                btnSwitch.IsVisible = false;
                                return;
                            }
                            ControlDriver scntrldriver = ControlDriver.Unknow;
                            int scelte = 0;
                            // A WW driver occupies its own index and the next, so the following
                            // driver is one place further on. Example: portrait, WW pair at 0 and
                            // 1, TW at 2, and currentdriver 0 give scelte 2 and the TW icon.
                            if ((SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect))
                            {
                                scelte = currentdriver + adding + 1;
                            }
                            else
                            {
                                scelte = currentdriver + adding;
                            }
                            // Past the end of the list the button wraps to driver 0: three drivers
                            // in landscape with currentdriver 1 give scelte 3, so the icon shows
                            // driver 0.
                            if (scelte < SelectedLamp.ListLampDrivers.Count)
                            {
                                scntrldriver = SelectedLamp.ListLampDrivers[scelte].ControlType;
                            }
                            else
                            {
                                scntrldriver = SelectedLamp.ListLampDrivers[0].ControlType;
                            }
                            btnSwitch.IsEnabled = true;
                            btnSwitch.IsVisible = true;
                            // RGB and RGBW share an icon, as do the two WW types. An unknown type
                            // leaves the previous icon in place.
                            switch (scntrldriver)
                            {
                                case ControlDriver.RGB:
                                    btnSwitch.Source = "RGB_C.png";
                                    break;
                                case ControlDriver.RGBW:
                                    btnSwitch.Source = "RGB_C.png";
                                    break;
                                case ControlDriver.TW:
                                    btnSwitch.Source = "TW_C.png";
                                    break;
                                case ControlDriver.W:
                                    btnSwitch.Source = "W_C.png";
                                    break;
                                case ControlDriver.WWDirect:
                                    btnSwitch.Source = "WW_C.png";
                                    break;
                                case ControlDriver.WWIndirect:
                                    btnSwitch.Source = "WW_C.png";
                                    break;
                                default:
                                    break;
                            }
                        }
                        else
                        {
                            btnSwitch.IsVisible = false;
                        }
                    }
                    else
                    {
                        btnSwitch.IsVisible = false;
                    }
                }
                else
                {
                    btnSwitch.IsVisible = false;
                }

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Lays out the page for the current orientation and device type, then rebuilds the
        /// controls. It chooses the circle size, the pixel centres Center and Center2, the heights
        /// of rows rw0 to rw4, and, in landscape, a second driver currentdriver2 to show beside
        /// currentdriver (-1 for none). maxradius and CircleDistance are derived from maxsize last,
        /// because the control constructors in InitDisplayedControl read them. Exceptions are
        /// swallowed, leaving whatever was set before the failure.
        /// </summary>
        private void Initgraphics()
        {
            try
            {
                double drvleftspace = 1;
                double top = spacerow;
                double divisor = 0;
                float centery = 0;
                float circlesize = 0;
                currentdriver2 = -1;
                int adding = 1;
                int txtdivisor = 3;
                int lbldivisor = 5;

                // Phones use divisor 4 and other device types use 2. The divisor sets how much of
                // the free space around the circle goes to the circle's row.
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    divisor = 4;
                }
                else
                {
                    divisor = 2;
                }
                //MANAGE LANDSCAPE GRAPHICS
                if (ScreenW > ScreenH)
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                    {
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    }
                    //EVALUATE NEXT DRIVER 1 TO INITIALIZE
                    int nextdriver = currentdriver + adding;
                    // Landscape shows the next driver beside the current one. If the current
                    // driver is WW and any later driver is WW, one more index is skipped so the WW
                    // partner is not shown twice: a WW pair at 0 and 1 gives nextdriver 2.
                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {
                        for (int i = nextdriver; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            if (SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWIndirect)
                            {
                                nextdriver = nextdriver + 1;
                                break;
                            }
                        }
                    }

                    // Past the end there is no second control, except with exactly two non-WW
                    // drivers. In that case the second control wraps to driver 0, so currentdriver
                    // 1 shows driver 0 beside it.
                    if (nextdriver < SelectedLamp.ListLampDrivers.Count)
                    {
                        currentdriver2 = nextdriver;
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 2 && currentdrivertype != ControlDriver.WWDirect && currentdrivertype != ControlDriver.WWIndirect)
                    {
                        currentdriver2 = 0;
                    }
                    // The circle takes 60% of the screen height in landscape; maxsize converts it
                    // to pixels with ScreenDensity.
                    circlesize = (float)(ScreenH * 0.6);
                    maxsize = (float)(circlesize * App.ScreenDensity);

                    if (Device.Idiom == TargetIdiom.Phone)
                    {
                        imgLamp.IsVisible = false;
                        lblLampName.IsVisible = false;
                        lblLampNameLandPhone.IsVisible = true;
                        top = 0;
                        // With circlesize at 0.6·ScreenH, drvleftspace is 0.2·ScreenH and centery
                        // works out to 0.3·ScreenH·ScreenDensity, half of maxsize. Phones hide the
                        // lamp image and large name label, show the landscape name label, and use
                        // no top margin.
                        drvleftspace = (float)((ScreenH - circlesize) / 2);
                        centery = (float)((ScreenH * App.ScreenDensity / 2) - (drvleftspace * App.ScreenDensity));
                    }
                    else
                    {
                        imgLamp.IsVisible = true;
                        lblLampName.IsVisible = true;
                        lblLampNameLandPhone.IsVisible = false;
                        // On non-phone devices the top and bottom spacerow margins also come out
                        // of the free space.
                        drvleftspace = (float)((ScreenH - circlesize - 2 * top) / 2);
                        centery = (float)((ScreenH * App.ScreenDensity / 2) - ((drvleftspace + spacerow) * App.ScreenDensity));
                    }

                    // Two controls sit at a quarter and three quarters of the width; a single
                    // control is centred.
                    if (currentdriver2 > -1)
                    {
                        Center = new SKPoint((App.ScreenDensity * (float)ScreenW) / 4, centery);
                        Center2 = new SKPoint((App.ScreenDensity * (float)ScreenW) * 0.75f, centery);
                    }
                    else
                    {
                        Center = new SKPoint((App.ScreenDensity * (float)ScreenW) / 2, centery);
                    }
                    // Every row layout below keeps rw1 + rw2 + rw3 equal to circlesize +
                    // 2·drvleftspace and only moves space into the circle row. Phone with
                    // drvleftspace 100 and divisor 4: rw1 75, rw2 circlesize + 25, rw3 100.
                    // Non-phone with divisor 2: rw1 75, rw2 circlesize + 50, rw3 75.
                    if (SelectedLamp.ListLampDrivers.Count > 1)
                    {
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect ||
                            (currentdriver2 > -1 && (SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect)))
                        {
                            if (Device.Idiom == TargetIdiom.Phone)
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace;
                                rw4.Height = top;
                            }
                            else
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw4.Height = top;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Phone)
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace;
                                rw4.Height = top;
                            }
                            else
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw4.Height = top;
                            }
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        // A single WW driver keeps the circle row at exactly circlesize, with
                        // equal space above and below.
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                        {
                            rw0.Height = top;
                            rw1.Height = drvleftspace;
                            rw2.Height = circlesize;
                            rw3.Height = drvleftspace;
                            rw4.Height = top;
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Phone)
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace;
                                rw4.Height = top;
                            }
                            else
                            {
                                rw0.Height = top;
                                rw1.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw2.Height = circlesize + drvleftspace / divisor;
                                rw3.Height = drvleftspace - drvleftspace / divisor / 2;
                                rw4.Height = top;
                            }
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 0)
                    {
                        if (Device.Idiom == TargetIdiom.Phone)
                        {
                            rw0.Height = top;
                            rw1.Height = drvleftspace - drvleftspace / divisor;
                            rw2.Height = circlesize + drvleftspace / divisor;
                            rw3.Height = drvleftspace;
                            rw4.Height = top;
                        }
                        else
                        {
                            rw0.Height = top;
                            rw1.Height = drvleftspace - drvleftspace / divisor / 2;
                            rw2.Height = circlesize + drvleftspace / divisor;
                            rw3.Height = drvleftspace - drvleftspace / divisor / 2;
                            rw4.Height = top;
                        }
                    }
                }
                //MANAGE PORTRAIT GRAPHICS
                else
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                    {
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    }
                    // The portrait circle takes 90% of the screen width. The remaining height,
                    // less the two spacerow margins, is split above and below it.
                    circlesize = (float)(ScreenW * 0.9);

                    maxsize = (float)(circlesize * App.ScreenDensity);
                    drvleftspace = (float)((ScreenH - circlesize - 2 * top) / 2);


                    imgLamp.IsVisible = true;
                    lblLampName.IsVisible = true;
                    lblLampNameLandPhone.IsVisible = false;


                    centery = (float)((ScreenH * App.ScreenDensity / 2) - ((drvleftspace + spacerow) * App.ScreenDensity));


                    Center = new SKPoint((App.ScreenDensity * (float)ScreenW) / 2, centery);

                    // Screens narrower than 1024 use divisors 5 and 8 instead of 3 and 5; these
                    // are passed to the control constructors as txtdivisor and lbldivisor.
                    if (ScreenW < 1024)
                    {
                        txtdivisor = 5;
                        lbldivisor = 8;
                    }

                    // WW gets a circle row of exactly circlesize. Other types get
                    // drvleftspace/divisor extra, half taken from each side: drvleftspace 100 on a
                    // phone gives rw1 87.5, rw2 circlesize + 25, rw3 87.5.
                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {
                        rw0.Height = top;
                        rw1.Height = drvleftspace;
                        rw2.Height = circlesize;
                        rw3.Height = drvleftspace;
                        rw4.Height = top;

                    }
                    else
                    {
                        rw0.Height = top;
                        rw1.Height = drvleftspace - drvleftspace / divisor / 2;
                        rw2.Height = circlesize + drvleftspace / divisor;
                        rw3.Height = drvleftspace - drvleftspace / divisor / 2;
                        rw4.Height = top;
                    }
                }


                // The radius keeps a 20-unit margin inside the circle, in the same pixel units as
                // maxsize. CircleDistance splits it into RadiusDivisor equal steps.
                maxradius = (float)(maxsize / 2) - 20;
                CircleDistance = maxradius / (float)RadiusDivisor;

                // The old controls are dropped before the new ones are added, so the timer only
                // scans controls for the drivers now on screen.
                lstCustomControls.Clear();
                InitDisplayedControl(Center, currentdriver, txtdivisor, lbldivisor);
                if (currentdriver2 > -1)
                {
                    InitDisplayedControl(Center2, currentdriver2, txtdivisor, lbldivisor);
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Builds the control matching the driver's type at cntrlcenter, adds it to
        /// lstCustomControls and subscribes Cntrl_LocationChanged. It also leaves currentdrivertype
        /// set to this driver's type, so after Initgraphics builds two controls it holds the second
        /// one's type. A type with no case adds nothing.
        /// </summary>
        void InitDisplayedControl(SKPoint cntrlcenter, int cntrldriver, int txtdivisor = 4, int lbldivisor = 5)
        {
            try
            {
                currentdrivertype = SelectedLamp.ListLampDrivers[cntrldriver].ControlType;
                LampsControl.ICUstomControl cntrl = null;
                switch (currentdrivertype)
                {
                    // RGB and RGBW drivers both get an RGBControl; only the TW control also
                    // receives SelectorDivisor.
                    case ControlDriver.RGB:
                        cntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.RGBW:
                        cntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.TW:
                        cntrl = new TWControl(maxradius, cntrlcenter, CircleDistance, canvasView, SelectorDivisor, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.W:
                        cntrl = new BaseControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    // A WW lamp's two drivers share one control: direct on the left, indirect on the right.
                    case ControlDriver.WWDirect:
                    case ControlDriver.WWIndirect:
                        // The WW pair is the driver at cntrldriver and the next one, in either
                        // order. Whichever is WWDirect becomes the main driver and the other the
                        // indirect one. When the WW driver is last in the list, cntrldriver + 1 is
                        // out of range, the catch swallows the exception, and no control is added.
                        LampDriverDetails ww = SelectedLamp.ListLampDrivers[cntrldriver], ww2 = SelectedLamp.ListLampDrivers[cntrldriver + 1];
                        bool direct = ww.ControlType == ControlDriver.WWDirect;
                        cntrl = new WWControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, wwangle, direct ? ww : ww2) { CurrentDriverIndirect = direct ? ww2 : ww };
                        break;
                    default:
                        break;
                }
                if (cntrl != null)
                {
                    lstCustomControls.Add(cntrl);
                    cntrl.LocationChanged += Cntrl_LocationChanged;
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
