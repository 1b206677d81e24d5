/*
 * Content page base typed to AuthenticationViewModel, adding nothing beyond its generic parent.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class EntryPageBase : BaseContentPage<AuthenticationViewModel>
    {
        public EntryPageBase()
        {
        }
    }
}
