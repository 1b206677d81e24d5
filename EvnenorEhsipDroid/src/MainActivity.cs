/*
 * Hosts the Xamarin.Forms app and turns upload requests from shared code into WorkManager jobs.
 * OnCreate first initializes Xamarin.Forms, mobile services, the core platform and
 * Xamarin.Essentials. It then loads App, creates the notification channel both uploader workers
 * post to, and subscribes to two MessagingCenter messages, one per upload kind. Each message's job
 * info supplies the file name, user id and token as worker input, and the job waits for a
 * connected network. OnDestroy removes both subscriptions.
 */
using Android.App;
using Android.Content;
using AndroidX.Work;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Plugin.Permissions;
using Plugin.CurrentActivity;
using System;
using Evnenor.Ehsip.Droid;

namespace Evnenor.Ehsip.Droid
{
	using Evnenor.MobileCore.Droid;
    
	/// <summary>
	/// The channel created in MainActivity and the notifications built by both workers must use
	/// this same id.
	/// </summary>
	public static class AppConfig
	{
        public static string NotificationChannelId = "EhsipNotificationChannel";
    }

    [Activity(Label = "EHSIP", MainLauncher = false, Theme = "@style/Ehsip", Icon = "@drawable/icon", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, Exported = true)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		/// <summary>
		/// Set on each OnCreate and never cleared, so CurrentActivity returns the most recently
		/// created instance, or null before the first one.
		/// </summary>
		static MainActivity instance;

		protected override void OnCreate(Bundle bundle)
		{
			instance = this;
			ToolbarResource = Resource.Layout.Toolbar;
			// Writes the innermost exception of any unhandled exception to the console; the inner
			// try stops a failure while logging from raising a second exception.
			AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
			{
				try
				{
					Console.WriteLine("**EHSIP MAIN ACTIVITY EXCEPTION**\n\n" + ((Exception)e.ExceptionObject).GetBaseException()?.ToString());
				}
				catch { }
			};

			try
			{
				base.OnCreate(bundle);

				// Forms.Init has to run before LoadApplication creates App, and the other platform
				// initializations are likewise done first.
				global::Xamarin.Forms.Forms.Init(this, bundle);

				Microsoft.WindowsAzure.MobileServices.CurrentPlatform.Init();
                
				CorePlatform.Init(Android.App.Application.Context);

				global::Xamarin.Essentials.Platform.Init(this, bundle);

				LoadApplication(new App());

				// Notification channels exist only from Android 8 (API 26); creating a channel
				// with an existing id keeps a single channel, so repeating this on every OnCreate
				// is fine.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
				{
					NotificationChannel notificationChannel = new NotificationChannel(AppConfig.NotificationChannelId, "Notifications", NotificationImportance.Default);
					notificationChannel.Description = "Notification from EHSIP";
					NotificationManager notificationManager = (NotificationManager)this.GetSystemService(Context.NotificationService);
					notificationManager.CreateNotificationChannel(notificationChannel);
				}

                // The sender type is string, and the message key alone chooses the employee
                // worker. The user id and token are copied into the input data because the job may
                // run after this activity is gone.
                global::Xamarin.Forms.MessagingCenter.Subscribe<string, IncidentBackgroundUploaderJobInfo>(this, MessagingCenterKey.StartEmployeeIncidentBackgroundUploader, (sender, jobInfo) =>
                {
					var constraintsBuilder = new Constraints.Builder();
					// The job is held until a network connection exists and then runs once.
					constraintsBuilder.SetRequiredNetworkType(NetworkType.Connected);
					var constraints = constraintsBuilder.Build();

					var inputData = new Data.Builder()
									.PutString("incidentFileName", jobInfo.IncidentFileName)
									.PutString("mobileServiceUserId", jobInfo.MobileServiceUser.UserId)
									.PutString("mobileServiceAuthToken", jobInfo.MobileServiceUser.MobileServiceAuthenticationToken)
									.Build();

					var workRequest = OneTimeWorkRequest.Builder
										.From<EmployeeIncidentBackgroundUploader>()
										.AddTag("uploadEmployeeIncidentReport")
										.SetConstraints(constraints)
										.SetInputData(inputData).Build();

					// There is no unique work name, so each message adds a separate job, even for
					// the same file.
					WorkManager.Instance.Enqueue(workRequest);
				});

				global::Xamarin.Forms.MessagingCenter.Subscribe<string, IncidentBackgroundUploaderJobInfo>(this, MessagingCenterKey.StartAnonymousIncidentBackgroundUploader, (sender, jobInfo) =>
				{
					var constraintsBuilder = new Constraints.Builder();
					constraintsBuilder.SetRequiredNetworkType(NetworkType.Connected);
					var constraints = constraintsBuilder.Build();

					var inputData = new Data.Builder()
									.PutString("incidentFileName", jobInfo.IncidentFileName)
									.PutString("mobileServiceUserId", jobInfo.MobileServiceUser.UserId)
									.PutString("mobileServiceAuthToken", jobInfo.MobileServiceUser.MobileServiceAuthenticationToken)
									.Build();

					// This matches the employee request above except for the worker class and the
					// tag.
					var workRequest = OneTimeWorkRequest.Builder
										.From<AnonymousIncidentBackgroundUploader>()
										.AddTag("uploadAnonymousIncidentReport")
										.SetConstraints(constraints)
										.SetInputData(inputData).Build();

					WorkManager.Instance.Enqueue(workRequest);
				});
			}
			catch (Exception)
			{
				// A failed start is not dropped: the handler above logs it and the app stops,
				// rather than running without App or the upload subscriptions.
				throw;
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnStart()
		{
			base.OnStart();
		}
		protected override void OnStop()
		{
			base.OnStop();
		}
		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnDestroy()
		{
            // Unsubscribing stops a destroyed activity from enqueuing further jobs; jobs already
            // enqueued still run.
            global::Xamarin.Forms.MessagingCenter.Unsubscribe<string, IncidentBackgroundUploaderJobInfo>(this, MessagingCenterKey.StartEmployeeIncidentBackgroundUploader);
            global::Xamarin.Forms.MessagingCenter.Unsubscribe<string, IncidentBackgroundUploaderJobInfo>(this, MessagingCenterKey.StartAnonymousIncidentBackgroundUploader);
            base.OnDestroy();
		}

		public static MainActivity CurrentActivity
		{
			get
			{
				return instance;
			}
		}

		void CreateAndShowDialog(string message, string title)
		{
			AlertDialog.Builder builder = new AlertDialog.Builder(this);
			builder.SetMessage(message);
			builder.SetTitle(title);
			builder.Create().Show();
		}

		/// <summary>
		/// Permission results go to both Xamarin.Essentials and the Permissions plugin so that
		/// requests made through either one complete.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
		{
			global::Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			PermissionsImplementation.Current.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
