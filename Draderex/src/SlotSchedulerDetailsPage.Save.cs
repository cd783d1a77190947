/*
 * Handles saving on a scheduler-slot details page. The user can pick a dynamic scene as the light
 * action, and the code turns the chosen weekdays, times and destinations into SlotScheduler
 * entries. It merges those entries as text into the current network's scheduler
 * ConfigurationString and then starts the MQTT send. A save runs from
 * NavigationBar_btnSave_EventClick to SaveSlotsScheduler, which fills SlotSchedulerList, calls
 * RemoveSlotSelectedFromScheduler first when an existing rule is being updated, and then calls
 * CreateSlotsSchedulerMessage, which rewrites the string, copies it into ListCommands and calls
 * TryToMqttConnect. The methods share page state: ListDaysWeek, SlotDestinationList,
 * SlotSchedulerList, ListCommands, ConnectionState, the loading-popup flag, the Alert popup, and
 * the edit icons whose visibility records which light action is chosen. Exceptions are caught
 * inside each method and mostly ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class SlotSchedulerDetailsPage : ContentPage
    {
        #region --- Gestione Eventi  ---

        /// <summary>
        /// Selects the dynamic scene as the light action; it excludes the scene and dimmer options.
        /// SaveSlotsScheduler and CreateSlotsSchedulerMessage tell which option is active only from
        /// which edit icon (imgEditDynamicScene, imgEditScene, imgEditDimmer) is visible, so these
        /// visibility flags are the real selection state, not just decoration.
        /// </summary>
        private async void GridDynamicScene_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The highlighted background color doubles as the selected flag. When the grid
                // already has it, a second tap does nothing, so the animation and the reset of the
                // other options run only when the selection actually changes.
                if (GridDynamicScene.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    // Fades to a quarter opacity over 125 ms, swaps the visuals, then fades back
                    // to full opacity further down, so the switch happens while the grid is
                    // dimmed.
                    await GridDynamicScene.FadeTo(0.25, 125, Easing.CubicIn);

                    imgDynamicScene.Source = "check.png";
                    lblDynamicScene.IsVisible = true;
                    imgEditDynamicScene.IsVisible = true;
                    GridDynamicScene.BackgroundColor = Color.FromHex("#88FFFFFF");

                    // Scene and dimmer are cleared and their edit icons hidden. If imgEditScene or
                    // imgEditDimmer stayed visible, the ordinary save path would still write a
                    // scene or dimmer light value.
                    imgScene.Source = "";
                    lblScene.IsVisible = false;
                    imgEditScene.IsVisible = false;
                    GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgDimmer.Source = "";
                    lblDimmer.IsVisible = false;
                    imgEditDimmer.IsVisible = false;
                    GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridDynamicScene.FadeTo(1, 125, Easing.CubicIn);

                    // Save becomes available once a light action is chosen; SaveSlotsScheduler
                    // disables it again after starting a send.
                    NavigationBar.IsSaveEnabled = true;

                    // The destination picker is disabled and dimmed to 0.1 opacity while the
                    // dynamic scene is selected; AlertErrorBLE dims the same two labels.
                    imgWhere.IsEnabled = false;
                    boxWhere.IsEnabled = false;
                    lblWhere.IsEnabled = false;
                    imgWhere.Opacity = 0.1;
                    lblWhere.Opacity = 0.1;
                }
            }
            catch (Exception excp)
            {
                // A failure during the animation or the property changes is swallowed, leaving the
                // three grids in whatever state they had reached.
                string test = excp.Message;
            }
        }
		#endregion

		#region --- Eventi Generated Page  ---


		/// <summary>
		/// Save button handler. SaveSlotsScheduler is async void, so this call returns at its first
		/// await and cannot see later failures; SaveSlotsScheduler catches and reports its own
		/// errors.
		/// </summary>
		private void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
        {
            try
            {
                SaveSlotsScheduler();
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }
        /// <summary>
        /// Validates the selection and turns the chosen days and destinations into SlotScheduler
        /// entries in SlotSchedulerList. It hands them to CreateSlotsSchedulerMessage, which writes
        /// them into the network's configuration string and starts the send. A dynamic scene takes
        /// its own branch that also adds closing entries; any other action gets one entry per day
        /// and destination.
        /// </summary>
        public async void SaveSlotsScheduler()
        {
            try
            {
                // IsOk collects both checks, so a missing day or a missing destination each blocks
                // the save; the second check runs even when the first has failed.
                bool IsOk = true;

                if (ListDaysWeek.Count == 0)
                {
                    IsOk = false;
                    // An alert is pushed only when Alert is null. If an earlier AlertPopup is
                    // still referenced, the save is blocked without a message; the destination
                    // check uses the same guard.
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtDaySelectionError, false, true);
                        await Navigation.PushPopupAsync(Alert);
                    }
                }

                // A dynamic-scene destination needs no entry in SlotDestinationList; every other
                // case needs at least one destination.
                if (SlotDestinationList.Count == 0 && isDynamicSceneDestination == false)
                {
                    IsOk = false;
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtScheduleDestSelectionError, false, true);
                        await Navigation.PushPopupAsync(Alert);
                    }
                }
                else if (TemporaryDynamicScene != null)
                {
                    // With a dynamic scene loaded and valid days, an entry named after the scene's
                    // BllMasterName in the current network is appended. This gives the
                    // dynamic-scene loop below a destination to iterate over even when the user
                    // chose none.
                    if (IsOk == true)
                    {
                        SlotSchedulerDestination TemporaryDynamicSceneInList = new SlotSchedulerDestination();
                        TemporaryDynamicSceneInList.GroupName = TemporaryDynamicScene.BllMasterName;
                        TemporaryDynamicSceneInList.IdNetwork = App.CurrentConfiguration.IDNetwork;
                        SlotDestinationList.Add(TemporaryDynamicSceneInList);
                    }
                }

                if (IsOk == true)
                {
                    // bLoadingPopupEnabled keeps a single loading popup on screen. The flag is
                    // cleared wherever popups are popped: TryToMqttConnect, AlertErrorBLE and the
                    // catch below.
                    if (bLoadingPopupEnabled == false)
                    {
                        bLoadingPopupEnabled = true;
                        // The two popups differ only in the text for a remote or a local gateway
                        // connection.
                        if (IsRemote == true)
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll, false);
                        else
                            LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);
                        await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                    }

                    // Dynamic-scene path. It runs only when the scene is the destination, its edit
                    // icon marks it as the active action and a scene object is loaded. It returns
                    // early, so the ordinary path below is skipped.
                    if (isDynamicSceneDestination == true && imgEditDynamicScene.IsVisible == true && TemporaryDynamicScene != null)
                    {
                        // TemporarySlotEnd holds the closing entry built after each main entry.
                        // bAddDay marks that the following weekday must also be processed when the
                        // message is built.
                        SlotScheduler TemporarySlotEnd = null;
                        bool bAddDay = false;

                        // The list is rebuilt on each save, so entries from an earlier attempt are
                        // not written again.
                        SlotSchedulerList.Clear();
                        // Days reached only by closing entries are gathered here and merged into
                        // ListDaysWeek after the loops, because adding to a List inside its own
                        // foreach throws an InvalidOperationException.
                        List<string> ListDaysWeekTmp = new List<string>();
                        foreach (String Day in ListDaysWeek)
                        {
                            foreach (var SetSlot in SlotDestinationList)
                            {
                                SlotScheduler Slot = new SlotScheduler();
                                // DayCode is the numeric weekday from GetDayCode (Sunday 0 to
                                // Saturday 6) stored as text.
                                Slot.DayCode = GetDayCode(Day).ToString();
                                // TimeSpan.ToString gives "hh:mm:ss", so cutting the last three
                                // characters keeps "hh:mm"; for example 08:30:00 becomes "08:30".
                                Slot.TimeStart = TimeStart.Time.ToString().Substring(0, TimeStart.Time.ToString().Length - 3);
                                Slot.TimeEnd = TimeEnd.Time.ToString().Substring(0, TimeEnd.Time.ToString().Length - 3);
                                // The main dynamic-scene entry carries the light value "a000";
                                // RemoveSlotSelectedFromScheduler uses the same value to find its
                                // closing entry.
                                if (imgEditDynamicScene.IsVisible == true)
                                {
                                    Slot.LightValue = "a000";
                                }

                                // Each case fills Destination with a three-digit decimal string.
                                // When a case's condition is not met, or the value is none of 1 to
                                // 3, Destination stays unset.
                                switch (TemporaryDynamicScene.BllSceneDestionation)
                                {
                                    case 1:
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                        {
                                            var AppLamps = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps;
                                            foreach (LampDetails Lamp in AppLamps)
                                            {
                                                // Case 1: a lamp whose name matches this destination
                                                // and whose first driver has the scene's master
                                                // address supplies the code. The code is the hex
                                                // address printed as three decimal digits, so "1A"
                                                // becomes 26 and then "026".
                                                if (Lamp.LampName == SetSlot.GroupName && Lamp.ListLampDrivers[0].BllAddress == TemporaryDynamicScene.BllMasterAddress)
                                                {
                                                    Slot.Destination = int.Parse(TemporaryDynamicScene.BllMasterAddress, NumberStyles.HexNumber).ToString("D3");
                                                }
                                            }
                                        }
                                        break;
                                    case 2:
                                        // Case 2: the group id of this destination's name in the
                                        // current network, padded to three digits, so group 5
                                        // gives "005".
                                        if (TemporaryDynamicScene.BllMasterAddress != "")
                                            Slot.Destination = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(SetSlot.GroupName).ToString("D3");
                                        break;
                                    case 3:
                                        // Case 3 sets "000" only when the master address is
                                        // exactly "FFFF".
                                        if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                        {
                                            Slot.Destination = "000";
                                        }
                                        break;
                                    default:
                                        break;
                                }

                                Slot.IdNetwork = SetSlot.IdNetwork;
                                SlotSchedulerList.Add(Slot);

                                // Each main entry is followed by a closing entry with light value
                                // "a002". An end of 23:59 puts the closing entry at 00:00–00:01 on
                                // the next day, and Saturday (6) wraps to Sunday (0).
                                if (Slot.TimeEnd == "23:59")
                                {
                                    TemporarySlotEnd = new SlotScheduler();
                                    if (Day == AppResources.txtSaturday)
                                    {
                                        TemporarySlotEnd.DayCode = "0";
                                    }
                                    else
                                    {
                                        TemporarySlotEnd.DayCode = (GetDayCode(Day) + 1).ToString();
                                    }
                                    TemporarySlotEnd.TimeStart = "00:00";
                                    TemporarySlotEnd.TimeEnd = "00:01";
                                    TemporarySlotEnd.LightValue = "a002";
                                    TemporarySlotEnd.Destination = Slot.Destination;
                                    TemporarySlotEnd.IdNetwork = SetSlot.IdNetwork;
                                    SlotSchedulerList.Add(TemporarySlotEnd);

                                    bAddDay = true;
                                }
                                else if (Slot.TimeEnd == "23:58")
                                {
                                    // An end of 23:58 gets no closing entry, but the next day is
                                    // still queued.
                                    bAddDay = true;
                                }
                                else
                                {
                                    // Any other end time gets a closing entry on the same day, one
                                    // and two minutes after the end; an end of 18:30 gives 18:31
                                    // to 18:32. The substring length comes from TimeEnd's own
                                    // eight-character text, so five characters are kept.
                                    TemporarySlotEnd = new SlotScheduler();
                                    TemporarySlotEnd.DayCode = GetDayCode(Day).ToString();
                                    TemporarySlotEnd.TimeStart = (TimeEnd.Time.Add(new TimeSpan(0, 1, 0))).ToString().Substring(0, TimeEnd.Time.ToString().Length - 3);
                                    TemporarySlotEnd.TimeEnd = (TimeEnd.Time.Add(new TimeSpan(0, 2, 0))).ToString().Substring(0, TimeEnd.Time.ToString().Length - 3);
                                    TemporarySlotEnd.LightValue = "a002";
                                    TemporarySlotEnd.Destination = Slot.Destination;
                                    TemporarySlotEnd.IdNetwork = SetSlot.IdNetwork;
                                    SlotSchedulerList.Add(TemporarySlotEnd);

                                    bAddDay = false;
                                }

                                // The next weekday's name is queued because
                                // CreateSlotsSchedulerMessage writes only entries whose DayCode
                                // matches a day in ListDaysWeek. This lets a next-day closing
                                // entry reach the string; Saturday ("6") wraps to GetDay(0).
                                if (bAddDay == true)
                                {
                                    if (Slot.DayCode == "6")
                                        ListDaysWeekTmp.Add(GetDay(0));
                                    else
                                        ListDaysWeekTmp.Add(GetDay(Convert.ToInt32(Slot.DayCode) + 1));

                                    bAddDay = false;
                                }
                            }
                        }
                        // Each queued day is added once, and days the user already selected are
                        // skipped.
                        foreach (String Day in ListDaysWeekTmp)
                        {
                            if (!ListDaysWeek.Contains(Day))
                                ListDaysWeek.Add(Day);

                        }

                        // When editing an existing rule, its old entries are removed from the
                        // configuration string first. CreateSlotsSchedulerMessage then appends the
                        // new entries to what remains, so the order of these two calls matters.
                        if (NavigationBar.Title == AppResources.txtUpdateSchedulerRule)
                            RemoveSlotSelectedFromScheduler();

                        CreateSlotsSchedulerMessage();
                        // Save is disabled once the send has been started.
                        NavigationBar.IsSaveEnabled = false;
                        return;
                    }

                    // Ordinary path. With ListSlotNwkGlobal empty, the Contains test below is true
                    // only for an empty IdNetwork, so slots normally get a group destination.
                    ListSlotNwkGlobal = "";

                    SlotSchedulerList.Clear();
                    List<string> lstDaysTmp = new List<string>(ListDaysWeek);
                    foreach (String Day in lstDaysTmp)
                    {
                        foreach (var SetSlot in SlotDestinationList)
                        {
                            SlotScheduler Slot = new SlotScheduler();
                            Slot.DayCode = GetDayCode(Day).ToString();
                            Slot.TimeStart = TimeStart.Time.ToString().Substring(0, TimeStart.Time.ToString().Length - 3);
                            Slot.TimeEnd = TimeEnd.Time.ToString().Substring(0, TimeEnd.Time.ToString().Length - 3);
                            // The light value is "d" plus strDimmerValue when the dimmer is
                            // active, or "s" plus strSceneValue for a scene. With neither edit
                            // icon visible, LightValue stays unset.
                            if (imgEditDimmer.IsVisible == true)
                            {
                                Slot.LightValue = "d" + strDimmerValue;
                            }
                            else if (imgEditScene.IsVisible == true)
                            {
                                Slot.LightValue = "s" + strSceneValue;
                            }

                            if (ListSlotNwkGlobal.Contains(SetSlot.IdNetwork))
                            {
                                Slot.Destination = "";
                            }
                            else
                            {
                                // Destination is the three-digit id of the chosen group within the
                                // slot's own network, which may differ from the current one;
                                // CreateSlotsSchedulerMessage writes only slots of the current
                                // network.
                                Slot.Destination = App.Networks.GetNetworkInfo(SetSlot.IdNetwork).GetGroupIdDec(SetSlot.GroupName).ToString("D3");
                            }
                            Slot.IdNetwork = SetSlot.IdNetwork;
                            SlotSchedulerList.Add(Slot);
                        }
                    }

                    if (NavigationBar.Title == AppResources.txtUpdateSchedulerRule)
                        RemoveSlotSelectedFromScheduler();

                    CreateSlotsSchedulerMessage();
                    NavigationBar.IsSaveEnabled = false;
                }
            }
            catch (Exception excp)
            {
                // Any failure while building or sending closes the loading popups and shows a
                // sending error. Errors while showing that alert are ignored, so this handler does
                // not rethrow.
                string test = excp.Message;
                try
                {
                    if (bLoadingPopupEnabled == true)
                    {
                        bLoadingPopupEnabled = false;
                        await Navigation.PopAllPopupAsync(true);
                    }
                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError, false, true);
                    await Navigation.PushPopupAsync(Alert);
                }
                catch (Exception)
                {
                }
            }
        }
        #endregion

        #region --- Gestione dipendenza ---

        /// <summary>
        /// Clears the error banner and retry button and shows a single loading popup. It also
        /// empties the pending topics and commands and resets ConnectionState to default, which
        /// makes TryToMqttConnect open a new connection task.
        /// </summary>
        public async void InitDraderex()
        {
            try
            {
                lblMsgError.Text = "";
                lblMsgError.IsVisible = false;
                btnRetry.IsVisible = false;

                if (bLoadingPopupEnabled == false)
                {
                    bLoadingPopupEnabled = true;
                    if (IsRemote == true)
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingRemoteBll, false);
                    else
                        LoadingWaitIndicatorPage = new LoadingPopupPage(true, AppResources.txtPleaseWait, AppResources.txtConnectingBll, false);

                    await Navigation.PushPopupAsync(LoadingWaitIndicatorPage);
                }

                ListTopics = "";
                ListCommands = "";

                ConnectionState = CONN_STATE_DEFAULT;
                TryToMqttConnect();
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        /// <summary>
        /// Deletes the entries of SlotSchedulerSelected from the current network's
        /// ConfigurationString. That string is a '|'-separated list of day records; each record
        /// starts with "!#calendar:" and the day code, holds entries of the form "#d" start "a" end
        /// plus a destination and a light value, and ends with "#!". Entries are removed by exact
        /// text replacement, so the text built here must match what CreateSlotsSchedulerMessage
        /// wrote, character for character.
        /// </summary>
        public void RemoveSlotSelectedFromScheduler()
        {
            try
            {                
                String strSchedulerTmp;
                String strSchedulerFinalTmp;
                String strRecordTmptimeEnd = "";
                String[] separators = null;
                // Records are edited in this local array and joined back at the end; the shared
                // string is replaced only once, after all removals.
                separators = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');

                // With no selected rule, nothing is changed.
                if (SlotSchedulerSelected != null)
                {
                    // A dynamic-scene rule is recognised by the localized dynamic-scene text
                    // contained in its LightName.
                    if (SlotSchedulerSelected.LightName.Contains(AppResources.txtDynamicScene))
                    {
                        for (int i = 0; i < separators.Length; i++)
                        {
                            // Only the first record containing the selected DayCode is edited,
                            // because of the break below.
                            if (separators[i].Contains(SlotSchedulerSelected.DayCode))
                            {
                                strSchedulerTmp = "";
                                // For lamp and group targets the Destination is appended as
                                // stored. The network branch reads characters 1 to 3 of it as a
                                // number, so there it holds a one-character prefix and three
                                // digits, and only a zero code becomes "z000".
                                strSchedulerTmp += "#d" + SlotSchedulerSelected.TimeStart + "a" + SlotSchedulerSelected.TimeEnd;
                                if (SlotSchedulerSelected.strDestination == AppResources.txtDynamicSceneLamp)
                                {
                                    strSchedulerTmp += SlotSchedulerSelected.Destination;
                                }
                                else if (SlotSchedulerSelected.strDestination.Contains(AppResources.txtGroup))
                                {
                                    strSchedulerTmp += SlotSchedulerSelected.Destination;
                                }
                                else if (SlotSchedulerSelected.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(SlotSchedulerSelected.Destination.Substring(1, 3)) == 0)
                                {
                                    strSchedulerTmp += "z000";
                                }
                                strSchedulerTmp += SlotSchedulerSelected.LightValue;
                                // String.Replace removes every occurrence of this entry text
                                // within the record.
                                separators[i] = separators[i].Replace(strSchedulerTmp, "");
                                // For a main dynamic entry ("a000"), the closing entry text is
                                // rebuilt the way SaveSlotsScheduler placed it. That is
                                // 00:00–00:01 for an end of 23:59, nothing for 23:58, and
                                // otherwise one and two minutes after the end, each time with
                                // light value "a002".
                                if (SlotSchedulerSelected.LightValue == "a000")
                                {
                                    strRecordTmptimeEnd = "";
                                    if (SlotSchedulerSelected.TimeEnd == "23:59")
                                    {
                                        strRecordTmptimeEnd += "#d00:00a00:01";
                                    }
                                    else if (SlotSchedulerSelected.TimeEnd == "23:58")
                                    {
                                        //Non fare niente
                                    }
                                    else
                                    {
                                        TimeSpan tsStart;
                                        // If TimeEnd does not parse, TryParse leaves tsStart at
                                        // zero and the closing text becomes 00:01–00:02.
                                        TimeSpan.TryParse(SlotSchedulerSelected.TimeEnd, out tsStart);
                                        strRecordTmptimeEnd += "#d" + (tsStart.Add(new TimeSpan(0, 1, 0))).ToString().Substring(0, TimeEnd.Time.ToString().Length - 3) + "a" + (tsStart.Add(new TimeSpan(0, 2, 0))).ToString().Substring(0, TimeEnd.Time.ToString().Length - 3);
                                    }

                                    if (SlotSchedulerSelected.strDestination == AppResources.txtDynamicSceneLamp)
                                    {
                                        strRecordTmptimeEnd += SlotSchedulerSelected.Destination;
                                    }
                                    else if (SlotSchedulerSelected.strDestination.Contains(AppResources.txtGroup))
                                    {
                                        strRecordTmptimeEnd += SlotSchedulerSelected.Destination;
                                    }
                                    else if (SlotSchedulerSelected.strDestination == AppResources.txtDynamicSceneNwk && Convert.ToInt32(SlotSchedulerSelected.Destination.Substring(1, 3)) == 0)
                                    {
                                        strRecordTmptimeEnd += "z000";
                                    }
                                    strRecordTmptimeEnd += "a002";
                                }
                                break;
                            }
                        }                        
                       
                        // The closing entry is removed from the record that holds it: the next
                        // day's record for 23:59, or the same day for any end other than 23:58,
                        // where no closing entry was written.
                        if (SlotSchedulerSelected.TimeEnd == "23:59")
                        {
                            // Index 11 is the first character after the eleven-character prefix
                            // "!#calendar:", so when DayCode carries that prefix this reads the
                            // day digit. Saturday (6) wraps to Sunday's record "!#calendar:0#".
                            if (SlotSchedulerSelected.DayCode.Substring(11, 1) == "6")
                            {
                                for (int j = 0; j < separators.Length; j++)
                                {
                                    if (separators[j].Contains("!#calendar:0#") && separators[j].Contains("a002")  && separators[j].Contains(strRecordTmptimeEnd))
                                    {
                                        separators[j] = separators[j].Replace(strRecordTmptimeEnd, "");
                                    }
                                }
                            }
                            else
                            {
                                for (int j = 0; j < separators.Length; j++)
                                {
                                    // For other days the next day's number is formed, so day 3
                                    // searches "!#calendar:4#".
                                    string strTemp = (Convert.ToInt32(SlotSchedulerSelected.DayCode.Substring(11, 1)) + 1).ToString();
                                    if (separators[j].Contains("!#calendar:" + strTemp + "#") && separators[j].Contains("a002") && separators[j].Contains(strRecordTmptimeEnd))
                                    {                                        
                                        separators[j] = separators[j].Replace(strRecordTmptimeEnd, "");
                                    }
                                }
                            }
                        }
                        else if (SlotSchedulerSelected.TimeEnd != "23:58")
                        {
                            for (int j = 0; j < separators.Length; j++)
                            {
                                if (separators[j].Contains(SlotSchedulerSelected.DayCode) && separators[j].Contains("a002") && separators[j].Contains(strRecordTmptimeEnd))
                                {
                                    separators[j] = separators[j].Replace(strRecordTmptimeEnd, "");
                                }
                            }
                        }

                        // Pieces of 14 characters or fewer are dropped. This removes the empty
                        // piece after a trailing '|' and day records left without entries, such as
                        // "!#calendar:1#!", which is exactly 14 characters. Every kept record is
                        // followed by '|'.
                        strSchedulerFinalTmp = "";
                        foreach (string str in separators)
                        {
                            if (str.Length > 14)
                            {
                                strSchedulerFinalTmp += str + "|";
                            }
                        }
                    }
                    else
                    {
                        // Ordinary rule: in the first record with the selected DayCode, one entry
                        // per destination of the current network is removed. An empty group name
                        // is matched as "z000"; any other group is matched by its three-digit
                        // group id.
                        for (int i = 0; i < separators.Length; i++)
                        {
                            if (separators[i].Contains(SlotSchedulerSelected.DayCode))
                            {
                                foreach (var SlotDest in SlotSchedulerSelected.DestinationList)
                                {
                                    if (SlotDest.IdNetwork == App.CurrentConfiguration.IDNetwork)
                                    {
                                        strSchedulerTmp = "";
                                        strSchedulerTmp += "#d" + SlotSchedulerSelected.TimeStart + "a" + SlotSchedulerSelected.TimeEnd;
                                        if (SlotDest.GroupName != "")
                                        {
                                            strSchedulerTmp += "z" + App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).GetGroupIdDec(SlotDest.GroupName).ToString("D3");
                                        }
                                        else
                                        {
                                            strSchedulerTmp += "z000";
                                        }

                                        strSchedulerTmp += SlotSchedulerSelected.LightValue;
                                        separators[i] = separators[i].Replace(strSchedulerTmp, "");
                                    }
                                }
                                break;
                            }
                        }

                        strSchedulerFinalTmp = "";
                        foreach (string str in separators)
                        {
                            if (str.Length > 14)
                            {
                                strSchedulerFinalTmp += str + "|";
                            }
                        }
                    }
                    // The shared string changes only when a rule was selected; an exception before
                    // this line leaves it untouched.
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = strSchedulerFinalTmp;
                }
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        /// <summary>
        /// Appends each entry of SlotSchedulerList that belongs to the current network to that
        /// network's ConfigurationString. It copies the whole updated string into ListCommands as
        /// the payload, then calls TryToMqttConnect in the wait state. Entries of other networks
        /// are skipped.
        /// </summary>
        public void CreateSlotsSchedulerMessage()
        {
            try
            {
                ListTopics = "";
                ListCommands = "";

                // ListTopics is rebuilt to the scheduler topic followed by ';'.
                ListTopics += App.Settings.strTopicMqttSchedulerTx + ";";

                string strSlotScds = ListSlotNwkGlobal;
                string str;               
                string strRecordtimeEnd = "";
                bool bFlag;

                // This test mirrors the one in SaveSlotsScheduler, so this branch writes exactly
                // the slots that branch produced, including closing entries on days it added to
                // ListDaysWeek.
                if (isDynamicSceneDestination == true && imgEditDynamicScene.IsVisible == true && TemporaryDynamicScene != null)
                {
                    foreach (String Day in ListDaysWeek)
                    {
                        foreach (SlotScheduler Slot in SlotSchedulerList)
                        {                            
                            if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                            {                                
                                // Entries are written grouped by day, in the order of
                                // ListDaysWeek.
                                if (Slot.DayCode == GetDayCode(Day).ToString())
                                {
                                    strRecordtimeEnd = "";
                                    strRecordtimeEnd += "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;                                    
                                    // Case 1 adds 100 to the lamp code, so lamp "026" is written
                                    // as "z126". Case 2 writes the group code unchanged, such as
                                    // "z005", and case 3 writes "z000" when the address is "FFFF".
                                    switch (TemporaryDynamicScene.BllSceneDestionation)
                                    {
                                        case 1:
                                            if (TemporaryDynamicScene.BllMasterAddress != "")
                                            {
                                                strRecordtimeEnd += "z" + (Convert.ToInt32(Slot.Destination) + 100).ToString();
                                            }
                                            break;
                                        case 2:
                                            if (TemporaryDynamicScene.BllMasterAddress != "")
                                            {
                                                strRecordtimeEnd += "z" + Slot.Destination;
                                            }                                            
                                            break;
                                        case 3:
                                            if (TemporaryDynamicScene.BllMasterAddress == "FFFF")
                                            {
                                                strRecordtimeEnd += "z000";
                                            }
                                            break;
                                        default:
                                            break;
                                    }

                                    strRecordtimeEnd += Slot.LightValue;
                                    // The entry ends with its light value and the record
                                    // terminator "#!"; a 08:00–18:30 entry for group 5 becomes
                                    // "#d08:00a18:30z005a000#!".
                                    strRecordtimeEnd += "#!";                                    

                                    bFlag = false;
                                    string[] separators = null;
                                    // The string is split again for each entry, so every entry
                                    // sees the records written by the ones before it.
                                    separators = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');

                                    for (int i = 0; i < separators.Length; i++)
                                    {
                                        // The first record containing "calendar:" and the day
                                        // number receives the entry. Its last two characters, the
                                        // old "#!", are cut and the new entry is appended with its
                                        // own "#!".
                                        if (separators[i].Contains("calendar:" + GetDayCode(Day)))
                                        {
                                            bFlag = true;
                                            separators[i] = separators[i].Substring(0, separators[i].Length - 2) + strRecordtimeEnd;
                                            break;
                                        }
                                    }

                                    // With no record for the day, a new record is appended, such
                                    // as "!#calendar:1#d08:00a18:30z005a000#!|", and ListCommands
                                    // takes the full updated string.
                                    if (bFlag == false)
                                    {
                                        strRecordtimeEnd = "!#calendar:" + Slot.DayCode + strRecordtimeEnd + "|";
                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString += strRecordtimeEnd;
                                    }
                                    else
                                    {
                                        // Otherwise the records are joined again, dropping empty
                                        // pieces and ending each with '|', and both the string and
                                        // ListCommands take the result.
                                        str = "";
                                        foreach (string strSep in separators)
                                        {
                                            if (strSep != "")
                                            {
                                                str += strSep + "|";
                                            }
                                        }

                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = str;
                                    }
                                }
                            }
                        }
                    }
                    // The wait state makes TryToMqttConnect take its second branch, which uses the
                    // existing task instead of starting from scratch.
                    ConnectionState = CONN_STATE_WAIT;
                    TryToMqttConnect();
                    return;
                }

                foreach (String Day in ListDaysWeek)
                {
                    // strSlotScds is refreshed from ListSlotNwkGlobal for each day.
                    strSlotScds = ListSlotNwkGlobal;
                    foreach (SlotScheduler Slot in SlotSchedulerList)
                    {
                        if (Slot.IdNetwork == App.CurrentConfiguration.IDNetwork)
                        {
                            if (Slot.DayCode == GetDayCode(Day).ToString())
                            {
                                strRecordtimeEnd = "";
                                // An entry is written only if its network is listed in strSlotScds
                                // or it has a destination. A listed network is written once per
                                // day as "z000" and then removed from strSlotScds, so later slots
                                // of that day use their own destination.
                                if (strSlotScds.Contains(Slot.IdNetwork) || Slot.Destination != "")
                                {
                                    strRecordtimeEnd += "#d" + Slot.TimeStart + "a" + Slot.TimeEnd;
                                    if (strSlotScds.Contains(Slot.IdNetwork))
                                    {
                                        strRecordtimeEnd += "z000";
                                        strSlotScds = strSlotScds.Replace(Slot.IdNetwork, "");
                                    }
                                    else if (Slot.Destination != "")
                                    {
                                        strRecordtimeEnd += "z" + Slot.Destination;
                                    }

                                    strRecordtimeEnd += Slot.LightValue;
                                    strRecordtimeEnd += "#!";

                                    bFlag = false;
                                    string[] separators = null;
                                    // The entry is merged into its day record in the same way as
                                    // in the dynamic branch above.
                                    separators = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString.Split('|');

                                    for (int i = 0; i < separators.Length; i++)
                                    {
                                        if (separators[i].Contains("calendar:" + GetDayCode(Day)))
                                        {
                                            bFlag = true;
                                            separators[i] = separators[i].Substring(0, separators[i].Length - 2) + strRecordtimeEnd;
                                            break;
                                        }
                                    }

                                    if (bFlag == false)
                                    {
                                        strRecordtimeEnd = "!#calendar:" + Slot.DayCode + strRecordtimeEnd + "|";
                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString += strRecordtimeEnd;
                                    }
                                    else
                                    {
                                        str = "";
                                        foreach (string strSep in separators)
                                        {
                                            if (strSep != "")
                                            {
                                                str += strSep + "|";
                                            }
                                        }

                                        ListCommands = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = str;
                                    }
                                }
                            }
                        }
                    }
                }
                // The whole updated string is now in ListCommands for the send.
                ConnectionState = CONN_STATE_WAIT;
                TryToMqttConnect();
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        /// <summary>
        /// Reports whether two destination lists differ. It returns true when the counts differ or
        /// any pair at the same index differs in GroupName or IdNetwork, and false when all pairs
        /// match or both lists are empty. The test depends on order, so the same destinations in
        /// another order count as a change; a null list throws, and the catch returns false.
        /// </summary>
        public bool CheckUpdate(List<SlotSchedulerDestination> New, List<SlotSchedulerDestination> Old)
        {
            try
            {
                if (New.Count == Old.Count)
                {
                    if (New.Count > 0)
                    {
                        for (int i = 0; i < New.Count; i++)
                        {
                            if (New[i].GroupName != Old[i].GroupName || New[i].IdNetwork != Old[i].IdNetwork)
                            {
                                return true;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }

                return false;
            }
            catch (Exception excp)
            {
                string test = excp.Message;
                return false;
            }
        }

        /// <summary>
        /// Maps a localized weekday name to its code: Sunday 0, Monday 1 and so on up to Saturday
        /// 6. Any other text, null included, gives 99.
        /// </summary>
        public int GetDayCode(string WeekDay)
        {
            try
            {
                if (WeekDay == AppResources.txtMonday) return 1;
                if (WeekDay == AppResources.txtTuesday) return 2;
                if (WeekDay == AppResources.txtWednesday) return 3;
                if (WeekDay == AppResources.txtThursday) return 4;
                if (WeekDay == AppResources.txtFriday) return 5;
                if (WeekDay == AppResources.txtSaturday) return 6;
                if (WeekDay == AppResources.txtSunday) return 0;
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }

            return 99;
        }

        /// <summary>
        /// Inverse of GetDayCode: codes 0 to 6 give the localized names from Sunday to Saturday,
        /// and any other code gives an empty string.
        /// </summary>
        public string GetDay(int CodeDay)
        {
            try
            {
                switch (CodeDay)
                {
                    case 0:
                        return AppResources.txtSunday;
                    case 1:
                        return AppResources.txtMonday;
                    case 2:
                        return AppResources.txtTuesday;
                    case 3:
                        return AppResources.txtWednesday;
                    case 4:
                        return AppResources.txtThursday;
                    case 5:
                        return AppResources.txtFriday;
                    case 6:
                        return AppResources.txtSaturday;
                    default:
                        break;
                }
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }

            return "";
        }

        public async void SetSchedulerStatus(bool State)
        {
        }

        /// <summary>
        /// Replaces the current network's scheduler configuration with SchedulerFile, but only when
        /// the page's CurrentNetwork is the network currently set in the app; otherwise the call
        /// has no effect.
        /// </summary>
        public void SetCurrentGwScheduler(String SchedulerFile)
        {
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.ConfigurationString = SchedulerFile;
                }
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        /// <summary>
        /// Sets the scheduler's IsEnabled flag, under the same network check as
        /// SetCurrentGwScheduler.
        /// </summary>
        public void SetCurrentGwSchedulerStatus(bool State)
        {
            try
            {
                if (App.CurrentConfiguration.IDNetwork == CurrentNetwork.IDNetwork)
                {
                    App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork).NetworkScheduler.IsEnabled = State;                    
                }
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        /// <summary>
        /// Puts the page into the gateway-error state. It closes the loading popups, shows the
        /// message and retry button, hides the details and disables Save.
        /// </summary>
        public async void AlertErrorBLE()
        {
            try
            {
                if (bLoadingPopupEnabled == true)
                {
                    bLoadingPopupEnabled = false;
                    await Navigation.PopAllPopupAsync(true);
                }

                // Clearing MqTTConnectionTask makes the next TryToMqttConnect run its first branch
                // and start a new task.
                if (MqTTConnectionTask != null)
                {
                    MqTTConnectionTask = null;
                }

                lblMsgError.Text = AppResources.txtGwConnectionError;
                lblMsgError.IsVisible = true;
                btnRetry.IsVisible = true;
                NavigationBar.IsAddVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsPreviousVisible = true;

                GridDetails.IsVisible = false;
                imgWhere.Opacity = 0.1;
                lblWhere.Opacity = 0.1;
                NavigationBar.IsSaveEnabled = false;
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }

        #region --- Gestione comunicazione wsAmx ---

        /// <summary>
        /// Drives the send cycle from ConnectionState and the pending ListCommands. In the default
        /// state, or with no task, it starts a new task running MqttConnecting. Otherwise it raises
        /// EventMqttConnected when commands are pending for the page's own network, restarts the
        /// task when they are pending for another network, and when nothing is pending closes the
        /// loading popup and shows the result.
        /// </summary>
        private async void TryToMqttConnect()
        {
            try
            {
                if (ConnectionState == CONN_STATE_DEFAULT || MqTTConnectionTask == null)
                {
                    if (IsRemote == false)
                    {
                        // The timeout counter and timer are started only for local connections;
                        // remote connections start the task without them.
                        TimeoutMqttConnectionCounter = 0;
                        App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);
                    }

                    // The task is created and then started, so MqttConnecting runs as a Task; a
                    // non-null reference tells later calls that a connection task exists.
                    MqTTConnectionTask = new Task(new Action(MqttConnecting));
                    MqTTConnectionTask.Start();
                }
                else
                {
                    bool bIsMqttOk = false;
                    int iErrorConn = 0;
                    // Pending commands for the page's own network are signalled through
                    // App.RaiseEvent with EventMqttConnected rather than by reconnecting.
                    if ((CurrentNetwork.IDNetwork == App.CurrentConfiguration.IDNetwork) && (ListCommands != ""))
                    {
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventMqttConnected);
                        App.RaiseEvent(this, Event);
                        bIsMqttOk = true;
                    }

                    if (bIsMqttOk == false)
                    {
                        if (ListCommands != "")
                        {
                            // When the configured network differs, CurrentNetwork is switched to
                            // it before reconnecting, so the next call with pending commands takes
                            // the event branch above.
                            CurrentNetwork = App.Networks.GetNetworkInfo(App.CurrentConfiguration.IDNetwork);
                            if (IsRemote == false)
                            {
                                TimeoutMqttConnectionCounter = 0;
                                App.StartTimer(tick_TimeoutDriverConnect, this.ClassId);
                            }

                            MqTTConnectionTask = new Task(new Action(MqttConnecting));
                            MqTTConnectionTask.Start();
                        }
                        else
                        {
                            // An empty ListCommands ends the cycle: iErrorConn becomes 1 and the
                            // outcome is shown.
                            iErrorConn += 1;
                        }
                    }

                    if (iErrorConn == 1)
                    {
                        if (bLoadingPopupEnabled == true)
                        {
                            bLoadingPopupEnabled = false;
                            await Navigation.PopAllPopupAsync(true);
                        }

                        // A non-empty ListNetworkError is appended to the sending-error text and
                        // then cleared; otherwise a completion message is shown. Both outcomes set
                        // the state to OK.
                        if (ListNetworkError != "")
                        {
                            ConnectionState = CONN_STATE_OK;
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMqttSendingError + ListNetworkError, false, true);
                            await Navigation.PushPopupAsync(Alert);
                            ListNetworkError = "";
                        }
                        else
                        {
                            ConnectionState = CONN_STATE_OK;
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtGwDataSendComplete, false, true);
                            await Navigation.PushPopupAsync(Alert);
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                string test = excp.Message;
            }
        }
        #endregion

        #endregion
    }
}
