using System;
using System.Collections.Generic;


namespace Draderex
{
    /// <summary>
    /// View model for the saved-network list. It only lists networks whose IDParent is "". A null
    /// IDParent does not match, so those networks are left out.
    /// </summary>
    public class NetworkListViewModel
    {
        //This is used when is required refresh the Network List .xaml
        public List<NetworkInfo> NetworksAvaiable { get; set; }

        //To know if the view model is created for Alexa
        bool IsViewModelForAlexa;


        //! <summary>
        //! Constructor
        //! </summary>
        public NetworkListViewModel(bool _IsViewModelForAlexa = false)
        {
            // This must be set before LoadData, because LoadData uses it to choose a branch.
            IsViewModelForAlexa = _IsViewModelForAlexa;


            //Initializing the model
            LoadData();
        }

        //! <summary>
        //! Cada vez que se abre el popup de NwkList, se verifica las redes que estan ademas
        //! Se habilita la imagen de bin (para borrar la NWK y/o revocar acceso )
        /// segun sea el Usuario
        //! </summary>
        private void LoadData()
        {
            // The list is created first, so it is never null after LoadData. If App.Networks or
            // App.CurrentUser is null, the exception is swallowed and the list keeps whatever was
            // added before the failure.
            try
            {
                //Get all networks , cleared when is initiated
                NetworksAvaiable = new List<NetworkInfo>();

                //If the net list view page is opened because of settings or because of Alexa
                if(!IsViewModelForAlexa)
                {
                    #region Settings

                    // Check if the Deletebackground should be displayed for the networks
                    if (App.CurrentUser.Usertype == AppUser.Typeusr.Local)
                    {
                        // No Online functions
                        // Remove access to Network
                        foreach (NetworkInfo TempNetwork in App.Networks.ListNetwork)
                        {

                            // Display only networks where you are owner (if not master)

                            if (TempNetwork.IDParent == "")
                            {
                                // Local users delete their networks on this device only.
                                TempNetwork.IsBinVisible = true;
                                NetworksAvaiable.Add(TempNetwork);
                            }
                        }

                    }
                    else
                    {
                        //Online
                        //Delete network on server
                        // Remove access to Network
                        // Both available

                        foreach (NetworkInfo TempNetwork in App.Networks.ListNetwork)
                        {
                            if (TempNetwork.IDParent == "")
                            {
                                // Users who are not local get the bin icon on every listed
                                // network.
                                TempNetwork.IsBinVisible = true;
                                NetworksAvaiable.Add(TempNetwork);
                            }
                        }
                    }
                    #endregion
                }
                else
                {
                    #region Alexa
                    foreach (NetworkInfo TempNetwork in App.Networks.ListNetwork)
                    {

                        // Display only networks where you are owner (if not master)

                        if (TempNetwork.IDParent == "")
                        {
                            // The Alexa list never shows the bin, whatever the user type.
                            TempNetwork.IsBinVisible = false;
                            NetworksAvaiable.Add(TempNetwork);
                        }
                    }
                    #endregion
                }

            }catch(Exception)
            {
            }
        }

        //!<summary>
        //! Checks if the list is empty
        //!<returns>Return a bool </returns>
        //!</summary>
        public bool IsEmpty()
        {
            try
            {
                if (NetworksAvaiable != null)
                {
                    // Zero networks counts as empty.
                    if (NetworksAvaiable.Count > 0)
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
