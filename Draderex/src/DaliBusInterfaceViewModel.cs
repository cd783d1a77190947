/*
 * Lists the lamps from App.CurrentConfiguration that match a selected lamp, as DALI driver entries
 * for display. The constructor fills DaliDriverItemsList through GetDaliDriverFromFileConfig,
 * which gives each listed lamp a colour and body text and clears its notification flags. The
 * entries are the configuration's own lamp objects, so these changes appear there too.
 */
using System.Collections.ObjectModel;
using System;
using Xamarin.Forms;

namespace Draderex
{
    public class DaliBusInterfaceViewModel
    {
        public ObservableCollection<LampDetails> DaliDriverItemsList { get; set; }
        public DaliBusInterfaceViewModel(LampDetails ItemSelected)
        {
            DaliDriverItemsList = GetDaliDriverFromFileConfig(ItemSelected);
        }

        /// <summary>
        /// Gets the DALI drivers of the selected lamp from the configuration.
        /// </summary>
        /// <returns>The DALI driver list.</returns>
        public ObservableCollection<LampDetails> GetDaliDriverFromFileConfig(LampDetails ItemSelected)
        {
            try 
            {
			    ObservableCollection<LampDetails> ListDaliDriver = new ObservableCollection<LampDetails>();

                foreach (var lamps in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // Every network lamp sharing the selected IdLamp is considered. If the
                    // selected lamp has no drivers, index 0 throws and the method returns null.
                    if (lamps.IdLamp == ItemSelected.IdLamp)
                    {
                        // The lamp is added once if any of its drivers has a short name that
                        // differs from the selected lamp's first driver.
                        foreach (var driver in lamps.ListLampDrivers)
                        {
                            if (driver.BllSName != ItemSelected.ListLampDrivers[0].BllSName)
                            {
                                // Red when the lamp's first driver is named "DALI", green
                                // otherwise.
                                if (lamps.ListLampDrivers[0].BllSName == "DALI")
                                {
                                    lamps.ExtraBackgroundColor = Color.Red;
                                }
                                else
                                {
                                    lamps.ExtraBackgroundColor = Color.FromHex("#2AB200");
                                }
                				lamps.Body = lamps.ListLampDrivers[0].BllDeviceType;
                                lamps.IsNotification = false;
                                lamps.isNotReachable = false;
                                ListDaliDriver.Add(lamps);
                                break;
							}
						}
					}
                }
				return ListDaliDriver;
            }
            catch(Exception ex)
            {
                // Any exception, including a null App.CurrentConfiguration, returns null, so
                // DaliDriverItemsList can be null.
                return null;
            }
        }

    }
}
