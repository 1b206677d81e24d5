// Stand-in for android.content.Context and ContextWrapper (Android.Content): one app package, its package manager,
// assets and resources, the system services (only "notification"), and StartActivity, which the ActivityHost follows.
// No member is named Context: code inside Activity and Worker subclasses writes Context.NotificationService.

using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract partial class Context : Java.Lang.Object
    {
        public const string NotificationService = "notification";

        protected Context()
        {
        }

        protected Context(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public virtual string PackageName => PackageManager.AppPackageName;

        public virtual PackageManager PackageManager => PackageManager.Instance;

        public virtual AssetManager Assets => AssetManager.Instance;

        public virtual Resources Resources => Resources.System;

        public virtual Context ApplicationContext => Application.Context;

        /// <summary>"notification" gives the app's NotificationManager; other services do not exist here (null).</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            return name == NotificationService ? NotificationManager.Instance : null;
        }

        /// <summary>Asks for the activity to be started; it starts on the main loop, as on Android (see ActivityHost).</summary>
        public virtual void StartActivity(Intent intent)
        {
            ActivityHost.RequestStart(intent);
        }
    }

    public partial class ContextWrapper : Context
    {
        public ContextWrapper()
        {
        }

        public ContextWrapper(Context baseContext)
        {
            BaseContext = baseContext;
        }

        protected ContextWrapper(System.IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }

        public Context BaseContext { get; protected set; }
    }
}
