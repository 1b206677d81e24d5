// Stand-in for the server's lookup and people APIs: the picker lists (sites, cities, locations, departments, divisions,
// incident types, communication types/subtypes/concerns/categories/severities, EHS standard groups, standards and
// communication groups) in the locale asked for, and the people of a site or a name search, all from data.json.

using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class LookupApis
    {
        public static void Map(Routes r)
        {
            // Asked by both the signed-in and the anonymous client (which sends no isActive: active rows only).
            r.Map("POST", "SitesGet", Caller.UserOrApp, c => Sites(c, activeOnly: true));
            r.Map("POST", "CityCountryGet", Caller.UserOrApp, c => Rows(c, c.Data.CityCountries).Select(Wire.City).ToList());
            r.Map("POST", "LocationsGet", Caller.UserOrApp, c => Rows(c, c.Data.Locations).Select(Wire.Named).ToList());
            r.Map("POST", "DepartmentsGet", Caller.UserOrApp, c => Rows(c, c.Data.Departments).Select(Wire.Department).ToList());
            r.Map("POST", "IncidentTypesGet", Caller.UserOrApp, c => Rows(c, c.Data.IncidentTypes).Select(Wire.IncidentType).ToList());

            r.Map("POST", "SitesAllGet", Caller.User, c => Sites(c, activeOnly: false));
            r.Map("POST", "CcSitesGet", Caller.User, c => Sites(c, activeOnly: true));
            r.Map("POST", "CcDefaultSiteGet", Caller.User, c =>
                c.Data.Site(BackendData.Find(c.Data.Sites, c.User.DefaultSiteId, c.Locale), c.Locale));
            r.Map("POST", "DivisionsGet", Caller.User, c => Rows(c, c.Data.Divisions).Select(Wire.Named).ToList());

            r.Map("POST", "CommunicationTypesGet", Caller.User, c => Rows(c, c.Data.CommunicationTypes).Select(Wire.Named).ToList());
            r.Map("POST", "CommunicationSubtypesGet", Caller.User, c => Rows(c, c.Data.CommunicationSubtypes).Select(Wire.Named).ToList());
            r.Map("POST", "CommunicationConcernsGet", Caller.User, c => Rows(c, c.Data.CommunicationConcerns).Select(Wire.Named).ToList());
            r.Map("POST", "CommunicationCategoriesGet", Caller.User, c => Rows(c, c.Data.CommunicationCategories).Select(Wire.Named).ToList());
            r.Map("POST", "CommunicationSeverityGet", Caller.User, c => Rows(c, c.Data.CommunicationSeverities).Select(Wire.Named).ToList());
            r.Map("POST", "EhsStandardGroupGet", Caller.User, c => Rows(c, c.Data.EhsStandardGroups).Select(Wire.Named).ToList());

            // groupIds: comma-separated EHS standard group ids; answers the active standards of those groups.
            r.Map("POST", "GroupEhsStandardGet", Caller.User, c =>
            {
                var groupIds = Ids(c.Text("groupIds").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
                return Rows(c, c.Data.EhsStandards).Where(s => groupIds.Contains(s.GroupId)).Select(s => c.Data.Standard(s, c.Locale)).ToList();
            });

            // Body: a JSON array of EHS standard group ids; answers the communication groups mapped to any of them.
            r.Map("POST", "CommunicationGetCommGroupsByEhsStandardGroups", Caller.User, c =>
            {
                var groupIds = Ids((c.Json() as JArray ?? throw new ApiError(400, "A JSON array of group ids is required."))
                    .Select(t => t.ToString()));
                return Rows(c, c.Data.CommunicationGroups).Where(g => g.StandardGroupIds.Any(groupIds.Contains)).Select(Wire.Named).ToList();
            });

            r.Map("POST", "SiteSMEListGet", Caller.User, c =>
                People(c, u => c.User.DefaultSiteId is int site && u.SmeSiteIds.Contains(site)));
            // siteId: the site whose communication owners, regional managers or divisional leads are asked for.
            r.Map("POST", "OwnerGet", Caller.User, c => SitePeople(c, u => u.OwnerSiteIds));
            r.Map("POST", "RegionalManagerGet", Caller.User, c => SitePeople(c, u => u.RegionalManagerSiteIds));
            r.Map("POST", "DivisionalLeadGet", Caller.User, c => SitePeople(c, u => u.DivisionalLeadSiteIds));

            // The directory search: first or last name containing the text, any case ("" = everyone).
            r.Map("POST", "FindUserListDetailsFromAD", Caller.User, c =>
            {
                string text = c.Text("searchText").Trim();
                return People(c, u => (u.FirstName ?? "").Contains(text, StringComparison.OrdinalIgnoreCase)
                    || (u.LastName ?? "").Contains(text, StringComparison.OrdinalIgnoreCase));
            });
        }

        /// <summary>The rows of a lookup in the caller's locale, inactive ones only when isActive=false was sent.</summary>
        static IEnumerable<T> Rows<T>(Call c, IEnumerable<T> table) where T : Entry =>
            BackendData.ForLocale(table, c.Locale).Where(e => e.IsActive || !c.ActiveOnly);

        static List<object> Sites(Call c, bool activeOnly) =>
            BackendData.ForLocale(c.Data.Sites, c.Locale).Where(s => s.IsActive || !activeOnly).OrderBy(s => s.Id)
                .Select(s => c.Data.Site(s, c.Locale)).ToList();

        static List<object> People(Call c, Func<UserEntry, bool> match) => c.Data.Users(c.Data.Users.Where(match));

        static List<object> SitePeople(Call c, Func<UserEntry, List<int>> roleSites)
        {
            int site = c.Int("siteId").Value;
            return People(c, u => roleSites(u).Contains(site));
        }

        static HashSet<int> Ids(IEnumerable<string> texts) =>
            texts.Select(t => int.TryParse(t, out int id) ? id : throw new ApiError(400, $"'{t}' is not a group id.")).ToHashSet();
    }
}
