// Stand-in for Syncfusion.SfCalendar.XForms: the month view's colours (kept only; nothing is drawn).
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public class MonthViewSettings
    {
        public Color SelectedDayTextColor { get; set; }

        public Color DateSelectionColor { get; set; }
    }
}
