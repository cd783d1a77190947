/*
 * Handles taps on a dashboard tile bound to a LampSceneDetails. When the tile is unselected and no
 * tile is selected, a tap outside selection mode pulses the tile and raises a touch event carrying
 * the scene details. Otherwise a tap may toggle the tile in the shared App.lstItemsSelected list,
 * subject to user and network permission checks. A translucent white background marks a selected
 * tile, and each toggle raises a selected-item event with the new list count. A static flag shared
 * by all tiles lets only one touch pulse run at a time.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DynamicSceneDashboardItemTemplate : DashboardItemTemplateBase
    {
        LampSceneDetails detail;
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Static, so every tile instance shares it; each constructor resets it to false.
        /// </summary>
        static bool waitLampsControl;

        public DynamicSceneDashboardItemTemplate()
        {
            InitializeComponent();

            waitLampsControl = false;
        }
        /// <summary>
        /// Each half of the pulse takes duration / 2, so 400 gives two 200 ms fades; an odd
        /// duration loses 1 ms to integer division.
        /// </summary>
        private async System.Threading.Tasks.Task AnimateItem(View uiElement, uint duration)
        {
            var originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }

        private async System.Threading.Tasks.Task OpacityItem(View uiElement)
        {
            App.EndOperationEventArgs Event = null;

            // The translucent white background is the selection marker, so a match means this tap
            // deselects. It reads uiElement but sets this, which agree because callers pass this.
            if (uiElement.BackgroundColor == Color.FromHex("#AAFFFFFF"))
            {
                App.lstItemsSelected.Remove(uiElement);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                // The count is taken after removal, so deselecting one of two selected tiles
                // reports 1.
                Event.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, Event);
                await uiElement.FadeTo(.25, 125, Easing.CubicIn);
                // Alpha 0 makes the background fully transparent, the unselected look.
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }
            else
            {
                App.lstItemsSelected.Add(uiElement);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, Event);
                await uiElement.FadeTo(.25, 125, Easing.CubicIn);
                this.BackgroundColor = Color.FromHex("#AAFFFFFF");
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }
        }
        /// <summary>
        /// Only tiles in the list get their background reset; on an empty list nothing changes.
        /// </summary>
        public void Refresh()
        {
            foreach (var item in App.lstItemsSelected)
            {
                ((View)item).BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }
            App.lstItemsSelected.Clear();
        }
        private async void OnTileTappeded(object sender, EventArgs e)
        {
            bool setWait = false;
            try
            {
                // If the sender is not this tile type or its context is not LampSceneDetails, the
                // cast throws and the catch ends the tap silently.
                detail = (LampSceneDetails)((DynamicSceneDashboardItemTemplate)sender).BindingContext;
                if (!App.Bluetooth.DashboardScanning)
                {
                    // Once any tile is selected, taps no longer raise touch events and go to
                    // selection toggling instead.
                    if (this.BackgroundColor != Color.FromHex("#AAFFFFFF") && App.lstItemsSelected.Count == 0)
                    {
                        if (!App.bChangeSelectionMode)
                        {
                            if (!waitLampsControl)
                            {
                                waitLampsControl = true;
                                // Records that this tap took the guard, so only this tap releases
                                // it below.
                                setWait = true;
                                // The touch event is raised only after the pulse completes.
                                await AnimateItem(this, 400);
                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                                Event.Data = detail;
                                App.RaiseEvent(this, Event);
                            }
                        }
                        else
                            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                            await OpacityItem(this);
                    }
                    else
                    {
                        // Outside selection mode any user may toggle; inside it, a limited user or
                        // a limited network permission blocks toggling.
                        if (!App.bChangeSelectionMode)
                            await OpacityItem(this);
                        else
                            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                            await OpacityItem(this);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Runs after any exception too, since the catch swallows it, so the guard set by
            // this tap is always released.
            if (setWait)
                waitLampsControl = false;
            return;
        }

        private void OnTileDoubleTappeded(object sender, EventArgs e)
        {
        }
    }
}
