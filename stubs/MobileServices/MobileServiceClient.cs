// Stand-in for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): a small working client
// that calls the app's custom APIs over real HTTP (<base>/api/<name>, parameters in the query string, JSON body,
// ZUMO-API-VERSION and X-ZUMO-AUTH headers). The environment variable MOBILE_SERVICE_URL, when set, replaces the
// scheme, host and port of every base URL, so any host the app names is reached on this machine.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public class MobileServiceClient : IMobileServiceClient
    {
        private const string UrlOverrideVariable = "MOBILE_SERVICE_URL";

        private readonly HttpClient httpClient;

        // Bodies go out with dates in UTC; answers are read with dates in local time.
        private readonly JsonSerializer writeSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        });

        private readonly JsonSerializer readSerializer = JsonSerializer.Create(new JsonSerializerSettings
        {
            DateTimeZoneHandling = DateTimeZoneHandling.Local,
            CheckAdditionalContent = true
        });

        public MobileServiceClient(string mobileAppUri)
            : this(mobileAppUri, null)
        {
        }

        public MobileServiceClient(string mobileAppUri, params HttpMessageHandler[] handlers)
        {
            MobileAppUri = CreateBaseUri(mobileAppUri);
            httpClient = new HttpClient(CreatePipeline(handlers));
        }

        /// <summary>The base address requests go to (after MOBILE_SERVICE_URL is applied), always ending in '/'.</summary>
        public Uri MobileAppUri { get; }

        public MobileServiceUser CurrentUser { get; set; }

        public async Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            var response = await SendAsync(apiName, null, method, null, parameters, acceptJson: true).ConfigureAwait(false);
            return await ReadAsync<T>(response).ConfigureAwait(false);
        }

        public async Task<U> InvokeApiAsync<T, U>(string apiName, T body, HttpMethod method, IDictionary<string, string> parameters)
        {
            HttpContent content = null;
            if (body != null)
            {
                // A string body is a JSON string token, whose ToString() is the string itself, so it goes out unchanged.
                string text = JToken.FromObject(body, writeSerializer).ToString();
                content = new StringContent(text, Encoding.UTF8, "application/json");
            }

            var response = await SendAsync(apiName, content, method, null, parameters, acceptJson: true).ConfigureAwait(false);
            return await ReadAsync<U>(response).ConfigureAwait(false);
        }

        public async Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters)
        {
            var response = await SendAsync(apiName, null, method, null, parameters, acceptJson: true).ConfigureAwait(false);
            return await ReadAsync<JToken>(response).ConfigureAwait(false);
        }

        public Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters)
        {
            return SendAsync(apiName, content, method, requestHeaders, parameters, acceptJson: false);
        }

        private static Uri CreateBaseUri(string mobileAppUri)
        {
            if (mobileAppUri == null)
                throw new ArgumentNullException(nameof(mobileAppUri));

            var uri = new Uri(mobileAppUri, UriKind.Absolute);
            string replacement = Environment.GetEnvironmentVariable(UrlOverrideVariable);
            if (!string.IsNullOrWhiteSpace(replacement))
            {
                var target = new Uri(replacement.Trim(), UriKind.Absolute);
                uri = new UriBuilder(uri) { Scheme = target.Scheme, Host = target.Host, Port = target.Port }.Uri;
            }

            string baseText = uri.GetLeftPart(UriPartial.Path);
            if (!baseText.EndsWith("/", StringComparison.Ordinal))
                baseText += "/";
            return new Uri(baseText, UriKind.Absolute);
        }

        // The handlers are chained in the order given; the last delegating handler gets a real HttpClientHandler
        // underneath, unless the last handler given is itself a non-delegating one, which then ends the chain.
        private static HttpMessageHandler CreatePipeline(HttpMessageHandler[] handlers)
        {
            var list = (handlers ?? new HttpMessageHandler[0]).Where(h => h != null).ToList();
            if (list.Count == 0)
                return new HttpClientHandler();

            HttpMessageHandler next = list[list.Count - 1] is DelegatingHandler ? new HttpClientHandler() : list[list.Count - 1];
            for (int i = list.Count - 1; i >= 0; i--)
            {
                if (list[i] is DelegatingHandler delegating)
                {
                    delegating.InnerHandler = next;
                    next = delegating;
                }
                else if (i != list.Count - 1)
                {
                    throw new ArgumentException("Only the last handler may be a non-delegating HttpMessageHandler.", nameof(handlers));
                }
            }
            return next;
        }

        private Uri CreateRequestUri(string apiName, IDictionary<string, string> parameters)
        {
            if (string.IsNullOrWhiteSpace(apiName))
                throw new ArgumentException("An API name is required.", nameof(apiName));

            // "/x" is taken from the host root; any other name is a custom API under "api/".
            string relative = apiName.StartsWith("/", StringComparison.Ordinal) ? apiName : "api/" + apiName;
            var uri = new Uri(MobileAppUri, relative);
            if (parameters == null || parameters.Count == 0)
                return uri;

            string query = string.Join("&", parameters.Select(p =>
                Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? string.Empty)));
            string separator = string.IsNullOrEmpty(uri.Query) ? "?" : "&";
            return new Uri(uri.AbsoluteUri + separator + query, UriKind.Absolute);
        }

        private async Task<HttpResponseMessage> SendAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters, bool acceptJson)
        {
            var request = new HttpRequestMessage(method ?? HttpMethod.Post, CreateRequestUri(apiName, parameters))
            {
                Content = content
            };
            // Only these two headers are added; the Azure client also sends installation ID and
            // client version headers.
            request.Headers.TryAddWithoutValidation("ZUMO-API-VERSION", "2.0.0");
            string token = CurrentUser?.MobileServiceAuthenticationToken;
            if (!string.IsNullOrEmpty(token))
                request.Headers.TryAddWithoutValidation("X-ZUMO-AUTH", token);
            if (acceptJson)
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            if (requestHeaders != null)
            {
                foreach (var header in requestHeaders)
                {
                    if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value))
                        request.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            var response = await httpClient.SendAsync(request).ConfigureAwait(false);
            // Buffered, so that callers can read the content again (also from the exception below).
            if (response.Content != null)
                await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                string message = await GetErrorMessageAsync(response).ConfigureAwait(false);
                throw new MobileServiceInvalidOperationException(message, request, response);
            }
            return response;
        }

        private static async Task<string> GetErrorMessageAsync(HttpResponseMessage response)
        {
            string body = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!string.IsNullOrWhiteSpace(body))
            {
                try
                {
                    JToken token = JToken.Parse(body);
                    if (token.Type == JTokenType.String)
                        return (string)token;
                    if (token is JObject obj)
                    {
                        foreach (string name in new[] { "error", "description", "message" })
                        {
                            if (obj[name] is JValue value && value.Type == JTokenType.String && !string.IsNullOrEmpty((string)value))
                                return (string)value;
                        }
                    }
                }
                catch (JsonReaderException)
                {
                    // Not JSON: fall back to the status below.
                }
            }
            return $"The request could not be completed. ({(int)response.StatusCode} {response.ReasonPhrase})";
        }

        private async Task<T> ReadAsync<T>(HttpResponseMessage response)
        {
            using (response)
            {
                string text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (string.IsNullOrWhiteSpace(text))
                    return default(T);

                using (var reader = new JsonTextReader(new StringReader(text)))
                {
                    return readSerializer.Deserialize<T>(reader);
                }
            }
        }
    }
}
