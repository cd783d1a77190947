/*
 * Builds the dashboard menu model. The menu is a set of named categories, each holding Sample
 * entries that pair a resource title with a page type, an image and an icon, chosen from the
 * current user's login state, cloud flag and user type. CreateSamples assembles a fresh dictionary
 * keyed by category name. InitializeSamples turns it into cached lists: every sample in one flat
 * list, and one SampleGroup per category. The public properties build these caches lazily on first
 * read, and SamplesGroupedByCategory also discards and rebuilds its cache when App.Settings
 * reports a user change. A separate devices path fills the list behind SamplesCategoryList, and
 * both initializers write the shared _samplesCategories field, so whichever ran last decides what
 * SamplesCategories returns.
 */
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Keeps the menu caches in static fields, so they last for the whole process and are shared by
    /// every caller. Each cache stays null until the property that reads it runs its initializer.
    /// </summary>
    public static class SamplesDefinition
    {
        /// <summary>
        /// Categories copied from the dictionary in its enumeration order; InitializeSamples fills
        /// it alongside the other caches.
        /// </summary>
        private static List<SampleCategory> _samplesCategoryList;
        /// <summary>
        /// Maps category name to category. Its keys are the same AppResources strings that serve as
        /// each category's Name. Both InitializeSamples and InitializeDevices assign it, so its
        /// content depends on which ran last.
        /// </summary>
        private static Dictionary<string, SampleCategory> _samplesCategories;
        /// <summary>
        /// Every Sample from every category, concatenated category by category and then in each
        /// category's list order; it is rebuilt together with _samplesGroupedByCategory.
        /// </summary>
        private static List<Sample> _allSamples;
        /// <summary>
        /// One SampleGroup per category, in the same order as _allSamples. SamplesGroupedByCategory
        /// sets it to null when the user changes, which forces a rebuild on the next read.
        /// </summary>
        private static List<SampleGroup> _samplesGroupedByCategory;
        /// <summary>
        /// Backing list for SamplesCategoryList, filled only by InitializeDevices from the result
        /// of CreateDevices.
        /// </summary>
        private static List<SampleCategory> _devicesGroupList;

        /// <summary>
        /// Hex strings passed to Color.FromHex for category backgrounds; CreateSamples reads only
        /// indices 1, 3 and 4, so reordering the array changes those colors. The array is public
        /// and writable, so a change made elsewhere affects every category built afterwards.
        /// </summary>
        public static string[] _categoriesColors = new string[] { "#921243", "#B31250", "#CD195E", "#56329A", "#6A40B9", "#7C4ECD", "#525ABB", "#5F7DD4","#7B96E5"};

        /// <summary>
        /// Gets all the Categories of Devices available.
        /// </summary>
        public static List<SampleCategory> SamplesCategoryList
        {
            get
            {
                // Built on first read only. CreateDevices returns an empty dictionary, so the list
                // returned here is empty, and the null check keeps it from being rebuilt later.
                // InitializeDevices also overwrites _samplesCategories as a side effect of this
                // call.
                if (_devicesGroupList == null)
                {
                    InitializeDevices();
                }
                return _devicesGroupList;
            }
        }

        /// <summary>
        /// Gets all the Samples Categories available.
        /// </summary>
        public static Dictionary<string, SampleCategory> SamplesCategories
        {
            get
            {
                // Once _samplesCategories is non-null it is returned as is, even if
                // InitializeDevices wrote it last or the user has changed since it was built.
                if (_samplesCategories == null)
                {
                    InitializeSamples();
                }
                return _samplesCategories;
            }
        }

        /// <summary>
        /// Gets all the Samples available.
        /// </summary>
        public static List<Sample> AllSamples
        {
            get
            {
                // Built through InitializeSamples, which also fills the grouped list. This getter
                // does not check the user-changed flag, so it can return samples built for an
                // earlier user until SamplesGroupedByCategory triggers a rebuild.
                if (_allSamples == null)
                {
                    InitializeSamples();
                }
                return _allSamples;
            }
        }

        /// <summary>
        /// Gets all the Samples grouped by their Categories.
        /// </summary>
        public static List<SampleGroup> SamplesGroupedByCategory
        {
            get
            {
                //If a new user has logged we have to initialize again _samplesGroupedByCategory list
                if (App.Settings.isUserChanged)
                {
                    // The network-changed flag is cleared here, while isUserChanged keeps its
                    // value, so each read made while it stays true drops and rebuilds the groups.
                    App.Settings.isNetworkChanged = false;
                    // Dropping the cache makes the null check below call InitializeSamples. That
                    // reruns CreateSamples against App.CurrentUser and replaces _allSamples and
                    // _samplesCategories too.
                    _samplesGroupedByCategory = null;
                }

                if (_samplesGroupedByCategory == null)
                {
                    InitializeSamples();
                }
                return _samplesGroupedByCategory;
            }
        }

        // Creates all Samples categories/samples definitions
        internal static Dictionary<string, SampleCategory> CreateSamples()
        {
            // Builds a new dictionary on every call, so the result reflects App.CurrentUser at
            // that moment; App.CurrentUser must be set, since its members are read directly.
            // Dictionary.Add throws ArgumentException on a repeated key, so each branch adds each
            // category name at most once. Two resource strings with identical text would make the
            // call fail.
            Dictionary<string, SampleCategory> tempCategories = new Dictionary<string, SampleCategory>();
          
            // A logged-in, cloud-disabled Local user gets light control, a five-entry networks
            // category, a single-entry articles category and a navigation category, which is 9
            // samples in 4 categories. Every other combination, a logged-out user included, takes
            // the else branch.
            if(App.CurrentUser.IsLogged == true && App.CurrentUser.CloudEnabled == false && App.CurrentUser.Usertype == AppUser.Typeusr.Local)
            { 
                 

                // Light control offers the current network tiles page and the current device list;
                // every branch of this method builds it with these same two entries.
                tempCategories.Add(AppResources.categoriesLightControl, new SampleCategory
                {
                    Name = AppResources.categoriesLightControl,
                    BackgroundColor = Color.FromHex(_categoriesColors[4]),
                    BackgroundImage = SampleData.DashboardImagesList[5],
                    Badge = 0,
                    Icon = "\ue897",
                    SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleCurrentNetwork, typeof(DashboardMultipleTilesPage), SampleData.DashboardImagesList[2],"\ue838", false, false,false,null,false),
                                    new Sample(AppResources.titleCurrentDevices, typeof(DashboardCurrentDeviceList), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                });

                // This networks list has no NetworkList entry and adds the IPConfig page, which no
                // other branch includes.
                tempCategories.Add(AppResources.categoriesNetworks, new SampleCategory
                {
                    Name = AppResources.categoriesNetworks,
                    BackgroundColor = Color.FromHex(_categoriesColors[3]),
                    BackgroundImage = SampleData.DashboardImagesList[2],
                    Badge = 0, 
                    Icon = "\ue5d2",
                    SamplesList = new List<Sample>
                                {
                                     new Sample(AppResources.titleGroups, typeof(GroupList), SampleData.DashboardImagesList[2],"\ue8f0", false, false,false,null,false),          
                                     new Sample(AppResources.titleDynamicScenes, typeof(DynamicSceneListPage), SampleData.DashboardImagesList[2],"\ue429", false, false,false,null,false),
                                     new Sample(AppResources.titleScanList, typeof(DeviceScanListPage), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false),
                                     new Sample(AppResources.titleConfigGateway, typeof(IPConfig), SampleData.DashboardImagesList[2],"\ue8b8", false, false,false,null,false),
                                     new Sample(AppResources.titleProfileNetwork, typeof(ProfileNetwork), SampleData.DashboardImagesList[2],"\ue226", false, false,false,null,false)
                                }
                });


                // Articles here holds only the contacts page, while the else branch adds the news
                // and walkthrough pages.
                tempCategories.Add(AppResources.categoriesArticles, new SampleCategory
                {
                    Name = AppResources.categoriesArticles,
                    BackgroundColor = Color.FromHex(_categoriesColors[1]),
                    BackgroundImage = SampleData.DashboardImagesList[4],
                    Icon = "\ue926",
                    Badge = 0,
                    SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleCustomerService, typeof(ContactsPage), SampleData.DashboardImagesList[4],"\ue7ef", false, false,false,null,false)

                                }
                });

                // The navigation category exists only on this path, and its single entry opens
                // SwitchToAdvancedModePage. SwitchToBasicModePage appears instead under Account
                // for cloud-enabled users who are neither Limited nor Premium.
                tempCategories.Add(AppResources.categoriesNavigation, new SampleCategory
                {
                    Name = AppResources.categoriesNavigation,
                    BackgroundColor = Color.FromHex(_categoriesColors[1]),
                    BackgroundImage = SampleData.DashboardImagesList[4],
                    Icon = "\ue892",
                    Badge = 0,
                    SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleModAdvanced, typeof(SwitchToAdvancedModePage), SampleData.DashboardImagesList[5],"\ue892", true, false,false,null,false)

                                }
                });

            }
            else
            {

                // The else branch always adds Account. With the cloud flag set, its entries depend
                // on the user type; without it, the category shrinks to the logout entry alone.
                if(App.CurrentUser.CloudEnabled == true)
                {
                    // Limited cloud users get logout and the account profile page, 2 entries.
                    if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited)
                    {
                        tempCategories.Add(AppResources.categoriesAccount, new SampleCategory
                        {
                            Name = AppResources.categoriesAccount,
                            BackgroundColor = Color.FromHex(_categoriesColors[4]),
                            BackgroundImage = SampleData.DashboardImagesList[5],
                            Badge = 0,
                            Icon = "\ue897",
                            SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleLoginLogout, typeof(LogOff), SampleData.DashboardImagesList[5],"\ue897", true, false,false,null,false),
                                    new Sample(AppResources.titleAccount, typeof(AccountProfilePage), SampleData.DashboardImagesList[2], "\ue7fd", false, false,false,null,false)                
                                }
                        });
                    }
                    else if (App.CurrentUser.Usertype == AppUser.Typeusr.Premium)
                    {
                        // Premium cloud users also get the network profile page, 3 entries.
                        tempCategories.Add(AppResources.categoriesAccount, new SampleCategory
                        {
                            Name = AppResources.categoriesAccount,
                            BackgroundColor = Color.FromHex(_categoriesColors[4]),
                            BackgroundImage = SampleData.DashboardImagesList[5],
                            Badge = 0,
                            Icon = "\ue897",
                            SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleLoginLogout, typeof(LogOff), SampleData.DashboardImagesList[5],"\ue897", true, false,false,null,false),
                                    new Sample(AppResources.titleAccount, typeof(AccountProfilePage), SampleData.DashboardImagesList[2], "\ue7fd", false, false,false,null,false),
                                    new Sample(AppResources.titleProfileNetwork, typeof(ProfileNetwork), SampleData.DashboardImagesList[2],"\ue226", false, false,false,null,false)

                                }
                        });
                    }
                    else
                    {
                        // Any other cloud-enabled type, Master included, gets logout, account
                        // profile, cloud update and the switch to basic mode, 4 entries.
                        tempCategories.Add(AppResources.categoriesAccount, new SampleCategory
                        {
                            Name = AppResources.categoriesAccount,
                            BackgroundColor = Color.FromHex(_categoriesColors[4]),
                            BackgroundImage = SampleData.DashboardImagesList[5],
                            Badge = 0,
                            Icon = "\ue897",
                            SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleLoginLogout, typeof(LogOff), SampleData.DashboardImagesList[5],"\ue897", true, false,false,null,false),
                                    new Sample(AppResources.titleAccount, typeof(AccountProfilePage), SampleData.DashboardImagesList[2], "\ue7fd", false, false,false,null,false),
                                    new Sample(AppResources.titleCloudUpdate, typeof(CloudUpdatePage), SampleData.DashboardImagesList[2], "\ue2c3", false, false,false,null,false),
                                    new Sample(AppResources.titleModBasic, typeof(SwitchToBasicModePage), SampleData.DashboardImagesList[5],"\ue892", true, false,false,null,false)
                                }
                        });
                    }
                        
                }
                else
                {
                    // Without the cloud flag the Account category holds only the logout entry,
                    // whatever the user type.
                    tempCategories.Add(AppResources.categoriesAccount, new SampleCategory
                    {
                        Name = AppResources.categoriesAccount,
                        BackgroundColor = Color.FromHex(_categoriesColors[4]),
                        BackgroundImage = SampleData.DashboardImagesList[5],
                        Badge = 0,
                        Icon = "\ue897",
                        SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleLoginLogout, typeof(LogOff), SampleData.DashboardImagesList[5],"\ue897", true, false,false,null,false)                                   
                                }
                    });

                }

                // The three branches below build identical light control categories, and exactly
                // one of them runs, so every user on this path gets the same 2 entries.
                if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited)
                {
                    tempCategories.Add(AppResources.categoriesLightControl, new SampleCategory
                    {
                        Name = AppResources.categoriesLightControl,
                        BackgroundColor = Color.FromHex(_categoriesColors[4]),
                        BackgroundImage = SampleData.DashboardImagesList[5],
                        Badge = 0,
                        Icon = "\ue897",
                        SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleCurrentNetwork, typeof(DashboardMultipleTilesPage), SampleData.DashboardImagesList[2],"\ue838", false, false,false,null,false),
                                    new Sample(AppResources.titleCurrentDevices, typeof(DashboardCurrentDeviceList), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                    });
                }
                else if (App.CurrentUser.Usertype == AppUser.Typeusr.Premium)
                {
                    tempCategories.Add(AppResources.categoriesLightControl, new SampleCategory
                    {
                        Name = AppResources.categoriesLightControl,
                        BackgroundColor = Color.FromHex(_categoriesColors[4]),
                        BackgroundImage = SampleData.DashboardImagesList[5],
                        Badge = 0,
                        Icon = "\ue897",
                        SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleCurrentNetwork, typeof(DashboardMultipleTilesPage), SampleData.DashboardImagesList[2],"\ue838", false, false,false,null,false),
                                    new Sample(AppResources.titleCurrentDevices, typeof(DashboardCurrentDeviceList), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                    });
                }
                else
                {
                    tempCategories.Add(AppResources.categoriesLightControl, new SampleCategory
                    {
                        Name = AppResources.categoriesLightControl,
                        BackgroundColor = Color.FromHex(_categoriesColors[4]),
                        BackgroundImage = SampleData.DashboardImagesList[5],
                        Badge = 0,
                        Icon = "\ue897",
                        SamplesList = new List<Sample>()
                                {
                                    new Sample(AppResources.titleCurrentNetwork, typeof(DashboardMultipleTilesPage), SampleData.DashboardImagesList[2],"\ue838", false, false,false,null,false),
                                    new Sample(AppResources.titleCurrentDevices, typeof(DashboardCurrentDeviceList), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                    });
                }

                // Networks splits on Limited. Every other type gets 11 entries, from two identical
                // branches, while Limited users get only the network list and groups.
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited)
                {
                    if (App.CurrentUser.Usertype == AppUser.Typeusr.Premium)
                    {
                        // Premium example with the cloud flag set: Account has 3 entries, light
                        // control 2, these 11 and articles 3, giving 19 samples in 4 categories.
                        tempCategories.Add(AppResources.categoriesNetworks, new SampleCategory
                        {
                            Name = AppResources.categoriesNetworks,
                            BackgroundColor = Color.FromHex(_categoriesColors[3]),
                            BackgroundImage = SampleData.DashboardImagesList[2],
                            Badge = 0,
                            Icon = "\ue5d2",
                            SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleNetworks, typeof(NetworkList), SampleData.DashboardImagesList[2],"\ue1db", false, false,false,null,false),
                                    new Sample(AppResources.titleGroups, typeof(GroupList), SampleData.DashboardImagesList[2],"\ue8f0", false, false,false,null,false),
                                    new Sample(AppResources.titleDynamicScenes, typeof(DynamicSceneListPage), SampleData.DashboardImagesList[2],"\ue429", false, false,false,null,false),
                                    new Sample(AppResources.titlePowerOnTxCommand, typeof(PowerOnTxCommandListPage), SampleData.DashboardImagesList[2],"\ue8b9", false, false,false,null,false),
                                    new Sample(AppResources.titleEnOcean, typeof(EnOceansListPage), SampleData.DashboardImagesList[2],"\ue871", false, false,false,null,false),
                                    new Sample(AppResources.titleCircadianCycle, typeof(CircadianConfigurationListPage), SampleData.DashboardImagesList[2],"\ue425", false, false,false,null,false),
                                    new Sample(AppResources.titleScheduling, typeof(SchedulesListPage), SampleData.DashboardImagesList[2],"\ue916", false, false,false,null,false),
                                    new Sample(AppResources.titleAlexa, typeof(AlexaConfigurationListPage), SampleData.DashboardImagesList[2],"\ue029", false, false,false,null,false),
                                    new Sample(AppResources.titleRemoteControl, typeof(RemoteControlPage), SampleData.DashboardImagesList[2],"\ue8c0", false, false,false,null,false),
                                    new Sample(AppResources.titleHeatmapConfiguration, typeof(HeatmapConfigurationPage), SampleData.DashboardImagesList[2],"\ue55b", false, false,false,null,false),
                                    new Sample(AppResources.titleScanList, typeof(DeviceScanListPage), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                        });
                    }
                    else
                    {
                        tempCategories.Add(AppResources.categoriesNetworks, new SampleCategory
                        {
                            Name = AppResources.categoriesNetworks,
                            BackgroundColor = Color.FromHex(_categoriesColors[3]),
                            BackgroundImage = SampleData.DashboardImagesList[2],
                            Badge = 0,
                            Icon = "\ue5d2",
                            SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleNetworks, typeof(NetworkList), SampleData.DashboardImagesList[2],"\ue1db", false, false,false,null,false),
                                    new Sample(AppResources.titleGroups, typeof(GroupList), SampleData.DashboardImagesList[2],"\ue8f0", false, false,false,null,false),
                                    new Sample(AppResources.titleDynamicScenes, typeof(DynamicSceneListPage), SampleData.DashboardImagesList[2],"\ue429", false, false,false,null,false),
                                    new Sample(AppResources.titlePowerOnTxCommand, typeof(PowerOnTxCommandListPage), SampleData.DashboardImagesList[2],"\ue8b9", false, false,false,null,false),
                                    new Sample(AppResources.titleEnOcean, typeof(EnOceansListPage), SampleData.DashboardImagesList[2],"\ue871", false, false,false,null,false),
                                    new Sample(AppResources.titleCircadianCycle, typeof(CircadianConfigurationListPage), SampleData.DashboardImagesList[2],"\ue425", false, false,false,null,false),
                                    new Sample(AppResources.titleScheduling, typeof(SchedulesListPage), SampleData.DashboardImagesList[2],"\ue916", false, false,false,null,false),
                                    new Sample(AppResources.titleAlexa, typeof(AlexaConfigurationListPage), SampleData.DashboardImagesList[2],"\ue029", false, false,false,null,false),
                                    new Sample(AppResources.titleRemoteControl, typeof(RemoteControlPage), SampleData.DashboardImagesList[2],"\ue8c0", false, false,false,null,false),
                                    new Sample(AppResources.titleHeatmapConfiguration, typeof(HeatmapConfigurationPage), SampleData.DashboardImagesList[2],"\ue55b", false, false,false,null,false),
                                    new Sample(AppResources.titleScanList, typeof(DeviceScanListPage), SampleData.DashboardImagesList[2],"\ue896", false, false,false,null,false)
                                }
                        });
                    }
                     
                }
                else
                {
                    // Limited users see only the network list and groups, so a Limited cloud user
                    // ends up with 2 + 2 + 2 + 3 = 9 samples.
                    tempCategories.Add(AppResources.categoriesNetworks, new SampleCategory
                    {
                        Name = AppResources.categoriesNetworks,
                        BackgroundColor = Color.FromHex(_categoriesColors[3]),
                        BackgroundImage = SampleData.DashboardImagesList[2],
                        Badge = 0,
                        Icon = "\ue5d2",
                        SamplesList = new List<Sample>()
                                {
                                    new Sample(AppResources.titleNetworks, typeof(NetworkList), SampleData.DashboardImagesList[2],"\ue1db", false, false,false,null,false),
                                    new Sample(AppResources.titleGroups, typeof(GroupList), SampleData.DashboardImagesList[2],"\ue8f0", false, false,false,null,false)
                                }
                    });
                        
                }

                // Articles is added for every user type on this path, with news, walkthrough and
                // contacts.
                tempCategories.Add(AppResources.categoriesArticles, new SampleCategory
                {
                    Name = AppResources.categoriesArticles,
                    BackgroundColor = Color.FromHex(_categoriesColors[1]),
                    BackgroundImage = SampleData.DashboardImagesList[4],
                    Icon = "\ue926",
                    Badge = 0,
                    SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleNews, typeof(ArticlesListPage), SampleData.DashboardImagesList[4],"\ue926", false, false,false,null,false),
                                    new Sample(AppResources.titleWalkthrough, typeof(WalkthroughPage), SampleData.DashboardImagesList[4],"\ue8fd", true, false,false,null,false),
                                    new Sample(AppResources.titleCustomerService, typeof(ContactsPage), SampleData.DashboardImagesList[4],"\ue7ef", false, false,false,null,false)
                                }
                });
                
            }

            // Checked after both branches, so it adds to whatever either one built. A Master user
            // gets one extra category whose single entry opens ForcedResetScanListPage.
            if(App.CurrentUser.Usertype == AppUser.Typeusr.Master)
            {
                tempCategories.Add(AppResources.categoriesSpecial, new SampleCategory
                {
                    Name = AppResources.categoriesSpecial,
                    BackgroundColor = Color.FromHex(_categoriesColors[1]),
                    BackgroundImage = SampleData.DashboardImagesList[4],
                    Icon = "\ue926",
                    Badge = 0,
                    SamplesList = new List<Sample>
                                {
                                    new Sample(AppResources.titleForceReset, typeof(ForcedResetScanListPage), SampleData.DashboardImagesList[4],"\ue915", false, false,false,null,false)


                                }
                });
            }


            // The dictionary and every SampleCategory and Sample inside it are newly created, so a
            // rebuild never shares instances with an earlier menu.
            return tempCategories;
        }

        // Creates all Devices categories/samples definitions
        internal static Dictionary<string, SampleCategory> CreateDevices()
        {
            // Returns a new empty dictionary, so the devices path yields no categories.
            Dictionary<string, SampleCategory> temptempCategories = new Dictionary<string, SampleCategory>();

            return temptempCategories;
        }

        /// <summary>
        /// Order matters here. _samplesCategories must be assigned before the loop reads
        /// SamplesCategories, because that getter would otherwise find null and call
        /// InitializeSamples again. Assigned first, the getter returns the fresh dictionary
        /// directly.
        /// </summary>
        internal static void InitializeSamples()
        {
            // Get Categories's list
            _samplesCategories = CreateSamples();

            // Create collection of Categories
            _samplesCategoryList = new List<SampleCategory>();
            // Copies the categories into a list in the dictionary's enumeration order.
            foreach (var tempCategory in _samplesCategories.Values)
            {
                _samplesCategoryList.Add(tempCategory);
            }

            // Create collection of Samples
            _allSamples = new List<Sample>();
            // Both lists are replaced with new instances instead of being cleared, so a list
            // handed out before a rebuild keeps its old contents.
            _samplesGroupedByCategory = new List<SampleGroup>();

            // Create collection of Samples Categories
            foreach (var category in SamplesCategories.Values)
            {
                // Group titles are the category name converted with ToUpper, which follows the
                // current culture. A category with an empty SamplesList still produces a group,
                // just an empty one.
                var grp = new SampleGroup(category.Name.ToUpper());
                // Each Sample is added to both lists, so the flat list and the groups share the
                // same instances. A Premium cloud user, for example, yields 4 groups and 19
                // entries in _allSamples.
                foreach (var sampleName in category.SamplesList)
                {
                    _allSamples.Add(sampleName);
                    grp.Add(sampleName);
                }
                _samplesGroupedByCategory.Add(grp);
            }
        }

        /// <summary>
        /// Rebuilds the devices cache from CreateDevices and also overwrites _samplesCategories,
        /// the field InitializeSamples uses; with the empty dictionary CreateDevices returns, both
        /// end up empty.
        /// </summary>
        internal static void InitializeDevices()
        {
            // Get Categories's list
            _samplesCategories = CreateDevices();

            // Create collection of Categories
            _devicesGroupList = new List<SampleCategory>();
            // Copies each category in the dictionary's enumeration order; with an empty dictionary
            // the loop body never runs.
            foreach (var tempCategory in _samplesCategories.Values)
            {
                _devicesGroupList.Add(tempCategory);
            }
        }

      
        /// <summary>
        /// Calls SampleCoordinator.RaisePresentMainMenuOnAppearance first, so whatever it raises
        /// happens before the navigation stack starts unwinding to its root page.
        /// </summary>
        private static void RootPageCustomNavigation(INavigation navigation)
        {
            SampleCoordinator.RaisePresentMainMenuOnAppearance();
            // The task from PopToRootAsync is not awaited, so this method returns before the pop
            // finishes, and an exception from it does not reach the caller here.
            navigation.PopToRootAsync();
        }
       
    }

    /// <summary>
    /// Works as an ordinary List&lt;Sample&gt; for adding and enumerating, plus a name fixed at
    /// construction. InitializeSamples creates one per category and passes it the upper-cased
    /// category name.
    /// </summary>
    public class SampleGroup : List<Sample>
    {
        /// <summary>
        /// Readonly and set once by the constructor, with no setter, so renaming a group means
        /// creating a new one.
        /// </summary>
        readonly string _name;

        public SampleGroup(string name)
        {
            _name = name;
        }

        /// <summary>
        /// Gets the name of the Category.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
        }
    }
}
