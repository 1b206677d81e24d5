/*
 * Named lookup used as a communication's Category, adding no members of its own.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationCategory : NamedEntity
    {
    }
}
