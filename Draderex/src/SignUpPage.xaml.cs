/*
 * Runs the account sign-up screen: it checks the e-mail and password fields, fills App.CurrentUser
 * and asks App.Settings to create the user in the cloud or to resend the validation e-mail. Each
 * cloud call is keyed in lstIdRequest by the account Guid string, and the answer comes back
 * through App.EndOperation, where App_EndOperation looks up the key to decide which reply it is
 * reading. A waiting popup is shown before each call and closed when any operation ends. Alert
 * holds the popup now on screen, so only one alert is pushed at a time. Handlers are attached in
 * OnAppearing and detached in OnDisappearing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Windows;
using System.ServiceModel;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Extensions;
using System.Resources;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPage : ContentPage
    {
        /// <summary>
        /// Open alert popup, or null when another alert may be pushed; left non-null after a
        /// successful registration until a choice event resets it.
        /// </summary>
        AlertPopup Alert;
        /// <summary>
        /// Loading popup shown while a cloud request is pending; null when none is open, which
        /// keeps a second one from being pushed.
        /// </summary>
        LoadingPopupPage WaitingPage;
        /// <summary>
        /// Pending cloud requests: the key is the request Guid as a string, the value is the name
        /// of the operation that App_EndOperation uses to pick the reply handling.
        /// </summary>
        Dictionary<string, string> lstIdRequest;
        /// <summary>
        /// Set once the privacy page is being opened, so repeated taps push only one page; cleared
        /// in OnAppearing.
        /// </summary>
        bool WaitOpeningPrivacy;
        TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();

        public SignUpPage()
        {
            InitializeComponent();
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                // Footer row height is 20 only on the iPhone X model, and 0 on Android and on
                // every other iOS model.
                if (Device.RuntimePlatform == "Android")
                {
                    FooterGridRow.Height = 0;
                }
                else
                {
                    if (App.IosModel == App.ModelsIos.Iphone_X)
                    {
                        FooterGridRow.Height = 20;
                    }
                    else
                        FooterGridRow.Height = 0;
                }
                NavigationBar.Title = AppResources.titleAccount;
                NavigationBar.IsTitleVisible = true;
                NavigationBar.IsSubtitleVisible = false;
                NavigationBar.IsLogoVisible = false;
                NavigationBar.IsHamburgerVisible = false;
                NavigationBar.IsPreviousVisible = true;
                NavigationBar.IsCancelVisible = false;
                lblTitle.Text = AppResources.titleSignUp;
                lblValidMail.Text = " " + AppResources.txtBadMail;
                txtEMail.Placeholder = AppResources.txtMail;
                passwordEntry.Placeholder = AppResources.txtPassword;
                repeatpassword.Placeholder = AppResources.txtRepeatPassword;
                lblValidPassword.Text = " " + AppResources.txtInvalidPassword;
                lblReadPrivacy.Text = AppResources.txtReadPrivacy;
                lblLinkPrivacy.Text = AppResources.txtPrivacy.ToUpper();
            }
            catch (Exception ex) { }
            // Created outside the try block, so the request map exists even if the label setup
            // above throws.
            lstIdRequest=new Dictionary<string, string>();
        }
        async void ActionButtonClicked(object sender, EventArgs args)
        {
            try
            {
                // The resend button is only made visible after a successful registration in
                // App_EndOperation, so this path needs an account that already exists remotely.
                if (btnNewEmail.IsVisible)
                {
                    await btnNewEmail.ScaleTo(1.1, 50);
                    await Task.Delay(100);
                    await btnNewEmail.ScaleTo(1.0, 50);
                    if (App.CurrentUser.IDAccount != "" && App.CurrentUser.RemoteExists)
                    {
                        // new Guid throws FormatException if IDAccount is not a Guid string; the
                        // surrounding catch then drops the tap silently.
                        Guid idRequest = new Guid(App.CurrentUser.IDAccount);
                        // Dictionary.Add throws on a duplicate key, so a second tap while a resend
                        // for the same account is still pending ends in the catch and sends
                        // nothing.
                        lstIdRequest.Add(idRequest.ToString(), "AxReSendValidationEmail");
                        // The registration alert was closed without an answer (back), so none is shown.
                        Alert = null;
                        if (WaitingPage == null)
                        {
                            WaitingPage = new LoadingPopupPage(false);
                            await Navigation.PushPopupAsync(WaitingPage, true);
                        }
                        // Not awaited; the result arrives later through App.EndOperation with this
                        // account Guid as the request id.
                        App.Settings.ReSendValidationEmail(new Guid(App.CurrentUser.IDAccount), App.CurrentUser);
                    }
                }
                
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Runs after the sign-up tap has disabled lblSignUp, and must re-enable it on each path
        /// that sends no cloud request; when a request is sent, App_EndOperation re-enables it.
        /// </summary>
        async void CheckUser()
        {
            if (await CheckFields())
            {
                // A fresh Guid is given only to an account with an empty id, so the same id is
                // then used both as the account id and as the request key.
                if (App.CurrentUser.IDAccount == "")
                {
                    App.CurrentUser.IDAccount = Guid.NewGuid().ToString();
                }
                if (App.CurrentUser.CloudEnabled && !App.CurrentUser.RemoteExists)
                {
                    App.CurrentUser.Email = txtEMail.Text.Trim().ToLower();
                    App.CurrentUser.Name = txtEMail.Text.Trim().ToLower();
                    App.CurrentUser.pwd = passwordEntry.Text;
                    App.CurrentUser.CloudEnabled = true;
                    InsertUserOnCloud();
                }
                else
                {
                    // Either cloud use is off or the user already exists remotely, so nothing is
                    // sent and the page just closes.
                    Closethis();
                }

            }
            else
            {
                lblSignUp.IsEnabled=true;
            }
            
        }
        /// <summary>
        /// Persists the current user's credentials; any failure is swallowed, so the caller cannot
        /// tell whether saving worked.
        /// </summary>
        void AcceptUser()
        {
            try
            {
                App.Settings.SaveCredentials();
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Returns true only when both fields pass; shows at most one alert with the last failing
        /// message and returns false on any exception.
        /// </summary>
        async Task<bool> CheckFields()
        {
            try
            {
                string msg = "";
                // The e-mail must be non-empty, at most 255 characters and accepted by the
                // emailValidator behavior.
                if (txtEMail.Text == null || txtEMail.Text == "" || txtEMail.Text.Length > 255 || !emailValidator.IsValid)
                {
                    msg = AppResources.txtBadMail;
                }

                // Password length must be 1 to 254; an equal length is rejected by the strict
                // less-than.
                if (passwordEntry.Text != null && passwordEntry.Text.Length > 0 && passwordEntry.Text.Length<255)
                {
                    if (repeatpassword.Text != passwordEntry.Text)
                    {
                        msg = AppResources.txtInvalidPassword;
                    }
                }
                else
                    msg = AppResources.txtBadPassword;

                if (msg != "")
                {
                    if (Alert == null)
                    {

                        Alert = new AlertPopup(AppResources.txtAttention, msg, false, false, false);
                        await Navigation.PushPopupAsync(Alert, true);
                        // Cleared right after the push returns, so a later validation error can
                        // show another alert.
                        Alert = null;
                    }
                    return false;
                }
                else
                    return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }
        /// <summary>
        /// Registers the request, shows the waiting popup and starts the cloud creation; the
        /// outcome is handled in App_EndOperation under the "InsertUserOnCloud" tag.
        /// </summary>
        async void InsertUserOnCloud()
        {
            try
            {
                Guid idRequest = new Guid(App.CurrentUser.IDAccount);
                lstIdRequest.Add(idRequest.ToString(), "InsertUserOnCloud");
                if (WaitingPage == null)
                {
                    WaitingPage = new LoadingPopupPage(false);
                    await Navigation.PushPopupAsync(WaitingPage, true);
                }
                App.Settings.CreateUserCloud(idRequest, App.CurrentUser);
            }
            catch(Exception ex)
            {
                // Covers a bad Guid or a duplicate pending key; sign-up is re-enabled because no
                // reply will arrive to do it.
                lblSignUp.IsEnabled = true;
            }
        }
        /// <summary>
        /// Runs on every appearance, so the field and button state is rebuilt from App.CurrentUser
        /// each time the page shows again.
        /// </summary>
        void initInterface()
        {
            try
            {
                txtEMail.IsEnabled = true;
                passwordEntry.IsEnabled = true;
                repeatpassword.IsEnabled = true;
                lblSignUp.IsVisible = true;
                if (App.CurrentUser.IsLogged)
                {
                    // For a logged-in user SetFields locks every control, and the branches below
                    // then only change texts, not the lock.
                    SetFields();
                }
                if (App.CurrentUser.UserUnknown)
                {
                    lblTitle.Text = AppResources.titleSignUp;
                    lblSignUp.Text = AppResources.txtSignUp.ToUpper();
                }
                else if (App.CurrentUser.Usertype == AppUser.Typeusr.Limited)
                {
                    txtEMail.IsEnabled = false;
                    passwordEntry.IsEnabled = false;
                    repeatpassword.IsEnabled = false;
                    lblSignUp.IsEnabled = false;
                    // Opacity 0.1 also serves as a lock marker: lblSignUp_Tapped ignores taps at
                    // this opacity even after IsEnabled is set back to true.
                    lblSignUp.Opacity = 0.1;
                }
                else
                {
                    lblTitle.Text = AppResources.titleUserDetails;
                    lblSignUp.Text = AppResources.txtApply;
                }
            }
            catch (Exception ex) { }
        }
        void SetFields()
        {
            try
            {
                // The stored password goes into both password entries, so the pair would pass the
                // match check in CheckFields.
                passwordEntry.Text = App.CurrentUser.pwd;
                txtEMail.Text = App.CurrentUser.Name;
                repeatpassword.Text = App.CurrentUser.pwd;
                txtEMail.IsEnabled = false;
                passwordEntry.IsEnabled = false;
                repeatpassword.IsEnabled = false;
                lblSignUp.IsEnabled = false;
                lblSignUp.Opacity = 0.1;
            }
            catch (Exception ex) { }
        }
        /// <summary>
        /// Attaches events and prepares pages
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            #region tap gesture
            // Paired with the Remove in OnDisappearing so the same recognizer is never attached
            // twice.
            signupstack.GestureRecognizers.Add(tapGestureRecognizer);
            #endregion
            // Subscribed on each appearance and unsubscribed on each disappearance, so pushing the
            // privacy page detaches these handlers until this page shows again.
            App.EndOperation+= App_EndOperation;
            NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
            // The privacy page has been closed when this page appears again, so the link can open
            // it once more.
            WaitOpeningPrivacy = false;
            initInterface();
        }

        /// <summary>
        /// Handles every App.EndOperation event: it closes the waiting popup, then either processes
        /// a reply whose id is in lstIdRequest or treats the event as an alert choice. lblSignUp is
        /// re-enabled at the end in all cases.
        /// </summary>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                string key = e.IDRequest.ToString();
                // The waiting popup is closed for any ended operation, including events that are
                // not one of this page's requests.
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage, true);
                    WaitingPage = null;
                }
                if (lstIdRequest.Keys.Contains(key))
                {
                    if (lstIdRequest[key] == "InsertUserOnCloud")
                    {
                        if (e.Data != null)
                        {
                            // The reply "0" means the user was created: the account is marked as
                            // remote, credentials are saved, the form is locked and the resend
                            // button is shown.
                            if ((string)e.Data == "0")
                            {
                                App.CurrentUser.RemoteExists = true;
                                AcceptUser();
                                txtEMail.IsEnabled = false;
                                passwordEntry.IsEnabled = false;
                                repeatpassword.IsEnabled = false;
                                lblSignUp.IsEnabled = false;
                                lblSignUp.Opacity = 0.1;
                                btnNewEmail.Text = AppResources.txtSendValidationMailAgain;
                                btnNewEmail.IsVisible = true;
                                if (Alert == null)
                                {
                                    // This alert is not reset to null, so the user's choice comes
                                    // back as an EventChoosePopup event handled in the else branch
                                    // below.
                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtUserRegistrationOk, false, true, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                }
                            }
                            else if ((string)e.Data == "-1")
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMailReceiverNotValid, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtUserRegistrationKo, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                            // Also runs after success, but the 0.1 opacity set above keeps
                            // lblSignUp_Tapped from acting on it.
                            lblSignUp.IsEnabled = true;
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_007, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                                lblSignUp.IsEnabled = true;
                                lstIdRequest.Remove(key);
                                // Returns early because the key is already removed; if an alert
                                // was already open, execution falls through to the removal below
                                // instead.
                                return;
                            }
                        }
                    }
                    else if (lstIdRequest[key] == "AxReSendValidationEmail")
                    {
                        if (e.Data != null)
                        {
                            string out_IdEmail = "";
                            // Any result other than 0 from parsing the reply counts as a failed
                            // resend.
                            if (App.Settings.ParseResultCreateUserOnCloud((string)e.Data, key, out out_IdEmail) == 0)
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtReSendValidationMail, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false, false);
                                    await Navigation.PushPopupAsync(Alert, true);
                                    Alert = null;
                                }
                            }
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_007, false, false, false);
                                await Navigation.PushPopupAsync(Alert, true);
                                Alert = null;
                            }
                        }
                    }
                    // Every handled reply is removed, so a later request with the same account
                    // Guid can be added again.
                    lstIdRequest.Remove(key);
                }
                else
                {
                    // Events with an unknown id are read as alert choices; the page closes only
                    // when the returned text equals the localized OK label.
                    if (e.Type == App.EnumEventType.EventChoosePopup)
                    {
                        // Any choice closes the open alert, so Alert is cleared whatever the
                        // answer was.
                        Alert = null;
                        if (e.Data != null)
                        {
                            if (((string)e.Data == AppResources.txtOK))
                            {
                                Closethis();
                            }
                        }
                    }
                }
            }
            catch (Exception ex) { }
            // Runs after the try block, so sign-up is re-enabled even when handling throws.
            lblSignUp.IsEnabled = true;
        }

        protected override void OnDisappearing()
        {
            try
            {
                // Undoes the attachments made in OnAppearing; without this, each later appearance
                // would add another event handler.
                signupstack.GestureRecognizers.Remove(tapGestureRecognizer);
                App.EndOperation-= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception ex) { }
            base.OnDisappearing();
        }
        void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (Exception ex) { }
        }
        void Closethis()
        {
            try
            {
                // Pops the top modal page without awaiting it, so errors that happen later during
                // the pop are not caught here.
                Navigation.PopModalAsync();
            }
            catch (Exception ex) { }
        }
        void OnCloseButtonClicked(object sender, EventArgs args)
        {
            Closethis();
        }
        void CheckCloud()
        {
        }
        /// <summary>
        /// SignUp pressed
        /// </summary>
        async void lblSignUp_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Both checks are needed: a locked form has opacity 0.1 even when the button was
                // re-enabled by App_EndOperation.
                if (lblSignUp.IsEnabled && lblSignUp.Opacity!=0.1)
                {
                    // Disabled before the animation so taps during it are ignored; CheckUser or
                    // App_EndOperation turns it back on.
                    lblSignUp.IsEnabled = false;
                    await lblSignUp.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblSignUp.ScaleTo(1.0, 50);
                    CheckUser();
                }
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// Open full privacy page
        /// </summary>
        async void lblReadPrivacy_Tapped(object sender, EventArgs e)
        {
            try
            {
                if (!WaitOpeningPrivacy)
                {
                    // Stays true while the privacy page is open; OnAppearing clears it when this
                    // page is shown again.
                    WaitOpeningPrivacy = true;
                    Privacy pg = new Privacy();
                    await Navigation.PushModalAsync(pg, true);
                }
            }
            catch (Exception ex)
            {
            }
        }
        void passwordEntry_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Masks the text again on leaving the field, but only when something was typed, so
                // an empty entry stays unmasked.
                if (passwordEntry.Text != "" && passwordEntry.Text != null)
                    passwordEntry.IsPassword = true;
            }
            catch (Exception ex)
            {
            }
        }

        void passwordEntry_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // The password is shown as plain text while the field has focus.
                passwordEntry.IsPassword = false;
                // The cursor is set to the MaxLength value, and any exception from this is
                // swallowed.
                passwordEntry.CursorPosition = passwordEntry.MaxLength;
            }
            catch (Exception ex)
            {
            }
        }
        void repeatpassword_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // Same masking rule as passwordEntry_Unfocused, applied to the repeat field.
                if (repeatpassword.Text != "" && repeatpassword.Text != null)
                    repeatpassword.IsPassword = true;
            }
            catch (Exception ex)
            {
            }
        }

        void repeatpassword_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // The repeated password is shown as plain text while the field has focus.
                repeatpassword.IsPassword = false;
                repeatpassword.CursorPosition = passwordEntry.MaxLength;
            }
            catch (Exception ex)
            {
            }
        }
    }
}
