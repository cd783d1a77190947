using System;
using System.Collections.Generic;
using System.Linq;

using ZXing.Mobile;
using Plugin.BLE.Abstractions.Contracts;

using Plugin.BLE.Abstractions;
using ZXing;
using Plugin.BLE.Abstractions.EventArgs;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// View model for the popup that lists the current network's lamps, padded to nine cards.
    /// </summary>
    public class ListLampsInNetworkViewModel
    {

        //Used to save devices by scan Bluetooh
        public List<SampleCategory> BleDeviceDiscovered { get; set; }

        //Save the lamps in the network selected
        public List<LampDetails> ListLampsInNwk { get; set; }

        //The view used in this moment is for a Popup
        bool IsPopup;

        //String identifies the lamps between the others BT devices (BT Device Name)
        string strSuffixNameEVDARIA = "BLL";



        public ListLampsInNetworkViewModel()
        {
            //Cargar informacion para poder mostrar las lamparas de la NWK actual en el popup

            LoadData();
        }

        //! <summary>
        //!  Esta rutina se encarga de cargar el listado de las lamparas que estan en la NWK actual
        //!  con este listado luego se llena  ListLampsInNwk (LampDetails)
        //! </summary>
        private void LoadData()
        {
            try
            {

                // With no current configuration the list is null. Exceptions are swallowed, which
                // also leaves ListLampsInNwk null.
                if (App.CurrentConfiguration != null)
                {
                        ListLampsInNwk = CreateItemsDasboard();
                   
                }
                else
                {
                    ListLampsInNwk = null;
                }
            }
            catch (Exception)
            {
            }     
        }

        //!<summary> 
        //! Carga los datos de las lampara a la lista que se mostrara
        //! ademas verifica en la data de la NWK actual si esta son lamparas DALi, en cuyo caso
        //! no las incluye, solo toma el gw. Luego completa la lista con Lamparas virtuales
        //! para que todos los cuadros se pinten
        //! <returns></returns>  
        //!</summary>
        public List<LampDetails> CreateItemsDasboard()
        {
            try
            {
                //Collection that contains the objects default, parameters
                //IdBllButton | LampName | Selected | From | Effect
                List<LampDetails> ListLampsInfo = new List<LampDetails>();
                LampDetails Lamp;

                foreach (LampDetails TempLamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    // A lamp is added once for each qualifying driver, so a lamp with two such
                    // drivers appears twice.
                    foreach (LampDriverDetails lampInfo in TempLamp.ListLampDrivers)
                    {
                        //If is not a Sen Lamp and is not a DALI LAmp
                        if ((lampInfo.BllSName.Substring(4, 3) != "DA " && lampInfo.IsLamp) ||
                            (lampInfo.BllSName.Substring(4, 3) == "DA " && lampInfo.BllDeviceType != AppResources.txtType_BUSDALI))
                        {
                            // A driver qualifies in either of two cases. Either characters 4–6 of
                            // BllSName are not "DA " and it is a lamp, or they are "DA " and its
                            // type is not txtType_BUSDALI. Names shorter than seven characters
                            // throw, and the method returns null.
                            Lamp = new LampDetails();
                            Lamp = TempLamp;

                            ListLampsInfo.Add(Lamp);

                        }
                    }
                }
                //Close For Each


                //If is enum the list the add LampDetails with attribute empty into item
                while (ListLampsInfo.Count < 9)
                {
                    // Pads with placeholders up to nine cards. Example: four lamps get five
                    // placeholders.
                    ListLampsInfo.Add(new LampDetails(true));
                }

                return ListLampsInfo;
            }
            catch
            {
                // Null on any failure, including a missing network or a null driver name.
                return null;
            }
        }
        //! <summary>
        //! Revisa el GridItemLampsInNetwork esta vacio , la forma de saber si esta vacio es verificando el nombre de la lampara
        //! <returns>True or  False</returns>  
        //! </summary>
        public bool IsEmpty()
        {
            try
            {
                if (ListLampsInNwk != null)
                {
                    // Only index 0 is checked. A null LampName there is read as empty.
                    if (ListLampsInNwk[0].LampName != null)
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
            catch (Exception)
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
        //!<summary>
        //! Contiene el conteo de los dispositivos de acuerdo a lo detectado por Bluetooth de los dispositivos a los que se puede conectar
        //!<returns>Return a int</returns>  
        //!</summary> 
        public int CountDevice()
        {
            return BleDeviceDiscovered.Count();
        }
    }
}
