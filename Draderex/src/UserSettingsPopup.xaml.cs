/*
 * Shows a popup listing the two user modes; choosing one raises an App event carrying that mode's
 * name, then closes the popup, while the close button only dismisses it.
 */
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserSettingsPopup
    {
        App.EndOperationEventArgs Event;

        public UserSettingsPopup()
        {
            InitializeComponent();

            lblTitle.Text = AppResources.txtSelectUserMode;
            btnClose.Text = AppResources.txtClose;

            // Items are the enum names as strings, so the event data is a name such as
            // "Administrator", not an enum value.
            listViewUserMode.ItemsSource = new List<string> { AppUser.Typeusr.Administrator.ToString(), AppUser.Typeusr.Limited.ToString() };
            listViewUserMode.HeightRequest = 100;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back button, so only a selection or the close button
            // dismisses the popup.
            return true;
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventUSerModePopup);
            Event.Data = listViewUserMode.SelectedItem as string;
            App.RaiseEvent(this, Event);
            
            await Navigation.PopPopupAsync();
        }

        private async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
