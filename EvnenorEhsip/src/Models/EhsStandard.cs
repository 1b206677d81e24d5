/*
 * Named EHS standard that points to the EhsStandardGroup it belongs to.
 */
namespace Evnenor.Ehsip.Models
{
    public class EhsStandard : NamedEntity
    {
        public EhsStandardGroup EhsStandardGroup { get; set; }
    }
}
