// Stand-in for SkiaSharp.Views.Forms: a canvas view that paints into a real SKSurface and keeps the last frame.
using System;
using System.IO;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKCanvasView : View
    {
        readonly object _paintGate = new object();
        bool _painting;
        SKImage _lastSnapshot;

        /// <summary>Pixels per device-independent unit, the same for every canvas (the device sets it).</summary>
        public static double Density { get; set; } = 1;

        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        public event EventHandler<SKTouchEventArgs> Touch;

        public bool EnableTouchEvents { get; set; }

        /// <summary>Size in pixels of the last painted surface.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>The last painted frame, or null before the first paint.</summary>
        public SKImage LastSnapshot
        {
            get { lock (_paintGate) return _lastSnapshot; }
        }

        /// <summary>
        /// Paints now: a surface of the view's size (its laid-out size, else its size request) times
        /// Density goes to PaintSurface, and the result is kept as LastSnapshot. A view with no size
        /// is not painted. A repaint asked for from inside PaintSurface is ignored.
        /// </summary>
        public void InvalidateSurface()
        {
            double width = Width > 0 ? Width : WidthRequest;
            double height = Height > 0 ? Height : HeightRequest;
            int pixelWidth = (int)Math.Round(width * Density);
            int pixelHeight = (int)Math.Round(height * Density);
            if (pixelWidth <= 0 || pixelHeight <= 0)
                return;

            lock (_paintGate)
            {
                if (_painting)
                    return;
                _painting = true;
                try
                {
                    var info = new SKImageInfo(pixelWidth, pixelHeight, SKImageInfo.PlatformColorType, SKAlphaType.Premul);
                    using (var surface = SKSurface.Create(info))
                    {
                        CanvasSize = new SKSize(pixelWidth, pixelHeight);
                        PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                        surface.Canvas.Flush();
                        var snapshot = surface.Snapshot();
                        _lastSnapshot?.Dispose();
                        _lastSnapshot = snapshot;
                    }
                }
                finally
                {
                    _painting = false;
                }
            }
        }

        /// <summary>Writes the last painted frame as PNG; false when nothing has been painted yet.</summary>
        public bool SavePng(string path)
        {
            lock (_paintGate)
            {
                if (_lastSnapshot == null)
                    return false;
                using (var data = _lastSnapshot.Encode(SKEncodedImageFormat.Png, 100))
                using (var file = File.Create(path))
                    data.SaveTo(file);
                return true;
            }
        }

        /// <summary>A finger on the canvas at a point in canvas pixels; reaches Touch only when EnableTouchEvents is set.</summary>
        public bool SendTouch(SKTouchAction action, SKPoint location)
        {
            if (!EnableTouchEvents)
                return false;
            var args = new SKTouchEventArgs(action, location);
            Touch?.Invoke(this, args);
            return args.Handled;
        }
    }
}
