// Stand-in for Android.App.Application (Mono.Android): the process-wide application context.
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        static readonly Application s_context = new Application();

        public static Context Context => s_context;
    }
}
