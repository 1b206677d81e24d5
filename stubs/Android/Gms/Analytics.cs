// Stand-in for Google Play services Analytics (Android.Gms.Analytics): the tracker prints each hit it sends
// (measurement-protocol keys: &t, &ec, &ea, &el, &exd, &exf, &cd): "[analytics] t=event ec=… ea=…".

using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;

namespace Android.Gms.Analytics
{
    public sealed partial class GoogleAnalytics : Java.Lang.Object
    {
        private static readonly GoogleAnalytics Instance = new GoogleAnalytics();

        private GoogleAnalytics()
        {
        }

        public int LocalDispatchPeriod { get; private set; } = 1800;

        public static GoogleAnalytics GetInstance(Context context) => Instance;

        public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds)
        {
            // The period is only stored, and each hit prints as soon as it is sent. The Play
            // services library batches hits and dispatches them on this period.
            LocalDispatchPeriod = dispatchPeriodInSeconds;
        }

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public sealed partial class Tracker : Java.Lang.Object
    {
        private readonly object gate = new object();
        private string screenName;

        internal Tracker(string trackingId)
        {
            TrackingId = trackingId;
        }

        public string TrackingId { get; }

        /// <summary>
        /// This body is empty, so no handler is installed. The Play services tracker reports
        /// uncaught exceptions when this is enabled.
        /// </summary>
        public void EnableExceptionReporting(bool enable)
        {
        }

        public void EnableAdvertisingIdCollection(bool enable)
        {
        }

        /// <summary>
        /// This does nothing here. The Play services tracker sends a screen view for each activity
        /// start when this is enabled.
        /// </summary>
        public void EnableAutoActivityTracking(bool enable)
        {
        }

        /// <summary>Kept on the tracker and added to every later hit.</summary>
        public void SetScreenName(string screenName)
        {
            lock (gate)
                this.screenName = screenName;
        }

        public void Send(IDictionary<string, string> parameters)
        {
            var hit = new Dictionary<string, string>(parameters ?? new Dictionary<string, string>());
            lock (gate)
            {
                if (screenName != null && !hit.ContainsKey("&cd"))
                    hit["&cd"] = screenName;
            }
            var ordered = hit.OrderBy(p => p.Key == "&t" ? 0 : 1).ThenBy(p => p.Key, StringComparer.Ordinal);
            Console.WriteLine("[analytics] " + string.Join(" ", ordered.Select(p => p.Key.TrimStart('&') + "=" + p.Value)));
        }
    }

    public static class HitBuilders
    {
        public abstract class HitBuilder<T> : Java.Lang.Object where T : HitBuilder<T>
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            protected HitBuilder(string hitType)
            {
                values["&t"] = hitType;
            }

            public T Set(string paramName, string paramValue)
            {
                if (paramValue == null)
                    values.Remove(paramName);
                else
                    values[paramName] = paramValue;
                return (T)this;
            }

            public IDictionary<string, string> Build() => new Dictionary<string, string>(values);
        }

        public sealed class EventBuilder : HitBuilder<EventBuilder>
        {
            public EventBuilder()
                : base("event")
            {
            }

            public EventBuilder SetCategory(string category) => Set("&ec", category);

            public EventBuilder SetAction(string action) => Set("&ea", action);

            public EventBuilder SetLabel(string label) => Set("&el", label);
        }

        public sealed class ScreenViewBuilder : HitBuilder<ScreenViewBuilder>
        {
            public ScreenViewBuilder()
                : base("screenview")
            {
            }
        }

        public sealed class ExceptionBuilder : HitBuilder<ExceptionBuilder>
        {
            public ExceptionBuilder()
                : base("exception")
            {
            }

            public ExceptionBuilder SetDescription(string description) => Set("&exd", description);

            public ExceptionBuilder SetFatal(bool fatal) => Set("&exf", fatal ? "1" : "0");
        }
    }
}
