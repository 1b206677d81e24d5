// Stand-in for the server's database: the reference data (sites, people, lookups, dashboard figures) read once from
// data.json. Texts are per locale: every localised entry carries its LocaleId, and a lookup answers the entries of the
// locale asked for, falling back entry by entry to English (1033), the app's own default.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public interface ILocalised
    {
        short LocaleId { get; }
    }

    /// <summary>A lookup row: the app's NamedEntity plus the server's locale and active flag.</summary>
    public class Entry : ILocalised
    {
        public int Id { get; set; }
        public short LocaleId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; } = true;
    }

    public class SiteEntry : Entry { public int DivisionId { get; set; } }
    public class DivisionEntry : Entry { public string ColorCode { get; set; } }
    public class CityEntry : Entry { public List<short?> SiteIds { get; set; } = new List<short?>(); }
    public class DepartmentEntry : Entry { public bool IsOther { get; set; } }
    public class IncidentTypeEntry : Entry { public bool IsGoodCatch { get; set; } }
    public class StandardEntry : Entry { public int GroupId { get; set; } }
    /// <summary>A communication group and the EHS standard groups it is mapped to.</summary>
    public class CommunicationGroupEntry : Entry { public List<int> StandardGroupIds { get; set; } = new List<int>(); }

    public class UserEntry
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string EmployeeNumber { get; set; }
        public string EmailAddress { get; set; }
        public string WorkPhoneNumber { get; set; }
        public int? DefaultSiteId { get; set; }
        public bool IsExecutiveAdmin { get; set; }
        public bool IsExecutiveViewAuthorized { get; set; }
        public bool IsIncidentSummaryViewAuthorized { get; set; }
        public bool IsSystemAdmin { get; set; }
        public bool IsDivisionalAdmin { get; set; }
        public bool IsCorporateAdmin { get; set; }
        // The sites where the user is a subject-matter expert, may own communications, is regional manager, is divisional lead.
        public List<int> SmeSiteIds { get; set; } = new List<int>();
        public List<int> OwnerSiteIds { get; set; } = new List<int>();
        public List<int> RegionalManagerSiteIds { get; set; } = new List<int>();
        public List<int> DivisionalLeadSiteIds { get; set; } = new List<int>();

        public string FullName => (FirstName + " " + LastName).Trim();
    }

    public class WidgetEntry : ILocalised
    {
        public short LocaleId { get; set; }
        public byte Level { get; set; }
        public string LevelName { get; set; }
        public byte Widget { get; set; }
        public string Name { get; set; }
        public bool IsSelected { get; set; }
    }

    /// <summary>One fiscal year's header figures; HeaderMetrics are in the app's HeaderMetric shape.</summary>
    public class HeaderMetricsEntry : ILocalised
    {
        public short LocaleId { get; set; }
        public int FiscalYear { get; set; }
        public string FiscalYearPrefixId { get; set; }
        public List<JObject> HeaderMetrics { get; set; } = new List<JObject>();
    }

    /// <summary>One division's value of one header metric (Id = the metric's Id) in one fiscal year.</summary>
    public class CountDownEntry
    {
        public short Id { get; set; }
        public int FiscalYear { get; set; }
        public int DivisionId { get; set; }
        public string Value { get; set; }
    }

    /// <summary>
    /// A division's dashboard figures. Metrics holds the app's ComplaintMetric/IncidentMetric shape, LevelMetrics and
    /// ScoreMetrics the maturity shapes, ProjectMetrics the ProjectMetric shape; each kind uses the lists it needs.
    /// </summary>
    public class DivisionMetricsEntry : ILocalised
    {
        public short LocaleId { get; set; }
        public int DivisionId { get; set; }
        public bool IsCorporate { get; set; }
        public List<JObject> Metrics { get; set; } = new List<JObject>();
        public List<JObject> LevelMetrics { get; set; } = new List<JObject>();
        public List<JObject> ScoreMetrics { get; set; } = new List<JObject>();
        public List<JObject> ProjectMetrics { get; set; } = new List<JObject>();
    }

    public class AppVersionEntry
    {
        public string Platform { get; set; }
        public string Version { get; set; }
    }

    public class BackendData
    {
        public const short DefaultLocale = 1033;

        public List<DivisionEntry> Divisions { get; set; } = new List<DivisionEntry>();
        public List<SiteEntry> Sites { get; set; } = new List<SiteEntry>();
        public List<CityEntry> CityCountries { get; set; } = new List<CityEntry>();
        public List<Entry> Locations { get; set; } = new List<Entry>();
        public List<DepartmentEntry> Departments { get; set; } = new List<DepartmentEntry>();
        public List<IncidentTypeEntry> IncidentTypes { get; set; } = new List<IncidentTypeEntry>();
        public List<UserEntry> Users { get; set; } = new List<UserEntry>();
        public List<Entry> CommunicationTypes { get; set; } = new List<Entry>();
        public List<Entry> CommunicationSubtypes { get; set; } = new List<Entry>();
        public List<Entry> CommunicationConcerns { get; set; } = new List<Entry>();
        public List<Entry> CommunicationCategories { get; set; } = new List<Entry>();
        public List<Entry> CommunicationSeverities { get; set; } = new List<Entry>();
        public List<Entry> EhsStandardGroups { get; set; } = new List<Entry>();
        public List<StandardEntry> EhsStandards { get; set; } = new List<StandardEntry>();
        public List<CommunicationGroupEntry> CommunicationGroups { get; set; } = new List<CommunicationGroupEntry>();
        public List<WidgetEntry> Widgets { get; set; } = new List<WidgetEntry>();
        public List<HeaderMetricsEntry> HeaderMetrics { get; set; } = new List<HeaderMetricsEntry>();
        public List<CountDownEntry> HeaderCountDowns { get; set; } = new List<CountDownEntry>();
        public List<DivisionMetricsEntry> MaturityMetrics { get; set; } = new List<DivisionMetricsEntry>();
        public List<DivisionMetricsEntry> ComplaintMetrics { get; set; } = new List<DivisionMetricsEntry>();
        public List<DivisionMetricsEntry> IncidentMetrics { get; set; } = new List<DivisionMetricsEntry>();
        public List<DivisionMetricsEntry> ProjectMetrics { get; set; } = new List<DivisionMetricsEntry>();
        public List<AppVersionEntry> AppVersions { get; set; } = new List<AppVersionEntry>();

        public static BackendData Load(string path)
        {
            return JsonConvert.DeserializeObject<BackendData>(File.ReadAllText(path))
                ?? throw new InvalidDataException(path + " holds no data.");
        }

        /// <summary>
        /// One entry per key (an id, or a division, a fiscal year...): the one in the locale asked for, else the English one.
        /// </summary>
        public static IEnumerable<T> ForLocale<T, TKey>(IEnumerable<T> items, short localeId, Func<T, TKey> key) where T : ILocalised
        {
            return items.GroupBy(key)
                .Select(g => g.FirstOrDefault(e => e.LocaleId == localeId) ?? g.FirstOrDefault(e => e.LocaleId == DefaultLocale))
                .Where(e => e != null);
        }

        public static IEnumerable<T> ForLocale<T>(IEnumerable<T> items, short localeId) where T : Entry
            => ForLocale(items, localeId, e => e.Id);

        public static T Find<T>(IEnumerable<T> items, int? id, short localeId) where T : Entry
            => id == null ? null : ForLocale(items.Where(e => e.Id == id), localeId).FirstOrDefault();

        public UserEntry User(int id) => Users.FirstOrDefault(u => u.Id == id);
    }
}
