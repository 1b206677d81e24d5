/*
 * Uploads one employee incident report, saved as a UTF-8 text file, from a WorkManager background
 * job. It rebuilds the signed-in mobile client from the user id and token in the work input data.
 * The file's text is sent by PUT to a custom API that returns the new incident id as a string. A
 * null reply, an exception or an unreadable file ends the job as failed. On success the file is
 * deleted and a notification shows the prefixed tracking id and the local time.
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
using Evnenor.Ehsip.Models.Common;
using Microsoft.WindowsAzure.MobileServices;

namespace Evnenor.Ehsip.Droid
{
    public class EmployeeIncidentBackgroundUploader : Worker
    {
        public EmployeeIncidentBackgroundUploader(Context context, WorkerParameters workerParameters) 
            : base(context, workerParameters)
        {
        }

        public override Result DoWork()
        {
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

			MobileServiceClient mobileCloudClient = new MobileServiceClient("https://safety-backend.example/");
            mobileCloudClient.CurrentUser = new MobileServiceUser(mobileServiceUserId);
            mobileCloudClient.CurrentUser.MobileServiceAuthenticationToken = mobileServiceAuthToken;

            try
            {
                Task<string> retTask = mobileCloudClient.InvokeApiAsync<string, string>("ReportIncidentPut", incidentData, HttpMethod.Put, null);
				retTask.Wait();

				if (retTask.IsFaulted)
				{
					return Result.InvokeFailure();
				}

				// A null id means the server did not create the incident, so the file is kept.
				if (retTask.Result == null)
				{
					return Result.InvokeFailure();
				}

				File.Delete(incidentFileName);

				string incidentId = retTask.Result;
				// The raw id is still needed for the notification id; only the text shown to the
				// user carries the incident reports prefix.
				string incidentTrackId = CommonService.PrefixModuleID(incidentId, CommonService.IncidentReportsPrefix);
				string title = StringResources.IR_Report_Incident;
				// The time shown is the device's local time when the upload finished, in the
				// current culture's default format, not when the report was written.
				string message = StringResources.IR_Report_Incident_Successfully + "\n" + StringResources.IR_Reporting_ID + ": " + incidentTrackId + "\n" + StringResources.IR_Reporting_Date_And_Time + ": " + DateTime.Now.ToString();

				NotificationCompat.Builder builder = new NotificationCompat.Builder(this.ApplicationContext, AppConfig.NotificationChannelId)
				.SetSmallIcon(Resource.Drawable.icon)
				.SetContentTitle(title)
				.SetContentText(message)
				.SetPriority(NotificationCompat.PriorityDefault)
				.SetStyle(new NotificationCompat.BigTextStyle().BigText(message))
				.SetAutoCancel(true);

				NotificationManager notificationManager = (NotificationManager)this.ApplicationContext.GetSystemService(Context.NotificationService);
				// The parsed incident id serves as the notification id, so each report keeps its
				// own notification instead of replacing the previous one.
				notificationManager.Notify(int.Parse(incidentId), builder.Build());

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
