/*
 * Shows a popup list of option strings with a fade-time slider and reports the chosen option and
 * time to the app. One constructor loads the caller's options and preselects the one marked "◄".
 * The other builds a fixed scene or group menu based on permissions. Choosing an item or moving
 * the slider recomputes the time label from the option's first two characters, scaled by slider
 * position. Confirming raises an app event and closes the popup.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Draderex
{
	public partial class CustomOptionsMenuPopup : PopupPage
    {
        App.EndOperationEventArgs Event;
        /// <summary>
        /// The chosen option text, whose first two characters are read as seconds. It stays null
        /// under the parameterless constructor until an item is selected.
        /// </summary>
        private string OptionChoose;
        private List<string> OptionsMenu;
        /// <summary>
        /// Each row requests 50 units of height, so three options request 150. The first option
        /// containing "◄" is preselected and its label shows DefaultFadeTime. If no option contains
        /// it, the label keeps its initial text.
        /// </summary>
        public CustomOptionsMenuPopup(List<string> Options, int DefaultFadeTime, string title, string txtclose)
        {
            InitializeComponent();
            try
            {
                this.lblTitle.Text = title;
                lblTitleSlider.Text = AppResources.txtFadeTimeScene.ToUpper();
                this.btnConfirm.Text = AppResources.txtConfirm;
                this.btnClose.Text = txtclose;
                listViewOptionsMenu.ItemsSource = Options;
                listViewOptionsMenu.HeightRequest = 50 * Options.Count;
                for (int a = 0; a < Options.Count; a++)
                {
                    if (Options[a].Contains("◄"))
                    {
                        OptionChoose = Options[a];
                        lblTimeChoose.Text = DefaultFadeTime.ToString();
                        // Only exactly 1 takes the singular unit. Every other value, 0 included,
                        // takes the plural.
                        if (Convert.ToInt16(lblTimeChoose.Text) == 1)
                            lblTimeChoose.Text += " " + AppResources.txtSec;
                        else
                            lblTimeChoose.Text += " " + AppResources.txtSeconds;
                        break;
                    }
                }
                OptionsMenu = Options;

            }
            catch (Exception ex)
            { }

        }
        /// <summary>
        /// Limited users in group mode get one entry, other group users get two, and non-group mode
        /// gets three, at 50 units per row.
        /// </summary>
        public CustomOptionsMenuPopup(bool IsGroup = false)
        {
            InitializeComponent();
            try
            {
                this.lblTitle.Text = AppResources.txtOptions.ToUpper();
                this.btnClose.Text = AppResources.txtClose;

                if (IsGroup)
                {
                    // Either a limited user type or a limited network permission is enough to drop
                    // the rename entry.
                    if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited || App.CurrentConfiguration.PermissionType == NetworkInfo.Typeusr.Limited)
                    {
                        listViewOptionsMenu.ItemsSource = new List<string>() { AppResources.txtMenuSelectLamp };
                        listViewOptionsMenu.HeightRequest = 50;
                    }
                    else
                    {
                        listViewOptionsMenu.ItemsSource = new List<string>() { AppResources.txtMenuSelectLamp, AppResources.txtMenuRenameGroup };
                        listViewOptionsMenu.HeightRequest = 100;
                    }
                }
                else
                {
                    listViewOptionsMenu.ItemsSource = new List<string>() { AppResources.txtMenuSaveScene, AppResources.txtMenuRenameScene, AppResources.txtMenuRenameLamp };
                    listViewOptionsMenu.HeightRequest = 150;
                }

            }
            catch (Exception ex)
            { }
        }
        #region -- Overrides --

        protected override bool OnBackButtonPressed()
        {
            // Return true if you don't want to close this popup page when a back button is pressed
            return true;
        }
        #endregion

        #region -- Public methods --

        public void OnItemSelected(Object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                OptionChoose = (String)this.listViewOptionsMenu.SelectedItem;
                // Multiplication comes before integer division, so an option starting "10" with
                // the slider at 5 of maximum 10 gives 10*5/10 = 5. If the first two characters
                // aren't numeric, Convert throws and the label keeps its previous text.
                lblTimeChoose.Text = (Convert.ToInt16(OptionChoose.Substring(0, 2)) * (int)SliderTime.Value / (int)SliderTime.Maximum).ToString();
                if (Convert.ToInt16(lblTimeChoose.Text) == 1)
                    lblTimeChoose.Text += " " + AppResources.txtSec;
                else
                    lblTimeChoose.Text += " " + AppResources.txtSeconds;
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Uses the same formula as OnItemSelected with the last chosen option, so the slider at
        /// maximum shows the option's full leading value.
        /// </summary>
        void OnTimeChoose(object sender, EventArgs e)
        {
            try
            {
                lblTimeChoose.Text = (Convert.ToInt16(OptionChoose.Substring(0, 2)) * (int)SliderTime.Value / (int)SliderTime.Maximum).ToString();
                if (Convert.ToInt16(lblTimeChoose.Text) == 1)
                    lblTimeChoose.Text += " " + AppResources.txtSec;
                else
                    lblTimeChoose.Text += " " + AppResources.txtSeconds;
            }
            catch (Exception ex)
            { }
        }
        #endregion
        /// <summary>
        /// Data joins the option text and the label text, unit included, with "#". The event is
        /// raised before the popup is popped.
        /// </summary>
        async void OnConfirm(object sender, EventArgs e)
        {
            Event = new App.EndOperationEventArgs(App.EnumEventType.EventMenuPopup);
            Event.Data = OptionChoose + "#" + lblTimeChoose.Text;
            App.RaiseEvent(this, Event);
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// Pops the popup without raising an event, so no choice is reported.
        /// </summary>
        async void OnClose(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }
    }
}
