/*
 * Typed content page base for TourViewModel, with an empty constructor and no behavior of its own.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    public class TourPageBase : BaseContentPage<TourViewModel>
    {
        public TourPageBase()
        {
        }
    }
}
