// Stand-in for Plugin.CurrentActivity: after Init(application) the Activity follows the activity created or resumed
// last (as the plugin does through lifecycle call backs), here through the ActivityHost.

using Android.App;

namespace Plugin.CurrentActivity
{
    public interface ICurrentActivity
    {
        Activity Activity { get; set; }

        void Init(Application application);
    }

    public static class CrossCurrentActivity
    {
        public static ICurrentActivity Current { get; } = new CurrentActivityImplementation();

        private sealed class CurrentActivityImplementation : ICurrentActivity
        {
            private bool listening;

            public Activity Activity { get; set; }

            public void Init(Application application)
            {
                lock (this)
                {
                    if (listening)
                        return;
                    listening = true;
                }
                ActivityHost.StateChanged += (activity, state) =>
                {
                    if (state == ActivityState.Created || state == ActivityState.Resumed)
                        Activity = activity;
                };
            }
        }
    }
}
