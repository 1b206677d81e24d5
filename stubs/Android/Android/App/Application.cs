// Stand-in for android.app.Application (Android.App.Application): the app object the ActivityHost creates from the
// [Application] class; Application.Context is the app context (a plain Application when none was created yet).

using System;
using Android.Content;
using Android.Runtime;

namespace Android.App
{
    public partial class Application : ContextWrapper
    {
        private static readonly object Gate = new object();
        private static Application current;

        public Application()
        {
        }

        protected Application(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        /// <summary>The application context.</summary>
        public static Context Context => Current;

        internal static Application Current
        {
            get
            {
                lock (Gate)
                    return current ?? (current = new Application());
            }
        }

        public override Context ApplicationContext => this;

        public virtual void OnCreate()
        {
        }

        internal static void SetCurrent(Application application)
        {
            lock (Gate)
                current = application;
        }
    }
}
