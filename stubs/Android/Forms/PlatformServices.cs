// Stand-in for what the Android platform gives Xamarin.Forms through Forms.Init (its AndroidPlatformServices, device
// info, ticker, isolated storage, system resources, properties store and expression search), on this machine: the
// main thread is the one Looper, sizes come from the renderers, storage is a folder under the temp directory.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using Newtonsoft.Json;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    internal sealed class AndroidPlatformServices : IPlatformServices
    {
        private static readonly Lazy<HttpClient> Http = new Lazy<HttpClient>(() => new HttpClient());

        public bool IsInvokeRequired => !Looper.MainLooper.IsMainThread;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// The theme is always Light here, unlike Forms on Android, which reads Dark or Light from
        /// the device's night-mode setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => Looper.MainLooper.Post(action);

        public Ticker CreateTicker() => new AndroidTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
            {
                var bytes = md5.ComputeHash(Encoding.UTF8.GetBytes(input ?? string.Empty));
                var builder = new StringBuilder(bytes.Length * 2);
                foreach (var b in bytes)
                    builder.Append(b.ToString("x2"));
                return builder.ToString();
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        // Android's theme text sizes (sp = Forms units here).
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Default:
                    if (targetElementType != null && typeof(Button).IsAssignableFrom(targetElementType))
                        return 14;
                    if (targetElementType != null && typeof(Label).IsAssignableFrom(targetElementType))
                        return 12;
                    if (targetElementType != null && (typeof(Entry).IsAssignableFrom(targetElementType) || typeof(Editor).IsAssignableFrom(targetElementType)))
                        return 18;
                    return 14;
                case NamedSize.Micro:
                    return 10;
                case NamedSize.Small:
                    return 12;
                case NamedSize.Medium:
                    return 14;
                case NamedSize.Large:
                    return 18;
                case NamedSize.Body:
                    return 16;
                case NamedSize.Caption:
                    return 12;
                case NamedSize.Header:
                    return 14;
                case NamedSize.Subtitle:
                    return 16;
                case NamedSize.Title:
                    return 24;
                default:
                    throw new ArgumentOutOfRangeException(nameof(size));
            }
        }

        // As on Android: the element's renderer measures its native view in pixels; Forms gets device-independent units.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            var renderer = Platform.GetRenderer(view);
            if (renderer == null)
                return new SizeRequest(Size.Zero, Size.Zero);
            double density = Platform.Density;
            // Constraints reach the renderer as plain pixels, with infinity mapped to
            // int.MaxValue. Forms instead passes Android MeasureSpec values: at-most for a finite
            // constraint and unspecified for an infinite one.
            int ToPixels(double value) => double.IsPositiveInfinity(value) || value >= int.MaxValue / density
                ? int.MaxValue
                : (int)Math.Max(0, Math.Round(value * density));
            var request = renderer.GetDesiredSize(ToPixels(widthConstraint), ToPixels(heightConstraint));
            return new SizeRequest(
                new Size(request.Request.Width / density, request.Request.Height / density),
                new Size(request.Minimum.Width / density, request.Minimum.Height / density));
        }

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            var response = await Http.Value.GetAsync(uri, cancellationToken).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                return null;
            return await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new AndroidIsolatedStorageFile(AndroidIsolatedStorageFile.Root);

        /// <summary>
        /// The URI is only printed to the console. Forms on Android starts a view intent for it, so
        /// another app opens the link.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine("[open-uri] " + uri);

        public void QuitApplication() => Looper.MainLooper.Post(global::Android.App.ActivityHost.Shutdown);

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            long delay = Math.Max(0, (long)interval.TotalMilliseconds);
            void Tick()
            {
                if (callback())
                    Looper.MainLooper.PostDelayed(Tick, delay);
            }
            Looper.MainLooper.PostDelayed(Tick, delay);
        }
    }

    internal sealed class AndroidDeviceInfo : DeviceInfo
    {
        private static global::Android.Util.DisplayMetrics Metrics => global::Android.Content.Res.Resources.System.DisplayMetrics;

        public override Size PixelScreenSize => new Size(Metrics.WidthPixels, Metrics.HeightPixels);

        public override Size ScaledScreenSize => new Size(Metrics.WidthPixels / Metrics.Density, Metrics.HeightPixels / Metrics.Density);

        public override double ScalingFactor => Metrics.Density;
    }

    // System animations are off: an animation jumps to its end (as on a device with animator duration scale 0).
    internal sealed class AndroidTicker : Ticker
    {
        private bool enabled;

        public override bool SystemEnabled => false;

        protected override void EnableTimer()
        {
            if (enabled)
                return;
            enabled = true;
            Looper.MainLooper.Post(Frame);
        }

        protected override void DisableTimer()
        {
            enabled = false;
        }

        private void Frame()
        {
            if (!enabled)
                return;
            SendSignals();
            if (enabled)
                Looper.MainLooper.PostDelayed(Frame, 16);
        }
    }

    internal sealed class AndroidIsolatedStorageFile : IIsolatedStorageFile
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "android-stub-data", "files");

        private readonly string root;

        public AndroidIsolatedStorageFile(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) =>
            Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path)), TimeSpan.Zero));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));

        private string Full(string path) => Path.Combine(root, path ?? string.Empty);
    }

    // The theme's text styles, under the keys Device.Styles names.
    internal sealed class AndroidSystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            var dictionary = new ResourceDictionary();
            Style TextStyle(double size) =>
                new Style(typeof(Label)) { Setters = { new Setter { Property = Label.FontSizeProperty, Value = size } } };
            dictionary[Device.Styles.TitleStyleKey] = TextStyle(24);
            dictionary[Device.Styles.SubtitleStyleKey] = TextStyle(16);
            dictionary[Device.Styles.BodyStyleKey] = TextStyle(14);
            dictionary[Device.Styles.CaptionStyleKey] = TextStyle(12);
            dictionary[Device.Styles.ListItemTextStyleKey] = TextStyle(16);
            dictionary[Device.Styles.ListItemDetailTextStyleKey] = TextStyle(14);
            return dictionary;
        }
    }

    // Application.Properties, kept in a JSON file in the app's storage folder.
    internal sealed class AndroidDeserializer : IDeserializer
    {
        private static readonly string FilePath = Path.Combine(AndroidIsolatedStorageFile.Root, "PropertyStore.json");
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = null;
            try
            {
                if (File.Exists(FilePath))
                    result = JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath), Settings);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[forms] could not read the properties store: " + ex.Message);
            }
            return Task.FromResult(result ?? new Dictionary<string, object>());
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(properties ?? new Dictionary<string, object>(), Settings));
            return Task.CompletedTask;
        }
    }

    // Finds the objects of type T that an expression (e.g. RelativeLayout's () => view.Width) reads.
    internal sealed class AndroidExpressionSearch : ExpressionVisitor, IExpressionSearch
    {
        private readonly List<object> results = new List<object>();
        private Type targetType;

        public List<T> FindObjects<T>(Expression expression) where T : class
        {
            lock (this)
            {
                results.Clear();
                targetType = typeof(T);
                Visit(expression);
                return results.OfType<T>().Distinct().ToList();
            }
        }

        protected override Expression VisitMember(MemberExpression node)
        {
            if (node.Expression is ConstantExpression constant && constant.Value != null)
            {
                object value = null;
                if (node.Member is FieldInfo field)
                    value = field.GetValue(constant.Value);
                else if (node.Member is PropertyInfo property)
                    value = property.GetValue(constant.Value);
                if (value != null && targetType.IsInstanceOfType(value))
                    results.Add(value);
            }
            return base.VisitMember(node);
        }

        protected override Expression VisitConstant(ConstantExpression node)
        {
            if (node.Value != null && targetType.IsInstanceOfType(node.Value))
                results.Add(node.Value);
            return base.VisitConstant(node);
        }
    }
}
