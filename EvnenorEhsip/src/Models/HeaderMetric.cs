namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Header metric holding a name, a string value, a description and a nullable fiscal year.
    /// </summary>
    public class HeaderMetric
    {
        public short? Id { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public string Description { get; set; }
        public int? FiscalYear { get; set; }
    }
}
