using Evnenor.MobileCore;
using Evnenor.Ehsip.ViewModels;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// A non-generic base lets the XAML root name a single type in place of the generic page.
    /// </summary>
    public class CommunicationWhoPageBase : BaseContentPage<CommunicationWhoViewModel>
    {
    }
}
