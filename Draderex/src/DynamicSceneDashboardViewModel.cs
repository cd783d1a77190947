/*
 * Builds the scene dashboard for one scene by picking lamps from the current network according to
 * destination. Destination 1 takes the lamp whose name equals the master name, 2 takes the lamps
 * in the master's group, and 3 takes every lamp. The constructor stores its arguments and runs
 * CreateItemsDasboard, which calls AddDashboardList once per picked lamp. AddDashboardList reads
 * the stored scene whose id is the given id plus 10: the first driver's values go into the main
 * phase fields and later drivers' values into the Bis fields, with colours decided by the driver's
 * device type. The list is padded to nine entries, and CountElement and IsEmpty read it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
	public class DynamicSceneDashboardViewModel : ObservableObject
	{
        #region CreateBeaconsLostList

        /// <summary>
        /// Assigned at the start of each build, so after a failure part-way through it keeps the
        /// entries added so far, without padding.
        /// </summary>
        public List<LampSceneDetails> DashboardList { get; set; }

        /// <summary>
        /// Compared with LampName when the destination is 1 and passed to GetGroupId when it is 2;
        /// ignored for destination 3.
        /// </summary>
        string CurrentMaster;
        /// <summary>
        /// Only 1, 2 and 3 select lamps; any other value yields a list of placeholders only.
        /// </summary>
        int CurrentSceneDest;
        //VARIABILE AVVIATA DA ADDDYNAMICSCENEPAGE (SCENE ID)
        int CurrentScedeId;
        //IF LIGHT IS SELECTED BY USER IN DYNAMICSCENEPAGE DASHBOARD THE SWICH IS CHECKED AND THE ITEM IS SAVED
        bool IsChecked;


		/// <summary>
		/// Each row is {mireds, red, green, blue}: seventeen rows, with mireds rising in steps of
		/// 64 from 0 to 1023. SetTunableWhiteColourTemperature interpolates linearly between
		/// neighbouring rows.
		/// </summary>
		int[,] Mireds2RGB = new int[,]{

			{0, 50, 117, 255},
			{63, 88, 153, 255},
			{127, 158, 208, 255},
			{191, 253, 255, 221},
			{255, 255, 202, 124},
			{319, 255, 163, 70},
			{383, 255, 135, 41},
			{447, 255, 112, 24},
			{511, 255, 95, 14},
			{575, 255, 80, 9},
			{639, 255, 70, 5},
			{703, 255, 60, 3},
			{767, 255, 52, 2},
			{831, 255, 45, 1},
			{895, 255, 40, 1},
			{959, 255, 35, 0},
			{1023, 255, 32, 0}
		};


		/// <summary>
		/// Builds the list straight away. Checked defaults to true and is applied to every lamp
		/// entry added.
		/// </summary>
		public DynamicSceneDashboardViewModel(string MasterName, int SceneDestination, int ScedeId, bool Checked = true) : base(false)
        {
            CurrentMaster = MasterName;
            CurrentSceneDest = SceneDestination;
			CurrentScedeId = ScedeId;
			IsChecked = Checked;
            CreateItemsDasboard();
        }
        private List<LampSceneDetails> CreateItemsDasboard()
        {
            try
            {
                DashboardList = new List<LampSceneDetails>();

                foreach (LampDetails LampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {

                    foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                    {
                        // The condition groups as (not DA and IsLamp) or (DA and not the bus DALI
                        // type), with DA read from the three characters starting at index 4 of
                        // BllSName. A shorter name throws and ends the build.
                        if (LampDriverDetails.BllSName.Substring(4, 3) != "DA " && LampDriverDetails.IsLamp || LampDriverDetails.BllSName.Substring(4, 3) == "DA " && LampDriverDetails.BllDeviceType != AppResources.txtType_BUSDALI)
                        {
                            if (CurrentSceneDest == 1)
                            {
                                if (LampDetails.LampName == CurrentMaster)
                                {
                                    AddDashboardList(LampDetails);
                                    // The break leaves only the driver loop, so a destination-1
                                    // lamp is added once. Destinations 2 and 3 break the same
                                    // way, so each lamp is added once.
                                    break;
                                }
                            }
                            else if (CurrentSceneDest == 2)
                            {

                                // Group membership is judged only from the first characters of the
                                // four group ids of the lamp's first driver, whichever driver
                                // passed the filter above.
                                if (App.CurrentConfiguration.GetGroupId(CurrentMaster) == LampDetails.ListLampDrivers[0].BllFirstGroupId[0]
                                    || App.CurrentConfiguration.GetGroupId(CurrentMaster) == LampDetails.ListLampDrivers[0].BllSecondGroupId[0]
                                    || App.CurrentConfiguration.GetGroupId(CurrentMaster) == LampDetails.ListLampDrivers[0].BllThirdGroupId[0]
                                    || App.CurrentConfiguration.GetGroupId(CurrentMaster) == LampDetails.ListLampDrivers[0].BllFourthGroupId[0])
                                {
                                    AddDashboardList(LampDetails);
                                    break;
                                }
                            }
                            else if (CurrentSceneDest == 3)
                            {
                                // Destination 3 adds every lamp that has at least one driver
                                // passing the filter.
                                AddDashboardList(LampDetails);
                                break;
                            }
                        }
                    }
                }

                // Pads to nine entries with placeholders. A lamp that AddDashboardList skips or
                // fails on leaves room for one more placeholder.
                for (int i = DashboardList.Count; i < 9; i++)
                {
                    DashboardList.Add(new LampSceneDetails(true));
                }



                return DashboardList;

            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Counts entries whose Title is not the empty string. Returns 0 when the list is null, and
        /// the count reached so far if reading fails.
        /// </summary>
        public int CountElement()
        {
            int counter = 0;
            try
            {
                if (DashboardList != null)
                {
                    foreach (var item in DashboardList)
                    {
                        if (item.Title != "")
                        {
                            counter++;
                        }
                    }
                }
                else
                {
                    return counter;
                }
            }
            catch (Exception ex)
            {
            }
            return counter;
        }

        /// <summary>
        /// Empty when the list is null, when its first entry's Title is null or empty, or when the
        /// check throws. Real entries come before the padding, so index 0 decides.
        /// </summary>
        public bool IsEmpty()
        {
            try
            {
                if (DashboardList != null)
                {
                    if (DashboardList[0].Title != null && DashboardList[0].Title != "")
                        return false;
                    else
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
        /// Builds one LampSceneDetails from the lamp and its drivers' stored scene values, then
        /// appends it. The append is the last step, so an early return or an exception leaves the
        /// lamp off the dashboard.
        /// </summary>
        private void AddDashboardList(LampDetails LampSelected)
        {
            try
            {
                LampSceneDetails Lamp = new LampSceneDetails();
                Lamp.LampName = LampSelected.LampName;
                Lamp.Title = Lamp.LampName;
                Lamp.Body = "";
                Lamp.Avatar = "";
                Lamp.BackgroundColor = "#33FFFFFF";
                Lamp.ShowBackgroundColor = true;
                Lamp.IsNotification = false;
                Lamp.BackgroundImage = LampSelected.BackgroundImage;
                Lamp.Icon = LampSelected.Icon;
                Lamp.Badge = 0;

                // A driver named BLL DALI after upper-casing ends the method whenever the scene id
                // is above 5, so the whole lamp is omitted, even if earlier drivers were filled
                // in. For example, scene id 6 gives 16, which is over 15.
                for (int DriverIndex = 0; DriverIndex < LampSelected.ListLampDrivers.Count; DriverIndex++)
                {
                    //bus DALI doesn't support scene alarm
                    if (LampSelected.ListLampDrivers[DriverIndex].BllSName.ToUpper() == "BLL DALI" && CurrentScedeId + 10 > 15)
                        return;

                    bool SceneFound = false;
                    foreach (var item in LampSelected.ListLampDrivers[DriverIndex].ListDriverScenes)
                    {
                        // Stored scene ids are the dashboard scene id offset by 10. Only the first
                        // matching scene of each driver is read, because both branches break.
                        if (item.BllIdScene == CurrentScedeId + 10)
                        {
                            SceneFound = true;
                            if (DriverIndex == 0)
                            {
                                // Each value is shown as a percentage by dividing by 10. For
                                // integer values the remainder is dropped, so a stored 755 shows
                                // as 75%.
                                Lamp.WhitePhaseSceneValue = (item.BllWhiteSceneValue / 10).ToString() + "%";
                                Lamp.RedPhaseSceneValue = (item.BllRedSceneValue / 10).ToString() + "%";
                                Lamp.GreenPhaseSceneValue = (item.BllGreenSceneValue / 10).ToString() + "%";
                                Lamp.BluePhaseSceneValue = (item.BllBlueSceneValue / 10).ToString() + "%";

                                // For tunable white, the blue scene value is used as the
                                // colour-temperature input. Otherwise the red, green and blue
                                // values are divided by 1000 to form the colour channels, so 1000
                                // is full intensity.
                                if (IsTw(LampSelected.ListLampDrivers[DriverIndex]))
                                {
                                    Lamp.PhaseColor = SetTunableWhiteColourTemperature(item.BllBlueSceneValue);
                                }
                                else
                                {
                                    Lamp.PhaseColor = new Xamarin.Forms.Color(item.BllRedSceneValue / 1000.0, item.BllGreenSceneValue / 1000.0, item.BllBlueSceneValue / 1000.0);
                                }



                                // A driver whose device type contains neither the RGB nor the TW
                                // marker shows only the white percentage and a transparent swatch.
                                Lamp.ShowPhaseSceneValueRGB = GetDriverShowPahseValueRGB(LampSelected.ListLampDrivers[DriverIndex]);
                                if (Lamp.ShowPhaseSceneValueRGB == false)
                                {
                                    Lamp.ShowWhitePhaseSceneValue = true;
                                    Lamp.PhaseColor = Color.Transparent;
                                }
                                else
                                {
                                    Lamp.ShowWhitePhaseSceneValue = false;
                                }
                                // Cleared here, but any later driver that is processed sets it
                                // back to true, so after the loop it is true whenever a second
                                // driver was handled.
                                Lamp.ShowColorBisPhaseSceneValue = false;
                                break;
                            }
                            else
                            {

                                // Every driver after the first writes the same Bis fields, so with
                                // three or more drivers the last one processed wins.
                                Lamp.WhiteBisPhaseSceneValue = (item.BllWhiteSceneValue / 10).ToString() + "%";
                                Lamp.RedBisPhaseSceneValue = (item.BllRedSceneValue / 10).ToString() + "%";
                                Lamp.GreenBisPhaseSceneValue = (item.BllGreenSceneValue / 10).ToString() + "%";
                                Lamp.BlueBisPhaseSceneValue = (item.BllBlueSceneValue / 10).ToString() + "%";

                                Lamp.BisPhaseColor = new Xamarin.Forms.Color(item.BllRedSceneValue / 1000.0, item.BllGreenSceneValue / 1000.0, item.BllBlueSceneValue / 1000.0);
                                Lamp.ShowBisPhaseSceneValueRGB = GetDriverShowPahseValueRGB(LampSelected.ListLampDrivers[DriverIndex]);
                                if (Lamp.ShowBisPhaseSceneValueRGB == false)
                                {
                                    Lamp.ShowWhiteBisPhaseSceneValue = true;
                                    Lamp.BisPhaseColor = Color.Transparent;
                                }
                                else
                                {
                                    Lamp.ShowWhiteBisPhaseSceneValue = false;
                                }
                                Lamp.ShowColorBisPhaseSceneValue = true;
                                break;
                            }
                        }
                    }

                    // A driver without the scene shows n.d. in place of each percentage. Unlike
                    // the found case, this leaves the white-only flag as it was.
                    if (!SceneFound)
                    {
                        if (DriverIndex == 0)
                        {
                            Lamp.WhitePhaseSceneValue = "n.d.";
                            Lamp.RedPhaseSceneValue = "n.d.";
                            Lamp.GreenPhaseSceneValue = "n.d.";
                            Lamp.BluePhaseSceneValue = "n.d.";

                            Lamp.ShowPhaseSceneValueRGB = GetDriverShowPahseValueRGB(LampSelected.ListLampDrivers[DriverIndex]);
                            if (Lamp.ShowPhaseSceneValueRGB == false)
                            {
                                Lamp.PhaseColor = Color.Transparent;
                            }
                            Lamp.ShowColorBisPhaseSceneValue = false;
                        }
                        else
                        {
                            Lamp.WhiteBisPhaseSceneValue = "n.d.";
                            Lamp.RedBisPhaseSceneValue = "n.d.";
                            Lamp.GreenBisPhaseSceneValue = "n.d.";
                            Lamp.BlueBisPhaseSceneValue = "n.d.";

                            Lamp.ShowBisPhaseSceneValueRGB = GetDriverShowPahseValueRGB(LampSelected.ListLampDrivers[DriverIndex]);
                            if (Lamp.ShowBisPhaseSceneValueRGB == false)
                            {
                                Lamp.BisPhaseColor = Color.Transparent;
                            }
                            Lamp.ShowColorBisPhaseSceneValue = true;
                        }
                    }
                }

                // The constructor's Checked flag is copied to each entry.
                if (IsChecked)
                {
                    Lamp.IsChecked = true;
                }
                else
                {
                    Lamp.IsChecked = false;
                }

                DashboardList.Add(Lamp);

            }
            catch (Exception ex)
            {
            }
        }

		/// <summary>
		/// True when the device type contains the RGB or TW marker from AppResources. A null device
		/// type makes Contains throw, and that is reported as false.
		/// </summary>
		private bool GetDriverShowPahseValueRGB(LampDriverDetails DriverSelected)
		{
			try
			{
                if (DriverSelected.BllDeviceType.Contains(AppResources.txtType_RGB) || DriverSelected.BllDeviceType.Contains(AppResources.txtType_TW))
                {
                    return true;
                }
                else
                {
                    return false;
                }
			}
			catch (Exception ex)
			{
				return false;
			}
		}
        private bool IsTw(LampDriverDetails DriverSelected)
        {
            try
            {
                if (DriverSelected.BllDeviceType.Contains(AppResources.txtType_TW))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Maps a scene value to a display colour in three steps. First the value is scaled to
        /// kelvin as value × 5 + 2000, so 0 gives 2000 K and 1000 gives 7000 K. Then kelvin becomes
        /// mireds as 1,000,000 / kelvin, and the mireds are interpolated in Mireds2RGB. Example:
        /// 200 gives 3000 K and 333 mireds, between rows 319 and 383. Position 14 of 64 then gives
        /// red 255, green 163 + 14×(−28)/64 = 157 and blue 70 + 14×(−29)/64 = 64, with integer
        /// division truncating toward zero.
        /// </summary>
        private Xamarin.Forms.Color SetTunableWhiteColourTemperature(int ColourTemperature)
        {
            try
            {
                ColourTemperature = (ColourTemperature * 5000 / 1000) + 2000;
                int mireds = 1000000 / ColourTemperature;

                if (mireds <= 1023)
                {
                    int i = 0;
                    int segment = 0;
                    int diff;
                    int intermediate;
                    int red = 255;
                    int green = 255;
                    int blue = 255;
                    // The loop stops at the first row whose mireds exceed the input, because
                    // segment then becomes 64. An input of exactly 1023 finds no such row and
                    // stays white.
                    for (i = 1; (i < 17) && (segment == 0); i++)
                    {
                        if (Mireds2RGB[i, 0] > mireds)
                        {
                            segment = Mireds2RGB[i, 0] - Mireds2RGB[i - 1, 0];
                            int position = mireds - Mireds2RGB[i - 1, 0];
                            diff = Mireds2RGB[i, 1] - Mireds2RGB[i - 1, 1];
                            intermediate = position * diff / segment;
                            red = Mireds2RGB[i - 1, 1] + intermediate;
                            diff = Mireds2RGB[i, 2] - Mireds2RGB[i - 1, 2];
                            intermediate = position * diff / segment;
                            green = Mireds2RGB[i - 1, 2] + intermediate;
                            diff = Mireds2RGB[i, 3] - Mireds2RGB[i - 1, 3];
                            intermediate = position * diff / segment;
                            blue = Mireds2RGB[i - 1, 3] + intermediate;
                        }
                    }
                    return new Xamarin.Forms.Color(red / 255.0, green / 255.0, blue / 255.0);
                }
            }
            catch (Exception ex)
            {
            }

            // Reached when the mireds exceed 1023 or the arithmetic throws, for example when the
            // scaled temperature is zero; the fallback is plain white.
            return new Xamarin.Forms.Color(1.0, 1.0, 1.0);
        }
		#endregion
	}

}
