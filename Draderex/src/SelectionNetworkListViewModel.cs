/*
 * Builds the network tile list for the selection screen from the single network in
 * App.CurrentConfiguration, padded to nine entries. It offers count and emptiness checks over that
 * list, plus a count of destinations for a given network. The constructor stores the built list in
 * DashboardNetworkList and leaves it null if building throws.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public class SelectionNetworkListViewModel : ObservableObject
    {
        public List<LampDetails> DashboardNetworkList { get; set; }
        public SelectionNetworkListViewModel(List<SlotSchedulerDestination> ActualDestinationList) : base(false)
        {
            try
            {
                // Exceptions are swallowed here, so DashboardNetworkList may be null afterwards
                // and the other members must cope with that.
                DashboardNetworkList = CreateItemsDasboard(ActualDestinationList);
            }
            catch (Exception ex)
            {
            }
        }
        private List<LampDetails> CreateItemsDasboard(List<SlotSchedulerDestination> DestinationList)
        {
            try
            {
                List<LampDetails> NetworkList = new List<LampDetails>();
                // Only the current configuration's network becomes a tile, so the list has exactly
                // one real entry followed by padding.
                NetworkInfo n = App.CurrentConfiguration;
                LampDetails item = new LampDetails();
                item.Title = n.NetworkName;
                // LampName holds the network id, the same way the group tiles store it.
                item.LampName = n.IDNetwork;
                item.Body = "";
                item.Avatar = "";
                item.BackgroundColor = "#33FFFFFF";
                item.ShowBackgroundColor = true;
                item.IsNotification = false;
                item.BackgroundImage = "network_dashboard.png";
                item.Icon = "Network.png";
                item.Badge = 0;
                item.IsChecked = false;
                NetworkList.Add(item);
                // With one real entry in the list, this adds eight LampDetails(true) items, giving
                // nine in total.
                while (NetworkList.Count < 9)
                {
                    NetworkList.Add(new LampDetails(true));
                }

                return NetworkList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Counts destinations whose IdNetwork equals the network's id; for destinations on
        /// networks A, B and A, asking about A gives 2. A null list or network throws and yields 0.
        /// </summary>
        public int GetDestinationNetworkCount(NetworkInfo Network, List<SlotSchedulerDestination> DestinationList)
        {
            try
            {
                int count = 0;
                foreach (SlotSchedulerDestination destination in DestinationList)
                {
                    if (destination.IdNetwork == Network.IDNetwork)
                        count++;
                }
                return count;
            }
            catch (Exception ex)
            {
                return 0;
            }
        }
        public int CountElement()
        {
            int count = 0;
            try
            {
                if (DashboardNetworkList != null)
                {
                    foreach (var item in DashboardNetworkList)
                    {
                        // Null titles count as present; only "" is skipped.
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
                if (DashboardNetworkList != null)
                {
                    // Decides on the first entry alone. An empty list throws, and the catch
                    // answers true.
                    if (DashboardNetworkList[0].Title != null && DashboardNetworkList[0].Title != "")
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
