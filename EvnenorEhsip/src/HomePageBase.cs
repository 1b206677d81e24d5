using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Fixes BaseContentPage's type argument to HomeViewModel and adds no behaviour of its own.
    /// </summary>
    public class HomePageBase : BaseContentPage<HomeViewModel>
    {
        public HomePageBase()
        {
        }
    }
}
