// Stand-in for android.content.pm (Android.Content.PM): the package manager answering for the one app package
// (name and version settable), and the enums the manifest attributes and permission results use.

using System;

namespace Android.Content.PM
{
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        /// <summary>The app's package name (Context.PackageName).</summary>
        public static string AppPackageName { get; set; } = "com.evnenor.ehsip";

        /// <summary>The app's version name (PackageInfo.VersionName).</summary>
        public static string AppVersionName { get; set; } = "1.0.0";

        /// <summary>Only the app's own package is installed here; any other name throws NameNotFoundException.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (packageName != AppPackageName)
                throw new NameNotFoundException(packageName);
            return new PackageInfo(packageName, AppVersionName);
        }

        public class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name)
                : base(name)
            {
            }
        }
    }

    public class PackageInfo : Java.Lang.Object
    {
        internal PackageInfo(string packageName, string versionName)
        {
            PackageName = packageName;
            VersionName = versionName;
        }

        public string PackageName { get; }

        public string VersionName { get; }
    }

    /// <summary>Which extra details GetPackageInfo adds; the callers pass 0 (none).</summary>
    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public enum ScreenOrientation
    {
        Unspecified = -1,
        Landscape = 0,
        Portrait = 1
    }
}
