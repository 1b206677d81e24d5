// Stand-in for the part of the Android OS that runs an app's activities (ActivityManager/ActivityThread): it creates the
// [Application] and the launcher activity, follows StartActivity/Finish/Back with the lifecycle calls Android makes
// (on the main loop), keeps the back stack, and tells a host what happens through its events.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public static class ActivityHost
    {
        private static readonly List<Activity> Stack = new List<Activity>();

        /// <summary>Raised on the main loop when an activity is asked to start, before it is created.</summary>
        public static event Action<Intent> ActivityStarted;

        /// <summary>Raised on the main loop after an activity's OnDestroy.</summary>
        public static event Action<Activity> ActivityFinished;

        /// <summary>Raised on the main loop as an activity enters each lifecycle state (before its call back runs).</summary>
        public static event Action<Activity, ActivityState> StateChanged;

        public static Application Application { get; private set; }

        /// <summary>The top of the back stack (the activity on screen), or null.</summary>
        public static Activity Current
        {
            get
            {
                lock (Stack)
                    return Stack.Count == 0 ? null : Stack[Stack.Count - 1];
            }
        }

        /// <summary>The [Application] class among the assemblies, or null.</summary>
        public static Type FindApplicationType(IEnumerable<Assembly> assemblies) =>
            FindTypes(assemblies).FirstOrDefault(t => typeof(Application).IsAssignableFrom(t)
                && t.GetCustomAttribute<ApplicationAttribute>(false) != null);

        /// <summary>The [Activity(MainLauncher = true)] class among the assemblies, or null.</summary>
        public static Type FindLauncherActivityType(IEnumerable<Assembly> assemblies) =>
            FindTypes(assemblies).FirstOrDefault(t => typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);

        /// <summary>
        /// Creates the application (through its (IntPtr, JniHandleOwnership) constructor, else a parameterless one),
        /// makes it Application.Context and calls OnCreate, on the main loop; waits for it.
        /// </summary>
        public static Application StartApplication(Type applicationType)
        {
            if (applicationType == null)
                throw new ArgumentNullException(nameof(applicationType));
            return Looper.MainLooper.Invoke(() =>
            {
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
                var withHandle = applicationType.GetConstructor(flags, null, new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
                var app = withHandle != null
                    ? (Application)withHandle.Invoke(new object[] { IntPtr.Zero, JniHandleOwnership.DoNotTransfer })
                    : (Application)Activator.CreateInstance(applicationType, nonPublic: true);
                Application = app;
                Application.SetCurrent(app);
                app.OnCreate();
                return app;
            });
        }

        /// <summary>Starts an activity as the launcher does and waits until it is resumed (or gone); returns it.</summary>
        public static Activity Launch(Type activityType)
        {
            var intent = new Intent(Android.App.Application.Context, activityType);
            return Looper.MainLooper.Invoke(() => Start(intent));
        }

        /// <summary>The Back key: OnBackPressed on the top activity, on the main loop. False when there is none.</summary>
        public static bool Back()
        {
            return Looper.MainLooper.Invoke(() =>
            {
                var top = Current;
                if (top == null)
                    return false;
                top.OnBackPressed();
                return true;
            });
        }

        /// <summary>Ends every live activity, top first (pause, stop, destroy), as when the app's task is removed.</summary>
        public static void Shutdown()
        {
            Looper.MainLooper.Invoke(() =>
            {
                Activity top;
                while ((top = Current) != null)
                    Destroy(top);
            });
        }

        internal static void RequestStart(Intent intent)
        {
            if (intent == null)
                throw new ArgumentNullException(nameof(intent));
            Looper.MainLooper.Post(() => Start(intent));
        }

        internal static void RequestFinish(Activity activity)
        {
            Looper.MainLooper.Post(() => CompleteFinish(activity));
        }

        private static Activity Start(Intent intent)
        {
            ActivityStarted?.Invoke(intent);
            var previous = Current;
            if (previous != null && previous.State == ActivityState.Resumed)
                Enter(previous, ActivityState.Paused);

            var activity = (Activity)Activator.CreateInstance(intent.ComponentType, nonPublic: true);
            activity.Intent = intent;
            lock (Stack)
                Stack.Add(activity);

            Enter(activity, ActivityState.Created);
            if (!activity.IsFinishing)
                Enter(activity, ActivityState.Started);
            if (!activity.IsFinishing)
                Enter(activity, ActivityState.Resumed);

            if (previous != null && !previous.IsDestroyed)
            {
                if (activity.IsFinishing)
                {
                    // The new one finished at once: it goes, and the previous one comes back.
                    Destroy(activity);
                }
                else
                {
                    Enter(previous, ActivityState.Stopped);
                    if (previous.IsFinishing || previous.NoHistory)
                        Destroy(previous);
                }
            }
            else if (activity.IsFinishing)
            {
                Destroy(activity);
            }
            return activity;
        }

        private static void CompleteFinish(Activity activity)
        {
            if (activity.IsDestroyed)
                return;
            Destroy(activity);
        }

        // Takes the activity down; when it was on top, the one under it is restarted and resumed in between.
        private static void Destroy(Activity activity)
        {
            bool wasTop = Current == activity;
            if (activity.State == ActivityState.Resumed)
                Enter(activity, ActivityState.Paused);

            lock (Stack)
                Stack.Remove(activity);

            var below = wasTop ? Current : null;
            if (below != null && below.State == ActivityState.Stopped)
            {
                below.PerformRestart();
                Enter(below, ActivityState.Started);
                Enter(below, ActivityState.Resumed);
            }

            if (activity.State == ActivityState.Paused || activity.State == ActivityState.Started)
                Enter(activity, ActivityState.Stopped);
            Enter(activity, ActivityState.Destroyed);
            ActivityFinished?.Invoke(activity);
        }

        private static void Enter(Activity activity, ActivityState state)
        {
            activity.State = state;
            StateChanged?.Invoke(activity, state);
            switch (state)
            {
                case ActivityState.Created:
                    activity.PerformCreate(null);
                    break;
                case ActivityState.Started:
                    activity.PerformStart();
                    break;
                case ActivityState.Resumed:
                    activity.PerformResume();
                    break;
                case ActivityState.Paused:
                    activity.PerformPause();
                    break;
                case ActivityState.Stopped:
                    activity.PerformStop();
                    break;
                case ActivityState.Destroyed:
                    activity.PerformDestroy();
                    break;
            }
        }

        private static IEnumerable<Type> FindTypes(IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies ?? Enumerable.Empty<Assembly>())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    types = ex.Types.Where(t => t != null).ToArray();
                }
                foreach (var type in types)
                {
                    if (!type.IsAbstract)
                        yield return type;
                }
            }
        }
    }
}
