/*
 * Named lookup used as a communication's Severity, adding no members of its own.
 */
namespace Evnenor.Ehsip.Models
{
    public class CommunicationSeverity : NamedEntity
    {
    }
}
