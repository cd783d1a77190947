/*
 * Holds an observable list of NetworkInfo entries keyed by IDNetwork, with linear-search helpers
 * to fetch, replace or test for an entry and to append one. Lookups return the first match in list
 * order, and Add appends without checking, so two entries may share an IDNetwork.
 */
using System.Collections.ObjectModel;

namespace Draderex
{
    public class lstNetworkinfo
    {       
        public ObservableCollection<NetworkInfo> ListNetwork { get; set; }


        public lstNetworkinfo()
        {
            ListNetwork = new ObservableCollection<NetworkInfo>();
          
        }
        public string IDUSer;

        /// <summary>
        /// Returns the first entry whose IDNetwork equals the argument, or null when none matches
        /// or the scan throws.
        /// </summary>
        public NetworkInfo GetNetworkInfo(string IDNetwork)
        {
            NetworkInfo nwinfo = null;
            try
            {
                foreach (NetworkInfo i in ListNetwork)
                {
                    if (i.IDNetwork == IDNetwork)
                        return i;
                }
            }
            catch
            {
                return nwinfo;
            }

            return nwinfo;
        }

        /// <summary>
        /// Replaces the first entry with the same IDNetwork in place, which raises the collection's
        /// replace notification; an unknown ID returns false and adds nothing.
        /// </summary>
        public bool SetNetworkInfo(NetworkInfo newitem)
        {
            try
            {
                for (int y = 0; y < ListNetwork.Count; y++)
                {
                    if (ListNetwork[y].IDNetwork == newitem.IDNetwork)
                    {
                        ListNetwork[y] = newitem;
                        return true;
                    }
                }
            }
            catch
            {
                return false;
            }

            return false;
        }


        public enum searchtype { NetworkID, NetworkName }
        /// <summary>
        /// NetworkID compares IDNetwork and NetworkName compares NetworkName, each as an exact,
        /// case-sensitive match; any exception during the scan yields false.
        /// </summary>
        public bool ExistNetworkinList(string strtosearch, searchtype type)
        {
            try
            {
                foreach (NetworkInfo i in ListNetwork)
                {
                    if (type == searchtype.NetworkID && i.IDNetwork == strtosearch)
                    {
                        return true;
                    }
                    else if (type == searchtype.NetworkName && i.NetworkName == strtosearch)
                    {
                        return true;
                    }
                }

            }
            catch
            { }

            return false;
        }

        public void Add(NetworkInfo newitem)
        {
            ListNetwork.Add(newitem);
        }


    }
}
