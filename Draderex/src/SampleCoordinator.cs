using System;

namespace Draderex
{
    /// <summary>
    /// Tells the root page which menu entry was chosen and when the menu must be shown again.
    /// </summary>
    public static class SampleCoordinator
    {
        public static event EventHandler<SampleEventArgs> SampleSelected;
        public static event EventHandler PresentMainMenuOnAppearance;

        public static void RaiseSampleSelected(Sample sample)
        {
            SampleSelected?.Invoke(null, new SampleEventArgs(sample));
        }

        public static void RaisePresentMainMenuOnAppearance()
        {
            PresentMainMenuOnAppearance?.Invoke(null, EventArgs.Empty);
        }
    }
}
