/*
 * A Xamarin.Forms dashboard tile for a lamp that, on tap or double tap, flashes and raises
 * app-wide events so the lamp can be added to or removed from Alexa control. Each handler first
 * copies the tile's BindingContext into Detail, checks Bluetooth scanning, user and configuration
 * permissions and App.bChangeSelectionMode, then either raises a touch event or calls OpacityItem.
 * OpacityItem picks add or remove from Detail.IsAlexaManagement and the current background, then
 * swaps the background between translucent white and transparent. Refresh clears the tiles held in
 * App.lstItemsSelected.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaDevicesSelectionDetailsItemTemplate  : DashboardItemTemplateBase
    {
        /// <summary>
        /// Static, so one flag is shared by every tile, and each new tile resets it to false. It is
        /// true only between raising the touch event and the end of the tap handler; a tap whose
        /// flash finishes in that window clears it and raises nothing.
        /// </summary>
        static bool waitLampsControl;

        public AlexaDevicesSelectionDetailsItemTemplate()
        {
            InitializeComponent();
            waitLampsControl = false;
        }

        /// <summary>
        /// Splits the duration between fading to half opacity and fading back, so 400 gives two 200
        /// ms fades.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;

            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }


        /// <summary>
        /// Raises the event before animating: fades to 0.25 over 125 ms, changes the background,
        /// then fades back to full opacity over 125 ms.
        /// </summary>
        async Task OpacityItem(View uiElement)
        {
            App.EndOperationEventArgs Event = null;

            // The ARGB colour AAFFFFFF (translucent white) marks the tile's toggled state. Only an
            // Alexa-managed lamp whose tile is not already that colour takes the remove path;
            // every other case raises the add event.
            if (( Detail.IsAlexaManagement) && (this.BackgroundColor != Color.FromHex("#" + "AAFFFFFF" + "")))
            {
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventRemoveDeviceForAlexa);
                Event.Data = Detail;
                App.RaiseEvent(this, Event);

                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                this.BackgroundColor = Color.FromHex("#" + "AAFFFFFF" + "");
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }
            else
            {
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventAddDeviceForAlexa);
                Event.Data = Detail;
                App.RaiseEvent(this, Event);

                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                // White with zero alpha, so the tile background becomes fully transparent.
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }
        }


        async void OnTileTappeded(object sender, EventArgs e)
        {
            AlexaDevicesSelectionDetailsItemTemplate o;
            LampDetails TemporaryDetail;
            try
            {
                o = (AlexaDevicesSelectionDetailsItemTemplate)sender;

                // A sender or BindingContext of another type throws here, and the catch below ends
                // the tap quietly.
                TemporaryDetail = (LampDetails)o.BindingContext;

                Detail = TemporaryDetail;

                // All taps are ignored while the dashboard Bluetooth scan runs.
                if (!App.Bluetooth.DashboardScanning)
                {
                    // This branch handles a tile that is not highlighted while nothing is in the
                    // shared selection list.
                    if ((!(this.BackgroundColor == Color.FromHex("#" + "AAFFFFFF" + ""))) && (App.lstItemsSelected.Count == 0))
                    {
                        // A lamp needs either an IdLamp or a non-empty Icon to react at all.
                        if ((Detail.IdLamp != null) || (Detail.Icon != ""))
                        {
                            // Outside selection-change mode a tap only flashes the tile and raises
                            // EventTouchItem with the lamp.
                            if (App.bChangeSelectionMode == false)
                            {
                                await AnimateItem(this, 400);
                                if (waitLampsControl == true)
                                {
                                    waitLampsControl = false;
                                    return;
                                }
                                else
                                {
                                    waitLampsControl = true;
                                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                                    Event.Data = Detail;
                                    App.RaiseEvent(this, Event);
                                }
                            }
                            else
                            {
                                // In selection-change mode, non-limited users with at least one
                                // driver get the Alexa toggle after the flash.
                                await AnimateItem(this, 400);
                                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited))
                                {
                                    if (Detail.ListLampDrivers.Count > 0)
                                    {
                                        await OpacityItem(this);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Reached when the tile is already highlighted or other items are
                        // selected.
                        if ((Detail.IdLamp != null) || (Detail.Icon != ""))
                        {
                            if (App.bChangeSelectionMode == false)
                            {
                                if (Detail.ListLampDrivers.Count > 0)
                                {
                                    // Toggles only when the first driver's BllSName starts with
                                    // "AME"; a name shorter than three characters makes Substring
                                    // throw, which the catch absorbs.
                                    if (Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                                    {
                                        await OpacityItem(this);
                                    }
                                }
                            }
                            else
                            {
                                await AnimateItem(this, 400);
                                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited))
                                {
                                    await OpacityItem(this);
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
            }
            // Runs after normal completion or a caught exception, but not after the early return
            // above.
            waitLampsControl = false;
        }


        /// <summary>
        /// Same toggle rules as a single tap, without the flash, and only when no items are
        /// selected.
        /// </summary>
        async void OnTileDoubleTappeded(object sender, EventArgs e)
        {
            try
            {
                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited) && (!App.Bluetooth.DashboardScanning) && (App.lstItemsSelected.Count == 0))
                {
                    var o = (AlexaDevicesSelectionDetailsItemTemplate)sender;

                    Detail = (LampDetails)o.BindingContext;

                    if (App.bChangeSelectionMode == false)
                    {
                        if (Detail.ListLampDrivers.Count > 0)
                        {
                            if (Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                            {
                                await OpacityItem(this);
                            }
                        }
                    }
                    else
                    {
                        if (Detail.ListLampDrivers.Count > 0)
                        {
                            await OpacityItem(this);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The lamp from the latest tap; OpacityItem reads it for its event data.
        /// </summary>
        LampDetails Detail;

        App.EndOperationEventArgs Event;

        /// <summary>
        /// Views in the list get a transparent background; items of other types are just dropped
        /// when the list is cleared.
        /// </summary>
        public void Refresh()
        {
            foreach (object Item in App.lstItemsSelected)
                if (Item is View v)
                    v.BackgroundColor = Color.FromRgba(1, 1, 1, 0);

            App.lstItemsSelected.Clear();
        }

    }
}
