using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Groups the incident metrics of one Division together with a colour code string for it.
    /// </summary>
    public class IncidentMetricDetail
    {
        public Division Division { get; set; }
        public List<IncidentMetric> IncidentMetrics { get; set; }
        public string DivisionColorCode { get; set; }
    }
}
