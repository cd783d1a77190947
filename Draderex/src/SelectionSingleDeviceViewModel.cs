/*
 * Builds the single-device tile list for one network from the network's own lamp objects that pass
 * a driver-type filter. Lamps already named in the scheduler destinations are marked, and the list
 * is padded to nine entries. The constructor stores the result in DashboardGroupList and leaves it
 * null if building throws. CountElement and IsEmpty read that property.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public class SelectionSingleDeviceViewModel : ObservableObject
    {
        public List<LampDetails> DashboardGroupList { get; set; }
        public SelectionSingleDeviceViewModel(List<SlotSchedulerDestination> ActualDestinationList, NetworkInfo NetworkSelected) : base(false)
        {
            try
            {
                DashboardGroupList = CreateItemsDasboard(ActualDestinationList, NetworkSelected);
            }
            catch (Exception ex)
            {
            }
        }
        private List<LampDetails> CreateItemsDasboard(List<SlotSchedulerDestination> DestinationList, NetworkInfo NetworkSelected)
        {
            try
            {
                List<LampDetails> GroupList = new List<LampDetails>();
                LampDetails item;
                foreach (var lamp in NetworkSelected.AppBllNetworkDetails.ListNwkLamps)
                {
                    // Only the first driver decides: it must be a lamp, and it must not be a
                    // button, a sensor, of the DALI bus type text, or named "BLL DALI". A lamp
                    // with no drivers throws on [0] and makes the whole method return null.
                    if(lamp.ListLampDrivers[0].IsLamp && !(lamp.ListLampDrivers[0].IsButton || lamp.ListLampDrivers[0].IsSensor || 
                        lamp.ListLampDrivers[0].BllDeviceType == AppResources.txtType_BUSDALI || lamp.ListLampDrivers[0].BllSName == "BLL DALI")) {
                        item = new LampDetails();
                        // item now refers to the network's lamp object itself, so setting Title
                        // and IsChecked below changes that lamp inside NetworkSelected. The object
                        // made on the line before is discarded.
                        item = lamp;
                        item.Title = lamp.LampName;
                        item.IsChecked = false;
                        // The lamp name is checked against the destinations' GroupName, reusing
                        // the same lookup that groups use.
                        if (DestinationContainsGroup(NetworkSelected, lamp.LampName, DestinationList)) {
                            item.IsChecked = true;
                        }
                        GroupList.Add(item);
                    } 
                }
                // Pads the list to at least nine entries; five matching lamps get four
                // LampDetails(true) entries after them.
                while (GroupList.Count < 9)
                {
                    GroupList.Add(new LampDetails(true));
                }
                return GroupList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public bool DestinationContainsGroup(NetworkInfo Network, string GroupName, List<SlotSchedulerDestination> DestinationList)
        {
            try
            {
                foreach (SlotSchedulerDestination destination in DestinationList)
                {
                    // A match needs both the network id and the name. A null list throws and gives
                    // false.
                    if (destination.IdNetwork == Network.IDNetwork && destination.GroupName == GroupName)
                        return true;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }
        public int CountElement()
        {
            int count = 0;
            try
            {
                if (DashboardGroupList != null)
                {
                    foreach(var item in DashboardGroupList)
                    {
                        // Null titles are counted; only "" is skipped.
                        if(item.Title != "") { 
                            count++;
                        }
                    }
                }
                else
                {
                    return count;
                }
            }
            catch (Exception ex)
            {
            }
            return count;
        }
        public bool IsEmpty()
        {
            try
            {
                if (DashboardGroupList != null)
                {
                    // Only the first entry is checked. An empty list throws and returns true
                    // through the catch.
                    if (DashboardGroupList[0].Title != null && DashboardGroupList[0].Title != "")
                        return false;
                    return true;
                }
                return true;
            }
            catch (Exception ex)
            {
                return true;
            }
        }

    }
}
