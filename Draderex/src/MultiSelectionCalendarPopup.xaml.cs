/*
 * Builds a popup where the user picks several days of the current year on a Syncfusion calendar
 * and hands them back to the app. Each constructor applies the same layout, labels, colours and
 * January-to-December range, then optionally sets blacked-out days and preselected days.
 * SelectedDatesList is the shared state: the calendar's selection handler rebuilds it, the
 * select-all-month button fills it, and the confirm button sends it through App.RaiseEvent before
 * closing. The selection handler is attached in OnAppearing and detached in OnDisappearing, so it
 * is only active while the popup is on screen.
 */
using Draderex.Animations;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Syncfusion.SfCalendar.XForms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Draderex
{  

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiSelectionCalendarPopup : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// Built fresh on each confirm to carry the chosen dates to App.RaiseEvent; it holds no
        /// state between confirms.
        /// </summary>
        App.EndOperationEventArgs Event;
        /// <summary>
        /// Stays null until a selection change, a select-all-month press, or the third constructor
        /// with a non-empty DaysList sets it, so a confirm without any of these reports null.
        /// </summary>
        List<DateTime> SelectedDatesList;
        /// <summary>
        /// Plain variant with no blacked-out and no preselected days; the title is shown as given
        /// while the button texts come from AppResources in upper case.
        /// </summary>
        public MultiSelectionCalendarPopup(string Title)
        {
            InitializeComponent();
            // Phones get 50 units of side margin and every other idiom 150, so the calendar does
            // not stretch across wide tablet screens.
            if (Device.Idiom == TargetIdiom.Phone)
            {
                calendar.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                calendar.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitle.Text = Title;
            btnConfirm.Text = AppResources.txtConfirm.ToUpper();
            btnClose.Text = AppResources.txtClose.ToUpper();
            btnSelectAllMonth.Text = AppResources.txtSelectAllMonth.ToUpper();
            calendar.MonthViewSettings.SelectedDayTextColor = Color.White;
            calendar.MonthViewSettings.DateSelectionColor = Color.FromHex("#009FE3");
            calendar.ShowNavigationButtons = true;
            // MaxDate and MinDate pin navigation to the current year, for example 1 January to 31
            // December of the year the popup is built in; no day outside it can be shown or
            // picked.
            calendar.MaxDate = new DateTime(DateTime.Now.Year, 12, 31);
            calendar.MinDate = new DateTime(DateTime.Now.Year, 1, 1);
            calendar.ShowYearView = false;
        }

        /// <summary>
        /// Same setup as the first constructor, but every date in DaysList is blacked out and
        /// cannot be selected.
        /// </summary>
        public MultiSelectionCalendarPopup(string Title, List<DateTime> DaysList)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                calendar.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                calendar.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitle.Text = Title;
            btnConfirm.Text = AppResources.txtConfirm.ToUpper();
            btnClose.Text = AppResources.txtClose.ToUpper();
            btnSelectAllMonth.Text = AppResources.txtSelectAllMonth.ToUpper();
            calendar.MonthViewSettings.SelectedDayTextColor = Color.White;
            calendar.MonthViewSettings.DateSelectionColor = Color.FromHex("#009FE3");
            calendar.ShowNavigationButtons = true;
            calendar.MaxDate = new DateTime(DateTime.Now.Year, 12, 31);
            calendar.MinDate = new DateTime(DateTime.Now.Year, 1, 1);
            calendar.ShowYearView = false;
            calendar.BlackoutDates = DaysList;
        }

        /// <summary>
        /// Here DaysList is the preselection and NonSelectableDaysList holds the blacked-out days.
        /// </summary>
        public MultiSelectionCalendarPopup(string Title, List<DateTime> DaysList, List<DateTime> NonSelectableDaysList)
        {
            InitializeComponent();
            if (Device.Idiom == TargetIdiom.Phone)
            {
                calendar.Margin = new Thickness(50, 0, 50, 0);
            }
            else
            {
                calendar.Margin = new Thickness(150, 0, 150, 0);
            }
            lblTitle.Text = Title;
            btnConfirm.Text = AppResources.txtConfirm.ToUpper();
            btnClose.Text = AppResources.txtClose.ToUpper();
            btnSelectAllMonth.Text = AppResources.txtSelectAllMonth.ToUpper();
            calendar.MonthViewSettings.SelectedDayTextColor = Color.White;
            calendar.MonthViewSettings.DateSelectionColor = Color.FromHex("#009FE3");
            calendar.ShowNavigationButtons = true;
            calendar.MaxDate = new DateTime(DateTime.Now.Year, 12, 31);
            calendar.MinDate = new DateTime(DateTime.Now.Year, 1, 1);
            calendar.ShowYearView = false;
            calendar.BlackoutDates = NonSelectableDaysList;
            // The calendar gets its own copy of DaysList, so later changes to the caller's list do
            // not touch the calendar's selection.
            calendar.SelectedDates = new List<DateTime>(DaysList);
            // When DaysList is empty, SelectedDatesList stays null; confirming right away then
            // sends null rather than an empty list.
            if (DaysList.Count > 0)

            {
                SelectedDatesList = new List<DateTime>(DaysList);
            }
        }

        /// <summary>
        /// Subscribing here and unsubscribing in OnDisappearing stops the handler from being
        /// attached twice when the popup appears more than once.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            try
            {
                calendar.SelectionChanged += Calendar_SelectionChanged;
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Rebuilds SelectedDatesList from the event arguments alone, so the list reflects only the
        /// dates this event reports as added, not any earlier contents.
        /// </summary>
        void Calendar_SelectionChanged(object sender, Syncfusion.SfCalendar.XForms.SelectionChangedEventArgs e)
        {
            try
            {
                // Clears the earlier contents before either branch fills the list again.
                SelectedDatesList = new List<DateTime>();

                IList<DateTime> added = e.DateAdded;
                IList<DateTime> removed = e.DateRemoved;
                // With a removed list, dates that appear among the added ones are first deleted
                // from e.DateRemoved, and the result is the added dates minus what removed still
                // holds; Except also collapses duplicate added dates into one.
                if (removed != null)
                {
                    // ToList takes a snapshot, so Remove can change e.DateRemoved while the loop
                    // walks the copy without breaking the enumeration.
                    foreach (var dt in e.DateRemoved.ToList())
                        if (e.DateAdded.Contains(dt))
                            e.DateRemoved.Remove(dt);
                    SelectedDatesList = added.Except(removed).ToList();
                }
                else
                {
                    // With no removed list, every added date is taken; if e.DateAdded is also
                    // null, ToList throws and the catch below leaves the list empty.
                    SelectedDatesList = added.ToList();
                }

            }
            catch (Exception ex)
            {

            }
        }


        

        /// <summary>
        /// The handler is detached before base.OnDisappearing so no selection events reach a popup
        /// that is closing.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                calendar.SelectionChanged -= Calendar_SelectionChanged;
            }
            catch (Exception ex)
            {

            }

            base.OnDisappearing();
        }

        /// <summary>
        /// Returning false keeps the popup open when the user taps outside it, so it can only be
        /// left through the Close or Confirm buttons.
        /// </summary>
        protected override bool OnBackgroundClicked()
        {
            return false;
        }
        /// <summary>
        /// Closes without raising any event, so whatever is in SelectedDatesList is never reported.
        /// </summary>
        async void btnClose_Clicked(object sender, EventArgs e)
        {
            await Navigation.PopPopupAsync();
        }

        /// <summary>
        /// The button pulses first: it scales to 1.3 over 50 ms, pauses 100 ms, then scales back
        /// over 50 ms, about 200 ms in all, before the dates are sent.
        /// </summary>
        async void btnConfirm_Clicked(object sender, EventArgs e)
        {

            try
            {
                await btnConfirm.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnConfirm.ScaleTo(1, 50, Easing.Linear);

                
                // The event type tells App listeners that this data comes from the multi-selection
                // calendar.
                Event = new App.EndOperationEventArgs(App.EnumEventType.EventMultiSelectionCalendar);
                // Data may be null, an empty list, or the dates built by the handler or by
                // GetAllMonth.
                Event.Data = SelectedDatesList;
                // The event is raised before the popup is popped, so listeners get the dates while
                // the popup is still on the navigation stack.
                App.RaiseEvent(this, Event);
                await Navigation.PopPopupAsync();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Adds every day of the month shown on screen to the selection, keeping days already
        /// chosen and skipping blacked-out ones.
        /// </summary>
        async void btnSelectAllMonth_Clicked(object sender, EventArgs e)
        {
            try
            {
                await btnSelectAllMonth.ScaleTo(1.3, 50, Easing.Linear);
                await Task.Delay(100);
                await btnSelectAllMonth.ScaleTo(1, 50, Easing.Linear);
                   
                // DisplayDate decides the month, so after the user navigates to a later month the
                // days of that month are the ones added.
                GetAllMonth(calendar.DisplayDate);
                // The grown list is pushed back to the calendar and Refresh redraws it so the new
                // days appear selected at once.
                calendar.SelectedDates = SelectedDatesList;
                calendar.Refresh();
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Adds to SelectedDatesList each day of date's month that is neither blacked out nor
        /// already selected; it never removes a day, so pressing the button twice adds nothing the
        /// second time.
        /// </summary>
        private void GetAllMonth(DateTime date)
        {
            try
            {
                // In the branch with a non-empty blackout list, add is set to true again for each
                // day; in the other branches it is not read.
                bool add = true;
                if (SelectedDatesList == null)
                {
                    SelectedDatesList = new List<DateTime>();
                }
                // The switch only decides how many days to walk; the body of each case is the
                // same.
                switch (date.Month)
                {
                    // Months with 31 days: January, March, May, July, August, October and
                    // December.
                    case 1:
                    case 3:
                    case 5:
                    case 7:
                    case 8:
                    case 10:
                    case 12:
                        {
                            for (int i = 1; i <= 31; i++)
                            {
                                // A null blackout list and an empty one both fall through to a
                                // plain Contains check; only a non-empty list triggers the
                                // blackout scan.
                                if (calendar.BlackoutDates != null)
                                {
                                    if (calendar.BlackoutDates.Count > 0)
                                    {
                                        add = true;
                                        foreach (DateTime bdate in calendar.BlackoutDates)
                                        {
                                            // The blackout test uses ==, so a blackout value
                                            // counts only if its time part matches the midnight
                                            // date built here.
                                            if (new DateTime(date.Year, date.Month, i) == bdate)
                                            {
                                                add = false;//indisponibile non lo aggiungo
                                            }                                                                             
                                        }
                                        if (add)
                                        {
                                            DateTime d = new DateTime(date.Year, date.Month, i);
                                            // Unlike the blackout test, already-selected days are
                                            // matched on year, month and day only, so a selected
                                            // date with a time part still stops a duplicate
                                            // midnight entry.
                                            if (SelectedDatesList.Count > 0)
                                            {
                                                foreach(DateTime dSelected in SelectedDatesList)
                                                {
                                                    if(dSelected.Year==d.Year && dSelected.Month == d.Month && dSelected.Day == d.Day)
                                                    {
                                                        add = false;
                                                    }
                                                }
                                            }
                                            if (add)
                                            {
                                                SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //lista non nulla ma vuota
                                        if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                            SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                    }
                                }
                                else
                                {
                                    // No blackouts apply, so each day is added unless an exactly
                                    // equal date is already in the list.
                                    if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                        SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                }
                            }
                        }
                        break;
                    // Months with 30 days: April, June, September and November; for April with 10
                    // April blacked out and nothing selected, 29 days are added.
                    case 4:
                    case 6:
                    case 9:
                    case 11:
                        {
                            // Walks days 1 to 30 of the month, applying the same blackout and
                            // duplicate checks as the 31-day case.
                            for (int i = 1; i <= 30; i++)
                            {
                                if (calendar.BlackoutDates != null)
                                {
                                    if (calendar.BlackoutDates.Count > 0)
                                    {
                                        add = true;
                                        foreach (DateTime bdate in calendar.BlackoutDates)
                                        {
                                            if (new DateTime(date.Year, date.Month, i) == bdate)
                                            {
                                                add = false;//indisponibile non lo aggiungo
                                            }
                                        }
                                        if (add)
                                        {
                                            DateTime d = new DateTime(date.Year, date.Month, i);
                                            if (SelectedDatesList.Count > 0)
                                            {
                                                foreach (DateTime dSelected in SelectedDatesList)
                                                {
                                                    if (dSelected.Year == d.Year && dSelected.Month == d.Month && dSelected.Day == d.Day)
                                                    {
                                                        add = false;
                                                    }
                                                }
                                            }
                                            if (add)
                                            {
                                                SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //lista non nulla ma vuota
                                        if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                            SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                    }
                                }
                                else
                                {
                                    // Same exact-match duplicate check as in the 31-day case.
                                    if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                        SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                }
                            }
                        }
                        break;
                    // February alone uses DateTime.DaysInMonth, which gives 29 in leap years such
                    // as 2024 and 28 otherwise.
                    case 2:
                        {
                            // The bound is worked out again on each pass but is the same for the
                            // whole loop.
                            for (int i = 1; i <= DateTime.DaysInMonth(date.Year, date.Month); i++)
                            {
                                if (calendar.BlackoutDates != null)
                                {
                                    if (calendar.BlackoutDates.Count > 0)
                                    {
                                        add = true;
                                        foreach (DateTime bdate in calendar.BlackoutDates)
                                        {
                                            if (new DateTime(date.Year, date.Month, i) == bdate)
                                            {
                                                add = false;//indisponibile non lo aggiungo
                                            }
                                        }
                                        if (add)
                                        {
                                            DateTime d = new DateTime(date.Year, date.Month, i);
                                            if (SelectedDatesList.Count > 0)
                                            {
                                                foreach (DateTime dSelected in SelectedDatesList)
                                                {
                                                    if (dSelected.Year == d.Year && dSelected.Month == d.Month && dSelected.Day == d.Day)
                                                    {
                                                        add = false;
                                                    }
                                                }
                                            }
                                            if (add)
                                            {
                                                SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                            }
                                        }
                                    }
                                    else
                                    {
                                        //lista non nulla ma vuota
                                        if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                            SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                    }
                                }
                                else
                                {
                                    // Same exact-match duplicate check as the other two cases.
                                    if (!SelectedDatesList.Contains(new DateTime(date.Year, date.Month, i)))
                                        SelectedDatesList.Add(new DateTime(date.Year, date.Month, i));
                                }
                            }
                        }
                        // All twelve months fall into one of the three cases, so every month is
                        // covered.
                        break;
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
