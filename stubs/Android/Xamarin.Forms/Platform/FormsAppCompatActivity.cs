// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Xamarin.Forms application.
using System;
using global::Android.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        /// <summary>
        /// Makes the application current and hands it to the headless platform; its start (OnStart) follows on the
        /// main loop, as Android's onStart follows onCreate. Pages appear as the device shows them.
        /// </summary>
        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
            {
                throw new ArgumentNullException(nameof(application));
            }

            if (Xamarin.Forms.Application.Current != application)
            {
                Xamarin.Forms.Application.SetCurrentApplication(application);
            }

            HeadlessPlatform.SubscribeDialogs();
            HeadlessPlatform.Load(application);
            MainLoop.Post(application.SendStart);
        }
    }
}
