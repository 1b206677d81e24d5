using System;
using System.IO;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    /// <summary>
    /// Starts the app once through the launcher, as the device would, with its storage in a
    /// folder of its own.
    /// </summary>
    public sealed class AppFixture : IDisposable
    {
        public AppFixture()
        {
            Home = Path.Combine(Path.GetTempPath(), "ehsip-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Home);
            Environment.SetEnvironmentVariable("HOME", Home);
            Host = new AndroidHost.Host(Path.Combine(Home, "screens"));
            StartScreen = Host.Start();
        }

        public string Home { get; }

        public AndroidHost.Host Host { get; }

        public string StartScreen { get; }

        public void Dispose()
        {
            Host.Shutdown();
            Directory.Delete(Home, true);
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture>
    {
    }
}
