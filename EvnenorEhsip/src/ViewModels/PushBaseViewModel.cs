/*
 * Sends the stored push handle and the runtime platform to the API's hub registration.
 * RegisterForPushNotifications first subscribes to the "RegisteredForNotifications" message, then
 * calls RegisterWithNativePushProvider. That method marks the model busy and, on Android with a
 * stored non-empty handle, sends the message itself. The handler registers the handle, runs
 * onComplete, and on the main thread clears IsBusy and unsubscribes.
 */
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.MobileCore;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evnenor.Ehsip.ViewModels
{
    public abstract class PushBaseViewModel : BaseViewModel
    {
        public void RegisterForPushNotifications(Action onComplete = null)
        {
            // The subscription must exist before RegisterWithNativePushProvider runs, or the
            // message it sends would reach no handler.
            MessagingCenter.Subscribe<Application>(this, "RegisteredForNotifications", async (app) =>
            {
                string deviceToken = EntityManager.GetEntity<DeviceRegistration>().Handle;

                if (deviceToken != null)
                {
                    await RunSafe(new Task(() =>
                    {
                        var registration = MobileApiContext.RegisterWithHub(new DeviceRegistration { Handle = deviceToken, Platform = Device.RuntimePlatform }).Result;
                    }));
                }

                onComplete?.Invoke();
                Device.BeginInvokeOnMainThread(() =>
                {
                    IsBusy = false;
                    // Unsubscribing stops later messages from registering again. It is queued to
                    // the main thread, so it may run after SubscribeToNativeNotifications.
                    MessagingCenter.Unsubscribe<Application>(this, "RegisteredForNotifications");
                });

                App.SubscribeToNativeNotifications();
            });

            RegisterWithNativePushProvider();
        }

        public void RegisterWithNativePushProvider()
        {
            IsBusy = true;

            bool registerForPush = false;

            string deviceToken = null;

            if (EntityManager.GetEntity<DeviceRegistration>() != null)
                deviceToken = EntityManager.GetEntity<DeviceRegistration>().Handle;

            // Check for Android and token
            if (!string.IsNullOrEmpty(deviceToken) && Device.RuntimePlatform == Device.Android)
            {
                registerForPush = true;
            }

            // Otherwise nothing is sent here, and IsBusy stays true until a
            // "RegisteredForNotifications" message arrives.
            if (registerForPush)
            {
                MessagingCenter.Send<Application>(App.Current, "RegisteredForNotifications");
            }
        }
    }
}
