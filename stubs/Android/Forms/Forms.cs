// Stand-in for Xamarin.Forms.Forms (the static class the Android platform assembly adds to Xamarin.Forms): Init gives
// Xamarin.Forms its platform on this machine — platform services on the one main loop, device info, the Phone idiom,
// the system resources and properties store, expression search, and the registration of the [ExportRenderer]s and
// [Dependency] services of every loaded assembly that uses Xamarin.Forms.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static readonly object Gate = new object();

        public static bool IsInitialized { get; private set; }

        /// <summary>The activity given to the last Init.</summary>
        public static Context Context { get; private set; }

        /// <summary>The assemblies scanned for [ExportRenderer] and [Dependency] (those that reference Xamarin.Forms).</summary>
        internal static IReadOnlyList<Assembly> FormsAssemblies { get; private set; } = Array.Empty<Assembly>();

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            lock (Gate)
            {
                if (IsInitialized)
                    return;

                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new AndroidDeviceInfo();
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlowDirection(FlowDirection.LeftToRight);
                ExpressionSearch.Default = new AndroidExpressionSearch();

                DependencyService.Register<ISystemResourcesProvider, AndroidSystemResourcesProvider>();
                DependencyService.Register<IDeserializer, AndroidDeserializer>();

                FormsAssemblies = LoadFormsAssemblies(activity?.GetType().Assembly);
                Registrar.ExtraAssemblies = FormsAssemblies.ToArray();
                // Android's own renderers for the built-in views that have one here; exported renderers override them.
                Registrar.Registered.Register(typeof(Picker), typeof(PickerRenderer));
                Registrar.Registered.Register(typeof(DatePicker), typeof(DatePickerRenderer));
                Registrar.Registered.Register(typeof(TimePicker), typeof(TimePickerRenderer));
                Registrar.Registered.Register(typeof(ScrollView), typeof(ScrollViewRenderer));
                Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });

                IsInitialized = true;
            }
        }

        // Only loaded assemblies are scanned, so the assemblies that the app references (directly or not) and that
        // themselves use Xamarin.Forms are loaded first: Xamarin.Forms.Xaml, the shared app, the core libraries.
        private static IReadOnlyList<Assembly> LoadFormsAssemblies(Assembly activityAssembly)
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            var queue = new Queue<Assembly>();
            void Enqueue(Assembly assembly)
            {
                if (assembly != null && !assembly.IsDynamic && seen.Add(assembly.GetName().Name))
                    queue.Enqueue(assembly);
            }

            Enqueue(activityAssembly);
            Enqueue(Assembly.GetEntryAssembly());
            Enqueue(typeof(Xamarin.Forms.Xaml.Extensions).Assembly);
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                Enqueue(assembly);

            var result = new List<Assembly>();
            while (queue.Count > 0)
            {
                var assembly = queue.Dequeue();
                if (IsFrameworkName(assembly.GetName().Name))
                    continue;
                if (UsesForms(assembly))
                    result.Add(assembly);
                foreach (var reference in assembly.GetReferencedAssemblies())
                {
                    if (IsFrameworkName(reference.Name) || seen.Contains(reference.Name))
                        continue;
                    try
                    {
                        Enqueue(Assembly.Load(reference));
                    }
                    catch (Exception)
                    {
                        seen.Add(reference.Name);
                    }
                }
            }
            return result;
        }

        private static bool UsesForms(Assembly assembly)
        {
            string name = assembly.GetName().Name;
            if (name.StartsWith("Xamarin.Forms", StringComparison.Ordinal))
                return true;
            return assembly.GetReferencedAssemblies().Any(r => r.Name == "Xamarin.Forms.Core");
        }

        private static bool IsFrameworkName(string name) =>
            name == "netstandard" || name == "mscorlib" || name.StartsWith("System", StringComparison.Ordinal)
            || name.StartsWith("Microsoft.", StringComparison.Ordinal) || name.StartsWith("SkiaSharp", StringComparison.Ordinal)
            || name == "Newtonsoft.Json";
    }
}
