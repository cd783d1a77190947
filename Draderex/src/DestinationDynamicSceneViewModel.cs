/*
 * Builds the list of tiles shown on a destination dashboard from the network details held by
 * App.CurrentConfiguration. Each constructor passes its arguments to the matching LoadData. When a
 * configuration is present, LoadData calls the matching CreateItemsDasboard and stores the result
 * in CurrentObjectsList. The three build paths produce group tiles, lamps that have a qualifying
 * driver, or lamps whose EnOcean setup still has room at a given firmware level. Each list a build
 * returns is padded with LampDetails(true) entries to at least nine items, and any exception
 * during building gives a null list. IsEmpty then looks only at the first entry to decide whether
 * anything real is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Draderex
{
    /// <summary>
    /// Classe che serve per creare un modelView per la pagina <see cref="DestinationDynamicScene"/>.
    /// </summary>
    public class DestinationDynamicSceneViewModel
    {
        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        public DestinationDynamicSceneViewModel(bool ShowGroups)
        {
            // With ShowGroups true, the list holds one tile per named group that at least one
            // network lamp belongs to. With ShowGroups false, it holds the lamps themselves.
            LoadData(ShowGroups);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DestinationDynamicSceneViewModel(LampDetails LampMaster, bool ShowGroups)
        {
            // LampMaster is used only when ShowGroups is true, to choose which groups to show. In
            // lamp mode the result is the same as the network-wide constructor.
            LoadData(LampMaster, ShowGroups);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DestinationDynamicSceneViewModel(string strFwLimit)
        {
            // strFwLimit must convert to a whole number with Convert.ToInt32 once any driver
            // reaches the firmware test. Otherwise the build throws and the list ends up null.
            LoadData(strFwLimit);
        }
        #endregion Constructor

        #region Property

        /// <summary>
        /// Null when no configuration is loaded or when building failed. Otherwise it has at least
        /// nine entries: the real tiles first, in build order, then LampDetails(true) fillers. The
        /// setter is public, so callers may replace it, and IsEmpty copes with a list of any
        /// length.
        /// </summary>
        public List<LampDetails> CurrentObjectsList { get; set; }

        #endregion Property

        #region Methods

        /// <summary>
        /// Gestisce la creazione della Lista di <see cref="LampDetails"/> mostrata a video.
        /// </summary>
        private void LoadData(bool ShowGroups)
        {
            // Any exception here is swallowed. CurrentObjectsList then keeps its earlier value,
            // which for a newly constructed instance is null because the property has no
            // initializer.
            try
            {
                // The configuration is read again inside CreateItemsDasboard (GetGroupId), so this
                // check also protects those later reads in group mode.
                if (App.CurrentConfiguration != null)
                {
                    // CreateItemsDasboard catches its own exceptions and returns null, so a failed
                    // build still reaches this assignment and sets the list to null.
                    CurrentObjectsList = CreateItemsDasboard(App.CurrentConfiguration.AppBllNetworkDetails, ShowGroups);
                }
                else
                {
                    // No padding is applied on this path. A missing configuration gives null
                    // rather than nine fillers, and IsEmpty reports true for it.
                    CurrentObjectsList = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gestisce la creazione della Lista di <see cref="LampDetails"/> mostrata a video.
        /// </summary>
        private void LoadData(LampDetails LampMaster, bool ShowGroups)
        {
            // Same error handling as the network-wide LoadData. A throw leaves CurrentObjectsList
            // unchanged.
            try
            {
                // LampMaster is not checked for null here. In group mode, a null LampMaster makes
                // the group filter throw, and that build returns null.
                if (App.CurrentConfiguration != null)
                {
                    // The network still comes from the configuration. LampMaster only narrows
                    // which group tiles survive.
                    CurrentObjectsList = CreateItemsDasboard(LampMaster, App.CurrentConfiguration.AppBllNetworkDetails, ShowGroups);
                }
                else
                {
                    // Same outcome as the other overloads when no configuration exists: a null
                    // list, not a padded one.
                    CurrentObjectsList = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gestisce la creazione della Lista di <see cref="LampDetails"/> mostrata a video.
        /// </summary>
        private void LoadData(string strFwLimit)
        {
            // A non-numeric strFwLimit or firmware version throws inside the builder, which
            // catches it itself. So this catch does not see those errors, and the list becomes
            // null.
            try
            {
                // This path never shows groups. It lists only lamps that pass the EnOcean and
                // firmware test.
                if (App.CurrentConfiguration != null)
                {
                    //Passaggio dati a ListView
                    CurrentObjectsList = CreateItemsDasboard(App.CurrentConfiguration.AppBllNetworkDetails, strFwLimit);
                }
                else
                {
                    // Without a configuration there is no network to scan, so nothing is padded
                    // and the list is null.
                    CurrentObjectsList = null;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Gestisce la visualizzazione a schermo dei dispositivi presenti all'interno di una rete.
        /// </summary>
        /// <param name="CurrentNetwork">Rete di riferimento.</param>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork, bool ShowGroups)
        {
            // The whole build is all-or-nothing. Any exception, including from indexing or
            // substring calls below, discards partial work and returns null.
            try
            {
                // Groups collects a tile for every named group slot. Only those in use by some
                // lamp are copied into ItemsDasboard.
                List<LampDetails> Groups = new List<LampDetails>();
                // ItemsDasboard is the returned list. It gets the real tiles from one of the two
                // branches, then the fillers.
                List<LampDetails> ItemsDasboard = new List<LampDetails>();
                // The two branches are exclusive. A list holds either group tiles or lamp tiles,
                // never both.
                if (ShowGroups)
                {
                    #region DefineGroupItems
                    // A slot counts as named only when its name differs from the empty string.
                    // Each named slot becomes a tile whose Title and LampName both carry the name
                    // and whose IdLamp is the slot key. Title must keep the configured name,
                    // because the filter below passes it to GetGroupId.
                    if (CurrentNetwork.GroupName_1 != "")
                    {
                        LampDetails Group_1 = new LampDetails();
                        Group_1.Title = CurrentNetwork.GroupName_1;
                        Group_1.LampName = CurrentNetwork.GroupName_1;
                        Group_1.IdLamp = "1";
                        Group_1.Body = "";
                        Group_1.Avatar = "";
                        // All group tiles share this background colour and image, with
                        // ShowBackgroundColor on, so they look the same and differ only in their
                        // name.
                        Group_1.BackgroundColor = "#33FFFFFF";
                        Group_1.ShowBackgroundColor = true;
                        Group_1.IsNotification = false;
                        Group_1.BackgroundImage = "group_dashboard.png";
                        Group_1.Icon = "";
                        Group_1.Badge = 0;
                        // Every group tile starts checked, with no badge and no notification flag.
                        Group_1.IsChecked = true;
                        Groups.Add(Group_1);
                    }
                    // Slots are tested in a fixed order. A tile's position in Groups, and so on
                    // screen, follows slot order and not the alphabetical order of names.
                    if (CurrentNetwork.GroupName_2 != "")
                    {
                        LampDetails Group_2 = new LampDetails();
                        Group_2.Title = CurrentNetwork.GroupName_2;
                        Group_2.LampName = CurrentNetwork.GroupName_2;
                        Group_2.IdLamp = "2";
                        Group_2.Body = "";
                        Group_2.Avatar = "";
                        Group_2.BackgroundColor = "#33FFFFFF";
                        Group_2.ShowBackgroundColor = true;
                        Group_2.IsNotification = false;
                        Group_2.BackgroundImage = "group_dashboard.png";
                        Group_2.Icon = "";
                        Group_2.Badge = 0;
                        Group_2.IsChecked = true;
                        Groups.Add(Group_2);
                    }
                    // Slot 3 uses the same template. A gap, such as an empty slot 2, just shifts
                    // later tiles up one place; IdLamp still keeps the slot key.
                    if (CurrentNetwork.GroupName_3 != "")
                    {
                        LampDetails Group_3 = new LampDetails();
                        Group_3.Title = CurrentNetwork.GroupName_3;
                        Group_3.LampName = CurrentNetwork.GroupName_3;
                        Group_3.IdLamp = "3";
                        Group_3.Body = "";
                        Group_3.Avatar = "";
                        Group_3.BackgroundColor = "#33FFFFFF";
                        Group_3.ShowBackgroundColor = true;
                        Group_3.IsNotification = false;
                        Group_3.BackgroundImage = "group_dashboard.png";
                        Group_3.Icon = "";
                        Group_3.Badge = 0;
                        Group_3.IsChecked = true;
                        Groups.Add(Group_3);
                    }
                    // Slot 4 follows the same template. A tile's IdLamp always matches the slot it
                    // came from, whatever its screen position.
                    if (CurrentNetwork.GroupName_4 != "")
                    {
                        LampDetails Group_4 = new LampDetails();
                        Group_4.Title = CurrentNetwork.GroupName_4;
                        Group_4.LampName = CurrentNetwork.GroupName_4;
                        Group_4.IdLamp = "4";
                        Group_4.Body = "";
                        Group_4.Avatar = "";
                        Group_4.BackgroundColor = "#33FFFFFF";
                        Group_4.ShowBackgroundColor = true;
                        Group_4.IsNotification = false;
                        Group_4.BackgroundImage = "group_dashboard.png";
                        Group_4.Icon = "";
                        Group_4.Badge = 0;
                        Group_4.IsChecked = true;
                        Groups.Add(Group_4);
                    }
                    // Slot 5 follows the same template.
                    if (CurrentNetwork.GroupName_5 != "")
                    {
                        LampDetails Group_5 = new LampDetails();
                        Group_5.Title = CurrentNetwork.GroupName_5;
                        Group_5.LampName = CurrentNetwork.GroupName_5;
                        Group_5.IdLamp = "5";
                        Group_5.Body = "";
                        Group_5.Avatar = "";
                        Group_5.BackgroundColor = "#33FFFFFF";
                        Group_5.ShowBackgroundColor = true;
                        Group_5.IsNotification = false;
                        Group_5.BackgroundImage = "group_dashboard.png";
                        Group_5.Icon = "";
                        Group_5.Badge = 0;
                        Group_5.IsChecked = true;
                        Groups.Add(Group_5);
                    }
                    if (CurrentNetwork.GroupName_6 != "")
                    {
                        LampDetails Group_6 = new LampDetails();
                        Group_6.Title = CurrentNetwork.GroupName_6;
                        Group_6.LampName = CurrentNetwork.GroupName_6;
                        Group_6.IdLamp = "6";
                        Group_6.Body = "";
                        Group_6.Avatar = "";
                        Group_6.BackgroundColor = "#33FFFFFF";
                        Group_6.ShowBackgroundColor = true;
                        Group_6.IsNotification = false;
                        Group_6.BackgroundImage = "group_dashboard.png";
                        Group_6.Icon = "";
                        Group_6.Badge = 0;
                        Group_6.IsChecked = true;
                        Groups.Add(Group_6);
                    }
                    // Slot 7 follows the same template. There are fifteen slots in all, so Groups
                    // can hold at most fifteen tiles.
                    if (CurrentNetwork.GroupName_7 != "")
                    {
                        LampDetails Group_7 = new LampDetails();
                        Group_7.Title = CurrentNetwork.GroupName_7;
                        Group_7.LampName = CurrentNetwork.GroupName_7;
                        Group_7.IdLamp = "7";
                        Group_7.Body = "";
                        Group_7.Avatar = "";
                        Group_7.BackgroundColor = "#33FFFFFF";
                        Group_7.ShowBackgroundColor = true;
                        Group_7.IsNotification = false;
                        Group_7.BackgroundImage = "group_dashboard.png";
                        Group_7.Icon = "";
                        Group_7.Badge = 0;
                        Group_7.IsChecked = true;
                        Groups.Add(Group_7);
                    }
                    if (CurrentNetwork.GroupName_8 != "")
                    {
                        LampDetails Group_8 = new LampDetails();
                        Group_8.Title = CurrentNetwork.GroupName_8;
                        Group_8.LampName = CurrentNetwork.GroupName_8;
                        Group_8.IdLamp = "8";
                        Group_8.Body = "";
                        Group_8.Avatar = "";
                        Group_8.BackgroundColor = "#33FFFFFF";
                        Group_8.ShowBackgroundColor = true;
                        Group_8.IsNotification = false;
                        Group_8.BackgroundImage = "group_dashboard.png";
                        Group_8.Icon = "";
                        Group_8.Badge = 0;
                        Group_8.IsChecked = true;
                        Groups.Add(Group_8);
                    }
                    // Slot 9 is the last of the digit keys. The slots after it use the letters A
                    // to F as IdLamp.
                    if (CurrentNetwork.GroupName_9 != "")
                    {
                        LampDetails Group_9 = new LampDetails();
                        Group_9.Title = CurrentNetwork.GroupName_9;
                        Group_9.LampName = CurrentNetwork.GroupName_9;
                        Group_9.IdLamp = "9";
                        Group_9.Body = "";
                        Group_9.Avatar = "";
                        Group_9.BackgroundColor = "#33FFFFFF";
                        Group_9.ShowBackgroundColor = true;
                        Group_9.IsNotification = false;
                        Group_9.BackgroundImage = "group_dashboard.png";
                        Group_9.Icon = "";
                        Group_9.Badge = 0;
                        Group_9.IsChecked = true;
                        Groups.Add(Group_9);
                    }
                    // First letter slot. IdLamp is the single letter "A", not a number, so code
                    // reading IdLamp for groups must accept both digits and letters.
                    if (CurrentNetwork.GroupName_A != "")
                    {
                        LampDetails Group_A = new LampDetails();
                        Group_A.Title = CurrentNetwork.GroupName_A;
                        Group_A.LampName = CurrentNetwork.GroupName_A;
                        Group_A.IdLamp = "A";
                        Group_A.Body = "";
                        Group_A.Avatar = "";
                        Group_A.BackgroundColor = "#33FFFFFF";
                        Group_A.ShowBackgroundColor = true;
                        Group_A.IsNotification = false;
                        Group_A.BackgroundImage = "group_dashboard.png";
                        Group_A.Icon = "";
                        Group_A.Badge = 0;
                        Group_A.IsChecked = true;
                        Groups.Add(Group_A);
                    }
                    if (CurrentNetwork.GroupName_B != "")
                    {
                        LampDetails Group_B = new LampDetails();
                        Group_B.Title = CurrentNetwork.GroupName_B;
                        Group_B.LampName = CurrentNetwork.GroupName_B;
                        Group_B.IdLamp = "B";
                        Group_B.Body = "";
                        Group_B.Avatar = "";
                        Group_B.BackgroundColor = "#33FFFFFF";
                        Group_B.ShowBackgroundColor = true;
                        Group_B.IsNotification = false;
                        Group_B.BackgroundImage = "group_dashboard.png";
                        Group_B.Icon = "";
                        Group_B.Badge = 0;
                        Group_B.IsChecked = true;
                        Groups.Add(Group_B);
                    }
                    if (CurrentNetwork.GroupName_C != "")
                    {
                        LampDetails Group_C = new LampDetails();
                        Group_C.Title = CurrentNetwork.GroupName_C;
                        Group_C.LampName = CurrentNetwork.GroupName_C;
                        Group_C.IdLamp = "C";
                        Group_C.Body = "";
                        Group_C.Avatar = "";
                        Group_C.BackgroundColor = "#33FFFFFF";
                        Group_C.ShowBackgroundColor = true;
                        Group_C.IsNotification = false;
                        Group_C.BackgroundImage = "group_dashboard.png";
                        Group_C.Icon = "";
                        Group_C.Badge = 0;
                        Group_C.IsChecked = true;
                        Groups.Add(Group_C);
                    }
                    if (CurrentNetwork.GroupName_D != "")
                    {
                        LampDetails Group_D = new LampDetails();
                        Group_D.Title = CurrentNetwork.GroupName_D;
                        Group_D.LampName = CurrentNetwork.GroupName_D;
                        Group_D.IdLamp = "D";
                        Group_D.Body = "";
                        Group_D.Avatar = "";
                        Group_D.BackgroundColor = "#33FFFFFF";
                        Group_D.ShowBackgroundColor = true;
                        Group_D.IsNotification = false;
                        Group_D.BackgroundImage = "group_dashboard.png";
                        Group_D.Icon = "";
                        Group_D.Badge = 0;
                        Group_D.IsChecked = true;
                        Groups.Add(Group_D);
                    }
                    if (CurrentNetwork.GroupName_E != "")
                    {
                        LampDetails Group_E = new LampDetails();
                        Group_E.Title = CurrentNetwork.GroupName_E;
                        Group_E.LampName = CurrentNetwork.GroupName_E;
                        Group_E.IdLamp = "E";
                        Group_E.Body = "";
                        Group_E.Avatar = "";
                        Group_E.BackgroundColor = "#33FFFFFF";
                        Group_E.ShowBackgroundColor = true;
                        Group_E.IsNotification = false;
                        Group_E.BackgroundImage = "group_dashboard.png";
                        Group_E.Icon = "";
                        Group_E.Badge = 0;
                        Group_E.IsChecked = true;
                        Groups.Add(Group_E);
                    }
                    // Last slot, F. After this block Groups holds between zero and fifteen tiles,
                    // in slot order.
                    if (CurrentNetwork.GroupName_F != "")
                    {
                        LampDetails Group_F = new LampDetails();
                        Group_F.Title = CurrentNetwork.GroupName_F;
                        Group_F.LampName = CurrentNetwork.GroupName_F;
                        Group_F.IdLamp = "F";
                        Group_F.Body = "";
                        Group_F.Avatar = "";
                        Group_F.BackgroundColor = "#33FFFFFF";
                        Group_F.ShowBackgroundColor = true;
                        Group_F.IsNotification = false;
                        Group_F.BackgroundImage = "group_dashboard.png";
                        Group_F.Icon = "";
                        Group_F.Badge = 0;
                        Group_F.IsChecked = true;
                        Groups.Add(Group_F);
                    }
                    #endregion
                    // Groups are checked in slot order, so the tiles that survive keep that
                    // relative order in ItemsDasboard.
                    for (int i = 0; i < Groups.Count; i++)
                    {
                        // An empty lamp list means no group is kept, and the result is nine
                        // fillers.
                        foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
                        {
                            // A group matches a lamp when its ID from GetGroupId equals element 0
                            // of any of the four group ID fields on the lamp's first driver. Other
                            // drivers of the lamp are not checked. A lamp with no drivers makes
                            // ListLampDrivers[0] throw, and the whole build returns null.
                            // GetGroupId may run up to four times per lamp, because the || chain
                            // stops at the first hit.
                            if (App.CurrentConfiguration.GetGroupId(Groups[i].Title) == lamp.ListLampDrivers[0].BllFirstGroupId[0] ||
                                App.CurrentConfiguration.GetGroupId(Groups[i].Title) == lamp.ListLampDrivers[0].BllSecondGroupId[0] ||
                                App.CurrentConfiguration.GetGroupId(Groups[i].Title) == lamp.ListLampDrivers[0].BllThirdGroupId[0] ||
                                App.CurrentConfiguration.GetGroupId(Groups[i].Title) == lamp.ListLampDrivers[0].BllFourthGroupId[0])
                            {
                                // Example: if group "Hall" matches element 0 of the second group
                                // field on the third lamp, the "Hall" tile is added once at this
                                // point.
                                ItemsDasboard.Add(Groups[i]);
                                // The break ends the lamp scan for this group. A group shared by
                                // many lamps is added only once, and the outer loop moves to the
                                // next group.
                                break;
                            }
                        }
                    }
                }
                else
                {
                    #region DefineLamps
                    // In lamp mode the group slots are not read at all. Each driver of each lamp
                    // is tested on its own.
                    foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
                    {
                        // SingleLamp is declared outside the driver loop and reassigned for every
                        // driver that qualifies.
                        LampDetails SingleLamp;
                        foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                        {
                            // Substring(4, 3) takes the characters at index 4, 5 and 6, so any
                            // driver name shorter than seven characters throws and the whole list
                            // becomes null. && binds tighter than ||: a driver qualifies if the
                            // slice is not "DA " and IsLamp is set, or if the slice is "DA " and
                            // BllDeviceType differs from AppResources.txtType_BUSDALI. For a name
                            // whose slice is "DA ", IsLamp is ignored.
                            if (driver.BllSName.Substring(4, 3) != "DA " && driver.IsLamp ||
                                driver.BllSName.Substring(4, 3) == "DA " && driver.BllDeviceType != AppResources.txtType_BUSDALI)
                            {
                                // The lamp is added once for each qualifying driver. A lamp with
                                // two qualifying drivers shows up twice, and its place in the list
                                // follows the network's lamp order.
                                SingleLamp = new LampDetails();
                                SingleLamp = lamp;
                                ItemsDasboard.Add(SingleLamp);
                            }
                        }
                    }
                    #endregion
                }
                // Pads the list to a minimum of nine entries. Example: three real tiles get six
                // fillers, for nine in all. Twelve real tiles get none, and the list stays at
                // twelve.
                while (ItemsDasboard.Count < 9)
                {
                    ItemsDasboard.Add(new LampDetails(true));
                }
                // A returned list is never empty, so callers can read index 0 without a count
                // check.
                return ItemsDasboard;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Gestisce la visualizzazione a schermo dei dispositivi presenti all'interno di una rete.
        /// </summary>
        /// <param name="CurrentNetwork">Rete di riferimento.</param>
        private List<LampDetails> CreateItemsDasboard(LampDetails LampMaster, BllNetworkDetails CurrentNetwork, bool ShowGroups)
        {
            // Same all-or-nothing rule as the network-wide builder. Any throw, including a null or
            // driverless LampMaster in group mode, returns null.
            try
            {
                // Groups is built exactly as in the network-wide overload. Only the filter that
                // follows differs.
                List<LampDetails> Groups = new List<LampDetails>();
                List<LampDetails> ItemsDasboard = new List<LampDetails>();
                // ShowGroups decides whether LampMaster is used at all. In the else branch it is
                // never read.
                if (ShowGroups)
                {
                    #region DefineGroupItems
                    // Same fifteen-slot template, slots 1 to 9 then A to F, each named slot giving
                    // one checked tile whose Title is the configured name.
                    if (CurrentNetwork.GroupName_1 != "")
                    {
                        LampDetails Group_1 = new LampDetails();
                        Group_1.Title = CurrentNetwork.GroupName_1;
                        Group_1.LampName = CurrentNetwork.GroupName_1;
                        Group_1.IdLamp = "1";
                        Group_1.Body = "";
                        Group_1.Avatar = "";
                        Group_1.BackgroundColor = "#33FFFFFF";
                        Group_1.ShowBackgroundColor = true;
                        Group_1.IsNotification = false;
                        Group_1.BackgroundImage = "group_dashboard.png";
                        Group_1.Icon = "";
                        Group_1.Badge = 0;
                        Group_1.IsChecked = true;
                        Groups.Add(Group_1);
                    }
                    // Slot 2 follows the same template and order as before.
                    if (CurrentNetwork.GroupName_2 != "")
                    {
                        LampDetails Group_2 = new LampDetails();
                        Group_2.Title = CurrentNetwork.GroupName_2;
                        Group_2.LampName = CurrentNetwork.GroupName_2;
                        Group_2.IdLamp = "2";
                        Group_2.Body = "";
                        Group_2.Avatar = "";
                        Group_2.BackgroundColor = "#33FFFFFF";
                        Group_2.ShowBackgroundColor = true;
                        Group_2.IsNotification = false;
                        Group_2.BackgroundImage = "group_dashboard.png";
                        Group_2.Icon = "";
                        Group_2.Badge = 0;
                        Group_2.IsChecked = true;
                        Groups.Add(Group_2);
                    }
                    if (CurrentNetwork.GroupName_3 != "")
                    {
                        LampDetails Group_3 = new LampDetails();
                        Group_3.Title = CurrentNetwork.GroupName_3;
                        Group_3.LampName = CurrentNetwork.GroupName_3;
                        Group_3.IdLamp = "3";
                        Group_3.Body = "";
                        Group_3.Avatar = "";
                        Group_3.BackgroundColor = "#33FFFFFF";
                        Group_3.ShowBackgroundColor = true;
                        Group_3.IsNotification = false;
                        Group_3.BackgroundImage = "group_dashboard.png";
                        Group_3.Icon = "";
                        Group_3.Badge = 0;
                        Group_3.IsChecked = true;
                        Groups.Add(Group_3);
                    }
                    if (CurrentNetwork.GroupName_4 != "")
                    {
                        LampDetails Group_4 = new LampDetails();
                        Group_4.Title = CurrentNetwork.GroupName_4;
                        Group_4.LampName = CurrentNetwork.GroupName_4;
                        Group_4.IdLamp = "4";
                        Group_4.Body = "";
                        Group_4.Avatar = "";
                        Group_4.BackgroundColor = "#33FFFFFF";
                        Group_4.ShowBackgroundColor = true;
                        Group_4.IsNotification = false;
                        Group_4.BackgroundImage = "group_dashboard.png";
                        Group_4.Icon = "";
                        Group_4.Badge = 0;
                        Group_4.IsChecked = true;
                        Groups.Add(Group_4);
                    }
                    if (CurrentNetwork.GroupName_5 != "")
                    {
                        LampDetails Group_5 = new LampDetails();
                        Group_5.Title = CurrentNetwork.GroupName_5;
                        Group_5.LampName = CurrentNetwork.GroupName_5;
                        Group_5.IdLamp = "5";
                        Group_5.Body = "";
                        Group_5.Avatar = "";
                        Group_5.BackgroundColor = "#33FFFFFF";
                        Group_5.ShowBackgroundColor = true;
                        Group_5.IsNotification = false;
                        Group_5.BackgroundImage = "group_dashboard.png";
                        Group_5.Icon = "";
                        Group_5.Badge = 0;
                        Group_5.IsChecked = true;
                        Groups.Add(Group_5);
                    }
                    if (CurrentNetwork.GroupName_6 != "")
                    {
                        LampDetails Group_6 = new LampDetails();
                        Group_6.Title = CurrentNetwork.GroupName_6;
                        Group_6.LampName = CurrentNetwork.GroupName_6;
                        Group_6.IdLamp = "6";
                        Group_6.Body = "";
                        Group_6.Avatar = "";
                        Group_6.BackgroundColor = "#33FFFFFF";
                        Group_6.ShowBackgroundColor = true;
                        Group_6.IsNotification = false;
                        Group_6.BackgroundImage = "group_dashboard.png";
                        Group_6.Icon = "";
                        Group_6.Badge = 0;
                        Group_6.IsChecked = true;
                        Groups.Add(Group_6);
                    }
                    if (CurrentNetwork.GroupName_7 != "")
                    {
                        LampDetails Group_7 = new LampDetails();
                        Group_7.Title = CurrentNetwork.GroupName_7;
                        Group_7.LampName = CurrentNetwork.GroupName_7;
                        Group_7.IdLamp = "7";
                        Group_7.Body = "";
                        Group_7.Avatar = "";
                        Group_7.BackgroundColor = "#33FFFFFF";
                        Group_7.ShowBackgroundColor = true;
                        Group_7.IsNotification = false;
                        Group_7.BackgroundImage = "group_dashboard.png";
                        Group_7.Icon = "";
                        Group_7.Badge = 0;
                        Group_7.IsChecked = true;
                        Groups.Add(Group_7);
                    }
                    if (CurrentNetwork.GroupName_8 != "")
                    {
                        LampDetails Group_8 = new LampDetails();
                        Group_8.Title = CurrentNetwork.GroupName_8;
                        Group_8.LampName = CurrentNetwork.GroupName_8;
                        Group_8.IdLamp = "8";
                        Group_8.Body = "";
                        Group_8.Avatar = "";
                        Group_8.BackgroundColor = "#33FFFFFF";
                        Group_8.ShowBackgroundColor = true;
                        Group_8.IsNotification = false;
                        Group_8.BackgroundImage = "group_dashboard.png";
                        Group_8.Icon = "";
                        Group_8.Badge = 0;
                        Group_8.IsChecked = true;
                        Groups.Add(Group_8);
                    }
                    if (CurrentNetwork.GroupName_9 != "")
                    {
                        LampDetails Group_9 = new LampDetails();
                        Group_9.Title = CurrentNetwork.GroupName_9;
                        Group_9.LampName = CurrentNetwork.GroupName_9;
                        Group_9.IdLamp = "9";
                        Group_9.Body = "";
                        Group_9.Avatar = "";
                        Group_9.BackgroundColor = "#33FFFFFF";
                        Group_9.ShowBackgroundColor = true;
                        Group_9.IsNotification = false;
                        Group_9.BackgroundImage = "group_dashboard.png";
                        Group_9.Icon = "";
                        Group_9.Badge = 0;
                        Group_9.IsChecked = true;
                        Groups.Add(Group_9);
                    }
                    // Letter slots A to F follow the digit slots here too, so group tiles are
                    // ordered the same way in both overloads.
                    if (CurrentNetwork.GroupName_A != "")
                    {
                        LampDetails Group_A = new LampDetails();
                        Group_A.Title = CurrentNetwork.GroupName_A;
                        Group_A.LampName = CurrentNetwork.GroupName_A;
                        Group_A.IdLamp = "A";
                        Group_A.Body = "";
                        Group_A.Avatar = "";
                        Group_A.BackgroundColor = "#33FFFFFF";
                        Group_A.ShowBackgroundColor = true;
                        Group_A.IsNotification = false;
                        Group_A.BackgroundImage = "group_dashboard.png";
                        Group_A.Icon = "";
                        Group_A.Badge = 0;
                        Group_A.IsChecked = true;
                        Groups.Add(Group_A);
                    }
                    if (CurrentNetwork.GroupName_B != "")
                    {
                        LampDetails Group_B = new LampDetails();
                        Group_B.Title = CurrentNetwork.GroupName_B;
                        Group_B.LampName = CurrentNetwork.GroupName_B;
                        Group_B.IdLamp = "B";
                        Group_B.Body = "";
                        Group_B.Avatar = "";
                        Group_B.BackgroundColor = "#33FFFFFF";
                        Group_B.ShowBackgroundColor = true;
                        Group_B.IsNotification = false;
                        Group_B.BackgroundImage = "group_dashboard.png";
                        Group_B.Icon = "";
                        Group_B.Badge = 0;
                        Group_B.IsChecked = true;
                        Groups.Add(Group_B);
                    }
                    if (CurrentNetwork.GroupName_C != "")
                    {
                        LampDetails Group_C = new LampDetails();
                        Group_C.Title = CurrentNetwork.GroupName_C;
                        Group_C.LampName = CurrentNetwork.GroupName_C;
                        Group_C.IdLamp = "C";
                        Group_C.Body = "";
                        Group_C.Avatar = "";
                        Group_C.BackgroundColor = "#33FFFFFF";
                        Group_C.ShowBackgroundColor = true;
                        Group_C.IsNotification = false;
                        Group_C.BackgroundImage = "group_dashboard.png";
                        Group_C.Icon = "";
                        Group_C.Badge = 0;
                        Group_C.IsChecked = true;
                        Groups.Add(Group_C);
                    }
                    if (CurrentNetwork.GroupName_D != "")
                    {
                        LampDetails Group_D = new LampDetails();
                        Group_D.Title = CurrentNetwork.GroupName_D;
                        Group_D.LampName = CurrentNetwork.GroupName_D;
                        Group_D.IdLamp = "D";
                        Group_D.Body = "";
                        Group_D.Avatar = "";
                        Group_D.BackgroundColor = "#33FFFFFF";
                        Group_D.ShowBackgroundColor = true;
                        Group_D.IsNotification = false;
                        Group_D.BackgroundImage = "group_dashboard.png";
                        Group_D.Icon = "";
                        Group_D.Badge = 0;
                        Group_D.IsChecked = true;
                        Groups.Add(Group_D);
                    }
                    if (CurrentNetwork.GroupName_E != "")
                    {
                        LampDetails Group_E = new LampDetails();
                        Group_E.Title = CurrentNetwork.GroupName_E;
                        Group_E.LampName = CurrentNetwork.GroupName_E;
                        Group_E.IdLamp = "E";
                        Group_E.Body = "";
                        Group_E.Avatar = "";
                        Group_E.BackgroundColor = "#33FFFFFF";
                        Group_E.ShowBackgroundColor = true;
                        Group_E.IsNotification = false;
                        Group_E.BackgroundImage = "group_dashboard.png";
                        Group_E.Icon = "";
                        Group_E.Badge = 0;
                        Group_E.IsChecked = true;
                        Groups.Add(Group_E);
                    }
                    // Slot F closes the list. Up to fifteen candidate groups reach the filter
                    // below.
                    if (CurrentNetwork.GroupName_F != "")
                    {
                        LampDetails Group_F = new LampDetails();
                        Group_F.Title = CurrentNetwork.GroupName_F;
                        Group_F.LampName = CurrentNetwork.GroupName_F;
                        Group_F.IdLamp = "F";
                        Group_F.Body = "";
                        Group_F.Avatar = "";
                        Group_F.BackgroundColor = "#33FFFFFF";
                        Group_F.ShowBackgroundColor = true;
                        Group_F.IsNotification = false;
                        Group_F.BackgroundImage = "group_dashboard.png";
                        Group_F.Icon = "";
                        Group_F.Badge = 0;
                        Group_F.IsChecked = true;
                        Groups.Add(Group_F);
                    }
                    #endregion
                    // Each group is compared against LampMaster alone, so only the groups that
                    // lamp belongs to are kept. This can give fewer tiles than the network-wide
                    // overload.
                    for (int i = 0; i < Groups.Count; i++)
                    {
                        // The comparison uses element 0 of the four group ID fields on
                        // LampMaster's first driver only. No break is needed, because each group
                        // is tested once and can be added at most once.
                        if (App.CurrentConfiguration.GetGroupId(Groups[i].Title) == LampMaster.ListLampDrivers[0].BllFirstGroupId[0] ||
                            App.CurrentConfiguration.GetGroupId(Groups[i].Title) == LampMaster.ListLampDrivers[0].BllSecondGroupId[0] ||
                            App.CurrentConfiguration.GetGroupId(Groups[i].Title) == LampMaster.ListLampDrivers[0].BllThirdGroupId[0] ||
                            App.CurrentConfiguration.GetGroupId(Groups[i].Title) == LampMaster.ListLampDrivers[0].BllFourthGroupId[0])
                        {
                            // Surviving groups keep slot order. Example: if LampMaster belongs to
                            // groups in slots 2 and B, the list starts with those two tiles,
                            // followed by seven fillers.
                            ItemsDasboard.Add(Groups[i]);
                        }
                    }
                }
                else
                {
                    #region DefineLamps
                    // This lamp branch repeats the network-wide one line for line, so both give
                    // the same lamp list for the same network.
                    foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
                    {
                        LampDetails SingleLamp;
                        foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                        {
                            // Same seven-character slice and the same && over || grouping. Short
                            // driver names throw and null the whole list.
                            if (driver.BllSName.Substring(4, 3) != "DA " && driver.IsLamp ||
                                driver.BllSName.Substring(4, 3) == "DA " && driver.BllDeviceType != AppResources.txtType_BUSDALI)
                            {
                                SingleLamp = new LampDetails();
                                SingleLamp = lamp;
                                // As before, a lamp appears once per qualifying driver, so
                                // duplicates are possible.
                                ItemsDasboard.Add(SingleLamp);
                            }
                        }
                    }
                    #endregion
                }
                // Padding to nine entries works exactly as in the other builders. Lists already at
                // nine or more are unchanged.
                while (ItemsDasboard.Count < 9)
                {
                    ItemsDasboard.Add(new LampDetails(true));
                }
                // The list is non-empty whenever it is not null, which IsEmpty relies on to read
                // index 0.
                return ItemsDasboard;
            }
            catch (Exception) { return null; }
        }

        /// <summary>
        /// Gestisce la visualizzazione a schermo dei dispositivi presenti all'interno di una rete.
        /// </summary>
        /// <param name="CurrentNetwork">Rete di riferimento.</param>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork, string strFwLimit)
        {
            // Any exception, including a failed Convert.ToInt32 or a missing EnOceanList, returns
            // null for the whole list.
            try
            {
                // CurrentItems keeps network lamp order. A lamp may appear more than once if
                // several of its drivers pass.
                List<LampDetails> CurrentItems = new List<LampDetails>();
                // Lamps with no drivers are skipped silently here, since nothing indexes
                // ListLampDrivers directly.
                foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
                {
                    // Every driver is tested, not just the first. So a lamp qualifies if any one
                    // of its drivers meets all four conditions.
                    foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                    {
                        // A driver qualifies only if its name is not exactly "BLL DALI", it has an
                        // EnOcean configuration, that configuration has a free slot of its three,
                        // and its firmware version is at least strFwLimit. The && chain short-circuits, so
                        // the null test on EnOceansConfiguration must stay ahead of every read of
                        // EnOceanList. The firmware strings are converted only for drivers that
                        // passed the earlier tests. Both versions are compared as integers, so a
                        // version of "9" against a limit of "10" gives 9 < 10 and is left out,
                        // where a string comparison would let it in. A null version converts to 0.
                        // A version that is not a whole number throws FormatException, and the
                        // catch below then makes the whole list null rather than skipping that one
                        // driver.
                        if (driver.BllSName != "BLL DALI"
                            && driver.EnOceansConfiguration != null
                            && Convert.ToInt32(driver.BllFwVersion) >= Convert.ToInt32(strFwLimit)
                            && driver.EnOceansConfiguration.EnOceanList.Count < 3)
                        {
                            // Adds the whole lamp, not the driver that passed. Callers cannot tell
                            // from the tile which driver qualified.
                            LampDetails SingleLamp = new LampDetails();
                            SingleLamp = lamp;
                            CurrentItems.Add(SingleLamp);
                        }
                    }
                }
                // Same nine-entry minimum as the other builders. Example: one matching lamp gives
                // one real tile and eight fillers.
                while (CurrentItems.Count < 9)
                {
                    CurrentItems.Add(new LampDetails(true));
                }
                // When no driver passes, the result is nine fillers, not null or an empty list.
                return CurrentItems;
            }
            catch (Exception) { return null; }
        }

        #endregion Methods

        #region SupportMethods

        /// <summary>
        /// Gestisce se sul dahboard della <see cref="DestinationPage"/> non ci siano dispositivi disponibili.
        /// </summary>
        /// <returns>True se non ci sono dispositivi disponibili.</returns>
        public bool IsEmpty()
        {
            // Any exception while reading the list, such as an empty list assigned through the
            // public setter, is treated as empty.
            try
            {
                // Null covers both a missing configuration and a failed build, and both count as
                // empty.
                if (CurrentObjectsList != null)
                {
                    // Only the first entry is read. Real tiles always come before fillers, so a
                    // non-null LampName at index 0 means at least one real tile is shown.
                    if (CurrentObjectsList[0].LampName != null)
                    {
                        // At least one named entry sits at the front, so the dashboard has
                        // something to show.
                        return false;
                    }
                    else
                    {
                        // A null LampName at the front means the first entry carries no name, and
                        // the dashboard is reported as empty.
                        return true;
                    }
                }
                else
                {
                    // With no list at all, there is nothing to show, so the answer is empty.
                    return true;
                }
            }
            catch (Exception) { return true; }
        }

        #endregion SupportMethods

    }
}
