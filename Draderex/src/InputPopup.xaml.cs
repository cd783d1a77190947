/*
 * A modal popup that asks the user for one line of text under a title. The message is shown either
 * as a hint or as editable prefilled text. Tapping OK raises an App event of type EventInputPopup
 * whose Data is the trimmed entry text. Tapping close raises EventCloseInputPopup with empty Data.
 * After raising its event, the popup removes itself from the navigation stack. Background taps and
 * the back button never dismiss it, so the two icons are its only exits.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Draderex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InputPopup : PopupPage
	{
		//Private Vars
		App.EndOperationEventArgs Event;



        /// <summary>
        /// constructor with title
        /// </summary>
        public InputPopup (string strTitle, string strMessage, bool CopyText = false)
		{
			InitializeComponent ();
			
			// Phones get 50-unit side margins and every other idiom gets 150, with no vertical
			// margin in either case.
			if (Device.Idiom == TargetIdiom.Phone)
			{
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
			else
			{
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }
			
			lblTitleInput.Text = strTitle;

			// CopyText chooses whether strMessage is only a faded hint (Placeholder) or real text
			// the user can edit and send back unchanged.
			if (!CopyText)
			{
				txtInputEntry.Placeholder = strMessage;
            }
			else
			{
                txtInputEntry.Text = strMessage;
            }

            // For a local user with no networks the close icon is hidden, so OK is the only way
            // out of the popup.
            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && App.Networks.ListNetwork.Count == 0)
            {
                imgClose.IsVisible = false;
            }
		}

		/// <summary>
		/// This overload does the same setup as the first constructor; IsCustom then adds a
		/// smaller, centered title with side margins and a smaller entry font.
		/// </summary>
		public InputPopup(string strTitle, string strMessage, bool IsCustom, bool CopyText = false)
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

			if (!CopyText)
			{
				txtInputEntry.Placeholder = strMessage;
			}
			else
			{
				txtInputEntry.Text = strMessage;
			}

			if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && App.Networks.ListNetwork.Count == 0)
			{
				imgClose.IsVisible = false;
			}

			if (IsCustom)
			{
				lblTitleInput.FontSize = 14;
				lblTitleInput.HorizontalTextAlignment = TextAlignment.Center;
				txtInputEntry.FontSize = 12;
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
        /// Returning false keeps the popup open when the user taps outside it.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }

        /// <summary>
        /// Returning true marks the back press as handled, so the hardware back button does not
        /// dismiss the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }

        async void imgClose_Tapped(object sender, System.EventArgs e)
        {
            // If the animation, the event or PopPopupAsync throws, the empty catch swallows it; an
            // exception before PopPopupAsync leaves the popup open.
            try
            {
                // The icon grows to 1.3x over 50 ms, holds for 100 ms and shrinks back, about 200
                // ms of feedback before acting.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventCloseInputPopup);
                // Cancel always sends empty Data, so listeners must check the event type, not the
                // text, to tell it apart from OK.
                Event.Data = "";
                App.RaiseEvent(this, Event);

                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {

            }
        }


        async void imgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);

                Event = new App.EndOperationEventArgs(App.EnumEventType.EventInputPopup);
                // Trimming means "  abc " is sent as "abc", and input made only of spaces is sent
                // as an empty string.
                Event.Data = txtInputEntry.Text.Trim();
                App.RaiseEvent(this, Event);

                await Navigation.PopPopupAsync(true);
            }
            catch (Exception ex)
            {

            }
        }

    }
}
