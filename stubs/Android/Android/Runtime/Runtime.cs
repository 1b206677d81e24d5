// Stand-in for Android.Runtime (Mono.Android's binding support): handle ownership, [Preserve], [GeneratedEnum]
// and the resource id refresh that generated Resource classes call.

using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    /// <summary>Tells the linker to keep a type or member; nothing is linked here.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class PreserveAttribute : Attribute
    {
        public bool AllMembers;

        public bool Conditional;
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// On Android this copies the app's final resource ids into library Resource classes. Here the ids in the
        /// generated classes are already the final ones, so there is nothing to do.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
