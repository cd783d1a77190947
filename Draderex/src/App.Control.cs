namespace Draderex
{
    public partial class App
    {
        /// <summary>
        /// Pauses (ms) between consecutive commands sent to the lamps.
        /// </summary>
        public const int WaitTime100 = 100;
        public const int WaitTime200 = 200;
        public const int WaitTime500 = 500;

        /// <summary>
        /// Where a dynamic scene plays: the values are the scene record's destination field
        /// (DynamicScene.BllSceneDestionation) and what register 170 receives; 0 = no destination
        /// (the scene is deleted / not playable).
        /// </summary>
        public enum SceneDestination
        {
            None = 0,
            Lamp = 1,
            Group = 2,
            Network = 3
        }
    }
}
