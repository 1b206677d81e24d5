using System;
using System.IO;
using System.Linq;
using Android.OS;
using Microsoft.AspNetCore.Builder;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    /// <summary>
    /// Starts the server stand-in on a free loopback port, then the app once through the
    /// launcher, as the device would, with its storage in a folder of its own.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "ehsip-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Server = Backend.BackendServer.StartAsync("http://127.0.0.1:0").GetAwaiter().GetResult();
            Environment.SetEnvironmentVariable("MOBILE_SERVICE_URL", Server.Urls.First());
            Host = new AndroidHost.Host(Path.Combine(Home, "screens"));
            StartScreen = Host.Start();
        }

        public string Home { get; }

        public WebApplication Server { get; }

        public Backend.Store Store => Backend.BackendServer.StoreOf(Server);

        public AndroidHost.Host Host { get; }

        /// <summary>
        /// Signs in from EntryPage as the user would, as the server's user of that id (default
        /// the first user).
        /// </summary>
        public string SignIn(string userId = "1")
        {
            Server.Configuration["Backend:SignInUser"] = userId;
            Looper.MainLooper.Invoke(() => App.Current.MainPage = new EntryPage());
            return Host.Run("tap loginButton");
        }

        public string StartScreen { get; }

        public void Dispose()
        {
            Host.Shutdown();
            Server.StopAsync().GetAwaiter().GetResult();
            Directory.Delete(Home, true);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
