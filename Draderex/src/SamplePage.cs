/*
 * View models for a set of pages. ArticleViewModel and PostsViewModel only expose lists held by
 * SampleData. DashboardMutipleTilesViewModel turns a NetworkInfo into a list of dashboard tiles.
 * It parses the network's configuration string with XmlParse, then adds one tile per non-empty
 * group name, one tile per qualifying lamp, and blank tiles until there are at least nine. A
 * culture change rebuilds that list, and CountElement and IsEmpty read it afterwards.
 * SampleEventArgs and SampleCategory are plain data carriers.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
	#region Article

	public class ArticleViewModel
	{
		/// <summary>
		/// Falls back to the first entry of SampleData.Posts, so an empty posts list makes this
		/// constructor throw ArgumentOutOfRangeException.
		/// </summary>
		public ArticleViewModel() : this(SampleData.Posts[0])
		{

		}

		public ArticleViewModel(Post post)
		{
			Post = post;
		}

		public Post Post { get; private set; }
		/// <summary>
		/// Reads SampleData.Comments whatever Post is set, so every article shows the same comment
		/// list.
		/// </summary>
		public List<Message> Comments { get { return SampleData.Comments; } }
	}

	#endregion


	#region Posts
	public class PostsViewModel
	{
		/// <summary>
		/// SampleData.Posts is read again on each access rather than captured when the view model
		/// is built.
		/// </summary>
		public List<Post> PostsList { get { return SampleData.Posts; } }
		public PostsViewModel()
		{

		}
	}
	#endregion

	#region DashboardMutipleTiles  Description 

	public class DashboardMutipleTilesViewModel : ObservableObject
	{
		#region Colletions     
		/// <summary>
		/// Stays null when parsing fails or tile building throws, which is why CountElement and
		/// IsEmpty test it for null first.
		/// </summary>
		public List<LampDetails> DashboardMutipleTilesList { get; set; }

		/// <summary>
		/// May be replaced inside LoadData with a fresh NetworkInfo when the constructor received
		/// null.
		/// </summary>
		NetworkInfo currentNetwork;
		/// <summary>
		/// Copied onto every group tile and every lamp tile as its IsChecked value.
		/// </summary>
		bool IsChecked;
		#endregion
        public XmlParse Parse = new XmlParse();
        /// <summary>
        /// With loaddata false, the network's lamp list is used as-is: there are no group tiles, no
        /// padding, and Network must not be null. With loaddata true, the full LoadData path runs.
        /// </summary>
        public DashboardMutipleTilesViewModel(NetworkInfo Network, bool loaddata = true, bool Checked = true) : base(true)
		{
			currentNetwork = Network;
			IsChecked = Checked;


			if (loaddata)
			{
				LoadData();
			}
			else
            {
                DashboardMutipleTilesList = Network.AppBllNetworkDetails.ListNwkLamps;
            }
		}

		/// <summary>
		/// Any culture change reparses and rebuilds the whole list. An instance built with loaddata
		/// false then switches to the parsed, padded tile list.
		/// </summary>
		protected override void OnCultureChanged(System.Globalization.CultureInfo culture)
		{
			LoadData();
		}

		/// <summary>
		/// Every exception from parsing or building is swallowed, which leaves
		/// DashboardMutipleTilesList as it was before the call.
		/// </summary>
		private void LoadData()
		{
			try
			{
				if (currentNetwork != null)
				{
					// Tiles are built only when ReadXmlResults reports success. Otherwise the list
					// is set to null.
					if (Parse.ReadXmlResults(currentNetwork.ConfigurationString, currentNetwork))
					{
						DashboardMutipleTilesList = CreateItemsDasboard(currentNetwork.AppBllNetworkDetails);
					}
					else
					{
						DashboardMutipleTilesList = null;
					}
				}
				else
				{
					// The fresh NetworkInfo is stored in currentNetwork, so a later culture change
					// takes the first branch and parses its ConfigurationString.
					currentNetwork = new NetworkInfo();
					if (Parse.ReadXmlResults("", currentNetwork))
					{
						// This path yields the raw lamp list with no group tiles and no padding.
						DashboardMutipleTilesList = currentNetwork.AppBllNetworkDetails.ListNwkLamps;
					}
				}
			}
			catch (Exception e) { }
		}



		/// <summary>
		/// Builds tiles in a fixed order: group tiles, then lamp tiles, then blank padding. The
		/// same list is returned for display.
		/// </summary>
		private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork)
		{
			try
			{
				var Result = new List<LampDetails>();

				#region Groups
				LampDetails Nitem;
				// Each of the fifteen group slots, 1 to 9 then A to F, becomes a tile only if its
				// name is not "". The id is the slot's digit or letter, and the tiles differ only
				// in Title and IdLamp.
				if (CurrentNetwork.GroupName_1 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_1;
					Nitem.IdLamp = "1";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_2 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_2;
					Nitem.IdLamp = "2";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_3 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_3;
					Nitem.IdLamp = "3";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_4 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_4;
					Nitem.IdLamp = "4";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_5 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_5;
					Nitem.IdLamp = "5";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_6 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_6;
					Nitem.IdLamp = "6";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_7 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_7;
					Nitem.IdLamp = "7";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_8 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_8;
					Nitem.IdLamp = "8";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_9 != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_9;
					Nitem.IdLamp = "9";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_A != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_A;
					Nitem.IdLamp = "A";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_B != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_B;
					Nitem.IdLamp = "B";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_C != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_C;
					Nitem.IdLamp = "C";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_D != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_D;
					Nitem.IdLamp = "D";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				if (CurrentNetwork.GroupName_E != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_E;
					Nitem.IdLamp = "E";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}

				// F is the last group slot. After it, Result holds between zero and fifteen group
				// tiles.
				if (CurrentNetwork.GroupName_F != "")
				{
					Nitem = new LampDetails();
					Nitem.Title = CurrentNetwork.GroupName_F;
					Nitem.IdLamp = "F";
					Nitem.Body = "";
					Nitem.Avatar = "";
					Nitem.BackgroundColor = "#33FFFFFF";
					Nitem.ShowBackgroundColor = true;
					Nitem.IsNotification = false;
					Nitem.BackgroundImage = "group_dashboard.png";
					Nitem.Icon = "";
					Nitem.Badge = 0;
					Nitem.IsChecked = IsChecked;
					Result.Add(Nitem);
				}
				#endregion

				#region All Lamps

				LampDetails item1;
				// Lamps are taken in the network's list order. Each lamp is tested driver by
				// driver.
				foreach (var item in CurrentNetwork.ListNwkLamps)
				{
					foreach (var driver in item.ListLampDrivers)
					{
						// && binds tighter than ||, so a driver qualifies when all four group ids
						// are "0" and it is a lamp or sensor, or whenever IsButton is true,
						// whatever its groups. For example, a button with BllFirstGroupId "3"
						// still qualifies.
						if (driver.BllFirstGroupId == "0" &&
						  driver.BllSecondGroupId == "0" &&
						  driver.BllThirdGroupId == "0" &&
						 driver.BllFourthGroupId == "0" &&
						(driver.IsLamp == true || driver.IsSensor) || driver.IsButton)
						{
							// A qualifying driver of the BUSDALI type adds nothing. The loop moves
							// on to the lamp's next driver.
							if (driver.BllDeviceType != AppResources.txtType_BUSDALI)
							{
								item1 = new LampDetails();
								// The new object is dropped at once. The network's own lamp object
								// is added and has its IsChecked overwritten, so the change is
								// also visible through CurrentNetwork.ListNwkLamps.
								item1 = item;

								if (IsChecked)
								{
									item1.IsChecked = true;
								}
								else
								{
									item1.IsChecked = false;
								}
								Result.Add(item1);
								// Stops at the first qualifying driver, so each lamp appears at
								// most once however many drivers qualify.
								break;
							}
						}
					}
				}
				#endregion
				#region BlankSpace

				// Pads to a minimum of nine tiles. Two groups plus three lamps give 5 tiles, so
				// four blank tiles are added. A list already at nine or more gets none.
				while (Result.Count < 9)
				{
					Result.Add(new LampDetails(true));
				}
				#endregion
				return Result;
			}
			catch (Exception e)
			{
				// LoadData stores this null as the tile list.
				return null;
			}
		}

		/// <summary>
		/// Counts tiles whose Title is not "". A null Title still counts, so titles "Hall", "" and
		/// null give 2. A null list gives 0.
		/// </summary>
		public int CountElement()
		{
			int Result = 0;
			try
			{
				if (DashboardMutipleTilesList != null)
				{
					foreach (var item in DashboardMutipleTilesList)
					{
						if (item.Title != "")
						{
							Result++;
						}
					}
				}
				else
				{
					return Result;
				}
			}
			catch (Exception e)
			{

			}
			return Result;

		}

		/// <summary>
		/// Only the first tile is checked. An empty list throws on index 0, and that exception is
		/// caught and reported as empty.
		/// </summary>
		public bool IsEmpty()
		{
			try
			{
				if (DashboardMutipleTilesList != null)
				{
					if (DashboardMutipleTilesList[0].Title != null && DashboardMutipleTilesList[0].Title != "")
						return false;
					else
						return true;
				}
				else
					return true;
			}
			catch (Exception e)
			{
				return true;
			}
		}
	}

	#endregion

	/// <summary>
	/// Carries a single Sample to event handlers. It is set once in the constructor and cannot be
	/// replaced.
	/// </summary>
	public class SampleEventArgs : EventArgs
	{
		public SampleEventArgs(Sample newSample)
		{
			_sample = newSample;
		}

		public Sample Sample
		{
			get { return _sample; }
		}

		private readonly Sample _sample;
	}

	/// <summary>
	/// Property bag with no logic. Every value, including SamplesList, stays at its default until a
	/// caller assigns it.
	/// </summary>
	public class SampleCategory
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string SName { get; set; }
		public string Address { get; set; }
		public string Rssi { get; set; }
		public string State { get; set; }
		public Xamarin.Forms.Color BackgroundColor { get; set; }
		public string BackgroundImage { get; set; }
		public string Icon { get; set; }
		public int Badge { get; set; }
		public int Priority { get; set; }
		public bool isConnected { get; set; }
		public bool isNotReachable { get; set; }

		/// <summary>
		/// The constructor does not create this list, so it is null until assigned.
		/// </summary>
		public List<Sample> SamplesList { get; set; }
		public SampleCategory()
		{

		}
	}
}
