// Stand-in for android.webkit.CookieManager (Android.Webkit): no web view runs here, so there are no cookies to remove.

using System;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public partial class CookieManager : Java.Lang.Object
    {
        private CookieManager()
        {
        }

        public static CookieManager Instance { get; } = new CookieManager();

        public void RemoveAllCookies(IValueCallback callback)
        {
        }

        [Obsolete("deprecated since API 21: use RemoveAllCookies(IValueCallback)")]
        public void RemoveAllCookie()
        {
        }
    }
}
