/*
 * Checks the start-up state the fixture captures: the entry page with its tour, report and login
 * buttons, MainActivity as the current activity, and the app's notification channel registered
 * with Android.
 */
using Android.App;
using Evnenor.Ehsip.Droid;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class LaunchTests
    {
        readonly AppFixture _app;

        public LaunchTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void TheLauncherShowsEntryPageWithItsButtonsAfterTheSplash()
        {
            Assert.Contains("== EntryPage ==", _app.StartScreen);
            Assert.Contains("tourButton", _app.StartScreen);
            Assert.Contains("reportButton", _app.StartScreen);
            Assert.Contains("loginButton", _app.StartScreen);
            Assert.IsType<MainActivity>(ActivityHost.Current);
            Assert.NotNull(NotificationManager.FromContext(Application.Context).GetNotificationChannel(AppConfig.NotificationChannelId));
        }
    }
}
