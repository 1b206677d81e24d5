/*
 * Closes the generic base content page over the landing header countdown view model and adds no
 * behavior.
 */
using Evnenor.Ehsip.ViewModels;

using Xamarin.Forms;

using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class LandingHeaderCountDownPageBase : BaseContentPage<LandingHeaderCountDownViewModel>
    {
        public LandingHeaderCountDownPageBase()
        {
        }
    }
}
