using Android.Content;

namespace Evnenor.MobileCore.Droid
{
    /// <summary>
    /// Starts the core library on Android: keeps the context its renderers load fonts through.
    /// </summary>
    public static class CorePlatform
    {
        public static Context CurrentContext { get; private set; }

        public static void Init(Context context)
        {
            CurrentContext = context;
        }
    }
}
