/*
 * Wraps calls to named server APIs made through the shared anonymous client on App, so no
 * signed-in user is needed. The five lookup methods each send only a locale id and read back a
 * typed list. For login, IssueCaptcha returns an image and an id, and Authenticate posts the
 * credentials and stores the returned token as the client's CurrentUser, so later calls on that
 * client carry it. Reports go out by PUT right away, or are written to a JSON file and handed to a
 * background uploader through MessagingCenter together with the user captured at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public static class AnonymousApi
    {
        /// <summary>
        /// The API name comes from nameof, so renaming this method also changes the server endpoint
        /// it calls; the same holds for every method in this class.
        /// </summary>
        public static async Task<List<Site>> SitesGet(short localeId)
        {
            // The locale id becomes the only entry of a string dictionary that the client sends as
            // request parameters, not as a JSON body.
            var parameters = new JObject {{"localeId", localeId}};
            var sites = await App.AnonymousClient.InvokeApiAsync<List<Site>>(nameof(SitesGet),
                System.Net.Http.HttpMethod.Post, parameters.ToDictionary());
            return sites;
        }

        public static async Task<List<CityCountry>> CityCountryGet(short localeId)
        {
            var parameters = new JObject {{"localeId", localeId}};
            var result = await App.AnonymousClient.InvokeApiAsync<List<CityCountry>>(nameof(CityCountryGet),
                System.Net.Http.HttpMethod.Post, parameters.ToDictionary());
            return result;
        }

        public static async Task<List<Location>> LocationsGet(short localeId)
        {
            var parameters = new JObject {{"localeId", localeId}};
            var result = await App.AnonymousClient.InvokeApiAsync<List<Location>>(nameof(LocationsGet),
                System.Net.Http.HttpMethod.Post, parameters.ToDictionary());
            return result;
        }

        public static async Task<List<Department>> DepartmentsGet(short localeId)
        {
            var parameters = new JObject {{"localeId", localeId}};
            var result = await App.AnonymousClient.InvokeApiAsync<List<Department>>(nameof(DepartmentsGet),
                System.Net.Http.HttpMethod.Post, parameters.ToDictionary());
            return result;
        }

        public static async Task<List<IncidentType>> IncidentTypesGet(short localeId)
        {
            var parameters = new JObject {{"localeId", localeId}};
            var result = await App.AnonymousClient.InvokeApiAsync<List<IncidentType>>(nameof(IncidentTypesGet),
                System.Net.Http.HttpMethod.Post, parameters.ToDictionary());
            return result;
        }

        /// <summary>authenticate anonymous user</summary>
        public static async Task<bool> Authenticate(string uniqueId, string text)
        {
            var result = false;
            try
            {
                // Sent as a password-grant style form body, with the CAPTCHA id as the user name
                // and the typed text as the password.
                var content = new System.Net.Http.StringContent($"grant_type=password&username={uniqueId}&password={text}");
                var response = await App.AnonymousClient.InvokeApiAsync(nameof(Authenticate), content,
                    System.Net.Http.HttpMethod.Post, null, null);
                var resultText = await response.Content.ReadAsStringAsync();
                var token = JsonConvert.DeserializeObject<AuthenticationToken>(resultText);
                // The token's Guid becomes the user id and Access_Token the auth token.
                var user = new MobileServiceUser(token.Guid) {MobileServiceAuthenticationToken = token.Access_Token};
                // Setting CurrentUser here makes every later call on AnonymousClient
                // authenticated, including the user captured by the background report method.
                App.AnonymousClient.CurrentUser = user;
                result = user != null;
            }
            catch (MobileServiceInvalidOperationException mobileServiceInvalidOperationException)
            {
                var code = mobileServiceInvalidOperationException.Response.StatusCode;
            }
            
            // False when the call fails with a MobileServiceInvalidOperationException; other
            // exceptions reach the caller.
            return result;
        }

        /// <summary>request a CAPTCHA image and ID for anonymous login</summary>
        public static async Task<Captcha> IssueCaptcha()
        {
            Captcha captcha = null;
            try
            {
                var result = await App.AnonymousClient.InvokeApiAsync(nameof(IssueCaptcha), null,
                    System.Net.Http.HttpMethod.Post, null, null);
                // The id is the first value of the "uniqueid" response header, and it must be
                // passed back to Authenticate with the text read from the image.
                captcha = new Captcha
                {
                    UniqueId = result.Headers.GetValues("uniqueid").FirstOrDefault(),
                    ImageData = await result.Content.ReadAsStreamAsync()
                };
            }
            catch (MobileServiceInvalidOperationException)
            {
            }

            // Null when the service rejected the request.
            return captcha;
        }

        /// <summary>report incident anonymously</summary>
        public static async Task<bool> ReportAnonymousIncident(UserReportedIncident report)
        {
            // The report is serialized as the PUT body, and the server's boolean reply is returned
            // as is.
            var result = await App.AnonymousClient.InvokeApiAsync<UserReportedIncident, bool>(
                nameof(ReportAnonymousIncident),
                report,
                System.Net.Http.HttpMethod.Put, null);
            return result;
        }

        /// <summary>report incident with attachments anonymously</summary>
        public static async Task<bool> ReportAnonymousIncidentWithAttachments(UserReportedIncident report)
        {
            // Same call as ReportAnonymousIncident but sent to a separate endpoint.
            var result = await App.AnonymousClient.InvokeApiAsync<UserReportedIncident, bool>(
                nameof(ReportAnonymousIncidentWithAttachments),
                report,
                System.Net.Http.HttpMethod.Put, null);
           
            return result;
        }

        public static bool ReportAnonymousIncidentWithAttachmentsInBackground(UserReportedIncident report)
        {
            // Every failure, from serializing, creating the folder or writing the file, returns
            // false, and the report is not queued.
            try
            {
                var json = JsonConvert.SerializeObject(report);
                // Reports are stored under the user's documents folder in
                // IncidentReports/Anonymous.
                var dataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                    "IncidentReports", "Anonymous");
                // Creates any missing folders and does nothing when they already exist.
                Directory.CreateDirectory(dataFolder);
                var fileNamePattern = @"IR.{0}.json";
                var timeStampPattern = @"yyyyMMddTHHmmssfffffffZ"; // Zulu GMT time
                // The pattern has fractional seconds, so two reports saved within the same UTC
                // second get names of their own.
                var fileName = string.Format(fileNamePattern, DateTime.UtcNow.ToString(timeStampPattern));
                var fullPathFileName = Path.Combine(dataFolder, fileName);
                File.WriteAllText(fullPathFileName, json);

                // The job keeps the file path and the current user, which is null if Authenticate
                // has not succeeded, so the uploader can send the report later without this class.
                var jobInfo = new IncidentBackgroundUploaderJobInfo()
                {
                    IncidentFileName = fullPathFileName,
                    MobileServiceUser = App.AnonymousClient.CurrentUser
                };

                // Only subscribers registered for this key with a string sender and this job type
                // receive it; true means the report was saved and queued, not that it was
                // uploaded.
                MessagingCenter.Send(string.Empty, MessagingCenterKey.StartAnonymousIncidentBackgroundUploader,
                    jobInfo);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
