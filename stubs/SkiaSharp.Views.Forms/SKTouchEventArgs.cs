// Stand-in for SkiaSharp.Views.Forms: a touch on an SKCanvasView.
using System;

namespace SkiaSharp.Views.Forms
{
    public class SKTouchEventArgs : EventArgs
    {
        public SKTouchEventArgs(SKTouchAction type, SKPoint location)
        {
            ActionType = type;
            Location = location;
        }

        public SKTouchAction ActionType { get; }

        /// <summary>In canvas pixels.</summary>
        public SKPoint Location { get; }

        public bool Handled { get; set; }
    }
}
