// Stand-in for the server's incident-report APIs: reports sent by employees (and, through AnonymousApis, anonymously)
// are checked against data.json, stored with an id, a prefixed id and status New, and answered back in the signed-in
// user's summary and as a single report.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class IncidentApis
    {
        public static void Map(Routes r)
        {
            // Body: the UserReportedIncident as JSON; answers the new report id as a JSON string.
            r.Map("PUT", "ReportIncidentPut", Caller.User, c =>
                c.Store.AddReport(Read(c, StoredReport.EmployeeReport)).Id.ToString(CultureInfo.InvariantCulture));

            r.Map("POST", "IncidentSummaryGet", Caller.User, c =>
            {
                int userId = c.User.Id;
                int? home = c.User.DefaultSiteId;
                var overdueBefore = DateTime.UtcNow.AddDays(-c.Store.OverdueDays);
                // The summary rule: the user's reports are those they filed plus those for their default site (or, when
                // the site is unknown, for a city that site belongs to), and only reports still New are listed.
                // Unassigned: the site is unknown. Overdue: the site is known and the incident happened more than
                // Backend:OverdueDays days ago (reporter's time made UTC). New: the others.
                bool IsMine(StoredReport rep) => rep.ReporterUserId == userId || home != null && (rep.SiteId ?? CitySite(c, rep.CityId, home.Value)) == home;
                bool IsOverdue(StoredReport rep) => rep.IncidentDate.AddMinutes(-(rep.UtcOffsetMinutes ?? 0)) < overdueBefore;
                var mine = c.Store.Reports.Where(rep => rep.Status == Store.NewStatus && IsMine(rep)).OrderByDescending(rep => rep.IncidentDate).ToList();
                return new
                {
                    NewRecords = Rows(c, mine.Where(rep => rep.SiteId != null && !IsOverdue(rep))),
                    OverdueRecords = Rows(c, mine.Where(rep => rep.SiteId != null && IsOverdue(rep))),
                    UnassignedRecords = Rows(c, mine.Where(rep => rep.SiteId == null))
                };
            });

            // incidentId: the report's Id.
            r.Map("POST", "IncidentReportGet", Caller.User, c =>
            {
                int id = c.Int("incidentId").Value;
                var report = c.Store.Reports.FirstOrDefault(rep => rep.Id == id) ?? throw new ApiError(404, $"There is no incident report {id}.");
                return c.Data.Report(report);
            });
        }

        static List<object> Rows(Call c, IEnumerable<StoredReport> reports) => reports.Select(rep => c.Data.Report(rep)).ToList();

        /// <summary>site when the city belongs to it, else null.</summary>
        static int? CitySite(Call c, int? cityId, int site) =>
            BackendData.Find(c.Data.CityCountries, cityId, BackendData.DefaultLocale)?.SiteIds.Contains((short)site) == true ? site : null;

        /// <summary>
        /// A UserReportedIncident body as a report. Ids must be in data.json, except the pickers' placeholders (0, and
        /// site 1 = "don't know"), which mean not given. It needs a description, an incident type, and a site or a city.
        /// </summary>
        internal static StoredReport Read(Call c, byte reportType)
        {
            var sent = c.Json() as JObject ?? throw new ApiError(400, "An incident report object is required.");
            int? Ref<T>(string field, List<T> table, int lastPlaceholder) where T : Entry
            {
                int id = sent.SelectToken(field + ".Id")?.Value<int?>() ?? 0;
                if (id <= lastPlaceholder)
                    return null;
                return BackendData.Find(table, id, BackendData.DefaultLocale) != null ? id : throw new ApiError(400, $"Unknown {field} {id}.");
            }

            var report = new StoredReport
            {
                ReportType = reportType,
                ReporterUserId = c.User?.Id,
                ReporterName = sent.Value<string>("ReporterName"),
                ReporterEmail = sent.Value<string>("ReporterEmail"),
                ReporterPhone = sent.Value<string>("ReporterPhone"),
                IncidentTypeIds = (sent["IncidentTypes"] as JArray ?? new JArray()).Select(t => t.Value<int>("Id")).Distinct().ToList(),
                SiteId = Ref("Site", c.Data.Sites, 1),
                CityId = Ref("City", c.Data.CityCountries, 0),
                DepartmentId = Ref("Department", c.Data.Departments, 0),
                DepartmentOther = sent.Value<string>("DepartmentOther"),
                Workcell = sent.Value<string>("Workcell"),
                LocationId = Ref("Location", c.Data.Locations, 0),
                LocationDetails = sent.Value<string>("LocationDetails"),
                Description = sent.Value<string>("Description"),
                Witnesses = sent.Value<string>("Witnesses"),
                Attachments = (sent["Attachments"] as JArray ?? new JArray()).Select(a => (string)a).Where(a => !string.IsNullOrEmpty(a)).ToList()
            };
            string date = sent.Value<string>("IncidentDate") ?? throw new ApiError(400, "IncidentDate is required.");
            report.IncidentDate = DateTimeOffset.Parse(date, CultureInfo.InvariantCulture).DateTime;
            // The anonymous form sends minus the minutes east of UTC; an employee's offset is the one ClientTimeZonePost stored.
            report.UtcOffsetMinutes = c.User == null ? -sent.Value<int?>("TimeZoneOffset") : c.Store.ClientOffset(c.User.Id);
            if (c.User != null)
            {
                report.ReporterName ??= c.User.FullName;
                report.ReporterEmail ??= c.User.EmailAddress;
                report.ReporterPhone ??= c.User.WorkPhoneNumber;
            }

            if (report.IncidentTypeIds.Count == 0)
                throw new ApiError(400, "A report needs at least one incident type.");
            foreach (int id in report.IncidentTypeIds.Where(id => BackendData.Find(c.Data.IncidentTypes, id, BackendData.DefaultLocale) == null))
                throw new ApiError(400, $"Unknown incident type {id}.");
            if (string.IsNullOrWhiteSpace(report.Description))
                throw new ApiError(400, "A report needs a description.");
            if (report.SiteId == null && report.CityId == null)
                throw new ApiError(400, "A report needs a site or, when the site is not known, a city.");
            return report;
        }
    }
}
