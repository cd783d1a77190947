/*
 * Builds the lamp list offered for device selection from a network's lamps, which XmlParse fills
 * in from the network's configuration string. The constructor stores the network and calls
 * LoadData. When parsing succeeds, LoadData filters the lamps by their IsAlexaManagement flag
 * according to the IsDetail and IsUpdating modes, then pads the result with placeholder cells to
 * at least nine. IsEmpty and CountElement read ListLampsInNwk, which stays null when parsing fails
 * or an exception occurs.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;


namespace Draderex
{
    public class AlexaDevicesSelectionViewModel
    {
        /// <summary>
        /// Null until LoadData assigns it. It then holds either the filtered and padded list or,
        /// when no network was given, the parsed lamp list as it is.
        /// </summary>
        public List<LampDetails> ListLampsInNwk { get; set; } 
        NetworkInfo SelectedNetwork;
        /// <summary>
        /// Copied onto the IsChecked flag of every lamp CreateItemsDasboard adds.
        /// </summary>
        bool IsChecked;

        /// <summary>
        /// Fills the given NetworkInfo's AppBllNetworkDetails from a configuration string; its
        /// boolean result decides whether a lamp list is built at all.
        /// </summary>
        public XmlParse Parse = new XmlParse();

        /// <summary>
        /// IsDetail and IsUpdating choose which lamps are kept; with both false every eligible lamp
        /// is kept, and if both are true IsDetail wins.
        /// </summary>
        public AlexaDevicesSelectionViewModel(NetworkInfo _SelectedNetwork, bool IsDetail = false, bool IsUpdating = false)
        {
            SelectedNetwork = _SelectedNetwork;
            LoadData(IsDetail, IsUpdating);
        }

        private void LoadData(bool IsDetail, bool IsUpdating)
        {
            try
            {
                if (SelectedNetwork != null)
                {
                    // A false result sets ListLampsInNwk to null, so IsEmpty reports true and
                    // CountElement returns 0.
                    if (Parse.ReadXmlResults(SelectedNetwork.ConfigurationString, SelectedNetwork))
                    {
                        ListLampsInNwk = CreateItemsDasboard(SelectedNetwork.AppBllNetworkDetails, IsDetail, IsUpdating);
                    }
                    else
                    {
                        ListLampsInNwk = null;
                    }
                }
                else
                {
                    // Without a network, a fresh NetworkInfo is parsed from an empty string and
                    // its lamp list is used directly, with no mode filter and no nine-cell
                    // padding.
                    SelectedNetwork = new NetworkInfo();
                    if (Parse.ReadXmlResults("", SelectedNetwork))
                    {
                        ListLampsInNwk = SelectedNetwork.AppBllNetworkDetails.ListNwkLamps;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends loading and leaves ListLampsInNwk as it was, which is null on
                // the first load.
                string strEx = ex.Message;
                string strEx1 = ex.StackTrace;
            }
        }

        /// <summary>
        /// A lamp is eligible when any of its drivers has IsLamp set and a BllDeviceType other than
        /// the bus type. The break after each Add keeps every lamp at most once.
        /// </summary>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork, bool IsDetail, bool IsUpdating)
        {
            try
            {
            List<LampDetails> listLamp = new List<LampDetails>();

            foreach (LampDetails lamp in CurrentNetwork.ListNwkLamps)
            {
                foreach (LampDriverDetails driver in lamp.ListLampDrivers)
                {
                    if (driver.IsLamp && driver.BllDeviceType != AppResources.txtType_BUSDALI)
                    {
                        if (IsDetail)
                        {
                            if (lamp.IsAlexaManagement)
                            {
                                // lampToAdd is replaced by the network's own lamp object, so
                                // setting IsChecked also changes that lamp in the network details.
                                LampDetails lampToAdd = new LampDetails();
                                lampToAdd = lamp;
                                lampToAdd.IsAlexaManagement = lamp.IsAlexaManagement;
                                if (IsChecked)
                                {
                                    lampToAdd.IsChecked = true;
                                }
                            	else
                                {
                                    lampToAdd.IsChecked = false;
                                }
                                listLamp.Add(lampToAdd);
                                break;
                            }
                        }
                        else if (IsUpdating)
                        {
                            if (!lamp.IsAlexaManagement)
                            {
                                LampDetails lampToAdd = new LampDetails();
                                lampToAdd = lamp;
                                lampToAdd.IsAlexaManagement = lamp.IsAlexaManagement;
                                if (IsChecked)
                                {
                                    lampToAdd.IsChecked = true;
                                }
                            	else
                                {
                                    lampToAdd.IsChecked = false;
                                }
                                listLamp.Add(lampToAdd);
                                break;
                            }
                        }
                        else
                        {
                            LampDetails lampToAdd = new LampDetails();
                            lampToAdd = lamp;
                            lampToAdd.IsAlexaManagement = lamp.IsAlexaManagement;
                            if (IsChecked)
                            {
                                lampToAdd.IsChecked = true;
                            }
                            else
                            {
                                lampToAdd.IsChecked = false;
                            }
                            listLamp.Add(lampToAdd);
                            break;
                        }
                    }
                }
            }

            // If list is empty we add something with no features 
            while (listLamp.Count < 9)
            {
                // Pads the list to at least nine entries: 4 kept lamps get 5 placeholder cells,
                // while 12 kept lamps get none.
                var emptyCell = new LampDetails(true);
                listLamp.Add(emptyCell);
            }
            return listLamp;
            }
            catch(Exception ex)
            {
                // Any exception, such as a lamp whose driver list is null, returns null instead of
                // a partial list.
                string strEx = ex.Message;
                return null;
            }
        }

        //if list is = null we show an empty list
        public bool IsEmpty()
        {
            try
            {
                // Only the first entry is checked, and a null or empty LampName there counts as
                // empty. An empty list makes index 0 throw, and the catch also returns true.
                if (ListLampsInNwk != null)
                {
                    if (ListLampsInNwk[0].LampName != null && ListLampsInNwk[0].LampName != "")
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
            catch(Exception ex)
            {
                return true;
            }
        }


        public int CountElement()
        {
            int count = 0;
            try
            {
                if (ListLampsInNwk != null)
                {
                    // Counts entries whose Title is not the empty string, so a null Title still
                    // counts. If an exception stops the loop, the count reached so far is
                    // returned.
                    foreach (var item in ListLampsInNwk)
                    {
                        if (item.Title != "")
                        {
                            count++;
                        }
                    }
                }
                else
                {
                    return count;
                }
            }
            catch
            {
                return count;
            }
            return count;
        }

        /// <summary>
        /// Replaces the fourth character with '*': "ABCDEF" becomes "ABC*EF", and strings of three
        /// characters or fewer come back unchanged. A null argument throws on Length, and the catch
        /// returns "".
        /// </summary>
        string UpdateSName(string SName)
        {
            string UpdateSName = "";

            try
            {
                if (SName != "")
                {
                    for (int i = 0; i < SName.Length; i++)
                    {
                        if (i != 3)
                            UpdateSName = UpdateSName + SName[i];
                        else
                            UpdateSName = UpdateSName + "*";
                    }

                    return UpdateSName;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                return "";
            }
		}
    }
}
