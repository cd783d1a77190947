/*
 * Models a lamp group: assigning DevicesInGroup walks every driver of every lamp and derives the
 * group's state in one pass. That pass records whether any or all drivers are the DALI kind and
 * whether the group mixes device models. It also builds cntrlDisplayed, one representative driver
 * per control type that collects the device types seen for it. Type, HasGroupOnlyDaliDriver and
 * cntrlDisplayed are only meaningful after that setter has run, since nothing else in this class
 * updates them. GetLampsInGroup filters lamps by their drivers' BllSName codes, and the remaining
 * methods translate group and command characters into fixed numeric strings or numbers.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using System.Collections.Concurrent;
using System;

namespace Draderex
{
    public class Group
    {

        /// <summary>
        /// Returned as-is by the getter; it starts empty, so GetLampsInGroup gives an empty list
        /// before any assignment.
        /// </summary>
        List<LampDetails> _DevicesInGroup = new List<LampDetails>();

        /// <summary>
        /// One driver per distinct control type, built by the DevicesInGroup setter; null until
        /// that setter has run once.
        /// </summary>
        List<LampDriverDetails> _cntrlDisplayed;
        /// <summary>
        /// Starts at homogeneous, the enum's first value, and the setter only ever moves it to
        /// heterogeneous, so nothing in this class sets it back.
        /// </summary>
        GroupType grptype;

        public Group()
        {
            HasGroupDaliDriver = false;
        }

        public char Id { get; set; } 
        /// <summary>
        /// Repeats the one-character Id four times, e.g. Id 'A' gives "AAAA".
        /// </summary>
        public string Address {get {return new string( Id,4);}}

        public string Name { get; set; }

        public Color BackgroundColor { get; set; }

        public string Icon { get; set; }

        public List<LampDetails> DevicesInGroup
        {
            get
            {
                return _DevicesInGroup; 

            }
            set
            {
                try
                {
                    _DevicesInGroup = value;
                    List<ControlDriver> lstControlDriver = new List<ControlDriver>();
                    string currentdevice = "";
                    int daliccounter = 0;
                    int drivercounter = 0;
                    // Rebuilt on each assignment, so representatives from a previous device list
                    // do not carry over.
                    _cntrlDisplayed = new List<LampDriverDetails>();
                    foreach (LampDetails lamp in DevicesInGroup)
                    {
                        foreach (LampDriverDetails lampDriver in lamp.ListLampDrivers)
                        {
                            // Both counters feed the only-DALI check after the loops; with no
                            // drivers at all both stay zero, so HasGroupOnlyDaliDriver becomes
                            // true.
                            drivercounter++;
                            // Case-insensitive through ToUpper, so "bll dali" also counts; once
                            // set, HasGroupDaliDriver is not cleared by any later assignment here.
                            if (lampDriver.BllSName.ToUpper() == "BLL DALI")
                            {
                                HasGroupDaliDriver = true;
                                daliccounter++;
                            }

                            // The first driver seen for a control type becomes its representative
                            // in cntrlDisplayed; later drivers of that type only add their device
                            // type to the representative's LstCommandType, skipping duplicates.
                            if (!lstControlDriver.Contains(lampDriver.ControlType))
                            {
                                //Check priority is WWdirect/WW Indiract then 1 else zero for sorting display
                                if(lampDriver.ControlType == ControlDriver.WWDirect || lampDriver.ControlType == ControlDriver.WWIndirect)
                                {
                                    lampDriver.ControlPriority = "1";
                                }
                                else
                                {
                                    lampDriver.ControlPriority = "0";
                                }
                                _cntrlDisplayed.Add(lampDriver);
                                lstControlDriver.Add(lampDriver.ControlType);
                                // The representative's own device type goes in here; the else
                                // branch below appends further device types for the same control
                                // type.
                                lampDriver.LstCommandType.Add(lampDriver.BllDeviceType);

                                //check for group heterogeneous
                                if (grptype == GroupType.homogeneous)
                                {
                                    // Only representatives are compared, so two drivers of
                                    // different models but the same control type leave the group
                                    // homogeneous; the first model seen is the reference.
                                    if (currentdevice == "")
                                        currentdevice = lampDriver.BllDeviceModel;
                                    else if (currentdevice != lampDriver.BllDeviceModel)
                                        grptype = GroupType.heterogeneous;
                                }
                            }
                            else
                            {
                                foreach (LampDriverDetails lndriver in _cntrlDisplayed)
                                {
                                    if(lndriver.ControlType == lampDriver.ControlType)
                                    {
                                        if (!lndriver.LstCommandType.Contains(lampDriver.BllDeviceType))
                                            lndriver.LstCommandType.Add(lampDriver.BllDeviceType);
                                    }
                                }
                            }

                        }
                    }

                    //check if only dali bll connected
                    if (daliccounter == drivercounter)
                        HasGroupOnlyDaliDriver = true;
                    else
                        HasGroupOnlyDaliDriver = false;

                    // Ascending order puts priority "0" before "1", so WW direct and indirect
                    // drivers end up after all other control types.
                    _cntrlDisplayed.Sort((item1, item2) => item1.ControlPriority.CompareTo(item2.ControlPriority));

                }
                catch (Exception ex)
                {

                }
            }
        }
   
        public enum GroupType
        {
            homogeneous,
            heterogeneous
        }

        /// <summary>
        /// Group kinds as the pages name them: a Normal group has lamps of one model only.
        /// </summary>
        public static class TypeEnum
        {
            public const GroupType Normal = GroupType.homogeneous;
        }


        public GroupType Type { get { return grptype; } }

        public bool HasGroupDaliDriver { get; set; }

        public bool HasGroupOnlyDaliDriver { get; set; }

        public List<LampDriverDetails> cntrlDisplayed { get { return _cntrlDisplayed; } }

        /// <summary>
        /// Keeps a lamp if at least one of its drivers passes the code test on BllSName characters
        /// 4 to 6; the break stops at the first passing driver, so each lamp is added once.
        /// </summary>
        public List<LampDetails> GetLampsInGroup()
        {
            try
            {
                List<LampDetails> LstLamps = new List<LampDetails>();
                foreach (LampDetails lamps in DevicesInGroup)
                {
                    foreach(LampDriverDetails LampDriver in lamps.ListLampDrivers)
                    {
                        // Codes SPF, PB3, GTW and SP1 never qualify; a name shorter than seven
                        // characters makes Substring throw, and the catch then returns null for
                        // the whole call.
                        if (LampDriver.BllSName.Substring(4, 3) != "SPF" && LampDriver.BllSName.Substring(4,3) != "PB3" && LampDriver.BllSName.Substring(4, 3) != "GTW" && LampDriver.BllSName.Substring(4, 3) != "SP1")
                        {
                            // The code "DA " with its trailing space qualifies only when the
                            // device type differs from AppResources.txtType_BUSDALI; every other
                            // code qualifies outright.
                            if(LampDriver.BllSName.Substring(4,3) != "DA " || (LampDriver.BllSName.Substring(4,3) == "DA " && LampDriver.BllDeviceType != AppResources.txtType_BUSDALI))
                            {
                                LstLamps.Add(lamps);
                                break;
                            }
                        }
                    }
                }
                return LstLamps;

            }
            catch(Exception ex)
            {
                return null;
            }

        }

        /// <summary>
        /// Maps a hex digit '0' to 'F' to a three-digit string counting up from "096", so '5' gives
        /// "101" and 'F' gives "111"; lowercase letters and any other character give an empty
        /// string.
        /// </summary>
        public string GetDaliSetGroupValue(char Group)
        {
            switch (Group)
            {
                case '0':
                    return "096";
                case '1':
                    return "097";
                case '2':
                    return "098";
                case '3':
                    return "099";
                case '4':
                    return "100";
                case '5':
                    return "101";
                case '6':
                    return "102";
                case '7':
                    return "103";
                case '8':
                    return "104";
                case '9':
                    return "105";
                case 'A':
                    return "106";
                case 'B':
                    return "107";
                case 'C':
                    return "108";
                case 'D':
                    return "109";
                case 'E':
                    return "110";
                case 'F':
                    return "111";
                default:
                    return "";
            }
        }

        /// <summary>
        /// Same layout as GetDaliSetGroupValue but starting at "112", so 'A' gives "122" and 'F'
        /// gives "127", directly after that method's range.
        /// </summary>
        public string GetDaliDeleteGroupValue(char Group)
        {
            switch (Group)
            {
                case '0':
                    return "112";
                case '1':
                    return "113";
                case '2':
                    return "114";
                case '3':
                    return "115";
                case '4':
                    return "116";
                case '5':
                    return "117";
                case '6':
                    return "118";
                case '7':
                    return "119";
                case '8':
                    return "120";
                case '9':
                    return "121";
                case 'A':
                    return "122";
                case 'B':
                    return "123";
                case 'C':
                    return "124";
                case 'D':
                    return "125";
                case 'E':
                    return "126";
                case 'F':
                    return "127";
                default:
                    return "";
            }
        }

        public int GetcmdNumber(string cmdstr)
        {
            switch (cmdstr.ToUpper())
            {
                case "A":
                    return 102;
                case "B":
                    return 103;
                case "C":
                    return 104;
                case "D":
                    return 105;
                case "E":
                    return 106;
                case "F":
                    return 107;
                case "G":
                    return 108;
                case "H":
                    return 109;
                case "I":
                    return 110;
                default:
                    return -1;
            }
        }

    }
}
