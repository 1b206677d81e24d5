// Stand-in for the server's anonymous-reporting APIs (the host the app reaches with its ApplicationKey header): a
// captcha, the token its answer earns (OWIN password-grant style), and the anonymous report that token allows. The
// lookups the anonymous form also asks for are in LookupApis.

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Http;

namespace Backend
{
    public static class AnonymousApis
    {
        public static void Map(Routes r)
        {
            // Answers a PNG of five random upper-case letters, with the captcha's id in the response header "uniqueid".
            r.Map("POST", "IssueCaptcha", Caller.App, c =>
            {
                string answer = new string(Enumerable.Range(0, 5)
                    .Select(_ => CaptchaImage.Letters[RandomNumberGenerator.GetInt32(CaptchaImage.Letters.Length)]).ToArray());
                c.Http.Response.Headers["uniqueid"] = c.Store.NewCaptcha(answer);
                return Results.Bytes(CaptchaImage.Png(answer), "image/png");
            });

            // Body (text/plain, not URL-encoded): grant_type=password&username=<captcha id>&password=<answer>.
            r.Map("POST", "Authenticate", Caller.App, c =>
            {
                var form = new Dictionary<string, string>();
                foreach (var pair in (c.Body ?? "").Split('&').Select(p => p.Split('=', 2)))
                    form[pair[0].Trim()] = pair.Length > 1 ? pair[1].Trim() : "";
                if (!form.TryGetValue("grant_type", out string grant) || grant != "password")
                    throw new ApiError(400, "Only grant_type=password is supported.", "unsupported_grant_type");
                if (!c.Store.SolveCaptcha(form.GetValueOrDefault("username"), form.GetValueOrDefault("password")))
                    throw new ApiError(400, "The captcha answer is wrong or the captcha has expired.", "invalid_grant");
                var session = c.Store.NewAnonymousSession();
                return new Dictionary<string, object>
                {
                    ["guid"] = Guid.NewGuid().ToString(),
                    ["access_token"] = session.Token,
                    ["token_type"] = "bearer",
                    ["expires_in"] = (long)(session.Expires - DateTimeOffset.UtcNow).TotalSeconds,
                    [".issued"] = DateTimeOffset.UtcNow.ToString("o"),
                    [".expires"] = session.Expires.ToString("o")
                };
            });

            // Body: the UserReportedIncident as JSON; answers true once it is stored.
            r.Map("PUT", "ReportAnonymousIncidentWithAttachments", Caller.AnonymousSession, c =>
            {
                c.Store.AddReport(IncidentApis.Read(c, StoredReport.AnonymousReport));
                return true;
            });
        }
    }
}
