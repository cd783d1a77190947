/*
 * Turns a dynamic scene's range of stored scene ids into a numbered list of phases, one entry per
 * id from BllIdSceneStart to BllIdSceneEnd inclusive.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
    public class DynamicSceneSettingsViewModel
    {
        #region CreateBeaconsLostList

        public List<SampleDynamicScene> DynamicScenesItemsList { get; set; }

        public DynamicSceneSettingsViewModel(DynamicScene DynamicSceneSelected)
        {
            DynamicScenesItemsList = GetDynamicSceneItemsList(DynamicSceneSelected);
        }

        public List<SampleDynamicScene> GetDynamicSceneItemsList(DynamicScene DynamicSceneSelected)
        {
            try
            {
                List<SampleDynamicScene> DynamicScenesItemsList = new List<SampleDynamicScene>();

                SampleDynamicScene DynamicSceneElement;
                // A start or end value that Convert.ToInt16 cannot convert makes the method return
                // null.
                int CounterFile = Convert.ToInt16(DynamicSceneSelected.BllIdSceneStart);
                int i = 1;
                // A start of 0 produces no phases, and so does a start above the end. For example,
                // start 11 and end 13 give phases 1, 2 and 3, and only phase 3 gets DeleteEnabled
                // set.
                while (CounterFile <= Convert.ToInt16(DynamicSceneSelected.BllIdSceneEnd) && CounterFile != 0)
                {
                    DynamicSceneElement = new SampleDynamicScene();
                    DynamicSceneElement.Id = i.ToString();
                    DynamicSceneElement.BackgroundColor = Color.FromHex("#2AB200");
                    DynamicSceneElement.Name = AppResources.txtPhase + " " + i.ToString();

                    if (CounterFile == Convert.ToInt16(DynamicSceneSelected.BllIdSceneEnd))
                    {
                        DynamicSceneElement.DeleteEnabled = true;
                    }
                    else
                    {
                        DynamicSceneElement.DeleteEnabled = false;
                    }
                    DynamicScenesItemsList.Add(DynamicSceneElement);
                    CounterFile++;
                    i++;
                }

                return DynamicScenesItemsList;
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        #endregion
    }

}
