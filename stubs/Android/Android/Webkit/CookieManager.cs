// Stand-in for android.webkit.CookieManager (Android.Webkit): the web views' cookie jar, kept in memory by URL host;
// the sign-in stand-in stores its session cookie here, and ClearCookies empties it.

using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public partial class CookieManager : Java.Lang.Object
    {
        private readonly object gate = new object();
        private readonly Dictionary<string, Dictionary<string, string>> cookies =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        private CookieManager()
        {
        }

        public static CookieManager Instance { get; } = new CookieManager();

        /// <summary>Stores "name=value[; attributes]" for the URL's host.</summary>
        public void SetCookie(string url, string value)
        {
            if (string.IsNullOrEmpty(value))
                return;
            string pair = value.Split(';')[0];
            int equals = pair.IndexOf('=');
            string name = (equals < 0 ? pair : pair.Substring(0, equals)).Trim();
            string content = equals < 0 ? string.Empty : pair.Substring(equals + 1).Trim();
            lock (gate)
            {
                string host = HostOf(url);
                if (!cookies.TryGetValue(host, out var jar))
                    cookies[host] = jar = new Dictionary<string, string>();
                jar[name] = content;
            }
        }

        /// <summary>The URL host's cookies as "a=1; b=2", or null when there are none.</summary>
        public string GetCookie(string url)
        {
            lock (gate)
            {
                if (!cookies.TryGetValue(HostOf(url), out var jar) || jar.Count == 0)
                    return null;
                return string.Join("; ", jar.Select(c => c.Key + "=" + c.Value));
            }
        }

        public bool HasCookies()
        {
            lock (gate)
                return cookies.Values.Any(jar => jar.Count > 0);
        }

        /// <summary>
        /// Removes every cookie. The callback, when given, is called on the main loop afterwards (with null: the Java
        /// Boolean Android passes does not exist here).
        /// </summary>
        public void RemoveAllCookies(IValueCallback callback)
        {
            lock (gate)
                cookies.Clear();
            if (callback != null)
                Android.OS.Looper.MainLooper.Post(() => callback.OnReceiveValue(null));
        }

        [Obsolete("deprecated since API 21: use RemoveAllCookies(IValueCallback)")]
        public void RemoveAllCookie()
        {
            lock (gate)
                cookies.Clear();
        }

        private static string HostOf(string url) =>
            Uri.TryCreate(url ?? string.Empty, UriKind.Absolute, out var uri) ? uri.Host : url ?? string.Empty;
    }
}
