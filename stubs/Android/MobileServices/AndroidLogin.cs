// Stand-in for the Azure Mobile Apps client's Android part (Microsoft.WindowsAzure.MobileServices): CurrentPlatform.Init
// and LoginAsync(context, provider, parameters), which signs in through the backend's GET /.auth/login/<provider>
// (no browser here) and makes the answer the client's CurrentUser.

using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Android.Content;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public static class CurrentPlatform
    {
        /// <summary>The real one makes sure the Android part is loaded; nothing to do here.</summary>
        public static void Init()
        {
        }
    }

    public static class MobileServiceClientExtensions
    {
        /// <summary>
        /// Reads {"authenticationToken": "...", "user": {"userId": "..."}} from /.auth/login/&lt;provider&gt; (query =
        /// parameters); throws InvalidOperationException when the answer has no token, and the client's
        /// MobileServiceInvalidOperationException when the server refuses.
        /// </summary>
        public static async Task<MobileServiceUser> LoginAsync(this IMobileServiceClient client, Context context, string provider,
            IDictionary<string, string> parameters)
        {
            if (client == null)
                throw new ArgumentNullException(nameof(client));
            if (context == null)
                throw new ArgumentNullException(nameof(context), "Sign-in needs an activity to show its page.");
            if (string.IsNullOrWhiteSpace(provider))
                throw new ArgumentException("A provider is required.", nameof(provider));

            JObject answer = await client.InvokeApiAsync<JObject>("/.auth/login/" + provider, HttpMethod.Get, parameters)
                .ConfigureAwait(false);
            string token = (string)answer?["authenticationToken"];
            string userId = (string)answer?["user"]?["userId"];
            if (string.IsNullOrEmpty(token))
                throw new InvalidOperationException("The sign-in answer has no authentication token.");

            var user = new MobileServiceUser(userId) { MobileServiceAuthenticationToken = token };
            client.CurrentUser = user;
            return user;
        }
    }
}
