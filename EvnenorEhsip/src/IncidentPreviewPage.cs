/*
 * Shows an incident report preview as a modal page; the ID constructor stores the report ID and
 * has the view model load it, while the close button pops the modal.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class IncidentPreviewPage : IncidentPreviewPageBase
    {
        /// <summary>
        /// Stays -1 when the parameterless constructor is used, which never calls LoadData.
        /// </summary>
        private int incidentReportId = -1;

        public IncidentPreviewPage()
        {
            InitializeComponent();

            this.Title = StringResources.Preview_Report;

            closePreviewButton.Clicked += ClosePreviewButton_Click;
        }

        public IncidentPreviewPage(int incidentReportID) : this()
        {
            this.incidentReportId = incidentReportID;

            LoadData();
        }

        private async void ClosePreviewButton_Click(object sender, System.EventArgs e)
        {
            // Disabling the button during the pop keeps repeated taps from starting a second
            // PopModalAsync.
            closePreviewButton.IsEnabled = false;

            await Navigation.PopModalAsync();

            closePreviewButton.IsEnabled = true;
        }

        private async void LoadData()
        {
            await ViewModel.LoadData(this.incidentReportId);
        }
    }
}
