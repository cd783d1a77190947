/*
 * Shows a popup where the user picks a date, starting from the current date and time. Tapping OK
 * plays a short pulse on the OK image, raises an app-wide event of type EventDatePickerPopup
 * carrying the chosen date, and then closes the popup. Tapping the background does not close it.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{
    /// <summary>
    /// Date picker popup.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DatePickerPopup : PopupPage
    {
        App.EndOperationEventArgs Event;

        /// <summary>
        /// Initializes a new instance of the <see cref="Draderex.DatePickerPopup"/> class.
        /// </summary>
        public DatePickerPopup(string Title)
        {
            InitializeComponent();

            // Non-phone idioms get wider side margins so the alert stays narrow on larger screens.
            if (Device.Idiom == Xamarin.Forms.TargetIdiom.Phone)
            {
                Alert.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                Alert.Margin = new Thickness(150, 0, 150, 0);
            }

            lblTitle.Text = Title;
            Calendar.Format = "dd/MM/yyyy";
            Calendar.Date = DateTime.Now;
        }

        /// <summary>
        /// Scale event.
        /// </summary>
        async void BoxOk_Tapped(object sender, EventArgs e)
        {
            try
            {
                await imgOk.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await imgOk.ScaleTo(1, 50, Easing.Linear);

                // The event is raised before the pop, so listeners get the date while the popup is
                // still shown.
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventDatePickerPopup);
                Calendar.Format = "dd/MM/yyyy";
                Event.Data = Calendar.Date;

                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync();
            }
            catch (Exception)
            {
            }
        }

        protected override bool OnBackgroundClicked()
        {
            // Returning false keeps the popup open on background taps.
            return false;
        }
    }
}
