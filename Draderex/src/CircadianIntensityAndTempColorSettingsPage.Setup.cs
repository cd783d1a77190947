/*
 * Supports a settings page for a lamp's intensity and colour temperature. It checks new lamp and
 * scene names against the configured network lamp list and pulls the scene name and lamp name out
 * of stored scene strings. It finds the drivers and address that stand behind a "BLL DALI"
 * interface. It lays out one or two circular controls over a five-row grid, and feeds control
 * changes through a timer-driven queue. InitApplication sets up Bluetooth, calls Initgraphics,
 * connects, then calls Initgraphics again with ManageSwitchButton and GetDimmerLampOff. StartTimer
 * registers tick_MasterTimerRefresh, which drains lstControlsPendingData from lstCustomControls
 * until canstoptimer allows the timer to stop.
 */
using Newtonsoft.Json;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        /// <summary>
        /// Returns true only when the name is non-empty and no lamp in the network list has exactly
        /// that name; the comparison is case-sensitive. Any exception while walking the
        /// configuration returns false, so a failed lookup counts as "name taken".
        /// </summary>
        private bool CheckDeviceNameInserted (string NewName)
    {
        try
        {
            // The else pairs with this if, so an empty name is rejected before any lamp is
            // examined.
            if (NewName != "")
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
            {
                if (lamp.LampName == NewName)
                    return false;
            }
            else
                return false;
            
            return true;
        }
        catch (Exception e)
        {
            return false;
        }
    }
        /// <summary>
        /// Rejects an empty name or one longer than 20 characters. A name equal to
        /// NameSceneToUpdate is accepted without a search, so a scene can keep its own name while
        /// being edited. Otherwise every scene of every driver is searched for a clash. For
        /// example, renaming "Evening" to "Evening" passes, but renaming it to "Morning" fails if
        /// any driver already holds a "Morning" scene. A null name throws on Length and returns
        /// false through the catch.
        /// </summary>
        private bool CheckSceneNameInserted(string NewName)
        {
            try
            {
                if (NewName == "" || NewName.Length > 20)
                    return false;

                if (NewName != NameSceneToUpdate)
                    foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        // Lamps are matched by LampName rather than IdLamp, so every lamp that
                        // shares the selected lamp's name has its scenes checked.
                        if (lamp.LampName == SelectedLamp.LampName)
                            foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                            {
                                foreach (StaticScene scene in driver.ListDriverScenes)
                                {
                                    if (scene.BllNameScene == NewName)
                                        return false;
                                }
                            }
                    }
            
                    return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the part of a stored scene string before its last '[' and also drops the
        /// character just before the bracket. Tracing "Relax [Lamp1]": '[' is at index 6, so the
        /// copy loop takes indexes 0 to 4 and gives "Relax" with j = 5. An empty string returns "".
        /// A string with no '[' drives i below zero; the indexer then throws and the catch returns
        /// "".
        /// </summary>
        private string GetSceneNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] temp_Char = new byte[StoredSceneName.Length];
                int i, j;
                if (StoredSceneName != "")
                {
                    i = StoredSceneName.Length - 1;
                    // Each character is cast to byte before comparing, so only its low 8 bits are
                    // tested. The scan runs from the end, which makes this the last '[' in the
                    // string.
                    for (; (byte)StoredSceneName[i] != (byte)'['; i--)
                    {
                    }
                    for (j = 0; j < i - 1; j++)
                    {
                        temp_Char[j] = (byte)StoredSceneName[j];
                    }
                    // The buffer is sized to the whole input, and j, the count of bytes actually
                    // copied, is passed with it.
                    return App.Bluetooth.BytesToString(temp_Char, j);
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }
        /// <summary>
        /// Has three paths. With a lamp id, it returns the driver list of the first network lamp
        /// with that id whose first driver has a non-empty BllMac, or null if none matches. With a
        /// null id, it uses the CurrentGroup field and returns the drivers of the first member
        /// whose first driver's short name is not "BLL DALI", ignoring case. If no member
        /// qualifies, it retries through the id path using the group's first member. Any exception,
        /// such as a lamp with an empty driver list or a null CurrentGroup, returns null.
        /// </summary>
        private List<LampDriverDetails> GetDriverBllDaliInterface (string IdLamp)
    {
        try
        {
            if (IdLamp != null)
            {

                    foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    if((lamp.IdLamp== IdLamp)&& (lamp.ListLampDrivers[0].BllMac != ""))
                        {
                            return lamp.ListLampDrivers;                                                                  
                        }
                return null;
            }

            if (CurrentGroup != null)
            {
                foreach (LampDetails lamp in CurrentGroup.DevicesInGroup)
                {
                    if (lamp.ListLampDrivers[0].BllSName.ToUpper() != "BLL DALI")
                    {
                        return lamp.ListLampDrivers;
                    }
                }
            }



            // Reached when no group member passed the check above; the recursive call takes the id
            // branch with the first member's IdLamp.
            if (CurrentGroup.DevicesInGroup.Count > 0)
                {
                    return GetDriverBllDaliInterface(CurrentGroup.DevicesInGroup[0].IdLamp);
                }

             

            return null;
        }
        catch (Exception e)
        {
            return null;
        }
    }

        /// <summary>
        /// Uses the same match as the id path of GetDriverBllDaliInterface: the first network lamp
        /// with this id whose first driver has a non-empty BllMac. It returns that first driver's
        /// BllAddress, or "" when nothing matches or a lookup throws.
        /// </summary>
        private string GetAddressBllDaliInterface(string IdLamp)
        {
            try
            {
                foreach (LampDetails lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    if (lamp.IdLamp == IdLamp && lamp.ListLampDrivers[0].BllMac != "")
                    {
                        return lamp.ListLampDrivers[0].BllAddress;
                    }
                }
                return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// The parameter hides the CurrentGroup field. For each group member whose first driver is
        /// named "BLL DALI", ignoring case, it returns the entry from the network list with the
        /// same id and a non-empty first-driver MAC, not the group member itself. Callers always
        /// get a non-null object and must tell the fallback apart by its contents.
        /// </summary>
        private LampDetails GetBllDaliInterface (Group CurrentGroup)
        {
            try
            {
                foreach (LampDetails lamp in CurrentGroup.DevicesInGroup)
                {
                    if (lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                    {
                        foreach (LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                        {

                            if (TempLamp.IdLamp == lamp.IdLamp && TempLamp.ListLampDrivers[0].BllMac != "")
                            {

                                return TempLamp;

                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {

            }
            // Reached both when nothing matches and after an exception, because the catch falls
            // through to this line.
            return new LampDetails();
        }

        /// <summary>
        /// Returns the text between the last '[' and the ']' that follows it. Scanning from the
        /// end, characters are collected only after a ']' has been seen, and the scan stops at '['.
        /// Tracing "Relax [Lamp1]": ']' at index 12 sets the flag, indexes 11 to 7 give "1pmaL"
        /// with j = 5, and '[' at index 6 stops the loop. Text after the ']' is ignored, and with
        /// no ']' nothing is collected, which passes j = 0.
        /// </summary>
        private string GetLampNameByStoredScene(string StoredSceneName)
        {
            try
            {
                byte[] temp_Char = new byte[StoredSceneName.Length];
                byte[] temp_Char2 = new byte[StoredSceneName.Length];
                int i, j = 0, k, r;
                bool flag = false;
                if (StoredSceneName != "")
                {
                    for (i = StoredSceneName.Length - 1; i >= 0; i--)
                    {
                        if ((byte)StoredSceneName[i] == (byte)'[')
                            break;
                        // The ']' test comes after the copy, so the bracket itself is not copied
                        // but every character to its left is, until '['. With no '[' at all,
                        // copying runs to the start of the string.
                        if (flag)
                            temp_Char[j++] = (byte)StoredSceneName[i];
                        if ((byte)StoredSceneName[i] == (byte)']')
                            flag = true;
                    }

                    k = 0;
                    // The characters were gathered right to left, so this loop reverses them;
                    // "1pmaL" becomes "Lamp1".
                    for (r = j - 1; r >= 0; r--)
                    {
                        temp_Char2[k] = temp_Char[r];
                        k++;
                    }
                    return App.Bluetooth.BytesToString(temp_Char2, j);
                }
                else
                    return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }
        /// <summary>
        /// Timer callback that acts only while this page's ClassId is registered in
        /// App.Timersubscribers. BeginInvokeOnMainThread only queues ManageCommandsBuffer, so
        /// canstoptimer is read right after queuing and not after the queued call has finished. Its
        /// value, not this method's, comes from App.CheckTimerEnd.
        /// </summary>
        public bool tick_MasterTimerRefresh ()
        {
            if (App.Timersubscribers.Contains(this.ClassId))
            {
                try
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                    ManageCommandsBuffer();
                    });


                // The timer is released only when no command is queued and every control reports
                // Isreleased. Clearing timerrunning lets StartTimer register the callback again
                // later.
                if (canstoptimer)
                {
                    timerrunning = false;
                    App.StopTimerForSubscriber(this.ClassId);
                }
            }
            catch
            {
                    // Any exception set it to false.
                    timerrunning = false;
                }
            }


            return App.CheckTimerEnd();
        }
        
        /// <summary>
        /// Sends at most two commands per tick, always from the head of lstControlsPendingData.
        /// When the queue was empty on entry, the second send lets a fresh change go out in the
        /// same tick it was found. Example: with an empty queue and control A changed, the first
        /// send does nothing, A is queued, then A is sent. With B already queued, B is sent and A
        /// waits for the next tick. There is no await in it, so it runs to completion
        /// synchronously.
        /// </summary>
        public async void ManageCommandsBuffer()
        {
            ICUstomControl ctrl = null;

            bool NoPendingCommandsBefore = false;

                if (lstControlsPendingData.Count == 0)
                    NoPendingCommandsBefore = true;

                CheckListAndSend(ref ctrl);
                AddPendingCommands();

                if (NoPendingCommandsBefore)
                    CheckListAndSend(ref ctrl);
        }
        /// <summary>
        /// First-in first-out: the head control's command is sent, then the control is removed from
        /// the queue. Remove takes out the first equal entry, which is the head just sent.
        /// </summary>
        private void CheckListAndSend(ref ICUstomControl ctrl)
        {
            if (lstControlsPendingData.Count > 0)
            {
                ctrl = lstControlsPendingData[0];
                SendCommand(ctrl);
                lstControlsPendingData.Remove(ctrl);
            }
        }
        /// <summary>
        /// Queue order follows the order of lstCustomControls. Clearing isChanged means one change
        /// is queued once, but a control that changes again while still queued is added a second
        /// time.
        /// </summary>
        private void AddPendingCommands()
        {
            foreach (ICUstomControl control in lstCustomControls)
            {
                if (control.isChanged)
                {
                    lstControlsPendingData.Add(control);
                    control.isChanged = false;
                }
            }
        }

        /// <summary>
        /// False while any command is still queued or any control has Isreleased false. A null or
        /// empty control list counts as stoppable.
        /// </summary>
        public bool canstoptimer
        {
            get { if (lstControlsPendingData.Count > 0) return false;
                if (lstCustomControls != null && lstCustomControls.Count > 0)
                {
                    foreach (ICUstomControl cntrl in lstCustomControls)
                    {
                        if (cntrl.Isreleased == false)
                            return false;
                    }
                }
                return true; }
        }
        /// <summary>
        /// timerrunning stops the callback from being registered twice for this page. It is set
        /// back to false by the tick when the timer stops or when the tick throws.
        /// </summary>
        public void StartTimer()
        {
            if (!timerrunning)
            {
                App.StartTimer(tick_MasterTimerRefresh, this.ClassId);
                timerrunning = true;
            }
        }

        /// <summary>
        /// Builds an offline demo lamp with three drivers, of which only the first has
        /// BllDeviceType set. It selects driver 0 and puts the wait indicator, canvas, buttons and
        /// error label into their ready state without any Bluetooth work.
        /// </summary>
        private void Initsample()
        {
            SelectedLamp = new LampDetails(true);
            SelectedLamp.LampName = "DEMO Lamp";
            LampDriverDetails dd = new LampDriverDetails();
            dd.BllSName = "A04_TesG";
            dd.BllDeviceType = AppResources.txtType_TW;
            dd.BllDeviceModel = AppResources.txtType_TW;
            LampDriverDetails dd2 = new LampDriverDetails();
            dd2.BllSName = "A05_TesD";
            dd2.BllDeviceModel = AppResources.txtType_RGB;
            LampDriverDetails dd3 = new LampDriverDetails();
            dd3.BllSName = "A05_TesW";
            dd3.BllDeviceModel = AppResources.txtType_W;
            SelectedLamp.ListLampDrivers.Add(dd);
            SelectedLamp.ListLampDrivers.Add(dd2);
            SelectedLamp.ListLampDrivers.Add(dd3);
            currentdriver = 0;
            btnSwitch.IsVisible = true;
            this.WaitIndicator.IsRunning = false;
            this.canvasView.IsVisible = true;
            lblLampName.Text = lblLampNameLandPhone.Text = SelectedLamp.LampName;
            this.btnRefresh.IsVisible = false;
            this.btnBack.IsVisible = true;
            imgLamp.Source = "suspension.png";
            lblMsgError.Text = "";
            lblMsgError.IsVisible = false;
        }
        /// <summary>
        /// isStrartIntialization blocks re-entry. Because the method awaits TryToConnect, a second
        /// call made while a connection is pending returns at once. Initgraphics runs before
        /// connecting and again after a successful connection, which rebuilds the controls. Each
        /// rebuild clears lstCustomControls, so new controls replace the earlier ones. With
        /// Bluetooth off, the canvas is hidden and the refresh and back buttons are shown with
        /// txtError_002. A lamp with no drivers leads to AlertErrorBLE(true), and a failed
        /// connection leads to AlertErrorBLE(false).
        /// </summary>
        public async void InitApplication()
        {
            try
            {
                
                if (!isStrartIntialization)
                {
                    isStrartIntialization = true;

                    // Called before the sample check, so Bluetooth setup also happens in demo
                    // mode.
                    InitBluetooth();
                    if (isSample == false)
                    {
                        Initgraphics();
                        if (App.Bluetooth.IsBleStateOn == true)
                        {
                            Boolean flag = false;
                            if (SelectedLamp.ListLampDrivers.Count > 0)
                            {
                                // When the first driver is a "BLL DALI" interface, the connection
                                // is made with the driver list returned by
                                // GetDriverBllDaliInterface for this lamp's id instead of the
                                // lamp's own drivers. The second argument is true when no existing
                                // connection is known.
                                if (SelectedLamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                {
                                    if (IsDaliInterfaceAlreadyConnected() == false)
                                        flag = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), true);
                                    else
                                        flag = await TryToConnect(GetDriverBllDaliInterface(SelectedLamp.IdLamp), false);
                                }
                                else if (App.Bluetooth.ConnectedDevice == null)
                                    flag = await TryToConnect(SelectedLamp.ListLampDrivers, true);
                                else
                                    flag = await TryToConnect(SelectedLamp.ListLampDrivers, false);

                                if (flag)
                                {
                                    Initgraphics();
                                    ManageSwitchButton();
                                    // Only runs after a successful connection, so the level is
                                    // worked out from channel values the connection path has had a
                                    // chance to refresh.
                                    if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                                        GetDimmerLampOff();
                                }
                                else
                                    AlertErrorBLE(false);
                            }
                            else
                                AlertErrorBLE(true);
                        }
                        else
                        {
                            this.canvasView.IsVisible = false;
                            this.WaitIndicator.IsRunning = false;
                           
                            this.btnRefresh.IsVisible = true;
                            this.btnBack.IsVisible = true;
                         
                            this.lblMsgError.Text = AppResources.txtError_002;
                            this.lblMsgError.IsVisible = true;
                        }
                    }
                    else
                    {
                        Initgraphics();
                        ManageSwitchButton();
                    }
                    // Reached on every path that does not throw; the catch below resets the flag
                    // on the others.
                    isStrartIntialization = false;
                }
            }
            catch (Exception e) { isStrartIntialization = false; }
        }

    

        /// <summary>
        /// Acts only when the first driver reports IsDriverOn == 0. It derives
        /// DimmerValueBeforeSwitchOff as a percentage from the stored channel values, chosen by
        /// comparing BllDeviceType with the localised type strings. It then redraws the controls
        /// and sets the scene label to its ON text. A device type matching none of the branches
        /// keeps its previous level but still gets the redraw and label.
        /// </summary>
        public void GetDimmerLampOff()
        {
            try
            {
                if (SelectedLamp.ListLampDrivers[0].IsDriverOn == 0)
                {
                    if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_W)
                    {

                        // Integer division: a BllWhiteValue of 734 gives 73.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BllWhiteValue / 10;
                    }
                    // Tunable White.
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_TW)
                    {
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        // The level is the red and green sum scaled to percent, rounded up, then
                        // capped. Example: red 200 and green 100 give 30000 / 255 = 117, remainder
                        // 165, so 118, capped to 100. Red 51 and green 0 give exactly 20 with no
                        // remainder, so 20 stays.
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = (SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100 / 255;
                        if ((decimal)(SelectedLamp.ListLampDrivers[0].RedValue + SelectedLamp.ListLampDrivers[0].GreenValue) * 100 % 255 > 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                    }
                    //RGB.
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGB)
                    {
                        // The maximum is taken over the colour channels only. The level held on
                        // entry is kept when every channel and the white channel are zero.
                        int StoredLevel = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff;
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 0;
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
                        // The remainder is taken before the level is replaced by the quotient, so
                        // any fractional part rounds up. A brightest channel of 128 gives 12800 /
                        // 255 = 50, remainder 50, so 51.
                        decimal temp = (decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 % 255;
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;
                        if (temp > 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        // The white fallback rounds down, unlike the colour path: white 128 gives
                        // 50. If that is also 0, the level held on entry is restored.
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = StoredLevel;

                    }
                    else if (SelectedLamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_RGBW)
                    {
                        // Same steps as the RGB branch: the brightest of red, green and blue is
                        // scaled to a rounded-up percent. White is used only when the colour
                        // channels give zero, and the entry level when white is zero too.
                        int StoredLevel = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff;
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 0;
                        if (SelectedLamp.ListLampDrivers[0].RedValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].RedValue;
                        if (SelectedLamp.ListLampDrivers[0].GreenValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].GreenValue;
                        if (SelectedLamp.ListLampDrivers[0].BlueValue > SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].BlueValue;
                        decimal temp = (decimal)SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 % 255;
                        SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff * 100 / 255;
                        if (temp > 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff++;
                        // Channel values above 255 scale past 100; for example, 256 gives 100
                        // remainder 100, so 101, which this cap holds at 100.
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff > 100)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = 100;
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = SelectedLamp.ListLampDrivers[0].WhiteValue * 100 / 255;
                        if (SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff == 0)
                            SelectedLamp.ListLampDrivers[0].DimmerValueBeforeSwitchOff = StoredLevel;

                    }



                    // Runs only in the driver-off case, after DimmerValueBeforeSwitchOff has been
                    // set, so the redraw reflects the new level.
                    RefreshControlDisplayed(true, true);

                    lblScene_4.Text = AppResources.txtScene_4_ON;
                }
            }
            catch (Exception e)
            {

            }
        }
        /// <summary>
        /// Shows the switch button with the icon of the driver type that would be displayed next,
        /// or hides it. The step is 1 in portrait and 2 in landscape, where Initgraphics can place
        /// two controls side by side. An exception leaves the button as it was.
        /// </summary>
        public void ManageSwitchButton()
        {
            try
            {
                int i = 1;
                if (LandScape)
                    i = 2;
                if (SelectedLamp.ListLampDrivers != null && SelectedLamp.ListLampDrivers.Count > 1)
                {
                    // In landscape with two or fewer drivers, every driver already has a control
                    // on screen, so there is nothing to switch to.
                    if (!(LandScape && SelectedLamp.ListLampDrivers.Count <= 2))
                    {

                        // Two drivers with the current one WWDirect or WWIndirect are handled as
                        // one pair, so the button is hidden.
                        if (!(SelectedLamp.ListLampDrivers.Count == 2 && (SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect)))
                        {
                            ControlDriver nextcntrl = ControlDriver.Unknow;
                            int indx = 0;
                            // A WW driver is stepped over together with its partner, hence the
                            // extra 1. For example, landscape with current driver 1 of type WW
                            // gives index 1 + 2 + 1 = 4.
                            if (SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[currentdriver].ControlType == ControlDriver.WWIndirect)
                                indx = currentdriver + i + 1;
                            else
                                indx = currentdriver + i;
                            // An index past the end wraps only to driver 0, not around by modulo.
                            // For example, four drivers in portrait with current driver 3 gives
                            // index 4, so driver 0's type is shown.
                            if (indx < SelectedLamp.ListLampDrivers.Count)
                                nextcntrl = SelectedLamp.ListLampDrivers[indx].ControlType;
                            else
                                nextcntrl = SelectedLamp.ListLampDrivers[0].ControlType;

                            btnSwitch.IsEnabled = true;
                            btnSwitch.IsVisible = true;
                            switch (nextcntrl)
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
                                // An unknown type keeps the previous image but leaves the button
                                // enabled and visible.
                                default:

                                    break;
                            }
                        }
                        else
                            btnSwitch.IsVisible = false;
                    }
                    else
                        btnSwitch.IsVisible = false;
                }
                else
                    btnSwitch.IsVisible = false;
            }
            catch (Exception e) { }
        }
        /// <summary>
        /// Sizes the circular control and the five grid rows rw0 to rw4 from ScreenW and ScreenH,
        /// which are in layout units. Centres and maxsize are multiplied by App.ScreenDensity to
        /// get canvas pixels. Landscape may show a second driver's control beside the first, with
        /// the circle at 60% of the height. Portrait shows one control at 90% of the width. On any
        /// exception the previous layout and controls are left in place.
        /// </summary>
        private void Initgraphics()
        {
            try
            {
                double wantedsize = 1;
                double sprrw = spacerow; // Value in pixel. Same dimension as ScreenW, ScreenH returned by XAMARIN, i.e no mupltiplication by Density value.
                double spctcr = 0; // To split components center.
                float h = 0; // Height component center.
                float wantedsizepx = 0;
                // -1 means no second control; InitDisplayedControl is then called only once.
                currentdriver2 = -1;
                int otherdriver = 1;
                int txtdiv = 3;
                int lbdiv = 5;
                // spctcr sets how much height moves from rw1 into rw2, the circle row: a quarter
                // of wantedsize on tablets and half on phones.
                if (Device.Idiom == TargetIdiom.Tablet)
                    spctcr = 4;
                else
                    spctcr = 2;
                if (ScreenW > ScreenH)
                {
                    // With no drivers, currentdrivertype keeps whatever value it had before.
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    // cdr is the candidate second driver. When the current driver is WW and any
                    // later driver is also WW, it moves one more step past the pair. For example,
                    // drivers [WWDirect, WWIndirect, RGB] with current driver 0 give cdr = 2, the
                    // RGB driver.
                    int cdr = currentdriver + otherdriver;
                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {
                        for (int i = cdr; i < SelectedLamp.ListLampDrivers.Count; i++)
                        {
                            if (SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWDirect || SelectedLamp.ListLampDrivers[i].ControlType == ControlDriver.WWIndirect)
                            {
                                cdr++;
                                break;
                            }
                        }
                    }
                    // With exactly two non-WW drivers and the current one last, the second control
                    // wraps to driver 0. For example, current driver 1 gives cdr 2, so
                    // currentdriver2 becomes 0.
                    if (cdr < SelectedLamp.ListLampDrivers.Count)
                        currentdriver2 = cdr;
                    else if (SelectedLamp.ListLampDrivers.Count == 2 && currentdrivertype != ControlDriver.WWDirect && currentdrivertype != ControlDriver.WWIndirect)
                        currentdriver2 = 0;
                    wantedsizepx = (float)(ScreenH * 0.6); // 60% of the height of the screen. That's for circle graphic only. 
                    maxsize = (float)(wantedsizepx * App.ScreenDensity);
                    if (Device.Idiom == TargetIdiom.Tablet)
                    {
                        imgLamp.IsVisible = false;
                        lblLampName.IsVisible = false;
                        lblLampNameLandPhone.IsVisible = true;
                        sprrw = 0;
                        // Tablets drop the spacer rows and split the height left after the circle
                        // evenly. With ScreenH 800 the circle is 480, wantedsize is 160 and h =
                        // (400 - 160) × density = 240 × density, half the circle size. The phone
                        // formula below reaches the same h, because wantedsize there is reduced by
                        // spacerow and spacerow is added back.
                        wantedsize = (float)((ScreenH - wantedsizepx) / 2);
                        h = (float)((ScreenH * App.ScreenDensity / 2) - (wantedsize * App.ScreenDensity));
                    }
                    else
                    {
                        imgLamp.IsVisible = true;
                        lblLampName.IsVisible = true;
                        lblLampNameLandPhone.IsVisible = false;

                        wantedsize = (float)((ScreenH - wantedsizepx - 2 * sprrw) / 2);
                        h = (float)((ScreenH * App.ScreenDensity / 2) - ((wantedsize + spacerow) * App.ScreenDensity));
                    }
                    if (currentdriver2 > -1)
                    {
                        // Two controls are centred at one quarter and three quarters of the width,
                        // and a single control at half the width.
                        Center = new SKPoint(App.ScreenDensity * ((float)ScreenW) / 4, h);
                        Center2 = new SKPoint(App.ScreenDensity * ((float)ScreenW) * 0.75f, h);
                    }
                    else
                        Center = new SKPoint(App.ScreenDensity * ((float)ScreenW) / 2, h);

                    // In each branch the rows add up to ScreenH. On a phone, two spacers + 2 ×
                    // (wantedsize − wantedsize/4) + (circle + wantedsize/2) = two spacers + circle
                    // + 2 × wantedsize. For example, wantedsize 150 gives rw1 = rw3 = 112.5 and
                    // rw2 = circle + 75.
                    if (SelectedLamp.ListLampDrivers.Count > 1)
                    {
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect
                            || (currentdriver2 > -1 && (SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect || SelectedLamp.ListLampDrivers[currentdriver2].ControlType == ControlDriver.WWIndirect)))
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {

                                rw0.Height = (GridLength)(sprrw);
                                rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr);
                                rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);


                                rw3.Height = (GridLength)(wantedsize);
                                rw4.Height = (GridLength)(sprrw);
                            }
                            else
                            {
                                rw0.Height = (GridLength)(sprrw);
                                rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                                rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                                rw3.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                                rw4.Height = (GridLength)(sprrw);
                            }
                        }
                        else
                        {
                            if (Device.Idiom == TargetIdiom.Tablet)
                            {
                                rw0.Height = (GridLength)(sprrw);
                                rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr);
                                rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                                rw3.Height = (GridLength)(wantedsize);
                                rw4.Height = (GridLength)(sprrw);
                            }
                            else
                            {
                                rw0.Height = (GridLength)(sprrw);
                                rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                                rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                                rw3.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                                rw4.Height = (GridLength)(sprrw);
                            }
                        }

                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 1)
                    {
                        // A single WW driver gets rows with no shift: wantedsize, then the circle,
                        // then wantedsize.
                        if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                        {
                            rw0.Height = (GridLength)(sprrw);
                            rw1.Height = (GridLength)(wantedsize);
                            rw2.Height = (GridLength)(wantedsizepx);
                            rw3.Height = (GridLength)(wantedsize);
                            rw4.Height = (GridLength)(sprrw);
                        }
                        else if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            rw0.Height = (GridLength)(sprrw);
                            rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr);
                            rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                            rw3.Height = (GridLength)(wantedsize);
                            rw4.Height = (GridLength)(sprrw);
                        }
                        else
                        {
                            rw0.Height = (GridLength)(sprrw);
                            rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                            rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                            rw3.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                            rw4.Height = (GridLength)(sprrw);
                        }

                    }
                    else if (SelectedLamp.ListLampDrivers.Count == 0)
                    {
                        if (Device.Idiom == TargetIdiom.Tablet)
                        {
                            rw0.Height = (GridLength)(sprrw);
                            rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr);
                            rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                            rw3.Height = (GridLength)(wantedsize);
                            rw4.Height = (GridLength)(sprrw);
                        }
                        else
                        {
                            rw0.Height = (GridLength)(sprrw);
                            rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                            rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                            rw3.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                            rw4.Height = (GridLength)(sprrw);
                        }
                    }
                }
                else
                {
                    if (SelectedLamp.ListLampDrivers.Count > 0)
                        currentdrivertype = SelectedLamp.ListLampDrivers[currentdriver].ControlType;
                    // In portrait the circle is 90% of the width, and the rows below still add up
                    // to ScreenH.
                    wantedsizepx = (float)(ScreenW * 0.9);
                    maxsize = (float)(wantedsizepx * App.ScreenDensity);
                    wantedsize = (float)((ScreenH - wantedsizepx - 2 * sprrw) / 2);
                    imgLamp.IsVisible = true;
                    lblLampName.IsVisible = true;
                    lblLampNameLandPhone.IsVisible = false;
                    h = (float)((ScreenH * App.ScreenDensity / 2) - ((wantedsize + spacerow) * App.ScreenDensity));
                    Center = new SKPoint(App.ScreenDensity * ((float)ScreenW) / 2, h);
                    // Narrower screens pass larger divisors, 5 and 8, to the control constructors
                    // as txtdivisor and lbldivisor.
                    if (ScreenW < 1024)
                    {
                        txtdiv = 5;
                        lbdiv = 8;
                    }
                    if (currentdrivertype == ControlDriver.WWDirect || currentdrivertype == ControlDriver.WWIndirect)
                    {

                        rw0.Height = (GridLength)(sprrw);
                        rw1.Height = (GridLength)(wantedsize);
                        rw2.Height = (GridLength)(wantedsizepx);
                        rw3.Height = (GridLength)(wantedsize);
                        rw4.Height = (GridLength)(sprrw);
                    }
                    else
                    {
                        rw0.Height = (GridLength)(sprrw);
                        rw1.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                        rw2.Height = (GridLength)((wantedsizepx) + wantedsize / spctcr);
                        rw3.Height = (GridLength)(wantedsize - wantedsize / spctcr / 2);
                        rw4.Height = (GridLength)(sprrw);

                    }
                }
                // Example: maxsize 1200 pixels gives maxradius 580, and CircleDistance is that
                // radius split by RadiusDivisor.
                maxradius = (float)maxsize / 2 - 20;
                CircleDistance = maxradius / RadiusDivisor;
                // Controls are rebuilt on every layout, so only the new ones are scanned
                // afterwards by AddPendingCommands and canstoptimer.
                lstCustomControls.Clear();
                InitDisplayedControl(Center, currentdriver, txtdiv, lbdiv);
                if (currentdriver2 > -1)
                    InitDisplayedControl(Center2, currentdriver2, txtdiv, lbdiv);
            }
            catch (Exception e)
            {

            }
        }

      
        /// <summary>
        /// currentdrivertype is set to TW before the switch, so a TWControl is built for whichever
        /// driver index is passed. The field keeps TW afterwards for any code that reads it.
        /// IsEditMode only changes the last constructor argument; the edit-mode dimmer and TW
        /// values are passed in both cases.
        /// </summary>
        private void InitDisplayedControl(SKPoint cntrlcenter, int cntrldriver, int txtdivisor = 4, int lbldivisor = 5)
        {
            try
            {
                currentdrivertype = ControlDriver.TW;
                ICUstomControl cntrl = null;
                switch (currentdrivertype)
                {
                    case ControlDriver.RGB:
                        cntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.RGBW:
                        cntrl = new RGBControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                    case ControlDriver.TW:
                        if (!IsEditMode)
                            cntrl = new TWControl(maxradius, cntrlcenter, CircleDistance, canvasView, SelectorDivisor, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor, DimmerValueForEditMode, TwValueForEditMode,false);
                        else
                            cntrl = new TWControl(maxradius, cntrlcenter, CircleDistance, canvasView, SelectorDivisor, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor, DimmerValueForEditMode, TwValueForEditMode,true);
                        break;
                    case ControlDriver.W:
                        cntrl = new BaseControl(maxradius, cntrlcenter, CircleDistance, canvasView, maxangle, arccolor, SelectedLamp.ListLampDrivers[cntrldriver], txtdivisor, lbldivisor);
                        break;
                }
                // The new control joins lstCustomControls before its LocationChanged event is
                // wired to Cntrl_LocationChanged. Any exception here is swallowed, which leaves
                // the control list as it was at the point of failure.
                lstCustomControls.Add(cntrl);
                cntrl.LocationChanged += Cntrl_LocationChanged;
            }
            catch (Exception e) { }
        }
    }
}
