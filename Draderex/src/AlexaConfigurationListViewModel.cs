/*
 * Builds its list once, at construction, with one entry per network in App.Networks whose Alexa
 * flag is set. Each entry counts that network's lamps that are marked for Alexa management.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// One row per network that has Alexa configured, with the number of its devices under Alexa
    /// management.
    /// </summary>
    public class AlexaConfigurationListViewModel
    {
        public List<AlexaConfiguration> AlexaConfigurationList { get; set; }

        public AlexaConfigurationListViewModel()
        {
            AlexaConfigurationList = new List<AlexaConfiguration>();

            // An exception while walking the networks stops the scan, but the entries added before
            // it remain, so the list may be partial or empty.
            try
            {
                foreach (NetworkInfo nwk in App.Networks.ListNetwork)
                {
                    if (nwk.IsAlexaConfigured)
                    {
                        int count = 0;
                        foreach (LampDetails lamp in nwk.AppBllNetworkDetails.ListNwkLamps)
                        {
                            if (lamp.IsAlexaManagement)
                            {
                                // For example, a network with five lamps, two of them flagged,
                                // yields NOfDeviceControlled = 2.
                                count++;
                            }
                        }

                        AlexaConfigurationList.Add(new AlexaConfiguration { NetworkName = nwk.NetworkName, NOfDeviceControlled = count });
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public bool IsEmpty()
        {
            return AlexaConfigurationList.Count == 0;
        }
    }
}
