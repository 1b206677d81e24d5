/*
 * Fixes the generic base page to one view model type and adds no behavior of its own.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class CommunicationAssignLeaderPageBase : BaseContentPage<CommunicationAssignLeaderViewModel>
    {
        public CommunicationAssignLeaderPageBase()
        {
        }
    }
}
