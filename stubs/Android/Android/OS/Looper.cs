// Stand-in for android.os.Looper (Android.OS.Looper): the app's ONE main thread, a dedicated thread running a queue
// of actions in due order. Handler, View.Post, the activity lifecycle (and, later, Forms' main-thread calls) go through it.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;

namespace Android.OS
{
    public sealed class Looper
    {
        private static readonly Lazy<Looper> Main = new Lazy<Looper>(() => new Looper("main"), LazyThreadSafetyMode.ExecutionAndPublication);

        private readonly object gate = new object();
        private readonly SortedSet<Entry> queue = new SortedSet<Entry>();
        private readonly Stopwatch clock = Stopwatch.StartNew();
        private readonly Thread thread;
        private long sequence;
        private long processed;
        private bool running;

        private Looper(string name)
        {
            thread = new Thread(Loop) { Name = name, IsBackground = true };
            thread.Start();
        }

        /// <summary>The main (UI) thread's loop, started on first use.</summary>
        public static Looper MainLooper => Main.Value;

        /// <summary>
        /// WaitIdle treats work due later than this as "not pending" (default 1 s, enough for the splash delay).
        /// </summary>
        public TimeSpan IdleHorizon { get; set; } = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Called with an exception that escaped a posted action (on real Android the app would crash). When null,
        /// the exception is written to standard error and the loop goes on.
        /// </summary>
        public Action<Exception> UnhandledException { get; set; }

        public Thread Thread => thread;

        /// <summary>How many posted actions the loop has run so far (a host compares two readings to see if anything ran).</summary>
        public long ProcessedCount => Interlocked.Read(ref processed);

        /// <summary>True when called on this loop's thread.</summary>
        public bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>The looper of the calling thread: the main looper on the main thread, else null.</summary>
        public static Looper MyLooper() => Main.IsValueCreated && Main.Value.IsMainThread ? Main.Value : null;

        public void Post(Action action) => PostDelayed(action, 0);

        /// <summary>Runs the action on the loop after at least delayMillis; actions due at the same time keep their order.</summary>
        public void PostDelayed(Action action, long delayMillis)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            lock (gate)
            {
                long due = clock.ElapsedMilliseconds + Math.Max(0, delayMillis);
                queue.Add(new Entry(due, sequence++, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs the action on the loop and waits for it; inline when already on the loop. Exceptions are rethrown.</summary>
        public void Invoke(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            if (IsMainThread)
            {
                action();
                return;
            }

            ExceptionDispatchInfo error = null;
            using (var done = new ManualResetEventSlim(false))
            {
                Post(() =>
                {
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        error = ExceptionDispatchInfo.Capture(ex);
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            error?.Throw();
        }

        public T Invoke<T>(Func<T> function)
        {
            if (function == null)
                throw new ArgumentNullException(nameof(function));
            T result = default(T);
            Invoke(() => { result = function(); });
            return result;
        }

        /// <summary>
        /// Waits until the loop is idle: nothing running, and nothing queued that is due within IdleHorizon.
        /// False when the timeout passes first. Must not be called on the loop itself.
        /// </summary>
        public bool WaitIdle(TimeSpan timeout)
        {
            if (IsMainThread)
                throw new InvalidOperationException("WaitIdle cannot be called on the main loop.");
            var watch = Stopwatch.StartNew();
            lock (gate)
            {
                while (true)
                {
                    if (IsIdleLocked())
                        return true;
                    TimeSpan left = timeout - watch.Elapsed;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left < TimeSpan.FromMilliseconds(20) ? left : TimeSpan.FromMilliseconds(20));
                }
            }
        }

        private bool IsIdleLocked()
        {
            if (running)
                return false;
            if (queue.Count == 0)
                return true;
            return queue.Min.Due > clock.ElapsedMilliseconds + (long)IdleHorizon.TotalMilliseconds;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(this));
            while (true)
            {
                Entry next;
                lock (gate)
                {
                    while (true)
                    {
                        if (queue.Count == 0)
                        {
                            Monitor.Wait(gate);
                            continue;
                        }
                        long wait = queue.Min.Due - clock.ElapsedMilliseconds;
                        if (wait > 0)
                        {
                            Monitor.Wait(gate, TimeSpan.FromMilliseconds(wait));
                            continue;
                        }
                        next = queue.Min;
                        queue.Remove(next);
                        running = true;
                        break;
                    }
                }

                try
                {
                    next.Action();
                }
                catch (Exception ex)
                {
                    Report(ex);
                }
                finally
                {
                    Interlocked.Increment(ref processed);
                    lock (gate)
                    {
                        running = false;
                        Monitor.PulseAll(gate);
                    }
                }
            }
        }

        private void Report(Exception ex)
        {
            var handler = UnhandledException;
            if (handler != null)
            {
                try
                {
                    handler(ex);
                    return;
                }
                catch (Exception inner)
                {
                    ex = new AggregateException(ex, inner);
                }
            }
            Console.Error.WriteLine("[main-loop] unhandled exception: " + ex);
        }

        private sealed class Entry : IComparable<Entry>
        {
            public Entry(long due, long sequence, Action action)
            {
                Due = due;
                Sequence = sequence;
                Action = action;
            }

            public long Due { get; }

            public long Sequence { get; }

            public Action Action { get; }

            public int CompareTo(Entry other)
            {
                int byDue = Due.CompareTo(other.Due);
                return byDue != 0 ? byDue : Sequence.CompareTo(other.Sequence);
            }
        }

        // Installed on the loop thread, so that an await begun on the main thread continues there, as on Android.
        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper looper;

            public LooperSynchronizationContext(Looper looper)
            {
                this.looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => looper.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
