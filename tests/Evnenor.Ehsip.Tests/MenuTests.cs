/*
 * UI tests for the side menu and what it leads to: the menu links, the update notice, logging out,
 * the diagnostic alert behind the logo, and the tour carousel. The tests drive the app through the
 * fixture's text commands. The tour test also reaches into the live Xamarin.Forms and Android
 * views on the main looper to send raw touch events. The constructor saves a non-new VerifyNewUser
 * before each test so that sign-in skips the welcome page.
 */
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Microsoft.WindowsAzure.MobileServices;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using CarouselView = Evnenor.MobileCore.Controls.CarouselView;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class MenuTests
    {
        readonly AppFixture _app;

        public MenuTests(AppFixture app)
        {
            _app = app;
            EntityManager.SaveEntity(new VerifyNewUser { NewUser = true }).Wait();
        }

        [Fact]
        public void EachMenuLinkOpensItsPageAsTheDetail()
        {
            _app.SignIn("3");

            // Each menu entry replaces the detail, so after each tap the named page is page 1 of
            // the stack.
            Assert.Contains("page 1 of stack: ReportIncidentPage", _app.Host.Run("menu \"Report Incident\""));
            Assert.Contains("page 1 of stack: CommunicationMenuPage", _app.Host.Run("menu \"Communication/Complaint\""));
            Assert.Contains("page 1 of stack: HomePage", _app.Host.Run("menu \"Reported Incidents\""));
            Assert.Contains("page 1 of stack: LandingPage", _app.Host.Run("menu \"Executive Level\""));
        }

        [Fact]
        public void TheUpdateNoticeShowsOnlyWhenTheServerHasANewerVersion()
        {
            // The Android version entry in the fixture's shared data is changed in place, and
            // finally puts the original value back for the other tests.
            var android = _app.Store.Data.AppVersions.Find(v => v.Platform == "Android");
            var latest = android.Version;
            try
            {
                android.Version = "1.0.0";
                // The notice is decided at sign-in, so each version change is followed by a new
                // sign-in.
                Assert.DoesNotContain("New Update is Available", _app.SignIn());

                android.Version = "1.2.0";
                Assert.Contains("New Update is Available", _app.SignIn());
            }
            finally
            {
                android.Version = latest;
            }
        }

        [Fact]
        public void LogOutClearsTheStoredUserAndShowsEntryPage()
        {
            _app.SignIn();

            Assert.Contains("== EntryPage ==", _app.Host.Run("menu \"Log Out\""));
            // Logging out must remove the stored MobileServiceUser entity.
            Assert.Null(EntityManager.GetEntity<MobileServiceUser>());
        }

        [Fact]
        public void ADoubleTapOnTheLogoShowsTheDiagnosticInfo()
        {
            // The logo image file differs between the menu and the entry page, so each screen's
            // own file name is used to find the image to double-tap.
            var menu = DoubleTap(_app.SignIn(), "evnenor_logo_white.png");
            _app.Host.Run("answer Close");
            var entry = DoubleTap(_app.Host.Run("menu \"Log Out\""), "evnenor_logo_themed.png");
            _app.Host.Run("answer Close");

            foreach (var screen in new[] { menu, entry })
            {
                Assert.Contains("** Alert \"Diagnostic Info\"", screen);
                Assert.Contains("Endpoint: Production", screen);
                Assert.Contains("Telemetry: Production", screen);
            }
        }

        /// <summary>
        /// Finds the first line that mentions the image file, takes its first word as the control
        /// name, and taps it with a count of 2.
        /// </summary>
        string DoubleTap(string screen, string image)
        {
            var line = screen.Split('\n').First(l => l.Contains("Image file:" + image));
            return _app.Host.Run("tap " + line.Trim().Split(' ')[0] + " 2");
        }

        [Fact]
        public void TheTourSwipesThroughItsItemsAndExitsToEntryPage()
        {
            // User 999 is refused, which leaves the entry page and its tour button on screen.
            _app.SignIn("999");

            Assert.Contains("item 1 of 3", _app.Host.Run("tap tourButton"));
            // After one swipe, the indicator marks the middle of the three items.
            Assert.Contains("○●○", _app.Host.Run("swipe CarouselView left"));
            Assert.Contains("item 3 of 3", _app.Host.Run("swipe CarouselView left"));

            // A short drag back snaps to the page before, and the carousel changes on the main thread.
            var onMainThread = new List<bool>();
            // View access happens on the main looper. The single CarouselView is found in the tour
            // page at the top of the modal stack, and its native HorizontalScrollView is the
            // renderer view's first child.
            Looper.MainLooper.Invoke(() =>
            {
                var carousel = ((Layout<Xamarin.Forms.View>)((ContentPage)App.Current.MainPage.Navigation.ModalStack.Last()).Content).Children.OfType<CarouselView>().Single();
                // For each property change, the handler records whether it was raised on the main
                // thread.
                carousel.PropertyChanged += (s, e) => onMainThread.Add(Looper.MainLooper.IsMainThread);
                var scroller = (HorizontalScrollView)((ViewGroup)Platform.GetRenderer(carousel).View).GetChildAt(0);
                // The drag starts at x=100, moves six steps of 5% of the width each, and lifts 30%
                // of the width to the right of the start. That is a short drag back from item 3.
                scroller.DispatchTouchEvent(MotionEvent.Obtain(0, 0, MotionEventActions.Down, 100, 10, 0));
                for (var i = 1; i <= 6; i++)
                    scroller.DispatchTouchEvent(MotionEvent.Obtain(0, i, MotionEventActions.Move, 100 + scroller.Width * 0.05f * i, 10, 0));
                scroller.DispatchTouchEvent(MotionEvent.Obtain(0, 7, MotionEventActions.Up, 100 + scroller.Width * 0.3f, 10, 0));
            });
            // After half a second the carousel has snapped to item 2.
            Assert.Contains("item 2 of 3", _app.Host.Run("wait 0.5"));
            // None of the recorded property changes came from another thread.
            Assert.DoesNotContain(false, onMainThread);
            Assert.Contains("== EntryPage ==", _app.Host.Run("tap exitTourLayout"));
        }
    }
}
