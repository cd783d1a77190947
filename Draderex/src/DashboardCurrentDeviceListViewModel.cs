using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Builds the dashboard device list from the current configuration, padded with placeholder
    /// cells.
    /// </summary>
    public class DashboardCurrentDeviceListViewModel
    {
        public List<LampDetails> CurrentDeviceList { get; set; } // it is the list incapsulated with LampDetails for the Dashboard GUI 


		public DashboardCurrentDeviceListViewModel()
        {
            LoadData();
        }

        /// <summary>
        /// Load data in ListView of Devices
        /// </summary>
        private void LoadData()
        {
			try
            {
                if (App.CurrentConfiguration != null)
                {
                   CurrentDeviceList = CreateItemsDasboard(App.CurrentConfiguration.AppBllNetworkDetails);
                }
                else                    
                {
                    // A null list is what IsEmpty reports as empty.
                    CurrentDeviceList = null;
                }
            }
            catch(Exception ex)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Creates the current lamp list in preperation for GUI RS tables.
        /// </summary>
        /// <returns>The items dasboard.</returns>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork)
		{
			try
			{
				List<LampDetails> listLamp = new List<LampDetails>();


				foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
				{
                    // Characters 4–6 of the first driver's short name give the device kind, and
                    // sensors, gateways and PB3 units are left off. A name shorter than 7
                    // characters, or a lamp with no drivers, throws, and the whole list becomes
                    // null.
                    if ((lamp.ListLampDrivers[0].BllSName).Substring(4, 3) != "SPF"  // is not IPG sensor
                        && (lamp.ListLampDrivers[0].BllSName).Substring(4, 3) != "GTW" // is not Gateway
                        && (lamp.ListLampDrivers[0].BllSName).Substring(4, 3) != "PB3") //is not PB3
                    {
					    LampDetails lampToAdd = new LampDetails();
					    lampToAdd = lamp;

					    listLamp.Add(lampToAdd);

                    }
				}

				
				// If list is empty we add something with no features 
				while (listLamp.Count < 9)
				{
                    // Pads to at least nine cells: 4 devices get 5 placeholders.
                    var emptyCell = new LampDetails(true);
					listLamp.Add(emptyCell);
				}
				return listLamp;
			}
			catch (Exception ex)
			{
                return null;
			}
		}

        /// <summary>
        /// Determines if the list is empty.
        /// </summary>
        /// <returns><c>true</c> if is empty; otherwise, <c>false</c>.</returns>
        public bool IsEmpty()
        {
            try
            {
                if (CurrentDeviceList != null)
                {
                    // Only the first entry decides, and only a null name counts as empty, so an
                    // empty-string name does not.
                    if (CurrentDeviceList[0].LampName != null)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }

            }
            catch (Exception ex)
            {
                return true;
            }
        }
    }
}
