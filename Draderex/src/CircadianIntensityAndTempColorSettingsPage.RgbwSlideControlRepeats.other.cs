/*
 * Holds the drawing and touch state of the nested RGBWSlideControl: the ellipse figure, palette
 * bitmap, rectangles and frame paint it draws with, two last touch points, a height and scale
 * factors. Only the control rectangle and the paint get real values here; every other field starts
 * at its default.
 */
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using TouchTracking;
using Xamarin.Forms;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        private partial class RGBWSlideControl : BaseControl
        {
            // Fields repeated in CircadianIntensityAndTempColorSettingsPage.RgbwAndTwSlideControls.cs, whose constructor assigns them;
            // cut unchanged from .WwAndBaseSlideControls.cs.
            EllipseDrawingFigure ElipseRGB;
            float deviationSelector = 0;
            public bool rgbInitialized = false;
            /// <summary>
            /// Spans x 170 to 470 and y 10 to 470, so it is 300 units wide and 460 tall.
            /// </summary>
            SKRect rectRGBControl = new SKRect(170, 10, 470, 470);
            /// <summary>
            /// A one-unit outline drawn without antialiasing, so edges stay hard, with round joins
            /// and caps.
            /// </summary>
            SKPaint OvalControlRGBFramePaint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                BlendMode = SKBlendMode.SrcOver,
                IsAntialias = false,
                StrokeWidth = 1,
                StrokeMiter = 1,
                StrokeJoin = SKStrokeJoin.Round,
                StrokeCap = SKStrokeCap.Round,
            };

            SKBitmap bmpRGBPallette;

            float bmpOffsetX = 0;
            float bmpOffsetY = 0;

            SKPoint LastRGBLocationOffset;
            SKPoint LastRGBlocationNONoffset;

            public SKRect rectExternal;

            float CntrlHeight;

            float kintensity;
            float kinverse;
            public float XPosTapped;
        }
    }
}
