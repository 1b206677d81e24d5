// Stand-in for the server's sign-in (App Service authentication with a SAML provider) and the identity APIs: login
// without a browser for the user a setting names, token refresh, /.auth/me, the signed-in user, the client's time zone,
// the latest app version and push registration.

using System;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class SessionApis
    {
        public static void Map(Routes r)
        {
            // The real provider shows its sign-in page; here the user is the one Backend:SignInUser names.
            r.Map("GET", "/.auth/login/saml", Caller.Anyone, c =>
            {
                var user = c.Store.SignInUser ?? throw new ApiError(401, "Backend:SignInUser names no user in the data file.");
                return new { authenticationToken = c.Store.IssueToken(user), user = new { userId = user.Id.ToString() } };
            });

            // Renews the session of the token sent, even an expired one; an unknown token needs a full sign-in.
            r.Map("GET", "/.auth/refresh/saml", Caller.Anyone, c =>
            {
                string token = c.Store.Refresh(c.Header("X-ZUMO-AUTH"), out var user)
                    ?? throw new ApiError(401, "Unknown session: sign in again.");
                return new { authenticationToken = token, user = new { userId = user.Id.ToString() } };
            });

            r.Map("GET", "/.auth/me", Caller.User, c => new[]
            {
                new
                {
                    provider_name = "saml", user_id = c.User.Id.ToString(), access_token = c.Header("X-ZUMO-AUTH"),
                    expires_on = c.Store.ExpiryOf(c.Header("X-ZUMO-AUTH")),
                    user_claims = new[]
                    {
                        new { typ = "name", val = c.User.FullName },
                        new { typ = "emailaddress", val = c.User.EmailAddress },
                        new { typ = "employeenumber", val = c.User.EmployeeNumber }
                    }
                }
            });

            r.Map("POST", "GetUserIdentity", Caller.User, c => c.Data.User(c.User));

            // clientOffset: whole minutes east of UTC; answered with an empty body.
            r.Map("POST", "ClientTimeZonePost", Caller.User, c =>
            {
                c.Store.SetClientOffset(c.User.Id, c.Int("clientOffset").Value);
                return Call.Empty;
            });

            r.Map("POST", "AppVersionGet", Caller.User, c =>
            {
                string platform = c.Text("platform");
                return c.Data.AppVersions.FirstOrDefault(v => string.Equals(v.Platform, platform, StringComparison.OrdinalIgnoreCase))?.Version
                    ?? throw new ApiError(404, $"No version is published for '{platform}'.");
            });

            // Body: the DeviceRegistration (serialised twice by the app); answers the new registration id.
            r.Map("PUT", "RegisterWithHub", Caller.User, c =>
            {
                var registration = c.Json() as JObject ?? throw new ApiError(400, "A device registration object is required.");
                if (string.IsNullOrEmpty(registration.Value<string>("Handle")))
                    throw new ApiError(400, "The registration has no handle.");
                registration["UserId"] = c.User.Id;
                return c.Store.Register(registration);
            });
        }
    }
}
