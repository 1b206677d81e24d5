using Evnenor.MobileCore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;
using Evnenor.Ehsip.Framework;
using Evnenor.Ehsip.ViewModels;
using CommonServiceLocator;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationWhoPage : CommunicationWhoPageBase
    {
        public CommunicationWhoPage()
        {
            InitializeComponent();

            this.Shell().OverrideBackButton(OverridableBackButtonBehavior.PopAsync, this.backButton);

            this.Shell().OverrideBackButton(OverridableBackButtonBehavior.PopAsync, this.previewButton);

            // The free-text box follows the picker only when the picker loses focus, so the box is
            // never shown or hidden while a choice is still being made.
            category.Unfocused += (object sender, FocusEventArgs e) =>
            {
                // Matches the item text exactly, so only the item "Other" reveals the box.
                switch (category.Items[category.SelectedIndex])
                {
                    case "Other":
                        categoryother.IsVisible = true;
                        break;
                    default:
                        categoryother.IsVisible = false;
                        break;
                }
            };

            this.Shell().OverrideBackButton(OverridableBackButtonBehavior.PopAsync, saveDraftButton);
        }
    }
    /// <summary>
    /// A non-generic base lets the XAML root name a single type in place of the generic page.
    /// </summary>
    public class CommunicationWhoPageBase : BaseContentPage<CommunicationWhoViewModel>
    {
    }
}
