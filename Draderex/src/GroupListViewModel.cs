/*
 * Builds the list of lamp groups to display from the current configuration's network details. It
 * checks fifteen fixed name slots, GroupName_1 to GroupName_9 and then GroupName_A to GroupName_F,
 * and turns each slot that holds a name into a Group with the slot character as its Id. The
 * constructor runs this once, so GroupsList shows the configuration as it was at construction
 * unless the method is called again and its result assigned. Any exception makes the method return
 * null, so GroupsList can end up either null or an empty list.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
    /// <summary>
    /// The view model keeps only the group list. All values are read from App.CurrentConfiguration
    /// through its AppBllNetworkDetails, so that configuration has to be loaded before this class
    /// is constructed.
    /// </summary>
    public class GroupListViewModel
    {
        //Contiene i gruppi di lampade salvati
        public List<Group> GroupsList { get; set; }


        //! <summary>
        //! Constructor
        //! </summary>
        public GroupListViewModel()
        {

            //Initializing the model
            GroupsList = GetGroupsFromFileConfig();

        }

        //! <summary>
        //! Procesa el archivo de configuracion local, extay los grupos que tiene cada lampara , y verifica si estan vacios, cuando solo 
        //! toma los grupos que existen en las lamparas
        //! <returns>Retirna la lista de grupos que estan en uso en las lampara.</returns> 
        //! </summary>
        public List<Group> GetGroupsFromFileConfig()
        {
            // The whole scan sits inside one try. A failure at any slot throws away the groups
            // already collected and produces null, never a partial list.
            try
            {
                // Groups are added in slot order, so the result always runs 1 to 9 and then A to
                // F, whatever slots are skipped. For example, names only in slots 2 and B give two
                // entries, with Ids '2' and then 'B'.
                List<Group> ListGroups = new List<Group>();

                Group TempGroup = new Group();

                // A slot counts only when its name is neither empty nor null. A name made only of
                // spaces passes both tests and still produces a group.
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1!= "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1!= null)
                {
                    // Each slot gets its own new Group. If one instance were reused, every list
                    // entry would be the same object and would show the values of the last slot
                    // that matched.
                    TempGroup = new Group();
                    // The Id is the character that ends the GroupName_ property read just above.
                    // This keeps the Id and the slot it came from tied together.
                    TempGroup.Id = '1';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_1;
                    // Every group gets the same fixed hex background color and the same icon file.
                    // Only Id and Name differ from one slot to the next.
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                // Slots 2 through F repeat the slot 1 pattern exactly. Adding or changing a Group
                // field means editing all fifteen blocks the same way.
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_2 != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_2 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '2';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_2;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_3 != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_3 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '3';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_3;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_4 != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_4 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '4';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_4;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_5 != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_5 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '5';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_5;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_6 != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_6 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '6';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_6;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_7 != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_7 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '7';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_7;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_8 != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_8 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '8';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_8;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_9 != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_9 != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = '9';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_9;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                // Slot A comes right after slot 9. The letters carry the numbering past nine, so
                // the Ids run '1' to '9' and then 'A' to 'F'.
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_A != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_A != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'A';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_A;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_B != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_B != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'B';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_B;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_C != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_C != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'C';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_C;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_D != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_D != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'D';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_D;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_E != "" && App.CurrentConfiguration.AppBllNetworkDetails.GroupName_E != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'E';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_E;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }
                if(App.CurrentConfiguration.AppBllNetworkDetails.GroupName_F != ""&& App.CurrentConfiguration.AppBllNetworkDetails.GroupName_F != null)
                {
                    TempGroup = new Group();
                    TempGroup.Id = 'F';
                    TempGroup.Name = App.CurrentConfiguration.AppBllNetworkDetails.GroupName_F;
                    TempGroup.BackgroundColor = Xamarin.Forms.Color.FromHex("#2AB200");
                    TempGroup.Icon = "group.png";
                    ListGroups.Add(TempGroup);

                }


                // When the configuration loads but every slot is empty, the method returns an
                // empty list rather than null. Callers therefore have to handle both an empty list
                // and null.
                return ListGroups;
            }
            catch (Exception)
            {
                // Null signals that reading the configuration failed. For example, if
                // App.CurrentConfiguration or its AppBllNetworkDetails is null, the very first
                // slot test throws and execution lands here.
                return null;
            }

        }

    }
}
