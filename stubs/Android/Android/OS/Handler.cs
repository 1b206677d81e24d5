// Stand-in for android.os.Handler (Android.OS.Handler): posts actions to a Looper's queue (the main loop by default).

using System;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        /// <summary>Bound to the calling thread's looper; off the main thread (no looper here) the main looper.</summary>
        public Handler()
            : this(Looper.MyLooper() ?? Looper.MainLooper)
        {
        }

        public Handler(Looper looper)
        {
            Looper = looper ?? throw new ArgumentNullException(nameof(looper));
        }

        public Looper Looper { get; }

        public bool Post(Action action)
        {
            Looper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.PostDelayed(action, delayMillis);
            return true;
        }
    }
}
