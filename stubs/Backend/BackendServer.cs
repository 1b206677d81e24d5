// Stand-in for the app's server host (Azure App Service): builds the ASP.NET Core app, loads data.json into the Store,
// checks who is calling (the X-ZUMO-AUTH sign-in token, or the ApplicationKey header of the anonymous client and the
// token its Authenticate gave) and maps every API. Program.Main and tests start it through StartAsync.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class BackendServer
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>
        /// Starts the server on url (e.g. "http://127.0.0.1:0" for a free port; null = the "urls" setting or
        /// DefaultUrl) with settings on top of the command line and environment (Backend:SignInUser,
        /// Backend:TokenLifetimeSeconds, Backend:OverdueDays, Backend:DataFile, Backend:ApplicationKey). The address bound
        /// is in app.Urls once this returns; stop it with app.StopAsync() / DisposeAsync().
        /// </summary>
        public static async Task<WebApplication> StartAsync(string url, IDictionary<string, string> settings = null, string[] args = null)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args ?? Array.Empty<string>(),
                ApplicationName = typeof(BackendServer).Assembly.GetName().Name,
                ContentRootPath = AppContext.BaseDirectory
            });
            if (settings != null)
                builder.Configuration.AddInMemoryCollection(settings);
            builder.WebHost.UseUrls(url ?? builder.Configuration["urls"] ?? DefaultUrl);
            // Reports carry up to ten photos as base64.
            builder.WebHost.ConfigureKestrel(k => k.Limits.MaxRequestBodySize = 200 * 1024 * 1024);
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);

            string dataFile = builder.Configuration["Backend:DataFile"]
                ?? Path.Combine(Path.GetDirectoryName(typeof(BackendServer).Assembly.Location)!, "data.json");
            var store = new Store(BackendData.Load(dataFile), builder.Configuration);
            builder.Services.AddSingleton(store);

            var app = builder.Build();
            var log = app.Logger;
            app.Use(async (http, next) =>
            {
                try
                {
                    await next();
                }
                catch (Exception ex) when (ex is ApiError || ex is JsonException || ex is FormatException || ex is InvalidCastException)
                {
                    var error = ex as ApiError ?? new ApiError(400, ex.Message);
                    http.Response.Clear();
                    http.Response.StatusCode = error.Status;
                    http.Response.ContentType = "application/json";
                    await http.Response.WriteAsync(JsonConvert.SerializeObject(new { message = error.Message, error = error.Code }));
                }
                log.LogInformation("{Method} {Path} -> {Status}", http.Request.Method, http.Request.Path, http.Response.StatusCode);
            });

            var routes = new Routes(app, store);
            SessionApis.Map(routes);
            LookupApis.Map(routes);
            CommunicationApis.Map(routes);
            IncidentApis.Map(routes);
            AnonymousApis.Map(routes);
            DashboardApis.Map(routes);

            await app.StartAsync();
            return app;
        }

        public static Store StoreOf(WebApplication app) => app.Services.GetRequiredService<Store>();
    }

    /// <summary>An answer with an error status and a JSON body {"message", "error"}.</summary>
    public sealed class ApiError : Exception
    {
        public ApiError(int status, string message, string code = null) : base(message)
        {
            Status = status;
            Code = code ?? (status == 401 ? "unauthorized" : status == 404 ? "not_found" : status == 403 ? "forbidden" : "bad_request");
        }

        public int Status { get; }
        public string Code { get; }
    }

    /// <summary>Who may call an API.</summary>
    public enum Caller
    {
        /// <summary>Anyone (the sign-in pages).</summary>
        Anyone,
        /// <summary>A signed-in user: a valid, unexpired X-ZUMO-AUTH token.</summary>
        User,
        /// <summary>A signed-in user, or the anonymous client (ApplicationKey header): the lookups both clients make.</summary>
        UserOrApp,
        /// <summary>The anonymous client, whatever token it carries (captcha and Authenticate).</summary>
        App,
        /// <summary>The anonymous client with the token its Authenticate gave.</summary>
        AnonymousSession
    }

    /// <summary>One request as an API sees it: query parameters, the body, the caller.</summary>
    public sealed class Call
    {
        /// <summary>Returned by an API that answers 200 with an empty body.</summary>
        public static readonly object Empty = new object();

        public Call(HttpContext http, Store store, string body)
        {
            Http = http;
            Store = store;
            Body = body;
        }

        public HttpContext Http { get; }
        public Store Store { get; }
        public BackendData Data => Store.Data;
        public string Body { get; }
        /// <summary>The signed-in user; null for the anonymous client.</summary>
        public UserEntry User { get; set; }

        public string Header(string name) => Http.Request.Headers.TryGetValue(name, out var v) ? v.ToString() : null;

        /// <summary>A query parameter; a missing required one is a 400. The app sends JSON null as "".</summary>
        public string Text(string name, bool required = true)
        {
            if (Http.Request.Query.TryGetValue(name, out var v))
                return v.ToString();
            if (required)
                throw new ApiError(400, $"The parameter '{name}' is required.");
            return null;
        }

        public int? Int(string name, bool required = true)
        {
            string text = Text(name, required);
            if (string.IsNullOrEmpty(text))
                return required ? throw new ApiError(400, $"The parameter '{name}' is required.") : null;
            return int.TryParse(text, out int value) ? value : throw new ApiError(400, $"The parameter '{name}' is not a number.");
        }

        /// <summary>True/False in any case ("" or missing = null).</summary>
        public bool? Bool(string name)
        {
            string text = Text(name, false);
            if (string.IsNullOrEmpty(text))
                return null;
            return bool.TryParse(text, out bool value) ? value : throw new ApiError(400, $"The parameter '{name}' is not true or false.");
        }

        /// <summary>The localeId parameter (an LCID; the app's default 1033 when absent).</summary>
        public short Locale => (short)(Int("localeId", false) ?? BackendData.DefaultLocale);

        /// <summary>The isActive parameter: active rows only unless it says false.</summary>
        public bool ActiveOnly => Bool("isActive") ?? true;

        /// <summary>
        /// The JSON body. Some calls send it serialised twice (a JSON string holding the JSON), so string layers are
        /// unwrapped; dates stay as sent.
        /// </summary>
        public JToken Json()
        {
            if (string.IsNullOrWhiteSpace(Body))
                throw new ApiError(400, "A JSON body is required.");
            JToken token = Parse(Body);
            while (token.Type == JTokenType.String)
                token = Parse((string)token);
            return token;
        }

        static JToken Parse(string text)
        {
            using var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }
    }

    /// <summary>Maps APIs: "Name" is /api/Name, "/path" is taken as it is.</summary>
    public sealed class Routes
    {
        const string AppKeyHeader = "ApplicationKey", TokenHeader = "X-ZUMO-AUTH";

        readonly WebApplication app;
        readonly Store store;

        public Routes(WebApplication app, Store store)
        {
            this.app = app;
            this.store = store;
        }

        public void Map(string method, string name, Caller caller, Func<Call, object> api)
        {
            string path = name.StartsWith("/") ? name : "/api/" + name;
            app.MapMethods(path, new[] { method }, async (HttpContext http) =>
            {
                string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
                var call = new Call(http, store, body);
                Authorise(call, caller);
                var answer = api(call);
                if (answer is IResult result)
                    return result;
                if (answer == Call.Empty)
                    return Results.Ok();
                return Results.Text(JsonConvert.SerializeObject(answer), "application/json");
            });
        }

        void Authorise(Call call, Caller caller)
        {
            if (caller == Caller.Anyone)
                return;
            string appKey = call.Header(AppKeyHeader);
            if (appKey != null || caller == Caller.App || caller == Caller.AnonymousSession)
            {
                if (caller == Caller.User)
                    throw new ApiError(401, "This API needs a signed-in user.");
                string expected = app.Configuration["Backend:ApplicationKey"] ?? "<application-key>";
                if (appKey != expected)
                    throw new ApiError(401, "The application key is missing or wrong.");
                if (caller == Caller.AnonymousSession && !store.IsAnonymousSession(call.Header(TokenHeader)))
                    throw new ApiError(401, "Solve a captcha (Authenticate) first.");
                return;
            }
            call.User = store.UserOf(call.Header(TokenHeader))
                ?? throw new ApiError(401, "The authentication token is missing, unknown or expired.");
        }
    }
}
