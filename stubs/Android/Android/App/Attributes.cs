// Stand-in for Mono.Android's manifest attributes (Android.App): [Application] and [Activity] with the properties the
// app sets; the ActivityHost reads MainLauncher, NoHistory and Label from them.

using System;
using Android.Content.PM;

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ApplicationAttribute : Attribute
    {
        public bool Debuggable { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public bool MainLauncher { get; set; }

        public string Theme { get; set; }

        public string Icon { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }

        public bool Exported { get; set; }

        public bool NoHistory { get; set; }
    }
}
