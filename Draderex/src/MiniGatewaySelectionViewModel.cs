using System;
using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// View model listing the current network's lamps that have a driver whose BllSName contains
    /// "MGW". The list is padded to nine cards.
    /// </summary>
    public class MiniGatewaySelectionViewModel
    {

        public List<LampDetails> CurrentObjectsList { get; set; }


        public MiniGatewaySelectionViewModel()
        {
            //Cargar informacion para poder mostrar las lamparas de la NWK actual en el Dashboard

            LoadData();
        }



        //! <summary>
        //!  Esta rutina se encarga de cargar el listado de las lamparas que estan en la NWK actual
        //!  con este listado luego se llena  CurrentObjectsList (LampDetails)
        //! </summary>
        private void LoadData()
        {
            try
            {

                // Without a current configuration the list stays null, and IsEmpty reports true.
                if (App.CurrentConfiguration != null)
                {
                        this.CurrentObjectsList = CreateItemsDasboard(App.CurrentConfiguration.AppBllNetworkDetails);

                }
                else
                {
                    this.CurrentObjectsList = null;
                }
            }
            catch (Exception)
            {
            }

        }


        // Create GridItemLampsInNetwork , based on the current network
        //! <summary>
        //!  Esta rutina se encarga de cargar los datos de las lamparas que estan en la NWK actual y luego
        //!  colocar los datos dentro de una lista que luego se convierte en dataset para actualizar el grid que
        //!  muestra los controladores
        //! </summary>
        //! <param name="CurrentNetwork">Contiene el objeto que tiene las lamparas y las lamparas tipo switch que estan en la NWK actual </param>
        //! <returns>Retorna una lista que contiene lamparas en la NWK </returns>
        private List<LampDetails> CreateItemsDasboard(BllNetworkDetails CurrentNetwork)
        {
            try
            {
                //Collection that contains the objects default, parameters
                //IdBllButton | LampName | Selected | From | Effect
                List<LampDetails> FilterNwkLamps = new List<LampDetails>();
                List<LampDetails> ListLampsInfo = new List<LampDetails>();
                LampDetails Lamp;

                foreach (LampDetails TempLamp in CurrentNetwork.ListNwkLamps)
                {
                    foreach (LampDriverDetails LampInfo in TempLamp.ListLampDrivers)
                    {
                        // Contains is an ordinal, case-sensitive match. A lamp is added once for
                        // each matching driver.
                        if (LampInfo.BllSName.Contains("MGW"))
                        {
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
                    // Pads with placeholders up to nine cards. Example: two lamps get seven
                    // placeholders.
                    ListLampsInfo.Add(new LampDetails(true));
                }


                return ListLampsInfo;
            }
            catch(Exception)
            {
                // A null network, lamp list or driver name throws and returns null.
                return null;
            }
        }

        // Check if the lamp is empty
        //! <summary>
        //! Esta rutina revisa  si el grid CurrentObjectsList esta vacio , la forma de saber si esta vacio es verificando el nombre de la lampara
        //! <returns>Retorna true si esta vacio, retorna false si esta lleno</returns> 
        //! </summary>
        public bool IsEmpty()
        {
            try
            {
                if (CurrentObjectsList != null)
                {
                    // Only the first card is checked. A null LampName there is read as empty.
                    if (CurrentObjectsList[0].LampName != null)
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
    }
}
