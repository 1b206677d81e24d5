/*
 * Shows the splash layout, then after a 500 ms delay starts MainActivity and finishes itself.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Util;

namespace Evnenor.Ehsip.Droid
{
    /// <summary>
    /// NoHistory keeps this activity off the back stack, so Back from the main screen does not
    /// return to the splash.
    /// </summary>
    [Activity(Theme = "@style/Ehsip", MainLauncher = true, ScreenOrientation = ScreenOrientation.Portrait, NoHistory = true)]
    public class SplashActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.Splash);

            new Handler().PostDelayed(() =>
            {
                var nextActivity = new Android.Content.Intent(this, typeof(MainActivity));
                StartActivity(nextActivity);
                Finish();
            }, 500);

        }//end of OnCreate
    }
}//end of namespace
