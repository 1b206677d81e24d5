/*
 * Sends page views, events and exceptions to Google Analytics through one tracker built in the
 * constructor, and is registered as the Xamarin.Forms IGaService dependency. The analytics library
 * queues hits and dispatches them in batches on a timer, not one at a time.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Gms.Analytics;

[assembly: Xamarin.Forms.Dependency(typeof(Evnenor.Ehsip.Droid.GaService))]

namespace Evnenor.Ehsip.Droid
{
    public class GaService : IGaService
	{
        GoogleAnalytics _gai;
        Tracker _tracker;

		public GaService()
		{
            _gai = GoogleAnalytics.GetInstance(Application.Context);
            // The dispatch period is in seconds, so queued hits wait up to 20 s before they are
            // sent.
            _gai.SetLocalDispatchPeriod(20);

            _tracker = _gai.NewTracker("");
            // Uncaught exceptions are reported automatically, no advertising id is collected, and
            // screens are recorded only through TrackAppPage, not once per activity.
            _tracker.EnableExceptionReporting(true);
            _tracker.EnableAdvertisingIdCollection(false);
            _tracker.EnableAutoActivityTracking(false);
		}

        public void TrackAppEvent(string category, string action, string label)
		{
            Android.Gms.Analytics.HitBuilders.EventBuilder eb = new Android.Gms.Analytics.HitBuilders.EventBuilder();
            eb.SetCategory(category);
            eb.SetAction(action);
            eb.SetLabel(label);
            _tracker.Send(eb.Build());
		}

        public void TrackAppPage(string pageName)
		{
            // The screen name stays set on the tracker, so later events are also tagged with the
            // last page reported.
            _tracker.SetScreenName(pageName);
            _tracker.Send(new Android.Gms.Analytics.HitBuilders.ScreenViewBuilder().Build());
		}

        public void TrackAppException(string message, bool isFatal)
        {
            Android.Gms.Analytics.HitBuilders.ExceptionBuilder eb = new Android.Gms.Analytics.HitBuilders.ExceptionBuilder();
            eb.SetDescription(message);
            eb.SetFatal(isFatal);
            _tracker.Send(eb.Build());
        }
    }
}
