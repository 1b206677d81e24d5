/*
 * Named lookup used for a communication's Concerns list, adding no members.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationConcern : NamedEntity
    {
    }
}
