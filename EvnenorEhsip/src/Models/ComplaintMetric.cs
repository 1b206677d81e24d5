/*
 * One named complaint metric: a value and an enterprise count, both nullable.
 */
namespace Evnenor.Ehsip.Models
{
    public class ComplaintMetric
    {
        public short? Id { get; set; }
        public string Name { get; set; }
        public int? Value { get; set; }
        public int? EnterpriseCount { get; set; }
    }
}
