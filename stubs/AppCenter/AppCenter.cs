// Stand-in for Visual Studio App Center (Microsoft.AppCenter): Start records the app secret and the
// services it was asked to start; nothing is sent anywhere.

using System;
using System.Collections.Generic;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        private static readonly object Gate = new object();
        private static readonly List<Type> Started = new List<Type>();

        /// <summary>The secret passed to the first Start call (null before it).</summary>
        public static string AppSecret { get; private set; }

        /// <summary>The services started so far, each once, in the order they were first started.</summary>
        public static IReadOnlyList<Type> StartedServices
        {
            get
            {
                lock (Gate)
                    return Started.ToArray();
            }
        }

        public static void Start(string appSecret, params Type[] services)
        {
            lock (Gate)
            {
                if (AppSecret == null)
                    AppSecret = appSecret;
                foreach (var service in services ?? new Type[0])
                {
                    if (service != null && !Started.Contains(service))
                        Started.Add(service);
                }
            }
        }
    }
}
