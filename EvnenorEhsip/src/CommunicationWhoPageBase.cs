using Evnenor.MobileCore;
using Evnenor.Ehsip.ViewModels;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Closes the generic base page over CommunicationWhoViewModel for the page built in code.
    /// </summary>
    public class CommunicationWhoPageBase : BaseContentPage<CommunicationWhoViewModel>
    {
    }
}
