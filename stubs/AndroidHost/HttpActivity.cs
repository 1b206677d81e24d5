// Stand-in for the part of a phone's "wait until the screen settles" that knows about network calls: it counts the
// HTTP requests in flight in this process (through HttpClient's diagnostic events), so that the host prints the screen
// only after a command's requests have been answered.

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace AndroidHost
{
    internal sealed class HttpActivity : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        public static readonly HttpActivity Instance = new HttpActivity();

        private readonly object gate = new object();
        private IDisposable allListeners;
        private int inFlight;
        private long started;

        private HttpActivity()
        {
        }

        /// <summary>Requests sent and not yet answered (or failed).</summary>
        public int InFlight
        {
            get
            {
                lock (gate)
                    return inFlight;
            }
        }

        /// <summary>Requests started since the process began.</summary>
        public long Started => Interlocked.Read(ref started);

        public void Listen()
        {
            lock (gate)
            {
                if (allListeners == null)
                    allListeners = DiagnosticListener.AllListeners.Subscribe(this);
            }
        }

        /// <summary>Waits until no request is in flight; false when the timeout passes first.</summary>
        public bool WaitNone(TimeSpan timeout)
        {
            var watch = Stopwatch.StartNew();
            lock (gate)
            {
                while (inFlight > 0)
                {
                    var left = timeout - watch.Elapsed;
                    if (left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(gate, left);
                }
                return true;
            }
        }

        void IObserver<DiagnosticListener>.OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, (name, request, context) => name.StartsWith("System.Net.Http.HttpRequestOut", StringComparison.Ordinal));
        }

        void IObserver<KeyValuePair<string, object>>.OnNext(KeyValuePair<string, object> value)
        {
            if (value.Key == "System.Net.Http.HttpRequestOut.Start")
            {
                Interlocked.Increment(ref started);
                lock (gate)
                    inFlight++;
            }
            else if (value.Key == "System.Net.Http.HttpRequestOut.Stop")
            {
                lock (gate)
                {
                    inFlight = Math.Max(0, inFlight - 1);
                    Monitor.PulseAll(gate);
                }
            }
        }

        void IObserver<DiagnosticListener>.OnCompleted()
        {
        }

        void IObserver<DiagnosticListener>.OnError(Exception error)
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnCompleted()
        {
        }

        void IObserver<KeyValuePair<string, object>>.OnError(Exception error)
        {
        }
    }
}
