namespace Draderex
{
    /// <summary>
    /// A message waiting to be shown to the user (HeatmapConfigurationPage queues them).
    /// </summary>
    public class PopUpMessageOnUI
    {
    }
}
