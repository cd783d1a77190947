// Stand-in for Syncfusion.SfCalendar.XForms: what SfCalendar.SelectionChanged reports.
using System;
using System.Collections.Generic;

namespace Syncfusion.SfCalendar.XForms
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public SelectionChangedEventArgs(IList<DateTime> dateAdded, IList<DateTime> dateRemoved)
        {
            DateAdded = dateAdded;
            DateRemoved = dateRemoved;
        }

        /// <summary>The whole selection after the change.</summary>
        public IList<DateTime> DateAdded { get; }

        /// <summary>The days this change unselected.</summary>
        public IList<DateTime> DateRemoved { get; }
    }
}
