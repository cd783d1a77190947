/*
 * Lets the user give each of up to four device buttons one of three actions: the first option
 * alone, the second option plus a scene name, or the third option plus a timed-on value. Which
 * option a button has is kept only as its grid's background color, "#88FFFFFF" for selected and
 * "#33FFFFFF" for not, and the check and save methods read that color back instead of a separate
 * field. Tap handlers switch the selection and enable the navigation bar's save button, while edit
 * taps set one of the IsStaticSceneEdit or IsTimedOnEdit flags and open a popup. The
 * Set...LabelText methods later use those flags to pick which label receives the returned text.
 * Saving checks every visible button, writes a fresh EnOceanModeTwoConfiguration into
 * App.ModeTwoConfiguration as "option|text" strings, and closes the modal page. With
 * NumberOfButtons equal to 2 only buttons 1 and 2 are shown, and on save their choices are copied
 * to buttons 4 and 3.
 */
using FFImageLoading.Forms;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace Draderex
{
    public partial class EnOceanModeTwoConfigurationPage : ContentPage
    {
        #region Functions

        /// <summary>
        /// Puts every option grid of all four buttons back to the unselected color. Because the
        /// check and save methods treat only "#88FFFFFF" as selected, CheckAllFields returns false
        /// after this call until an option is tapped again. Images, label visibility and label
        /// texts are left as they are.
        /// </summary>
        private void SetGridOpacity()
        {
            // The catch is empty, so if one write throws, the grids after it keep their previous
            // color.
            try
            {
                GridOpt1Button1.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt2Button1.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt3Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                GridOpt1Button2.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt2Button2.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt3Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                GridOpt1Button3.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt2Button3.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt3Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                GridOpt1Button4.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt2Button4.BackgroundColor = Color.FromHex("#33FFFFFF");
                GridOpt3Button4.BackgroundColor = Color.FromHex("#33FFFFFF");
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Set label text of the button scene
        /// </summary>
        /// <param name="strSceneName">String scene name returned from popup settings</param>
        private void SetStaticSceneLabelText(string strSceneName)
        {
            try
            {
                // The flags are tested in order and the first true one picks the label. The edit
                // handlers set one flag and clear the other three, so only one label is written.
                // With no flag set, the text is dropped.
                if (IsStaticSceneEditButton1)
                {
                    lblOpt2Button1.Text = strSceneName;
                }
                else if (IsStaticSceneEditButton2)
                {
                    lblOpt2Button2.Text = strSceneName;
                }
                else if (IsStaticSceneEditButton3)
                {
                    lblOpt2Button3.Text = strSceneName;
                }
                else if (IsStaticSceneEditButton4)
                {
                    lblOpt2Button4.Text = strSceneName;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Set label text of the timed on button
        /// </summary>
        /// <param name="strTimedOn">String timed on to show</param>
        private void SetTimedOnLabelText(string strTimedOn)
        {
            try
            {
                // Uses the same rule as the scene labels: the first true IsTimedOnEdit flag picks
                // that button's third-option label, and with no flag set nothing changes.
                if (IsTimedOnEditButton1)
                {
                    lblOpt3Button1.Text = strTimedOn;
                }
                else if (IsTimedOnEditButton2)
                {
                    lblOpt3Button2.Text = strTimedOn;
                }
                else if (IsTimedOnEditButton3)
                {
                    lblOpt3Button3.Text = strTimedOn;
                }
                else if (IsTimedOnEditButton4)
                {
                    lblOpt3Button4.Text = strTimedOn;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Shows an OptionsMenuPopup that lists ListOptions under strTitle with a close text. It is
        /// async void, so callers cannot await it, and its exceptions end in its own catch.
        /// </summary>
        private async void OpenOptionsPopup(List<string> ListOptions, string strTitle)
        {
            try
            {
                // The null check stops a second call from pushing another popup while the first
                // push is still being awaited. The field is cleared right after the push returns,
                // so it does not stay set while the popup is on screen.
                if (OptionsPopup == null)
                {
                    OptionsPopup = new OptionsMenuPopup(ListOptions, strTitle, AppResources.txtClose);
                    await Navigation.PushPopupAsync(OptionsPopup, true);
                    OptionsPopup = null;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Check if all buttons are configured with something
        /// </summary>
        /// <returns>True if all fields are configured</returns>
        private bool CheckAllFields()
        {
            try
            {
                bool bResult = false;

                // Any value other than 2 is handled as the four-button layout, matching
                // CheckNumberOfButtons. With 2 buttons only buttons 1 and 2 are checked, because
                // buttons 3 and 4 are hidden and are saved as copies of them.
                if (NumberOfButtons == 2)
                {
                    if (CheckFieldsButton1() && (CheckFieldsButton2()))
                    {
                        bResult = true;
                    }
                }
                else
                {
                    // The && chain stops at the first false result, so later buttons are not
                    // checked once one fails.
                    if (CheckFieldsButton1() && (CheckFieldsButton2()) && (CheckFieldsButton3()) && (CheckFieldsButton4()))
                    {
                        bResult = true;
                    }
                }

                return bResult;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if all fields are configured on button 1
        /// </summary>
        /// <returns>True if all fields are configured</returns>
        private bool CheckFieldsButton1()
        {
            try
            {
                bool bResult = false;

                // Options are tested in the order 1, 2, 3, and the first grid with the selected
                // color decides; the tap handlers keep at most one selected. Option 1 needs
                // nothing more, while options 2 and 3 also need text in their label. For example,
                // option 2 selected with lblOpt2Button1.Text equal to "" gives false, even if
                // option 3's hidden label still holds text.
                if (GridOpt1Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    bResult = true;
                }
                else if (GridOpt2Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    // Only the empty string is rejected, so a null Text passes this test.
                    if (lblOpt2Button1.Text != "")
                    {
                        bResult = true;
                    }
                }
                else if (GridOpt3Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt3Button1.Text != "")
                    {
                        bResult = true;
                    }
                }

                // The result is also false when no grid of the button has the selected color, as
                // right after SetGridOpacity.
                return bResult;
            }
            catch (Exception exc)
            {
                // An exception counts as not configured, so the save handler shows its error alert
                // instead of saving.
                return false;
            }
        }

        /// <summary>
        /// Check if all fields are configured on button 2
        /// </summary>
        /// <returns>True if all fields are configured</returns>
        private bool CheckFieldsButton2()
        {
            try
            {
                bool bResult = false;

                // Applies the same rule as CheckFieldsButton1 to button 2's grids and labels.
                if (GridOpt1Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    bResult = true;
                }
                else if (GridOpt2Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt2Button2.Text != "")
                    {
                        bResult = true;
                    }
                }
                else if (GridOpt3Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt3Button2.Text != "")
                    {
                        bResult = true;
                    }
                }
                return bResult;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if all fields are configured on button 3
        /// </summary>
        /// <returns>True if all fields are configured</returns>
        private bool CheckFieldsButton3()
        {
            try
            {
                bool bResult = false;

                // Applies the same rule as CheckFieldsButton1 to button 3; it is only called in
                // the four-button layout.
                if (GridOpt1Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    bResult = true;
                }
                else if (GridOpt2Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt2Button3.Text != "")
                    {
                        bResult = true;
                    }
                }
                else if (GridOpt3Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt3Button3.Text != "")
                    {
                        bResult = true;
                    }
                }

                return bResult;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if all fields are configured on button 4
        /// </summary>
        /// <returns>True if all fields are configured</returns>
        private bool CheckFieldsButton4()
        {
            try
            {
                bool bResult = false;

                // Applies the same rule as CheckFieldsButton1 to button 4; it is only called in
                // the four-button layout.
                if (GridOpt1Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    bResult = true;
                }
                else if (GridOpt2Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt2Button4.Text != "")
                    {
                        bResult = true;
                    }
                }
                else if (GridOpt3Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                {
                    if (lblOpt3Button4.Text != "")
                    {
                        bResult = true;
                    }
                }

                return bResult;
            }
            catch (Exception exc)
            {
                return false;
            }
        }

        /// <summary>
        /// Save the configured buttons
        /// </summary>
        private void SaveButtonsConfiguration()
        {
            try
            {
                // Every save replaces the previous object with a new one. A button whose grids
                // show no selection therefore keeps the new object's initial value, not the value
                // from an earlier save.
                App.ModeTwoConfiguration = new EnOceanModeTwoConfiguration();

                // In the two-button layout, button 1's choice is written to both Button1 and
                // Button4, and button 2's to both Button2 and Button3. All four entries get a
                // value when buttons 1 and 2 each have a selection.
                if (NumberOfButtons == 2)
                {
                    #region Buttons 1/4

                    // Option 1 is stored as the bare option text. Options 2 and 3 append "|" and
                    // the label text, so a scene label "Evening" is stored as the option 2 text
                    // followed by "|Evening".
                    if (GridOpt1Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption1;
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button1.Text;
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button1.Text;
                    }
                    else if (GridOpt3Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button1.Text;
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button1.Text;
                    }

                    #endregion

                    #region Buttons 2/3

                    // Button 2's choice is mirrored into Button3 in the same format.
                    if (GridOpt1Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption1;
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button2.Text;
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button2.Text;
                    }
                    else if (GridOpt3Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button2.Text;
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button2.Text;
                    }

                    #endregion
                }
                else
                {
                    #region Button 1

                    // With four buttons, each button is written to its own property, in the same
                    // string format as the two-button branch.
                    if (GridOpt1Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button1.Text;
                    }
                    else if (GridOpt3Button1.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button1 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button1.Text;
                    }

                    #endregion

                    #region Button 2

                    if (GridOpt1Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button2.Text;
                    }
                    else if (GridOpt3Button2.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button2 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button2.Text;
                    }

                    #endregion

                    #region Button 3

                    if (GridOpt1Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button3.Text;
                    }
                    else if (GridOpt3Button3.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button3 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button3.Text;
                    }

                    #endregion

                    #region Button 4

                    // Here button 4 is read from its own grids, unlike the two-button branch,
                    // where Button4 copies button 1.
                    if (GridOpt1Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set OFF
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption1;
                    }
                    else if (GridOpt2Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Scene
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption2 + "|" + lblOpt2Button4.Text;
                    }
                    else if (GridOpt3Button4.BackgroundColor == Color.FromHex("#88FFFFFF"))
                    {
                        //Set Timed On
                        App.ModeTwoConfiguration.Button4 = AppResources.txtEnOceanMode2ConfigOption3 + "|" + lblOpt3Button4.Text;
                    }

                    #endregion
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Open loading popup
        /// </summary>
        /// <param name="strText">Optional; show popup with text or not</param>
        private async Task OpenLoadingPopup(string strText = "")
        {
            try
            {
                // LoadingPopup stays set until CloseLoadingPopup clears it, so a second call while
                // the popup is open does nothing.
                if (LoadingPopup == null)
                {
                    // Both branches build the same popup, and the empty default just passes "" as
                    // the third argument. A null strText takes the first branch and is passed on
                    // as null.
                    if (strText != "")
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, strText);
                    }
                    else
                    {
                        LoadingPopup = new LoadingPopupPage(true, AppResources.txtPleaseWait, "");
                    }
                    // The field is assigned before the push is awaited, so a call that arrives
                    // during the push already sees it as set.
                    await Navigation.PushPopupAsync(LoadingPopup, true);
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Close loading popup
        /// </summary>
        private async Task CloseLoadingPopup()
        {
            try
            {
                if (LoadingPopup != null)
                {
                    // PopPopupAsync removes the topmost popup, so this must run before any other
                    // popup is pushed over the loading one.
                    await Navigation.PopPopupAsync(true);
                    // The field is cleared only after the pop, so OpenLoadingPopup can show the
                    // popup again on the next save.
                    LoadingPopup = null;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// If the device has 4 buttons or only 2
        /// </summary>
        private void CheckNumberOfButtons()
        {
            try
            {
                // Only a value of exactly 2 hides buttons 3 and 4; every other value shows all
                // four.
                if (NumberOfButtons == 2)
                {
                    GridButton1.IsVisible = true;
                    GridButton2.IsVisible = true;
                    GridButton3.IsVisible = false;
                    GridButton4.IsVisible = false;
                }
                else
                {
                    GridButton1.IsVisible = true;
                    GridButton2.IsVisible = true;
                    GridButton3.IsVisible = true;
                    GridButton4.IsVisible = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        #endregion

        #region Events

        private async void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                // Every option tap switches IsSaveEnabled on, so here it means there are
                // selections not yet saved, and the user is asked to confirm instead of leaving at
                // once.
                if (NavigationBar.IsSaveEnabled)
                {
                    // A confirmation popup is only created while AlertChoose is null.
                    if (AlertChoose == null)
                    {
                        AlertChoose = new AlertChoosePopup(AppResources.txtAttention, AppResources.txtEnOceanMode2NotSavedChangesMsg, AppResources.txtConfirm, AppResources.txtCancel);
                        await Navigation.PushPopupAsync(AlertChoose, true);
                    }
                }
                else
                {
                    // With nothing changed, the page is removed from the modal stack directly.
                    await Navigation.PopModalAsync();
                }
            }
            catch (Exception exc)
            {
            }
        }

        private async void NavigationBar_btnSave_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The loading popup is pushed first and is closed on every path, including the
                // catch, so it never stays over the page.
                await OpenLoadingPopup(AppResources.txtEnOceanConfigurationSavingInProgress);

                // Validation only reads grid colors and label texts, so it runs while the loading
                // popup is showing.
                if (CheckAllFields())
                {
                    SaveButtonsConfiguration();
                    // The loading popup is closed before PopModalAsync so it is not left on screen
                    // once this page is gone.
                    await CloseLoadingPopup();
                    await Navigation.PopModalAsync();
                }
                else
                {
                    // The loading popup is closed before the alert is pushed, because
                    // CloseLoadingPopup pops the topmost popup and would otherwise remove the
                    // alert instead.
                    await CloseLoadingPopup();

                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtErrorSavingEnOcean, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        // Clearing Alert right after the push means the guard only blocks a second
                        // alert while the push is being awaited.
                        Alert = null;
                    }
                }
            }
            catch (Exception exc)
            {
                // Closes the loading popup here too, so it does not remain after an exception.
                await CloseLoadingPopup();
            }
        }

        /// <summary>
        /// Selects option 1 for button 1 and deselects options 2 and 3. Tapping an option that is
        /// already selected does nothing, so the animation and the save flag change only on a real
        /// switch.
        /// </summary>
        private async void GridOpt1Button1_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt1Button1.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    //Animate
                    await GridOpt1Button1.FadeTo(0.25, 125, Easing.CubicIn);

                    // The grid has faded to 0.25 opacity over 125 ms. It is changed while faded
                    // and fades back to 1 afterwards, so the switch happens inside the animation.
                    imgOpt1Button1.Source = "check.png";
                    imgOpt1Button1.IsVisible = true;
                    lblOpt1Button1.IsVisible = true;
                    // Setting this color is what marks option 1 as chosen for CheckFieldsButton1
                    // and SaveButtonsConfiguration.
                    GridOpt1Button1.BackgroundColor = Color.FromHex("#88FFFFFF");

                    //Remove opt 2 & 3
                    imgOpt2Button1.Source = "";
                    // The other options' labels are only hidden and their Text is kept, so
                    // reselecting option 2 or 3 shows the earlier scene or timed-on text again.
                    lblOpt2Button1.IsVisible = false;
                    imgOpt2Button1.IsVisible = false;
                    // Option 1 has no edit image, so only options 2 and 3 hide theirs.
                    imgEditOpt2Button1.IsVisible = false;
                    GridOpt2Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button1.Source = "";
                    lblOpt3Button1.IsVisible = false;
                    imgOpt3Button1.IsVisible = false;
                    imgEditOpt3Button1.IsVisible = false;
                    GridOpt3Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    //Animate
                    await GridOpt1Button1.FadeTo(1, 125, Easing.CubicIn);

                    //Enable save button
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Selects option 2 for button 1 and shows its label and edit image so a scene can be
        /// chosen. While the label is empty, CheckFieldsButton1 returns false and saving is
        /// refused.
        /// </summary>
        private async void GridOpt2Button1_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt2Button1.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    //Animate
                    await GridOpt2Button1.FadeTo(0.25, 125, Easing.CubicIn);

                    imgOpt2Button1.Source = "check.png";
                    imgOpt2Button1.IsVisible = true;
                    lblOpt2Button1.IsVisible = true;
                    // This edit image leads to imgEditOpt2Button1_Tapped, which opens the scene
                    // popup.
                    imgEditOpt2Button1.IsVisible = true;
                    GridOpt2Button1.BackgroundColor = Color.FromHex("#88FFFFFF");

                    //Remove opt 1 & 3
                    imgOpt1Button1.Source = "";
                    lblOpt1Button1.IsVisible = false;
                    imgOpt1Button1.IsVisible = false;
                    GridOpt1Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button1.Source = "";
                    lblOpt3Button1.IsVisible = false;
                    imgOpt3Button1.IsVisible = false;
                    imgEditOpt3Button1.IsVisible = false;
                    GridOpt3Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    //Animate
                    await GridOpt2Button1.FadeTo(1, 125, Easing.CubicIn);

                    //Enable save button
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        private async void GridOpt3Button1_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Uses the same guard as options 1 and 2: tapping the already selected option
                // changes nothing and leaves the save flag as it was.
                if (GridOpt3Button1.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    //Animate
                    await GridOpt3Button1.FadeTo(0.25, 125, Easing.CubicIn);

                    imgOpt3Button1.Source = "check.png";
                    imgOpt3Button1.IsVisible = true;
                    lblOpt3Button1.IsVisible = true;
                    // The edit image for option 3 leads to imgEditOpt3Button1_Tapped, which offers
                    // the timed-on choices.
                    imgEditOpt3Button1.IsVisible = true;
                    GridOpt3Button1.BackgroundColor = Color.FromHex("#88FFFFFF");

                    //Remove opt 1 & 2
                    imgOpt2Button1.Source = "";
                    lblOpt2Button1.IsVisible = false;
                    imgOpt2Button1.IsVisible = false;
                    imgEditOpt2Button1.IsVisible = false;
                    GridOpt2Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt1Button1.Source = "";
                    lblOpt1Button1.IsVisible = false;
                    imgOpt1Button1.IsVisible = false;
                    GridOpt1Button1.BackgroundColor = Color.FromHex("#33FFFFFF");

                    //Animate
                    await GridOpt3Button1.FadeTo(1, 125, Easing.CubicIn);

                    //Enable save button
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Pulses the edit image, marks button 1 as the target for the scene name and opens a
        /// StaticSceneSettingsPopup for LampMaster. SetStaticSceneLabelText later uses these flags
        /// to write the chosen name into lblOpt2Button1.
        /// </summary>
        private async void imgEditOpt2Button1_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The image scales to 1.3 in 50 ms, holds for 100 ms and returns to 1 in 50 ms,
                // about 200 ms in all before the popup opens.
                await imgEditOpt2Button1.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt2Button1.ScaleTo(1, 50, Easing.Linear);

                // All four flags are written so that only button 1 is the target, even if an
                // earlier edit on another button left its flag set.
                IsStaticSceneEditButton1 = true;
                IsStaticSceneEditButton2 = false;
                IsStaticSceneEditButton3 = false;
                IsStaticSceneEditButton4 = false;

                //Open static scene settings popup
                ScenePopup = new StaticSceneSettingsPopup(LampMaster, true, false, false);
                // Unlike OpenOptionsPopup, there is no null check, so each tap creates and pushes
                // a new scene popup.
                await Navigation.PushPopupAsync(ScenePopup, true);
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Pulses the edit image, makes button 1 the target of SetTimedOnLabelText, and offers the
        /// two timed-on choices under the option 3 title.
        /// </summary>
        private async void imgEditOpt3Button1_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt3Button1.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt3Button1.ScaleTo(1, 50, Easing.Linear);

                // Each flag is reset so SetTimedOnLabelText, which takes the first true flag,
                // writes only into lblOpt3Button1.
                IsTimedOnEditButton1 = true;
                IsTimedOnEditButton2 = false;
                IsTimedOnEditButton3 = false;
                IsTimedOnEditButton4 = false;

                // OpenOptionsPopup is async void and is not awaited, so this handler returns while
                // the popup is still being pushed.
                OpenOptionsPopup(new List<string>() { AppResources.txtEnOceanTimedONOpt1, AppResources.txtEnOceanTimedONOpt2 }, AppResources.txtEnOceanMode2ConfigOption3);
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Does for button 2 what GridOpt1Button1_Tapped does for button 1: selects option 1 and
        /// deselects options 2 and 3.
        /// </summary>
        private async void GridOpt1Button2_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt1Button2.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    //Animate
                    await GridOpt1Button2.FadeTo(0.25, 125, Easing.CubicIn);

                    imgOpt1Button2.Source = "check.png";
                    imgOpt1Button2.IsVisible = true;
                    lblOpt1Button2.IsVisible = true;
                    // CheckFieldsButton2 and SaveButtonsConfiguration read this color. In the
                    // two-button layout the same choice is also stored for button 3.
                    GridOpt1Button2.BackgroundColor = Color.FromHex("#88FFFFFF");

                    //Remove opt 2 & 3
                    imgOpt2Button2.Source = "";
                    lblOpt2Button2.IsVisible = false;
                    imgOpt2Button2.IsVisible = false;
                    imgEditOpt2Button2.IsVisible = false;
                    GridOpt2Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button2.Source = "";
                    lblOpt3Button2.IsVisible = false;
                    imgOpt3Button2.IsVisible = false;
                    imgEditOpt3Button2.IsVisible = false;
                    GridOpt3Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    //Animate
                    await GridOpt1Button2.FadeTo(1, 125, Easing.CubicIn);

                    //Enable save button
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }

        /// <summary>
        /// Does for button 2 what GridOpt2Button1_Tapped does for button 1. The label text of a
        /// deselected option is kept and shows again when that option is reselected.
        /// </summary>
        private async void GridOpt2Button2_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt2Button2.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    //Animate
                    await GridOpt2Button2.FadeTo(0.25, 125, Easing.CubicIn);

                    imgOpt2Button2.Source = "check.png";
                    imgOpt2Button2.IsVisible = true;
                    lblOpt2Button2.IsVisible = true;
                    imgEditOpt2Button2.IsVisible = true;
                    // Selecting option 2 does not fill the scene label, so saving fails until text
                    // has been set in lblOpt2Button2.
                    GridOpt2Button2.BackgroundColor = Color.FromHex("#88FFFFFF");

                    //Remove opt 1 & 3
                    imgOpt1Button2.Source = "";
                    lblOpt1Button2.IsVisible = false;
                    imgOpt1Button2.IsVisible = false;
                    GridOpt1Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button2.Source = "";
                    lblOpt3Button2.IsVisible = false;
                    imgOpt3Button2.IsVisible = false;
                    imgEditOpt3Button2.IsVisible = false;
                    GridOpt3Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    //Animate
                    await GridOpt2Button2.FadeTo(1, 125, Easing.CubicIn);

                    //Enable save button
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception exc)
            {
            }
        }
        #endregion
    }
}
