// Stand-in for java.lang as bound by Mono.Android (Java.Lang): the root Object of every Java-peer type,
// IRunnable/Runnable (View.Post) and the Math methods the carousel renderer calls (Java's rounding rules).

using System;

namespace Java.Lang
{
    /// <summary>Root of the Java-peer types (Context, View, NotificationManager…). No JVM here: the handle is kept only.</summary>
    public class Object : IDisposable
    {
        public Object()
        {
        }

        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface IRunnable
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        private readonly Action handler;

        public Runnable(Action handler)
        {
            this.handler = handler ?? throw new ArgumentNullException(nameof(handler));
        }

        public virtual void Run()
        {
            handler();
        }
    }

    public static class Math
    {
        public static double Floor(double a) => System.Math.Floor(a);

        public static double Ceil(double a) => System.Math.Ceiling(a);

        /// <summary>Java rounds half up (floor(a + 0.5)), not to even as .NET does.</summary>
        public static int Round(float a) => (int)System.Math.Floor(a + 0.5f);

        public static long Round(double a) => (long)System.Math.Floor(a + 0.5d);
    }
}
