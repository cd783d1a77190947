/*
 * Shows a popup with a title, a list of string options and a close button. Picking an option
 * raises an app-wide event carrying that string and then closes the popup. The hardware back
 * button is ignored, so only a selection or the close button dismisses it.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionsSwitchCommandMenuPopup : PopupPage
    {
        private App.EndOperationEventArgs Event;
        public OptionsSwitchCommandMenuPopup(List<string> Options, string title, string txtclose)
        {
            InitializeComponent();
            lblTitle.Text = title;
            btnClose.Text = txtclose;
            listViewOptionsMenu.ItemsSource = Options;
            // Each row gets 50 units of height, so three options request 150.
            listViewOptionsMenu.HeightRequest = 50 * Options.Count;
        }
       
        protected override bool OnBackButtonPressed()
        {
                return true;          
        }
        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventSwitchCommandMenuPopup);
            Event.Data = listViewOptionsMenu.SelectedItem;
            // The event is raised before the popup is removed.
            App.RaiseEvent(this, Event);
            await Navigation.PopPopupAsync();
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
