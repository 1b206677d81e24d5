/*
 * Named lookup used as a communication's Type, adding no members of its own.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationType : NamedEntity
    {
    }
}
