/*
 * A page base that creates a CommunicationViewModel and makes it the page's binding context.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class CommunicationMenuPageBase : BaseContentPage<CommunicationViewModel>
    {
    }
}
