/*
 * Ties a page type to CommunicationClosedViewModel via BaseContentPage; its constructor adds
 * nothing.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class CommunicationClosedPageBase : BaseContentPage<CommunicationClosedViewModel>
    {
        public CommunicationClosedPageBase()
        {

        }
    }
}
