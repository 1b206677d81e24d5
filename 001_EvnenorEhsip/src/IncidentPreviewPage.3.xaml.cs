using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlFilePath("Pages/IncidentPreviewPage.xaml")]
    public partial class IncidentPreviewPage : IncidentPreviewPageBase { }

    /// <summary>
    /// Non-generic base lets the XAML root element declare this page without type arguments.
    /// </summary>
    public class IncidentPreviewPageBase : BaseContentPage<IncidentPreviewViewModel> { }
}
