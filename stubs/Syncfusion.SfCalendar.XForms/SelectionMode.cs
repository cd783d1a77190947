// Stand-in for Syncfusion.SfCalendar.XForms: how many days the calendar selects (only the mode the app sets).
namespace Syncfusion.SfCalendar.XForms
{
    public enum SelectionMode
    {
        MultiSelection,
    }
}
