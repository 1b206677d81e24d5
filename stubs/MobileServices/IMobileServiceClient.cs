// Stand-in for the Azure Mobile Apps client (Microsoft.WindowsAzure.MobileServices): the client interface,
// with the current user and the InvokeApiAsync forms (parameters dictionary included) that the app calls.

using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices
{
    public interface IMobileServiceClient
    {
        MobileServiceUser CurrentUser { get; set; }

        Task<T> InvokeApiAsync<T>(string apiName, HttpMethod method, IDictionary<string, string> parameters);

        Task<U> InvokeApiAsync<T, U>(string apiName, T body, HttpMethod method, IDictionary<string, string> parameters);

        Task<JToken> InvokeApiAsync(string apiName, HttpMethod method, IDictionary<string, string> parameters);

        Task<HttpResponseMessage> InvokeApiAsync(string apiName, HttpContent content, HttpMethod method,
            IDictionary<string, string> requestHeaders, IDictionary<string, string> parameters);
    }
}
