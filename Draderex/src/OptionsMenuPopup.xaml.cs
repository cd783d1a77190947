/*
 * Shows a popup list of text options and reports the user's choice through App.RaiseEvent before
 * closing itself. The caller either passes the options, or the second constructor builds a fixed
 * menu, chosen by IsGroup and by whether the user or configuration is Limited. Each row is given
 * 50 units of height, so the list is sized to its item count. The back button is swallowed, so the
 * popup leaves only through a selection or the close button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsMenuPopup : PopupPage
    {
        /// <summary>
        /// Reused for each event raised; every selection or close replaces it.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Constructor for the menu passing options from the code
        /// </summary>
        public OptionsMenuPopup(List<string> Options, string title, string txtclose)
        {
            InitializeComponent();

            lblTitle.Text = title;
            btnClose.Text = txtclose;

            listViewOptionsMenu.ItemsSource = Options;
            // Height grows at 50 per option, so three options request 150.
            listViewOptionsMenu.HeightRequest = 50 * Options.Count;
        }
        /// <summary>
        /// Constructor for the menu setting values in the constructor
        /// </summary>
        public OptionsMenuPopup(bool IsGroup = false)
        {
            InitializeComponent();

            lblTitle.Text = AppResources.txtOptions.ToUpper(); ;
            btnClose.Text = AppResources.txtClose;

            if (IsGroup)
            {
                // Either limit is enough to drop the rename-group entry and leave only one row.
                if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited || App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited)
                {
                    listViewOptionsMenu.ItemsSource = new List<string>() { AppResources.txtMenuSelectLamp};
                    listViewOptionsMenu.HeightRequest = 50;
                }
                else
                {
                    listViewOptionsMenu.ItemsSource = new List<string>() { AppResources.txtMenuSelectLamp, AppResources.txtMenuRenameGroup};
                    listViewOptionsMenu.HeightRequest = 100;
                }

            }
            else
            {
                listViewOptionsMenu.ItemsSource = new List<string>() {AppResources.txtMenuSaveScene, AppResources.txtMenuRenameScene, AppResources.txtMenuRenameLamp, AppResources.txtMenuDelete };
                // Four entries at 50 each give 200.
                listViewOptionsMenu.HeightRequest = 200;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true consumes the back press, so the popup stays open.
            return true;
        }
        /// <summary>
        /// Sends the selected item to the calling view and close the menu
        /// </summary>
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMenuPopup);
            // The option text itself is the payload, so listeners match it against the same
            // resource strings.
            Event.Data = listViewOptionsMenu.SelectedItem as string;
            // The event is raised before the popup is popped.
            App.RaiseEvent(this, Event);
            await Navigation.PopPopupAsync(true);
        }
        /// <summary>
        /// Navigates to the previoius page
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventCloseMenuPopup);
            // A close carries the title text instead of an option.
            Event.Data = lblTitle.Text; ;
            App.RaiseEvent(this, Event);
            await Navigation.PopPopupAsync(true);
        }
    }
}
