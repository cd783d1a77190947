using Xamarin.Forms;

namespace TouchTracking
{
    /// <summary>
    /// Touch tracking effect: the platform effect registered as "Draderex.TouchEffect"
    /// (ResolutionGroupName "Draderex", ExportEffect name "TouchEffect") reports each
    /// touch of the element through OnTouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("Draderex.TouchEffect")
        {
        }

        /// <summary>
        /// When true the element keeps receiving the touch after it leaves its bounds.
        /// </summary>
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}
