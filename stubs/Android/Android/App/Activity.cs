// Stand-in for android.app.Activity (Android.App.Activity): the lifecycle methods apps override, called on the main
// loop by the ActivityHost; SetContentView records the layout (or view) shown; Finish ends the activity.

using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public partial class Activity : ContextWrapper
    {
        public Activity()
            : base(Application.Context)
        {
            var attribute = (ActivityAttribute)Attribute.GetCustomAttribute(GetType(), typeof(ActivityAttribute), false);
            Title = attribute?.Label;
            NoHistory = attribute?.NoHistory ?? false;
        }

        public Intent Intent { get; set; }

        public Application Application => Application.Current;

        /// <summary>From [Activity(Label)].</summary>
        public string Title { get; set; }

        /// <summary>The layout id given to SetContentView(int), or null.</summary>
        public int? ContentLayoutId { get; private set; }

        /// <summary>The view given to SetContentView(View), or null.</summary>
        public Android.Views.View ContentView { get; private set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed => State == ActivityState.Destroyed;

        /// <summary>Where the activity is in its lifecycle (set by the ActivityHost just before each call back).</summary>
        public ActivityState State { get; internal set; } = ActivityState.Initialized;

        internal bool NoHistory { get; }

        public void SetContentView(int layoutResID)
        {
            ContentLayoutId = layoutResID;
            ContentView = null;
        }

        public void SetContentView(Android.Views.View view)
        {
            ContentView = view;
            ContentLayoutId = null;
        }

        /// <summary>Marks the activity finishing; it is paused, stopped and destroyed on the main loop.</summary>
        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            ActivityHost.RequestFinish(this);
        }

        /// <summary>The Back key: finishes the activity.</summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions,
            [Android.Runtime.GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        internal void PerformCreate(Bundle state) => OnCreate(state);

        internal void PerformStart() => OnStart();

        internal void PerformRestart() => OnRestart();

        internal void PerformResume() => OnResume();

        internal void PerformPause() => OnPause();

        internal void PerformStop() => OnStop();

        internal void PerformDestroy() => OnDestroy();
    }

    public enum ActivityState
    {
        Initialized,
        Created,
        Started,
        Resumed,
        Paused,
        Stopped,
        Destroyed
    }
}
