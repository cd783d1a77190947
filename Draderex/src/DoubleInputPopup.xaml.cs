/*
 * Shows a modal popup with two text entries and hands both values back through the app-wide
 * RaiseEvent call. Each of the three constructors sets the side margin by device type, the title,
 * an optional message line and whether the two strings appear as placeholders or prefilled text.
 * The longer constructors can also shrink the fonts and show a caption above each entry. Tapping
 * OK raises EventInputPopup with both trimmed entries joined by "|", then pops the popup. Tapping
 * close raises EventCloseInputPopup with empty data, then pops it. Background taps and the back
 * button do not close it.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Extensions;
using static Draderex.App;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DoubleInputPopup : PopupPage
    {
        /// <summary>
        /// Holds the arguments of the most recent button event; a new instance is created on every
        /// tap.
        /// </summary>
        EndOperationEventArgs Event;
        public DoubleInputPopup(string strTitle, string strMessage1, string strMessage2, bool IsTextVisible, string strtxt, bool CopyText = false)
        {
            InitializeComponent();
            // Phones get a 50-unit side margin and every other idiom gets 150, so the popup is
            // narrower relative to larger screens.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitleInput.Text = strTitle;

            if (IsTextVisible)
            {
                lblText.IsVisible = true;
                lblText.Text = strtxt;
            }else
            {
                lblText.IsVisible = false;
            }
            // When CopyText is false the strings are hints that disappear as the user types; when
            // true they are real text, so OK returns them unchanged unless edited.
            if (!CopyText)
            {
                txtInputEntry1.Placeholder = strMessage1;
                txtInputEntry2.Placeholder = strMessage2;
            }
            else
            {
                txtInputEntry1.Text = strMessage1;
                txtInputEntry2.Text = strMessage2;
            }
            // A local user with an empty network list gets no close button, so OK is the only way
            // to dismiss the popup.
            if (App.CurrentUser.Usertype == AppUser.Typeusr.Local && App.Networks.ListNetwork.Count == 0)
            {
                imgClose.IsVisible = false;
            }
            
        }
        /// <summary>
        /// Same as the first constructor, plus the IsCustom switch applied after the common setup.
        /// </summary>
        public DoubleInputPopup(string strTitle, string strMessage1, string strMessage2, bool IsCustom, bool IsTextVisible, string strtxt, bool CopyText = false)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitleInput.Text = strTitle;

            if (IsTextVisible)
            {
                lblText.IsVisible = true;
                lblText.Text = strtxt;
            }
            else
            {
                lblText.IsVisible = false;
            }
            if (!CopyText)
            {
                txtInputEntry1.Placeholder = strMessage1;
                txtInputEntry2.Placeholder = strMessage2;
            }
            else
            {
                txtInputEntry1.Text = strMessage1;
                txtInputEntry2.Text = strMessage2;
            }
            if (App.CurrentUser.Usertype == AppUser.Typeusr.Local && App.Networks.ListNetwork.Count == 0)
            {
                imgClose.IsVisible = false;
            }

            // Compact layout: a 14-point centred title with 25-unit side margins and 12-point
            // entries.
            if (IsCustom)
            {
                lblTitleInput.FontSize = 14;
                lblTitleInput.HorizontalTextAlignment = TextAlignment.Center;
                txtInputEntry1.FontSize = 12;
                txtInputEntry2.FontSize = 12;
                lblTitleInput.Margin = new Thickness(25, 0, 25, 0);
            }

        }

        /// <summary>
        /// Adds optional captions for the two entries on top of the IsCustom constructor.
        /// </summary>
        public DoubleInputPopup(string strTitle, string strMessage1, string strMessage2, bool IsCustom, bool IsTextVisible, string strtxt, 
                                string strlbl1, string strlbl2, bool CopyText = false)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitleInput.Text = strTitle;

            if (IsTextVisible)
            {
                lblText.IsVisible = true;
                lblText.Text = strtxt;
            }
            else
            {
                lblText.IsVisible = false;
            }
            // A caption is shown only when its string is non-empty; an empty string leaves the
            // label as the XAML declares it.
            if (strlbl1 != "")
            {
                lbl1.IsVisible = true;
                lbl1.Text = strlbl1;
            }
            if (strlbl2 != "")
            {
                lbl2.IsVisible = true;
                lbl2.Text = strlbl2;
            }
            if (!CopyText) 
            {
                txtInputEntry1.Placeholder = strMessage1;
                txtInputEntry2.Placeholder = strMessage2;
            }
            else
            {
                txtInputEntry1.Text = strMessage1;
                txtInputEntry2.Text = strMessage2;
            }
            if (App.CurrentUser.Usertype == AppUser.Typeusr.Local && App.Networks.ListNetwork.Count == 0)
            {
                imgClose.IsVisible = false;
            }

            if (IsCustom)
            {
                lblTitleInput.FontSize = 14;
                lblTitleInput.HorizontalTextAlignment = TextAlignment.Center;
                txtInputEntry1.FontSize = 12;
                txtInputEntry2.FontSize = 12;
                lblTitleInput.Margin = new Thickness(25, 0, 25, 0);
            }

        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Returning false keeps the popup open when the dimmed background is tapped.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Returning true consumes the hardware back button, so the popup stays on screen.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
       // Events
        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try
            {
                // A pulse of 50 ms up to 1.3x, a 100 ms pause and 50 ms back gives about 200 ms of
                // feedback before anything is raised.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);
                // The close event carries empty Data, so listeners can tell it apart from a
                // confirmed input.
                Event = new EndOperationEventArgs(EnumEventType.EventCloseInputPopup);
                Event.Data = "";
                // The event is raised before the pop is awaited, so handlers run while the popup
                // is still on the navigation stack.
                RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            { }
        }
        private async void imgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);
                Event = new EndOperationEventArgs(EnumEventType.EventInputPopup);
                // Each entry is trimmed before joining, so " abc " and "12 " produce "abc|12".
                Event.Data = txtInputEntry1.Text.Trim() + "|" + txtInputEntry2.Text.Trim();
                RaiseEvent(this, Event);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            { }
        }


    }
}
