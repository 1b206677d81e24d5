// Stand-in for the app's server process: starts BackendServer (127.0.0.1:5080 unless --urls says otherwise; settings
// from the command line, e.g. --Backend:SignInUser=3, or the environment, e.g. Backend__SignInUser=3) and runs until
// stopped (Ctrl+C).

using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace Backend
{
    internal static class Program
    {
        public static async Task Main(string[] args)
        {
            var app = await BackendServer.StartAsync(null, null, args);
            await app.WaitForShutdownAsync();
        }
    }
}
