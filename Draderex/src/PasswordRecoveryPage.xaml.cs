/*
 * Lets the user ask for a password recovery by e-mail. A tap on the recovery label pulses it and
 * checks the address. If the address is valid, the page stores a new request id in a dictionary,
 * shows a loading popup and passes the id and address to App.Settings.RequestPasswordRecovery. The
 * result comes back later through the App.EndOperation event, which the page handles only between
 * OnAppearing and OnDisappearing. The handler matches the event's IDRequest against the
 * dictionary, shows an alert for the returned code and then forgets the id.
 */
using System;
using System.Linq;
using Xamarin.Forms;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    public partial class PasswordRecoveryPage : ContentPage
    {
        #region Private declarations
        /// <summary>
        /// Holds the alert being pushed; null means none is in progress. Each alert path checks it
        /// before creating one and sets it back to null after the push is awaited.
        /// </summary>
        AlertPopup Alert;
        LoadingPopupPage WaitingPage;
        /// <summary>
        /// Maps request ids, as Guid strings, to an operation name. Entries are added in CheckUser
        /// and removed when the matching EndOperation arrives.
        /// </summary>
        System.Collections.Generic.Dictionary<string, string> lstIdRequest;
        #endregion
        #region Constructor
        public PasswordRecoveryPage()
        {
            InitializeComponent();
            // Hides the platform bar; the page's own NavigationBar control supplies the title and
            // the previous button.
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationBar.Title = AppResources.titleAccount;
            NavigationBar.IsTitleVisible = true;
            NavigationBar.IsSubtitleVisible = false;
            NavigationBar.IsLogoVisible = false;
            NavigationBar.IsHamburgerVisible = false;
            NavigationBar.IsPreviousVisible = true;
            NavigationBar.IsCancelVisible = false;

            lblTitle.Text = AppResources.titleRecoveryPwd.ToUpper();
            lbltextRecovery.Text = AppResources.txtRecoveryPwd;
            txtmail.Placeholder = AppResources.txtMail;

            lblExecRecovery.Text = AppResources.txtExecRecovery;
            lstIdRequest = new System.Collections.Generic.Dictionary<string, string>();
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Occurs when the page appears
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            try
            {
                // Subscribing here and unsubscribing in OnDisappearing means results that arrive
                // while the page is hidden are not handled by it.
                App.EndOperation += App_EndOperation;
                NavigationBar.btnPrevious_EventClick += NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception ex)
            {

            }
        }
        #region End Operation
        /// <summary>
        /// Occurs when an operation is completed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {
                string k = e.IDRequest.ToString();
                // The loading popup is removed on any EndOperation event, even one whose id is not
                // in the dictionary, before the id is checked.
                if (WaitingPage != null)
                {
                    await Navigation.RemovePopupPageAsync(WaitingPage);
                    WaitingPage = null;
                }
                if (lstIdRequest.Keys.Contains(k))
                {
                    #region RequestPasswordRecovery
                    // Data is cast to string. "0" shows the completion alert; "-1", "-5" and any
                    // other value each show an attention alert with their own resource text. Null
                    // data shows the txtError_007 alert.
                    if (lstIdRequest[k] == "RequestPasswordRecovery")
                    {
                        if (e.Data != null)
                        {
                            if ((string)e.Data == "0")
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtOperationComplete, AppResources.txtRecoveryPwdCompleted, false, true);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            else if ((string)e.Data == "-1")
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtMailReceiverNotValid2, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            else if ((string)e.Data == "-5")
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtUserNotEnabled, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                            else
                            {
                                if (Alert == null)
                                {
                                    Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtInternalError, false, false);
                                    await Navigation.PushPopupAsync(Alert);
                                    Alert = null;
                                }
                            }
                        }
                        else
                        {
                            if (Alert == null)
                            {
                                Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtError_007, false, false);
                                await Navigation.PushPopupAsync(Alert);
                                Alert = null;
                            }
                        }
                    }
                    #endregion
                    // After removal, a second event with the same id falls to the else branch as a
                    // popup event.
                    lstIdRequest.Remove(k);
                }
                else
                {
                    #region Popup alert
                    // An id that is not in the dictionary is handled as a popup choice. Alert is
                    // cleared, and a choice whose text equals AppResources.txtOK closes the page.
                    if (e.Type == App.EnumEventType.EventChoosePopup)
                    {
                        Alert = null;
                        if ((string)e.Data != null)
                        {
                            if ((string)e.Data == AppResources.txtOK)
                            {
                                Closethis();
                            }
                        }
                    }
                    #endregion
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Occurs when the page is being closed
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                // Mirrors the subscriptions in OnAppearing. EndOperation is reached through the
                // App class, so without this the handler would stay attached and keep referring to
                // this page.
                App.EndOperation -= App_EndOperation;
                NavigationBar.btnPrevious_EventClick -= NavigationBar_btnPrevious_EventClick;
            }
            catch (Exception ex)
            {

            }
            base.OnDisappearing();
        }
        /// <summary>
        /// Occurs when the user taps on the previous button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void NavigationBar_btnPrevious_EventClick(object sender, EventArgs e)
        {
            try
            {
                Closethis();
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Checks the e-mail address and requests the password recovery
        /// </summary>
        async void CheckUser()
        {
            try
            {
                // Turns the label back on after the tap handler turned it off, so another tap
                // works whether or not the address passes.
                lblExecRecovery.IsEnabled = true;

                // Null text or a failed emailValidator check shows the bad-mail alert instead of
                // sending a request. If an alert is already showing, nothing is shown and nothing
                // is sent.
                if (txtmail.Text == null || !emailValidator.IsValid)
                {
                    if (Alert == null)
                    {
                        Alert = new AlertPopup(AppResources.txtAttention, AppResources.txtBadMail, false, false);
                        await Navigation.PushPopupAsync(Alert);
                        Alert = null;
                        return;
                    }
                }
                else
                {
                    // Each request gets a fresh Guid. Its string form is the dictionary key, which
                    // the handler compares with e.IDRequest.ToString().
                    Guid idRequest = Guid.NewGuid();
                    lstIdRequest.Add(idRequest.ToString(), "RequestPasswordRecovery");

                    // Only one loading popup exists at a time; the request is still sent if one is
                    // already showing.
                    if (WaitingPage == null)
                    {
                        WaitingPage = new LoadingPopupPage(false);
                        await Navigation.PushPopupAsync(WaitingPage);
                    }
                    // The popup is pushed before this call, so a result handled later finds
                    // WaitingPage set and removes it.
                    App.Settings.RequestPasswordRecovery(idRequest, txtmail.Text);
                }
            }
            catch (Exception ex)
            {

            }
        }
        /// <summary>
        /// Closes this page
        /// </summary>
        private void Closethis()
        {
            try
            {
                // Pops the top modal page. The returned task is not awaited, so the method returns
                // before the pop finishes.
                Navigation.PopModalAsync();
            }
            catch (Exception)
            {

            }
        }
        #endregion
        #region Event handlers
        /// <summary>
        /// Occurs when the user taps on the recovery button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        async void lblExecRecovery_Tapped(object sender, EventArgs e)
        {
            try
            {
                // IsEnabled acts as a guard against repeated taps while the pulse runs. It stays
                // false until CheckUser sets it back.
                if (lblExecRecovery.IsEnabled)
                {
                    lblExecRecovery.IsEnabled = false;
                    // The pulse scales to 1.3 over 50 ms, pauses 100 ms, then scales back to 1
                    // over 50 ms, about 200 ms before CheckUser starts.
                    await lblExecRecovery.ScaleTo(1.3, 50, Easing.Linear);
                    await Task.Delay(100);
                    await lblExecRecovery.ScaleTo(1, 50, Easing.Linear);
                    // CheckUser is async void and is not awaited, so this handler ends once
                    // CheckUser reaches its first await.
                    CheckUser();
                }
            }
            catch (Exception ex)
            {

            }
        }
        #endregion
    }
}
