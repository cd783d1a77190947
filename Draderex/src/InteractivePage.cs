using SkiaSharp;
using SkiaSharp.Views.Forms;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// Page with a canvas whose anchor points (touchPoints) are dragged through a TouchEffect:
    /// the XAML wires the effect's TouchAction to OnTouchEffectAction.
    /// </summary>
    public class InteractivePage : ContentPage
    {
        protected SKCanvasView baseCanvasView;

        protected TouchPoint[] touchPoints;

        protected void OnTouchEffectAction(object sender, TouchActionEventArgs args)
        {
            if (baseCanvasView == null || touchPoints == null || baseCanvasView.Width <= 0)
            {
                return;
            }

            bool touchPointMoved = false;
            float scale = baseCanvasView.CanvasSize.Width / (float)baseCanvasView.Width;
            SKPoint point = new SKPoint(scale * (float)args.Location.X, scale * (float)args.Location.Y);

            foreach (TouchPoint touchPoint in touchPoints)
            {
                touchPointMoved |= touchPoint.ProcessTouchEvent(args.Id, args.Type, point);
            }

            if (touchPointMoved)
            {
                baseCanvasView.InvalidateSurface();
            }
        }
    }
}
