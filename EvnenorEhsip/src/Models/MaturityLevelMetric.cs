namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// One named maturity level, with a nullable count and a percentage string.
    /// </summary>
    public class MaturityLevelMetric
    {
        public string Name { get; set; }
        public int? Value { get; set; }
        public string PercentageValue { get; set; }
    }
}
