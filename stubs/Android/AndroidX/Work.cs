// Stand-in for AndroidX WorkManager (AndroidX.Work): one-time work requests with input data, tags and constraints;
// WorkManager.Enqueue creates the worker with (application context, parameters) and runs DoWork on a background
// thread at once (constraints are kept, not waited for), printing "[work] <worker> (<tags>): <result>".

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;

namespace AndroidX.Work
{
    public abstract partial class ListenableWorker : Java.Lang.Object
    {
        protected ListenableWorker(Context appContext, WorkerParameters workerParams)
        {
            ApplicationContext = appContext;
            // Only a null workerParams is refused here; Android's ListenableWorker also refuses a
            // null application context, and throws IllegalArgumentException.
            Parameters = workerParams ?? throw new ArgumentNullException(nameof(workerParams));
        }

        public Context ApplicationContext { get; }

        public Data InputData => Parameters.InputData;

        public Guid Id => Parameters.Id;

        public ICollection<string> Tags => Parameters.Tags;

        private WorkerParameters Parameters { get; }

        /// <summary>
        /// Takes the place of Android's startWork, which hands back a future; here the run is
        /// synchronous and returns the result itself.
        /// </summary>
        internal abstract Result Run();

        /// <summary>The outcome of a worker run.</summary>
        public abstract partial class Result : Java.Lang.Object
        {
            private Result()
            {
            }

            /// <summary>
            /// A Result carries only the name that ToString prints; Android's Result also offers
            /// retry and results with output data, which this stub lacks.
            /// </summary>
            public static Result InvokeSuccess() => new Outcome("Success");

            public static Result InvokeFailure() => new Outcome("Failure");

            private sealed class Outcome : Result
            {
                private readonly string name;

                public Outcome(string name)
                {
                    this.name = name;
                }

                public override string ToString() => name;
            }
        }
    }

    public abstract partial class Worker : ListenableWorker
    {
        protected Worker(Context context, WorkerParameters workerParams)
            : base(context, workerParams)
        {
        }

        /// <summary>Runs on a background thread.</summary>
        public abstract Result DoWork();

        internal override Result Run() => DoWork();
    }

    public sealed class WorkerParameters : Java.Lang.Object
    {
        internal WorkerParameters(Guid id, Data inputData, ICollection<string> tags)
        {
            Id = id;
            InputData = inputData;
            Tags = tags;
        }

        public Guid Id { get; }

        public Data InputData { get; }

        public ICollection<string> Tags { get; }
    }

    public sealed partial class Data : Java.Lang.Object
    {
        private readonly Dictionary<string, string> values;

        private Data(Dictionary<string, string> values)
        {
            this.values = values;
        }

        public static Data Empty { get; } = new Data(new Dictionary<string, string>());

        /// <summary>The string under the key, or null when absent.</summary>
        public string GetString(string key) => key != null && values.TryGetValue(key, out var value) ? value : null;

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Dictionary<string, string> values = new Dictionary<string, string>();

            public Builder PutString(string key, string value)
            {
                values[key ?? throw new ArgumentNullException(nameof(key))] = value;
                return this;
            }

            public Data Build() => new Data(new Dictionary<string, string>(values));
        }
    }

    public enum NetworkType
    {
        NotRequired = 0,
        Connected = 1
    }

    public sealed partial class Constraints : Java.Lang.Object
    {
        private Constraints(NetworkType requiredNetworkType)
        {
            RequiredNetworkType = requiredNetworkType;
        }

        public static Constraints None { get; } = new Constraints(NetworkType.NotRequired);

        public NetworkType RequiredNetworkType { get; }

        public sealed class Builder : Java.Lang.Object
        {
            private NetworkType networkType = NetworkType.NotRequired;

            public Builder SetRequiredNetworkType(NetworkType networkType)
            {
                this.networkType = networkType;
                return this;
            }

            public Constraints Build() => new Constraints(networkType);
        }
    }

    public abstract partial class WorkRequest : Java.Lang.Object
    {
        internal WorkRequest(Type workerType, Data inputData, Constraints constraints, IEnumerable<string> tags)
        {
            Id = Guid.NewGuid();
            WorkerType = workerType;
            InputData = inputData ?? Data.Empty;
            Constraints = constraints ?? Constraints.None;
            // Android's request builder also adds the worker class's name to the tags; here only
            // tags from AddTag are kept, so the printed tag list can be empty.
            Tags = new HashSet<string>(tags ?? Enumerable.Empty<string>());
        }

        public Guid Id { get; }

        public Type WorkerType { get; }

        public Data InputData { get; }

        public Constraints Constraints { get; }

        public ICollection<string> Tags { get; }
    }

    public sealed partial class OneTimeWorkRequest : WorkRequest
    {
        private OneTimeWorkRequest(Type workerType, Data inputData, Constraints constraints, IEnumerable<string> tags)
            : base(workerType, inputData, constraints, tags)
        {
        }

        public sealed class Builder : Java.Lang.Object
        {
            private readonly Type workerType;
            private readonly List<string> tags = new List<string>();
            private Data inputData;
            private Constraints constraints;

            public Builder(Type workerType)
            {
                if (workerType == null || !typeof(ListenableWorker).IsAssignableFrom(workerType))
                    throw new ArgumentException("A ListenableWorker type is required.", nameof(workerType));
                this.workerType = workerType;
            }

            public static Builder From<TWorker>() where TWorker : ListenableWorker => new Builder(typeof(TWorker));

            public Builder AddTag(string tag)
            {
                tags.Add(tag);
                return this;
            }

            public Builder SetConstraints(Constraints constraints)
            {
                this.constraints = constraints;
                return this;
            }

            public Builder SetInputData(Data inputData)
            {
                this.inputData = inputData;
                return this;
            }

            public OneTimeWorkRequest Build() => new OneTimeWorkRequest(workerType, inputData, constraints, tags);
        }
    }

    public sealed partial class WorkManager : Java.Lang.Object
    {
        private WorkManager()
        {
        }

        public static WorkManager Instance { get; } = new WorkManager();

        /// <summary>
        /// Runs the request's worker on a background thread. The task (the stand-in's answer in place of Android's
        /// IOperation, which callers ignore) completes with the worker's result; a worker that throws counts as Failure.
        /// </summary>
        public Task<ListenableWorker.Result> Enqueue(WorkRequest request)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            var parameters = new WorkerParameters(request.Id, request.InputData, request.Tags);
            return Task.Factory.StartNew(() => Run(request, parameters), TaskCreationOptions.LongRunning);
        }

        private static ListenableWorker.Result Run(WorkRequest request, WorkerParameters parameters)
        {
            string name = request.WorkerType.Name + " (" + string.Join(", ", request.Tags) + ")";
            ListenableWorker.Result result;
            try
            {
                var worker = (ListenableWorker)Activator.CreateInstance(request.WorkerType, Android.App.Application.Context, parameters);
                result = worker.Run() ?? ListenableWorker.Result.InvokeFailure();
                Console.WriteLine("[work] " + name + ": " + result);
            }
            catch (Exception ex)
            {
                result = ListenableWorker.Result.InvokeFailure();
                Console.WriteLine("[work] " + name + ": Failure (" + (ex.InnerException ?? ex).Message + ")");
            }
            return result;
        }
    }
}
