/*
 * Turns a lamp tile on the dashboard into either a shortcut to that lamp's control page or a
 * toggle that adds it to, or removes it from, the app-wide selection used for Alexa devices. Both
 * tap handlers read the tile's LampDetails binding context into Detail, then check Bluetooth
 * scanning, selection mode, user and network permissions, and the lamp's drivers. AnimateItem
 * gives a short opacity pulse, and OpacityItem does the toggling. OpacityItem keeps
 * App.lstItemsSelected and the tile's translucent white background in step, and raises an add or
 * remove event each time. Refresh empties the shared list.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlexaDevicesSelectionItemTemplate : DashboardItemTemplateBase
    {

        /// <summary>
        /// Static, so every tile shares it. It is set just before EventTouchItem is raised and
        /// cleared when OnTileTappeded finishes. Each new tile's constructor also clears it.
        /// </summary>
        private static bool waitLampsControl;

        /// <summary>
        /// Set from the sender's BindingContext by both tap handlers before OpacityItem runs,
        /// because OpacityItem reads it and does not take it as a parameter.
        /// </summary>
        LampDetails Detail;

        LampDetails TemporaryDetail;


        App.EndOperationEventArgs Event;



        public AlexaDevicesSelectionItemTemplate()
        {

            InitializeComponent();

            waitLampsControl = false;

        }


        /// <summary>
        /// Dims the element to 0.5 and then restores its earlier opacity, each half taking duration
        /// / 2 ms. For 400 that is 200 ms per fade, and uint division drops the remainder for odd
        /// values.
        /// </summary>
        async System.Threading.Tasks.Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;
            
            // Fade out
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);

            // Fade in
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);

        }
        
        async System.Threading.Tasks.Task OpacityItem(View uiElement)
        {

            App.EndOperationEventArgs Event = null;


            Color Return = uiElement.BackgroundColor;

            // The tile counts as selected only when its background is exactly #AAFFFFFF and
            // IsAlexaManagement is true. If the tile is white but IsAlexaManagement is not true,
            // the add branch runs and appends Detail again.
            if ((Detail.IsAlexaManagement == true) && (this.BackgroundColor == Color.FromHex("#AAFFFFFF")))
            {
                App.lstItemsSelected.Remove(Detail);

                // The remove event carries the LampDetails itself, while the add event below
                // carries the new list count, so the first add sends 1.
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventRemoveDeviceForAlexa);

                Event.Data = Detail;

                App.RaiseEvent(this, Event);

                // The background is swapped while the tile is dimmed to 0.25, between two 125 ms
                // fades.
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                // Alpha 0 makes the tile transparent, so it no longer matches #AAFFFFFF and the
                // next toggle adds it again.
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                this.ShowBackgroundColor = true;

                await uiElement.FadeTo(1, 125, Easing.CubicIn);

            }
            else
            {

                App.lstItemsSelected.Add(Detail);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventAddDeviceForAlexa);

                Event.Data = App.lstItemsSelected.Count;

                App.RaiseEvent(this, Event);

                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                this.BackgroundColor = Color.FromHex("#AAFFFFFF");
                this.ShowBackgroundColor = true;

                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }

        }



        #region Overrides


        private async void OnTileTappeded(object sender, EventArgs e)
        {

            try
            {

            Detail = (LampDetails)((AlexaDevicesSelectionItemTemplate)sender).BindingContext;

            if (App.Bluetooth.DashboardScanning == false)
            {

                    // This branch handles an unselected tile when nothing else is selected.
                    // Otherwise the else branch below runs.
                    if ((this.BackgroundColor != Color.FromHex("#AAFFFFFF")) &&
                        (App.lstItemsSelected.Count == 0))
                    {
                            // Requires a lamp id or a non-empty icon.
                            if ((Detail.IdLamp != null || (Detail.Icon != "")))
                            {

                                if (App.bChangeSelectionMode == false)
                                {

                                // The pulse is awaited before the flag check, so the control page
                                // opens only after the 400 ms animation.
                                await AnimateItem(this, 400);

                                if (waitLampsControl == false)
                                {
                                    waitLampsControl = true;

                                    //apro la pagina Controllo Lampade associata alla Lampr
                                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);

                                    Event.Data = Detail;

                                    App.RaiseEvent(this, Event);
                                }

                                }
                                else
                                {

                                await AnimateItem(this, 400);

                                // A limited user, a limited network permission or a lamp with no
                                // drivers still gets the pulse but is not toggled.
                                if (!(((App.CurrentUser.Usertype == AppUser.Typeusr.Limited) || (App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited)) || (Detail.ListLampDrivers.Count <= 0)))
                                    await OpacityItem(this);
                                }
                        }
                    }
                    else
                        {
                            if (Detail.IdLamp != null || (Detail.Icon != ""))
                            {
                                if (App.bChangeSelectionMode == false)
                                {

                                    // Outside selection mode, only lamps whose first driver name
                                    // starts with "AME" are toggled. A name shorter than three
                                    // characters makes Substring throw, and the catch ends the
                                    // handler.
                                    if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                                    {
                                        await OpacityItem(this);
                                    }

                                }
                                else
                                {
                                await AnimateItem(this, 400);

                                // This path checks permissions but not the driver count.
                                if ((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited))
                                {
                                    await OpacityItem(this);

                                    }
                                }
                            }
                        }
                }

            }
            catch (Exception error)
            {
                
            }

            // Placed after the try/catch so the shared flag is cleared even when the handler
            // throws.
            waitLampsControl = false;


        }

        private async void OnTileDoubleTappeded(object sender, EventArgs e)
        {
            try
            {
                // A double tap acts only when the user and network are unrestricted, no scan is
                // running and nothing is selected yet.
                if (((App.CurrentUser.Usertype != AppUser.Typeusr.Limited) && (App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)) 
                    && (App.Bluetooth.DashboardScanning == false) &&
                    (App.lstItemsSelected.Count == 0))
                {

                    Detail = (LampDetails)((AlexaDevicesSelectionItemTemplate)sender).BindingContext;

                    if (App.bChangeSelectionMode == false)
                    {

                        if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                        {

                            await OpacityItem(this);
                        }

                    }
                    else
                    {
                        // In selection mode, any lamp with at least one driver can be toggled,
                        // whatever its driver name.
                        if (Detail.ListLampDrivers.Count>0)
                        {

                            await OpacityItem(this);

                        }
                    }
                }

            }
            catch (Exception error)
            {

            }


        }

        

        #endregion





        #region External methods

        public void Refresh()
        {
            // Only entries that are Views get their background reset, and every entry is then
            // removed. No add or remove events are raised.
            foreach (object Item in App.lstItemsSelected)
                if (Item is View ItemView)
                    ItemView.BackgroundColor = Color.FromRgba(1, 1, 1, 0);

            App.lstItemsSelected.Clear();
        }
        #endregion
    }
}
