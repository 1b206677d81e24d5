/*
 * Ties the XAML-compiled preview page to CommunicationPreviewViewModel through an empty
 * intermediate class that closes BaseContentPage's generic type.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationPreviewPage : CommunicationPreviewPageBase
    {
    }

    public class CommunicationPreviewPageBase : BaseContentPage<CommunicationPreviewViewModel>
    {
    }
}
