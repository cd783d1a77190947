// Stand-in for Syncfusion.SfCalendar.XForms: what the calendar shows (only the view the app sets).
namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode
    {
        MonthView,
    }
}
