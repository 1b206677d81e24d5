/*
 * Count-down value string for one Division and fiscal year.
 */
namespace Evnenor.Ehsip.Models
{
    public class HeaderCountDown
    {
        public short? Id { get; set; }
        public int? FiscalYear { get; set; }
        public string Value { get; set; }
        public Division Division { get; set; }
    }

}
