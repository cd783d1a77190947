/*
 * Shows a popup that asks for a new network password, with a switch that hides the entry when a
 * static password is chosen. The toggle handler is attached in OnAppearing and detached in
 * OnDisappearing. On OK, the trimmed entry text is sent through App.RaiseEvent as an
 * EventInputPopup event, and then the popup closes. Background taps and the back button never
 * close the popup.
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
    public partial class InputPopupPassword : PopupPage
    {
        /// <summary>
        /// Rebuilt on every OK tap to carry the entered text to App.RaiseEvent.
        /// </summary>
        private App.EndOperationEventArgs Event;

        public InputPopupPassword(string strTitle, string strMessage, bool CopyText = false)
        {
            InitializeComponent();

            // Tablets get 150-unit side margins and other devices get 50, which keeps the popup
            // narrower on wide screens.
            if (Device.Idiom == TargetIdiom.Tablet){
                Popup.Margin = new Thickness(150, 0, 150, 0);
            }else{
                Popup.Margin = new Thickness(50, 0, 50, 0);
            }
 
            lblTitle.Text = AppResources.txtNewNwkPasswd;
            lblStaticPass.Text = AppResources.txtStaticPass;
            // Matches the entry to the switch's starting state. When CopyText is false, the
            // placeholder set here is replaced just below by strMessage.
            if (swStaticPass.IsToggled){
                txtInputEntry.IsVisible = false;
                txtInputEntry.Placeholder = AppResources.txtPassDefault;
            }
            
            // CopyText chooses whether strMessage appears as a hint or as prefilled, editable
            // text.
            if (!CopyText) {
                txtInputEntry.Placeholder = strMessage;
            }else{
                txtInputEntry.Text = strMessage;
            }

         
            // A local user with no networks yet has no close button, so OK is the only way out.
            if ((App.CurrentUser.Usertype == AppUser.Typeusr.Local) && (App.Networks.ListNetwork.Count == 0 )){
                imgClose.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                // Attaching the handler here and detaching it in OnDisappearing means repeated
                // appearances never stack duplicate handlers.
                this.swStaticPass.Toggled += SwStaticPass_Toggled;
            }
            catch (Exception){}
        }

        void SwStaticPass_Toggled(object sender, ToggledEventArgs e)
        {
            try
            {
                // Switch off shows the entry for a custom password. Switch on hides it and shows
                // the default-password placeholder, as in the constructor.
                if (!swStaticPass.IsToggled)
                {
                    lblStaticPass.Text = AppResources.txtUsePasswd;
                    txtInputEntry.Placeholder = AppResources.txtNewNwkPasswdName;
                    txtInputEntry.IsVisible = true;
                }else{
                    lblStaticPass.Text = AppResources.txtStaticPass;
                    txtInputEntry.Placeholder = AppResources.txtPassDefault;
                    txtInputEntry.IsVisible = false;
                }
            }
            catch (Exception){}
        }
  
        protected override void OnDisappearing()
        {
            try
            {
                this.swStaticPass.Toggled -= SwStaticPass_Toggled;
            }catch (Exception){}

            base.OnDisappearing();
        }

        protected override bool OnBackgroundClicked()
        {
            // Return false if you don't want to close this popup page when a background of the popup page is clicked
            return false;
        }

        protected override bool OnBackButtonPressed()
        {
            return true; //= Disables back button
        }

        private async void imgClose_Tapped(object sender, EventArgs e)
        {
            try {
                // A short pulse to 1.3 scale and back takes about 200 ms before the popup is
                // popped.
                await imgClose.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgClose.ScaleTo(1, 50, Easing.Linear);
                await Navigation.PopPopupAsync(true);
            }
            catch (Exception)
            {
            }
        }

        private async void imgOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);
                // Text such as " abc " is sent as "abc". The event is raised before the popup is
                // popped.
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventInputPopup);
                Event.Data = txtInputEntry.Text.Trim();
                App.RaiseEvent(this, Event);

                await Navigation.PopPopupAsync(true);
            }
            catch (Exception)
            {
            }
        }
    }
}
