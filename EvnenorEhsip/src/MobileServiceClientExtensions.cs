/*
 * Extends the Azure Mobile Apps client with a local expiry check of the signed-in user's JWT, and
 * with shorter InvokeApiAsync overloads that pass no query parameters.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.MobileServices;
using Newtonsoft.Json.Linq;

namespace Evnenor.Ehsip
{
    public static class MobileServiceClientExtensions
    {
        /// <summary>
        /// True when there is no signed-in user or token, or when the token's JWT "exp" has passed.
        /// </summary>
        public static bool IsTokenExpired(this IMobileServiceClient client)
        {
            var token = client.CurrentUser?.MobileServiceAuthenticationToken;
            var parts = token?.Split('.');
            if (parts == null || parts.Length < 2)
                return true;

            try
            {
                // The JWT payload is base64url, so '-' and '_' are turned back into '+' and '/'.
                // The '=' padding then restores a length divisible by 4: a 22-character segment
                // gets (4 - 2) % 4 = 2 padding characters, while a 24-character one gets none.
                var payload = parts[1].Replace('-', '+').Replace('_', '/');
                payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
                var exp = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"].Value<long>();
                // exp is in Unix seconds, and a token that expires exactly now counts as expired.
                return DateTimeOffset.FromUnixTimeSeconds(exp) <= DateTimeOffset.UtcNow;
            }
            catch (Exception)
            {
                // Any failure to decode or parse, including a payload without exp, is treated as
                // expired.
                return true;
            }
        }

        public static Task<T> InvokeApiAsync<T>(this IMobileServiceClient client, string apiName, HttpMethod method)
        {
            return client.InvokeApiAsync<T>(apiName, method, null);
        }

        public static Task<U> InvokeApiAsync<T, U>(this IMobileServiceClient client, string apiName, T body, HttpMethod method)
        {
            return client.InvokeApiAsync<T, U>(apiName, body, method, null);
        }

        public static Task<JToken> InvokeApiAsync(this IMobileServiceClient client, string apiName, HttpMethod method)
        {
            return client.InvokeApiAsync(apiName, method, null);
        }
    }
}
