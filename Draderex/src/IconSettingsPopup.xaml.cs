/*
 * Shows a popup for choosing an icon from a dashboard list. While it is visible, it listens to the
 * app-wide EndOperation event. When a touched item arrives, it re-raises that item's icon as an
 * icon-popup event and then closes itself.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Extensions;

namespace Draderex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconSettingsPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        #region Global variables
        public DashboardIconListViewModel MyDashboard;
        private App.EndOperationEventArgs Event;
        #endregion
        #region costruttori
        public IconSettingsPopup()
        {

            InitializeComponent();
            lblTitle.Text = AppResources.txtSelectIcon;
            btnClose.Text = AppResources.txtClose;

        }
        #endregion
        #region Eventi
        #region override
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {

                // A new view model is built each time the popup appears, so the list is rebuilt on
                // every showing.
                MyDashboard = new DashboardIconListViewModel();
                BindingContext = MyDashboard;

                // This pairs with the unsubscribe in OnDisappearing, so the handler is attached
                // only while the page is shown.
                App.EndOperation += App_EndOperation;

            }
            catch (Exception)
            {
            }

        }

        protected override void OnDisappearing()
        {

            try
            {

                App.EndOperation -= App_EndOperation;

            }
            catch (Exception)
            {
            }

            base.OnDisappearing();
        }

        #endregion
        #region event
        private async void App_EndOperation(object sender, App.EndOperationEventArgs e)
        {
            try
            {


                if (e.Type == App.EnumEventType.EventTouchItem)
                {
                    // This cast assumes touch-item data is LampDetails; any other type throws, and
                    // the catch swallows it.
                    LampDetails selectedLamp = (LampDetails)e.Data;
                    if (selectedLamp != null)
                    {
                        Event = new App.EndOperationEventArgs(App.EnumEventType.EventIconPopup);
                        Event.Data = selectedLamp.Icon;
                        // Listeners receive the chosen icon before the popup is popped.
                        App.RaiseEvent(this, Event);
                        await Navigation.PopPopupAsync();
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        async void OnClose(object sender, EventArgs e)
        {

            await Navigation.PopPopupAsync();

        }

        #endregion
        #endregion

    }
}
