// Stand-in for android.os.Build and Build.VERSION (Android.OS): a plain generic phone on Android 13 (API 33).
// The values are settable so that a test can play another device or release.

namespace Android.OS
{
    public static class Build
    {
        public static string Manufacturer { get; set; } = "Generic";

        public static string Model { get; set; } = "Android Stand-in";

        public static string Hardware { get; set; } = "generic";

        public static class VERSION
        {
            public static string Release { get; set; } = "13";

            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.Tiramisu;
        }
    }

    public enum BuildVersionCodes
    {
        Lollipop = 21,
        O = 26,
        Tiramisu = 33
    }

    /// <summary>Saved instance state; nothing is saved here (the launcher always passes null).</summary>
    public sealed class Bundle : Java.Lang.Object
    {
    }
}
