/*
 * Refreshes Android resource ID values in a static constructor that runs once, before the nested
 * style class is first used.
 */
namespace Evnenor.Ehsip.Droid
{
    public partial class Resource
    {
        public partial class Style
        {
            static Style()
            {
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
            }

            /// <summary>
            /// The private constructor stops code outside this class from creating instances.
            /// </summary>
            private Style()
            {
            }
        }
    }
}
