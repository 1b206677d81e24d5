// Stand-in for Visual Studio App Center (Microsoft.AppCenter): Start does nothing; nothing is sent anywhere.

using System;

namespace Microsoft.AppCenter
{
    public static class AppCenter
    {
        public static void Start(string appSecret, params Type[] services)
        {
        }
    }
}
