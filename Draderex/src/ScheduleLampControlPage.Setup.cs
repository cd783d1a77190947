/*
 * Validates new lamp and scene names against the network list in App.CurrentConfiguration, finds
 * the drivers and address of a BLL DALI interface, and pulls the scene and lamp parts out of
 * stored scene names. InitApplication drives start-up: it connects the selected lamp's drivers
 * over Bluetooth, lays out the dial controls through Initgraphics and InitDisplayedControl,
 * updates the switch button and derives a restore level when the first driver is off. User changes
 * reach the lamp through a timer: StartTimer registers tick_MasterTimerRefresh, each tick runs
 * ManageCommandsBuffer on the main thread, which queues controls flagged isChanged in
 * lstControlsPendingData and sends at most one per call, and the subscription is dropped once
 * canstoptimer holds. The fields currentdriver, currentdriver2, Center, Center2, maxradius,
 * CircleDistance and lstCustomControls are shared between layout, control creation and the send
 * queue.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Plugin.BLE.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class ScheduleLampControlPage : ContentPage
    {
        /// <summary>
        /// Accepts a new lamp name only when it is non-empty and no lamp in the network list
        /// already carries exactly the same name. The == test is ordinal, so two names that differ
        /// only in case both pass. Any exception during the scan, such as a missing configuration,
        /// rejects the name by returning false.
        /// </summary>
        private bool CheckDeviceNameInserted(string NewName)
        {
            try
            {
                if (NewName == "")
                {
                    return false;
                }

                foreach(LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if(TempLamp.LampName == NewName)
                    {
                        return false;
                    }
                }
                
                return true;
                
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Accepts a scene name of 1 to 20 characters that no scene of the selected lamp already
        /// uses, so a 21-character name is rejected before any lookup. A null name throws on
        /// Length, and the catch turns that into false.
        /// </summary>
        private bool CheckSceneNameInserted(string NewName)
        {
            try
            {
                if (NewName == "" || NewName.Length > 20)
                {
                    return false;
                }

                // Keeping the name of the scene being edited (NameSceneToUpdate) skips the
                // duplicate scan, so saving a scene under its own name is accepted.
                if (NewName != NameSceneToUpdate)
                {
                    foreach (LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        // Lamps are matched by name, not by IdLamp, so every network lamp that
                        // shares SelectedLamp's name has all scenes of all its drivers checked.
                        if (TempLamp.LampName == SelectedLamp.LampName)
                        {
                            foreach (var TempDriver in TempLamp.ListLampDrivers)
                            {
                                foreach (var TempSceneDriver in TempDriver.ListDriverScenes)
                                {
                                    if (TempSceneDriver.BllNameScene == NewName)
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
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the part of a stored scene name that comes before its last 0x5B byte, converted
        /// through App.Bluetooth.BytesToString. An empty input gives an empty string. Each char is
        /// cast to byte, which keeps only its low 8 bits.
        /// </summary>
        private string GetSceneNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] NomePatternNameBytes = new byte[StoredSceneName.Length];

                if (StoredSceneName != "")
                {
                    // Walks back from the last character to the final 0x5B byte. When the input
                    // holds none, j falls below zero, indexing throws and the catch returns an
                    // empty string.
                    int j = StoredSceneName.Length - 1;

                    while ((byte)StoredSceneName[j] != 0x5B)
                    {
                        j--;
                    }

                    int i = 0;

                    // Copies indexes 0 to j - 2, so the character just before the marker is left
                    // out. With the marker at index 6 of a 10-character string, bytes 0 to 4 are
                    // copied and i ends at 5.
                    for (i = 0; i < j - 1; i++)
                    {
                        NomePatternNameBytes[i] = (byte)StoredSceneName[i];
                    }

                    // The buffer is sized to the whole input, but only its first i bytes are
                    // passed as the length.
                    return App.Bluetooth.BytesToString(NomePatternNameBytes, i);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Finds the driver list to connect through. With an IdLamp it returns the drivers of the
        /// first network lamp with that id whose first driver has a non-empty BllMac. With a null
        /// IdLamp it works from the CurrentGroup field instead. It returns null when nothing
        /// matches or when any step throws, for example on a lamp with an empty driver list; that
        /// ends the whole search instead of skipping the lamp.
        /// </summary>
        private List<LampDriverDetails> GetDriverBllDaliInterface(string IdLamp)
        {
            try
            {
                if(IdLamp != null)
                {
                    foreach(LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        if(TempLamp.IdLamp == IdLamp)
                        {
                            // Only the first driver's BllMac is tested, but the lamp's full driver
                            // list is returned.
                            if(TempLamp.ListLampDrivers[0].BllMac != "")
                            {
                                return TempLamp.ListLampDrivers;
                            }
                        }
                    }
                }
                else
                {
                    if(CurrentGroup != null)
                    {
                        // Prefers the first group device whose first driver is not named BLL DALI
                        // (compared upper-cased, so case is ignored). It returns that device's own
                        // driver list without checking the network list or BllMac.
                        foreach(var TempDevice in CurrentGroup.DevicesInGroup)
                        {
                            if(TempDevice.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
                            {
                                return TempDevice.ListLampDrivers;
                            }
                        }
                    }
                    // When every device is a BLL DALI one, the search is repeated by id for the
                    // group's first device, which goes through the IdLamp branch above.
                    if(CurrentGroup.DevicesInGroup.Count > 0)
                    {
                        return GetDriverBllDaliInterface(CurrentGroup.DevicesInGroup[0].IdLamp);
                    }
                }

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Uses the same match as GetDriverBllDaliInterface: same IdLamp and a non-empty BllMac on
        /// the first driver. It returns only that first driver's BllAddress, or an empty string
        /// when no lamp matches or a step throws.
        /// </summary>
        private string GetAddressBllDaliInterface(string IdLamp)
        {
            try
            {
                foreach (LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (TempLamp.IdLamp == IdLamp)
                    {
                        if(TempLamp.ListLampDrivers[0].BllMac != "")
                        {
                            return TempLamp.ListLampDrivers[0].BllAddress;
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the network list entry, not the group's own device object, for the first BLL
        /// DALI device in the given group that the network list holds with a non-empty BllMac. The
        /// parameter hides the CurrentGroup field. On no match or an exception it returns a fresh
        /// LampDetails and never null, so callers must tell an empty instance from a real one.
        /// </summary>
        private LampDetails GetBllDaliInterface(Group CurrentGroup)
        {
            try
            {
                foreach (var TempDevice in CurrentGroup.DevicesInGroup)
                {
                    if (TempDevice.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        foreach (LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {
                            if (TempLamp.IdLamp == TempDevice.IdLamp)
                            {
                                if (TempLamp.ListLampDrivers[0].BllMac != "")
                                {
                                    return TempLamp;
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {

            }

            return new LampDetails();
        }

        /// <summary>
        /// Extracts the text between the last ']' and the nearest '[' before it in a stored scene
        /// name. The string is read backwards: characters after the last ']' are ignored, and
        /// characters before it are collected in reverse until a '[' stops the scan. The result is
        /// then flipped back into order. For "Scene[Lamp1]" the scan collects 1, p, m, a, L, so k
        /// ends at 5 and the result is Lamp1.
        /// </summary>
        private string GetLampNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] NomePatternNameBytes = new byte[StoredSceneName.Length];
                byte[] NomePatternNameBytesTMP = new byte[StoredSceneName.Length];
                int k = 0;

                if (StoredSceneName != "")
                {
                    int j = StoredSceneName.Length - 1;
                    bool SaveChar = false;
                    // A '[' met before any ']' ends the scan with nothing collected, which gives
                    // an empty result. A string with no '[' is collected right back to index 0.
                    while (j >= 0)
                    {
                        // The '[' test runs before a character is saved and the ']' test after it,
                        // so neither bracket of the pair ends up in the name.
                        if ((byte)StoredSceneName[j] == '[')
                        {
                            break;
                        }
                        if (SaveChar)
                        {
                            NomePatternNameBytes[k++] = (byte)StoredSceneName[j];
                        }
                        if ((byte)StoredSceneName[j] == ']')
                        {
                            SaveChar = true;
                        }
                        j--;
                    }

                    int i = 0;

                    // NomePatternNameBytes holds the characters last-to-first, and this loop
                    // writes them into NomePatternNameBytesTMP in reading order. k is both the
                    // number of characters collected and the length handed to BytesToString.
                    for (j = k - 1; j >=0; j--)
                    {
                        NomePatternNameBytesTMP[i] = NomePatternNameBytes[j];
                        i++;
                    }
                    return App.Bluetooth.BytesToString(NomePatternNameBytesTMP, k);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Timer callback for this page. It acts only while the page's ClassId is still registered
        /// in App.Timersubscribers; otherwise it just returns App.CheckTimerEnd(). That value is
        /// handed back to the timer that made the call.
        /// </summary>
        public bool tick_MasterTimerRefresh()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    // ManageCommandsBuffer touches the control list and sends commands, so it is
                    // posted to the UI thread instead of running on the timer's thread.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        ManageCommandsBuffer();
                    });

                    // Unsubscribes once nothing is queued and every control is released. It also
                    // clears timerrunning so a later StartTimer can register again.
                    if (canstoptimer)
                    {
                        timerrunning = false;
                        App.StopTimerForSubscriber(this.ClassId);
                    }
                }
                catch
                {
                    // Clearing the flag on any exception lets StartTimer register the callback
                    // again; the subscription itself is left as it was.
                    timerrunning = false;
                }
            }

            return App.CheckTimerEnd();
        }

        /// <summary>
        /// Sends the head of lstControlsPendingData, then queues every control whose isChanged is
        /// set. When the queue was empty on entry, the first send does nothing, so a second send
        /// takes the newly queued head at once instead of waiting a tick. Example: with an empty
        /// queue and two changed controls, this call sends the first and the next tick sends the
        /// second.
        /// </summary>
        public void ManageCommandsBuffer()
        {
            ICUstomControl SentControl = null;
            bool WasEmpty = false;

            // Emptiness must be read before CheckListAndSend and AddPendingCommands change the
            // queue.
            if (lstControlsPendingData.Count == 0)
            {
                WasEmpty = true;
            }

            CheckListAndSend(ref SentControl);
            AddPendingCommands();

            if (WasEmpty)
            {
                CheckListAndSend(ref SentControl);
            }
        }

        /// <summary>
        /// Sends the oldest queued control and then removes it. cntrl reports which control was
        /// sent, or stays as passed in when the queue is empty. Removal comes after SendCommand, so
        /// if sending throws the control stays at the head.
        /// </summary>
        private void CheckListAndSend(ref ICUstomControl cntrl)
        {
            if (lstControlsPendingData.Count > 0)
            {
                cntrl = lstControlsPendingData[0];
                SendCommand(cntrl);
                lstControlsPendingData.Remove(cntrl);
            }
        }

        /// <summary>
        /// Moves every control flagged isChanged into the send queue and clears the flag, so each
        /// change is queued once. A control that changes again while still queued is added a second
        /// time and sent twice.
        /// </summary>
        private void AddPendingCommands()
        {
            foreach (ICUstomControl TempControl in lstCustomControls)
            {
                if (TempControl.isChanged)
                {
                    lstControlsPendingData.Add(TempControl);
                    TempControl.isChanged = false;
                }
            }
        }

        /// <summary>
        /// The timer may stop only when no command is waiting and every control reports Isreleased.
        /// A null or empty control list counts as all released. A control that is still held keeps
        /// the timer running, so its further changes are still picked up.
        /// </summary>
        public bool canstoptimer
        {
            get
            {
                if (lstControlsPendingData.Count > 0)
                {
                    return false;
                }

                if (lstCustomControls != null && lstCustomControls.Count > 0)
                {
                    foreach (ICUstomControl TempControl in lstCustomControls)
                    {
                        if (!TempControl.Isreleased)
                        {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Registers tick_MasterTimerRefresh under this page's ClassId. timerrunning blocks
        /// duplicate registrations until the tick clears it.
        /// </summary>
        public void StartTimer()
        {
            if (!timerrunning)
            {
                App.StartTimer(tick_MasterTimerRefresh, this.ClassId);
                timerrunning = true;
            }
        }

        #region SampleInit
        
        /// <summary>
        /// Fills the page with a demo lamp of three drivers and no Bluetooth connection, then sets
        /// the widgets to their connected state. Only the first driver gets a BllDeviceType; the
        /// other two get only a BllDeviceModel.
        /// </summary>
        void Initsample()
        {
            SelectedLamp = new LampDetails(true);
            SelectedLamp.LampName = "DEMO Lamp";
            
            LampDriverDetails DriverA04_TesG = new LampDriverDetails();
            DriverA04_TesG.BllSName = "A04_TesG";
            DriverA04_TesG.BllDeviceType = AppResources.txtType_TW;
            DriverA04_TesG.BllDeviceModel = AppResources.txtType_TW;

            LampDriverDetails DriverA05_TesD = new LampDriverDetails();
            DriverA05_TesD.BllSName = "A05_TesD";
            DriverA05_TesD.BllDeviceModel = AppResources.txtType_RGB;

            LampDriverDetails DriverA05_TesW = new LampDriverDetails();
            DriverA05_TesW.BllSName = "A05_TesW";
            DriverA05_TesW.BllDeviceModel = AppResources.txtType_W;

            SelectedLamp.ListLampDrivers.Add(DriverA04_TesG);
            SelectedLamp.ListLampDrivers.Add(DriverA05_TesD);
            SelectedLamp.ListLampDrivers.Add(DriverA05_TesW);
            // Layout and the switch button start from the first driver.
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
        #endregion

        #region Initialization

        /// <summary>
        /// Start-up entry point. It is async void, so callers cannot await it, and exceptions are
        /// caught here. Outside sample mode it lays out the controls and, with Bluetooth on,
        /// connects to the selected lamp's drivers. On success it rebuilds the layout, refreshes
        /// the switch button and derives the restore level if the first driver is off. An empty
        /// driver list is reported with AlertErrorBLE(true), a failed connection with
        /// AlertErrorBLE(false), and Bluetooth off with an inline message.
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                // Guards against a second run while the awaits below are pending.
                if (!isStrartIntialization)
                {
                    isStrartIntialization = true;
                    // InitBluetooth runs in sample mode as well as live mode.
                    InitBluetooth();

                    if (!isSample)
                    {
                        Initgraphics();

                        if (App.Bluetooth.IsBleStateOn)
                        {
                            bool IsSuccess = false;
                            
                            if (SelectedLamp.ListLampDrivers.Count > 0)
                            {
                                // A lamp whose first driver is named BLL DALI (case ignored)
                                // connects through the driver list that GetDriverBllDaliInterface
                                // finds for its IdLamp. The second argument is true only when
                                // IsDaliInterfaceAlreadyConnected reports no existing connection.
                                if(SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    if(!IsDaliInterfaceAlreadyConnected())
                                    {
                                        IsSuccess = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), true);
                                    }
                                    else
                                    {
                                        IsSuccess = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), false);
                                    }
                                }
                                else
                                {
                                    // Other lamps connect with their own drivers, passing true
                                    // only when App.Bluetooth has no connected device.
                                    if(App.Bluetooth.ConnectedDevice == null)
                                    {
                                        IsSuccess = await TryToConnect(SelectedLamp.ListLampDrivers, true);
                                    }
                                    else
                                    {
                                        IsSuccess = await TryToConnect(SelectedLamp.ListLampDrivers, false);
                                    }
                                }

                                if (IsSuccess)
                                {
                                    // Layout runs a second time after a successful connection, so
                                    // the controls are rebuilt from the driver data as it stands
                                    // after connecting.
                                    Initgraphics();
                                    ManageSwitchButton();

                                    // Only the first driver's on state decides whether a restore
                                    // level is derived.
                                    if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                                    {
                                        GetDimmerLampOff();
                                    }
                                }
                                else
                                {
                                    AlertErrorBLE(false);
                                }
                            }
                            else
                            {
                                AlertErrorBLE(true);
                            }
                        }
                        else
                        {
                            // With Bluetooth off, the dial is hidden, the wait indicator stops,
                            // and the error text appears with the refresh and back buttons.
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
                        // Sample mode lays out the controls without connecting.
                        Initgraphics();
                        ManageSwitchButton();
                    }
                    // The flag is reset only here and in the catch, after every await has
                    // finished, so a later call can run again even after a failure.
                    isStrartIntialization = false;
                }
            }
            catch (Exception)
            {
                isStrartIntialization = false;
            }
        }

        /// <summary>
        /// When the first driver reports IsDriverOn == 0, this sets its DimmerValueBeforeSwitchOff
        /// to a level derived from its stored channel values, then refreshes the displayed
        /// controls. The formula depends on BllDeviceType, and the result is capped at 100 for TW,
        /// RGB and RGBW. Any other type keeps the stored level but still refreshes.
        /// </summary>
        public void GetDimmerLampOff()
        {
            try
            {
                if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                {
                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
                    {
                        // For white only, the value is divided by 10 with integer division, so a
                        // BllWhiteValue of 755 gives 75. This branch applies no cap.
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
                        // The level is the sum of red and green scaled from 255 to 100 with
                        // integer division, then rounded up when the decimal remainder is
                        // non-zero. Example: red 100 and green 50 give 15000 / 255 = 58 with
                        // remainder 210, so 59. Both channels at 255 give 200, which the cap below
                        // cuts to 100.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100 / 255;
                        if((decimal)(SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100m % 255 > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
                        }
                        if(SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB)
                    {

                        // The maximum is taken over the colour channels only. The level held on
                        // entry is kept when every channel and the white channel are zero.
                        var StoredLevel = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff;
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
                        
                        //Correction one unit by sample for equivalent energy mantained
                        decimal ModRed = (decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100m % 255;

                        // The brightest colour channel is scaled from 255 to 100 and rounded up
                        // using the remainder taken just above. A maximum of 128 gives 12800 / 255
                        // = 50 with remainder 50, so 51; a maximum of 255 gives exactly 100.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;

                        if (ModRed > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff += 1;
                        }

                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }

                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            // The white fallback truncates and does not round up, so a WhiteValue
                            // of 2 gives 200 / 255 = 0 and falls through to the level held on
                            // entry.
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = StoredLevel;
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW)
                    {
                        // Same computation as the RGB branch: white is used only when the colour
                        // channels give zero, and the level held on entry only when white also
                        // gives zero.
                        var StoredLevel = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff;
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

                        //Correction one unit by sample for equivalent energy mantained
                        decimal ModRed = (decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100m % 255;

                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;

                        if (ModRed > 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff += 1;
                        }

                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        }

                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
                        }
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                        {
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = StoredLevel;
                        }
                    }

                    // Redraws the controls with the new level and puts the ON text on the fourth
                    // scene label.
                    RefreshControlDisplayed(true, true);
                    lblScene_4.Text = AppResources.txtScene_4_ON;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Shows or hides btnSwitch and sets its icon to the type of the driver the next switch
        /// would display. Inc is the number of drivers on screen: one in portrait, two in
        /// landscape. The button is hidden with one driver or none, in landscape with exactly two
        /// drivers, and with exactly two drivers when the current one is WWDirect or WWIndirect.
        /// </summary>
        public void ManageSwitchButton()
        {
            try
            {
                int Inc = 1;

                if (LandScape)
                {
                    Inc++; //Se in landscape Inc = 2 per far switchare il primo gruppo di control
                }

                if (SelectedLamp.ListLampDrivers != null && SelectedLamp.ListLampDrivers.Count > 1)
                {
                    if (!LandScape || (SelectedLamp.ListLampDrivers.Count > 2))
                    {
                        if (SelectedLamp.ListLampDrivers.Count != 2 || (SelectedLamp.ListLampDrivers[currentdriver].ControlType != ControlDriver.WWDirect && SelectedLamp.ListLampDrivers[currentdriver].ControlType != ControlDriver.WWIndirect))
                        {
                            ControlDriver nextType = ControlDriver.Unknow;
                            int i = 0;

                            // A WW driver takes one extra slot, so the next index moves one
                            // further, and any index past the end uses driver 0. Example: in
                            // landscape with three drivers and current driver 0 of type RGB, i =
                            // 2; with current driver 1, i = 3, which falls back to driver 0.
                            if(SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect)
                            {
                                i = currentdriver + Inc + 1;
                            }
                            else
                            {
                                i = currentdriver + Inc;
                            }
                            if (i < SelectedLamp.ListLampDrivers.Count)
                            {
                                nextType = SelectedLamp.ListLampDrivers[i].ControlType;
                            }
                            else
                            {
                                nextType = SelectedLamp.ListLampDrivers[0].ControlType;
                            }

                            btnSwitch.IsEnabled = true;
                            btnSwitch.IsVisible = true;

                            // RGB and RGBW share one icon, as do both WW types. Any other type
                            // leaves the previous icon in place.
                            switch (nextType)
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
            catch (Exception)
            {

            }
            
        }

        /// <summary>
        /// Sizes the grid rows rw0 to rw4 and the dial geometry from ScreenW and ScreenH, then
        /// rebuilds the custom controls. In landscape a second control for currentdriver2 can sit
        /// beside the first, centred at a quarter and three quarters of the width; otherwise one
        /// control is centred horizontally. SkiaSharp pixel values are layout units times
        /// App.ScreenDensity, and currentdriver2 is reset to -1, meaning a single control, on every
        /// run.
        /// </summary>
        private void Initgraphics()
        {
            try
            {
                double divider = 1;
                double spacer = spacerow;
                double maxdivider = 0;
                float cntrlridius;
                float cntrlrposition;
                currentdriver2 = -1;
                int txtfontdiv = 3;
                int lblfontdiv = 5;

                // maxdivider sets how much of the divider height moves into the control row: a
                // quarter on tablets, half on phones.
                if(Device.Idiom == TargetIdiom.Tablet)
                {
                    maxdivider = 4;
                }
                else
                {
                    maxdivider = 2;
                }

                if (ScreenW > ScreenH)
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                    {
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    }

                    // The second control shows the next driver. When the current driver is WW and
                    // any later driver is WW too, ni moves forward one place, whatever position
                    // that driver holds. Drivers WW, WW, RGB with current 0 give ni = 2, so the
                    // RGB driver appears beside the first.
                    int ni = currentdriver + 1;

                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {
                        for (int i = ni; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            if (SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWIndirect)
                            {
                                ni++;
                                break;
                            }
                        }
                    }

                    // Past the end of the list, only a two-driver lamp whose current driver is not
                    // WW falls back to driver 0; current 1 then shows driver 0 beside it. Every
                    // other case keeps a single control.
                    if (ni < SelectedLamp.ListLampDrivers.Count)
                    {
                        currentdriver2 = ni;
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 2 && currentdrivertype != ControlDriver.WWDirect && currentdrivertype != ControlDriver.WWIndirect)
                    {
                        currentdriver2 = 0;
                    }
                    // In landscape the control row is 60% of the height. cntrlridius, computed
                    // below, is used as the Y coordinate of the control centres.
                    cntrlrposition = (float)(ScreenH * 0.6);
                    maxsize = (float)(cntrlrposition * App.ScreenDensity);
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        // Landscape tablets hide the lamp image, switch to the landscape name
                        // label and set the spacer rows to zero.
                        imgLamp.IsVisible = false;
                        lblLampName.IsVisible = false;
                        lblLampNameLandPhone.IsVisible = true;
                        spacer = 0;
                        divider = (float)((ScreenH - cntrlrposition) / 2);
                        cntrlridius = (float)(ScreenH * App.ScreenDensity / 2 - divider * App.ScreenDensity);
                    }
                    else
                    {
                        imgLamp.IsVisible = true;
                        lblLampName.IsVisible = true;
                        lblLampNameLandPhone.IsVisible = false;
                        divider = (float)((ScreenH - cntrlrposition - 2 * spacer) / 2);
                        cntrlridius = (float)(ScreenH * App.ScreenDensity / 2 - (divider + spacerow) * App.ScreenDensity);
                    }

                    if (currentdriver2 > -1)
                    {
                        Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 4, cntrlridius);
                        Center2 = new SKPoint(App.ScreenDensity * (float)ScreenW * 3 / 4, cntrlridius);
                    }
                    else
                    {
                        Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2, cntrlridius);
                    }
                    
                    // On tablets rw1 gives divider / maxdivider to rw2 and rw3 keeps the full
                    // divider. On phones rw1 and rw3 each give up half of that amount. In every
                    // branch the five rows add up to ScreenH.
                    if (SelectedLamp.ListLampDrivers.Count > 1)
                    {
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect || (currentdriver2 > -1 && (SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect || SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect)))
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider;
                                rw4.Height = spacer;
                            }
                            else
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider / 2);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider - (divider / maxdivider / 2);
                                rw4.Height = spacer;
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider;
                                rw4.Height = spacer;
                            }
                            else
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider / 2);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider - (divider / maxdivider / 2);
                                rw4.Height = spacer;
                            }
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        // A lone WW driver gets no reallocation, and both divider rows keep their
                        // full height.
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                        {
                            rw0.Height = spacer;
                            rw1.Height = divider;
                            rw2.Height = cntrlrposition;
                            rw3.Height = divider;
                            rw4.Height = spacer;
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider;
                                rw4.Height = spacer;
                            }
                            else
                            {
                                rw0.Height = spacer;
                                rw1.Height = divider - (divider / maxdivider / 2);
                                rw2.Height = cntrlrposition + (divider / maxdivider);
                                rw3.Height = divider - (divider / maxdivider / 2);
                                rw4.Height = spacer;
                            }
                        }
                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 0)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            rw0.Height = spacer;
                            rw1.Height = divider - (divider / maxdivider);
                            rw2.Height = cntrlrposition + (divider / maxdivider);
                            rw3.Height = divider;
                            rw4.Height = spacer;
                        }
                        else
                        {
                            rw0.Height = spacer;
                            rw1.Height = divider - (divider / maxdivider / 2);
                            rw2.Height = cntrlrposition + (divider / maxdivider);
                            rw3.Height = divider - (divider / maxdivider / 2);
                            rw4.Height = spacer;
                        }
                    }
                }
                else
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                    {
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    }
                    // In portrait the control row starts at 90% of the width, and tablets use the
                    // same split as phones, with only maxdivider differing. Example on a phone
                    // with ScreenW 400, ScreenH 800 and a spacer of 20: cntrlrposition is 360,
                    // divider 200, rw1 and rw3 150, rw2 460, total 800.
                    cntrlrposition = (float)(ScreenW * 0.9);
                    maxsize = (float)(cntrlrposition * App.ScreenDensity);
                    divider = (float)((ScreenH - cntrlrposition - 2 * spacer) / 2);
                    imgLamp.IsVisible = true;
                    lblLampName.IsVisible = true;
                    lblLampNameLandPhone.IsVisible = false;
                    cntrlridius = (float)(ScreenH * App.ScreenDensity/ 2 - (divider + spacerow) * App.ScreenDensity);

                    // Portrait screens narrower than 1024 units pass the larger divisors 5 and 8
                    // to the controls instead of 3 and 5.
                    if (ScreenW < 1024)
                    {
                        txtfontdiv = 5;
                        lblfontdiv = 8;
                    }
                    Center = new SKPoint(App.ScreenDensity * (float)ScreenW / 2, cntrlridius);

                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {
                        rw0.Height = spacer;
                        rw1.Height = divider;
                        rw2.Height = cntrlrposition;
                        rw3.Height = divider;
                        rw4.Height = spacer;
                    }
                    else
                    {
                        rw0.Height = spacer;
                        rw1.Height = divider - (divider / maxdivider/2);
                        rw2.Height = cntrlrposition + (divider / maxdivider);
                        rw3.Height = divider - (divider / maxdivider / 2);
                        rw4.Height = spacer;
                    }
                }
                // maxradius is half the pixel size minus 20, and CircleDistance divides it by
                // RadiusDivisor. Both are read by the control constructors.
                maxradius = ((float)maxsize) / 2 - 20;

                CircleDistance = maxradius / RadiusDivisor;

                // Earlier controls are dropped, so AddPendingCommands and canstoptimer see only
                // the controls built for this layout.
                lstCustomControls.Clear();

                // With an empty driver list, the lookup inside InitDisplayedControl throws, and
                // its own catch leaves the page with no control.
                InitDisplayedControl(Center, currentdriver, txtfontdiv, lblfontdiv);

                if(currentdriver2 > -1)
                {
                    InitDisplayedControl(Center2, currentdriver2, txtfontdiv, lblfontdiv);
                }
            }
            catch (Exception)
            {

            }

        }

        /// <summary>
        /// Builds the dial for one driver and registers it in lstCustomControls together with its
        /// LocationChanged handler. RGB and RGBW both get an RGBControl, TW gets a TWControl that
        /// uses SelectorDivisor, and W gets a BaseControl. WWDirect, WWIndirect and any other type
        /// create no control. It also overwrites currentdrivertype, so after Initgraphics builds
        /// two controls the field holds the second driver's type.
        /// </summary>
        private void InitDisplayedControl(SKPoint cntrlcenter, int cntrldriver, int txtdivisor = 4, int lbldivisor = 5)
        {
            try
            {
                currentdrivertype = SelectedLamp.ListLampDrivers[cntrldriver].ControlType;
                ICUstomControl currentctrl = null;

                switch (currentdrivertype)
                {
                    case ControlDriver.RGB:
                        currentctrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.RGBW:
                        currentctrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.TW:
                        currentctrl = new TWControl(maxradius, cntrlcenter, CircleDistance, canvasView, SelectorDivisor, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);

                        break;
                    case ControlDriver.W:
                        currentctrl = new BaseControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);

                        break;
                }
                if (currentctrl != null)
                {
                    lstCustomControls.Add(currentctrl);
                    currentctrl.LocationChanged += Cntrl_LocationChanged;
                }
            }
            catch (Exception)
            {

                
            }

        }

        #endregion
    }
}
