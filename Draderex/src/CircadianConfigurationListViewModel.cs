/*
 * Rebuilds the slot list of every circadian cycle in a NetworkInfo from the cycle's '#'-separated
 * configuration string, and collects the cycles into CircadianList for display. Each row is read
 * by fixed character positions. The row sets the cycle's destination from a three-character device
 * code and yields one CircadianCycleSlot with its times, intensity, blue channel value and a
 * colour temperature scaled within the cycle's TCRange. Lamp and group names come from the private
 * lookups, with FormatBLLAddress padding lamp addresses for comparison. The cycles are the
 * network's own objects, so their slots, colours, destination and Repeat flag change in place.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace Draderex
{
    public class CircadianConfigurationListViewModel
    {

		#region PUBLIC VARIABLES

        #region Property View

        /// <summary>
        /// Circadian cycles.
        /// </summary>
        public List<CircadianCycle> CircadianList { get; set; }

        #endregion

		#endregion

		#region CONSTRUCTORS
        
        /// <summary>
        /// Initializes a new instance of the <see cref="Draderex.CircadianConfigurationListViewModel"/> class.
        /// </summary>
        public CircadianConfigurationListViewModel(NetworkInfo CurrentNetwork)
        {
            // deviceString, lampValue and groupValue are declared outside the loops, so their
            // values carry over from row to row and from one cycle to the next.
            string deviceString = "";
            CircadianCycleSlot circadianCycleSlot = null;
			int counterCicles = 0;
			int lampValue = 0;
			int drv = 0;

			string groupValue = "";
			
            CircadianList = new List<CircadianCycle>();

			try
			{
                // A null CurrentNetwork or cycle list throws here, and the catch leaves
                // CircadianList empty.
                if (CurrentNetwork.ListCircadianCycles.Count > 0)
				{
                    foreach (var _circadianCycle in CurrentNetwork.ListCircadianCycles)
					{
                        // Clearing first lets the constructor run again on the same network
                        // without duplicating slots.
                        _circadianCycle.CircadianDetails.SlotList.Clear();
						counterCicles = 0;
						// split Configuration String for each row
                        string[] strArray = _circadianCycle.ConfigurationString.Split(new char[] { '#' });
                        if (_circadianCycle.IsEnabled)
                        {
                            _circadianCycle.BackgroundColor = Color.FromHex("#2AB200");
                        }
                        else
                        {
                            _circadianCycle.BackgroundColor = Color.Red;
                        }

						foreach (string strRow in strArray)
						{
							// Skips empty rows, such as the one after a trailing '#', and the "!"
							// row.
							if (strRow != "" && strRow != "!")
							{
								// Row layout by position: 1–5 start time, 7–11 end time, 13–15
								// device code, 16 enable flag, 17–19 intensity, 21–24 blue
								// channel. A shorter row throws in Substring and stops the whole
								// constructor.
								if (deviceString != strRow.Substring(13, 3))
								{
									deviceString = strRow.Substring(13, 3);

								}

								if (deviceString == "000")
								{
                                    if (_circadianCycle.CircadianDetails.Destination != AppResources.txtDynamicSceneNwk)
									{
                                        _circadianCycle.CircadianDetails.Destination = AppResources.txtDynamicSceneNwk;
									}
								}
								else if (Convert.ToInt32(deviceString, 16) > 100)
								{
                                    // A code above 100 when read as hex selects a lamp, whose
                                    // address is the code read as decimal minus 100. For example,
                                    // "105" is 0x105 = 261, so it selects a lamp, and 105 - 100 =
                                    // 5 gives address "5", padded to "0005" by the lookup. "064"
                                    // equals 100 and matches neither branch.
                                    if (_circadianCycle.CircadianDetails.Destination != AppResources.txtDynamicSceneLamp + "|" + GetLampNameByBllAddress(CurrentNetwork, lampValue.ToString("X")))
									{
										lampValue = Convert.ToInt32(deviceString) - 100;
                                        _circadianCycle.CircadianDetails.Destination = AppResources.txtDynamicSceneLamp + "|" + GetLampNameByBllAddress(CurrentNetwork, lampValue.ToString("X"));
									}
								}
								else if (Convert.ToInt32(deviceString, 16) < 100 && _circadianCycle.CircadianDetails.Destination != AppResources.txtDynamicSceneGroup + "|" + GetGroupNameByIDGroup(CurrentNetwork, groupValue) && int.TryParse(deviceString, out drv))
								{
									// A code below 100 that also parses as decimal selects a
									// group: "012" gives drv 12 and group ID "C".
									groupValue = drv.ToString("X");
                                    if (groupValue != "")
                                    {
										_circadianCycle.CircadianDetails.Destination = AppResources.txtDynamicSceneGroup + "|" + GetGroupNameByIDGroup(CurrentNetwork, groupValue);
                                    }
								}

								circadianCycleSlot = new CircadianCycleSlot();

								// counter slot xaml refresh
								counterCicles = counterCicles + 1;
								circadianCycleSlot.ID = counterCicles;

								// start time e end time
								circadianCycleSlot.TimeStart = strRow.Substring(1, 5);
								// Intensity "050" becomes "50 %". Temperature is TCRange[0] plus
								// the range times the blue value in thousandths, in integer
								// arithmetic: with 2700 and 6500 and blue "0500", 2700 + 3800 *
								// 500 / 1000 gives "4600 K".
								circadianCycleSlot.TimeEnd = strRow.Substring(7, 5);

								// light intensity
								circadianCycleSlot.LightIntensity = Convert.ToInt32(strRow.Substring(17, 3)).ToString() + " %";

								// blue channel (DALI code)
								circadianCycleSlot.BlueChannelValue = strRow.Substring(21, 4);
								// temperature color
								circadianCycleSlot.TemperatureColor = (Convert.ToInt32(_circadianCycle.CircadianDetails.TCRange[0]) + (Convert.ToInt32(_circadianCycle.CircadianDetails.TCRange[1]) - Convert.ToInt32(_circadianCycle.CircadianDetails.TCRange[0])) * Convert.ToInt32(circadianCycleSlot.BlueChannelValue) / 1000).ToString() + " K";

								// enabled
								if (strRow.Substring(16, 1) == "d")
								{
									circadianCycleSlot.IsEnabled = true;
                                    circadianCycleSlot.BackgroundColor = Color.FromHex("#2AB200");
								}
								else if (strRow.Substring(16, 1) == "D")
								{
									circadianCycleSlot.IsEnabled = false;
									circadianCycleSlot.BackgroundColor = Color.Red;
								}

                                // Runs after the row's 'd'/'D' flag and replaces it, so every slot
                                // ends with the cycle's IsEnabled and colour.
                                if (_circadianCycle.IsEnabled)
                                {
                                    circadianCycleSlot.IsEnabled = true;
                                    circadianCycleSlot.BackgroundColor = Color.FromHex("#2AB200");
                                }
                                else
                                {
                                    circadianCycleSlot.IsEnabled = false;
                                    circadianCycleSlot.BackgroundColor = Color.Red;
                                }
								// if the end time is 1 minute after the start time it's not a ciclic circadian

								TimeSpan slotTimeStart;
								TimeSpan slotTimeEnd;

								// An end exactly one minute after the start, e.g. "08:00" to
								// "08:01", hides the end time. Any other span shows it and sets
								// Repeat to true, and nothing here resets Repeat, so one such slot
								// marks the whole cycle as repeating. Unparsable times change
								// neither value.
								if (TimeSpan.TryParse(circadianCycleSlot.TimeStart, out slotTimeStart) && TimeSpan.TryParse(circadianCycleSlot.TimeEnd, out slotTimeEnd))
								{
									if (slotTimeStart.Add(new TimeSpan(0, 1, 0)) == slotTimeEnd)
									{
                                        if (!_circadianCycle.CircadianDetails.Repeat)
										{
                                            _circadianCycle.CircadianDetails.Repeat = false;
										}
										circadianCycleSlot.IsTimeEndVisible = false;
									}
									else
									{
                                        _circadianCycle.CircadianDetails.Repeat = true;
										circadianCycleSlot.IsTimeEndVisible = true;
									}
								}

								// add to the list
                                _circadianCycle.CircadianDetails.SlotList.Add(circadianCycleSlot);
							}
						}

						// add name of circadian to the circadian list
                        CircadianList.Add(_circadianCycle);
					}
				}
			}
			catch (Exception ex)
			{
                // Cycles added before the exception stay in CircadianList, and the cycle being
                // parsed may keep a partial slot list.
                string strEx = ex.Message;
			}
		}

		#endregion

		#region PRIVATE METHODS

		/// <summary>
		/// Returns the name of the first lamp that has a driver whose BllAddress equals the padded
		/// address, or "" when none matches or an exception occurs.
		/// </summary>
		private string GetLampNameByBllAddress(NetworkInfo CurrentNetwork, string strBLLAddress)
        {
            try
            {
                foreach (var lamp in CurrentNetwork.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var driver in lamp.ListLampDrivers)
                    {
                        if (driver.BllAddress == FormatBLLAddress(strBLLAddress))
                        {
                            return lamp.LampName;
                        }
                    }
                }
                return "";
            }
            catch(Exception ex)
            {
                string strEx = ex.Message;
                return "";
            }
        }

		/// <summary>
		/// Gets the group name by ID group.
		/// </summary>
		/// <returns>The group name by ID group.</returns>
		/// <param name="strGroupID">String group I.</param>
        private string GetGroupNameByIDGroup(NetworkInfo CurrentNetwork, string strGroupID)
		{
			try
			{
                // An empty ID returns "" without searching; otherwise only its first character is
                // compared with each group's Id.
                if (strGroupID != "")
                {
                    char[] temp = strGroupID.ToCharArray();

                    foreach (var Grp in CurrentNetwork.GetAllGroup())
                    {
                        if (Grp.Id == temp[0])
                        {
                            return Grp.Name;
                        }
                    }    
                }
				return "";
			}
			catch (Exception ex)
			{
                string strEx = ex.Message;
                return "";
			}
		}

		/// <summary>
		/// Left-pads a hex address with zeros to four characters: "5" becomes "0005" and "1A3"
		/// becomes "01A3". An empty string or one longer than four gives "", and null throws and
		/// also gives "".
		/// </summary>
		private string FormatBLLAddress(string strBLLAddress)
		{
			try
			{
				switch (strBLLAddress.Length)
				{
					case 1:
						return "000" + strBLLAddress;
					case 2:
						return "00" + strBLLAddress;
					case 3:
						return "0" + strBLLAddress;
					case 4:
						return strBLLAddress;
					default:
						return "";
				}
			}
			catch(Exception ex)
			{
                string strEx = ex.Message;
                return "";
			}
		}

       

		#endregion

		#region PUBLIC METHODS


        //if list is = null we show an empty list
        public bool IsEmpty()
        {
            try
            {
                // True when CircadianList is null or holds no cycles; a cycle with no slots still
                // counts as an entry.
                if (CircadianList != null)
                {
                    if (CircadianList.Count > 0)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
                
            }
            catch(Exception ex)
            {
                string strEx = ex.Message;
                return true;
            }
        }


        #endregion
    }
}
