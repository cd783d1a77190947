// Stand-in for Xamarin.Forms.Forms (Xamarin.Forms.Platform.Android): Init installs the headless Android platform.
using System.Reflection;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>
        /// Installs the headless platform: platform services on the main loop (bound to the calling thread if it has
        /// none yet), the phone's screen, idiom Phone, runtime platform Android, the system resources, dialogs.
        /// </summary>
        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            if (MainLoop.Thread == null)
            {
                MainLoop.Attach();
            }

            if (activity != null)
            {
                // On Android every assembly of the app is loaded at start: DependencyService and the registrar scan them.
                foreach (var reference in activity.GetType().Assembly.GetReferencedAssemblies())
                {
                    try
                    {
                        Assembly.Load(reference);
                    }
                    catch
                    {
                        // A reference the app never loads stays unloaded.
                    }
                }
            }

            Device.PlatformServices = new HeadlessPlatformServices();
            Device.Info = new HeadlessDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            Device.SetFlowDirection(FlowDirection.LeftToRight);
            DependencyService.Register<ISystemResourcesProvider, HeadlessSystemResources>();
            HeadlessPlatform.SubscribeDialogs();
            IsInitialized = true;
        }
    }
}
