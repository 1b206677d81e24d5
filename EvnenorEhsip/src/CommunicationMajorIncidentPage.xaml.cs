/*
 * Shows a page listing the contact personnel for a major incident. The parameterized constructor
 * first runs the parameterless one, which builds the XAML controls and sets the title. It then
 * copies its arguments into the view model and fills two labels with comma-separated full names.
 */
using Evnenor.Ehsip.Models;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationMajorIncidentPage : CommunicationMajorIncidentPageBase
    {
        public CommunicationMajorIncidentPage() : base()
        {
            this.InitializeComponent();

            Title = StringResources.CC_Contact_Personnel;
        }

        /// <summary>
        /// Chaining to this() matters because InitializeComponent creates the labels that the two
        /// Set calls write to.
        /// </summary>
        public CommunicationMajorIncidentPage(string reasonPhrase, List<User> regionalManagers, List<User> divisionalLeads, bool displayTitle) : this()
        {
            ViewModel.ReasonPhrase = reasonPhrase;
            ViewModel.RegionalManagers = regionalManagers;
            ViewModel.DivisionalLeads = divisionalLeads;
            ViewModel.DisplayTitle = displayTitle;

            SetDivisionalLeadList();
            SetRegionalManagerList();
        }

        private void SetDivisionalLeadList()
        {
            if (ViewModel.DivisionalLeads != null)
            {
                // Two users named "A B" and "C D" give "A B, C D". An empty list gives empty text,
                // not "N/A", because only null is checked.
                var names = ViewModel.DivisionalLeads.Select(x => x.FullName);
                this.divisionalLeads.Text = string.Join(", ", names);
            }
            else
            {
                this.divisionalLeads.Text = "N/A";
            }
        }

        /// <summary>
        /// Follows the same rules as the divisional lead list, with null showing "N/A".
        /// </summary>
        private void SetRegionalManagerList()
        {
            if (ViewModel.RegionalManagers != null)
            {
                var names = ViewModel.RegionalManagers.Select(x => x.FullName);
                this.regionalManagers.Text = string.Join(", ", names);
            }
            else
            {
                this.regionalManagers.Text = "N/A";
            }
        }
    }
}
