/*
 * Pairs a page type with CommunicationWhereViewModel through BaseContentPage and adds no behavior
 * of its own.
 */
using Evnenor.MobileCore;
using Evnenor.Ehsip.ViewModels;

namespace Evnenor.Ehsip
{
    public class CommunicationWherePageBase : BaseContentPage<CommunicationWhereViewModel>
    {
        public CommunicationWherePageBase()
        {

        }
    }
}
