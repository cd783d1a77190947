// Stand-in for Android.App.Activity (Mono.Android): a screen of the app; the device creates the launcher activity and calls OnCreate.
using Android.Content;
using Android.OS;

namespace Android.App
{
    public class Activity : Context
    {
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }
    }
}
