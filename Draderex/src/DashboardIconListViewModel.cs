/*
 * Builds the dashboard icon grid from App.BrandIcons.ListIcons. Each catalogue icon becomes a
 * LampDetails cell with a localized title, the icon's images and fixed background settings.
 * LoadData runs at construction, and IconList is null when App.CurrentConfiguration is null or
 * building fails.
 */
using System;
using System.Collections.Generic;

namespace Draderex
{
    public class DashboardIconListViewModel
    {
        public List<LampDetails> IconList { get; set; } // it is the list incapsulated with LampDetails for the Dashboard GUI 

        public DashboardIconListViewModel()
        {
            LoadData();
        }

        /// <summary>
        /// Load data in ListView of Icons
        /// </summary>
        private void LoadData()
        {
            try
            {
                // Only the configuration is checked for null here, not App.BrandIcons.
                if (App.CurrentConfiguration != null)
                {
                    IconList = CreateItemsDasboard(App.BrandIcons.ListIcons); 
                }
                else
                {
                    IconList = null;
                }
            }
            catch (Exception ex)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Creates the icon list for the Dashboard GUI.
        /// </summary>
        /// <returns>The items dasboard.</returns>
        private List<LampDetails> CreateItemsDasboard(List<CatalogIcons.IconInfo> ListCatalogIcons)
        {
            try
            {
                List<LampDetails> listIcon = new List<LampDetails>();

                foreach (CatalogIcons.IconInfo icon in ListCatalogIcons)
                {
                    LampDetails iconToAdd = new LampDetails();
                    // The Italian name is used only when txtLocalizeLink is exactly "it"; any
                    // other value uses Name.
                    if (AppResources.txtLocalizeLink == "it")
                        iconToAdd.Title = icon.Nome_it;
                    else
                        iconToAdd.Title = icon.Name;

                    iconToAdd.Body = "";
                    iconToAdd.Avatar = "";
                    iconToAdd.BackgroundColor = "#CCFFFFFF";
                    iconToAdd.ShowBackgroundColor = true;
                    iconToAdd.IsNotification = false;
                    iconToAdd.BackgroundImage = icon.DashboardIcon;
                    iconToAdd.Icon = icon.Icon;
                    iconToAdd.Badge = 0;
                    // Leaves out IconIds 16 through 20: 15 and 21 are listed, 16 and 20 are not.
                    if (icon.IconId < 16 || icon.IconId > 20)
                        listIcon.Add(iconToAdd);
                }


                // If list is empty we add something with no features 
                while (listIcon.Count < 9)
                {
                    // Pads to at least nine cells; if every icon is excluded, nine placeholders
                    // are shown.
                    var emptyCell = new LampDetails(true);
                    listIcon.Add(emptyCell);
                }
                return listIcon;
            }
            catch (Exception ex)
            {
                // Any exception, e.g. a null ListIcons, returns null rather than a partial list.
                return null;
            }
        }
    }
}
