/*
 * Collects the dynamic scenes stored on the first driver of each lamp in the current network.
 * Before adding each scene element to DynamicScenesList, it sets a master address and master name
 * that depend on the scene's destination.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
    public class DynamicSceneListViewModel
    {
        #region CreateBeaconsLostList

        public List<DynamicScene> DynamicScenesList { get; set; }

        public DynamicSceneListViewModel()
        {
            DynamicScenesList = GetDynamicSceneFromFileConfig();
        }

        public List<DynamicScene> GetDynamicSceneFromFileConfig()
        {
            try
            {
                List<DynamicScene> DynamicScenesList = new List<DynamicScene>();

                //aggiungo le scene dinamiche masterName
                DynamicScene DynamicSceneElement;
                // Every lamp must have at least one driver; otherwise indexing ListLampDrivers[0]
                // throws and the method returns null.
                foreach (var LampDetails in App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps)
                {
                    foreach (var SceneElement in LampDetails.ListLampDrivers[0].ListDriverDynamicScenes)
                    {
                        DynamicSceneElement = SceneElement;
                        // Destination 1 takes the lamp's driver address and name. Destination 2
                        // joins the first driver's four group ids into one address and names it
                        // after the group of the first character of the first id. Destination 3
                        // uses the fixed address FFFF and the network name. Any other value leaves
                        // both fields as loaded.
                        switch (SceneElement.BllSceneDestionation)
                        {
                            case 1:
                                DynamicSceneElement.BllMasterAddress = LampDetails.ListLampDrivers[0].BllAddress;
                                DynamicSceneElement.BllMasterName = LampDetails.LampName;
                                break;
                            case 2:
                                DynamicSceneElement.BllMasterAddress = LampDetails.ListLampDrivers[0].BllFirstGroupId + LampDetails.ListLampDrivers[0].BllSecondGroupId +
                                                                       LampDetails.ListLampDrivers[0].BllThirdGroupId + LampDetails.ListLampDrivers[0].BllFourthGroupId;
                                DynamicSceneElement.BllMasterName = App.CurrentConfiguration.GetGroupName(LampDetails.ListLampDrivers[0].BllFirstGroupId[0]);
                                break;
                            case 3:
                                DynamicSceneElement.BllMasterAddress = "FFFF"; 
                                DynamicSceneElement.BllMasterName = App.CurrentConfiguration.AppBllNetworkDetails.NwkName;

                                break;
                        }
                        DynamicScenesList.Add(SceneElement);
                    }
                }
                return DynamicScenesList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion
    }

}
