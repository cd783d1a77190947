using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The app's date picker (DatePickerPopup), a DatePicker the platform renders in the app's style.
    /// </summary>
    public class MyDatePicker : DatePicker
    {
    }
}
