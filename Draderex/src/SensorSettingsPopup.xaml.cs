/*
 * Shows a popup listing sensor modes: the constructor picks a three-entry list for the light
 * sensor or a four-entry list otherwise. Picking an entry raises an app-wide event tagged with the
 * matching sensor type and carrying the chosen text, then closes the popup. The hardware back
 * button is blocked, so only a selection or the Close button dismisses it.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SensorSettingsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        App.EndOperationEventArgs Event = null;

        /// <summary>
        /// Set once in the constructor; decides which event type OnItemSelected raises.
        /// </summary>
        bool LightSensorViewMenu = false;

        public SensorSettingsPopup(bool IsLightSensorMenu = false)
        {

            InitializeComponent();

            try
            {
                LightSensorViewMenu = IsLightSensorMenu;

                lblTitle.Text = AppResources.txtSelectSensorMode;

                btnClose.Text = AppResources.txtClose;

                if (IsLightSensorMenu)
                {
                    listViewSensorMode.ItemsSource = new List<string> { AppResources.txtSensorMode_1, AppResources.txtSensorMode_6, AppResources.txtSensorMode_7 };

                    // Height scales with row count at 50 per row: 3 rows give 150 here, 4 rows
                    // give 200 below.
                    listViewSensorMode.HeightRequest = 150;
                }
                else
                {
                    listViewSensorMode.ItemsSource = new List<string> { AppResources.txtSensorMode_1, AppResources.txtSensorMode_2, AppResources.txtSensorMode_3, AppResources.txtSensorMode_4 };

                    listViewSensorMode.HeightRequest = 200;
                }
            }
            catch (Exception ex)
            {

            }
        }

        protected override bool OnBackButtonPressed()
        {
            // Prevent hardware back button for Modal Page
            return true;
        }

        public async void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                if (LightSensorViewMenu)
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventLightSensorPopup);
                }
                else
                {
                    Event = new App.EndOperationEventArgs(App.EnumEventType.EventPirSensorPopup);
                }

                // Sends the displayed localized text rather than an index, so receivers must
                // compare it against the same AppResources strings.
                Event.Data = listViewSensorMode.SelectedItem as string;

                App.RaiseEvent(this, Event);

                // The popup closes only after the event has been raised.
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {
            }
        }

        private async void OnClose(object sender, EventArgs e)
        {
            // Closing this way raises no event, so listeners see no selection.
            await Navigation.PopPopupAsync(true);
        }

    }
}
