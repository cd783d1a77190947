using System;

namespace Draderex
{
    /// <summary>
    /// A static scene of a driver: a name and the four channel values (0-1000).
    /// </summary>
    public class StaticScene
    {
        /// <summary>
        /// Parses a '#'-separated record: name, white, red, green, blue, e.g. "Reading#200#0#0#0".
        /// Fields after the fifth are ignored. Fewer fields, or a non-numeric value, throws.
        /// </summary>
        public StaticScene(int IdScene, string strScene)
        {
            string[] str_split = strScene.Split('#');

            BllIdScene = IdScene;
            BllNameScene = str_split[0];
            BllWhiteSceneValue = Convert.ToInt32(str_split[1]);
            BllRedSceneValue = Convert.ToInt32(str_split[2]);
            BllGreenSceneValue = Convert.ToInt32(str_split[3]);
            BllBlueSceneValue = Convert.ToInt32(str_split[4]);
        }

        public int BllIdScene { get; set; }
        public string BllNameScene { get; set; }
        public int BllWhiteSceneValue { get; set; }
        public int BllRedSceneValue { get; set; }
        public int BllGreenSceneValue { get; set; }
        public int BllBlueSceneValue { get; set; }
    }
}
