/*
 * Named division lookup that adds no members to NamedEntity.
 */
namespace Evnenor.Ehsip.Models
{
    public class Division : NamedEntity { }
}
