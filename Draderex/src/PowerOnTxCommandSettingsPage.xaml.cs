/*
 * Drives a settings page that builds one power-on transmit command from an effect choice, a
 * destination choice and an optional delay, then sends it and stores it in the current network
 * configuration. Selection state is held only in the grids' background colours: "#88FFFFFF" marks
 * the chosen tile and "#33FFFFFF" an unchosen one, and validation and value extraction read those
 * colours back. Tap handlers switch tiles within the effect group (Dimmer, Scene, On, Off) or the
 * destination group (SingleLamp, Groups, Broadcast) and enable Save. Edit icons open pickers, and
 * saving validates, assigns an ID, sends over BLE and persists on success.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Plugin.BLE.Abstractions.EventArgs;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    /// <summary>
    /// This class contains all method and logic of PowerOnTxCommand Settings page .
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PowerOnTxCommandSettingsPage : ContentPage
    {
        /// <summary>
        /// This method is called when the user taps on dimmer selection grid.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        async void GridDimmer_Tapped(object sender, EventArgs e)
        {
            // Exceptions here and in every handler below are turned into a string held in a local
            // and go no further, so a failure leaves the page as it was at that point.
            try
            {
                // Tapping a tile that already has the selected colour does nothing: no animation,
                // and Save is left as it is.
                if(GridDimmer.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    // The tile dims to 0.25 opacity over 125 ms while its siblings are restyled,
                    // then fades back to full opacity at the end.
                    await GridDimmer.FadeTo(0.25, 125, Easing.CubicIn);
                    imgDimmer.Source = "check.png";
                    lblDimmer.IsVisible = true;
                    imgEditDimmer.IsVisible = true;
                    GridDimmer.BackgroundColor = Color.FromHex("#88FFFFFF");
                    // Clearing the other effect tiles keeps exactly one effect selected, which the
                    // colour checks in the validation and value methods depend on.
                    imgOn.Source = "";
                    lblOn.IsVisible = false;
                    GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgOff.Source = "";
                    lblOff.IsVisible = false;
                    GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgScene.Source = "";
                    lblScene.IsVisible = false;
                    // Hiding the scene edit icon also makes imgEditScene_Tapped ignore taps,
                    // because that handler only acts while the icon is visible.
                    imgEditScene.IsVisible = false;
                    GridScene.BackgroundColor = Color.FromHex("#33FFFFFF");
                    await GridDimmer.FadeTo(1, 125, Easing.CubicIn);

                    // Save stays disabled from SetNavBarProperty until the user makes a first
                    // selection.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Handles a tap on the Scene tile. It mirrors the Dimmer handler: it selects Scene, shows
        /// its label and edit icon, and clears Dimmer, On and Off.
        /// </summary>
        async void GridScene_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The same guard as in the Dimmer handler, so tapping an already selected tile
                // changes nothing.
                if(GridScene.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridScene.FadeTo(0.25, 125, Easing.CubicIn);
                    imgScene.Source = "check.png";
                    lblScene.IsVisible = true;
                    imgEditScene.IsVisible = true;
                    GridScene.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgOn.Source = "";
                    lblOn.IsVisible = false;
                    GridOn.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgOff.Source = "";
                    lblOff.IsVisible = false;
                    GridOff.BackgroundColor = Color.FromHex("#33FFFFFF");
                    // Hiding lblDimmer matters for validation, which accepts a Dimmer or Scene
                    // effect by testing whichever of the two labels is visible and non-empty.
                    imgDimmer.Source = "";
                    lblDimmer.IsVisible = false;
                    imgEditDimmer.IsVisible = false;
                    GridDimmer.BackgroundColor = Color.FromHex("#33FFFFFF");
                    // Fades the Scene tile back to full opacity after the 0.25 dip started above.
                    await GridScene.FadeTo(1, 125, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Any exception is held as a string in a local and is not reported to the user.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Opens the dimmer level picker. The options are ten steps from 10% to 100%, and the title
        /// is shown in upper case.
        /// </summary>
        async void imgEditDimmer_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The icon is visible only while Dimmer is the selected effect, so this guard
                // ignores taps in any other state.
                if (imgEditDimmer.IsVisible == true)
                {
                    // A short pulse gives feedback: the icon scales to 1.3 in 50 ms, holds for 100
                    // ms, then returns to 1 in 50 ms, about 200 ms in all before the popup opens.
                    await imgEditDimmer.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgEditDimmer.ScaleTo(1, 50, Easing.Linear);

                    OptionsMenuPopup Popup = new OptionsMenuPopup(new List<string> { "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%", "100%" }, AppResources.txtSelectDimmer.ToUpper(), AppResources.txtCancel);
                    // Only the popup is pushed here. Nothing in this handler writes the chosen
                    // level back to lblDimmer.
                    await Navigation.PushPopupAsync(Popup);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the animation or the popup push are kept in a local and not
                // shown.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Opens the static scene settings popup, but only while Scene is the selected effect.
        /// </summary>
        async void imgEditScene_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (imgEditScene.IsVisible == true)
                {
                    // This is the same 1.3x pulse used by the other edit icons before their popups
                    // open.
                    await imgEditScene.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgEditScene.ScaleTo(1, 50, Easing.Linear);

                    // The popup is built with the flag set to true, and the handler does not set
                    // lblScene itself.
                    StaticSceneSettingsPopup Popup = new StaticSceneSettingsPopup(true);
                    await Navigation.PushPopupAsync(Popup);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Handles a tap on the single-lamp destination tile. It selects that tile and clears
        /// Groups and Broadcast, using the same colour guard and fade as the effect tiles.
        /// </summary>
        async void GridSingleLamp_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tapping an already selected destination tile does nothing.
                if(GridSingleLamp.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridSingleLamp.FadeTo(0.25, 125, Easing.CubicIn);
                    imgSingleLamp.Source = "check.png";
                    lblSingleLamp.IsVisible = true;
                    imgEditSingleLamp.IsVisible = true;
                    GridSingleLamp.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgGroups.Source = "";
                    lblGroups.IsVisible = false;
                    // Hiding the groups edit icon makes imgEditGroups_Tapped ignore taps until
                    // Groups is selected again.
                    imgEditGroups.IsVisible = false;
                    GridGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgBroadcast.Source = "";
                    lblBroadcast.IsVisible = false;
                    GridBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
                    await GridSingleLamp.FadeTo(1, 125, Easing.CubicIn);

                    // Any change of destination enables Save, even if no lamp has been picked yet.
                    // Validation catches the missing value when saving.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Handles a tap on the Groups tile. It selects Groups, shows its label and edit icon, and
        /// clears SingleLamp and Broadcast.
        /// </summary>
        async void GridGroups_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tapping the tile when it is already selected does nothing.
                if(GridGroups.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridGroups.FadeTo(0.25, 125, Easing.CubicIn);
                    imgGroups.Source = "check.png";
                    lblGroups.IsVisible = true;
                    imgEditGroups.IsVisible = true;
                    GridGroups.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgSingleLamp.Source = "";
                    lblSingleLamp.IsVisible = false;
                    // Hiding lblSingleLamp leaves lblGroups as the only destination label that
                    // validation can see.
                    imgEditSingleLamp.IsVisible = false;
                    GridSingleLamp.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgBroadcast.Source = "";
                    lblBroadcast.IsVisible = false;
                    GridBroadcast.BackgroundColor = Color.FromHex("#33FFFFFF");
                    await GridGroups.FadeTo(1, 125, Easing.CubicIn);

                    // Enables Save now that a destination has been chosen.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Handles a tap on the Broadcast tile. Broadcast has no edit icon, because it needs no
        /// further choice.
        /// </summary>
        async void GridBroadcast_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tapping the tile when it is already selected does nothing.
                if(GridBroadcast.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridBroadcast.FadeTo(0.25, 125, Easing.CubicIn);
                    imgBroadcast.Source = "check.png";
                    lblBroadcast.IsVisible = true;
                    // Once Broadcast has the selected colour, CheckIfAllFieldsHasBeenInserted
                    // accepts the destination without looking at any label.
                    GridBroadcast.BackgroundColor = Color.FromHex("#88FFFFFF");
                    imgSingleLamp.Source = "";
                    lblSingleLamp.IsVisible = false;
                    imgEditSingleLamp.IsVisible = false;
                    GridSingleLamp.BackgroundColor = Color.FromHex("#33FFFFFF");
                    imgGroups.Source = "";
                    lblGroups.IsVisible = false;
                    imgEditGroups.IsVisible = false;
                    GridGroups.BackgroundColor = Color.FromHex("#33FFFFFF");
                    // Fades the Broadcast tile back to full opacity after the 0.25 dip started
                    // above.
                    await GridBroadcast.FadeTo(1, 125, Easing.CubicIn);

                    // Choosing Broadcast alone is enough for a valid destination, so Save is
                    // enabled.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Sets or picks the single target lamp, depending on how many lamps the current network
        /// holds.
        /// </summary>
        async void imgEditSingleLamp_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The icon is visible only while SingleLamp is selected, so taps in any other
                // state are ignored.
                if (imgEditSingleLamp.IsVisible == true)
                {
                    await imgEditSingleLamp.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgEditSingleLamp.ScaleTo(1, 50, Easing.Linear);

                    // Exactly one lamp means there is no choice to make: the user is told, and
                    // that lamp's name is filled in. With zero lamps, neither branch runs and
                    // nothing happens.
                    if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count == 1)
                    {
                        // The Alert field is non-null only while an alert is being pushed, which
                        // stops two alerts from stacking. It is cleared once the push completes,
                        // so later alerts can appear.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPowerOnTxCommandOnlyOneSingleLamp, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        // The label is set after the alert, so it is filled in even when another
                        // alert was already showing and this one was skipped.
                        lblSingleLamp.Text = App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0].LampName;
                    }
                    else if (App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps.Count > 1)
                    {
                        // With two or more lamps the selection popup is opened, and the flag false
                        // is passed to it here.
                        DestinationDynamicSceneSelectionPopup Popup = new DestinationDynamicSceneSelectionPopup(false);
                        await Navigation.PushPopupAsync(Popup);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// Sets or picks the target group. Unlike the lamp case, it warns the user when the network
        /// has no groups at all.
        /// </summary>
        async void imgEditGroups_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The icon is visible only while Groups is the selected destination.
                if (imgEditGroups.IsVisible == true)
                {
                    await imgEditGroups.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await imgEditGroups.ScaleTo(1, 50, Easing.Linear);

                    // With one group, the user is told and the label is set from the first group
                    // ID. GetFirstGroupId is indexed at [0], so it returns an indexable
                    // collection.
                    if (App.CurrentConfiguration.GetGroupCount() == 1)
                    {
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPowerOnTxCommandOnlyOneGroup, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                        var ID = App.CurrentConfiguration.GetFirstGroupId();
                        lblGroups.Text = App.CurrentConfiguration.GetGroupName(ID[0]);
                    }
                    else if (App.CurrentConfiguration.GetGroupCount() > 1)
                    {
                        // With two or more groups the same selection popup is opened, this time
                        // with the flag true.
                        DestinationDynamicSceneSelectionPopup Popup = new DestinationDynamicSceneSelectionPopup(true);
                        await Navigation.PushPopupAsync(Popup);
                    }
                    else
                    {
                        // A group count of zero or below lands here and only shows the no-groups
                        // alert, leaving lblGroups unchanged.
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtNotAvaiableGroups, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is called when the enable/disable toggle changes.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">E.</param>
        void swEnableDisable_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // This runs on every property change of the switch, not only on toggling. It
            // re-applies the full styling from IsToggled each time, so repeated calls are
            // harmless.
            try
            {
                // When enabled, the delay labels and arrows are shown at full opacity and the plus
                // and minus tap boxes accept input. When disabled, everything is dimmed to 0.5 and
                // the boxes are turned off, so the delay cannot be edited.
                if (swEnableDisable.IsToggled == true)
                {
                    lblHH.Opacity = 1;
                    lblMM.Opacity = 1;
                    lblSS.Opacity = 1;
                    imgHHPlus.Opacity = 1;
                    imgMMPlus.Opacity = 1;
                    imgSSPlus.Opacity = 1;
                    imgHHLess.Opacity = 1;
                    imgMMLess.Opacity = 1;
                    imgSSLess.Opacity = 1;
                    boxHHPlus.IsEnabled = true;
                    boxMMPlus.IsEnabled = true;
                    boxSSPlus.IsEnabled = true;
                    boxHHLess.IsEnabled = true;
                    boxMMLess.IsEnabled = true;
                    boxSSLess.IsEnabled = true;
                }
                else
                {
                    lblHH.Opacity = 0.5;
                    lblMM.Opacity = 0.5;
                    lblSS.Opacity = 0.5;
                    imgHHPlus.Opacity = 0.5;
                    imgMMPlus.Opacity = 0.5;
                    imgSSPlus.Opacity = 0.5;
                    imgHHLess.Opacity = 0.5;
                    imgMMLess.Opacity = 0.5;
                    imgSSLess.Opacity = 0.5;
                    boxHHPlus.IsEnabled = false;
                    boxMMPlus.IsEnabled = false;
                    boxSSPlus.IsEnabled = false;
                    boxHHLess.IsEnabled = false;
                    boxMMLess.IsEnabled = false;
                    boxSSLess.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to set navigation bar properties.
        /// </summary>
        void SetNavBarProperty()
        {
            // Shows the title, subtitle, back and Save buttons and hides the logo, hamburger and
            // cancel buttons.
            try
            {
                NavigationBar.Title = AppResources.titlePowerOnTxCommand;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = true;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsCancelVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsSaveVisible = true;
                // Save starts disabled and is enabled only by the tap handlers above.
                NavigationBar.IsSaveEnabled = false;

                // The subtitle shows the network name, or an error text when no configuration is
                // loaded.
                if (App.CurrentConfiguration != null)
                {
                    NavigationBar.Subtitle = App.CurrentConfiguration.NetworkName;
                }
                else
                {
                    NavigationBar.Subtitle = AppResources.txtError_006;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to set label text.
        /// </summary>
        void SetLabelText()
        {
            // Fills the page's static labels from localised resources, with several tile titles in
            // upper case.
            try
            {
                lblTitleEffect.Text = AppResources.txtEffect;
                lblTitleDimmer.Text = AppResources.txtTitleDimmer.ToUpper();
                lblTitleScene.Text = AppResources.txtStaticScene1.ToUpper();
                // GetEffectValue returns lblTitleOn or lblTitleOff text as the effect, so these
                // labels must be set before saving.
                lblTitleOn.Text = AppResources.txtScene_4_ON;
                lblTitleOff.Text = AppResources.txtScene_4_OFF;
                lblEnableDisable.Text = AppResources.txtEnableDisable;
                lblTitleSingleLamp.Text = AppResources.txtDynamicSceneLamp.ToUpper();
                lblTitleGroups.Text = AppResources.txtDynamicSceneGroup.ToUpper();
                // GetDestinationValue returns this label's text for Broadcast, so it becomes part
                // of the saved command.
                lblTitleBroadcast.Text = AppResources.txtDynamicSceneNwk.ToUpper();
                lblTitleDestination.Text = AppResources.txtDestination;
                lblTitleDelayTime.Text = AppResources.txtDelayTime;
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method check the grid row height assigned to footer grid, based on the OS.
        /// </summary>
        void SetFooterGridRowHeight()
        {
            try
            {
                // Android gets no footer spacing, an iPhone X model gets a 20-unit row, and any
                // other device gets 0.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    FooterGridRow.Height = 20;
                }
                else
                {
                    FooterGridRow.Height = 0;
                }
            }
            catch(Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to set delay default time.
        /// </summary>
        void SetDelayDefaultTime()
        {
            try
            {
                // The default delay is 10 seconds, split below into hours, minutes and seconds
                // with integer arithmetic.
                string DefaultDelayTime = "10";

                // For 10: 10/3600 = 0 gives "0h", 10%3600/60 = 0 gives "0m", and 10%3600%60 = 10
                // gives "10s". For 3725 the result would be "1h", "2m" and "5s".
                lblHH.Text = Convert.ToInt32(DefaultDelayTime) / 3600 + "h";
                lblMM.Text = Convert.ToInt32(DefaultDelayTime) % 3600 / 60 + "m";
                lblSS.Text = Convert.ToInt32(DefaultDelayTime) % 3600 % 60 + "s";
            }
            catch(Exception ex)
            {
                // A failed conversion leaves the labels as they were.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to set label's font size, based on OS.
        /// </summary>
        void SetLabelFontSizeBasedOnOs()
        {
            try
            {
                // Smaller 13-point tile titles are used only on iOS devices that are not an iPhone
                // X. Other devices keep the sizes from the markup.
                if (Device.RuntimePlatform == "iOS" && App.IosModel != App.ModelsIos.Iphone_X)
                {
                    lblTitleOn.FontSize = 13;
                    lblTitleOff.FontSize = 13;
                    lblTitleDimmer.FontSize = 13;
                    lblTitleScene.FontSize = 13;
                    lblTitleSingleLamp.FontSize = 13;
                    lblTitleGroups.FontSize = 13;
                    lblTitleBroadcast.FontSize = 13;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to check if all fields has been inserted.
        /// </summary>
        /// <returns><c>true</c>, if all fields has been inserted <c>false</c> otherwise.</returns>
        bool CheckIfAllFieldsHasBeenInserted()
        {
            // When the delay switch is off, the method returns true without checking any
            // selection.
            try
            {
                bool EffectOk = false;
                bool DestinationOk = false;

                if(swEnableDisable.IsToggled == true)
                {
                    // On or Off needs no further value. Dimmer or Scene needs its label visible
                    // and non-empty, and the tap handlers show only the selected one's label. If
                    // no effect tile is selected, EffectOk stays false.
                    if(GridOn.BackgroundColor == Color.FromHex("#88FFFFFF") || GridOff.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        EffectOk = true;
                    }
                    else if(GridDimmer.BackgroundColor == Color.FromHex("#88FFFFFF") || GridScene.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if((lblDimmer.IsVisible == true && lblDimmer.Text != "") || (lblScene.IsVisible == true && lblScene.Text != ""))
                        {
                            EffectOk = true;
                        }
                        else
                        {
                            EffectOk = false;
                        }
                    }

                    // Broadcast needs no further value. SingleLamp or Groups needs its visible
                    // label to be non-empty. If no destination is selected, DestinationOk stays
                    // false.
                    if(GridBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        DestinationOk = true;
                    }
                    else if(GridSingleLamp.BackgroundColor == Color.FromHex("#88FFFFFF") || GridGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        if((lblSingleLamp.IsVisible == true && lblSingleLamp.Text != "") || (lblGroups.IsVisible == true && lblGroups.Text != ""))
                        {
                            DestinationOk = true;
                        }
                        else
                        {
                            DestinationOk = false;
                        }
                    }

                    // Both the effect and the destination must pass for the method to return true.
                    if(EffectOk == true && DestinationOk == true)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return true;
                }
                
            }
            catch (Exception ex)
            {
                // An exception counts as invalid, so saving is refused.
                string msg = ex.ToString();
                return false;
            }
        }
        /// <summary>
        /// This method is used to get effect value.
        /// </summary>
        /// <returns>The effect value.</returns>
        string GetEffectValue()
        {
            try
            {
                // The tiles are checked in this order: On, Off, Dimmer, Scene. The first one with
                // the selected colour decides the result.
                if (GridOn.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    return lblTitleOn.Text;
                }
                else if (GridOff.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    return lblTitleOff.Text;
                }
                else if (GridDimmer.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblDimmer.IsVisible == true && lblDimmer.Text != "")
                    {
                        // The result is the dimmer resource title, then ": ", then the label text.
                        // An unset label gives "".
                        return AppResources.txtTitleDimmer + ": " + lblDimmer.Text;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (GridScene.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblScene.IsVisible == true && lblScene.Text != "")
                    {
                        // The result is the static scene title, then ": ", then the scene label
                        // text.
                        return AppResources.txtStaticScene1 + ": " + lblScene.Text;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    // If no effect is selected, or an exception occurs, the result is an empty
                    // string.
                    return "";
                }
            }
            catch(Exception ex)
            {
                string msg = ex.ToString();
                return "";
            }
        }
        /// <summary>
        /// This method is used to get destination value.
        /// </summary>
        /// <returns>The destination value.</returns>
        string GetDestinationValue()
        {
            try
            {
                // The tiles are checked in this order: SingleLamp, Groups, Broadcast. A lamp or
                // group result is the resource prefix, then ": ", then the label text.
                if (GridSingleLamp.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblSingleLamp.IsVisible == true && lblSingleLamp.Text != "")
                    {
                        return AppResources.txtLamp + ": " + lblSingleLamp.Text;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (GridGroups.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblGroups.IsVisible == true && lblGroups.Text != "")
                    {
                        return AppResources.txtGroup + ": " + lblGroups.Text;
                    }
                    else
                    {
                        return "";
                    }
                }
                else if (GridBroadcast.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    // Broadcast returns its tile title as shown, with no prefix.
                    return lblTitleBroadcast.Text;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                string msg = ex.ToString();
                // An exception gives an empty destination.
                return "";
            }
        }
        /// <summary>
        /// This method is used to get delay time value in seconds.
        /// </summary>
        /// <returns>The delay time value in seconds.</returns>
        int GetDelayTimeValueInSec()
        {
            // Rebuilds the delay by dropping each label's one-character unit suffix and parsing
            // the rest. For "1h", "2m" and "5s" the result is 5 + 2*60 + 1*3600 = 3725.
            try
            {
                int Value = 0;

                // An empty label is skipped, so it adds 0 to the total.
                if (lblSS.Text != "")
                {
                    Value = Value + Convert.ToInt32(lblSS.Text.Substring(0, lblSS.Text.Length - 1));
                }
                if (lblMM.Text != "")
                {
                    Value = Value + (Convert.ToInt32(lblMM.Text.Substring(0, lblMM.Text.Length - 1)) * 60);
                }
                if (lblHH.Text != "")
                {
                    Value = Value + (Convert.ToInt32(lblHH.Text.Substring(0, lblHH.Text.Length - 1)) * 3600);
                }

                return Value;
            }
            catch (Exception ex)
            {
                // A label that cannot be parsed after the suffix is dropped makes the whole delay
                // 0, not a partial sum.
                string msg = ex.ToString();
                return 0;
            }
        }
        /// <summary>
        /// This method is used to save power on/tx command.
        /// </summary>
        async void SavePowerOnTxCommand()
        {
            try
            {
                // If validation fails, the else branch below closes the top popup, clears
                // LoadingPopup and shows the missing-value alert.
                if (CheckIfAllFieldsHasBeenInserted())
                {
                    // The new ID is one more than the number of commands held by all drivers of
                    // all lamps in CurrentNetwork. For example, drivers holding 1 and 2 commands
                    // give ID 4.
                    int PowerOnTxCmdCount = 0;
                    Power = new PowerOnTxCommand();

                    foreach (LampDetails Lamp in CurrentNetwork.AppBllNetworkDetails.ListNwkLamps)
                    {
                        foreach (LampDriverDetails Driver in Lamp.ListLampDrivers)
                        {
                            if (Driver.ListDriverPowerOnTxCommands.Count > 0)
                            {
                                PowerOnTxCmdCount = PowerOnTxCmdCount + Driver.ListDriverPowerOnTxCommands.Count;
                            }
                        }
                    }

                    Power.IDPowerOnTxCommand = PowerOnTxCmdCount + 1;
                    // A disabled switch saves a delay of 0, whatever the delay labels show.
                    if(swEnableDisable.IsToggled == true)
                    {
                        Power.DelayTime = GetDelayTimeValueInSec();
                    }
                    else
                    {
                        Power.DelayTime = 0;
                    }
                    Power.Effect = GetEffectValue();
                    Power.Destination = GetDestinationValue();
                    // The master lamp's name is copied from LampMaster, so LampMaster must be set
                    // before saving.
                    Power.Master = LampMaster.LampName;

                    // The flag is reset before sending, so a stale success from an earlier save
                    // cannot be taken as a result. The awaited send routine is what sets it.
                    IsPowerOnTxCommandSaved = false;
                    await SendAndReadCommandForPowerOnTxCommand();
                    if(IsPowerOnTxCommandSaved == true)
                    {
                        // The network is updated only after the device confirms the command. The
                        // configuration string is then rebuilt, compressed and saved, and the
                        // network list is saved afterwards.
                        AddNewPowerOnTxCommandToCurrentNetwork(Power);
                        App.CurrentConfiguration.UpdateConfigurationString();
                        await App.Settings.SaveCompressionConfigurationFile(App.CurrentConfiguration.IDNetwork, App.CurrentConfiguration.ConfigurationString);
                        // The cloud refresh check runs only for users with cloud enabled.
                        if (App.CurrentUser.CloudEnabled == true)
                        {
                            App.CurrentConfiguration.CheckForCloudRefresh();
                        }
                        App.Settings.SaveListNetworks();
                        App.Settings.CheckIfRefreshcloud(App.CurrentConfiguration.IDNetwork);
                        // The top popup is closed and LoadingPopup cleared before the success
                        // alert is pushed. The failure and validation branches do the same, so
                        // each path closes one popup.
                        await Navigation.PopPopupAsync();
                        LoadingPopup = null;

                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtPowerOnTxCommandSavedCorrectly, false, true, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                    else
                    {
                        // When the device does not confirm the command, nothing is added to the
                        // configuration and only the failure alert is shown.
                        await Navigation.PopPopupAsync();
                        LoadingPopup = null;
                        if (Alert == null)
                        {
                            Alert = new AlertPopup(AppResources.txtOperationFailed, AppResources.txtPowerOnTxCommandSavedFailed, false, false, false);
                            await Navigation.PushPopupAsync(Alert);
                            Alert = null;
                        }
                    }
                }
                else
                {
                    await Navigation.PopPopupAsync();
                    LoadingPopup = null;
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtPowerOnTxCommandValueMissing, false, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported, so a failure part way
                // through can leave popups open.
                string msg = ex.ToString();
            }
        }
        /// <summary>
        /// This method is used to send the power on/tx command to the lamp.
        /// </summary>
        /// <param name="Power">Power.</param>
        async Task SendCommandForPowerOnTxCommand(PowerOnTxCommand Power)
        {
            // The delay time is sent first on every call. The two effect parts and the destination
            // follow in that fixed order only when the switch is on.
            try
            {
                await SendDelayTimeForPowerOnTxCommand(Power);

                if(swEnableDisable.IsToggled == true)
                {
                    await SendEffect1ForPowerOnTxCommand(Power);
                    await SendEffect2ForPowerOnTxCommand(Power);
                    await SendDestinationForPowerOnTxCommand(Power);
                }

                // CheckReadValue runs after all the sends, whether or not the switch is on.
                CheckReadValue();
            }
            catch (Exception ex)
            {
                // Exceptions are held in a local string and not reported.
                string msg = ex.ToString();
            }
        }
    }
}
