// Stand-in for Android.Content.Context (Mono.Android): system services and resources of the simulated phone.
using Android.Content.Res;
using Android.Views;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string WindowService = "window";

        static readonly IWindowManager s_windowManager = new WindowManager();

        public virtual Resources Resources { get; } = new Resources();

        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == WindowService ? (Java.Lang.Object)s_windowManager : null;
        }
    }
}
