/*
 * Shows a popup listing light-type options and reports the chosen one to the rest of the app. Each
 * constructor fills the list and sizes it at about 50 units per row. A selection is sent through
 * App.RaiseEvent as a popup-type event, and then the popup is removed. The back button is ignored,
 * so the popup closes only by choosing an item or pressing Close.
 */
using System;
using System.Collections.Generic;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TypeSettingsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Rebuilt on every selection, so it only ever holds the latest chosen item.
        /// </summary>
        private App.EndOperationEventArgs Event;

        public TypeSettingsPopup(string Sname)
        {
            InitializeComponent();
            lblTitle.Text = AppResources.txtSelectType;
            btnClose.Text = AppResources.txtClose;
            // The comparison is exact, including trailing spaces. Any name matching neither string
            // gets the default four-option list.
            if (App.BrandDevices.GetCorrectSName(Sname) == "BLL LV2 ")
            {
                listViewTypeMode.ItemsSource = new List<string>()
                {
                    AppResources.txtType_W,
                    AppResources.txtType_TW
                };
                listViewTypeMode.HeightRequest = 100;
            }
            else if (App.BrandDevices.GetCorrectSName(Sname) == "BLL DA  ")
            {
                listViewTypeMode.ItemsSource = new List<string>()
                {
                    AppResources.txtType_W,
                    AppResources.txtType_TW,
                    AppResources.txtType_RGB,
                    AppResources.txtType_RGBW,
                    "BUS DALI"
                };
                // Five rows at 50 each gives 250, the same ratio as 2→100 and 4→200.
                listViewTypeMode.HeightRequest = 250;
            }
            else
            {
                listViewTypeMode.ItemsSource = new List<string>()
                {
                    AppResources.txtType_W,
                    AppResources.txtType_TW,
                    AppResources.txtType_RGB,
                    AppResources.txtType_RGBW
                };
                listViewTypeMode.HeightRequest = 200;
            }
        }

        /// <summary>
        /// Without the new-firmware flag only the two basic types are offered; with it, four are
        /// offered.
        /// </summary>
        public TypeSettingsPopup(bool IsDaliDriverNewFw)
        {
            InitializeComponent();
            lblTitle.Text = AppResources.txtSelectType;
            btnClose.Text = AppResources.txtClose;
            if (!IsDaliDriverNewFw)
            {
                listViewTypeMode.ItemsSource = new List<string>()
                {
                    AppResources.txtType_W,
                    AppResources.txtType_TW
                };
                listViewTypeMode.HeightRequest = 100;
            }
            else
            {
                listViewTypeMode.ItemsSource = new List<string>()
                {
                    AppResources.txtType_W,
                    AppResources.txtType_TW,
                    AppResources.txtType_RGB,
                    AppResources.txtType_RGBW
                };
                listViewTypeMode.HeightRequest = 200;
            }
        }

        public TypeSettingsPopup(List<string> ListOptions)
        {
            InitializeComponent();
            lblTitle.Text = AppResources.txtSelectType;
            btnClose.Text = AppResources.txtClose;
            // An empty list leaves ItemsSource unset, so no rows appear. The height stays 100
            // whatever the count.
            if (ListOptions.Count > 0)
            {
                listViewTypeMode.ItemsSource = ListOptions;
            }
            listViewTypeMode.HeightRequest = 100;
        }

        /// <summary>
        /// Returning true consumes the hardware back press, so the popup stays open.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Data is the selected string: a localized label, "BUS DALI", or one of the caller's
            // options.
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventTypePopup);
            Event.Data = listViewTypeMode.SelectedItem;
            App.RaiseEvent(this, Event);
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Closes without raising an event, so listeners receive no selection.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
