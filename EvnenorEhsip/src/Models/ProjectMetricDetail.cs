using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Groups the project metrics of one Division together with a colour code string for it.
    /// </summary>
    public class ProjectMetricDetail
    {
        public Division Division { get; set; }
        public List<ProjectMetric> ProjectMetrics { get; set; }
        public string DivisionColorCode { get; set; }
    }
}
