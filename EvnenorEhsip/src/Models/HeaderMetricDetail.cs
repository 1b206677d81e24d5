/*
 * Header metrics for one fiscal year, along with that year's prefix string.
 */
using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    public class HeaderMetricDetail
    {
        public int? FiscalYear { get; set; }
        public string FiscalYearPrefixId { get; set; }
        public List<HeaderMetric> HeaderMetrics { get; set; }
    }
}
