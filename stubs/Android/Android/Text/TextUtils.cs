// Stand-in for android.text (Android.Text): TextUtils.IsEmpty, so that the namespace the Android head's picker renderer imports exists.

namespace Android.Text
{
    public static class TextUtils
    {
        public static bool IsEmpty(string text) => string.IsNullOrEmpty(text);
    }
}
