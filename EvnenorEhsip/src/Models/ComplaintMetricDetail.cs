using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Groups the complaint metrics of one Division together with a colour code string for it.
    /// </summary>
    public class ComplaintMetricDetail
    {
        public Division Division { get; set; }
        public List<ComplaintMetric> ComplaintMetrics { get; set; }
        public string DivisionColorCode { get; set; }
    }
}
