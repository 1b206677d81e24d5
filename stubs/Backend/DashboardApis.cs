// Stand-in for the server's executive dashboard APIs: widget configuration, header metrics and their per-division
// countdowns, and the maturity, complaint, incident and project figures per division, from data.json in the locale
// asked for.

using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public static class DashboardApis
    {
        public static void Map(Routes r)
        {
            // widgetLevel: which dashboard (4 = executive); answers the widgets configured for it.
            r.Map("POST", "WidgetConfigurationGet", Caller.User, c =>
            {
                int level = c.Int("widgetLevel").Value;
                var site = BackendData.Find(c.Data.Sites, c.User.DefaultSiteId, c.Locale);
                return new
                {
                    Site = c.Data.Site(site, c.Locale),
                    Division = c.Data.Division(site?.DivisionId, c.Locale),
                    Details = BackendData.ForLocale(c.Data.Widgets, c.Locale, w => (w.Level, w.Widget)).Where(w => w.Level == level)
                        .Select(w => new { w.Level, w.LevelName, w.Widget, w.Name, w.IsSelected }).ToList()
                };
            });

            // Latest fiscal year first; each metric carries its fiscal year.
            r.Map("POST", "HeaderMetricDetailListGet", Caller.User, c =>
            {
                return BackendData.ForLocale(c.Data.HeaderMetrics, c.Locale, h => h.FiscalYear).OrderByDescending(h => h.FiscalYear)
                    .Select(h => new
                    {
                        h.FiscalYear, h.FiscalYearPrefixId,
                        HeaderMetrics = h.HeaderMetrics.Select(m => With(m, "FiscalYear", h.FiscalYear)).ToList()
                    }).ToList();
            });

            // itemId: a header metric's Id; fiscalYear; either may be "" (no filter).
            r.Map("POST", "HeaderCountDownGet", Caller.User, c =>
            {
                int? item = c.Int("itemId", false), year = c.Int("fiscalYear", false);
                return c.Data.HeaderCountDowns.Where(d => (item == null || d.Id == item) && (year == null || d.FiscalYear == year))
                    .Select(d => new { d.Id, d.FiscalYear, d.Value, Division = c.Data.Division(d.DivisionId, c.Locale) }).ToList();
            });

            r.Map("POST", "MaturityDivisionListGet", Caller.User, c => PerDivision(c, c.Data.MaturityMetrics, (m, division, color) =>
                new { Division = division, m.LevelMetrics, m.ScoreMetrics, DivisionColorCode = color }));
            r.Map("POST", "ComplaintMetricDetailListGet", Caller.User, c => PerDivision(c, c.Data.ComplaintMetrics, (m, division, color) =>
                new { Division = division, ComplaintMetrics = m.Metrics, DivisionColorCode = color }));
            r.Map("POST", "IncidentMetricDetailListGet", Caller.User, c => PerDivision(c, c.Data.IncidentMetrics, (m, division, color) =>
                new { Division = division, IncidentMetrics = m.Metrics, DivisionColorCode = color }));

            // isCorporate: true = the corporate project figures, false or absent = the divisions' own.
            r.Map("POST", "ProjectMetricDetailListGet", Caller.User, c =>
            {
                bool corporate = c.Bool("isCorporate") ?? false;
                return PerDivision(c, c.Data.ProjectMetrics.Where(p => p.IsCorporate == corporate), (m, division, color) => new
                {
                    Division = division, DivisionColorCode = color,
                    ProjectMetrics = m.ProjectMetrics.Select(p => With(p, "Division", JToken.FromObject(division))).ToList()
                });
            });
        }

        static List<object> PerDivision(Call c, IEnumerable<DivisionMetricsEntry> rows, System.Func<DivisionMetricsEntry, object, string, object> shape)
        {
            return BackendData.ForLocale(rows, c.Locale, m => m.DivisionId).OrderBy(m => m.DivisionId)
                .Select(m => shape(m, c.Data.Division(m.DivisionId, c.Locale),
                    BackendData.Find(c.Data.Divisions, m.DivisionId, c.Locale)?.ColorCode)).ToList();
        }

        static JObject With(JObject item, string name, JToken value)
        {
            var copy = (JObject)item.DeepClone();
            copy[name] = value;
            return copy;
        }
    }
}
