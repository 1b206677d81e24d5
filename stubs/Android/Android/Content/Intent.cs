// Stand-in for android.content.Intent (Android.Content.Intent): an explicit intent naming the activity type to start.

using System;

namespace Android.Content
{
    public partial class Intent : Java.Lang.Object
    {
        public Intent(Context packageContext, Type type)
        {
            PackageContext = packageContext;
            ComponentType = type ?? throw new ArgumentNullException(nameof(type));
        }

        public Context PackageContext { get; }

        /// <summary>The activity class the intent starts.</summary>
        public Type ComponentType { get; }

        public override string ToString() => "Intent { cmp=" + ComponentType.FullName + " }";
    }
}
