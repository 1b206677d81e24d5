/*
 * Sets up the Xamarin.Forms application: it starts App Center analytics and crash reporting,
 * tracks whether the device has Internet access, applies the device culture on iOS and Android,
 * and opens on EntryPage. Platform services and two mobile service clients are exposed as static
 * properties, each created on first access and then reused. Native notification payloads are
 * relayed through MessagingCenter: once subscribed, a "NativeNotificationReceived" message is
 * re-sent as "PayloadNotificationReceived". Incident reports are written to a JSON file and handed
 * to a background uploader by message, and the device UI culture is mapped to a CultureKind
 * number.
 */
using Evnenor.Ehsip.Localization;
using Evnenor.Ehsip.Models;
using Evnenor.MobileCore;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public partial class App : Application, MobileCore.IMobileApp
    {
        /// <summary>
        /// These static fields stay null until the matching property below is first read; after
        /// that the same instance is returned for the life of the process.
        /// </summary>
        private static IAuthenticator s_Authenticator;
        private static IDeviceDetail s_DeviceDetail;
        private static IFileSystem s_FileSystem;
        private static IGaService s_GaService;
        private static IMobileServiceClient s_MobileClient;
        private static MobileServiceClient s_AnonymousClient;
        private static IPushNotifications s_Push;
        /// <summary>
        /// Guards against registering the native notification handler twice; only
        /// SubscribeToNativeNotifications sets it and only UnsubscribeToNativeNotifications clears
        /// it.
        /// </summary>
        private static bool _subscribed = false;
        private static IImageResizer s_ImageResizer;
        public App()
        {
            AppCenter.Start("ios=<ios-app-secret>;" +
                  "android=<android-app-secret>",
                  typeof(Analytics), typeof(Crashes));

            // Only full Internet access counts as reachable, so a value such as
            // ConstrainedInternet or Local gives false; the handler on the next line keeps the
            // flag current as connectivity changes.
            IsNetworkReachable = (Xamarin.Essentials.Connectivity.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet);
            Xamarin.Essentials.Connectivity.ConnectivityChanged += (sender, args) => { IsNetworkReachable = (args.NetworkAccess == Xamarin.Essentials.NetworkAccess.Internet); };
            MobileCore.BaseContentPage.DefaultBarTextColor = Color.Black;
            this.InitializeComponent();
            // Reading MobileClient here creates the shared client if it does not exist yet.
            App.MobileClient.CurrentUser = null; // Force always re-login
            // The culture is applied before the entry page is built below, so that page is created
            // with the device culture already set; other platforms keep the default resource
            // culture.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                CultureInfo culture = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
                StringResources.Culture = culture;
                DependencyService.Get<ILocalize>().SetLocale(culture);
            }
            // A refused session renewal leads back to the sign-in page.
            MessagingCenter.Subscribe<Application>(this, AppMessaging.AuthenticationExpired, sender => Device.BeginInvokeOnMainThread(() => MainPage = new EntryPage()));
            MainPage = new EntryPage();
        }

        public static new App Current { get { return (App)Application.Current; } }

        /// <summary>
        /// DependencyService.Get returns null when no implementation is registered, in which case
        /// the field stays null and the lookup is repeated on the next access.
        /// </summary>
        public static IAuthenticator Authenticator => s_Authenticator ?? (s_Authenticator = DependencyService.Get<IAuthenticator>());
        public static IDeviceDetail DeviceDetail => s_DeviceDetail ?? (s_DeviceDetail = DependencyService.Get<IDeviceDetail>());
        public static IFileSystem FileSystem => s_FileSystem ?? (s_FileSystem = DependencyService.Get<IFileSystem>());
        public static IGaService GaService => s_GaService ?? (s_GaService = DependencyService.Get<IGaService>());
        /// <summary>
        /// This client has no extra handler, so its requests do not carry the ApplicationKey
        /// header.
        /// </summary>
        public static IMobileServiceClient MobileClient => s_MobileClient ?? (s_MobileClient = new MobileServiceClient("https://mobile-service.example/"));

        /// <summary>
        /// Every request from this client passes through AppKeyHandler, which adds the
        /// ApplicationKey header before the request is sent.
        /// </summary>
        public static MobileServiceClient AnonymousClient
        {
            get
            {
                if (s_AnonymousClient == null)
                {
                    s_AnonymousClient = new MobileServiceClient("https://anonymous-service.example", new AppKeyHandler());
                }
                return s_AnonymousClient;
            }
        }

        public static IPushNotifications Push => s_Push ?? (s_Push = DependencyService.Get<IPushNotifications>());
        public bool IsNetworkReachable { get; set; }
        public static IImageResizer ImageResizer => s_ImageResizer ?? (s_ImageResizer = DependencyService.Get<IImageResizer>());

        public string CryptoPassword { get { return "<crypto-password>"; } }
        /// <summary>
        /// A new byte array is produced on each read, so callers may change the returned array
        /// without affecting later reads.
        /// </summary>
        public byte[] CryptoSalt { get { return Encoding.UTF8.GetBytes("<crypto-salt>"); } }

        public class AppKeyHandler : DelegatingHandler
        {
            // Override the SendAsync method to set the ApplicationKey on outbound requests.
            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken cancellationToken)
            {
                request.Headers.Add("ApplicationKey", "<application-key>");
                // Call the inner handler
                return base.SendAsync(request, cancellationToken);
            }
        }

        /// <summary>
        /// When the exception is a MobileServiceInvalidOperationException, the "message" field of
        /// the JSON response body is used in place of the exception text and cut to at most 300
        /// characters; any error while reading or parsing the body is swallowed.
        /// </summary>
        private void HandleApplicationException(Exception exception)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    string msg = exception.Message;
                    MobileServiceInvalidOperationException msioe = exception as MobileServiceInvalidOperationException;
                    if (msioe != null)
                    {
                        string content = await msioe.Response.Content.ReadAsStringAsync();
                        Dictionary<string, object> jsonResponse = JsonConvert.DeserializeObject<Dictionary<string, object>>(content);
                        if (jsonResponse != null && jsonResponse.ContainsKey("message"))
                        {
                            msg = jsonResponse["message"].ToString();
                        }
                        // Max 300 characters
                        if (msg.Length > 300)
                        {
                            msg = msg.Substring(0, 300);
                        }
                    }
                }
                catch (Exception)
                {
                }
            });
        }

        protected override void OnStart()
        {
            // Handle when your app starts
            base.OnStart();
        }

        protected override void OnSleep()
        {
            // Handle when your app sleeps
            base.OnSleep();
        }

        protected override void OnResume()
        {
            // Handle when your app resumes
            base.OnResume();
        }


        /// <summary>
        /// After this call, native notifications stop being relayed until
        /// SubscribeToNativeNotifications is called again.
        /// </summary>
        public static void UnsubscribeToNativeNotifications()
        {
            MessagingCenter.Unsubscribe<Xamarin.Forms.Application, NotificationPayload>(App.Current, "NativeNotificationReceived");
            _subscribed = false;
        }

        public static void SubscribeToNativeNotifications()
        {
            if (_subscribed == true) return;
            // Passing null as the source means a message from any Application sender is accepted.
            MessagingCenter.Subscribe<Xamarin.Forms.Application, NotificationPayload>(App.Current, "NativeNotificationReceived", (sender, payload) =>
            {
                App.Current.OnIncomingPayload(payload);
            }, null);
            _subscribed = true;
        }

        /// <summary>
        /// Null payloads are dropped, so subscribers to "PayloadNotificationReceived" never receive
        /// null.
        /// </summary>
        public void OnIncomingPayload(NotificationPayload payload)
        {
            // Broadcast the payload through the message center
            if (payload == null) return;
            MessagingCenter.Send<Xamarin.Forms.Application, NotificationPayload>(App.Current, "PayloadNotificationReceived", payload);
        }

        /// <summary>
        /// A true result only means the file was written and the job message was sent; it does not
        /// mean the upload itself succeeded.
        /// </summary>
        public bool SubmitIncidentInBackground(UserReportedIncident Incident)
        {
            // Save incident & send it to background uploader
            try
            {
                string JsonContent = JsonConvert.SerializeObject(Incident);

                // IOS & Android folder structure
                string IncidentReportsDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "IncidentReports", "Employee");

                // Both Android & IOS use the same folder structure .. dont use separate else statements
                Directory.CreateDirectory(IncidentReportsDir);

                // The name is the UTC time to the tenth of a microsecond, so two submissions
                // within the same second write to separate files.
                string fileName = "IR." + DateTime.UtcNow.ToString("yyyyMMddTHHmmssfffffffZ") + ".json";

                string filepath = Path.Combine(IncidentReportsDir, fileName);

                // Any failure, in serializing, creating the folder or writing the
                // file, is caught below, the uploader is not sent a job and false is returned.
                System.IO.File.WriteAllText(filepath, JsonContent);

                IncidentBackgroundUploaderJobInfo data = new IncidentBackgroundUploaderJobInfo();
                data.IncidentFileName = filepath;
                // The user is taken at submission time and may be null, because the constructor
                // clears CurrentUser until sign-in completes.
                data.MobileServiceUser = App.MobileClient.CurrentUser;

                //Send AddJob message to backround uploader and start now.  Filepath will be passed in data.
                MessagingCenter.Send<string, IncidentBackgroundUploaderJobInfo>(string.Empty, MessagingCenterKey.StartEmployeeIncidentBackgroundUploader, data);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Example: a UI culture of "fr-CA" becomes "fr_CA"; if CultureKind has a member with that
        /// name, its value is returned, otherwise the en_US value is returned. The invariant
        /// culture has the name "", which never matches, so it also gives en_US.
        /// </summary>
        public static short DeviceLocaleId
        {
            get
            {
                short LocaleId = (short)CultureKind.en_US; // Default to EN-US status
                string UICulture = CultureInfo.CurrentUICulture.Name;

                // Enum.IsDefined compares names case-sensitively, so a culture name is only
                // matched when its casing equals the CultureKind member name.
                if (Enum.IsDefined(typeof(CultureKind), UICulture.Replace("-", "_")))
                {

                    LocaleId = (short)(CultureKind)Enum.Parse(typeof(CultureKind), UICulture.Replace("-", "_"));

                }
                return LocaleId;
            }
        }
    }
}
