/*
 * Makes one dashboard tile that opens a lamp's control on a single tap and, in selection mode,
 * toggles whether the lamp is part of a shared multi-selection. Tap handlers copy the tile's bound
 * LampDetails into a field and then call OpacityItem. OpacityItem checks the lamp's device type
 * against the lamps already in the selected group and against the tiles already selected. If the
 * checks pass, it adds or removes the tile in App.lstItemsSelected, raises an EventSelectedItem
 * event carrying the new count, and fades the tile while switching its highlight colour. A static
 * flag shared by all tiles gates the touch event, and Refresh clears every selection at once.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using Xamarin.Forms;
using Draderex;

namespace Draderex
{
	public partial class GroupUpdateDashboardItemTemplate : DashboardItemTemplateBase
	{
        /// <summary>
        /// Lamp bound to the tile that was last tapped. The tap handlers set it before calling
        /// OpacityItem, which reads ListLampDrivers[0], so it must have at least one driver; the
        /// handlers check Count &gt; 0 first.
        /// </summary>
        LampDetails detail;
        /// <summary>
        /// Arguments of the most recent EventTouchItem raised by this tile, with the tapped lamp as
        /// Data.
        /// </summary>
        App.EndOperationEventArgs Event;

        /// <summary>
        /// Static, so one value is shared by every tile. It is set while a touch event is being
        /// raised and cleared at the end of each single-tap handler.
        /// </summary>
        private static bool waitLampsControl;

        public GroupUpdateDashboardItemTemplate ()
		{
			InitializeComponent ();
            // Creating any tile clears the shared flag for all tiles.
            waitLampsControl = false;
		}

		/// <summary>
		/// Dims the view to half opacity and then restores the opacity it had before, each step
		/// taking half the duration. For example, 400 ms gives 200 ms down and 200 ms back, both
		/// with cubic easing.
		/// </summary>
		private async Task AnimateItem(View uiElement, uint duration)
		{
			var originalOpacity = uiElement.Opacity;
			await uiElement.FadeTo (0.5, duration / 2, Easing.CubicIn);
			await uiElement.FadeTo (originalOpacity, duration / 2, Easing.CubicIn);
		}

		/// <summary>
		/// Toggles the tile's membership in the shared selection. The #AAFFFFFF background is the
		/// only marker of the selected state. When selecting, any failed compatibility check
		/// returns early and leaves the selection and the tile unchanged.
		/// </summary>
		private async Task OpacityItem(View uiElement)
		{
            App.EndOperationEventArgs eventSelectedItem = null;

            // The colour is read from uiElement but written to this tile's own BackgroundColor;
            // the callers pass this, so both are the same view.
            if (uiElement.BackgroundColor== Color.FromHex("#AAFFFFFF"))
            {
                // Removal happens before the event is built, so the event carries the new count:
                // with 3 selected, deselecting one reports 2.
                App.lstItemsSelected.Remove(uiElement);
                eventSelectedItem = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                eventSelectedItem.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, eventSelectedItem);
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);
                // White with zero alpha, which is fully transparent, so the tile looks unselected
                // again.
                BackgroundColor = Color.FromRgba(1, 1, 1, 0);
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }else{
                // The type checks run only for a lamp whose first driver has a non-empty device
                // model. Any other tile skips straight to the selection code.
                if(detail.ListLampDrivers[0].BllDeviceModel !="" && detail.ListLampDrivers[0].IsLamp)
                {
                    // The selected group has no devices yet, so the tile is compared only with the
                    // tiles already selected. With an empty selection, the first tile is always
                    // accepted.
                    if(App.GroupSelected.DevicesInGroup.Count == 0)
                    {
                        if(App.lstItemsSelected.Count != 0)
                        {
                            // For a DALI lamp, each selected lamp tile, DALI or not, rejects this
                            // one when that tile's type is non-empty and differs. For example,
                            // with this type "A", selected tiles typed "A" or "" pass and one
                            // typed "B" returns. Selected tiles whose first driver is not a lamp
                            // are ignored.
                            if(detail.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                foreach (View tile in App.lstItemsSelected)
                                {
                                    // Each selected view is cast to this tile class to reach its
                                    // lamp. A view of another type would throw, which the calling
                                    // tap handler swallows, so nothing is selected.
                                    if(((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].IsLamp)
                                    {
                                        if(((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllSName.ToUpper()=="BLL DALI")
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType == ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType || ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType=="")
                                            {
                                                //OK
                                            }
                                            else
                                            {
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType != ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType && ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType != "")
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-DALI lamp typed "GW" or untyped skips the checks.
                                // Otherwise it is rejected by any selected tile with a different
                                // type that is neither empty nor "GW", whether or not that tile is
                                // a lamp.
                                if(detail.ListLampDrivers[0].BllDeviceType != "GW" && detail.ListLampDrivers[0].BllDeviceType != "")
                                {
                                    foreach(View tile in App.lstItemsSelected)
                                    {
                                        if (detail.ListLampDrivers[0].BllDeviceType != ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType && ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType !="" && ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType !="GW")
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {//El grupo lo formen lamparas  
                        // The group already holds devices and no tiles are selected yet, so the
                        // candidate is compared with the group's members.
                        if(App.lstItemsSelected.Count == 0)
                        {//none lamp is selected
                            if(detail.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {//It's a Dali lamp
                                // A DALI lamp can join only a homogeneous group; for any other
                                // group type it returns without selecting. Within the group, each
                                // lamp member with a non-empty type other than this lamp's blocks
                                // it.
                                if(App.GroupSelected.Type == Group.GroupType.homogeneous)    
                                {
                                    foreach(LampDetails lamp in App.GroupSelected.DevicesInGroup)
                                    {
                                        if(lamp.ListLampDrivers[0].IsLamp)
                                        {
                                            if (lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                            {
                                                if (detail.ListLampDrivers[0].BllDeviceType == lamp.ListLampDrivers[0].BllDeviceType || lamp.ListLampDrivers[0].BllDeviceType=="")
                                                {
                                                    //OK
                                                }
                                                else
                                                {
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                if (detail.ListLampDrivers[0].BllDeviceType != lamp.ListLampDrivers[0].BllDeviceType  && lamp.ListLampDrivers[0].BllDeviceType !="")
                                                {
                                                    return;
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    return;
                                }
                            }else{
                                // For a non-DALI lamp, only the group's DALI lamps constrain it.
                                // Each DALI lamp with a non-empty type that differs from this one
                                // causes a return.
                                foreach (LampDetails lamp in App.GroupSelected.DevicesInGroup)
                                {
                                    if (lamp.ListLampDrivers[0].IsLamp && lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        if (detail.ListLampDrivers[0].BllDeviceType != lamp.ListLampDrivers[0].BllDeviceType && lamp.ListLampDrivers[0].BllDeviceType !="")
                                        {
                                            return;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // When the group holds devices and tiles are already selected, the
                            // candidate must pass the same group check as above and then a check
                            // against each selected tile. A failure in either returns.
                            if(detail.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                            {
                                if (App.GroupSelected.Type == Group.GroupType.homogeneous)
                                {
                                    foreach (LampDetails lamp in App.GroupSelected.DevicesInGroup)
                                    {
                                        if(lamp.ListLampDrivers[0].IsLamp)
                                        {
                                            if (lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                            {
                                                if (detail.ListLampDrivers[0].BllDeviceType == lamp.ListLampDrivers[0].BllDeviceType || lamp.ListLampDrivers[0].BllDeviceType == "")
                                                {
                                                    //OK
                                                }
                                                else
                                                {
                                                    return;
                                                }
                                            }
                                            else
                                            {
                                                if (detail.ListLampDrivers[0].BllDeviceType != lamp.ListLampDrivers[0].BllDeviceType && lamp.ListLampDrivers[0].BllDeviceType != "")
                                                {
                                                    return;
                                                }
                                            }
                                        }                                            
                                    }
                                }
                                else
                                {
                                    return;
                                }

                                // Selected lamp tiles are checked by the same rule: a non-empty,
                                // differing device type rejects the candidate.
                                foreach (View tile in App.lstItemsSelected)
                                {
                                    if(((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].IsLamp)
                                    {
                                        if (((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType == ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType || ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType == "")
                                            {
                                                //OK
                                            }
                                            else
                                            {
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType != ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType && ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType != "")
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // A non-DALI candidate is checked first against the group's DALI
                                // lamps and then against every selected lamp tile, DALI or not.
                                foreach (LampDetails lamp in App.GroupSelected.DevicesInGroup)
                                {
                                    if (lamp.ListLampDrivers[0].IsLamp && lamp.ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                    {
                                        if (detail.ListLampDrivers[0].BllDeviceType != lamp.ListLampDrivers[0].BllDeviceType && lamp.ListLampDrivers[0].BllDeviceType !="")
                                        {
                                            return;
                                        }
                                    }
                                }

                                foreach (View tile in App.lstItemsSelected)
                                {
                                    if (((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].IsLamp)
                                    {
                                        if (((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllSName.ToUpper() == "BLL DALI")
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType == ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType || ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType == "")
                                            {
                                                //OK
                                            }
                                            else
                                            {
                                                return;
                                            }
                                        }
                                        else
                                        {
                                            if (detail.ListLampDrivers[0].BllDeviceType != ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType && ((LampDetails)((GroupUpdateDashboardItemTemplate)tile).BindingContext).ListLampDrivers[0].BllDeviceType != "")
                                            {
                                                return;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                
                
                // All checks passed: the tile is added and the event reports the new count, so 2
                // selected becomes 3. The tile fades to 0.25 over 125 ms, switches to the
                // highlight while dimmed, and fades back over 125 ms, 250 ms in all.
                App.lstItemsSelected.Add(uiElement);
                eventSelectedItem = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                eventSelectedItem.Data = App.lstItemsSelected.Count;
                App.RaiseEvent(this, eventSelectedItem);
                await uiElement.FadeTo(0.25, 125, Easing.CubicIn);
                BackgroundColor = Color.FromHex("#AAFFFFFF");
                ShowBackgroundColor = true;
                await uiElement.FadeTo(1, 125, Easing.CubicIn);
            }
		}

        /// <summary>
        /// Removes the highlight from every selected tile and empties the shared list. Unlike
        /// OpacityItem, it raises no EventSelectedItem, so listeners are not told the count is now
        /// zero.
        /// </summary>
        public void Refresh()
        {
            foreach (View tile in App.lstItemsSelected)
            {
                tile.BackgroundColor = Color.FromRgba(1, 1, 1, 0);
            }
            App.lstItemsSelected.Clear();
        }

        private bool CheckListSelectedLamps()
        {
            try
            {
                foreach(View view in App.lstItemsSelected)
                {
                }

                return true;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Single-tap handler. Outside selection mode it opens the lamp through EventTouchItem; in
        /// selection mode it toggles the tile. Every exception is swallowed, and the shared flag is
        /// cleared afterwards.
        /// </summary>
        private async void OnTileTappeded(object sender, EventArgs e)
        {
            try
            {
                // The lamp comes from the sender's binding context, so the sender must be a tile
                // of this class bound to a LampDetails.
                detail = (LampDetails)((GroupUpdateDashboardItemTemplate)sender).BindingContext;
                
                // While the dashboard is scanning over Bluetooth, taps do nothing except clear the
                // shared flag.
                if(!App.Bluetooth.DashboardScanning)
                {
                    // The tile is unhighlighted and nothing is selected anywhere.
                    if(BackgroundColor != Color.FromHex("#AAFFFFFF") && App.lstItemsSelected.Count == 0)
                    {                        
                        if(App.bChangeSelectionMode == false)
                        {//Aun no estamos en modo de selección
                            // The pulse finishes before the touch event is raised, so it stays
                            // visible while the lamp's control opens.
                            await AnimateItem(this, 400);
                            
                            // The touch event is raised only while the shared flag is clear. The
                            // flag is set just before raising and cleared at the end of this
                            // handler.
                            if(waitLampsControl == false)
                            {
                                waitLampsControl = true;
                                Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                                Event.Data = detail;
                                App.RaiseEvent(this, Event);
                            }
                        }else{//Ya estamos en modo de selección
                            // Users or configurations whose permission type is Limited cannot
                            // change the selection.
                            if(App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                            {
                                if (detail.ListLampDrivers.Count > 0)
                                {
                                    await OpacityItem(this);
                                }
                            }
                        }
                    }else{
                        // Either this tile is highlighted or other tiles are selected.
                        if(App.bChangeSelectionMode == false)
                        {
                            if(detail.ListLampDrivers.Count > 0)
                            {
                                // Outside selection mode, only lamps whose first driver name
                                // starts with "AME" toggle. A name shorter than three characters
                                // makes Substring throw, which the catch swallows, so the tap does
                                // nothing.
                                if(detail.ListLampDrivers[0].BllSName.Substring(0,3)=="AME")
                                    await OpacityItem(this);
                            }
                        }else{
                            if (App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                            {
                                if (detail.ListLampDrivers.Count > 0)
                                {
                                    await OpacityItem(this);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex){}
            // This runs after both normal completion and a swallowed exception, so the shared flag
            // is cleared after every single tap.
            waitLampsControl = false;
            return;
        }

        /// <summary>
        /// Double-tap handler. It is ignored for Limited users or configurations, during a scan,
        /// and whenever anything is already selected, so it can only start a new selection. It
        /// never touches the shared flag.
        /// </summary>
        private async void OnTileDoubleTappeded(object sender, EventArgs e)
        {
            try
            {
                if(App.CurrentUser.Usertype != AppUser.Typeusr.Limited && App.CurrentConfiguration.PermissionType != NetworkInfo.Typeusr.Limited)
                {
                    if(!App.Bluetooth.DashboardScanning && App.lstItemsSelected.Count == 0)
                    {
                        detail = (LampDetails)((GroupUpdateDashboardItemTemplate)sender).BindingContext;
                        
                        if(App.bChangeSelectionMode == false)
                        {//Aun no estamos en modo de selección
                            if(detail.ListLampDrivers.Count > 0)
                            {
                                // As with a single tap outside selection mode, only lamps whose
                                // driver name starts with "AME" are toggled.
                                if(detail.ListLampDrivers[0].BllSName.Substring(0,3)=="AME")
                                    await OpacityItem(this);
                            }
                        }else{//Ya estamos en modo de selección
                            if(detail.ListLampDrivers.Count > 0)
                            {
                                await OpacityItem(this);
                            }
                        }
                    }
                }
            }
            catch (Exception ex){}
        }
    }
}
