/*
 * Turns scheduler destinations into tiles, either as group tiles described from App.Networks or as
 * copies of matching lamps from App.CurrentConfiguration. It then splits the full list into pages
 * of MAX_ITEMS_PAGE entries. Each constructor follows a fixed order: build
 * DashboardDestinationList, derive NecessaryPages from its size, then fill
 * DashboardDestinationListLimited with one page padded to nine entries. The order matters because
 * both later steps read the full list. Every tile keeps the destination's network id in Title for
 * the deleting function.
 */
using System;
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using System.Linq;
using Xamarin.Forms;

namespace Draderex
{
    public class SlotSchedulerDestinationViewModel : ObservableObject
    {
        /// <summary>
        /// Page size used both for counting pages and for slicing out a page.
        /// </summary>
        public const int MAX_ITEMS_PAGE = 50;
        /// <summary>
        /// Ceiling of the entry count divided by MAX_ITEMS_PAGE; it stays 0 if construction throws.
        /// </summary>
        public int NecessaryPages;

        public List<LampDetails> DashboardDestinationList { get; set; }
        public List<LampDetails> DashboardDestinationListLimited { get; set; }
        /// <summary>
        /// LoadPage is 1-based. If building fails, the exception is swallowed, the lists stay null
        /// and NecessaryPages stays 0.
        /// </summary>
        public SlotSchedulerDestinationViewModel(List<SlotSchedulerDestination> ActualDestinationList, int LoadPage = 1) : base(false)
        {
            try
            {
                DashboardDestinationList = CreateItemsDasboardWithoutFake(ActualDestinationList);
                // Ceiling division: 120 entries give 120 / 50 = 2 with remainder 20, so
                // NecessaryPages becomes 3, while exactly 100 entries give 2.
                NecessaryPages = DashboardDestinationList.Count / MAX_ITEMS_PAGE;
                if (DashboardDestinationList.Count % MAX_ITEMS_PAGE > 0)
                    NecessaryPages++;
                DashboardDestinationListLimited = CreateItemsDasboardLimited(DashboardDestinationList, LoadPage);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// This constructor always shows page 1. The flag chooses whether destinations are
        /// described as groups or as copies of lamps.
        /// </summary>
        public SlotSchedulerDestinationViewModel(List<SlotSchedulerDestination> ActualDestinationList, bool IsSingleDeviceSelection = false) : base(false)
        {
            try
            {
                DashboardDestinationList = CreateItemsDasboardWithoutFake(ActualDestinationList, IsSingleDeviceSelection);
                NecessaryPages = DashboardDestinationList.Count / MAX_ITEMS_PAGE;
                if (DashboardDestinationList.Count % MAX_ITEMS_PAGE > 0)
                    NecessaryPages++;
                DashboardDestinationListLimited = CreateItemsDasboardLimited(DashboardDestinationList, 1);
            }
            catch (Exception ex)
            {
            }
        }
        private List<LampDetails> CreateItemsDasboardLimited(List<LampDetails> DestinationList, int LoadPage)
        {
            try
            {
                List<LampDetails> ShowingList = new List<LampDetails>();
                int indexStart;
                // Slicing happens only for more than one page; 50 or fewer entries are shown
                // whole.
                if (DestinationList.Count > MAX_ITEMS_PAGE)
                {
                    // Page 2 of 120 entries starts at index 50 and stops before 100, and page 3
                    // takes indices 100 to 119 and then breaks at the end of the list. A page
                    // beyond the last gives an empty slice, which is then padded. LoadPage 0
                    // starts at index -50, throws, and returns null.
                    indexStart = (LoadPage - 1) * MAX_ITEMS_PAGE;
                    for (; indexStart < LoadPage * MAX_ITEMS_PAGE; indexStart++)
                    {
                        if (indexStart < DestinationList.Count)
                            ShowingList.Add(DestinationList[indexStart]);
                        else
                            break;
                    }
                }
                else
                    ShowingList = DestinationList;

                // Pads only when the slice is short; a full page of 50 is left as it is.
                while (ShowingList.Count < 9)
                {
                    ShowingList.Add(new LampDetails(true));
                }
                return ShowingList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        private List<LampDetails> CreateItemsDasboardWithoutFake(List<SlotSchedulerDestination> DestinationList, bool IsSingleDeviceSelection)
        {
            try
            {
                List<LampDetails> GroupList = new List<LampDetails>();
                LampDetails item;
                for (int i = 0; i < DestinationList.Count; i++)
                {
                    item = new LampDetails();
                    // In single-device mode, GroupName is matched against the LampName of each
                    // lamp in the current configuration.
                    if (IsSingleDeviceSelection) {
                        foreach(var lamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps) {
                            // Every matching lamp overwrites item, so with duplicate names the
                            // last match wins. With no match, item stays a fresh LampDetails with
                            // only its defaults.
                            if(lamp.LampName == DestinationList[i].GroupName) {
                                // Because CopyLampObject returns a new object, setting Title and
                                // IsChecked leaves the configuration's own lamp unchanged.
                                item = CopyLampObject(lamp);
                                item.Title = DestinationList[i].IdNetwork; //To keep the Network Id for the deleting function
                                item.IsChecked = false;
                            }
                        }
                    } else {
                        item.LampName = DestinationList[i].GroupName;
                        item.Title = DestinationList[i].IdNetwork; //To keep the Network Id for the deleting function
                        // If GetNetworkInfo throws or returns null for an id, the whole method
                        // returns null. The constructor then leaves every list null.
                        item.Body = App.Networks.GetNetworkInfo(DestinationList[i].IdNetwork).NetworkName;
                        item.Avatar = "";
                        item.BackgroundColor = "#33FFFFFF";
                        item.ShowBackgroundColor = true;
                        item.IsNotification = false;
                        item.BackgroundImage = "group_dashboard.png";
                        item.Icon = "group.png";
                        item.Badge = 0;
                        item.IsChecked = false;
                    }
                    GroupList.Add(item);
                }
                return GroupList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// Builds group tiles only, with the same fields as the non-single-device branch of the
        /// overload above.
        /// </summary>
        private List<LampDetails> CreateItemsDasboardWithoutFake(List<SlotSchedulerDestination> DestinationList)
        {
            try
            {
                List<LampDetails> GroupList = new List<LampDetails>();
                LampDetails item;
                for (int i = 0; i < DestinationList.Count; i++)
                {
                    item = new LampDetails();
                    item.LampName = DestinationList[i].GroupName;
                    item.Title = DestinationList[i].IdNetwork; //To keep the Network Id for the deleting function
                    item.Body = App.Networks.GetNetworkInfo(DestinationList[i].IdNetwork).NetworkName;
                    item.Avatar = "";
                    item.BackgroundColor = "#33FFFFFF";
                    item.ShowBackgroundColor = true;
                    item.IsNotification = false;
                    item.BackgroundImage = "group_dashboard.png";
                    item.Icon = "group.png";
                    item.Badge = 0;
                    item.IsChecked = false;
                    GroupList.Add(item);
                }
                return GroupList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public int CountElement()
        {
            int count = 0;
            try
            {
                if (DashboardDestinationList != null)
                {
                    foreach (var item in DashboardDestinationList)
                    {
                        // Title holds the network id here, so this counts entries whose id is not
                        // "", including any entry with a null Title.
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
                if (DashboardDestinationList != null)
                {
                    // Checks only the first entry's network id. An empty list throws and returns
                    // true.
                    if (DashboardDestinationList[0].Title != null && DashboardDestinationList[0].Title != "")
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

        /// <summary>
        /// Copies each field into a new LampDetails, with a new driver list. A null LampToCopy or a
        /// null driver list throws, and the method returns null.
        /// </summary>
        public LampDetails CopyLampObject(LampDetails LampToCopy)
        {
            try
            {
                LampDetails ResultObject = new LampDetails();
                List<LampDriverDetails> listLampDriver = new List<LampDriverDetails>();
                foreach (var driver in LampToCopy.ListLampDrivers)
                {
                    LampDriverDetails driverToAdd = new LampDriverDetails();
                    // The fresh LampDriverDetails is replaced by the existing driver reference, so
                    // the copy shares its driver objects with the original.
                    driverToAdd = driver;
                    listLampDriver.Add(driverToAdd);
                }
                ResultObject.ListLampDrivers = listLampDriver;
                ResultObject.Title = LampToCopy.Title;
                ResultObject.Body = LampToCopy.Body;
                ResultObject.Avatar = LampToCopy.Avatar;
                ResultObject.BackgroundColor = LampToCopy.BackgroundColor;
                ResultObject.BackgroundImage = LampToCopy.BackgroundImage;
                ResultObject.ShowBackgroundColor = LampToCopy.ShowBackgroundColor;
                ResultObject.IsNotification = LampToCopy.IsNotification;
                ResultObject.Icon = LampToCopy.Icon;
                ResultObject.Badge = LampToCopy.Badge;
                ResultObject.ExtraBackgroundColor = LampToCopy.ExtraBackgroundColor;
                ResultObject.Position = LampToCopy.Position;
                ResultObject.IsPlaced = LampToCopy.IsPlaced;
                ResultObject.LampName = LampToCopy.LampName;
                ResultObject.IdLampMasterUser = LampToCopy.IdLampMasterUser;
                ResultObject.IdLamp = LampToCopy.IdLamp;
                ResultObject.ShowOnMap = LampToCopy.ShowOnMap;
                ResultObject.IsChecked = LampToCopy.IsChecked;
                ResultObject.isNotReachable = LampToCopy.isNotReachable;
                return ResultObject;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
    }
}
