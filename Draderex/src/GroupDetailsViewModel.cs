/*
 * Lists the lamps that belong to one group, identified by a single-character id, either plainly
 * or, with Popup set, in popup form. The constructor runs LoadData, which calls
 * CreateItemsDasboard only when a configuration is loaded. The result is padded to nine entries,
 * and IsEmpty checks its first entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Draderex
{
    public class GroupDetailsViewModel
    {
        #region CreateBeaconsLostList

        public List<LampDetails> GroupDetails { get; set; }

        bool IsPopup = false;
        public GroupDetailsViewModel(char IdGroup, bool Popup = false)
        {
            IsPopup = Popup;
            LoadData(IdGroup);
        }
        void LoadData(char IdGroup)
        {
            try
            {
                if (App.CurrentConfiguration != null)
                {
                    GroupDetails = CreateItemsDasboard(IdGroup);
                }
                else
                {
                    GroupDetails = null;
                }
            }
            catch (Exception ex)
            {

            }
        }
        private List<LampDetails> CreateItemsDasboard(char IdGroup)
        {
            try
            {
                List<LampDetails> ListCommands = new List<LampDetails>();
                LampDetails Lamp;

                foreach (LampDetails LampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                    {
                        // Each lamp is tested driver by driver and added at most once. The first
                        // non-button driver that is in the group and is a lamp, a sensor or has
                        // MGW in its name ends the scan of that lamp.
                        if (LampDriverDetails.IsButton == false)
                        {
                            // An empty group slot matches no group.
                            if (LampDriverDetails.BllFirstGroupId?.FirstOrDefault() == IdGroup || LampDriverDetails.BllSecondGroupId?.FirstOrDefault() == IdGroup || LampDriverDetails.BllThirdGroupId?.FirstOrDefault() == IdGroup || LampDriverDetails.BllFourthGroupId?.FirstOrDefault() == IdGroup)
                            {
								if (LampDriverDetails.IsLamp || LampDriverDetails.IsSensor || LampDriverDetails.BllSName?.Contains("MGW") == true)
                                {
                                    Lamp = new LampDetails();
                                    Lamp = LampDetails;
                                    // Every listed lamp starts unchecked.
                                    Lamp.IsChecked = false;
                                    // In popup mode only a driver that is a lamp and not a sensor
                                    // is accepted. Any other matching driver ends the scan of that
                                    // lamp without adding it, so later drivers are not considered.
                                    // Accepted lamps get a different background, and all their
                                    // drivers' colour values are set to -1.
                                    if (IsPopup)
                                    {
                                        if (LampDriverDetails.IsButton || LampDriverDetails.IsSensor || !LampDriverDetails.IsLamp)
                                            break;
                                        else
                                        {
                                            Lamp.BackgroundColor = "#CCFFFFFF";
                                            for (int j = 0; j < Lamp.ListLampDrivers.Count; j++)
                                            {
                                                Lamp.ListLampDrivers[j].WhiteValue = -1;
                                                Lamp.ListLampDrivers[j].RedValue = -1;
                                                Lamp.ListLampDrivers[j].GreenValue = -1;
                                                Lamp.ListLampDrivers[j].BlueValue = -1;
                                                Lamp.ListLampDrivers[j].BllWhiteValue = -1;
                                            }
                                        }
                                    }
                                    ListCommands.Add(Lamp);
                                    break;
                                }
                            }
                        }
                    }
                }

                //ADD EMPTY LIST
                for (int i = ListCommands.Count; i < 9; i++)
                {
                    // Pads to nine entries so IsEmpty can read index 0.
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
        /// True when the list is null, when its first entry has no LampName, or when the check
        /// throws.
        /// </summary>
        public bool IsEmpty()
        {
            try
            {
                if (GroupDetails != null)
                {
                    if (GroupDetails[0].LampName != null)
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
