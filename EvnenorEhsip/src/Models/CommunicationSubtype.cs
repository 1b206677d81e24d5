/*
 * Named lookup used as a communication's Subtype, adding no members of its own.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationSubtype : NamedEntity
    {
    }
}
