using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using UXDivers.Artina.Shared;

namespace Draderex
{
    public partial class CircadianIntensityAndTempColorSettingsPage : ContentPage
    {
        // A second ICUstomControl (drawing / PointF contract) that no control class implements; the controls
        // implement the one in CircadianIntensityAndTempColorSettingsPage.ControlTypes.cs. Cut unchanged from
        // CircadianIntensityAndTempColorSettingsPage.xaml.cs.

        /// <summary>
        /// Contract for items drawn on the SkiaSharp canvas and driven by touch: two drawing
        /// overloads, an update from a point, and a hit test. Implementations are kept in
        /// lstCustomControls and lstControlsPendingData.
        /// </summary>
        interface ICUstomControl
        {    
            void DrawContent(SKCanvas canvasView);

            void DrawContent(SKCanvas canvasView, int SliderLludTimer);

            void UpdateValue(PointF PT);

            bool IsInRect(PointF Point);
        }
    }
}
