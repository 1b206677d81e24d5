using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Closes the generic base page over IncidentPreviewViewModel for the page built in code.
    /// </summary>
    public class IncidentPreviewPageBase : BaseContentPage<IncidentPreviewViewModel> { }
}
