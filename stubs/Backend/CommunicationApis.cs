// Stand-in for the server's communications-and-complaints APIs: a communication the app sends (JSON serialised twice)
// is stored, given an id, a prefixed id and a status, and answered back with the fields the server sets.

using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class CommunicationApis
    {
        // The status bytes the app sends: 5 open (submit and every save), 4 closed with no action, 3 closed with a
        // recommendation.
        const byte Open = 5, ClosedNoAction = 4, ClosedWithRecommendation = 3;

        public static void Map(Routes r)
        {
            r.Map("POST", "SaveCommunicationPost", Caller.User, c => Save(c, Open, null));
            r.Map("POST", "CommunicationPost", Caller.User, c => Save(c, Open, null));
            r.Map("POST", "CloseCommunicationWithNoAction", Caller.User, c => Save(c, ClosedNoAction, "CloseJustification"));
            r.Map("POST", "CloseRecommendation", Caller.User, c => Save(c, ClosedWithRecommendation, "ClosedRecommendation"));
        }

        static object Save(Call c, byte status, string requiredText)
        {
            var sent = c.Json() as JObject ?? throw new ApiError(400, "A communication object is required.");
            if (requiredText != null && string.IsNullOrWhiteSpace(sent.Value<string>(requiredText)))
                throw new ApiError(400, $"{requiredText} is required to close a communication.");
            int siteId = sent.SelectToken("Site.Id")?.Value<int?>() ?? 0;
            if (siteId > 0 && BackendData.Find(c.Data.Sites, siteId, c.Locale) == null)
                throw new ApiError(400, "The communication names an unknown site.");
            return c.Store.SaveCommunication(sent, c.User, status)
                ?? throw new ApiError(404, $"There is no communication {sent.Value<int?>("Id")}.");
        }
    }
}
