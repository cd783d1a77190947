// Stand-in for Xamarin.Forms' Android Platform object: what the headless phone shows beyond pages (dialogs, opened links) and the loaded application.
using System;
using System.Collections.Generic;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>State of the headless platform that the device (stubs/AndroidDevice) reads.</summary>
    public static class HeadlessPlatform
    {
        static readonly object s_lock = new object();
        static readonly List<Uri> s_openedUris = new List<Uri>();
        static readonly List<HeadlessDialog> s_dialogs = new List<HeadlessDialog>();
        static readonly object s_subscriber = new object();
        static bool s_subscribed;

        /// <summary>The application passed to FormsAppCompatActivity.LoadApplication.</summary>
        public static Application Application { get; private set; }

        /// <summary>Raised when an activity loads its application (LoadApplication).</summary>
        public static event Action<Application> ApplicationLoaded;

        /// <summary>Set when the app asked to quit (Application.Quit / Device.PlatformServices.QuitApplication).</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>Links the app opened (Device.OpenUri / Launcher), oldest first.</summary>
        public static IReadOnlyList<Uri> OpenedUris
        {
            get { lock (s_lock) return s_openedUris.ToArray(); }
        }

        /// <summary>Dialogs (DisplayAlert, DisplayActionSheet, DisplayPromptAsync) still open, the newest last.</summary>
        public static IReadOnlyList<HeadlessDialog> Dialogs
        {
            get { lock (s_lock) return s_dialogs.ToArray(); }
        }

        /// <summary>Forgets the loaded application, dialogs, links and quit request (for a fresh start).</summary>
        public static void Reset()
        {
            lock (s_lock)
            {
                s_openedUris.Clear();
                s_dialogs.Clear();
            }

            Application = null;
            QuitRequested = false;
        }

        internal static void Load(Application application)
        {
            Application = application;
            QuitRequested = false;
            ApplicationLoaded?.Invoke(application);
        }

        internal static void RecordOpenedUri(Uri uri)
        {
            lock (s_lock)
            {
                s_openedUris.Add(uri);
            }
        }

        internal static void RequestQuit() => QuitRequested = true;

        internal static void CloseDialog(HeadlessDialog dialog)
        {
            lock (s_lock)
            {
                s_dialogs.Remove(dialog);
            }
        }

        internal static void SubscribeDialogs()
        {
            if (s_subscribed)
            {
                return;
            }

            s_subscribed = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(s_subscriber, Page.AlertSignalName, (page, args) => Open(new HeadlessDialog(args)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(s_subscriber, Page.ActionSheetSignalName, (page, args) => Open(new HeadlessDialog(args)));
            MessagingCenter.Subscribe<Page, PromptArguments>(s_subscriber, Page.PromptSignalName, (page, args) => Open(new HeadlessDialog(args)));
        }

        static void Open(HeadlessDialog dialog)
        {
            lock (s_lock)
            {
                s_dialogs.Add(dialog);
            }
        }
    }
}
