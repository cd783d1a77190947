/*
 * Declares the page's enums, the ICUstomControl contract and the TW slider control. The TW control
 * derives a 0–100 dimmer level from the current driver's red and green channel values. It sends
 * each touch either to the TW area or to the white area of the slider. The fields cntrlDragging
 * and cntrTapped record which area the gesture is working on. On release, the control raises
 * LocationChanged if a gesture touched it and then clears both fields.
 */
using Plugin.BLE;
using Plugin.BLE.Abstractions.EventArgs;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Net.Http;
using TouchTracking;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex
{
    public partial class LampsControl : ContentPage
    {
        private enum DeviceOrientation
        {
            Portrait,
            Landscape,
        }
        /// <summary>
        /// Values used by cntrlDragging and cntrTapped; Nothing means no area of the control is
        /// active in the current gesture.
        /// </summary>
        private enum CurrentControlManagement
        {
            Rgb,
            White,
            Tw,
            wwDirect,
            wwIndirect,
            
            Unknow,
            Nothing,
        }
        private enum Clovepart
        {
            first,
            second,
            third,
            fourth
        }

        /// <summary>
        /// Contract for a drawable control that takes touch input with the location passed by ref,
        /// raises LocationChanged and holds its state on the current LampDriverDetails.
        /// </summary>
        public interface ICUstomControl
        {
            void Draw(SKCanvas canvas);
            void ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location);
            event EventHandler LocationChanged;

            ControlDriver controltype { get; }
            bool Isreleased { get; set; }
            bool isChanged { get; set; }
            float valuedimmer { get; set; }
            int whitechannel { get; set; }
            bool IsLampOn { get; set; }
            Guid Id { get; set; }
            bool IsChangeState { get; set; }
            LampDriverDetails CurrentDriver { get; set; }

        }

        private partial class TWSlideControl : ICUstomControl
        {
            public ControlDriver controltype => ControlDriver.TW;
            public bool Isreleased { get; set; }
            public virtual bool isChanged { get; set; }
            /// <summary>
            /// The explicit implementation keeps no field of its own: it reads and writes
            /// CurrentDriver.lastvaluedimmer, so CurrentDriver must be set before it is used.
            /// </summary>
            float ICUstomControl.valuedimmer { get { return CurrentDriver.lastvaluedimmer; } set { CurrentDriver.lastvaluedimmer = value; } }
            public int whitechannel { get; set; }
            public bool IsLampOn { get; set; } = false;
            public event EventHandler LocationChanged;
            public Guid Id { get; set; }
            public bool IsChangeState { get; set; } = false;
            public LampDriverDetails CurrentDriver { get; set; }
            /// <summary>
            /// Draws the base control first and the TW layer on top of it.
            /// </summary>
            public void Draw(SKCanvas canvas)
            {
                DrawControl(canvas);
                DrawTWControl(canvas);
            }
            public virtual float GetValueDimmer()
            {
                // (R+G) *100 / 255
                decimal result = -1;
                try
                {
                    // A channel value of -1 means it is unset, and the method then returns -1
                    // without changing any state.
                    if (CurrentDriver.RedValue == -1 ||
                       CurrentDriver.BlueValue == -1 ||
                       CurrentDriver.GreenValue == -1 ||
                     CurrentDriver.WhiteValue == -1)
                        return -1;

                    result = (CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 / 255;

                    // Rounds up: R=100 and G=50 give 15000/255, and since 15000 % 255 = 210, one
                    // is added.
                    if ((((CurrentDriver.RedValue + CurrentDriver.GreenValue) * 100 % 255)) > 0)
                        result = result + 1;

                    if (result > 100)
                        result = 100;

                    // A driver that is off always reports 0. Otherwise, a level saved before
                    // switch-off is restored once and then reset to -1, so later calls go back to
                    // the computed value.
                    if (CurrentDriver.IsDriverOn == 0)
                        result = 0;
                    else
                    if (result != 0 && CurrentDriver.DimmerValueBeforeSwitchOff != -1)
                    {
                        result = CurrentDriver.DimmerValueBeforeSwitchOff;
                        CurrentDriver.DimmerValueBeforeSwitchOff = -1;
                    }

                        ((ICUstomControl)this).valuedimmer = (float)result;
                    // Red's share of red plus green as a percentage, for example 100 and 50 give
                    // 66 with integer channel values.
                    valueTw = CurrentDriver.RedValue * 100 / (CurrentDriver.RedValue + CurrentDriver.GreenValue); 
                }
                catch (Exception ex)
                {
                }
                // Any exception is swallowed, so the value of result when it was thrown is
                // returned.
                return (float)result;
            }

            private float GetIntensityfromcoordinate(SKPoint location)
            {
                try
                {
                    // Intensity is the horizontal distance from rectBorder's left edge, scaled by
                    // kintensity.
                    return (location.X - rectBorder.Left) * kintensity;
                }
                catch (Exception ex)
                {
                    return -1;
                }
            }
            public virtual void ManageEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                switch (args.Type)
                {
                    case TouchActionType.Pressed:
                        // The TW rectangle is tested first, so a touch inside both rectangles
                        // selects TW. A touch outside both rectangles is ignored.
                        if (rectTWExternal.Contains(location))
                        {
                            IsValidTW = true;
                            SetTWLocation(location, false);
                        }
                        else if (rectExternal.Contains(location))
                        {
                            IsValidW = true;
                            SetWLocation(location, false);
                        }
                        break;
                    case TouchActionType.Moved:
                        // Moves go to whichever area was dragged or tapped, with TW checked first.
                        // Moves in a gesture that began outside both areas do nothing.
                        if (cntrlDragging == CurrentControlManagement.Tw | cntrTapped == CurrentControlManagement.Tw)
                        {
                            SetTWLocation(location, true);
                        }
                        else if (cntrlDragging == CurrentControlManagement.White | cntrTapped == CurrentControlManagement.White)
                        {
                            SetWLocation(location, true);
                        }
                        break;
                    case TouchActionType.Released:
                        Isreleased = true;
                        // Listeners are told only if the gesture acted on an area. Both fields are
                        // then reset so the next press starts fresh.
                        if (cntrlDragging != CurrentControlManagement.Nothing | cntrTapped != CurrentControlManagement.Nothing)
                        {
                            OnLocationChanged(this, null);
                        }
                        cntrlDragging = CurrentControlManagement.Nothing;
                        cntrTapped = CurrentControlManagement.Nothing;
                        break;


                }

            }
            /// <summary>
            /// Forwards to the virtual ManageEvents so that subclasses can override touch handling.
            /// </summary>
            void ICUstomControl.ManageTouchEvents(TouchActionEventArgs args, ref SKPoint location)
            {
                ManageEvents(args, ref location);
            }
        }
    }
}
