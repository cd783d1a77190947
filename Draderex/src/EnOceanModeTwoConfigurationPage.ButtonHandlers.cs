/*
 * These are the tap handlers for the option tiles of button rows 2, 3 and 4 on the EnOcean
 * mode-two configuration page, plus handlers for the edit icons on options 2 and 3 of each row.
 * Each row acts as a single-choice group, and its selection is stored only in the tile background
 * colours. Tapping a tile gives it the bright "#88FFFFFF" background, the check image and the
 * label, dims the other two tiles to "#33FFFFFF" with their content hidden, and enables Save. The
 * edit icons pulse, record which row is being edited in a shared set of four boolean flags, and
 * then open a static scene popup (option 2) or a timed-on options popup (option 3). Every handler
 * is async void and swallows every exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    public partial class EnOceanModeTwoConfigurationPage : ContentPage
    {
        #region methods

        /// <summary>
        /// Selects option 3 in row 2 and clears options 1 and 2 of the same row. The other tile
        /// handlers follow the same steps with the roles of the three tiles swapped.
        /// </summary>
        private async void GridOpt3Button2_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The bright background is the selected marker, so tapping an already selected
                // tile does nothing: no animation runs and Save is not enabled again. The
                // background is set only after the first fade completes, so a second tap during
                // that 125 ms also passes this check and repeats the same steps.
                if (GridOpt3Button2.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    // Fades to 25% opacity over 125 ms so the swap happens while the tile is dim.
                    // The fade back at the end takes another 125 ms, about 250 ms in total.
                    await GridOpt3Button2.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt3Button2.Source = "check.png";
                    imgOpt3Button2.IsVisible = true;
                    lblOpt3Button2.IsVisible = true;
                    // Options 2 and 3 show their edit icon when selected, which makes those icons
                    // reachable only on the chosen tile. Option 1 has no edit icon, so the code
                    // never touches one for it.
                    imgEditOpt3Button2.IsVisible = true;
                    GridOpt3Button2.BackgroundColor = Color.FromHex("#88FFFFFF");

                    // The deselected tile has its image source cleared as well as hidden, so
                    // reselecting it depends on the handler setting "check.png" again.
                    imgOpt2Button2.Source = "";
                    lblOpt2Button2.IsVisible = false;
                    imgOpt2Button2.IsVisible = false;
                    imgEditOpt2Button2.IsVisible = false;
                    GridOpt2Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt1Button2.Source = "";
                    lblOpt1Button2.IsVisible = false;
                    imgOpt1Button2.IsVisible = false;
                    GridOpt1Button2.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt3Button2.FadeTo(1, 125U, Easing.CubicIn);

                    // Save is enabled only after a real change of selection. Nothing in these
                    // handlers turns it off again.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the edit icon on option 2 of row 2, which opens the static scene settings popup.
        /// </summary>
        private async void imgEditOpt2Button2_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Grows the icon to 1.3x over 50 ms, holds it for 100 ms and shrinks it back over
                // 50 ms. The popup therefore appears about 200 ms after the tap.
                await imgEditOpt2Button2.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt2Button2.ScaleTo(1.0, 50U, Easing.Linear);

                // All four rows share these four flags. Row 2 sets flag 2, row 3 sets flag 3 and
                // row 4 sets flag 4, and each clears the rest, so the flags are the only record of
                // which row started the edit.
                IsStaticSceneEditButton1 = false;
                IsStaticSceneEditButton2 = true;
                IsStaticSceneEditButton3 = false;
                IsStaticSceneEditButton4 = false;

                // The popup always receives the first lamp of the current network, whatever the
                // row. If that list is empty, the index throws, the catch swallows it and no popup
                // opens, but the flags above are already changed. The field keeps only the newest
                // popup instance.
                ScenePopup = new StaticSceneSettingsPopup(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0], true, false, false);
                await Navigation.PushPopupAsync(ScenePopup);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the edit icon on option 3 of row 2, which offers the two timed-on choices.
        /// </summary>
        private async void imgEditOpt3Button2_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt3Button2.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt3Button2.ScaleTo(1.0, 50U, Easing.Linear);

                // The timed-on flags are separate from the static scene flags, and setting them
                // leaves the static scene flags as they were.
                IsTimedOnEditButton1 = false;
                IsTimedOnEditButton2 = true;
                IsTimedOnEditButton3 = false;
                IsTimedOnEditButton4 = false;

                // Not awaited. Rows 2, 3 and 4 pass the same two choices and the same option-3
                // title, so only the timed-on flags show which row the result belongs to.
                OpenOptionsPopup(new List<string> { AppResources.txtEnOceanTimedONOpt1, AppResources.txtEnOceanTimedONOpt2 }, 
                    AppResources.txtEnOceanMode2ConfigOption3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 1 in row 3. Because option 1 has no edit icon, only its check image and
        /// label are shown.
        /// </summary>
        private async void GridOpt1Button3_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Uses the same background check as the other tiles, so repeated taps on the
                // selected tile are ignored.
                if (GridOpt1Button3.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt1Button3.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt1Button3.Source = "check.png";
                    imgOpt1Button3.IsVisible = true;
                    lblOpt1Button3.IsVisible = true;
                    GridOpt1Button3.BackgroundColor = Color.FromHex("#88FFFFFF");

                    // Hides both options 2 and 3, including their edit icons, so no edit icon
                    // stays visible in row 3 while option 1 is chosen.
                    imgOpt2Button3.Source = "";
                    lblOpt2Button3.IsVisible = false;
                    imgOpt2Button3.IsVisible = false;
                    imgEditOpt2Button3.IsVisible = false;
                    GridOpt2Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button3.Source = "";
                    lblOpt3Button3.IsVisible = false;
                    imgOpt3Button3.IsVisible = false;
                    imgEditOpt3Button3.IsVisible = false;
                    GridOpt3Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt1Button3.FadeTo(1, 125U, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 2 in row 3, which shows its edit icon for the static scene popup.
        /// </summary>
        private async void GridOpt2Button3_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt2Button3.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt2Button3.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt2Button3.Source = "check.png";
                    imgOpt2Button3.IsVisible = true;
                    lblOpt2Button3.IsVisible = true;
                    imgEditOpt2Button3.IsVisible = true;
                    GridOpt2Button3.BackgroundColor = Color.FromHex("#88FFFFFF");

                    // Option 1 only needs its image, label and background reset, since it has no
                    // edit icon.
                    imgOpt1Button3.Source = "";
                    lblOpt1Button3.IsVisible = false;
                    imgOpt1Button3.IsVisible = false;
                    GridOpt1Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button3.Source = "";
                    lblOpt3Button3.IsVisible = false;
                    imgOpt3Button3.IsVisible = false;
                    imgEditOpt3Button3.IsVisible = false;
                    GridOpt3Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt2Button3.FadeTo(1, 125U, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 3 in row 3, which shows its edit icon for the timed-on popup.
        /// </summary>
        private async void GridOpt3Button3_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt3Button3.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt3Button3.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt3Button3.Source = "check.png";
                    imgOpt3Button3.IsVisible = true;
                    lblOpt3Button3.IsVisible = true;
                    imgEditOpt3Button3.IsVisible = true;
                    GridOpt3Button3.BackgroundColor = Color.FromHex("#88FFFFFF");

                    // Hides option 2's edit icon so that only the selected tile's edit icon is
                    // visible in row 3.
                    imgOpt2Button3.Source = "";
                    lblOpt2Button3.IsVisible = false;
                    imgOpt2Button3.IsVisible = false;
                    imgEditOpt2Button3.IsVisible = false;
                    GridOpt2Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt1Button3.Source = "";
                    lblOpt1Button3.IsVisible = false;
                    imgOpt1Button3.IsVisible = false;
                    GridOpt1Button3.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt3Button3.FadeTo(1, 125U, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the static scene edit icon of row 3.
        /// </summary>
        private async void imgEditOpt2Button3_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt2Button3.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt2Button3.ScaleTo(1.0, 50U, Easing.Linear);

                // The flags are written in reverse order here, but the result is the same as in
                // the other rows: only flag 3 is true.
                IsStaticSceneEditButton4 = false;
                IsStaticSceneEditButton3 = true;
                IsStaticSceneEditButton2 = false;
                IsStaticSceneEditButton1 = false;

                // Takes the same first lamp and the same arguments as row 2, so an empty lamp list
                // has the same effect described there.
                ScenePopup = new StaticSceneSettingsPopup(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0], true, false, false);
                await Navigation.PushPopupAsync(ScenePopup);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the timed-on edit icon of row 3.
        /// </summary>
        private async void imgEditOpt3Button3_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt3Button3.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt3Button3.ScaleTo(1.0, 50U, Easing.Linear);

                // Only flag 3 ends up true, which marks row 3 as the source of the coming timed-on
                // choice.
                IsTimedOnEditButton1 = false;
                IsTimedOnEditButton2 = false;
                IsTimedOnEditButton3 = true;
                IsTimedOnEditButton4 = false;

                OpenOptionsPopup(new List<string> { AppResources.txtEnOceanTimedONOpt1, AppResources.txtEnOceanTimedONOpt2 }, AppResources.txtEnOceanMode2ConfigOption3);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 1 in row 4 and hides the edit icons of options 2 and 3.
        /// </summary>
        private async void GridOpt1Button4_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A tile that is already bright returns at once, leaving its state and the Save
                // button unchanged.
                if (GridOpt1Button4.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt1Button4.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt1Button4.Source = "check.png";
                    imgOpt1Button4.IsVisible = true;
                    lblOpt1Button4.IsVisible = true;
                    GridOpt1Button4.BackgroundColor = Color.FromHex("#88FFFFFF");

                    imgOpt2Button4.Source = "";
                    lblOpt2Button4.IsVisible = false;
                    imgOpt2Button4.IsVisible = false;
                    imgEditOpt2Button4.IsVisible = false;
                    GridOpt2Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button4.Source = "";
                    lblOpt3Button4.IsVisible = false;
                    imgOpt3Button4.IsVisible = false;
                    imgEditOpt3Button4.IsVisible = false;
                    GridOpt3Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt1Button4.FadeTo(1, 125U, Easing.CubicIn);

                    // Runs only after both fades, so Save turns on once the new selection is fully
                    // drawn.
                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 2 in row 4 and shows its edit icon.
        /// </summary>
        private async void GridOpt2Button4_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt2Button4.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt2Button4.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt2Button4.Source = "check.png";
                    imgOpt2Button4.IsVisible = true;
                    lblOpt2Button4.IsVisible = true;
                    imgEditOpt2Button4.IsVisible = true;
                    GridOpt2Button4.BackgroundColor = Color.FromHex("#88FFFFFF");

                    imgOpt1Button4.Source = "";
                    lblOpt1Button4.IsVisible = false;
                    imgOpt1Button4.IsVisible = false;
                    GridOpt1Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt3Button4.Source = "";
                    lblOpt3Button4.IsVisible = false;
                    imgOpt3Button4.IsVisible = false;
                    imgEditOpt3Button4.IsVisible = false;
                    GridOpt3Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt2Button4.FadeTo(1, 125U, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Selects option 3 in row 4 and shows its edit icon.
        /// </summary>
        private async void GridOpt3Button4_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (GridOpt3Button4.BackgroundColor != Color.FromHex("#88FFFFFF"))
                {
                    await GridOpt3Button4.FadeTo(0.25, 125U, Easing.CubicIn);

                    imgOpt3Button4.Source = "check.png";
                    imgOpt3Button4.IsVisible = true;
                    lblOpt3Button4.IsVisible = true;
                    imgEditOpt3Button4.IsVisible = true;
                    GridOpt3Button4.BackgroundColor = Color.FromHex("#88FFFFFF");

                    imgOpt2Button4.Source = "";
                    lblOpt2Button4.IsVisible = false;
                    imgOpt2Button4.IsVisible = false;
                    imgEditOpt2Button4.IsVisible = false;
                    GridOpt2Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    imgOpt1Button4.Source = "";
                    lblOpt1Button4.IsVisible = false;
                    imgOpt1Button4.IsVisible = false;
                    GridOpt1Button4.BackgroundColor = Color.FromHex("#33FFFFFF");

                    await GridOpt3Button4.FadeTo(1, 125U, Easing.CubicIn);

                    NavigationBar.IsSaveEnabled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the static scene edit icon of row 4.
        /// </summary>
        private async void imgEditOpt2Button4_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt2Button4.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt2Button4.ScaleTo(1.0, 50U, Easing.Linear);

                // Only flag 4 ends up true, the row 4 counterpart of the flags set by rows 2 and
                // 3.
                IsStaticSceneEditButton4 = true;
                IsStaticSceneEditButton3 = false;
                IsStaticSceneEditButton2 = false;
                IsStaticSceneEditButton1 = false;

                // Opens the same popup built from the first network lamp as the other rows, and it
                // fails silently the same way when the lamp list is empty.
                ScenePopup = new StaticSceneSettingsPopup(App.CurrentConfiguration.AppBllNetworkDetails.ListNwkLamps[0], true, false, false);
                await Navigation.PushPopupAsync(ScenePopup);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handles the timed-on edit icon of row 4.
        /// </summary>
        private async void imgEditOpt3Button4_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgEditOpt3Button4.ScaleTo(1.3, 50U, Easing.Linear);
                await Task.Delay(100);
                await imgEditOpt3Button4.ScaleTo(1.0, 50U, Easing.Linear);

                IsTimedOnEditButton1 = false;
                IsTimedOnEditButton2 = false;
                IsTimedOnEditButton3 = false;
                IsTimedOnEditButton4 = true;

                // Called without await with the shared choices and title, just like rows 2 and 3.
                OpenOptionsPopup(new List<string> { AppResources.txtEnOceanTimedONOpt1, AppResources.txtEnOceanTimedONOpt2 }, AppResources.txtEnOceanMode2ConfigOption3);
            }
            catch (Exception)
            {
            }
        }

        #endregion
    }
}
