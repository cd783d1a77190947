/*
 * Runs the login screen: it reads an email and password, checks them against stored credentials,
 * and in every case also asks the cloud to verify the user through App.Settings.CheckUserCloud.
 * Each cloud request id is kept in lstIdRequest, and the answer comes back through the
 * App.EndOperation event to App_EndOperation, which sets the user state and msgerror.
 * CheckUserAndClose then removes the waiting popup, shows any error, and either saves the
 * credentials and closes the modal page or turns the login button back on. OnAppearing subscribes
 * to the events, and both OnDisappearing and CloseThis remove those subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Extensions;
using FFImageLoading.Forms;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms.Internals;
using Plugin.Media;

namespace Draderex
{
    public partial class SimpleLoginPage : ContentPage
    {
        /// <summary>
        /// Maps each pending request id (a Guid string) to the name of its operation.
        /// App_EndOperation handles only ids listed here and removes each one once its event
        /// arrives. OnAppearing creates a new dictionary each time, so ids from an earlier
        /// appearance are dropped.
        /// </summary>
        private Dictionary<string, string> lstIdRequest;
        /// <summary>
        /// Error text for one login attempt. CheckPassword clears it, App_EndOperation fills it,
        /// and CheckUserAndClose shows it.
        /// </summary>
        private string msgerror;
        /// <summary>
        /// Decides whether CheckUserAndClose shows the lost-password link again after a failed
        /// attempt. The constructor sets it, and so does a badPassword reply.
        /// </summary>
        private bool canshowlostpwd;
        /// <summary>
        /// The loading popup pushed by CheckPassword. CheckUserAndClose removes this same instance
        /// when the cloud reply arrives.
        /// </summary>
        private LoadingPopupPage WaitingPage;
        /// <summary>
        /// Non-null only while CheckUserAndClose is pushing an alert. A new alert opens only when
        /// this is null.
        /// </summary>
        AlertPopup Alert;
        public SimpleLoginPage()
        {
            InitializeComponent();
            canshowlostpwd = true;

            NavigationPage.SetHasNavigationBar(this, false);

            // Footer bottom padding is 10 on Android, 30 on the iPhone_X model, and 10 on other
            // iOS models.
            if (Device.RuntimePlatform == "Android")
            {
                rowFoother.Padding = new Thickness(0, 0, 0, 10);
            }
            else // If OS is iOS.
            {
                if (App.IosModel == App.ModelsIos.Iphone_X)
                {
                    rowFoother.Padding = new Thickness(0, 0, 0, 30);
                }
                else
                {
                    rowFoother.Padding = new Thickness(0, 0, 0, 10);
                }
            }

            // Tablets get 200 units of side margin on the footer, and other devices get 100.
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                rowFoother.Margin = new Thickness(200, 0, 200, 0);
            }
            else
            {
                rowFoother.Margin = new Thickness(100, 0, 100, 0);
            }
            NavigationBar.IsTitleVisible = false;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = true;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsRefreshVisible = false;
            NavigationBar.IsCancelVisible = false;
            NavigationBar.IsHomePageVisible = true;

            lblTitle.Text = AppResources.txtLogin;
            txtUserName.Placeholder = AppResources.txtMail;
            txtPwd.Placeholder = AppResources.txtPassword;
            lblSavePwd.Text = AppResources.txtRememberMe;
            lblLogin.Text = AppResources.txtLogin;
            // The user starts as not logged in. Success is judged later from IsLogged and IsValid
            // in CheckUserAndClose.
            App.CurrentUser.IsLogged = false;
        }




        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                lstIdRequest = new Dictionary<string, string>();
                // These subscriptions pair with the removals in OnDisappearing. Adding a C# event
                // handler again without removing it would make it run twice per event.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnHomePage_EventClick += NavigationBar_btnHomePage_EventClick;
                BoxLostPwd.IsVisible = true;
                lblLostPwd.IsVisible = true;
                SetLoginInterface();


            }
            catch (Exception Ex)
            {

            }
        }

        async void NavigationBar_btnHomePage_EventClick(object sender, EventArgs e)
        {
            try
            {
                // The root page request is set before the modal is popped, so the page shown next
                // can read SelectionAccessMode.
                App.pageOnRoot = App.DetailPageRequestOnRoot.SelectionAccessMode;
                await Navigation.PopModalAsync();

            }
            catch (Exception Ex)
            {
                throw;
            }
        }


        protected override void OnDisappearing()
        {
            try
            {
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnHomePage_EventClick -= NavigationBar_btnHomePage_EventClick;
            }
            catch (Exception e)
            {

            }

            base.OnDisappearing();
        }

        private void SetLoginInterface()
        {
            try
            {
                lblLostPwd.Text = AppResources.txtForgotPwd;
                lblLostPwd.IsVisible = true;
                lblNewUser.Text = AppResources.txtNewUser;
                lblNewUser.IsVisible = true;
                // The user name is always prefilled. The password and the remember switch are
                // filled only when SaveCredentials is set.
                txtUserName.Text = App.CurrentUser.Name;
                if (App.CurrentUser.SaveCredentials)
                {
                    txtPwd.Text = App.CurrentUser.pwd;
                    swSavePwd.IsToggled = true;
                }
                else
                {
                    txtPwd.Text = "";
                }
            }
            catch (Exception Ex)
            {

            }
        }

        void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            // The id is compared as a string because CheckCloud stores its keys with
            // Guid.ToString().
            var RequestId = e.IDRequest.ToString();
            bool needclose = false;
            if (lstIdRequest.Keys.Contains(RequestId))
            {
                try
                {
                    // Only a download event for a CheckUserCloud request sets needclose. Other
                    // matched events are just removed from the list.
                    if ((e.Type == App.EnumEventType.WsDownload) && (lstIdRequest[RequestId] == "CheckUserCloud"))
                    {
                        needclose = true;
                        switch (e.state)
                        {
                            // ok marks the user as existing remotely and enabled, then accepts
                            // them. not_valid disables the user and saves. ko keeps only the
                            // message. badPassword logs the user out and allows the lost-password
                            // link. Any other state gets the generic web-service error text.
                            case (int)App.WSResponse.ok:
                                App.CurrentUser.RemoteExists = true;
                                App.CurrentUser.Enabled = true;
                                App.CurrentUser.AcceptUser();
                                break;
                            case (int)App.WSResponse.not_valid:
                                App.CurrentUser.IsLogged = false;
                                App.CurrentUser.Enabled = false;
                                App.Settings.SaveCredentials();
                                msgerror = e.Message;
                                break;
                            case (int)App.WSResponse.ko:
                                msgerror = e.Message;
                                break;
                            case (int)App.WSResponse.badPassword:
                                msgerror = e.Message;
                                App.CurrentUser.IsLogged = false;
                                canshowlostpwd = true;
                                break;
                            default:
                                msgerror = AppResources.txtErrorWS;
                                break;
                        }
                    }
                }
                catch (Exception Ex)
                {
                }

                // The id is removed even when the switch threw, so each request is processed at
                // most once.
                lstIdRequest.Remove(RequestId);
                if (needclose)
                {
                    CheckUserAndClose();
                }
            }
        }

        private void lblLogOff_Clicked(object sender, EventArgs args)
        {
            // Replaces the current user with a new empty AppUser and refreshes the fields from it.
            App.CurrentUser = new AppUser();
            SetLoginInterface();
        }

        private async void CheckPassword()
        {
            // The popup is shown before any checks run. CheckUserAndClose removes it, but only
            // after a matching cloud reply.
            WaitingPage = new LoadingPopupPage();
            await Navigation.PushPopupAsync(WaitingPage, true);
            msgerror = "";
            // The name is trimmed and lowercased, and null counts as empty, so "  Bob " becomes
            // "bob". The loaded credentials replace App.CurrentUser.
            App.CurrentUser = App.Settings.LoadCredentials((txtUserName.Text ?? "").Trim().ToLower());
            App.CurrentUser.tempUserName = (txtUserName.Text ?? "").Trim().ToLower();
            App.CurrentUser.tempPwd = txtPwd.Text;
            App.CurrentUser.RememberMe(swSavePwd.IsToggled);
            // An unknown or unconfirmed user goes straight to the cloud. A local match on name and
            // password accepts the user at once and still checks the cloud, where markLogged makes
            // CheckCloud call AcceptUser again. Anything else is decided only by the cloud.
            if ((App.CurrentUser.UserUnknown) || (!App.CurrentUser.EmailConfirmed))
            {
                CheckCloud(false, true);
                App.Settings.LoadListNetwork();
            }
            else if ((App.CurrentUser.Name == App.CurrentUser.tempUserName) && (App.CurrentUser.pwd == txtPwd.Text))
            {
                App.CurrentUser.AcceptUser();
                App.Settings.LoadListNetwork();
                CheckCloud(true, true);
            }
            else
            {
                CheckCloud(false, true);
            }
            Alert = null;
        }

        private void CheckCloud(bool markLogged, bool interceptcalback)
        {
            try
            {
                if (markLogged)
                {
                    App.CurrentUser.AcceptUser();
                }

                Guid RequestId = new Guid();
                // A new id is made per request and registered before CheckUserCloud is called, so
                // the reply event can find its key.
                RequestId = Guid.NewGuid();
                if (interceptcalback)
                {
                    lstIdRequest.Add(RequestId.ToString(), "CheckUserCloud");
                }
                // The last two arguments are the negation of interceptcalback. Every call in this
                // page passes true, so both are false.
                App.Settings.CheckUserCloud(RequestId, App.CurrentUser.tempUserName, App.CurrentUser.tempPwd, !interceptcalback, !interceptcalback);
            }
            catch (Exception Ex)
            {
            }


        }

        private void OpenpasswordRecovery()
        {
            App.pageOnRoot = App.DetailPageRequestOnRoot.PasswordRecovery;
            CloseThis();
        }

        async void OpenSignUp()
        {
            try
            {
                // Sign-up clears the current user, networks and configuration before pushing
                // SignUpPage modally.
                App.CurrentUser = new AppUser();
                App.Networks = new lstNetworkinfo();
                App.CurrentConfiguration = null;
                SignUpPage newPage = new SignUpPage();
                await Navigation.PushModalAsync(newPage, true);
            }
            catch (Exception Ex)
            {

            }

        }

        private async void CheckUserAndClose()
        {
            try
            {
                // The waiting popup is removed first, so any alert appears over the login page
                // itself.
                await Navigation.RemovePopupPageAsync(WaitingPage, true);
                bool canclose = false;
                if ((App.CurrentUser.IsLogged) && (App.CurrentUser.IsValid))
                {
                    App.Settings.SaveCredentials();
                    canclose = true;
                }
                else
                {
                    // On failure the bad-password text is added unless msgerror already equals it.
                    // For example, "" becomes a newline followed by txtBadPassword. This means a
                    // failure always produces an alert, while a success shows one only if msgerror
                    // is not empty.
                    if (msgerror != AppResources.txtBadPassword)
                    {
                        msgerror += Environment.NewLine + AppResources.txtBadPassword;
                    }
                }
                if ((msgerror != "") && (Alert == null))
                {
                    Alert = new AlertPopup(AppResources.txtAttention, msgerror, false, false, false);
                    await Navigation.PushPopupAsync(Alert, true);
                    Alert = null;
                }
                if (canclose)
                {
                    CloseThis();
                }
                else
                {
                    // The login button was disabled in lblLogin_Tapped, so it is turned back on
                    // only when the page stays open.
                    lblLogin.IsEnabled = true;
                    if (canshowlostpwd)
                    {
                        BoxLostPwd.IsVisible = true;
                        lblLostPwd.IsVisible = true;
                    }
                }
            }
            catch (Exception Ex)
            {

            }
        }

        private void CloseThis()
        {
            try
            {
                App.Settings.isUserChanged = true;
                // The handler is also removed here, so App_EndOperation no longer runs once the
                // page starts closing.
                App.EndOperation -= App_EndOperation;

                // PopModalAsync is not awaited. The refresh-main-menu event below is raised right
                // away, even if this block threw.
                Navigation.PopModalAsync();
            }
            catch (Exception Ex)
            {

            }
            App.EndOperationEventArgs e = new App.EndOperationEventArgs(App.EnumEventType.requestRefreshMainMenu);
            App.RaiseEvent(this, e);
        }

        private async void lblLogin_Tapped(object sender, EventArgs e)
        {
            try
            {
                // The tap animation scales up to 1.3 over 50 ms, waits 100 ms, then scales back
                // over 50 ms. The button is then disabled to stop repeated attempts until
                // CheckUserAndClose turns it back on.
                await lblLogin.ScaleTo(1.3, 50);
                await Task.Delay(100);
                await lblLogin.ScaleTo(1, 50);
                lblLogin.IsEnabled = false;
                CheckPassword();
            }
            catch (Exception En)
            {
            }
        }

        private async void lblLostPwd_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Password recovery opens only while the link is visible.
                if (lblLostPwd.IsVisible)
                {
                    await lblLostPwd.ScaleTo(1.3, 50);
                    await Task.Delay(100);
                    await lblLostPwd.ScaleTo(1, 50);
                    PasswordRecoveryPage newPage = new PasswordRecoveryPage();
                    await Navigation.PushModalAsync(newPage, true);
                }
            }
            catch (Exception En)
            {
            }
        }

        private async void lblNewUser_Tapped(object sender, EventArgs e)
        {
            await lblNewUser.ScaleTo(1.3, 50);
            await Task.Delay(100);
            await lblNewUser.ScaleTo(1, 50);
            OpenSignUp();


        }

        private void txtPwd_Unfocused(object sender, FocusEventArgs e)
        {
            try
            {
                // The mask comes back on losing focus only when the field has text, so an empty
                // field stays unmasked.
                if ((txtPwd.Text != "") && (txtPwd.Text != null))
                {
                    txtPwd.IsPassword = true;
                }
            }
            catch (Exception Ex)
            {

            }

        }

        private void txtPwd_Focused(object sender, FocusEventArgs e)
        {
            try
            {
                // While focused, the password is shown as plain text, and the cursor position is
                // set to MaxLength.
                txtPwd.IsPassword = false;
                txtPwd.CursorPosition = txtPwd.MaxLength;
            }
            catch (Exception Ex)
            {

            }
        }
    }
}
