using System;
using System.Collections.Generic;
using System.Linq;

namespace Draderex
{
    /// <summary>
    /// View model for the lamps offered when one group is updated. The list is padded to at least
    /// nine cards.
    /// </summary>
    public class GroupUpdateViewModel
    {


        /// <summary>
        /// Null when there is no current configuration or the build failed. Otherwise it holds at
        /// least nine items.
        /// </summary>
        public List<LampDetails> GroupUpdate { get; set; }

        /// <summary>
        /// IdGroup is compared with the first character of each of a driver's four group-id
        /// strings.
        /// </summary>
        public GroupUpdateViewModel(char IdGroup)
        {
            LoadData(IdGroup);
        }

        //! <summary>
        //! Carga los datos de las lamparas de acuerdo al gropo seleccionado para actualizar
        //! <param name="IdGroup">Parametro de entrada . Almacena el Id del grupo que se va a actualizar</param> 
        //! </summary>
        private void LoadData(char IdGroup)
        {
            try
            {
                // Without a current configuration the list stays null, and IsEmpty then reports
                // true.
                if (App.CurrentConfiguration != null)
                {
                        this.GroupUpdate = CreateItemsDasboard(IdGroup);

                }
                else {
                    this.GroupUpdate = null;
                }
            }
            catch (Exception)
            {
            }
            
        }
        // Create GridItemLampsInNetwork , based on the current network
        //! <summary>
        //! Construye las tarjetas correspondientes a  las lamparas que estan en la NWK actual, y las que estan en el mism grupo las agrega a una lista 
        //! luego construye las tarjetas de lampara para cada grupo
        //! <param name="IdGroup">Parametro de entrada . Almacena el Id del grupo que se va a actualizar</param> 
        //! <returns>Los item tipo LampInNetwork para colocar en el GridItemLampsInNetwork</returns> 
        //! </summary>
        private List<LampDetails> CreateItemsDasboard(char IdGroup)
        {
            // Works in two passes. The first pass collects candidate lamps that are outside
            // IdGroup and pass HasGroupAvaiable. It also records the device type of the first
            // driver found already in IdGroup. The second pass filters the candidates by that
            // type.
            try
            {
                List<LampDetails> ListLampsSameGroup = new List<LampDetails>();
                List<LampDetails> ListLampsInfo = new List<LampDetails>();
                LampDetails Lamp;
                // Stays true until some driver is found already in IdGroup. It decides whether
                // candidates are filtered by type or returned as they are.
                bool NoHaslamps = true;
                string TypeLamp = "";

                foreach (LampDetails Nwklamp in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    //Filtro para tomar las lamparas DALI por cada bus en la NWK
                    foreach (LampDriverDetails _LampDriver in Nwklamp.ListLampDrivers)
                    {
                        // Only drivers whose BllSName is exactly "BLL DALI" take this branch.
                        if (_LampDriver.BllSName == "BLL DALI")
                        {

                            // Indexing [0] throws on an empty group-id string. That ends the whole
                            // method in its catch, which returns null.
                            if (_LampDriver.BllFirstGroupId[0] != IdGroup && _LampDriver.BllSecondGroupId[0] != IdGroup
                                && _LampDriver.BllThirdGroupId[0] != IdGroup && _LampDriver.BllFourthGroupId[0] != IdGroup)
                            {
                                // The break means a lamp is added at most once, however many of
                                // its drivers qualify.
                                if (HasGroupAvaiable(_LampDriver))
                                {
                                    Lamp = new LampDetails();
                                    Lamp = Nwklamp;         
                                    ListLampsSameGroup.Add(Lamp);
                                    break;
                                }
                            }
                            else if (_LampDriver.BllFirstGroupId[0] == IdGroup && _LampDriver.BllSecondGroupId[0] == IdGroup
                                && _LampDriver.BllThirdGroupId[0] == IdGroup && _LampDriver.BllFourthGroupId[0] == IdGroup)
                            {
                                // Only the first group member's type is kept. Later members with
                                // another type do not change it.
                                if (TypeLamp == "")
                                {
                                    TypeLamp = _LampDriver.BllDeviceType;
                                }
                               
                                NoHaslamps = false;

                                break;
                            }
                            else
                            {
                                // For a "BLL DALI" driver with a mixed slot assignment, the scan
                                // of this lamp stops without adding it.
                                break;
                            }

                        }
                        else
                        {
                             // Drivers that are neither lamp nor sensor are passed over, and the
                             // scan moves on to the lamp's next driver.
                             if (_LampDriver.IsLamp || _LampDriver.IsSensor)
                            {

                                //Si la lampara no es DALI
                                if (_LampDriver.BllDeviceType != AppResources.txtType_BUSDALI)
                                {
                                    // In this branch a driver counts as a group member when any
                                    // one of its four slots equals IdGroup.
                                    if (_LampDriver.BllFirstGroupId[0] != IdGroup && _LampDriver.BllSecondGroupId[0] != IdGroup
                                    && _LampDriver.BllThirdGroupId[0] != IdGroup && _LampDriver.BllFourthGroupId[0] != IdGroup)
                                    {
                                        if (HasGroupAvaiable(_LampDriver))
                                        {
                                            Lamp = new LampDetails();
                                            Lamp = Nwklamp;
                                            ListLampsSameGroup.Add(Lamp);
                                            break;
                                        }
                                    }
                                    else if (_LampDriver.BllFirstGroupId[0] == IdGroup || _LampDriver.BllSecondGroupId[0] == IdGroup
                                        || _LampDriver.BllThirdGroupId[0] == IdGroup || _LampDriver.BllFourthGroupId[0] == IdGroup)
                                    {
                                        //Is not a GW
                                        if (_LampDriver.BllSName.Substring(4, 3) != "GTW")
                                        {
                                            // Substring(4, 3) throws for names shorter than seven
                                            // characters, and the method then returns null. Names
                                            // with "GTW" at index 4 still count as members but
                                            // never set TypeLamp.
                                            if (TypeLamp == "")
                                            {
                                                TypeLamp = _LampDriver.BllDeviceType;
                                            }
                                        }
                                        
                                      NoHaslamps = false;
                                        break;
                                    }
                                }
                            }
                        }

                    }

                    
                }

                //Si se agrego al menos una lampara en el grupo al que se le hizo update
                if (NoHaslamps == false)
                {
                    //If the type of lamps is not null
                    if (TypeLamp != "")
                    {
                        // A candidate is kept when one of its drivers has type "GW", an empty
                        // type, or TypeLamp. The break keeps each lamp to one entry.
                        foreach (LampDetails _itemlamp in ListLampsSameGroup)
                        {
                            foreach (LampDriverDetails Driver in _itemlamp.ListLampDrivers)
                            {
                                //Si es GW , tomarla sin importar
                                if(Driver.BllDeviceType == "GW" || Driver.BllDeviceType == "")
                                {
                                    Lamp = new LampDetails();
                                    Lamp = _itemlamp;
                                    ListLampsInfo.Add(Lamp);
                                    break;
                                }
                                //Si el tipo es igual a la lampara del grupo 
                                else if(Driver.BllDeviceType == TypeLamp)
                                {
                                    Lamp = new LampDetails();
                                    Lamp = _itemlamp;
                                    ListLampsInfo.Add(Lamp);
                                    break;
                                }

                            }
                        }

                    }else
                    {
                        //Si no hay di, poner en la lista todas para mostrarlas
                        foreach (LampDetails _itemlamp in ListLampsSameGroup)
                        {
                            foreach (LampDriverDetails Driver in _itemlamp.ListLampDrivers)
                            {
                                Lamp = new LampDetails();
                                Lamp = _itemlamp;
                                ListLampsInfo.Add(Lamp);
                                break;
                            }
                        }
                    }
                }
                else
                {
                   //Si no hay lamparas actuales en el grupo de acuerdo al grupo al que se le hizo update, mostrar todas
                    ListLampsInfo = ListLampsSameGroup;
                }


                //Completar cantidad de cards
                while(ListLampsInfo.Count < 9)
                {
                    // Pads with LampDetails(true) placeholders up to nine cards. A longer list is
                    // left as it is. Example: three lamps get six placeholders.
                    ListLampsInfo.Add(new LampDetails(true));
                }

                return ListLampsInfo;
            }
            catch (Exception)
            {
                // A null here leaves GroupUpdate null.
                return null;
            }
        }

        // Check if the lamp is empty
        //! <summary>
        //! Revisa el GwUpdate esta vacio , la forma de saber si esta vacio es verificando el nombre de la lampara
        //! <returns>True | False</returns> 
        //! </summary>
        public bool IsEmpty()
        {
            // Only the first card is checked. Real lamps come before the padding, so a null
            // LampName at index 0 is read as an empty list.
            try
            {
                if (GroupUpdate != null)
                {
                    if (GroupUpdate[0].LampName != null)
                        return false;
                    else
                        return true;
                }
                else
                    return true;
            }
            catch (Exception)
            {
                // Any exception is reported as empty.
                return true;
            }
        }
        //!<summary>
        //! Verifica si en una misma lampara DALI hay mas de 1 grupo con la misma Id
        //!<param name="Driver">Controlador selecionado</param> 
        //!<returns>True | False</returns>  
        //!</summary>
        private bool HasGroupAvaiable(LampDriverDetails Driver)
        {
            // Returns true when at least two of the four group-id strings are equal. Example:
            // "1","1","2","3" gives true, and four different values give false. Two nulls also
            // count as equal.
            List<string> Temp = new List<string>();
            Temp.Add(Driver.BllFirstGroupId);
            Temp.Add(Driver.BllSecondGroupId);
            Temp.Add(Driver.BllThirdGroupId);
            Temp.Add(Driver.BllFourthGroupId);

            try
            {
                for (int x = 0; x < 4; x++)
                {
                    for (int y = x + 1; y < 4; y++)
                    {
                        if (Temp[x] == Temp[y])
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
