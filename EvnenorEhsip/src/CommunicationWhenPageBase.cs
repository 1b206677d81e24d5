/*
 * Binds the generic base content page to CommunicationWhenViewModel, adding no members.
 */
using Evnenor.Ehsip.ViewModels;

using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public class CommunicationWhenPageBase : Evnenor.MobileCore.BaseContentPage<CommunicationWhenViewModel> { }
}
