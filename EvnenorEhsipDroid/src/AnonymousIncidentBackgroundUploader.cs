/*
 * Uploads one anonymous incident report, saved earlier as a UTF-8 text file, from a WorkManager
 * background job. The work input data supplies the file path plus a user id and token, which
 * rebuild a signed-in MobileServiceClient so the job can run without the app's UI. The file's text
 * is sent by PUT to a custom API. The file is deleted and a notification posted only when the API
 * answers true. Any failure ends the job as failed and leaves the file in place.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.Core.App;
using AndroidX.Work;
using Evnenor.Ehsip;
using Microsoft.WindowsAzure.MobileServices;

namespace Evnenor.Ehsip.Droid
{
    public class AnonymousIncidentBackgroundUploader : Worker
    {
        public AnonymousIncidentBackgroundUploader(Context context, WorkerParameters workerParameters) 
            : base(context, workerParameters)
        {
        }

        /// <summary>
        /// WorkManager calls this on a background thread, so the method blocks on the API call with
        /// Wait instead of awaiting it.
        /// </summary>
        public override Result DoWork()
        {
            // These keys must match the ones MainActivity puts into the Data builder; a key that
            // is missing reads as null.
            string incidentFileName = this.InputData.GetString("incidentFileName");
            string mobileServiceUserId = this.InputData.GetString("mobileServiceUserId");
            string mobileServiceAuthToken = this.InputData.GetString("mobileServiceAuthToken");

			string incidentData = null;
			try
			{
				incidentData = File.ReadAllText(incidentFileName, Encoding.UTF8);
			}
			catch (Exception)
			{
				return Result.InvokeFailure();
			}

			MobileServiceClient mobileCloudClient = new MobileServiceClient("https://incident-drop.example", new App.AppKeyHandler());
            mobileCloudClient.CurrentUser = new MobileServiceUser(mobileServiceUserId);
            mobileCloudClient.CurrentUser.MobileServiceAuthenticationToken = mobileServiceAuthToken;

            try
            {
                Task<bool> retTask = mobileCloudClient.InvokeApiAsync<string, bool>("ReportAnonymousIncidentWithAttachments", incidentData, HttpMethod.Put, null);
				retTask.Wait();

				if (retTask.IsFaulted)
				{
					return Result.InvokeFailure();
				}

				// The API reports acceptance as a bool, so false is handled like an exception: the
				// job fails and the file is kept.
				if (retTask.Result == false)
				{
					return Result.InvokeFailure();
				}

				// The file is removed only after the server has accepted the report, so a failed
				// run never loses it.
				File.Delete(incidentFileName);

				string title = StringResources.IR_Report_Incident;
				string message = StringResources.IR_Report_Incident_Successfully;

				NotificationCompat.Builder builder = new NotificationCompat.Builder(this.ApplicationContext, AppConfig.NotificationChannelId)
				.SetSmallIcon(Resource.Drawable.icon)
				.SetContentTitle(title)
				.SetContentText(message)
				.SetPriority(NotificationCompat.PriorityDefault)
				.SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
				.SetAutoCancel(true);

				NotificationManager notificationManager = (NotificationManager)this.ApplicationContext.GetSystemService(Context.NotificationService);
				// The fixed id 1 makes each later anonymous success notification replace the
				// earlier one instead of stacking.
				notificationManager.Notify(1, builder.Build());

				return Result.InvokeSuccess();
			}
			catch (MobileServiceInvalidOperationException)
			{
				return Result.InvokeFailure();
			}
			catch (Exception)
			{
				return Result.InvokeFailure();
			}
		}
    }
}
