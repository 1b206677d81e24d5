/*
 * Wraps the backend's custom APIs as typed async calls, grouped into nested static classes by the
 * screen or area that uses them. Each public method forwards to a private one, which builds a
 * JObject of parameters (usually just localeId), flattens it with ToDictionary and calls
 * App.MobileClient.InvokeApiAsync by API name, mostly with POST. Token handling lives in Internal.
 * CheckAndRefreshTokenAsync fetches a new token from the SAML refresh endpoint when the token is
 * expired or a refresh is forced. HandleAuthenticatedApiAsync retries a call once, after a forced
 * refresh, when it fails with status 400, 401, 403 or 500. Every call shares the static
 * App.MobileClient and its CurrentUser token, so a refresh triggered by one call changes the token
 * that all later calls send.
 */
using System;
using SkiaSharp;
using System.Net;
using System.Net.Http;
using System.Linq;
using Xamarin.Forms;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Xamarin.Essentials;
using System.Threading.Tasks;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.WindowsAzure.MobileServices;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Static entry point for every backend call. Each call goes through App.MobileClient by custom
    /// API name. Only the calls wrapped in Internal.HandleAuthenticatedApiAsync get a token refresh
    /// and one retry. The others send whatever token the client currently holds, except
    /// GetUserIdentity, which checks and refreshes the token first.
    /// </summary>
    public static class MobileApiContext
    {
        /************************************************* 
         * NOT orphaned
         *************************************************/
        public static async Task<User> GetCurrentUserIdentityAsync() => await GetUserIdentity();
        /// <summary>
        /// These one-line public methods only forward to the private method for the same API; the
        /// private method decides whether the request goes through the token-retry wrapper or
        /// straight to the client.
        /// </summary>
        public static async Task<List<CityCountry>> GetCityCountriesAsync(short localeId) => await CityCountryGet(localeId);
        public static async Task<List<Department>> GetDepartmentsAsync(short localeId) => await DepartmentsGet(localeId);
        public static async Task<List<Division>> GetDivisionsAsync(short localeId) => await DivisionsGet(localeId);
        public static async Task<List<Location>> GetLocationsAsync(short localeId) => await LocationsGet(localeId);
        public static async Task<List<Site>> GetActiveSitesAsync(short localeId) => await SitesGet(localeId);
        public static async Task<List<Site>> GetAllSitesAsync(short localeId) => await SitesAllGet(localeId);
        /// <summary>
        /// Sends no parameters, so the request carries only the client's current token to pick out
        /// whose default site is meant.
        /// </summary>
        public static async Task<List<User>> GetCurrentUserDefaultSiteSMEsAsync() => await SiteSMEListGet();
        public static async Task<string> GetLatestAppVersionAsync(string platform) => await AppVersionGet(platform);
        /// <summary>
        /// Public so that callers other than GetUserIdentity can push the UTC offset; used
        /// directly, it sends whatever token the client holds without checking expiry first.
        /// </summary>
        public static async Task SetClientMobileServiceTimeZoneAsync() => await ClientTimeZonePost();
        private static async Task<string> AppVersionGet(string platform)
        {
            // The platform string is the only parameter, and the reply is returned as a plain
            // string with no parsing or comparison of version numbers here.
            var jo = new JObject {["platform"] = platform };
            var appVersion = await App.MobileClient.InvokeApiAsync<string>(
                "AppVersionGet", HttpMethod.Post, jo.ToDictionary());
            return appVersion;
        }
        /// <summary>
        /// Obsolete only produces a compiler warning for callers; if it is called, the PUT is still
        /// sent.
        /// </summary>
        [Obsolete("Not currently used")]
        public static async Task<string> RegisterWithHub(DeviceRegistration deviceUpdate)
        {
            // There almost be a better way to wrap the model object into the post body. Avoiding two serializations.
            var jsonModel = JsonConvert.SerializeObject(JsonConvert.SerializeObject(deviceUpdate));
            // jsonModel is serialized twice: the first pass gives the model's JSON text, and the
            // second wraps that text as a quoted JSON string, which becomes the PUT body; the
            // reply is read back as a string.
            var response = await App.MobileClient.InvokeApiAsync<string, string>(
                "RegisterWithHub", jsonModel, HttpMethod.Put);
            return response;
        }

        /// <summary>
        /// Retrieve the list of available sites - only active sites are returned
        /// </summary>
        /// <param name="localeId">Used to determine the Site.Name translation</param>
        /// <returns></returns>
        private static async Task<List<Site>> SitesGet(short localeId)
        {
            // No isActive flag is sent, unlike LocationsGet, so any active-only filtering is left
            // to the SitesGet API; only the API name differs from SitesAllGet.
            var jo = new JObject { ["localeId"] = localeId };
            return await App.MobileClient.InvokeApiAsync<List<Site>>(
                "SitesGet", HttpMethod.Post, jo.ToDictionary());
        }

        /// <summary>
        /// Retrieve all sites in location, both inactive and active
        /// </summary>
        /// <param name="localeId"></param>
        /// <returns></returns>
        private static async Task<List<Site>> SitesAllGet(short localeId)
        {
            var jo = new JObject { ["localeId"] = localeId };
            return await App.MobileClient.InvokeApiAsync<List<Site>>(
                "SitesAllGet", HttpMethod.Post, jo.ToDictionary());
        }


        private static async Task<List<Location>> LocationsGet(short localeId)
        {
            // isActive is fixed to true, so callers cannot ask for inactive locations through this
            // method.
            var jo = new JObject { ["localeId"] = localeId, ["isActive"] = true };
            // A lambda is passed rather than an already started Task, so that
            // HandleAuthenticatedApiAsync can invoke it a second time and issue a fresh request
            // after refreshing the token.
            return await Internal.HandleAuthenticatedApiAsync(() =>
                App.MobileClient.InvokeApiAsync<List<Location>>("LocationsGet", HttpMethod.Post, jo.ToDictionary()));
        }

        private static async Task<List<Division>> DivisionsGet(short localeId)
        {
            // Takes the same parameters as DepartmentsGet and LocationsGet, but this call goes
            // straight to the client, so a 401 or 500 surfaces as
            // MobileServiceInvalidOperationException with no refresh and no retry.
            var jo = new JObject { ["localeId"] = localeId, ["isActive"] = true };
            return await App.MobileClient.InvokeApiAsync<List<Division>>(
                "DivisionsGet", HttpMethod.Post, jo.ToDictionary());
        }

        private static async Task<List<Department>> DepartmentsGet(short localeId)
        {
            var jo = new JObject { ["localeId"] = localeId, ["isActive"] = true };
            // Retried once through the refresh wrapper; a failure with any status code outside the
            // four the wrapper handles surfaces as UnauthorizedAccessException instead.
            return await Internal.HandleAuthenticatedApiAsync(() =>
                App.MobileClient.InvokeApiAsync<List<Department>>("DepartmentsGet", HttpMethod.Post, jo.ToDictionary()));
        }

        private static async Task<List<CityCountry>> CityCountryGet(short localeId)
        {
            // Only the locale is sent here, with no isActive flag.
            var jo = new JObject { ["localeId"] = localeId };
            return await Internal.HandleAuthenticatedApiAsync(() =>
                App.MobileClient.InvokeApiAsync<List<CityCountry>>(
                    "CityCountryGet", HttpMethod.Post, jo.ToDictionary()));
        }

        /// <summary>
        /// Key part of the authentication sequence after initial SSO Authorizations
        /// </summary>
        /// <returns></returns>
        private static async Task<User> GetUserIdentity()
        {
            // as it stands, this call has to be made anyway
            // normally it would be preceeded by an auth me call, but the query will handle token recyclying

            await Internal.CheckAndRefreshTokenAsync();
            // Runs after the token check, so the offset post already carries a refreshed token; if
            // the post fails, its exception stops the method before the identity request is made.
            await SetClientMobileServiceTimeZoneAsync();

            // The identity request has no parameters, so which user comes back depends only on the
            // token the client sends.
            var mySelf = await App.MobileClient.InvokeApiAsync<User>(
                "GetUserIdentity", HttpMethod.Post);

            return mySelf;
        }

        /// <summary>
        /// Get the List of SMEs managed by the current users default site
        /// </summary>
        /// <returns></returns>
        private static async Task<List<User>> SiteSMEListGet() =>
            await App.MobileClient.InvokeApiAsync<List<User>>(
                "SiteSMEListGet", HttpMethod.Post);

        /// <summary>
        /// Save the the client timezone to the azure api
        /// </summary>
        private static async Task ClientTimeZonePost()
        {
            // The offset is taken for the current local time, so any daylight saving in effect now
            // is included; for example, UTC-5 gives -300 minutes and UTC+5:30 gives 330.
            TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(DateTime.Now);
            // The cast truncates toward zero; whole-minute offsets pass through unchanged.
            var minutes = (int)offset.TotalMinutes;
            var jo = new JObject { ["clientOffset"] = minutes };
            // InvokeApiAsync throws MobileServiceInvalidOperationException on a failing status,
            // and that exception propagates to the caller, including GetUserIdentity.
            var response = await App.MobileClient.InvokeApiAsync<HttpResponseMessage>(
                "ClientTimeZonePost", HttpMethod.Post, jo.ToDictionary());
        }


        /// <summary>
        /// There are presently 2 seperate building blocks to the authentication pattern,
        /// most of the api calls will inherit from the AzureApiController, which checks
        /// the sso and http response codes apon initial request. if the sso is no longer
        /// valid, and a redirect is encountered the methodcall will fail with a specifict
        /// http repsonse, this will cause the front end to generate a request for a new
        /// valid authentication token.
        ///  
        /// Should this new token fail, then this installation of the application will 
        /// need to perform a full authentication sequence.
        /// </summary>
        private static class Internal
        {
            /// <summary>
            /// f must build a new request on every invocation, because it may run twice. The steps
            /// are: run f; if it throws MobileServiceInvalidOperationException with status 400,
            /// 401, 403 or 500, force a token refresh and run f once more, letting any exception
            /// from that second run propagate. Any other status code ends in a new
            /// UnauthorizedAccessException, and exceptions of other types pass through untouched.
            /// </summary>
            public static async Task<T> HandleAuthenticatedApiAsync<T>(Func<Task<T>> f)
            {
                // https://azure.microsoft.com/en-us/documentation/articles/app-service-mobile-xamarin-forms-get-started-users/
                var authRequired = false;

                try
                {
                    return await f();
                }
                catch (MobileServiceInvalidOperationException ex)
                {
                    // The status is read from the exception's response. For example, a 401 or a
                    // 500 marks the call for refresh, while a 404 leaves authRequired false.
                    var code = ex.Response.StatusCode;
                    authRequired = code == HttpStatusCode.InternalServerError ||
                                   code == HttpStatusCode.Unauthorized ||
                                   code == HttpStatusCode.Forbidden ||
                                   code == HttpStatusCode.BadRequest;
                }

                // authRequired can only be true after a caught exception, because a successful
                // first call has already returned.
                if (authRequired)
                {
                    // force=true refreshes even when IsTokenExpired reports the token as valid,
                    // since the server has just rejected it. Refresh exceptions are caught inside
                    // CheckAndRefreshTokenAsync, so the retry below runs even if no new token was
                    // obtained.
                    await CheckAndRefreshTokenAsync(true);
                    return await f();
                }

                // Reached only when the caught status was none of the four listed; neither the
                // original exception nor its status code is carried into this one.
                throw new UnauthorizedAccessException();
            }

            /// <summary>
            /// This method checks if the token has expired,
            /// if so it triggers the refresh authentication process
            /// </summary>
            /// <param name="force"></param>
            /// <returns></returns>
            public static async Task CheckAndRefreshTokenAsync(bool force = false)
            {

                // The single | evaluates IsTokenExpired even when force is true. With force false,
                // a refresh happens only for an expired token.
                if (App.MobileClient.IsTokenExpired() | force)
                {
                    // Makes one refresh attempt. It reports true whenever RefreshTokenAsync
                    // returns, even when it returned false and the expired-authentication message
                    // was sent; it reports false only when an exception was thrown and logged.
                    Func<Task<bool>> RunAuthenticationAsync = async () =>
                    {
                        bool completed = false;

                        try
                        {
                            // this will use the saml to relogin, to get a new token
                            var success = await RefreshTokenAsync();

                            // if it failed, navigate us to the login so we can go through a full authentication pass
                            if (!success) AppMessaging.AuthenticationExpiredSend();

                            // Set after the messaging call, so a refresh the server refused still
                            // counts as completed and is not attempted again.
                            completed = true;
                        }
                        catch (Exception ex)
                        {
                            // Exceptions stop here instead of propagating, so callers of
                            // CheckAndRefreshTokenAsync never see a refresh failure as an
                            // exception.
                            App.GaService.TrackAppException(ex.Message, false);
                        }

                        return completed;
                    };

                    // At most two attempts are made: the second runs only if the first threw, and
                    // its result is ignored. Two throwing attempts therefore leave the old token
                    // in place, with no error and no expired-authentication message reaching
                    // anyone.
                    if(!(await RunAuthenticationAsync()))
                    {
                        await RunAuthenticationAsync();
                    }
                }
            }

            /// <summary>
            /// This method refreshes the mobile user token by manually stuffing the new one
            /// in, just after sending it across the saml bridge
            /// </summary>
            /// <returns></returns>
            public static async Task<bool> RefreshTokenAsync()
            {
                // Starts false, so a successful call, and any status outside the four checked
                // below, both make the method return true.
                var authRequired = false;

                try
                {
                    // get the saml assertion from the backend data
                    var results = await App.MobileClient.InvokeApiAsync<JObject>(
                        "/.auth/refresh/saml", HttpMethod.Get);
                    // The reply must contain an authenticationToken property; if it is missing,
                    // reading the value throws, and since that is not a
                    // MobileServiceInvalidOperationException, it leaves this method and is logged
                    // by RunAuthenticationAsync.
                    var token = results["authenticationToken"].Value<string>();

                    // the returned token is set to the Client.CurrentUser
                    App.MobileClient.CurrentUser.MobileServiceAuthenticationToken = token;
                    // The token is written into CurrentUser before saving, so later calls send it
                    // even if saving fails. An exception from saving is not caught below, which
                    // handles only MobileServiceInvalidOperationException.
                    await EntityManager.SaveEntity(App.MobileClient.CurrentUser);
                }
                catch (MobileServiceInvalidOperationException ex)
                {
                    // Retrieve the "response" from the server
                    await ex.Response.Content.ReadAsStringAsync();

                    // this is the security wrapper
                    var status = ex.Response.StatusCode;
                    // Uses the same four status codes as HandleAuthenticatedApiAsync. Any other
                    // status, for example 404, leaves authRequired false, so the method returns
                    // true and CurrentUser keeps its old token.
                    authRequired = (status == HttpStatusCode.InternalServerError ||
                                    status == HttpStatusCode.Unauthorized ||
                                    status == HttpStatusCode.Forbidden ||
                                    status == HttpStatusCode.BadRequest);
                }

                // True means no full login is requested; false makes CheckAndRefreshTokenAsync
                // send the expired-authentication message.
                return !authRequired;
            }
        }

        /// <summary>
        /// Private and marked Obsolete, so these methods can only be reached from inside
        /// MobileApiContext.
        /// </summary>
        [Obsolete("Nobody is really calling this")]
        private static class Orphaned
        {
            [Obsolete("Seems like an orphaned function")]
            public static async Task<string> GetUserId()
            {
                // The check is not forced, so a refresh happens here only if the token has
                // expired.
                await Internal.CheckAndRefreshTokenAsync();
                var userId = await App.MobileClient.InvokeApiAsync<string>(
                    "GetUserId", HttpMethod.Post);
                return userId;
            }

            [Obsolete("Seems like an orphaned function")]
            public static async Task<List<CommunicationAreaLabel>> CommunicationAreaLabelGet(short localeId)
            {
                var jo = new JObject {["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationAreaLabel>>(
                    "CommunicationAreaLabelGet", HttpMethod.Post, jo.ToDictionary());
            }


            [Obsolete("Seems like an orphaned function")]
            public static async Task<string> ReportIncidentPut(UserReportedIncident Incident)
            {
                try
                {
                    var jsonIncident = JsonConvert.SerializeObject(Incident);
                    // Routed through the retry wrapper with a single-serialized body, unlike the
                    // Communication posts, which serialize twice.
                    var response = await Internal.HandleAuthenticatedApiAsync(() =>
                        App.MobileClient.InvokeApiAsync<string, string>(
                            "ReportIncidentPut", jsonIncident, HttpMethod.Put));

                    return response;
                }
                catch (MobileServiceInvalidOperationException)
                {
                }
                catch (Exception)
                {
                }

                // Every exception from the request ends as a null return here, including the
                // UnauthorizedAccessException the wrapper throws for unlisted status codes, so a
                // caller cannot tell a failure from a null reply.
                return null;
            }

            [Obsolete("Seems like an orphaned function")]
            public static async Task UnRegisterWithHub(string registrationId)
            {
                var jo = new JObject { ["registrationId"] = registrationId };
                // Sent as DELETE with registrationId as a parameter; a failing status throws
                // MobileServiceInvalidOperationException out to the caller.
                var response = await App.MobileClient.InvokeApiAsync<HttpResponseMessage>(
                    "UnRegisterWithHub", HttpMethod.Delete, jo.ToDictionary());
            }

            [Obsolete("Seems like an orphaned function")]
            public static async Task<string> SendTestPushNotification()
            {
                // A fixed id of ALL is the only parameter, sent on a GET.
                var jo = new JObject { ["id"] = "ALL" };
                var response = await App.MobileClient.InvokeApiAsync<string>(
                    "SendTestPushNotification", HttpMethod.Get, jo.ToDictionary());

                return response;
            }

            [Obsolete("Seems like an orphaned function")]
            private static async Task AuthMe()
            {
                try
                {
                    // Only MobileServiceInvalidOperationException is caught. On failure the
                    // response body is read and the method then returns normally, so the caller
                    // gets no signal that the check failed.
                    await App.MobileClient.InvokeApiAsync("/.auth/me", HttpMethod.Get);
                }
                catch (MobileServiceInvalidOperationException msEx)
                {
                    // Retrieve the "response" from the server
                    await msEx.Response.Content.ReadAsStringAsync();
                }
            }
        }

        #region Methods called From A CommComplaint Page
        /// <summary>
        /// None of these calls goes through HandleAuthenticatedApiAsync, so an expired or rejected
        /// token surfaces directly as MobileServiceInvalidOperationException from InvokeApiAsync.
        /// </summary>
        public static class CommComplaint
        {
            public static async Task<List<Site>> GetUserSitesAsync(short localeId) =>
                await CcSitesGet(localeId);
            public static async Task<Site> GetUserDefaultSiteAsync(short localeId) =>
                await CcDefaultSiteGet(localeId);
            public static async Task<List<CommunicationType>> GetTypesAsync(short localeId) =>
                await CommunicationTypesGet(localeId);
            public static async Task<List<CommunicationConcern>> GetConcernsAsync(short localeId) =>
                await CommunicationConcernsGet(localeId);
            public static async Task<List<CommunicationSubtype>> GetSubtypesAsync(short localeId) =>
                await CommunicationSubtypesGet(localeId);
            public static async Task<List<CommunicationCategory>> GetSenderCategoriesAsync(short localeId) =>
                await CommunicationCategoriesGet(localeId);
            public static async Task<List<CommunicationSeverity>> GetSeveritiesAsync(short localeId) =>
                await CommunicationSeverityGet(localeId);
            public static async Task<Communication> SubmitAsync(Communication Communication) =>
                await CommunicationPost(Communication);
            public static async Task<Communication> SaveAsync(Communication Communication) =>
                await SaveCommunicationPost(Communication);
            public static async Task<Communication> CloseWithNoActionAsync(Communication Communication) =>
                await CloseCommunicationWithNoAction(Communication);
            public static async Task<Communication> CloseRecommendationAsync(Communication Communication) =>
                await CloseRecommendation(Communication);
            public static async Task<List<User>> GetSiteOwnersAsync(int siteId) =>
                await OwnerGet(siteId);
            public static async Task<List<EhsStandardGroup>> GetAllEhsStandardGroupAsync(short localeId) =>
                await EhsStandardGroupGet(localeId);
            public static async Task<List<EhsStandard>> GetEhsStandardsAsync(
                List<string> ehsStandardGroupIds, short localeId) =>
                await GroupEhsStandardGet(ehsStandardGroupIds, localeId);

            /// <summary>
            /// This function was created to handle a 500 limit on url query string length
            /// </summary>
            /// <param name="ehsStandardGroupIds"></param>
            /// <param name="localeId"></param>
            /// <returns></returns>
            public static async Task<List<CommunicationGroup>> GetEhsCommGroupsAsync(
                List<int> ehsStandardGroupIds, short localeId)
            {
                // Unlike the other calls, the ids travel in the request body as a JSON array, and
                // only localeId goes into the parameter dictionary.
                var endPointName = "CommunicationGetCommGroupsByEhsStandardGroups";

                // the server takes the EhsStandardGroup ids as short values
                var short_ehsStandardGroupIds = ehsStandardGroupIds.Select(x => (short)x).ToArray();

                // The int-to-short cast above runs unchecked by default, so ids up to 32767 pass
                // unchanged while larger ones wrap (40000 becomes -25536). A null id list throws
                // from Select before any request is made.
                var param = new Dictionary<string, string> { ["localeId"] = localeId.ToString() };
                // The first type argument fixes the body type as IEnumerable<short>, and the short
                // array is posted as that body.
                return await App.MobileClient.InvokeApiAsync<IEnumerable<short>, List<CommunicationGroup>>(
                     endPointName, short_ehsStandardGroupIds, System.Net.Http.HttpMethod.Post, param);
            }


            private static async Task<List<Site>> CcSitesGet(short localeId)
            {
                // Each lookup below sends only localeId as a parameter and returns the
                // deserialized list for that locale, with no refresh or retry.
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<Site>>(
                    "CcSitesGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<Site> CcDefaultSiteGet(short localeId)
            {
                var response = await App.MobileClient.InvokeApiAsync<Site>(
                    "CcDefaultSiteGet", HttpMethod.Post);
                return response;
            }


            private static async Task<List<CommunicationType>> CommunicationTypesGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationType>>(
                    "CommunicationTypesGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<List<CommunicationConcern>> CommunicationConcernsGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationConcern>>(
                    "CommunicationConcernsGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<List<CommunicationSubtype>> CommunicationSubtypesGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationSubtype>>(
                    "CommunicationSubtypesGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<List<CommunicationCategory>> CommunicationCategoriesGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationCategory>>(
                    "CommunicationCategoriesGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<List<CommunicationSeverity>> CommunicationSeverityGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                return await App.MobileClient.InvokeApiAsync<List<CommunicationSeverity>>(
                    "CommunicationSeverityGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<Communication> CommunicationPost(Communication Communication)
            {
                // it doesn't happen now, but in the past this double serialization had an effect on DateTime.Min vs DataTime.Max auto assignments
                var jsonCommunication = JsonConvert.SerializeObject(JsonConvert.SerializeObject(Communication));
                
                // The body is the double-serialized string that the comment above describes, so
                // the Communication arrives as JSON text inside a string, and the reply is
                // deserialized back into a Communication.
                return await App.MobileClient.InvokeApiAsync<string, Communication>(
                    "CommunicationPost", jsonCommunication, HttpMethod.Post);
            }


            private static async Task<Communication> SaveCommunicationPost(Communication Communication)
            {
                // Uses the same double-serialized body as CommunicationPost; only the API name
                // differs.
                var jsonCommunication = JsonConvert.SerializeObject(JsonConvert.SerializeObject(Communication));
                return await App.MobileClient.InvokeApiAsync<string, Communication>(
                    "SaveCommunicationPost", jsonCommunication, HttpMethod.Post);
            }


            private static async Task<Communication> CloseCommunicationWithNoAction(Communication Communication)
            {
                // Same body shape as CommunicationPost, posted to the no-action close API.
                var jsonCommunication = JsonConvert.SerializeObject(JsonConvert.SerializeObject(Communication));
                return await App.MobileClient.InvokeApiAsync<string, Communication>(
                    "CloseCommunicationWithNoAction", jsonCommunication, HttpMethod.Post);
            }


            private static async Task<Communication> CloseRecommendation(Communication Communication)
            {
                // Same body shape as CommunicationPost, posted to the recommendation close API.
                var jsonCommunication = JsonConvert.SerializeObject(JsonConvert.SerializeObject(Communication));
                return await App.MobileClient.InvokeApiAsync<string, Communication>(
                    "CloseRecommendation", jsonCommunication, HttpMethod.Post);
            }


            private static async Task<List<User>> OwnerGet(int siteId)
            {
                // Takes siteId and sends no localeId.
                var jo = new JObject { ["siteId"] = siteId };
                var users = await App.MobileClient.InvokeApiAsync<List<User>>(
                    "OwnerGet", HttpMethod.Post, jo.ToDictionary());

                return users;
            }


            private static async Task<List<EhsStandardGroup>> EhsStandardGroupGet(short localeId)
            {
                // isActive is fixed to true, as in the location and department lookups.
                var jo = new JObject { ["localeId"] = localeId, ["isActive"] = true };
                return await App.MobileClient.InvokeApiAsync<List<EhsStandardGroup>>(
                    "EhsStandardGroupGet", HttpMethod.Post, jo.ToDictionary());
            }


            private static async Task<List<EhsStandard>> GroupEhsStandardGet(
                List<string> ehsStandardGroupIds, short localeId)
            {
                // The ids are joined with commas into one parameter, for example ["3","7"] becomes
                // "3,7"; a null list makes String.Join throw before any request is sent.
                var jo = new JObject
                {
                    ["groupIds"] = String.Join(",", ehsStandardGroupIds),
                    ["localeId"] = localeId,
                };

                return await App.MobileClient.InvokeApiAsync<List<EhsStandard>>(
                    "GroupEhsStandardGet", HttpMethod.Post, jo.ToDictionary());
            }
        }
        #endregion Methods called From A CommComplaint Page


        /// <summary>
        /// Two of the three calls use the retry wrapper; IncidentReportGet goes straight to the
        /// client.
        /// </summary>
        public static class Incident
        {
            public static async Task<List<IncidentType>> GetTypesAsync(short localeId) =>
                await IncidentTypesGet(localeId);
            public static async Task<IncidentReportSummary> GetReportSummaryAsync() =>
                await IncidentSummaryGet();
            public static async Task<IncidentReport> GetReportAsync(int incidentId) =>
                await IncidentReportGet(incidentId);

            private static async Task<List<IncidentType>> IncidentTypesGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId, ["isActive"] = true };
                // Retried once after a forced refresh on 400, 401, 403 or 500.
                return await Internal.HandleAuthenticatedApiAsync(() =>
                    App.MobileClient.InvokeApiAsync<List<IncidentType>>(
                        "IncidentTypesGet", HttpMethod.Post, jo.ToDictionary()));
            }



            private static async Task<IncidentReportSummary> IncidentSummaryGet()
            {
                // An empty JObject gives an empty parameter set, so the request carries nothing
                // but the client's token.
                var jo = new JObject();
                return await Internal.HandleAuthenticatedApiAsync(() =>
                    App.MobileClient.InvokeApiAsync<IncidentReportSummary>(
                        "IncidentSummaryGet", HttpMethod.Post, jo.ToDictionary()));
            }

            private static async Task<IncidentReport> IncidentReportGet(int incidentId)
            {
                // Fetched by incidentId alone, with no locale and no retry wrapper.
                var jo = new JObject { ["incidentId"] = incidentId };
                return await App.MobileClient.InvokeApiAsync<IncidentReport>(
                    "IncidentReportGet", HttpMethod.Post, jo.ToDictionary());
            }

        }

        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        public static class Users
        {
            /// <summary>
            /// The search text is forwarded as given, with no trimming or length check here, so
            /// what a short or blank search returns is up to the server.
            /// </summary>
            public static async Task<List<User>> FindByNameAsync(string searchText) =>
                await FindUserListDetailsFromAD(searchText);

            /// <summary>
            /// Returns User objects for employees matching the provided search keyword.
            /// The search keyword will be matched on first or lastname.
            /// </summary>
            /// <param name="searchText">Search keyword to match on either the first or last name.</param>
            /// <returns></returns>
            private static async Task<List<User>> FindUserListDetailsFromAD(string searchText)
            {
                var jo = new JObject { ["searchText"] = searchText };
                return await App.MobileClient.InvokeApiAsync<List<User>>(
                    "FindUserListDetailsFromAD", HttpMethod.Post, jo.ToDictionary());
            }
        }


        [SuppressMessage("ReSharper", "MemberCanBePrivate.Global")]
        [SuppressMessage("ReSharper", "InconsistentNaming")]
        public static class Sites
        {
            /// <summary>
            /// Both lookups are keyed by siteId, send no locale, and go straight to the client.
            /// </summary>
            public static async Task<List<User>> GetRegionalManagersAsync(int siteId) =>
                await RegionalManagerGet(siteId);
            public static async Task<List<User>> GetDivisionLeadersAsync(int siteId) =>
                await DivisionalLeadGet(siteId);

            private static async Task<List<User>> RegionalManagerGet(int siteId)
            {
                var jo = new JObject { ["siteId"] = siteId };
                return await App.MobileClient.InvokeApiAsync<List<User>>(
                    "RegionalManagerGet", HttpMethod.Post, jo.ToDictionary());
            }
            private static async Task<List<User>> DivisionalLeadGet(int siteId)
            {

                var jo = new JObject { ["siteId"] = siteId };
                return await App.MobileClient.InvokeApiAsync<List<User>>(
                    "DivisionalLeadGet", HttpMethod.Post, jo.ToDictionary());
            }
        }


        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static class Dashboard
        {
            /// <summary>
            /// The dashboard calls post localeId plus any extra filters and return the deserialized
            /// lists as they are, without the retry wrapper.
            /// </summary>
            public static async Task<List<ComplaintMetricDetail>> GetComplaintMetricDetailsAsync(short localeId) =>
                await ComplaintMetricDetailListGet(localeId);

            public static async Task<List<HeaderMetricDetail>> GetHeaderMetricDetailsAsync(short localeId) =>
                await HeaderMetricDetailListGet(localeId);

            /// <summary>
            /// itemId and fiscalYear are nullable, so callers can leave either filter unset.
            /// </summary>
            public static async Task<List<HeaderCountDown>> GetHeaderCountDownsAsync(
                short localeId, short? itemId, int? fiscalYear) =>
                await HeaderCountDownGet(localeId, itemId, fiscalYear);

            public static async Task<List<MaturityDivisionMetric>> GetAIMDivisionMetricsAsync(short localeId) =>
                await MaturityDivisionListGet(localeId);

            /// <summary>
            /// Needs to be aligned with the widget types being used.
            /// </summary>
            /// <param name="localeId"></param>
            public static async Task<WidgetConfiguration> GetWidgetConfigurationAsync(short localeId, byte widgetLevel) =>
                await WidgetConfigurationGet(localeId, widgetLevel);

            public static async Task<List<IncidentMetricDetail>> GetIncidentMetricDetailsAsync(short localeId) =>
                await IncidentMetricDetailListGet(localeId);

            public static async Task<List<ProjectMetricDetail>> GetProjectMetricDetailsAsync(
                short localeId, bool isCorporate = false) =>
                await ProjectMetricDetailListGet(localeId, isCorporate);

            private static async Task<List<ComplaintMetricDetail>> ComplaintMetricDetailListGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                var list = await App.MobileClient.InvokeApiAsync<List<ComplaintMetricDetail>>(
                    "ComplaintMetricDetailListGet", HttpMethod.Post, jo.ToDictionary());

                return list;
            }

            /// <summary>
            /// v4 update
            /// </summary>
            /// <param name="localeId"></param>
            /// <returns></returns>
            private static async Task<List<HeaderMetricDetail>> HeaderMetricDetailListGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                var list = await App.MobileClient.InvokeApiAsync<List<HeaderMetricDetail>>(
                    "HeaderMetricDetailListGet", HttpMethod.Post, jo.ToDictionary());

                return list;
            }


            /// <summary>
            /// 
            /// </summary>
            /// <param name="localeId"></param>
            /// <param name="itemId">
            /// ComplaintTypeId -> 01:Communication, 02: Recognition, 03: Recommendation
            /// </param>
            /// <param name="fiscalYear"></param>
            /// <returns></returns>
            private static async Task<List<HeaderCountDown>> HeaderCountDownGet(
                short localeId, short? itemId, int? fiscalYear)
            {
                // A null itemId or fiscalYear is still added as a key holding a JSON null, so the
                // conversion to the parameter dictionary decides how a missing filter is sent.
                var jo = new JObject
                {
                    ["localeId"] = localeId,
                    ["itemId"] = itemId,
                    ["fiscalYear"] = fiscalYear
                };

                var list = await App.MobileClient.InvokeApiAsync<List<HeaderCountDown>>(
                    "HeaderCountDownGet", HttpMethod.Post, jo.ToDictionary());

                return list;
            }

            private static async Task<List<MaturityDivisionMetric>> MaturityDivisionListGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                var list = await App.MobileClient.InvokeApiAsync<List<MaturityDivisionMetric>>(
                    "MaturityDivisionListGet", HttpMethod.Post, jo.ToDictionary());

                return list;
            }

            private static async Task<WidgetConfiguration> WidgetConfigurationGet(short localeId, byte widgetLevel)
            {
                // widgetLevel is a byte, so only values from 0 to 255 can be requested; it is sent
                // alongside the locale.
                var jo = new JObject
                {
                    ["localeId"] = localeId,
                    ["widgetLevel"] = widgetLevel
                };

                return await App.MobileClient.InvokeApiAsync<WidgetConfiguration>(
                    "WidgetConfigurationGet", HttpMethod.Post, jo.ToDictionary());
            }

            /// <summary>
            /// WaxId 110
            /// </summary>
            /// <param name="localeId"></param>
            /// <returns></returns>
            private static async Task<List<IncidentMetricDetail>> IncidentMetricDetailListGet(short localeId)
            {
                var jo = new JObject { ["localeId"] = localeId };
                var list = await App.MobileClient.InvokeApiAsync<List<IncidentMetricDetail>>(
                    "IncidentMetricDetailListGet", HttpMethod.Post, jo.ToDictionary());

                return list;
            }

            private static async Task<List<ProjectMetricDetail>> ProjectMetricDetailListGet(
                short localeId, bool isCorporate = false)
            {
                // isCorporate defaults to false at both layers, so callers that omit it send
                // isCorporate=false.
                var jo = new JObject { ["localeId"] = localeId, ["isCorporate"] = isCorporate };
                var list = await App.MobileClient.InvokeApiAsync<List<ProjectMetricDetail>>(
                    "ProjectMetricDetailListGet", HttpMethod.Post, jo.ToDictionary());


                return list;
            }
        }
        
    }
}
