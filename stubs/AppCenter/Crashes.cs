// Stand-in for App Center Crashes (Microsoft.AppCenter.Crashes): only the service type that
// AppCenter.Start is given.

namespace Microsoft.AppCenter.Crashes
{
    public static class Crashes
    {
    }
}
