/*
 * Named lookup used for a communication's Groups list, adding no members.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationGroup : NamedEntity
    {
    }
}
