/*
 * Lets one circle on a SkiaSharp canvas be dragged by a single touch. A press inside the circle
 * claims that touch's id, and later Moved and Released events with the same id shift Center by how
 * far the finger travelled since the previous event. The caller passes every touch event to
 * ProcessTouchEvent and redraws when it returns true.
 */
using System;
using SkiaSharp;
using TouchTracking;

namespace Draderex
{
    /// <summary>
    /// A draggable anchor point on a canvas: a circle that follows the touch that pressed it.
    /// </summary>
    public class TouchPoint
    {
        bool isBeingDragged;
        /// <summary>
        /// Id of the touch that owns the drag. Events from any other touch are ignored, so a second
        /// finger cannot take over the point.
        /// </summary>
        long touchId;
        SKPoint previousPoint;

        public TouchPoint()
        {
        }

        public TouchPoint(float x, float y)
        {
            Center = new SKPoint(x, y);
        }

        public SKPoint Center { set; get; }

        public float Radius { set; get; } = 75;

        /// <summary>
        /// Moves the point with the touch that pressed inside it; returns true when it moved.
        /// </summary>
        public bool ProcessTouchEvent(long id, TouchActionType type, SKPoint location)
        {
            bool centerMoved = false;

            switch (type)
            {
                case TouchActionType.Pressed:
                    // The !isBeingDragged check keeps a second press from restarting a drag that
                    // is already underway.
                    if (!isBeingDragged && PointInCircle(location))
                    {
                        isBeingDragged = true;
                        touchId = id;
                        previousPoint = location;
                    }
                    break;

                case TouchActionType.Moved:
                    if (isBeingDragged && touchId == id)
                    {
                        // Moves by the delta rather than to the finger, so the finger keeps its
                        // offset from the center. For example, Center (100,100), press at
                        // (110,100), move to (130,100) gives Center (120,100).
                        Center += location - previousPoint;
                        previousPoint = location;
                        centerMoved = true;
                    }
                    break;

                case TouchActionType.Released:
                    if (isBeingDragged && touchId == id)
                    {
                        Center += location - previousPoint;
                        isBeingDragged = false;
                        centerMoved = true;
                    }
                    break;

                case TouchActionType.Cancelled:
                    // Ends the drag whatever the touch id, leaving Center where it is and
                    // returning false.
                    isBeingDragged = false;
                    break;
            }

            return centerMoved;
        }

        public bool PointInCircle(SKPoint pt)
        {
            SKPoint v = pt - Center;
            // Strict less-than: a point exactly on the rim, at distance 75 with the default
            // Radius, does not start a drag.
            return Math.Sqrt(v.X * v.X + v.Y * v.Y) < Radius;
        }
    }
}
