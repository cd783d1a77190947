using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Plugin.BLE.Abstractions.Contracts;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DashboardVariantItemTemplate : DashboardItemTemplateBase
    {
        #region PUBLIC METHODS

        /// <summary>
        /// Blocks a new touch event while one is being handled
        /// </summary>
        private static Boolean waitLampsControl = false;

        /// <summary>
        /// Detail lamp
        /// </summary>
        LampDetails Detail;

        /// <summary>
        /// Temporary detail lamp
        /// </summary>
        LampDetails TemporaryDetail;

        /// <summary>
        /// Event to raise
        /// </summary>
        App.EndOperationEventArgs Event;

        /// <summary>
        /// Constructor
        /// </summary>
        public DashboardVariantItemTemplate()
        {
            InitializeComponent();
            // The flag is static, so every tile shares it; building any tile clears it, and a new
            // dashboard starts out accepting taps.
            waitLampsControl = false;
        }

        /// <summary>
        /// Animate
        /// </summary>
        /// <param name="uiElement">Action</param>
        /// <param name="duration">Duration</param>
        /// <returns>return</returns>
        private async Task AnimateItem(View uiElement, uint duration)
        {
            // Animation failures are swallowed so that the tap is still handled after the fade.
            try
            {
                // Keep original opacity
                double originalOpacity = uiElement.Opacity;

                // Animate
                await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
                // Restores the opacity read before the fade rather than 1.0, so a dimmed tile
                // keeps its level. Each half takes duration / 2, so 400 gives two 200 ms fades.
                await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
            }
            catch (Exception)
            {
                // NOP
            }
        }
        /// <summary>
        /// Fade the tile when touched
        /// </summary>
        /// <param name="uiElement">Ui Element</param>
        /// <returns>Task to wait</returns>
        private async Task OpacityItem(View uiElement)
        {
            // Aggiunta o rimozione dalla lista
            App.EndOperationEventArgs e = null;

            // A tile counts as selected exactly when its background is the translucent white
            // #AAFFFFFF, so this colour and membership in App.lstItemsSelected must always change
            // together.
            if (uiElement.BackgroundColor == Color.FromHex("#AAFFFFFF"))
            {
                // Rimuovo
                App.lstItemsSelected.Remove(uiElement);

                // Evento
                e = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                // The count is read after the removal, so listeners get the new total: three
                // selected tiles, one removed, the event carries 2.
                e.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, e);

                // Animate
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                // Change color from white to transparent
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                // Sets the flag that the background BoxView's visibility is bound to, so the
                // colour layer stays shown.
                this.ShowBackgroundColor = true;

                // Animate
                await uiElement.FadeTo(1.0, 125, Easing.CubicIn);
            }
            else
            {
                // Aggiungo
                App.lstItemsSelected.Add(uiElement);

                // Evento
                e = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                // The count is read after the addition, so selecting the first tile raises the
                // event with 1.
                e.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, e);

                // Animate
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);

                // Change color from transparent to white
                this.BackgroundColor = Color.FromHex("#AAFFFFFF");
                // This colour is what the next call compares against to decide that the tile is
                // selected.
                this.ShowBackgroundColor = true;

                // Animate
                await uiElement.FadeTo(1.0, 125, Easing.CubicIn);
            }
        }

        #endregion
        #region TILE EVENTS

        /// <summary>
        /// Singolo click
        /// </summary>
        /// <param name="sender">Parent</param>
        /// <param name="e">Event</param>
        private async void OnTileTappeded(object sender, EventArgs e)
        {
            // The finally block clears waitLampsControl on every exit of the tap that set it,
            // including any swallowed exception.
            bool ownsLampsControl = false;
            try
            {
                // Detail
                DashboardVariantItemTemplate tile = (DashboardVariantItemTemplate)sender;

                // Info lampada associata
                Detail = (LampDetails)tile.BindingContext;

                // Se non c'è upgrade di dashboard
                if (App.Bluetooth.DashboardScanning)
                {
                    // Esco senza far niente
                    return;
                }

                // Se non sono cambiato di stato (in questo caso gestisco in maniera diversa)
                if (this.BackgroundColor != Color.FromHex("#AAFFFFFF") && App.lstItemsSelected.Count == 0)
                {
                    // Se ho un controllo lampada
                    if (Detail.IdLamp != null || Detail.Icon != "")
                    {
                        // Se la modalità non è quella di editing
                        if (App.bChangeSelectionMode == false)
                        {
                            // Se si può fare un evento di touch
                            if (waitLampsControl == false)
                            {
                                // Blocco looop
                                waitLampsControl = true;
                                ownsLampsControl = true;

                                // Anima
                                await AnimateItem(this, 400);

                                // Chiamo evento
                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                                // The event carries the bound LampDetails, so handlers act on the
                                // lamp of the tapped tile.
                                Event.Data = Detail;
                                App.RaiseEvent(this, Event);
                            }
                        }
                        else
                        {
                            // Se non sono in limited e se ci sono drivers controllabili
                            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && Detail.ListLampDrivers.Count > 0)
                            {
                                // Animo
                                await OpacityItem(this);
                            }
                        }
                    }
                }
                else
                {
                    // Reached when this tile is already selected or another tile is. Outside
                    // editing, only lamps whose first driver's BllSName starts with "AME" can be
                    // toggled. A name shorter than three characters makes Substring throw, the
                    // catch swallows the exception, and the tap then does nothing.
                    if (App.bChangeSelectionMode == false)
                    {
                        // Se è un driver controllabile
                        if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                        {
                            // Animo
                            await OpacityItem(this);
                        }
                    }
                    else
                    {
                        // Se non sono in limited e se ci sono drivers controllabili
                        if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && Detail.ListLampDrivers.Count > 0)
                        {
                            // Animo
                            await OpacityItem(this);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // NOP
            }
            finally
            {
                // Sblocco
                if (ownsLampsControl)
                    waitLampsControl = false;
            }
        }
        /// <summary>
        /// Doppio click
        /// </summary>
        /// <param name="sender">Parent</param>
        /// <param name="e">Event</param>
        private async void OnTileDoubleTappeded(object sender, EventArgs e)
        {
            // A double tap does nothing for limited users or limited configurations, during a
            // dashboard scan, or while any tile is selected.
            try
            {
                // Se c'è limited o se sto aggiornando niente
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited &&
                    App.Bluetooth.DashboardScanning == false && App.lstItemsSelected.Count == 0)
                {
                    // Detail
                    DashboardVariantItemTemplate tile = (DashboardVariantItemTemplate)sender;

                    // Info lampada associata
                    Detail = (LampDetails)tile.BindingContext;

                    // Se la modalità non è quella di editing
                    if (App.bChangeSelectionMode == false)
                    {
                        // Se è un driver controllabile
                        if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                        {
                            // Animo
                            await OpacityItem(this);
                        }
                    }
                    else
                    {
                        // Se ci sono drivers controllabili
                        if (Detail.ListLampDrivers.Count > 0)
                        {
                            // Animo
                            await OpacityItem(this);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // NOP
            }
        }
        #endregion
        #region INTERFACE
        /// <summary>
        /// Refresh
        /// </summary>
        public void Refresh()
        {
            // Toglier selezione
            foreach(View view in App.lstItemsSelected)
            {
                // Clears every selected tile in the app-wide list, not only this one. Alpha 0
                // makes the background differ from #AAFFFFFF, so OpacityItem will next treat these
                // tiles as unselected.
                view.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }

            // Clear della lista
            App.lstItemsSelected.Clear();
        }
        #endregion
    }
}
