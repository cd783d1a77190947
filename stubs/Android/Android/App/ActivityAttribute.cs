// Stand-in for Android.App.ActivityAttribute (Mono.Android): the manifest entry of an activity; MainLauncher marks the one the device starts.
using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Icon { get; set; }

        public string RoundIcon { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ConfigChanges ConfigurationChanges { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}
