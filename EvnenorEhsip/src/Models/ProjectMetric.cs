namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// One named project metric for a Division. Values, percentages and the enterprise count are
    /// strings, while Count is a nullable int.
    /// </summary>
    public class ProjectMetric
    {
        public short? Id { get; set; }
        public Division Division { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Percentage { get; set; }
        public string EnterpriseCount { get; set; }
        public string EnterprisePercentage { get; set; }
        public int? Count { get; set; }
    }
}
