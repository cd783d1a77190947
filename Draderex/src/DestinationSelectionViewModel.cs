/*
 * Builds the list that a destination picker shows, using the current network configuration. The
 * list holds either the named groups that have at least one member lamp, or the lamps that suit a
 * circadian command or a power-on command. The constructor runs LoadData, which calls the
 * four-argument CreateItemsDasboard and stores its result in CurrentObjectsList; IsEmpty then
 * reads that list. Each list produced is padded with placeholder entries up to nine items, so real
 * entries come first. A failure while building leaves the list null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Draderex
{
    public class DestinationSelectionViewModel
    {
        #region CreateBeaconsLostList

        /// <summary>
        /// Null when there is no current configuration or when building failed; otherwise holds at
        /// least nine entries, real ones first.
        /// </summary>
        public List<LampDetails> CurrentObjectsList { get; set; }

        /// <summary>
        /// The three flags go straight to LoadData. ShowGroups takes precedence, and the other two
        /// only matter when it is false.
        /// </summary>
        public DestinationSelectionViewModel(bool IsCircadian, bool IsPowerOnTxCommand, bool ShowGroups)
        {
            LoadData(IsCircadian, IsPowerOnTxCommand, ShowGroups);
        }
        void LoadData(bool IsCircadian, bool IsPowerOnTxCommand, bool ShowGroups)
        {
            try
            {
                // Without a loaded configuration there is no network to read, so the list stays
                // null and IsEmpty reports true.
                if (App.CurrentConfiguration != null)
                {
                    // The builder also calls App.CurrentConfiguration.GetGroupId, so the
                    // configuration must be present before it runs.
                    CurrentObjectsList = CreateItemsDasboard(IsCircadian, IsPowerOnTxCommand, App.CurrentConfiguration.AppBllNetworkDetails, ShowGroups);
                }
                else
                {
                    CurrentObjectsList = null;
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Chooses one of three sources: the group slots when ShowGroups is set, otherwise lamps
        /// filtered by circadian support or by firmware level. When ShowGroups is false and the two
        /// other flags are both true or both false, no real entries are added and the result holds
        /// only the nine placeholders.
        /// </summary>
        private List<LampDetails> CreateItemsDasboard(bool IsCircadian, bool IsPowerOnTxCommand,  BllNetworkDetails CurrentNetwork, bool ShowGroups)
        {
            try
            {
                // Holds every named group slot before the membership check; only slots with
                // members move on to ListCommands.
                List<LampDetails> ExtendedListGroup = new List<LampDetails>();
                List<LampDetails> ListCommands = new List<LampDetails>();
                LampDetails Lamp;

                // Fifteen slots are read in a fixed order, 1 to 9 and then A to F. A slot whose
                // name is the empty string is skipped. Each created entry gets the slot character
                // as IdLamp, so the output keeps slot order.
                if (ShowGroups)
                {

                    //ADD GROUPS LIST

                    if (CurrentNetwork.GroupName_1 != "")
                    {
                        // The group name serves as both Title and LampName, and every group entry
                        // starts checked.
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_1;
                        Lamp.LampName = CurrentNetwork.GroupName_1;
                        Lamp.IdLamp = "1";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_2 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_2;
                        Lamp.LampName = CurrentNetwork.GroupName_2;
                        Lamp.IdLamp = "2";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_3 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_3;
                        Lamp.LampName = CurrentNetwork.GroupName_3;
                        Lamp.IdLamp = "3";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_4 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_4;
                        Lamp.LampName = CurrentNetwork.GroupName_4;
                        Lamp.IdLamp = "4";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_5 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_5;
                        Lamp.LampName = CurrentNetwork.GroupName_5;
                        Lamp.IdLamp = "5";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_6 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_6;
                        Lamp.LampName = CurrentNetwork.GroupName_6;
                        Lamp.IdLamp = "6";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_7 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_7;
                        Lamp.LampName = CurrentNetwork.GroupName_7;
                        Lamp.IdLamp = "7";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_8 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_8;
                        Lamp.LampName = CurrentNetwork.GroupName_8;
                        Lamp.IdLamp = "8";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_9 != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_9;
                        Lamp.LampName = CurrentNetwork.GroupName_9;
                        Lamp.IdLamp = "9";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_A != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_A;
                        Lamp.LampName = CurrentNetwork.GroupName_A;
                        Lamp.IdLamp = "A";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_B != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_B;
                        Lamp.LampName = CurrentNetwork.GroupName_B;
                        Lamp.IdLamp = "B";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_C != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_C;
                        Lamp.LampName = CurrentNetwork.GroupName_C;
                        Lamp.IdLamp = "C";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_D != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_D;
                        Lamp.LampName = CurrentNetwork.GroupName_D;
                        Lamp.IdLamp = "D";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_E != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_E;
                        Lamp.LampName = CurrentNetwork.GroupName_E;
                        Lamp.IdLamp = "E";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    if (CurrentNetwork.GroupName_F != "")
                    {
                        Lamp = new LampDetails();
                        Lamp.Title = CurrentNetwork.GroupName_F;
                        Lamp.LampName = CurrentNetwork.GroupName_F;
                        Lamp.IdLamp = "F";
                        Lamp.Body = "";
                        Lamp.Avatar = "";
                        Lamp.BackgroundColor = "#33FFFFFF";
                        Lamp.ShowBackgroundColor = true;
                        Lamp.IsNotification = false;
                        Lamp.BackgroundImage = "group_dashboard.png";
                        Lamp.Icon = "";
                        Lamp.Badge = 0;
                        Lamp.IsChecked = true;

                        ExtendedListGroup.Add(Lamp);

                    }

                    // Keeps a group only if some lamp lists it among the four group ids of its
                    // first driver, comparing only the first character of each id. For each group
                    // the lamp scan stops at the first match, so a group is added at most once
                    // even when many lamps belong to it. A lamp with no drivers, or an empty group
                    // id, makes an index throw, and the whole method then returns null.
                    for (int i = 0; i < ExtendedListGroup.Count; i++)
                    {
                        foreach (LampDetails LampDetails in CurrentNetwork.ListNwkLamps)
                        {
                            // GetGroupId is called again for each of the four comparisons; the
                            // or-chain stops at the first one that is equal.
                            if (App.CurrentConfiguration.GetGroupId(ExtendedListGroup[i].Title) == LampDetails.ListLampDrivers[0].BllFirstGroupId[0]
                                || App.CurrentConfiguration.GetGroupId(ExtendedListGroup[i].Title) == LampDetails.ListLampDrivers[0].BllSecondGroupId[0]
                                || App.CurrentConfiguration.GetGroupId(ExtendedListGroup[i].Title) == LampDetails.ListLampDrivers[0].BllThirdGroupId[0]
                                || App.CurrentConfiguration.GetGroupId(ExtendedListGroup[i].Title) == LampDetails.ListLampDrivers[0].BllFourthGroupId[0])
                            {
                                ListCommands.Add(ExtendedListGroup[i]);
                                // Leaves only the lamp scan; the outer loop moves on to the next
                                // group.
                                break;
                            }
                        }
                            
                    }
                    
                }
                else
                {
                    // Circadian mode keeps lamps that have a white or tunable-white driver.
                    if (IsCircadian && !IsPowerOnTxCommand)
                    {
                        // Each lamp's drivers are examined in turn; a lamp with no drivers adds
                        // nothing here.
                        foreach (LampDetails LampDetails in CurrentNetwork.ListNwkLamps)
                        {
                            foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                            {
                                // The condition groups as (not DA and IsLamp) or (DA and not the
                                // bus DALI type), where DA is read from the three characters
                                // starting at index 4 of BllSName. A name shorter than seven
                                // characters makes Substring throw, and the catch then returns
                                // null for the whole list.
                                if (LampDriverDetails.BllSName.Substring(4, 3) != "DA " && LampDriverDetails.IsLamp || LampDriverDetails.BllSName.Substring(4, 3) == "DA " && LampDriverDetails.BllDeviceType != AppResources.txtType_BUSDALI)
                                {
                                    // The device type must equal W or TW exactly. There is no
                                    // break, so a lamp is added once for each of its drivers that
                                    // passes both tests.
                                    if (LampDriverDetails.BllDeviceType == "W" || LampDriverDetails.BllDeviceType == "TW")
                                    {
                                        Lamp = new LampDetails();
                                        Lamp = LampDetails;
                                        ListCommands.Add(Lamp);
                                        
                                    }
                                }

                            }
                        }
                    }
                    else if (!IsCircadian && IsPowerOnTxCommand)
                    {
                        // Power-on mode keeps lamps according to each driver's firmware version,
                        // read as a decimal integer.
                        foreach (LampDetails LampDetails in CurrentNetwork.ListNwkLamps)
                        {
                            foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                            {
                                int FwVer = 0;
                                // A version string that does not parse is skipped quietly instead
                                // of failing the whole list.
                                if (Int32.TryParse(LampDriverDetails.BllFwVersion, out FwVer))
                                {
                                    // Version 182 or higher qualifies, so "182" is added and "181"
                                    // is not. As in the circadian branch, each qualifying driver
                                    // adds its lamp again.
                                    if (FwVer >= 182)
                                    {
                                        Lamp = new LampDetails();
                                        Lamp = LampDetails;
                                        ListCommands.Add(Lamp);

                                    }
                                }
                            }
                        }
                    }
                }

                // Pads with placeholders up to nine entries: four real entries get five
                // placeholders, and nine or more get none. This gives the view a minimum size and
                // lets IsEmpty read index 0 without a bounds error.
                for (int i = ListCommands.Count; i < 9; i++)
                {
                    ListCommands.Add(new LampDetails(true));
                }

                // Entries keep the order in which they were found: slot order for groups, or
                // network lamp order followed by driver order for lamps.
                return ListCommands;
            }
            catch (Exception ex) {
                // Any exception, such as a missing driver or a short device name, discards the
                // partial work and yields null.
                return null;
            }
        }

        /// <summary>
        /// Filters lamps driver by driver. A driver qualifies when its name is not exactly BLL
        /// DALI, its firmware version is at least strFwLimit, and it has fewer than three EnOcean
        /// entries. Both versions go through Convert.ToInt32, so a value it cannot convert makes
        /// the method return null. A lamp is added once per qualifying driver, and the result is
        /// padded to nine entries.
        /// </summary>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork, string strFwLimit)
        {
            try
            {
                List<LampDetails> ExtendedList = new List<LampDetails>();
                List<LampDetails> ListCommands = new List<LampDetails>();
                LampDetails Lamp;

                //ADD LIGHTS LIST
                foreach (LampDetails LampDetails in CurrentNetwork.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                    {
                        // The three tests are joined with &&, so the firmware conversion is
                        // skipped for a BLL DALI driver, and the EnOcean count is read only when
                        // the first two tests hold.
                        if (LampDriverDetails.BllSName != "BLL DALI" && Convert.ToInt32(LampDriverDetails.BllFwVersion) >= Convert.ToInt32(strFwLimit) && LampDriverDetails.EnOceansConfiguration.EnOceanList.Count < 3)
                        {
                            Lamp = new LampDetails();
                            Lamp = LampDetails;
                            ListCommands.Add(Lamp);
                        }
                    }
                }

                //ADD EMPTY LIST
                for (int i = ListCommands.Count; i < 9; i++)
                {
                    ListCommands.Add(new LampDetails(true));
                }

                return ListCommands;
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Reports true when the list is null, when its first entry has a null LampName, or when
        /// reading it throws. Real entries come before the padding, so the first entry decides for
        /// the whole list.
        /// </summary>
        public bool IsEmpty()
        {
            try
            {
                if (CurrentObjectsList != null)
                {
                    // Index 0 exists for any list built here because of the padding; an empty list
                    // assigned through the public setter would throw and be reported as empty by
                    // the catch.
                    if (CurrentObjectsList[0].LampName != null)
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
        #endregion
    }

}
