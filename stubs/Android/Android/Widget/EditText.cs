// Stand-in for Android.Widget.EditText (Mono.Android): the native text box behind a picker renderer; only its gravity is kept.
using Android.Views;

namespace Android.Widget
{
    public class EditText : Java.Lang.Object
    {
        public GravityFlags Gravity { get; set; } = GravityFlags.Start | GravityFlags.CenterVertical;
    }
}
