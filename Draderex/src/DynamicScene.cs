/*
 * Holds a dynamic scene's settings, parsed from a '#'-separated record or copied from another
 * scene, and derives from the destination code whether the scene can play and what label shows
 * where it goes.
 */
using System;

namespace Draderex
{
    /// <summary>
    /// Class used to hold informations about Dynamic scene
    /// </summary>
    public class DynamicScene
    {
        /// <summary>
        /// Fields in order are name, start, end, loop, time, fade time and destination, then
        /// optionally master address and name; for example "Hall#1#5#0#10#2#1" gives start 1, end
        /// 5, loop 0, time 10, fade 2, destination 1 and empty master fields.
        /// </summary>
        public DynamicScene(int IdScene=0,string strScene="")
        {
            // Needs exactly seven fields, or at least nine once an eighth exists; fewer, including
            // the default empty string that splits to one field, make indexing throw
            // IndexOutOfRangeException.
            string[] str_split = strScene.Split('#');

            BllIdScene= IdScene;
            BllNameScene = str_split[0];
            // Convert.ToInt16 throws FormatException on non-numeric text and OverflowException
            // outside -32768 to 32767, so each numeric field must fit Int16 before widening to
            // int.
            BllIdSceneStart = Convert.ToInt16(str_split[1]);
            BllIdSceneEnd = Convert.ToInt16(str_split[2]);
            BllSceneLoop = Convert.ToInt16(str_split[3]);
            BllSceneTime = Convert.ToInt16(str_split[4]);
            BllSceneFadeTime = Convert.ToInt16(str_split[5]);
            BllSceneDestionation = Convert.ToInt16(str_split[6]);
            if (str_split.Length > 7)
            {
                BllMasterAddress = str_split[7];
                BllMasterName = str_split[8];
            }
            else
            {
                BllMasterAddress = "";
                BllMasterName = "";
            }
        }

        /// <summary>
        /// Copies each property one by one; a null Scene throws NullReferenceException on the first
        /// read.
        /// </summary>
        public DynamicScene(DynamicScene Scene)
        {
            BllIdScene = Scene.BllIdScene;
            BllNameScene = Scene.BllNameScene;
            BllIdSceneStart = Scene.BllIdSceneStart;
            BllIdSceneEnd = Scene.BllIdSceneEnd;
            BllSceneLoop = Scene.BllSceneLoop ;
            BllSceneTime = Scene.BllSceneTime;
            BllSceneFadeTime = Scene.BllSceneFadeTime;
            BllSceneDestionation = Scene.BllSceneDestionation;
            BllMasterAddress = Scene.BllMasterAddress;
            BllMasterName = Scene.BllMasterName;
        }

        /// <summary>
        /// Values of BllSceneDestionation: 1 = a lamp (the master), 2 = a group, 3 = the whole
        /// network, 0 = none (see DestinationString).
        /// </summary>
        public enum EnumSceneDestionation
        {
            None = 0,
            Lamp = 1,
            Group = 2,
            Network = 3
        }

        public int BllIdScene { get; set; }
        public string BllNameScene { get; set; }
        public int BllIdSceneStart { get; set; }
        public int BllIdSceneEnd { get; set; }
        public int BllSceneLoop { get; set; }
        public int BllSceneTime { get; set; }
        public int BllSceneFadeTime { get; set; }
        public int BllSceneDestionation { get; set; }
        public string BllMasterAddress { get; set; }
        public string BllMasterName { get; set; }

        /// <summary>
        /// True whenever the destination differs from App.SceneDestination.None; assignments are
        /// discarded.
        /// </summary>
        public bool IsPlayableScene
        {
            set { ; }
            get
            {
                if (this.BllSceneDestionation != (int)App.SceneDestination.None)
                    return true;
                else
                    return false;
            }
        }
        public string DestinationString
        {
            set { ; }
            get
            {
                // Code 1 shows the master name, 2 prefixes it with the group text and ": ", 3
                // shows the network text, and any other code, 0 included, gives an empty string;
                // setting is ignored.
                switch (this.BllSceneDestionation)
                {
                    case 1: return BllMasterName;
                    case 2: return AppResources.txtGroup + ": " + BllMasterName;
                    case 3: return AppResources.txtDynamicSceneNwk;
                    default: return "";
                }
            }
        }
    }
}
