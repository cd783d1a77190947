// Stand-in for Syncfusion.SfCalendar.XForms: a month calendar whose selection holds real dates and raises SelectionChanged.
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class SfCalendar : View
    {
        public SfCalendar()
        {
            DisplayDate = DateTime.Today;
        }

        public SelectionMode SelectionMode { get; set; }

        public ViewMode ViewMode { get; set; }

        public bool ShowLeadingAndTrailingDays { get; set; }

        /// <summary>When false, days before today cannot be selected.</summary>
        public bool EnableDatesInPast { get; set; }

        public bool ShowNavigationButtons { get; set; }

        public bool ShowYearView { get; set; }

        public MonthViewSettings MonthViewSettings { get; } = new MonthViewSettings();

        public DateTime MinDate { get; set; } = DateTime.MinValue;

        public DateTime MaxDate { get; set; } = DateTime.MaxValue;

        /// <summary>Days that cannot be selected.</summary>
        public List<DateTime> BlackoutDates { get; set; }

        /// <summary>The selected days. The calendar keeps the list it is given and changes it in place.</summary>
        public List<DateTime> SelectedDates { get; set; }

        /// <summary>A day of the month shown.</summary>
        public DateTime DisplayDate { get; set; }

        /// <summary>
        /// Raised when a tap changes the selection (not when code sets SelectedDates). DateAdded holds
        /// the whole selection after the change, DateRemoved the days the tap unselected.
        /// </summary>
        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        /// <summary>Redraws; nothing to do here.</summary>
        public void Refresh()
        {
        }

        /// <summary>
        /// The user's tap on a day: an unselected day is selected, a selected one unselected. Days out
        /// of MinDate..MaxDate, blacked out, or in the past while EnableDatesInPast is false are not
        /// selectable: the tap does nothing and false is returned.
        /// </summary>
        public bool TapDate(DateTime date)
        {
            var day = date.Date;
            if (day < MinDate.Date || day > MaxDate.Date)
                return false;
            if (!EnableDatesInPast && day < DateTime.Today)
                return false;
            if (BlackoutDates != null && BlackoutDates.Exists(d => d.Date == day))
                return false;

            if (SelectedDates == null)
                SelectedDates = new List<DateTime>();
            var removed = new List<DateTime>();
            if (SelectedDates.Exists(d => d.Date == day))
            {
                removed.AddRange(SelectedDates.FindAll(d => d.Date == day));
                SelectedDates.RemoveAll(d => d.Date == day);
            }
            else
            {
                SelectedDates.Add(day);
            }
            DisplayDate = day;
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(new List<DateTime>(SelectedDates), removed));
            return true;
        }
    }
}
