/*
 * Lamp list entry that turns taps into either an open-lamp request or a toggle of multi-selection.
 * A single tap on an unselected entry, while nothing is selected, raises EventTouchItem with the
 * bound LampDetails, guarded by a static flag shared by all entries. Otherwise taps and double
 * taps go to OpacityItem, which adds the entry to or removes it from the shared
 * App.lstItemsSelected, raises EventSelectedItem with the new count and flashes the entry. The
 * colour #AAFFFFFF serves as the selected state, and Refresh clears every highlight and empties
 * the shared list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    /// <summary>
    /// <c>Template usato per una lista di lampade.</c>
    /// </summary>
    public partial class ListLampsInNetworkItemTemplate : DashboardItemTemplateBase
    {
        #region "Dichiarazioni"

        /// <summary>
        /// <c>Indica se per cliccare su un elemento bisogna attendere qualche secondo.</c>
        /// </summary>
        private static bool waitLampsControl;
        /// <summary>
        /// <c>Gestione configurazione o modifica lampade.</c>
        /// </summary>
        private LampDetails Detail;
        /// <summary>
        /// <c>Riferimento temporaneo per configurazione lampade.</c>
        /// </summary>
        private LampDetails TemporaryDetail;
        /// <summary>
        /// <c>Evento usato.</c>
        /// </summary>
        private App.EndOperationEventArgs Event;

        #endregion "Dichiarazioni"

        #region "Eventi"

        /// <summary>
        /// <c>Inizializzazione componenti.</c>
        /// </summary>
        public ListLampsInNetworkItemTemplate()
        {
            InitializeComponent();
            // The flag is static, so creating any entry clears it for every entry, including one
            // still waiting on an earlier tap.
            waitLampsControl = false;
        }
        /// <summary>
        /// <c>Animazione di apertura elemento tabella.</c>
        /// </summary>
        /// <param name="uiElement">Riferimento menù.</param>
        /// <param name="duration">Durata animazione.</param>
        private async System.Threading.Tasks.Task AnimateItem(View uiElement, uint duration)
        {
            // With duration 400 it fades to 0.5 over 200 ms, then back to the starting opacity
            // over another 200 ms; an odd duration loses one millisecond to integer division.
            double originalOpacity = uiElement.Opacity;
            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }
        /// <summary>
        /// <c>Evidenzia o meno un elemento selezionato.</c>
        /// </summary>
        /// <param name="uiElement">Riferimento elemento.</param>
        private async System.Threading.Tasks.Task OpacityItem(View uiElement)
        {
            App.EndOperationEventArgs Event = null;

            // The background colour is the selection state: #AAFFFFFF means selected, so this
            // branch deselects. uiElement is read but this is painted, and the two agree only
            // because every caller passes this.
            if (uiElement.BackgroundColor == Color.FromHex("#AAFFFFFF"))
            {            
                App.lstItemsSelected.Remove(uiElement);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = App.lstItemsSelected.Count;
                // The event is raised before the fade, so listeners already see the count after
                // the removal; for example, 3 selected becomes Data = 2.
                App.RaiseEvent(this, Event);
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);
                // White with alpha 0 is transparent, which no longer equals #AAFFFFFF, so the next
                // tap reads the entry as unselected.
                this.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                this.ShowBackgroundColor = true;
                await uiElement.FadeTo(1.0, 125, Easing.CubicIn);
            }
            else
            {            
                // Add does not check for duplicates; the colour test above is what keeps an entry
                // from being added twice.
                App.lstItemsSelected.Add(uiElement);
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                Event.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, Event);
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);
                this.BackgroundColor = Color.FromHex("#AAFFFFFF");
                this.ShowBackgroundColor = true;
                await uiElement.FadeTo(1.0, 125, Easing.CubicIn);
            }
        }
        /// <summary>
        /// <c>Evento di pressione in una sezione del tile.</c>
        /// </summary>
        /// <param name="sender">Riferimento controllo che ha generato l'evento.</param>
        /// <param name="e">Dati dell'evento.</param>
        private async void OnTileTappeded(object sender, EventArgs e)
        {
            bool setWait = false;
            try
            {
                // The sender is expected to be this template itself; any other sender or binding
                // type throws, and the empty catch drops the tap.
                Detail = (LampDetails)(((ListLampsInNetworkItemTemplate)sender).BindingContext);
                // Taps are ignored entirely while the dashboard Bluetooth scan runs.
                if (!App.Bluetooth.DashboardScanning)
                {
                    // This entry is not highlighted and no entry anywhere is selected.
                    if (this.BackgroundColor != Color.FromHex("#AAFFFFFF") && App.lstItemsSelected.Count == 0)
                    {
                        // An entry needs an IdLamp or a non-empty Icon to react; otherwise the tap
                        // does nothing.
                        if ((Detail.IdLamp != null || Detail.Icon != ""))
                        {
                            if (!App.bChangeSelectionMode)
                            {
                                if (!waitLampsControl)
                                {
                                    // The flag is set before the await, so a second tap during the
                                    // 400 ms animation finds it set and is ignored; setWait
                                    // records that this call owns the flag.
                                    waitLampsControl = true;
                                    setWait = true;
                                    await AnimateItem(this, 400);
                                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                                    Event.Data = Detail;
                                    App.RaiseEvent(this, Event);
                                }
                            }
                            else
                            {
                                // Selecting requires that neither the current user nor the
                                // configuration's permission is Limited, and the lamp must have at
                                // least one driver.
                                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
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
                        // Reached when this entry is highlighted or some selection exists. Outside
                        // selection-change mode only lamps whose first driver name begins with AME
                        // can be toggled; a name shorter than three characters makes Substring
                        // throw, and the tap is dropped.
                        if (!App.bChangeSelectionMode)
                        {
                            if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                                await OpacityItem(this);
                        }
                        else
                        {
                            // In selection-change mode a non-limited user can toggle any entry
                            // here, with no driver-count check.
                            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                            {
                                 await OpacityItem(this);
                            }
                        }
                    }
                }
            }

            catch (Exception)
            {
            }
            // This runs after the catch, so the wait flag is cleared after every tap that set it,
            // even a failed one.
            if (setWait)
                waitLampsControl = false;
        }
        /// <summary>
        /// <c>Evento di doppia pressione in una sezione del tile.</c>
        /// </summary>
        /// <param name="sender">Riferimento controllo che ha generato l'evento.</param>
        /// <param name="e">Dati dell'evento.</param>
        private async void OnTileDoubleTappeded(object sender, EventArgs e)
        {
            try
            {
                // A double tap acts only for non-limited users, outside a scan and while nothing
                // is selected, so it can start a selection but not extend one.
                if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited && !App.Bluetooth.DashboardScanning && App.lstItemsSelected.Count == 0)
                {
                    Detail = (LampDetails)(((ListLampsInNetworkItemTemplate)sender).BindingContext);
                    if (!App.bChangeSelectionMode)
                    {
                        // The same AME prefix rule as for the single tap applies here.
                        if (Detail.ListLampDrivers.Count > 0 && Detail.ListLampDrivers[0].BllSName.Substring(0, 3) == "AME")
                            await OpacityItem(this);
                    }
                    else
                    {
                        if (Detail.ListLampDrivers.Count > 0)
                        {
                            await OpacityItem(this);
                            return;
                        }
                    }
                }
            }

            catch (Exception)
            {
            }
        }
        /// <summary>
        /// <c>Azzera tutti i riferimenti ad elementi selezionati.</c>
        /// </summary>
        public void Refresh()
        {
            // Works on the shared static list, so it clears the highlight of every selected entry,
            // not only this one, and raises no EventSelectedItem.
            foreach (View ViewToRefresh in App.lstItemsSelected)
            {
                ViewToRefresh.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }
            App.lstItemsSelected.Clear();
        }

        #endregion 
    }
}
