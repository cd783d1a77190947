using System;
using SkiaSharp;

namespace Draderex
{
    /// <summary>
    /// An ellipse given by its bounding rectangle, used by the lamp controls to hit-test touches
    /// on the colour palette.
    /// </summary>
    public class EllipseDrawingFigure
    {
        public EllipseDrawingFigure()
        {
        }

        public SKRect Rectangle { set; get; }

        public bool IsInEllipse(SKPoint pt)
        {
            SKRect rect = Rectangle;

            return (Math.Pow(pt.X - rect.MidX, 2) / Math.Pow(rect.Width / 2, 2) +
                    Math.Pow(pt.Y - rect.MidY, 2) / Math.Pow(rect.Height / 2, 2)) < 1;
        }

        /// <summary>
        /// As IsInEllipse(pt); radius is the distance of pt from the centre of Rectangle, in pixels.
        /// </summary>
        public bool IsInEllipse(SKPoint pt, out double radius)
        {
            SKRect rect = Rectangle;
            radius = Math.Sqrt(Math.Pow(pt.X - rect.MidX, 2) + Math.Pow(pt.Y - rect.MidY, 2));

            return IsInEllipse(pt);
        }
    }
}
