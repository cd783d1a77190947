/*
 * Builds the group tiles for one network and marks each group that already appears in the
 * scheduler destination list. It also answers count and emptiness queries about that list. The
 * constructor runs CreateItemsDasboard once and stores the result in DashboardGroupList. If
 * building fails, the property is left null, and CountElement and IsEmpty treat that as zero and
 * empty. A list that builds successfully holds at least nine entries because it is padded with
 * LampDetails(true) items.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public class SelectionGroupListViewModel : ObservableObject
    {
        public List<LampDetails> DashboardGroupList { get; set; }
        /// <summary>
        /// Any exception while building is swallowed, so callers must allow DashboardGroupList to
        /// be null.
        /// </summary>
        public SelectionGroupListViewModel(List<SlotSchedulerDestination> ActualDestinationList, NetworkInfo NetworkSelected) : base(false)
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
                // One tile is made per group returned by GetAllGroup, in that order. LampName
                // carries the network id rather than a lamp name.
                foreach (var group in NetworkSelected.GetAllGroup())
                {
                    item = new LampDetails();
                    item.Title = group.Name;
                    item.LampName = NetworkSelected.IDNetwork;
                    item.Body = "";
                    item.Avatar = "";
                    item.BackgroundColor = "#33FFFFFF";
                    item.ShowBackgroundColor = true;
                    item.IsNotification = false;
                    item.BackgroundImage = "group_dashboard.png";
                    item.Icon = "group.png";
                    item.Badge = 0;
                    item.IsChecked = false;
                    // A group counts as selected when some destination has both this network's id
                    // and this group's name.
                    if (DestinationContainsGroup(NetworkSelected, group.Name, DestinationList))
                    {
                        item.IsChecked = true;
                    }
                    GroupList.Add(item);
                }
                // Pads the list to at least nine entries: with 3 groups, six LampDetails(true)
                // entries follow, and with 12 groups none are added.
                while (GroupList.Count < 9)
                {
                    GroupList.Add(new LampDetails(true));
                }
                return GroupList;
            }
            catch (Exception ex)
            {
                // Any failure, such as a null NetworkSelected, makes the whole result null rather
                // than a partial list.
                return null;
            }
        }
        public bool DestinationContainsGroup(NetworkInfo Network, string GroupName, List<SlotSchedulerDestination> DestinationList)
        {
            try
            {
                // A null DestinationList or Network throws inside the try, and the method ends by
                // returning false.
                foreach (SlotSchedulerDestination destination in DestinationList)
                {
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
                    foreach (var item in DashboardGroupList)
                    {
                        // Only empty-string titles are skipped; an entry whose Title is null is
                        // still counted.
                        if (item.Title != "")
                        {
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
                    // Only the first entry is inspected. An empty list throws on the index, and
                    // the catch reports true.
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
