/*
 * Fixes CommunicationMajorIncidentViewModel as the generic BaseContentPage view model, adding no
 * behaviour of its own.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class CommunicationMajorIncidentPageBase : BaseContentPage<CommunicationMajorIncidentViewModel>
    {
        public CommunicationMajorIncidentPageBase()
        {
        }
    }
}
