/*
 * Holds one network's BLL settings as strings, plus a list of its lamps. The constructor sets
 * every string property to "" and the lamp list to a new empty list, so a new instance has no null
 * members. Keys and group slots are separate named properties rather than arrays, so code that
 * walks all 16 keys or all 16 slots has to name each property in turn.
 */
using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// The BLL part of a network configuration (NetworkInfo.AppBllNetworkDetails): version, name,
    /// the 16 network keys, the group names per slot (0-9, A-F), the broadcast flag and the lamps.
    /// </summary>
    public class BllNetworkDetails
    {
        public BllNetworkDetails()
        {
            BllVersion = "";
            NwkName = "";
            // Every key starts as an empty string until a caller assigns a value.
            BllKey_1 = "";
            BllKey_2 = "";
            BllKey_3 = "";
            BllKey_4 = "";
            BllKey_5 = "";
            BllKey_6 = "";
            BllKey_7 = "";
            BllKey_8 = "";
            BllKey_9 = "";
            BllKey_10 = "";
            BllKey_11 = "";
            BllKey_12 = "";
            BllKey_13 = "";
            BllKey_14 = "";
            BllKey_15 = "";
            BllKey_16 = "";
            GroupName_0 = "";
            GroupName_1 = "";
            GroupName_2 = "";
            GroupName_3 = "";
            GroupName_4 = "";
            GroupName_5 = "";
            GroupName_6 = "";
            GroupName_7 = "";
            GroupName_8 = "";
            GroupName_9 = "";
            GroupName_A = "";
            GroupName_B = "";
            GroupName_C = "";
            GroupName_D = "";
            GroupName_E = "";
            GroupName_F = "";
            // "" is not "1", so a new instance starts with broadcast commands not allowed.
            UseCmdBroadcast = "";
            ListNwkLamps = new List<LampDetails>();
        }

        /// <summary>
        /// root@version of the configuration
        /// </summary>
        public string BllVersion { get; set; }
        public string NwkName { get; set; }

        // Network keys (bll:bllkey1..16)
        public string BllKey_1 { get; set; }
        public string BllKey_2 { get; set; }
        public string BllKey_3 { get; set; }
        public string BllKey_4 { get; set; }
        public string BllKey_5 { get; set; }
        public string BllKey_6 { get; set; }
        public string BllKey_7 { get; set; }
        public string BllKey_8 { get; set; }
        public string BllKey_9 { get; set; }
        public string BllKey_10 { get; set; }
        public string BllKey_11 { get; set; }
        public string BllKey_12 { get; set; }
        public string BllKey_13 { get; set; }
        public string BllKey_14 { get; set; }
        public string BllKey_15 { get; set; }
        public string BllKey_16 { get; set; }

        // Group names by slot (cloud:groupname0..f); "" = slot free
        public string GroupName_0 { get; set; }
        public string GroupName_1 { get; set; }
        public string GroupName_2 { get; set; }
        public string GroupName_3 { get; set; }
        public string GroupName_4 { get; set; }
        public string GroupName_5 { get; set; }
        public string GroupName_6 { get; set; }
        public string GroupName_7 { get; set; }
        public string GroupName_8 { get; set; }
        public string GroupName_9 { get; set; }
        public string GroupName_A { get; set; }
        public string GroupName_B { get; set; }
        public string GroupName_C { get; set; }
        public string GroupName_D { get; set; }
        public string GroupName_E { get; set; }
        public string GroupName_F { get; set; }

        /// <summary>
        /// "1" allows the broadcast commands
        /// </summary>
        public string UseCmdBroadcast { get; set; }

        /// <summary>
        /// The setter is public, so a caller can replace the whole list. RemoveLamp works on
        /// whatever list is assigned at the time, and assigning null makes RemoveLamp throw a
        /// NullReferenceException.
        /// </summary>
        public List<LampDetails> ListNwkLamps { get; set; }

        /// <summary>
        /// Removes every lamp with this id.
        /// </summary>
        public void RemoveLamp(string IdLamp)
        {
            // string == compares ordinally and case-sensitively, so "L1" and "l1" are different
            // lamps. Every duplicate with the same id goes in one call, an unknown id leaves the
            // list unchanged, and a null IdLamp removes only lamps whose id is also null.
            ListNwkLamps.RemoveAll(lamp => lamp.IdLamp == IdLamp);
        }
    }
}
