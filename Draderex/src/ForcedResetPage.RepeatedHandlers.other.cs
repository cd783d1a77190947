/*
 * Popup page for the lamp in GlobalData.lampToShow that closes on reset or back, toggles a details
 * view and renames the lamp. The details state is held in boxDetails.Color: yellow means open,
 * with GridBodyPirSensor hidden, and transparent means closed. An accepted rename is written to
 * originalLampInfo, shown in lblSettings, saved to the local DB and pushed to the selected group.
 * Whether the name is accepted or refused, the details view closes.
 */
using System;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using System.Text.RegularExpressions;

namespace Draderex
{
    public partial class ForcedResetPage : ContentPage
    {
        public ForcedResetPage()
        {
            InitializeComponent();
            InitializeGui();
        }

        void InitializeGui()
        {
            // checks on screen size
            nfunctions.checkPageSize(GridLayout);
        }

        private void ActionButtonClicked(object sender, EventArgs e)
        {
            // if action button is visible an action has to be performed
            if ( imgLamp.Source.ToString().EndsWith("reset_active.png")) {
                // button reset pressed
                nfunctions.log("GlobalResetButton pressed");
                Navigation.PopPopupAsync();
                ToastMessage.showToast("Device reset");
            }
        }

        async void btnBack_Tapped(object sender, EventArgs e)
        {
            nfunctions.log("Back button pressed");
            await Navigation.PopPopupAsync();
            return;
        }

        async void imgDetails_Tapped(object sender, EventArgs e)
        {
            // Yellow marks the details view as open, so a second tap closes it and shows the
            // sensor grid again.
            if (boxDetails.Color == Color.Yellow)
            {
                boxDetails.Color = Color.Transparent;
                GridBodyPirSensor.IsVisible = true;
                return;
            }
            boxDetails.Color = Color.Yellow;
            GridBodyPirSensor.IsVisible = false;
        }

        async void btnChangeSName_Clicked(object sender, EventArgs e)
        {
            //save name
            Regex rgx1 = new Regex("[^a-zA-Z0-9 -]");

            // Allowed characters are letters, digits, space and hyphen. A blank name or any other
            // character, e.g. "Lamp_1", is refused and only closes the details view.
            if (rgx1.IsMatch(txtViewEntry.Text) || txtViewEntry.Text.Trim() == "")
            {
                boxDetails.Color = Color.Transparent;
                GridBodyPirSensor.IsVisible = true;
                return;
            }
            else
            {
                // The limit counts the untrimmed text. For example, 15 letters plus two trailing
                // spaces (17) are refused, although the stored name would be 15.
                if (txtViewEntry.Text.Length > 16)
                {
                    boxDetails.Color = Color.Transparent;
                    GridBodyPirSensor.IsVisible = true;
                    return;
                }
            }
            
            Meshdevice d = GlobalData.lampToShow;
            d.originalLampInfo.sName = txtViewEntry.Text.Trim();
            GridGlobalReset.IsVisible = false;
            
            ActionButton.IsVisible = true;
            imgDetails.IsVisible = true;
            boxDetails.IsVisible = true;
            
            lblSettings.Text = d.originalLampInfo.sName;
            ToastMessage.showToast("Name change pending");
            boxDetails.Color = Color.Transparent;
            GridBodyPirSensor.IsVisible = true;

            //save any change to local DB
            nfunctions.saveDeviceInfoOnDB(d.originalLampInfo);
            nfunctions.updateDevicesToGroup(GlobalData.selectedGroup, "");
        }
    }
}
