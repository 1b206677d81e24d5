/*
 * Named grouping for EhsStandard entries, adding no members of its own.
 */
namespace Evnenor.Ehsip.Models
{
    public class EhsStandardGroup : NamedEntity
    {
    }
}
