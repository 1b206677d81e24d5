// Stand-in for the server's data-transfer mapping: turns data.json rows and stored reports into the JSON shapes the
// app's models read (E/Models/*.cs; PascalCase, as the app itself writes them).

using System.Collections.Generic;
using System.Linq;

namespace Backend
{
    public static class Wire
    {
        public static object Named(Entry e) => e == null ? null : new { e.Id, e.Name, e.Description };

        public static object Division(this BackendData d, int? id, short loc) => Named(BackendData.Find(d.Divisions, id, loc));

        public static object Site(this BackendData d, SiteEntry s, short loc) =>
            s == null ? null : new { s.Id, s.Name, s.Description, Division = d.Division(s.DivisionId, loc) };

        public static object City(CityEntry c) => c == null ? null : new { c.Id, c.Name, c.Description, c.SiteIds };

        public static object Department(DepartmentEntry e) => e == null ? null : new { e.Id, e.Name, e.Description, e.IsOther };

        public static object IncidentType(IncidentTypeEntry e) => new { e.Id, e.Name, e.Description, e.IsGoodCatch };

        public static object Standard(this BackendData d, StandardEntry e, short loc) =>
            new { e.Id, e.Name, e.Description, EhsStandardGroup = Named(BackendData.Find(d.EhsStandardGroups, e.GroupId, loc)) };

        public static object User(this BackendData d, UserEntry u, short loc = BackendData.DefaultLocale) => u == null ? null : new
        {
            u.Id, u.FullName, u.EmployeeNumber, u.EmailAddress, u.WorkPhoneNumber,
            DefaultSite = d.Site(BackendData.Find(d.Sites, u.DefaultSiteId, loc), loc),
            u.IsExecutiveAdmin, u.IsExecutiveViewAuthorized, u.IsIncidentSummaryViewAuthorized,
            u.IsSystemAdmin, u.IsDivisionalAdmin, u.IsCorporateAdmin
        };

        public static List<object> Users(this BackendData d, IEnumerable<UserEntry> users) =>
            users.OrderBy(u => u.LastName).ThenBy(u => u.FirstName).Select(u => d.User(u)).ToList();

        /// <summary>A stored report in the app's IncidentReport shape, named in the default locale.</summary>
        public static object Report(this BackendData d, StoredReport r)
        {
            const short loc = BackendData.DefaultLocale;
            var site = BackendData.Find(d.Sites, r.SiteId, loc);
            var types = r.IncidentTypeIds.Select(id => BackendData.Find(d.IncidentTypes, id, loc)).Where(t => t != null).ToList();
            return new
            {
                r.Id, r.IncidentId, r.ReporterName, r.ReporterEmail, r.ReporterPhone,
                IncidentTypes = types.Select(IncidentType).ToList(),
                selectedIncidentTypes = string.Join(", ", types.Select(t => t.Name)),
                r.IncidentDate,
                Site = d.Site(site, loc),
                Division = d.Division(site?.DivisionId, loc),
                City = City(BackendData.Find(d.CityCountries, r.CityId, loc)),
                Department = Department(BackendData.Find(d.Departments, r.DepartmentId, loc)),
                r.DepartmentOther, r.Workcell,
                Location = Named(BackendData.Find(d.Locations, r.LocationId, loc)),
                r.LocationDetails, r.Description, r.Witnesses,
                IncidentReportStatus = r.Status, r.PrefixId, r.ReportingDate, r.ReportType
            };
        }
    }
}
