/*
 * Turns the schedule text stored for each network into SlotScheduler display entries for one
 * weekday or for holiday dates, then folds entries with equal times and light value into one entry
 * that lists several destinations. All the work runs in the constructor: GetFormatDay turns
 * DayWeek into the block header to look for, each matching block is cut into slots that are read
 * by fixed character positions, and GetDayByDayCode and GetLampNameByBllAddress supply day and
 * lamp names along the way. Dynamic-scene names and lamp addresses are read from
 * App.CurrentConfiguration, and group names from App.Networks, while the constructor runs, so the
 * result reflects their state at that moment. The only state is DayWeekSlotSchedulerList, which
 * IsEmpty inspects afterwards.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
	/// <summary>
	/// Builds the display list for one weekday or one date from every network's stored schedule.
	/// Blocks are separated by '|' and slots inside a block by '#'.
	/// </summary>
	public class SchedulingNetworkViewModel
	{
		/// <summary>
		/// SchedulerList where save all scheduler for specific day
		/// </summary>
        public List<SlotScheduler> DayWeekSlotSchedulerList { get; set; }

        /// <summary>
        /// DayWeek holds a localized weekday name, or text containing the date label, which
        /// switches to the holiday schedule.
        /// </summary>
        public SchedulingNetworkViewModel(List<Scheduler> MultinetworkScheduler, string DayWeek, bool IsEnable)
        {
            // Any exception, including one from a malformed slot, ends the constructor silently.
            // The list keeps the slots added so far, and they stay unmerged if the failure came
            // during parsing.
            try
            {
                // Created before anything that can throw. A failure at the very start, such as a
                // null MultinetworkScheduler making the foreach throw, still leaves an empty list
                // rather than null, and IsEmpty then returns true.
                DayWeekSlotSchedulerList = new List<SlotScheduler>();

                // Every slot built in this call takes this same value as its DayCode, so the
                // DayCode tests in the merge loop below always hold within one call, and entries
                // are told apart there by times and light value only. For Monday the value is
                // "!#calendar:1#", 13 characters long.
                string dayConst = GetFormatDay(DayWeek);

                // Networks are read in list order and their slots appended in that order. When
                // slots merge below, the earliest one in the list survives with its own
                // Destination, IdNetwork and IDSlot, so the order of MultinetworkScheduler decides
                // which network's slot is kept.
                foreach (Scheduler item in MultinetworkScheduler)
                {
                    // Networks with an empty IdNetwork are skipped.
                    if (item.IdNetwork != "")
                    {
                        // The mode follows DayWeek alone, while dayConst follows whichever label
                        // GetFormatDay finds first. If DayWeek holds both a day name and the date
                        // label, the holiday string is read with a calendar header, and the tests
                        // on dayConst and on the length of arr[1] in that branch then leave out
                        // the date handling.
                        if (!DayWeek.Contains(AppResources.txtDate))
                        {
                            // Each '|' block is one header followed by its slots. If a network
                            // stores several blocks with the same header, all of them are read and
                            // their slots added in turn.
                            foreach (string _DayScheduler in item.ConfigurationString.Split('|'))
                            {
                                // Only blocks whose header starts with this day's code are read.
                                if (_DayScheduler.StartsWith(dayConst))
                                {
                                    foreach (string slot in _DayScheduler.Split('#'))
                                    {
                                        // The dynamic-scene test runs first and searches the whole
                                        // slot text. Any slot containing one of these four codes
                                        // is therefore parsed as dynamic, whatever its first
                                        // letter. The header pieces "!" and "calendar:N", left
                                        // over from splitting on '#', match neither test and are
                                        // skipped.
                                        if (slot.Contains("a000") || slot.Contains("a002") || slot.Contains("A000") || slot.Contains("A002"))
                                        {
                                            // Only the first '[' divides the slot: _slot[0] is the
                                            // fixed-width body and _slot[1] the id with its
                                            // closing character. Text after a second '[' would not
                                            // be read.
                                            string[] _slot = slot.Split('[');
                                            // Fields not set in this branch, such as
                                            // EffectTitleRow, EffectValueRow and SpecificDate,
                                            // keep whatever defaults SlotScheduler gives them.
                                            SlotScheduler sl = new SlotScheduler();
                                            // IdNetwork lets the merge loop look up group names in
                                            // the slot's own network through App.Networks.
                                            sl.IdNetwork = item.IdNetwork;
                                            sl.DayCode = dayConst;
                                            // Layout of the text before '[': index 0 is the slot
                                            // letter, 1-5 the start "HH:mm", 6 a separator, 7-11
                                            // the end "HH:mm", 12-15 the destination (a letter and
                                            // three digits), and 16-19 the light value (an effect
                                            // letter and three digits). Text shorter than 20
                                            // characters throws here, and the exception ends all
                                            // parsing.
                                            sl.TimeStart = _slot[0].Substring(1, 5);
                                            sl.TimeEnd = _slot[0].Substring(7, 5);
                                            // Destination keeps its leading letter. The scene
                                            // lookups and labels read only the three digits after
                                            // it, but the duplicate test for dynamic slots
                                            // compares all four characters.
                                            sl.Destination = _slot[0].Substring(12, 4);
                                            // LightValue keeps the case of its effect letter, and
                                            // both the colour rule and every merge comparison
                                            // depend on it: "a000" and "A000" count as different
                                            // values.
                                            sl.LightValue = _slot[0].Substring(16, 4);
                                            // The slot id is the text after '[' with its last
                                            // character removed. A slot without '[' throws here.
                                            sl.IDSlot = _slot[1].Substring(0, _slot[1].Length - 1);
                                            // A dynamic slot always shows its end time. The 23:59
                                            // and one-minute rules of the other branch are not
                                            // applied here.
                                            sl.IsTimeEndVisible = true;

                                            // The digits of the light value pick the action. "002"
                                            // stops a dynamic scene: such a slot cannot be deleted
                                            // and never receives an enable/disable icon.
                                            if (_slot[0].Substring(17, 3) == "002")
                                            {
                                                // A stop slot gets only a name: Effect, EffectValue
                                                // and WeekDayList stay untouched.
                                                sl.LightName = AppResources.txtStopDynamicScene;
                                                sl.IsDeletable = false;
                                            }
                                            else if (_slot[0].Substring(17, 3) == "000")
                                            {
                                                #region dynamic scene

                                                // The destination number (the three digits after its
                                                // letter) selects the target. 1-99 is a group, above
                                                // 100 a single lamp, and 0 or exactly 100 falls to
                                                // the last branch, which looks up whole-network
                                                // scenes.
                                                if (Convert.ToInt32(sl.Destination.Substring(1)) < 100 && Convert.ToInt32(sl.Destination.Substring(1)) != 0)
                                                {
                                                    // Convert.ToInt32 accepts the leading zeros of the
                                                    // three digits, so "012" gives 12. Digits that are
                                                    // not numeric already throw in the test above and
                                                    // end all parsing.
                                                    int id = Convert.ToInt32(sl.Destination.Substring(1));
                                                    // Group ids are compared as bare upper-case hex
                                                    // without padding. Group 12 becomes "C" and must
                                                    // equal one of the driver's four group ids exactly.
                                                    string strDestination = id.ToString("X");
                                                    // LightName and Effect both carry the generic
                                                    // dynamic-scene text. Only EffectValue can name the
                                                    // actual scene.
                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;
                                                    // Scene names come from the lamps of
                                                    // App.CurrentConfiguration, not from the network of
                                                    // item. Slots from every network are resolved
                                                    // against that one configuration.
                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        // Every driver of every lamp is checked, so one lamp
                                                        // with several drivers in the group can set
                                                        // EffectValue several times.
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            if (_driver.BllFirstGroupId == strDestination || _driver.BllSecondGroupId == strDestination ||
                                                               _driver.BllThirdGroupId == strDestination || _driver.BllFourthGroupId == strDestination)
                                                            {
                                                                // No field of the scene is compared with the slot.
                                                                // Which name is shown depends only on the position
                                                                // of the scene in the driver's list.
                                                                foreach (DynamicScene _dynamicScene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    // Each matching driver overwrites EffectValue in
                                                                    // turn, so the name shown is the last scene of the
                                                                    // last matching driver. With no match, EffectValue
                                                                    // keeps whatever it held before.
                                                                    sl.EffectValue = _dynamicScene.BllNameScene;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    // Set after the lookup, so the slot stays deletable
                                                    // whether or not a scene name was found.
                                                    sl.IsDeletable = true;
                                                    // Index 11 of "!#calendar:N#" is the weekday digit
                                                    // N, which GetDayByDayCode turns back into the
                                                    // localized day name.
                                                    sl.WeekDayList.Add(GetDayByDayCode(sl.DayCode.Substring(11, 1)));

                                                }
                                                else if (Convert.ToInt32(sl.Destination.Substring(1)) > 100)
                                                {
                                                    string strZero = "0000";
                                                    // Worked example: a destination ending in 105 gives
                                                    // 5, then "00005", then "0005". One ending in 355
                                                    // gives 255, then "0000FF", then "00FF".
                                                    int id = Convert.ToInt32(sl.Destination.Substring(1)) - 100; //Occorre sottrarre 100 per avere l'indirizzo effettivo della lampada.
                                                    // Number 101 gives id 1 and the text "00001".
                                                    // Exactly 100 never reaches this branch, because the
                                                    // test is strictly above 100.
                                                    string strDestination = strZero + id.ToString("X");

                                                    // The "0000" prefix followed by the last four
                                                    // characters left-pads the address to exactly four
                                                    // hex digits, the form compared with BllAddress
                                                    // below.
                                                    if (strDestination.Length > 4)
                                                    {
                                                        // Trimming also drops surplus zeros. The highest
                                                        // three-digit number, 999, gives id 899, then
                                                        // "0000383", then "0383".
                                                        strDestination = strDestination.Substring(strDestination.Length - 4);
                                                    }

                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;

                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            // GetLampNameByBllAddress stops at the first lamp
                                                            // found, but this search visits every lamp, so a
                                                            // later driver at the same address replaces the
                                                            // scene name set by an earlier one.
                                                            if (_driver.BllAddress == strDestination)
                                                            {
                                                                foreach (DynamicScene _scene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    sl.EffectValue = _scene.BllNameScene;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    sl.IsDeletable = true;
                                                    // The weekday comes from DayCode, so it is the day
                                                    // of the block header that selected this slot, not a
                                                    // day parsed from DayWeek.
                                                    sl.WeekDayList.Add(GetDayByDayCode(sl.DayCode.Substring(11, 1)));
                                                }
                                                else
                                                {
                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;

                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            if (_driver.ListDriverDynamicScenes.Count > 0)
                                                            {
                                                                foreach (DynamicScene _dynamicScene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    // Whole-network scenes are found by an exact
                                                                    // comparison with the localized whole-network text.
                                                                    // The last match wins.
                                                                    if (_dynamicScene.DestinationString == AppResources.txtWholeNetwork)
                                                                    {
                                                                        sl.EffectValue = _dynamicScene.BllNameScene;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    sl.IsDeletable = true;
                                                    sl.WeekDayList.Add(GetDayByDayCode(sl.DayCode.Substring(11, 1)));
                                                }
                                                #endregion
                                            }

                                            // hiddenslot depends on IsEnable alone and decides
                                            // IsVisible below.
                                            bool hiddenslot = false;
                                            // IsEnable applies to the whole call, so either every
                                            // slot built here is visible or none is. This holds in
                                            // all four parsing paths.
                                            if (IsEnable)
                                            {
                                                // When IsEnable is true, this colour and icon are
                                                // always replaced below by the case check. The
                                                // values from the disabled branch are the only ones
                                                // that last.
                                                sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                if (_slot[0].Substring(17, 3) != "002")
                                                {
                                                    sl.EnableDisable = "scheduler_disable.png";
                                                }
                                            }
                                            else
                                            {
                                                // With IsEnable false, every slot is still built and
                                                // merged, but it is marked invisible and red.
                                                hiddenslot = true;
                                                sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                if (_slot[0].Substring(17, 3) != "002")
                                                {
                                                    sl.EnableDisable = "scheduler_enable.png";
                                                }
                                            }
                                            // Upper-case effect letter: drawn red with the enable
                                            // icon. Lower-case: drawn green with the disable icon.
                                            if (!hiddenslot)
                                            {
                                                sl.IsVisible = true;
                                                if (sl.LightValue.StartsWith("A"))
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                    if (_slot[0].Substring(17, 3) != "002")
                                                    {
                                                        sl.EnableDisable = "scheduler_enable.png";
                                                    }
                                                }
                                                else
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                    if (_slot[0].Substring(17, 3) != "002")
                                                    {
                                                        sl.EnableDisable = "scheduler_disable.png";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For a disabled schedule, IsVisible is the only
                                                // distinguishing mark. The red colour and enable
                                                // icon are the same ones an enabled slot with an
                                                // upper-case 'A' receives.
                                                sl.IsVisible = false;
                                            }
                                            // The slot is added only after every field is set. An
                                            // exception before this line drops it together with
                                            // every later slot and network.
                                            DayWeekSlotSchedulerList.Add(sl);
                                        }
                                        else if (slot.StartsWith("d") || slot.StartsWith("D")) // NO DYNAMIC SCENE
                                        {
                                            // A slot takes this path when its first letter is d or
                                            // D and it holds none of the dynamic codes. A slot
                                            // that starts with any other letter and holds none of
                                            // those codes is ignored.
                                            string[] _slot = slot.Split('[');
                                            SlotScheduler sl = new SlotScheduler();
                                            sl.IdNetwork = item.IdNetwork;
                                            sl.DayCode = dayConst;
                                            sl.TimeStart = _slot[0].Substring(1, 5);
                                            sl.TimeEnd = _slot[0].Substring(7, 5);
                                            sl.Destination = _slot[0].Substring(12, 4);
                                            sl.LightValue = _slot[0].Substring(16, 4);
                                            sl.IDSlot = _slot[1].Substring(0, _slot[1].Length - 1);
                                            // A slot that ends at 23:59, or exactly one minute
                                            // after it starts, shows only its start time. The
                                            // effect title and value then move up to rows 0 and 1.
                                            // Example: 08:00-08:01 hides the end, 08:00-08:02
                                            // shows it. If either time fails to parse,
                                            // IsTimeEndVisible keeps its default.
                                            if (sl.TimeEnd == "23:59")
                                            {
                                                sl.IsTimeEndVisible = false;
                                                sl.EffectTitleRow = 0;
                                                sl.EffectValueRow = 1;
                                            }
                                            else
                                            {
                                                TimeSpan end;
                                                TimeSpan start;
                                                // Both strings are still plain "HH:mm" here. Start
                                                // "23:59" with end "00:00" gives 23:59 plus one
                                                // minute, which is 24:00 as a TimeSpan and not equal
                                                // to 00:00, so the end stays visible.
                                                if (TimeSpan.TryParse(sl.TimeStart, out start) && TimeSpan.TryParse(sl.TimeEnd, out end))
                                                {
                                                    if (start.Add(new TimeSpan(0, 1, 0)) == end)
                                                    {
                                                        sl.IsTimeEndVisible = false;
                                                        sl.EffectTitleRow = 0;
                                                        sl.EffectValueRow = 1;
                                                    }
                                                    else
                                                    {
                                                        sl.IsTimeEndVisible = true;
                                                    }
                                                }
                                            }
                                            // The effect letter is tested in the order static,
                                            // dimmer, on/off. Any other letter leaves Effect,
                                            // EffectValue and LightName unset.
                                            if (sl.LightValue.StartsWith("s") || sl.LightValue.StartsWith("S"))
                                            {
                                                sl.Effect = AppResources.txtStaticScene1;
                                                // The effect letter may be either case. A static
                                                // scene shows its digits as they are: "s003" gives
                                                // "003".
                                                sl.EffectValue = sl.LightValue.Substring(1);
                                            }
                                            else if (sl.LightValue.StartsWith("d") || sl.LightValue.StartsWith("D"))
                                            {
                                                sl.Effect = AppResources.txtTitleDimmer;

                                                // "d000" shows "MIN". Any other level is read as a
                                                // number and written back as three digits: "d050"
                                                // gives "050".
                                                if (sl.LightValue == "d000" || sl.LightValue == "D000")
                                                {
                                                    sl.EffectValue = "MIN";
                                                }
                                                else
                                                {
                                                    // A level that is not numeric throws here and ends
                                                    // all parsing.
                                                    sl.EffectValue = Convert.ToInt32(sl.LightValue.Substring(1)).ToString("D3");
                                                }
                                            }
                                            else if (sl.LightValue.StartsWith("o") || sl.LightValue.StartsWith("O"))
                                            {
                                                sl.Effect = AppResources.txtOnOff;
                                                // Only "000" and "001" are recognised. Any other
                                                // on/off value leaves EffectValue unset, and
                                                // LightName below as well.
                                                if (sl.LightValue.Substring(1) == "000")
                                                {
                                                    sl.EffectValue = "0";
                                                }
                                                else if (sl.LightValue.Substring(1) == "001")
                                                {
                                                    sl.EffectValue = "1";
                                                }
                                            }
                                            // Unlike in the date branch, no test on dayConst
                                            // guards this call. In weekday mode the header is a
                                            // calendar code, whose digit sits at index 11.
                                            sl.WeekDayList.Add(GetDayByDayCode(sl.DayCode.Substring(11, 1)));
                                            // Every d/D slot is deletable, whatever its effect.
                                            sl.IsDeletable = true;
                                            // LightName reads the same characters as LightValue
                                            // (16-19 of the slot). "d050" gives "50%", and "s003"
                                            // gives the static-scene text followed by " 3". The
                                            // ON/OFF names depend on EffectValue set above, so
                                            // this block must stay after it.
                                            if (slot.Substring(16, 1) == "d" || slot.Substring(16, 1) == "D")
                                            {
                                                if (slot.Substring(17, 3) == "000")
                                                {
                                                    sl.LightName = "MIN";
                                                }
                                                else
                                                {
                                                    // Convert.ToInt16 drops leading zeros: "d100" shows
                                                    // "100%" and "d005" shows "5%".
                                                    sl.LightName = Convert.ToInt16(slot.Substring(17, 3)).ToString() + "%";
                                                }
                                            }
                                            else if (slot.Substring(16, 1) == "s" || slot.Substring(16, 1) == "S")
                                            {
                                                sl.LightName = AppResources.txtStaticScene + " " + Convert.ToInt16(slot.Substring(17, 3)).ToString();
                                            }
                                            else if (slot.Substring(16, 1) == "o" || slot.Substring(16, 1) == "O")
                                            {
                                                if (sl.EffectValue == "0")
                                                {
                                                    sl.LightName = "OFF";
                                                }
                                                else if (sl.EffectValue == "1")
                                                {
                                                    sl.LightName = "ON";
                                                }
                                            }

                                            // The colour and icon rules match the dynamic branch,
                                            // except that the icon is set for every d/D slot,
                                            // since none of them is a stop slot.
                                            bool hiddenslot = false;
                                            if (IsEnable)
                                            {
                                                sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                sl.EnableDisable = "scheduler_disable.png";
                                            }
                                            else
                                            {
                                                hiddenslot = true;
                                                sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                sl.EnableDisable = "scheduler_enable.png";
                                            }
                                            if (!hiddenslot)
                                            {
                                                sl.IsVisible = true;
                                                // Same colour rule as for dynamic slots, decided by
                                                // the case of S, D or O.
                                                if (sl.LightValue.StartsWith("S") || sl.LightValue.StartsWith("D") || sl.LightValue.StartsWith("O"))
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                    sl.EnableDisable = "scheduler_enable.png";
                                                }
                                                else
                                                {
                                                    // Lower-case letters give green with the disable
                                                    // icon. Example: "D050" is drawn red and "d050"
                                                    // green, and a letter other than S, D or O, in
                                                    // either case, is always green.
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                    sl.EnableDisable = "scheduler_disable.png";
                                                }
                                            }
                                            else
                                            {
                                                sl.IsVisible = false;
                                            }
                                            DayWeekSlotSchedulerList.Add(sl);
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Date mode reads the holiday string. "!#holidays:" has no trailing
                            // '#', so every block starting with it matches, whatever its date.
                            // Each slot takes its date from its own block header.
                            foreach (string _DateWeekScheduler in item.ConfigurationStringHolidays.Split('|'))
                            {
                                if (_DateWeekScheduler.StartsWith(dayConst))
                                {
                                    // arr[0] is "!" and arr[1] is the header: "holidays:" (9
                                    // characters) followed by yyyyMMdd. The year is at index 9-12
                                    // of arr[1], the month at 13-14 and the day at 15-16.
                                    string[] arr = _DateWeekScheduler.Split('#');
                                    // arr[1] stays the header for every slot of this block, so
                                    // each slot's date is read from the second piece of its block.
                                    foreach (string slot in arr)
                                    {
                                        // The header piece, "holidays:" and its date, starts with
                                        // 'h' and holds none of the dynamic codes, so it is
                                        // skipped like "!".
                                        if (slot.Contains("a000") || slot.Contains("a002") || slot.Contains("A000") || slot.Contains("A002"))
                                        {
                                            // Holiday dynamic slots are parsed like weekday ones,
                                            // with SpecificDate and the dated TimeStart added.
                                            string[] _slot = slot.Split('[');
                                            SlotScheduler sl = new SlotScheduler();
                                            sl.IdNetwork = item.IdNetwork;
                                            sl.DayCode = dayConst;
                                            // SpecificDate is set only for holiday codes. Weekday
                                            // slots leave it at its default.
                                            if (dayConst.Contains("holidays"))
                                            {
                                                // A header that is not a valid date throws here and
                                                // ends all parsing.
                                                DateTime dt = new DateTime(Convert.ToInt32(arr[1].Substring(9, 4)), Convert.ToInt32(arr[1].Substring(13, 2)), Convert.ToInt32(arr[1].Substring(15, 2)));
                                                // SpecificDate carries the date only, at midnight.
                                                // The slot's time stays in TimeStart.
                                                sl.SpecificDate = dt;
                                            }
                                            // TimeStart first gets the plain "HH:mm" and is
                                            // widened with the date a few lines below.
                                            sl.TimeStart = _slot[0].Substring(1, 5);
                                            sl.TimeEnd = _slot[0].Substring(7, 5);
                                            sl.Destination = _slot[0].Substring(12, 4);
                                            sl.LightValue = _slot[0].Substring(16, 4);
                                            sl.IDSlot = _slot[1].Substring(0, _slot[1].Length - 1);
                                            sl.IsTimeEndVisible = true;

                                            // When the header carries a date, TimeStart becomes
                                            // "dd/MM/yyyy - HH:mm". The merge loop compares this
                                            // combined text.
                                            if (arr[1].Length > 10)
                                            {
                                                // A calendar header such as "calendar:3" is exactly
                                                // 10 characters and fails the length test, while
                                                // "holidays:" plus eight date digits is 17. Only a
                                                // dated header rewrites TimeStart.
                                                sl.TimeStart = arr[1].Substring(15, 2) + "/" + arr[1].Substring(13, 2) + "/" + arr[1].Substring(9, 4) + " - " + _slot[0].Substring(1, 5);
                                            }

                                            if (_slot[0].Substring(17, 3) == "002")
                                            {
                                                sl.LightName = AppResources.txtStopDynamicScene;
                                                sl.IsDeletable = false;
                                            }
                                            else if (_slot[0].Substring(17, 3) == "000")
                                            {
                                                #region dynamic scene
                                                if (Convert.ToInt32(sl.Destination.Substring(1)) < 100 && Convert.ToInt32(sl.Destination.Substring(1)) != 0)
                                                {
                                                    int id = Convert.ToInt32(sl.Destination.Substring(1));
                                                    string strDestination = id.ToString("X");
                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;
                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            if (_driver.BllFirstGroupId == strDestination || _driver.BllSecondGroupId == strDestination ||
                                                               _driver.BllThirdGroupId == strDestination || _driver.BllFourthGroupId == strDestination)
                                                            {
                                                                foreach (DynamicScene _dynamicScene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    sl.EffectValue = _dynamicScene.BllNameScene;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    sl.IsDeletable = true;
                                                }
                                                else if (Convert.ToInt32(sl.Destination.Substring(1)) > 100)
                                                {
                                                    string strZero = "0000";
                                                    int id = Convert.ToInt32(sl.Destination.Substring(1)) - 100; //Occorre sottrarre 100 per avere l'indirizzo effettivo della lampada.
                                                    string strDestination = strZero + id.ToString("X");

                                                    if (strDestination.Length > 4)
                                                    {
                                                        strDestination = strDestination.Substring(strDestination.Length - 4);
                                                    }

                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;

                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            if (_driver.BllAddress == strDestination)
                                                            {
                                                                foreach (DynamicScene _scene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    sl.EffectValue = _scene.BllNameScene;
                                                                }
                                                            }
                                                        }
                                                    }
                                                    sl.IsDeletable = true;
                                                }
                                                else
                                                {
                                                    sl.LightName = AppResources.txtDynamicScene;
                                                    sl.Effect = AppResources.txtDynamicScene;

                                                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                                                    {
                                                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                                                        {
                                                            if (_driver.ListDriverDynamicScenes.Count > 0)
                                                            {
                                                                foreach (DynamicScene _dynamicScene in _driver.ListDriverDynamicScenes)
                                                                {
                                                                    if (_dynamicScene.DestinationString == AppResources.txtWholeNetwork)
                                                                    {
                                                                        sl.EffectValue = _dynamicScene.BllNameScene;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    sl.IsDeletable = true;
                                                }
                                                #endregion
                                            }
                                            bool hiddenslot = false;
                                            if (IsEnable)
                                            {
                                                sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                if (_slot[0].Substring(17, 3) != "002")
                                                {
                                                    sl.EnableDisable = "scheduler_disable.png";
                                                }
                                            }
                                            else
                                            {
                                                hiddenslot = true;
                                                sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                if (_slot[0].Substring(17, 3) != "002")
                                                {
                                                    sl.EnableDisable = "scheduler_enable.png";
                                                }
                                            }
                                            if (!hiddenslot)
                                            {
                                                sl.IsVisible = true;
                                                if (sl.LightValue.StartsWith("A"))
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                    if (_slot[0].Substring(17, 3) != "002")
                                                    {
                                                        sl.EnableDisable = "scheduler_enable.png";
                                                    }
                                                }
                                                else
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                    if (_slot[0].Substring(17, 3) != "002")
                                                    {
                                                        sl.EnableDisable = "scheduler_disable.png";
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                sl.IsVisible = false;
                                            }
                                            DayWeekSlotSchedulerList.Add(sl);
                                        }
                                        else if (slot.StartsWith("d") || slot.StartsWith("D")) // NO DYNAMIC SCENE
                                        {
                                            // This follows the same body layout as the weekday d/D
                                            // path. Only SpecificDate, the dated TimeStart and the
                                            // guarded weekday differ.
                                            string[] _slot = slot.Split('[');
                                            SlotScheduler sl = new SlotScheduler();
                                            sl.IdNetwork = item.IdNetwork;
                                            sl.DayCode = dayConst;
                                            if (dayConst.Contains("holidays"))
                                            {
                                                DateTime dt = new DateTime(Convert.ToInt32(arr[1].Substring(9, 4)), Convert.ToInt32(arr[1].Substring(13, 2)), Convert.ToInt32(arr[1].Substring(15, 2)));
                                                sl.SpecificDate = dt;
                                            }
                                            sl.TimeStart = _slot[0].Substring(1, 5);
                                            sl.TimeEnd = _slot[0].Substring(7, 5);
                                            sl.Destination = _slot[0].Substring(12, 4);
                                            sl.LightValue = _slot[0].Substring(16, 4);
                                            sl.IDSlot = _slot[1].Substring(0, _slot[1].Length - 1);
                                            if (sl.TimeEnd == "23:59")
                                            {
                                                sl.IsTimeEndVisible = false;
                                                sl.EffectTitleRow = 0;
                                                sl.EffectValueRow = 1;
                                            }
                                            else
                                            {
                                                TimeSpan end;
                                                TimeSpan start;
                                                if (TimeSpan.TryParse(sl.TimeStart, out start) && TimeSpan.TryParse(sl.TimeEnd, out end))
                                                {
                                                    if (start.Add(new TimeSpan(0, 1, 0)) == end)
                                                    {
                                                        sl.IsTimeEndVisible = false;
                                                        sl.EffectTitleRow = 0;
                                                        sl.EffectValueRow = 1;
                                                    }
                                                    else
                                                    {
                                                        sl.IsTimeEndVisible = true;
                                                    }
                                                }
                                            }
                                            // This must stay after the one-minute check above.
                                            // That check parses TimeStart as plain "HH:mm", and
                                            // with the date prefix the parse would fail.
                                            if (arr[1].Length > 10)
                                            {
                                                sl.TimeStart = arr[1].Substring(15, 2) + "/" + arr[1].Substring(13, 2) + "/" + arr[1].Substring(9, 4) + " - " + _slot[0].Substring(1, 5);
                                            }
                                            if (sl.LightValue.StartsWith("s") || sl.LightValue.StartsWith("S"))
                                            {
                                                sl.Effect = AppResources.txtStaticScene1;
                                                sl.EffectValue = sl.LightValue.Substring(1);
                                            }
                                            else if (sl.LightValue.StartsWith("d") || sl.LightValue.StartsWith("D"))
                                            {
                                                sl.Effect = AppResources.txtTitleDimmer;

                                                if (sl.LightValue == "d000" || sl.LightValue == "D000")
                                                {
                                                    sl.EffectValue = "MIN";
                                                }
                                                else
                                                {
                                                    sl.EffectValue = Convert.ToInt32(sl.LightValue.Substring(1)).ToString("D3");
                                                }
                                            }
                                            else if (sl.LightValue.StartsWith("o") || sl.LightValue.StartsWith("O"))
                                            {
                                                sl.Effect = AppResources.txtOnOff;
                                                if (sl.LightValue.Substring(1) == "000")
                                                {
                                                    sl.EffectValue = "0";
                                                }
                                                else if (sl.LightValue.Substring(1) == "001")
                                                {
                                                    sl.EffectValue = "1";
                                                }
                                            }

                                            // "!#holidays:" has no character at index 11, so no
                                            // weekday is added for holiday codes. The
                                            // dynamic-scene slots of this branch add none either.
                                            if (!dayConst.Contains("holidays"))
                                            {
                                                sl.WeekDayList.Add(GetDayByDayCode(sl.DayCode.Substring(11, 1)));
                                            }
                                            sl.IsDeletable = true;
                                            if (slot.Substring(16, 1) == "d" || slot.Substring(16, 1) == "D")
                                            {
                                                if (slot.Substring(17, 3) == "000")
                                                {
                                                    sl.LightName = "MIN";
                                                }
                                                else
                                                {
                                                    sl.LightName = Convert.ToInt16(slot.Substring(17, 3)).ToString() + "%";
                                                }
                                            }
                                            else if (slot.Substring(16, 1) == "s" || slot.Substring(16, 1) == "S")
                                            {
                                                sl.LightName = AppResources.txtStaticScene + " " + Convert.ToInt16(slot.Substring(17, 3)).ToString();
                                            }
                                            else if (slot.Substring(16, 1) == "o" || slot.Substring(16, 1) == "O")
                                            {
                                                if (sl.EffectValue == "0")
                                                {
                                                    sl.LightName = "OFF";
                                                }
                                                else if (sl.EffectValue == "1")
                                                {
                                                    sl.LightName = "ON";
                                                }
                                            }
                                            bool hiddenslot = false;
                                            if (IsEnable)
                                            {
                                                sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                sl.EnableDisable = "scheduler_disable.png";
                                            }
                                            else
                                            {
                                                hiddenslot = true;
                                                sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                sl.EnableDisable = "scheduler_enable.png";
                                            }
                                            if (!hiddenslot)
                                            {
                                                sl.IsVisible = true;
                                                if (sl.LightValue.StartsWith("S") || sl.LightValue.StartsWith("D") || sl.LightValue.StartsWith("O"))
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.Red;
                                                    sl.EnableDisable = "scheduler_enable.png";
                                                }
                                                else
                                                {
                                                    sl.BackgroundSlot = Xamarin.Forms.Color.FromHex("#2AB200");
                                                    sl.EnableDisable = "scheduler_disable.png";
                                                }
                                            }
                                            else
                                            {
                                                sl.IsVisible = false;
                                            }
                                            DayWeekSlotSchedulerList.Add(sl);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each entry i is compared with every later entry. j runs from the end down to i+1
                // so that RemoveAt(j) only shifts entries already checked, and i itself never
                // moves. Only a lower-case 'a' takes this dynamic-scene path. Upper-case 'A' slots
                // go to the group branch below and merge by timing like the other slots.
                for (int i = 0; i < DayWeekSlotSchedulerList.Count; i++)
                {
                    if (DayWeekSlotSchedulerList[i].LightValue.StartsWith("a")) //DYNAMIC SCENE
                    {
                        if (DayWeekSlotSchedulerList[i].LightValue.Substring(0, 1) == "a")
                        {
                            // Labels for dynamic-scene slots: "000" is the network, above 100 a
                            // lamp, and anything else, 100 included, a single group.
                            if (DayWeekSlotSchedulerList[i].Destination.Substring(1, 3) == "000")
                            {
                                DayWeekSlotSchedulerList[i].strDestination = AppResources.txtDynamicSceneNwk;
                            }
                            else if (Convert.ToInt32(DayWeekSlotSchedulerList[i].Destination.Substring(1, 3)) > 100)
                            {
                                // The digits are parsed, so "105" and "999" both count as lamps.
                                // Digits that are not numeric throw and end the merge for every
                                // later entry.
                                DayWeekSlotSchedulerList[i].strDestination = AppResources.txtDynamicSceneLamp;
                            }
                            else
                            {
                                // The label is fixed at one group, and DestinationList is never
                                // filled for lower-case dynamic slots.
                                DayWeekSlotSchedulerList[i].strDestination = "1 " + AppResources.txtGroup;
                            }
                        }

                        // A dynamic-scene slot is only dropped when it is an exact copy of entry
                        // i, with the same destination as well as the same day, times and light
                        // value.
                        for (int j = DayWeekSlotSchedulerList.Count - 1; j > i; j--)
                        {
                            // Only later entries are removed, so of two identical dynamic slots
                            // the earlier one stays, with its own IdNetwork and IDSlot.
                            if (DayWeekSlotSchedulerList[i].DayCode == DayWeekSlotSchedulerList[j].DayCode &&
                               DayWeekSlotSchedulerList[i].TimeStart == DayWeekSlotSchedulerList[j].TimeStart &&
                               DayWeekSlotSchedulerList[i].TimeEnd == DayWeekSlotSchedulerList[j].TimeEnd &&
                               DayWeekSlotSchedulerList[i].LightValue == DayWeekSlotSchedulerList[j].LightValue &&
                               DayWeekSlotSchedulerList[i].Destination == DayWeekSlotSchedulerList[j].Destination)
                            {
                                DayWeekSlotSchedulerList.RemoveAt(j);
                            }
                        }
                    }
                    else
                    {
                        // The group name is looked up in the slot's own network, and only a
                        // non-empty name is added as a destination.
                        if (App.Networks.GetNetworkInfo(DayWeekSlotSchedulerList[i].IdNetwork).GetGroupName(Convert.ToInt16(DayWeekSlotSchedulerList[i].Destination.Substring(1))) != "")
                        {
                            // GetGroupName receives the number without the letter, 5 for a
                            // destination ending in "005". The lookup is repeated on the next
                            // lines to fill GroupName.
                            SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                            _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[i].IdNetwork;
                            _slotSchedulerDestination.GroupName = App.Networks.GetNetworkInfo(_slotSchedulerDestination.IdNetwork).GetGroupName(Convert.ToInt16(DayWeekSlotSchedulerList[i].Destination.Substring(1)));
                            // Entry i's own group goes first in DestinationList, before anything
                            // merged in below.
                            DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                        }

                        // Label rules for entry i: several destinations are counted as groups, a
                        // lamp (above 100) is named and added, 1-99 is counted by the group names
                        // actually found, and 0 or 100 is the whole network.
                        if (DayWeekSlotSchedulerList[i].DestinationList.Count > 1)
                        {
                            DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtGroups;
                        }
                        else if (Convert.ToInt16(DayWeekSlotSchedulerList[i].Destination.Substring(1)) > 100)
                        {
                            // When no lamp matches, the name part is empty, but the label still
                            // starts with the lamp text and ": ".
                            DayWeekSlotSchedulerList[i].strDestination = AppResources.txtDynamicSceneLamp + ": " + GetLampNameByBllAddress(DayWeekSlotSchedulerList[i].Destination);
                            if (DayWeekSlotSchedulerList[i].strDestination != "")
                            {
                                SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                                _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[i].IdNetwork;
                                // The lamp name is stored as a destination, so that lamps merged
                                // in later are checked against it and not listed twice.
                                _slotSchedulerDestination.GroupName = GetLampNameByBllAddress(DayWeekSlotSchedulerList[i].Destination);
                                DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                            }
                        }
                        else if (Convert.ToInt16(DayWeekSlotSchedulerList[i].Destination.Substring(1)) > 0 && Convert.ToInt16(DayWeekSlotSchedulerList[i].Destination.Substring(1)) < 100)
                        {
                            // The count comes from DestinationList, so a group whose name lookup
                            // gives "" adds nothing and does not raise the count.
                            DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtGroup;
                        }
                        else
                        {
                            // Reached for number 0 and for exactly 100. A non-dynamic slot at 100
                            // is labelled as the whole network here, while a lower-case dynamic
                            // slot at 100 is labelled as one group above.
                            DayWeekSlotSchedulerList[i].strDestination = AppResources.txtWholeNetwork;
                            SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                            _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[i].IdNetwork;
                            _slotSchedulerDestination.GroupName = AppResources.txtWholeNetwork;
                            // The whole-network text is stored as a destination, so entry i counts
                            // as one entry in the label totals computed while merging.
                            DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                        }
                        // Entries with the same day code, start, end and light value fold into
                        // entry i, whatever their destination or network. Each copied destination
                        // keeps the IdNetwork of the slot it came from. Date slots carry the date
                        // inside TimeStart, so slots on different dates never merge.
                        for (int j = DayWeekSlotSchedulerList.Count - 1; j > i; j--)
                        {
                            // LightValue is compared with its case, so a red "S003" and a green
                            // "s003" at the same times stay separate entries. Because LightValue
                            // must match, entry j is never a lower-case dynamic slot here.
                            if (DayWeekSlotSchedulerList[i].DayCode == DayWeekSlotSchedulerList[j].DayCode &&
                               DayWeekSlotSchedulerList[i].TimeStart == DayWeekSlotSchedulerList[j].TimeStart &&
                               DayWeekSlotSchedulerList[i].TimeEnd == DayWeekSlotSchedulerList[j].TimeEnd &&
                               DayWeekSlotSchedulerList[i].LightValue == DayWeekSlotSchedulerList[j].LightValue)
                            {
                                // Lamp numbers above 100 also go through GetGroupName first, and
                                // reach the lamp branch only when it gives "".
                                if (App.Networks.GetNetworkInfo(DayWeekSlotSchedulerList[j].IdNetwork).GetGroupName(Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1))) != "")
                                {
                                    SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                                    _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[j].IdNetwork;
                                    _slotSchedulerDestination.GroupName = App.Networks.GetNetworkInfo(_slotSchedulerDestination.IdNetwork).GetGroupName(Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1)));
                                    DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                                }
                                else
                                {
                                    // A merged slot aimed at the whole network (destination number
                                    // 0) is listed as every group of its own network by name.
                                    // Entry i itself is listed under the single whole-network
                                    // label instead (see the last branch above).
                                    if (Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1)) == 0)
                                    {
                                        // Example: entry i already holds one destination, and the
                                        // merged slot's group lookup gives "" while its network
                                        // has three groups. The list grows to four and the label
                                        // reads "4 " and the groups text.
                                        foreach (Group group in App.Networks.GetNetworkInfo(DayWeekSlotSchedulerList[j].IdNetwork).GetAllGroup())
                                        {
                                            SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                                            _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[j].IdNetwork;
                                            _slotSchedulerDestination.GroupName = group.Name;
                                            DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                                        }
                                    }
                                    else if (Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1)) > 100)
                                    {
                                        // Only lamp names are checked against the names already
                                        // listed. Group names found through GetGroupName are added
                                        // without that check.
                                        bool isnotpresent = true;
                                        SlotSchedulerDestination _slotSchedulerDestination = new SlotSchedulerDestination();
                                        _slotSchedulerDestination.IdNetwork = DayWeekSlotSchedulerList[j].IdNetwork;
                                        // The lamp name is resolved against
                                        // App.CurrentConfiguration, not against the network of
                                        // entry j.
                                        _slotSchedulerDestination.GroupName = GetLampNameByBllAddress(DayWeekSlotSchedulerList[j].Destination);

                                        if (DayWeekSlotSchedulerList[i].DestinationList.Count > 0)
                                        {
                                            foreach (SlotSchedulerDestination destination in DayWeekSlotSchedulerList[i].DestinationList)
                                            {
                                                // Names are compared without IdNetwork, so lamps
                                                // with the same name in two networks are listed
                                                // once.
                                                if (destination.GroupName == _slotSchedulerDestination.GroupName)
                                                {
                                                    isnotpresent = false;
                                                }
                                            }
                                        }
                                        if (isnotpresent)
                                        {
                                            DayWeekSlotSchedulerList[i].DestinationList.Add(_slotSchedulerDestination);
                                        }
                                    }
                                }

                                // The label follows the destination type of entry j. When the
                                // entry merged last is a lamp, the count is shown as single
                                // devices, otherwise as groups, even if the list holds both kinds.
                                if (DayWeekSlotSchedulerList[i].DestinationList.Count > 1)
                                {
                                    // Example: entry i lists one group, and a lamp slot not yet
                                    // listed merges in. The list holds two entries and the label
                                    // reads "2 " and the single-devices text.
                                    if (Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1)) > 100)
                                    {
                                        DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtSingleDevices;
                                    }
                                    else
                                    {
                                        DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtGroups;
                                    }
                                }
                                else if (Convert.ToInt16(DayWeekSlotSchedulerList[j].Destination.Substring(1)) > 100)
                                {
                                    // Reached when the list holds at most one entry, for instance
                                    // when entry i added nothing and j's lamp was the only name
                                    // listed.
                                    DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtSingleDevice;
                                }
                                else
                                {
                                    // A j that adds nothing, such as one whose name lookup gives
                                    // "" and whose number is neither 0 nor above 100, leaves the
                                    // count as it was, yet the label is still rewritten from that
                                    // count. Entry j's IDSlot is discarded when it is removed
                                    // below.
                                    DayWeekSlotSchedulerList[i].strDestination = DayWeekSlotSchedulerList[i].DestinationList.Count.ToString() + " " + AppResources.txtGroup;
                                }

                                // j is removed only after its destination has been copied. Entry i
                                // keeps its own timing, light value and Destination.
                                DayWeekSlotSchedulerList.RemoveAt(j);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Maps a localized day name to its block header. Sunday is 0, Monday to Saturday are 1-6,
        /// and the date label maps to "!#holidays:". Day names are tested before the date label.
        /// </summary>
        private string GetFormatDay(string DayWeek)
        {
            // Contains rather than equality lets DayWeek hold other text besides the day name.
            try
            {
                if (DayWeek.Contains(AppResources.txtMonday))
                {
                    // The trailing '#' ends the header exactly where the first slot begins.
                    // StartsWith in the constructor therefore cannot take a header that only
                    // shares a prefix with this one, such as one with a longer number.
                    return "!#calendar:1#";
                }
                else if (DayWeek.Contains(AppResources.txtTuesday))
                {
                    return "!#calendar:2#";
                }
                else if (DayWeek.Contains(AppResources.txtWednesday))
                {
                    return "!#calendar:3#";
                }
                else if (DayWeek.Contains(AppResources.txtThursday))
                {
                    return "!#calendar:4#";
                }
                else if (DayWeek.Contains(AppResources.txtFriday))
                {
                    return "!#calendar:5#";
                }
                else if (DayWeek.Contains(AppResources.txtSaturday))
                {
                    return "!#calendar:6#";
                }
                else if (DayWeek.Contains(AppResources.txtSunday))
                {
                    return "!#calendar:0#";
                }
                else if (DayWeek.Contains(AppResources.txtDate))
                {
                    return "!#holidays:";
                }
            }
            catch (Exception ex)
            {
            }
            // Reached when no label is found or a test throws, for example on a null DayWeek.
            return "";
        }

        /// <summary>
        /// True when the list is null or holds no slots.
        /// </summary>
        public bool IsEmpty()
        {
            try
            {
                // The property has a public setter, so it can be null even though the constructor
                // always assigns it before anything else.
                if (DayWeekSlotSchedulerList != null)
                {
                    if (DayWeekSlotSchedulerList.Count > 0)
                    {
                        return false;
                    }
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                return true;
            }
        }

        /// <summary>
        /// Starts from the generic static-scene label with the id, for example the static-scene
        /// text followed by " 7".
        /// </summary>
        private string GetSceneNameFromId(int SceneId)
        {
            string SceneName = "";
            try
            {
                // Each id, 1-3 included, gives the static-scene text, a space and the id, so 12
                // gives the text followed by " 12". The lamp scan below may then replace it.
                switch (SceneId)
                {
                    case 1:
                        {
                            SceneName = AppResources.txtStaticScene + " 1";
                            break;
                        }
                    case 2:
                        {
                            SceneName = AppResources.txtStaticScene + " 2";
                            break;
                        }
                    case 3:
                        {
                            SceneName = AppResources.txtStaticScene + " 3";
                            break;
                        }
                    default:
                        {
                            SceneName = AppResources.txtStaticScene + " " + SceneId.ToString();
                            break;
                        }
                }

                // scene_name keeps the first matching name found. at_least_one_equal turns false
                // once a lamp lacks the id or the names differ, and at_least_one is reset for each
                // lamp.
                string scene_name = "";
                bool at_least_one_equal = true;
                bool at_least_one = false;

                // A lamp's own scene name replaces the generic label only when every lamp holds a
                // scene with this id and all those names agree. With no lamps, the generic label
                // stays.
                foreach (LampDetails _lamp in App.CurrentConfiguration.GetLampsInNetwork())
                {
                    at_least_one = false;
                    // k is declared outside the for loop so it can still be read after the loop
                    // stops.
                    int k = 0;
                    // Only each lamp's first driver is consulted. A lamp with no drivers throws,
                    // and the method returns "".
                    for (; k < _lamp.ListLampDrivers[0].ListDriverScenes.Count; k++)
                    {
                        if (_lamp.ListLampDrivers[0].ListDriverScenes[k].BllIdScene == SceneId)
                        {
                            at_least_one = true;
                            if (scene_name == "")
                            {
                                // Only the first lamp holding the id sets scene_name. Every later
                                // lamp is compared against it.
                                scene_name = _lamp.ListLampDrivers[0].ListDriverScenes[k].BllNameScene;
                            }
                            break;
                        }
                    }
                    if (at_least_one == true)
                    {
                        // k still points at the matched scene because the loop stopped there.
                        if (scene_name != _lamp.ListLampDrivers[0].ListDriverScenes[k].BllNameScene)
                        {
                            // A mismatch ends the lamp loop at once, since the result can no
                            // longer change.
                            at_least_one_equal = false;
                            break;
                        }
                    }
                    else
                    {
                        // A lamp without the id does not end the loop, though the generic label is
                        // already certain.
                        at_least_one_equal = false;
                    }
                }

                // Example for id 2: if every lamp's first driver names scene 2 "Warm", the result
                // is "Warm". If one says "Warm" and another "Cool", or a lamp has no scene 2, the
                // static-scene text and " 2" stay.
                if (at_least_one_equal == true && scene_name != "")
                {
                    SceneName = scene_name;
                }

            }
            catch (Exception ex)
            {
                // Any failure returns "" rather than the generic label built above.
                SceneName = "";
            }
            return SceneName;
        }

        /// <summary>
        /// Inverse of the digit in GetFormatDay: "0" is Sunday up to "6" Saturday. Any other code
        /// returns "".
        /// </summary>
        private string GetDayByDayCode(string DayCode)
        {
            try
            {
                // Only a one-character digit string matches. The constructor passes the character
                // at index 11 of DayCode.
                switch (DayCode)
                {
                    case "0":
                        {
                            return AppResources.txtSunday;
                        }
                    case "1":
                        {
                            return AppResources.txtMonday;
                        }
                    case "2":
                        {
                            return AppResources.txtTuesday;
                        }
                    case "3":
                        {
                            return AppResources.txtWednesday;
                        }
                    case "4":
                        {
                            return AppResources.txtThursday;
                        }
                    case "5":
                        {
                            return AppResources.txtFriday;
                        }
                    case "6":
                        {
                            return AppResources.txtSaturday;
                        }
                    default:
                        {
                            // Reached for any other code, null included, since a switch on a null
                            // string goes to default.
                            return "";
                        }
                }
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Finds the lamp whose driver sits at the address encoded in a destination. The number
        /// after the first character, minus 100, becomes four upper-case hex digits: a destination
        /// ending in 355 looks for "00FF".
        /// </summary>
        private string GetLampNameByBllAddress(string _Address, bool IsExadecimal = false)
        {
            try
            {
                string str_lampname = "";
                // The first character is skipped. For a destination ending in 101 the value is 1,
                // and for one ending in 100 it is 0.
                int value = Convert.ToInt32(_Address.Substring(1)) - 100; //Occorre sottrarre 100 per avere l'indirizzo effettivo della lampada.
                // Upper-case hex without padding: 1 gives "1" and 255 gives "FF".
                string _address = value.ToString("X");
                str_lampname = "0000" + _address;
                if (str_lampname.Length > 4)
                {
                    // This class passes in only numbers above 100, so the value is at most 899,
                    // hex "383", and trimming only removes surplus zeros: 1 ends as "0001".
                    str_lampname = str_lampname.Substring(str_lampname.Length - 4);
                }


                // The match is exact, so BllAddress must use the same four-digit upper-case form.
                // Returns the first matching lamp's name, or "" when none matches, no
                // configuration is loaded, or the number cannot be parsed.
                if (App.CurrentConfiguration != null)
                {
                    // Lamps are searched in list order, so when two lamps share an address, the
                    // first one's name is returned.
                    foreach (LampDetails _lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails _driver in _lamp.ListLampDrivers)
                        {
                            if (_driver.BllAddress == str_lampname)
                            {
                                return _lamp.LampName;
                            }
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
    }

}
