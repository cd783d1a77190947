using System;
using System.Collections.Generic;
using System.Linq;

using ZXing.Mobile;
using Plugin.BLE.Abstractions.Contracts;

using Plugin.BLE.Abstractions;
using ZXing;
using Plugin.BLE.Abstractions.EventArgs;

using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// View model for the scan page. It merges BLE devices found now with the drivers saved in the
    /// current network and orders them by Priority.
    /// </summary>
    public class ScanDeviceViewModel
    {
        //Used to save devices by scan Bluetooh
        public List<SampleCategory> BleDeviceDiscovered { get; set; }

        //The page contains different options to choose a lamp, Directly Scan | From Configuration | 
        //This variable is to add lamps into the system or to switch lamps or select one of the lamps in the config file
        //It will not be used saving new lamps as only change Bluetooh Master will cause change in the network
        bool IsResetPage;

        //String identifies the lamps between the others BT devices (BT Device Name)
        string strSuffixNameEVDARIA = "BLL";

        public ScanDeviceViewModel(bool IsForceResetOperation = false)
        {
            this.IsResetPage = IsForceResetOperation;

            // Null when GetDiscoveredDevices fails.
            this.BleDeviceDiscovered = GetDiscoveredDevices();
        }

        //! <summary>
        //! Obtiene y carga la lista con la informacion de los dispositivos BT que se pueden conectar
        //! Una vez cargados hace una comparacion con las lamparas que estan guardadas en Networks.cfg , de ser
        //! encontradas debe cargar la informacion de la lampara y la imagen que contendra la info de la misma
        //!<returns>Returns a list of devices, work with Ble object</returns>
        //! </summary>
        public List<SampleCategory> GetDiscoveredDevices()
        {
            // Priority ranks the devices. 1 means discovered and not saved, 2 means discovered and
            // saved in the current network, 3 means discovered, unsaved and marked with '*' at
            // index 3, and 4 means saved but not discovered. The final sort is ascending.
            try
            {
                List<SampleCategory> ListBindingDevices = new List<SampleCategory>();



                SampleCategory TempDevice = new SampleCategory();

                //Get all the devices that are discovered
                //Add device if it has defined the EVDARIA Special word, this is the way to filter devices ins
                //Create Container with all info needed to check in next step and also populate the gridView (InfoLamp)
                //i.e
                //"C-E26*-BLL EVDARIA0000001", Name: EVDARIA0000001, SName:C-E26*-BLL EVDARIA0000001 ,RSSI: null , LampType: E26, DALIAddress: ,isDALI:false
                //"D-USB*-BLL DALI GW001", Name: DALI_001 ,SName:D-USB*-BLL DALI GW001,RSSI:null ,LampType: USB ,DALIAddress:,isDALI:true    

                //Creating list with BT devices with specific name "BLL" , into the Xamarin.Forms list
                foreach (IDevice TecDevice in App.Bluetooth.Adapter.DiscoveredDevices)
                {

                    // Only names starting with "BLL" and longer than 15 characters are listed. The
                    // null check comes first so that StartsWith never runs on null.
                    if (TecDevice.Name != null && TecDevice.Name.StartsWith(strSuffixNameEVDARIA) && TecDevice.Name.Length > 15)
                        {
                            TempDevice = new SampleCategory();
                            TempDevice.SName = TecDevice.Name;
                            TempDevice.Name = App.BrandDevices.GetNameFromCatalog(TempDevice.SName);
                            int SNameSize = TempDevice.SName.Length;
                            TempDevice.Address = TempDevice.SName;
                            // Example: an Rssi of -60 is shown as "(-60)".
                            TempDevice.Rssi = "(" + TecDevice.Rssi + ")";
                            TempDevice.State = TecDevice.State.ToString();
                            // Red and Priority 1 are the defaults until the device is matched to a
                            // saved driver.
                            TempDevice.BackgroundColor = Xamarin.Forms.Color.Red;

                            TempDevice.Priority = 1;

                            //Check if a devices is connected
                            if (App.Bluetooth.ConnectedDevice != null)
                            {
                                // When nothing is connected, isConnected keeps its default.
                                if (TempDevice.SName == App.Bluetooth.ConnectedDevice.Name)
                                {
                                    TempDevice.isConnected = true;
                                }
                                else
                                {
                                    TempDevice.isConnected = false;
                                }
                            }
                        TempDevice.Icon = App.BrandDevices.GetIconFromCatalog(TecDevice.Name);

                        ListBindingDevices.Add(TempDevice);
                        }
                

                   
                }

                //Si esta conectado a la NWK actual, se obtiene la lista de lamparas y si alguna esta en  
                if (App.CurrentConfiguration != null)
                {

                        //Si hay lamparas que ya se ubicaron , se cargan esos datos
                        foreach (SampleCategory Device in ListBindingDevices)
                        {
                            // Matching is by exact SName against every saved driver. A match takes
                            // the saved lamp name and icon, the #2AB200 background and Priority 2.
                            foreach (LampDetails NwkLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                            {
                                foreach (var Driver in NwkLamp.ListLampDrivers)
                                {
                                    if (Device.SName == Driver.BllSName)
                                    {
                                        Device.Name = NwkLamp.LampName;
                                        Device.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                                        Device.Priority = 2;
                                        Device.Icon = NwkLamp.Icon;
                                        //User is Connected and saved this device
                                        if (App.Bluetooth.ConnectedDevice != null)
                                        {
                                            if (Device.SName == App.Bluetooth.ConnectedDevice.Name)
                                            {
                                                Device.isConnected = true;
                                            }
                                            else
                                            {
                                                Device.isConnected = false;
                                            }

                                            //if the lamps is connected and has the other network description (*)
                                            if (Device.SName == App.Bluetooth.ConnectedDevice.Name && Device.isConnected
                                                && App.Bluetooth.ConnectedDevice.Name[3] == ' ')
                                            {
                                                // When the connected device's name has a space at
                                                // index 3, SName is switched to its '*' form, for
                                                // example "BLL X" to "BLL*X". Address follows, so
                                                // both hold the same string.
                                                Device.SName = UpdateSName(Device.SName);

                                                Device.Address = Device.SName;

                                            }

                                        }
                                    }
                                }

                            }
                        }
                    
                }

                int index = 0;

                
                

                //Set info into Samples List
                for ( index = 0; index < ListBindingDevices.Count; index++)
                {
                    Sample TempSample;
                    // The two Sample calls differ only in the sixth argument. It is true for
                    // Priority 1 devices and false for all others.
                    if(ListBindingDevices[index].Priority == 1)
                    {
                         TempSample = new Sample(ListBindingDevices[index].SName, null, "","",false,true,false,null,false);
                    }
                    else
                    {
                         TempSample = new Sample(ListBindingDevices[index].SName, null, "","",false,false,false, null, false);
                    }
                   

                    // Each device gets exactly one Sample here, built from its SName.
                    if (ListBindingDevices[index].SamplesList == null)
                    {
                        ListBindingDevices[index].SamplesList = new List<Sample>();
                    }

                    ListBindingDevices[index].SamplesList.Add(TempSample);
                }

                //Check the lamps that has another NWK description , to ignore them when AddNuevo
                // Desc change: Add to Sample 
                for (index = 0; index < ListBindingDevices.Count; index++)
                {
                    // Only Priority 1 devices are checked. One whose Sample name has '*' at index
                    // 3 moves to Priority 3 with a light grey background.
                    for(int i = 0; i < ListBindingDevices[index].SamplesList.Count; i++)
                    {
                        //Is in other network
                        if (ListBindingDevices[index].Priority == 1)
                        {
                            if (IsSNameInOtherNwk(ListBindingDevices[index].SamplesList[i].Name))
                            {

                                //Samsung *  ios
                                ListBindingDevices[index].Priority = 3;
                                ListBindingDevices[index].BackgroundColor = Xamarin.Forms.Color.LightGray;
                                break;
                            }
                        }
                        
                    }

                }


                //If any lamp was found into the list, add the info and assign color , this will be NA
                if (App.CurrentConfiguration != null)
                {
                // Saved drivers that were not seen in the scan are appended with Priority 4, the
                // #f5ef42 background and isNotReachable set. Drivers named "BLL DALI" are skipped.
                // Exists runs against the growing list, so a repeated SName is added only once.
                for (int i = 0; i < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count; i++)
                {
                    for (int j = 0; j < App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers.Count; j++)
                    {
                        if (!ListBindingDevices.Exists(x => x.SName == App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName
                                || (x.isConnected && x.SName == UpdateSName(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName)))
                            && App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName != "BLL DALI")
                        {
                            TempDevice = new SampleCategory();
                            TempDevice.SName = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].ListLampDrivers[j].BllSName;
                            TempDevice.Name = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].LampName;
                            TempDevice.Address = TempDevice.SName;
                            TempDevice.BackgroundColor = Xamarin.Forms.Color.FromHex("#f5ef42");
                            TempDevice.Priority = 4;
                            TempDevice.isConnected = false;
                            TempDevice.isNotReachable = true;
                        TempDevice.Icon = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[i].Icon;
                        ListBindingDevices.Add(TempDevice);
                        }
                    }
                }
                }





                // List.Sort is not stable. Devices with equal Priority may not keep the order they
                // were added in.
                ListBindingDevices.Sort(delegate (SampleCategory item1, SampleCategory item2) {
                    return item1.Priority.CompareTo(item2.Priority);
                });



                return ListBindingDevices;
            }
            catch (Exception)
            {
                // Any failure, such as App.Bluetooth being null, returns null.
                return null;
            }
        }


        //!<summary>
        //! Returns a number of devices
        //!<returns>Return a int</returns>
        //!</summary>
        public int CountDevice()
        {
            return BleDeviceDiscovered == null ? 0 : BleDeviceDiscovered.Count();
        }

        //! <summary>
        //! Verifies if the lamps name has the Different network description
        //! <param name="SName">Contains the lamp */name</param>
        //!<returns>Return a bool</returns>
        //! </summary>
        private bool IsSNameInOtherNwk(string SName)
        {
            // True when index 3 is '*'. A null name or one shorter than four characters throws,
            // and the catch also returns true.
            try
            {
                //BLL -> * added
                if (SName[3] == '*')
                    return true;
                

                return false;
            }catch(Exception)
            {
                return true;

            }
        }

        //! <summary>
        //! Reformats the name of a lamp within the other Network,the difference is the symbol (*) **LLExxxxxxx  
        //! <param name="SName">Parameter . Contains SName</param> 
        //! <returns>Return a string</returns>  
        //! </summary>
        private string UpdateSName(string SName)
        {
            // Copies the name but puts '*' at index 3. Example: "BLL X1" becomes "BLL*X1". Names
            // of three characters or fewer come back unchanged, and a null name gives "".
            string Temp = "";
            try
            {
                if (SName != "")
                {
                    for (int i = 0; i < SName.Length; i++)
                    {
                        if (i != 3)
                        {
                            Temp += SName[i];
                        }
                        else
                        {
                            Temp += "*";
                        }

                    }

                    return Temp;
                }
                else
                    return "";
            }
            catch (Exception)
            {
                return "";
            }
        }
    }


}
