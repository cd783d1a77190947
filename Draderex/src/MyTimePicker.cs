using Xamarin.Forms;

namespace Draderex
{
    /// <summary>
    /// The app's time picker (TimePickerPopup), a TimePicker the platform renders in the app's style.
    /// </summary>
    public class MyTimePicker : TimePicker
    {
    }
}
