using System.Collections.Generic;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Maturity level and score metrics for one Division, together with a colour code for it.
    /// </summary>
    public class MaturityDivisionMetric
    {
        public Division Division { get; set; }
        public List<MaturityLevelMetric> LevelMetrics { get; set; }
        public List<MaturityScoreMetric> ScoreMetrics { get; set; }
        public string DivisionColorCode { get; set; }
    }
}
