// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: the activity that hosts a Forms application.
// LoadApplication makes the app current and shows its MainPage through a Platform (following later MainPage changes);
// the activity lifecycle drives the application's (OnCreate→OnStart: SendStart; OnPause→OnStop: SendSleep;
// OnRestart→OnStart: SendResume) and the pages' Appearing; Back goes to the pages first.

using System;
using System.ComponentModel;
using Android.OS;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// This stub derives from the plain Android Activity, unlike Xamarin.Forms, where
    /// FormsAppCompatActivity derives from AppCompatActivity.
    /// </summary>
    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        private enum LifecycleState
        {
            None,
            OnCreate,
            OnStart,
            OnResume,
            OnPause,
            OnStop,
            OnRestart,
            OnDestroy
        }

        private global::Xamarin.Forms.Application application;
        private Platform platform;
        private bool activityCreated;
        private LifecycleState previousState = LifecycleState.None;
        private LifecycleState currentState = LifecycleState.None;

        protected FormsAppCompatActivity()
        {
        }

        /// <summary>The layout id of the toolbar (recorded only: there is no action bar to inflate it into).</summary>
        public static int ToolbarResource { get; set; }

        /// <summary>The platform showing this activity's application, once LoadApplication ran.</summary>
        public Platform Platform => platform;

        public override void OnBackPressed()
        {
            if (platform != null && platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            activityCreated = true;
            global::Xamarin.Forms.Application.ClearCurrent();
            SetState(LifecycleState.OnCreate);
        }

        protected void LoadApplication(global::Xamarin.Forms.Application application)
        {
            if (!activityCreated)
                throw new InvalidOperationException("Activity OnCreate was not called prior to loading the application. Did you forget a base.OnCreate call?");
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (Activity, Bundle) before this");

            if (this.application != null)
                this.application.PropertyChanged -= OnApplicationPropertyChanged;
            this.application = application;
            global::Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanged += OnApplicationPropertyChanged;

            if (platform == null)
                platform = new Platform(this);
            application.NavigationProxy.Inner = platform;
            platform.SetPage(application.MainPage);
            if (currentState == LifecycleState.OnResume)
                platform.OnResume();
        }

        protected override void OnStart()
        {
            base.OnStart();
            SetState(LifecycleState.OnStart);
        }

        protected override void OnRestart()
        {
            base.OnRestart();
            SetState(LifecycleState.OnRestart);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetState(LifecycleState.OnResume);
            platform?.OnResume();
        }

        protected override void OnPause()
        {
            platform?.OnPause();
            base.OnPause();
            SetState(LifecycleState.OnPause);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SetState(LifecycleState.OnStop);
        }

        protected override void OnDestroy()
        {
            if (application != null)
                application.PropertyChanged -= OnApplicationPropertyChanged;
            platform?.Dispose();
            base.OnDestroy();
            SetState(LifecycleState.OnDestroy);
        }

        private void OnApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(global::Xamarin.Forms.Application.MainPage) && platform != null && currentState != LifecycleState.OnDestroy)
                platform.SetPage(application.MainPage);
        }

        private void SetState(LifecycleState state)
        {
            previousState = currentState;
            currentState = state;
            if (application == null)
                return;
            if (previousState == LifecycleState.OnCreate && currentState == LifecycleState.OnStart)
                application.SendStart();
            else if (previousState == LifecycleState.OnRestart && currentState == LifecycleState.OnStart)
                application.SendResume();
            else if (previousState == LifecycleState.OnPause && currentState == LifecycleState.OnStop)
                application.SendSleep();
        }
    }
}
