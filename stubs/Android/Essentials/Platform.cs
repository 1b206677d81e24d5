// Stand-in for Xamarin.Essentials' Android Platform class: Init keeps the activity (and follows the current one
// afterwards); OnRequestPermissionsResult has no pending request to settle here.

using Android.App;
using Android.OS;

namespace Xamarin.Essentials
{
    public static class Platform
    {
        private static bool listening;

        public static Activity CurrentActivity { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            CurrentActivity = activity;
            lock (typeof(Platform))
            {
                if (listening)
                    return;
                listening = true;
            }
            ActivityHost.StateChanged += (a, state) =>
            {
                if (state == ActivityState.Created || state == ActivityState.Resumed)
                    CurrentActivity = a;
            };
        }

        public static void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
