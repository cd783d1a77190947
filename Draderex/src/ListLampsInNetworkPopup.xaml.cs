/*
 * Lists the lamps of the current network configuration in a popup and hands back the one the user
 * picks for placing on a map. On appearing it binds a fresh view model, swaps the grid for an
 * error label when that model is empty, and subscribes to the app-wide EndOperation event, which
 * it drops on disappearing. A tapped row resets that lamp's position and stores it before closing,
 * while a touch-item event is re-raised as a selection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class ListLampsInNetworkPopup : PopupPage
    {
        public ListLampsInNetworkViewModel MyDashboard;
        App.EndOperationEventArgs Event;

        /// <summary>
        /// Refers to the lamp object from the network list itself, so the reset position is shared
        /// with that list.
        /// </summary>
        public LampDetails TemporaryLamp;

        private Group CurrentGroup = new Group();

        #region Constructor

        public ListLampsInNetworkPopup()
        {
            InitializeComponent();
            try
            {
                lblTitle.Text = AppResources.txtAddDeviceInMap;
                btnClose.Text = AppResources.txtClose;
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        #endregion

        #region OVERRIDE

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                MyDashboard = new ListLampsInNetworkViewModel();
                BindingContext = MyDashboard;

                if (MyDashboard.IsEmpty())
                {
                    LampsGrid.IsVisible = false;
                    lblMsgError.Text = AppResources.txtNotAvaiableLamps;
                    lblMsgError.IsVisible = true;
                }
                // Paired with the removal in OnDisappearing so the handler does not stay attached
                // to the static event after the popup closes.
                App.EndOperation += App_EndOperation;
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        private async void OnItemTapped(object sender, ItemTappedEventArgs e)
        {
            var item = ((ListView) sender).SelectedItem;
            if (item is LampDetails detail)
            {
                var key = detail.IdLamp;
                await OpenFloor(key);
            }
        }

        protected async Task OpenFloor(string key)
        {
            try
            {
                List<LampDetails> listOfLamps = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps;
                // Every lamp whose id matches is reset and TemporaryLamp ends on the last one;
                // with no match it keeps its earlier value, and the popup closes either way.
                foreach (LampDetails item in listOfLamps)
                {
                    if (item.IdLamp == key)
                    {
                        item.Position = new SkiaSharp.SKPoint(0.0f, 0.0f);
                        TemporaryLamp = new LampDetails();
                        TemporaryLamp = item;
                    }
                }

                Closethis();
            }
            catch
            {
                // ignored
            }
        }

        private void Closethis()
        {
            try
            {
                // Not awaited, so this returns before the popup is removed and the catch sees only
                // synchronous failures.
                Navigation.PopPopupAsync();
            }
            catch (Exception e)
            {
                // ignored
            }
        }

        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
            }
            catch (Exception e)
            {
            }

            base.OnDisappearing();
        }

        #endregion

        #region EVENT

        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                // The cast throws when Data is not a LampDetails, and the catch then swallows the
                // event.
                if (e.Type == App.EnumEventType.EventTouchItem && (LampDetails) e.Data != null)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventSelectedItem);
                    Event.Data = (LampDetails) e.Data;
                    // Raised before closing, so listeners get the selection while this page is
                    // still shown.
                    App.RaiseEvent(this, Event);

                    await Navigation.PopPopupAsync();
                }
            }
            catch (Exception exception)
            {
            }
        }

        #endregion

        /// <summary>
        /// Returning true swallows the hardware back button, leaving the close button, a tap or an
        /// event as ways out.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
