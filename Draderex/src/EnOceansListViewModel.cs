/*
 * Gathers the EnOcean configuration of each driver in the current network that has at least one
 * EnOcean entry. It fills in each configuration's entry count and a display name taken from its
 * first entry.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
    public class EnOceansListViewModel
    {
        #region CreateBeaconsLostList

        public List<EnOceanConfiguration> EnOceansList { get; set; }

        public EnOceansListViewModel()
        {
            EnOceansList = GetEnOceansListFromConfigFile();
        }

        private List<EnOceanConfiguration> GetEnOceansListFromConfigFile()
        {
            try
            {
                List<EnOceanConfiguration> EnOceansListTemp = new List<EnOceanConfiguration>();

                EnOceanConfiguration EnOceanConfigurationElement;

                foreach (var LampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampDriverDetails in LampDetails.ListLampDrivers)
                    {
                        if (LampDriverDetails.EnOceansConfiguration.EnOceanList.Count > 0)
                        {
                            // NumberOfEnOcean and EnOceanConfigurationName are set on the
                            // configuration read from the driver, and are recomputed each time the
                            // list is built.
                            EnOceanConfigurationElement = LampDriverDetails.EnOceansConfiguration;
                            EnOceanConfigurationElement.NumberOfEnOcean = EnOceanConfigurationElement.EnOceanList.Count;
                            EnOceanConfigurationElement.EnOceanConfigurationName = EnOceanConfigurationElement.EnOceanList[0].EnOceanName;
                            EnOceansListTemp.Add(EnOceanConfigurationElement);
                        }
                    }
                }
                return EnOceansListTemp;
            }
            catch (Exception ex)
            {
                // Any failure, such as a driver without an EnOcean configuration, makes the list
                // null.
                return null;
            }
        }
        #endregion
    }

}
