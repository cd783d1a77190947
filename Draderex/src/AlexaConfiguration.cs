/*
 * Data holders for device configuration: one class keeps a network name and a count of controlled
 * devices, and a list wrapper holds per-device entries with an id, name, capabilities, description
 * and manufacturer.
 */
using System.Collections.Generic;

namespace Draderex
    {
    public class AlexaConfiguration
        {
        public string NetworkName { get; set; }
        public int NOfDeviceControlled { get; set; }
        }

    public class AlexaString
        {
        public List<AlexaDeviceConfigurationString> list { get; set; }
        }
    public class AlexaDeviceConfigurationString
        {
        public string endpoint_id { get; set; }
        public string friendly_name { get; set; }
        public string[] capabilities { get; set; }
        public string description { get; set; }
        public string manufacturer_name { get; set; }


        /// <summary>
        /// All strings start empty rather than null, except capabilities, which stays null until
        /// assigned; the manufacturer name gets a fixed default.
        /// </summary>
        public AlexaDeviceConfigurationString()
            {
            endpoint_id = "";
            friendly_name = "";
            capabilities = null;
            description = "";
            manufacturer_name = "EVDARIA";
            }
        }
    }
