/*
 * A tile in a selection list that toggles a LampDetails item's IsChecked flag when tapped and
 * shows or hides a check image with a fade. Whether a tap may toggle depends on a static
 * destination list: SelectionSingleDeviceListPage's list when it is non-null, otherwise
 * SelectionGroupListPage's list. After the toggle logic, the tapped item is sent to App.RaiseEvent
 * as an EventTouchItem event.
 */
using Plugin.BLE.Abstractions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionGroupListItemTemplate : DashboardItemTemplateBase
    {

        #region Fields

        /// <summary>
        /// The LampDetails from the tile's BindingContext at the most recent tap.
        /// </summary>
        private LampDetails ItemSelected;

        /// <summary>
        /// Arguments of the last event raised, rebuilt on each tap.
        /// </summary>
        private App.EndOperationEventArgs Event;
        #endregion


        #region Constructor

        public SelectionGroupListItemTemplate()
        {
            InitializeComponent();
        }

        #endregion


        #region Animate

        /// <summary>
        /// Dims the view to half opacity and then restores its starting opacity, each step taking
        /// half the duration; with 500 ms each fade lasts 250 ms, and since uint division
        /// truncates, a duration of 1 gives two 0 ms fades.
        /// </summary>
        async Task AnimateItem(View uiElement, uint duration)
        {
            double originalOpacity = uiElement.Opacity;

            await uiElement.FadeTo(0.5, duration / 2, Easing.CubicIn);
            await uiElement.FadeTo(originalOpacity, duration / 2, Easing.CubicIn);
        }
        #endregion
        #region Tapped

        /// <summary>
        /// The whole body is inside a try with an empty catch, so a failed cast or null reference
        /// ends the tap without raising the event.
        /// </summary>
        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            try
            {

                // The handler expects the sender to be this tile type; any other sender gives null
                // here and the next line throws.
                var item = (sender as SelectionGroupListItemTemplate);
                ItemSelected = (LampDetails)item.BindingContext;

                // Items with no LampName are ignored entirely, and no event is raised for them.
                if (ItemSelected.LampName != null)
                {

                    // Single device mode wins whenever its list exists, even if the group page's
                    // list is also set.
                    if (SelectionSingleDeviceListPage.MyTempSlotDestinationList != null)
                    {
                        //SINGLE DEVICE

                        //Nessuna selezione
                        if (SelectionSingleDeviceListPage.MyTempSlotDestinationList.Count == 0)
                        {
                            // With no destination chosen yet, the tap may freely select or
                            // deselect.
                            ItemSelected.IsChecked = !ItemSelected.IsChecked;
                        }
                        else if (SelectionSingleDeviceListPage.MyTempSlotDestinationList.Count == 1 && SelectionSingleDeviceListPage.MyTempSlotDestinationList[0].GroupName == ItemSelected.LampName)
                        {
                            // With exactly one destination chosen, only the item whose LampName
                            // matches its GroupName may toggle; taps on other items leave
                            // IsChecked unchanged.
                            ItemSelected.IsChecked = !ItemSelected.IsChecked;
                        }



                        // The check image appears only while the list is still empty, meaning this
                        // is the first selection.
                        if (ItemSelected.IsChecked)
                        {
                            //Non deve esserci nessuna selezione
                            if (SelectionSingleDeviceListPage.MyTempSlotDestinationList.Count == 0)
                            {
                                await this.FadeTo(0.25, 250, easing: Easing.CubicIn);
                                imgChecked.IsVisible = true;
                                await this.FadeTo(1, 250, easing: Easing.CubicIn);
                            }

                        }
                        else if (SelectionSingleDeviceListPage.MyTempSlotDestinationList.Count == 1 && SelectionSingleDeviceListPage.MyTempSlotDestinationList[0].GroupName == ItemSelected.LampName)
                        {
                            //rimuovo la mia precedente selezione
                            await this.FadeTo(0.25, 250, easing: Easing.CubicIn);
                            // The image is hidden only when this item was the single chosen
                            // destination.
                            imgChecked.IsVisible = false;
                            await this.FadeTo(1, 250, easing: Easing.CubicIn);
                        }


                    }// SelectionSingleDeviceListPage.MyTempSlotDestinationList != null;
                    else if (SelectionGroupListPage.MyTempSlotDestinationList != null)
                    {
                        //GROUP

                        //Nessuna selezione
                        if (SelectionGroupListPage.MyTempSlotDestinationList.Count == 0)
                        {
                            // Group mode follows the same rules as above but compares GroupName
                            // against Title instead of LampName.
                            ItemSelected.IsChecked = !ItemSelected.IsChecked;
                        }
                        else if (SelectionGroupListPage.MyTempSlotDestinationList.Count == 1 && SelectionGroupListPage.MyTempSlotDestinationList[0].GroupName == ItemSelected.Title)
                        {
                            ItemSelected.IsChecked = !ItemSelected.IsChecked;
                        }



                        if (ItemSelected.IsChecked)
                        {
                            //Non deve esserci nessuna selezione
                            if (SelectionGroupListPage.MyTempSlotDestinationList.Count == 0)
                            {
                                await this.FadeTo(0.25, 250, easing: Easing.CubicIn);
                                imgChecked.IsVisible = true;
                                await this.FadeTo(1, 250, easing: Easing.CubicIn);
                            }

                        }
                        else if (SelectionGroupListPage.MyTempSlotDestinationList.Count == 1 && SelectionGroupListPage.MyTempSlotDestinationList[0].GroupName == ItemSelected.Title)
                        {
                            //rimuovo la mia precedente selezione
                            await this.FadeTo(0.25, 250, easing: Easing.CubicIn);
                            imgChecked.IsVisible = false;
                            await this.FadeTo(1, 250, easing: Easing.CubicIn);
                        }
                    }



                    #region Event
                    // The event is raised after every handled tap, even when IsChecked did not
                    // change, with the tapped item as its data.
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventTouchItem);
                    Event.Data = ItemSelected;
                    App.RaiseEvent(this, Event);
                    #endregion
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion




    }


}
