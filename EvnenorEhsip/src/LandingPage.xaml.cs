/*
 * Code-behind for an executive-level dashboard page. The constructor sets up item templates,
 * picker handlers, header tap gestures and grid columns. OnLoaded awaits the view model's data and
 * then selects the first division in both pickers, so their handlers can request division metrics.
 * Tapping a header label builds a popup info view inside mainLayout and fades it in; the popup's
 * callback fades it out and removes it. The project tabs switch the corporate flag, refresh the
 * project data and fetch the metric again.
 */
using System;
using System.Collections.Generic;
using Evnenor.Ehsip.Controls;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Tools;
using Evnenor.MobileCore;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class LandingPage : LandingPageBase
    {
        /// <summary>
        /// The single popup currently on the page, or null when none is shown;
        /// ConstructPopUpInfoView replaces it and HeaderInfoCallback clears it.
        /// </summary>
        private DashboardHeaderInfoView _headerInfoView = null;

        public LandingPage()
        {
            this.InitializeComponent();

            Title = StringResources.LP_Executive_Level;

            // Item templates built in code.
            headerGrid.ItemTemplate = CreateHeaderMetricsTemplate();
            BindableLayout.SetItemTemplate(complaintList, CreateComplaintTemplate());
            // Unlike the other two lists, incidentList gets a DataTemplate whose factory method
            // CreateDivisionItemView builds one view per item.
            BindableLayout.SetItemTemplate(incidentList, new DataTemplate(CreateDivisionItemView));

            // Assign binding events.
            aimDivisionList.SelectedIndexChanged += AimDivisionPicker_SelectedIndexChanged;
            projectDivisionList.SelectedIndexChanged += ProjectDivisionPicker_SelectedIndexChanged;

            // Append header click events.
            headerCol1Lbl.AssignTapGesture(Header_Col1_Clicked);
            headerCol2Lbl.AssignTapGesture(Header_Col2_Clicked);
            headerCol3Lbl.AssignTapGesture(Header_Col3_Clicked);

            // Define header column view size.
            for (int i = 0; i < this.headerGrid.MaxColumns; i++)
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition());
        }

        protected override async void OnLoaded()
        {
            base.OnLoaded();
            // Data is awaited first so the pickers have items; changing SelectedIndex to 0
            // afterwards raises SelectedIndexChanged and runs the metric lookups.
            await this.ViewModel.LoadData();
            aimDivisionList.SelectedIndex = 0;
            projectDivisionList.SelectedIndex = 0;
        }

        private void AimDivisionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The division name comes from the view model's AimSelectedDivision, not from the
            // sender picker.
            ViewModel.GetAimMetric(ViewModel.AimSelectedDivision.Name);
        }

        private void ProjectDivisionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            ViewModel.GetProjectDivisionMetric(ViewModel.ProjectSelectedDivision.Name);
        }

        #region Header Info Click Events

        private async void Header_Col1_Clicked(object sender, EventArgs e)
        {
            // Each column handler reads the metric at its own index from the first header record
            // (column 1 uses HeaderMetrics[0], column 3 uses HeaderMetrics[2]), so that record
            // needs three metrics before any header is tapped.
            ConstructPopUpInfoView(ViewModel.HeaderRecords[0].HeaderMetrics[0].Name,
                ViewModel.HeaderRecords[0].HeaderMetrics[0].Description);

            // The popup is created at opacity 0 and fades to 1 over 250 ms.
            await _headerInfoView.FadeTo(1, 250, null);
        }

        private async void Header_Col2_Clicked(object sender, EventArgs e)
        {
            ConstructPopUpInfoView(ViewModel.HeaderRecords[0].HeaderMetrics[1].Name,
                ViewModel.HeaderRecords[0].HeaderMetrics[1].Description);

            await _headerInfoView.FadeTo(1, 250, null);
        }

        private async void Header_Col3_Clicked(object sender, EventArgs e)
        {
            ConstructPopUpInfoView(ViewModel.HeaderRecords[0].HeaderMetrics[2].Name,
                ViewModel.HeaderRecords[0].HeaderMetrics[2].Description);

            await _headerInfoView.FadeTo(1, 250, null);
        }

        public void ConstructPopUpInfoView(string title, string content)
        {
            // Any earlier popup is removed first, so mainLayout holds at most one.
            if (_headerInfoView != null)
            {
                mainLayout.Children.Remove(_headerInfoView);
                _headerInfoView = null;
            }

            _headerInfoView = new DashboardHeaderInfoView(title, content, HeaderInfoCallback)
            {
                Opacity = 0
            };

            // The popup sits 20 units in and 70 down, is 40 narrower than the parent and 60% of
            // its height; a 400x800 parent gives a 360x480 popup.
            mainLayout.Children.Add(_headerInfoView,
                Constraint.RelativeToParent((parent) => { return (parent.X + 20); }),
                Constraint.RelativeToParent((parent) => { return (parent.Y + 70); }),
                Constraint.RelativeToParent((parent) => { return (parent.Width - 40); }),
                Constraint.RelativeToParent((parent) => { return (parent.Height * 0.6); }));

            _headerInfoView.ForceLayout();
        }

        public async void HeaderInfoCallback(bool result)
        {
            // The fade runs before removal so it stays visible; the result argument is not used.
            await _headerInfoView.FadeTo(0, 250, null);
            mainLayout.Children.Remove(_headerInfoView);
            _headerInfoView = null;
        }
        #endregion

        public async void OnTapGestureRecognizerTapped (object sender, EventArgs e)
        {
            // The tap parameter is cast with as, so a parameter that is not a HeaderMetric reaches
            // the countdown page as null.
            HeaderMetric headerMetric =  ((TappedEventArgs)e).Parameter as HeaderMetric; 
            await this.PushModalAsync(new LandingHeaderCountDownPage(headerMetric), true, true);
        }

        private async void allProjectTab_Tapped(object sender, EventArgs e)
        {
            // The flag is set before the refresh, and the metric is then fetched again for the
            // currently selected division.
            ViewModel.ProjectIsCorporate = false;
            await ViewModel.RefreshProjectData();
            ViewModel.GetProjectDivisionMetric(ViewModel.ProjectSelectedDivision.Name);
        }

        private async void corporateProjectTab_Tapped(object sender, EventArgs e)
        {
            ViewModel.ProjectIsCorporate = true;
            await ViewModel.RefreshProjectData();
            ViewModel.GetProjectDivisionMetric(ViewModel.ProjectSelectedDivision.Name);
        }
    }
}
