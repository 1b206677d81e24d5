// Stand-in for android.content.pm (Android.Content.PM): the package manager answering for the one app package
// (name and version from the app's AndroidManifest.xml beside the program), and the enums the manifest attributes
// and permission results use.

using System;
using System.IO;
using System.Xml.Linq;

namespace Android.Content.PM
{
    public partial class PackageManager : Java.Lang.Object
    {
        internal static readonly PackageManager Instance = new PackageManager();

        private static readonly Lazy<XElement> Manifest = new Lazy<XElement>(() =>
            XElement.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml")));

        /// <summary>The app's package name (Context.PackageName): the manifest's package.</summary>
        public static string AppPackageName => (string)Manifest.Value.Attribute("package");

        /// <summary>The app's version name (PackageInfo.VersionName): the manifest's android:versionName.</summary>
        public static string AppVersionName =>
            (string)Manifest.Value.Attribute(XNamespace.Get("http://schemas.android.com/apk/res/android") + "versionName");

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
