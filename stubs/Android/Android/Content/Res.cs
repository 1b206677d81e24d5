// Stand-in for android.content.res (Android.Content.Res): system Resources with the display metrics, and an
// AssetManager that reads the app's assets from a folder (default: "Assets" beside the program); missing = exception.

using System;
using System.IO;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        private Resources()
        {
        }

        public static Resources System { get; } = new Resources();

        public DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
    }

    public partial class AssetManager : Java.Lang.Object
    {
        internal static readonly AssetManager Instance = new AssetManager();

        private AssetManager()
        {
        }

        /// <summary>The folder that holds the app's assets (e.g. fonts/OpenSans-Regular.ttf).</summary>
        public static string RootDirectory { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>Opens an asset; throws FileNotFoundException (Java: IOException) when it does not exist.</summary>
        public Stream Open(string fileName)
        {
            return File.OpenRead(GetPath(fileName));
        }

        internal string GetPath(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("An asset name is required.", nameof(fileName));
            string path = Path.Combine(RootDirectory, fileName.Replace('/', Path.DirectorySeparatorChar));
            if (!File.Exists(path))
                throw new FileNotFoundException("Asset not found: " + fileName, path);
            return path;
        }
    }
}
