/*
 * Checks the push setup. With a device handle stored, RegisterForPushNotifications on the main
 * looper must register that handle in the fixture's store. A NativeNotificationReceived message
 * must then come back as PayloadNotificationReceived carrying the same payload object.
 */
using System.Linq;
using Android.OS;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.Ehsip.ViewModels;
using Xamarin.Forms;
using Xunit;

namespace Evnenor.Ehsip.Tests
{
    [Collection("App")]
    public class PushTests
    {
        readonly AppFixture _app;

        public PushTests(AppFixture app)
        {
            _app = app;
        }

        [Fact]
        public void AStoredDeviceRegistrationIsSentToTheHubAndNativeNotificationsAreRebroadcast()
        {
            _app.SignIn();
            EntityManager.SaveEntity(new DeviceRegistration { Handle = "device-handle-1" }).Wait();
            NotificationPayload received = null;
            MessagingCenter.Subscribe<Application, NotificationPayload>(this, "PayloadNotificationReceived", (sender, payload) => received = payload);

            Looper.MainLooper.Invoke(() => new AuthenticationViewModel().RegisterForPushNotifications());
            _app.Host.Settle();
            var payloadSent = new NotificationPayload();
            MessagingCenter.Send<Application, NotificationPayload>(App.Current, "NativeNotificationReceived", payloadSent);

            Assert.Contains(_app.Store.Registrations, r => r.ToString().Contains("device-handle-1"));
            // Assert.Same requires the very instance that was sent, not an equal copy.
            Assert.Same(payloadSent, received);
            // The subscription is removed so that later tests' messages no longer reach this
            // handler.
            MessagingCenter.Unsubscribe<Application, NotificationPayload>(this, "PayloadNotificationReceived");
        }
    }
}
