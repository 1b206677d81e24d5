// Stand-in for App Center Analytics (Microsoft.AppCenter.Analytics): only the service type that
// AppCenter.Start is given.

namespace Microsoft.AppCenter.Analytics
{
    public static class Analytics
    {
    }
}
