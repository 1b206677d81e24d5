/*
 * Backs the executive landing dashboard. It fetches header, AIM maturity, complaint, incident and
 * project metrics for the current UI culture, decides from the widget configuration which widgets
 * to show, and exposes the results as bindable properties. LoadData does the full load, while
 * RefreshProjectData reloads only the project data for the current ProjectIsCorporate value.
 * GetAimMetric and GetProjectDivisionMetric narrow the loaded records to one division chosen by
 * name, so they need LoadData to have filled AimRecords and ProjectRecords first.
 */
using Evnenor.Ehsip.Models;
using Evnenor.MobileCore;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Evnenor.Ehsip.ViewModels
{
    public class LandingViewModel : BaseViewModel
    {
        #region Declarations

        List<HeaderMetricDetail> _header_records;
        /// <summary>
        /// Holds the full fetched AIM set; _aim_metric_list is the list bound for display, built
        /// from it either as a full copy or as one division's subset.
        /// </summary>
        List<MaturityDivisionMetric> _aim_records;
        List<MaturityDivisionMetric> _aim_metric_list;
        List<ComplaintMetricDetail> _complaint_records;
        List<IncidentMetricDetail> _incident_records;
        List<ProjectMetricDetail> _project_records;
        List<ProjectMetricDetail> _project_metric_list;
        /// <summary>
        /// The single project record for the division chosen by name, or null when no record
        /// matches.
        /// </summary>
        ProjectMetricDetail _project_division_metric;
        WidgetConfiguration _widget_configuration;

        bool _display_aim;
        bool _display_complaints;
        bool _display_incidents;
        bool _display_project;

        List<Division> _aim_divisions;
        List<Division> _project_divisions;

        Division _aim_selected_division;
        Division _project_selected_division;

        string _latestFiscalYear;
        /// <summary>
        /// Backs ProjectIsCorporate, which both loaders pass to the project metric fetch.
        /// </summary>
        bool _project_selected_is_corporate;
        #endregion

        #region Methods

        /// <summary>
        /// Replaces only ProjectRecords and ProjectMetricList. ProjectDivisions and
        /// ProjectDivisionMetric keep whatever the earlier load or selection left in them.
        /// </summary>
        public async Task RefreshProjectData()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    short localeId = (short)CultureKind.en_US;

                    string Culture = CultureInfo.CurrentUICulture.Name;

                    // Same culture-to-locale mapping as in LoadData: "en-US" is tried as the
                    // CultureKind name "en_US", and otherwise en_US is kept.
                    if (Enum.IsDefined(typeof(CultureKind), Culture.Replace("-", "_")))
                    {
                        localeId = (short)(CultureKind)Enum.Parse(typeof(CultureKind), Culture.Replace("-", "_"));
                    }

                    Status = StringResources.Loading;
                    ProjectRecords = MobileApiContext.Dashboard.GetProjectMetricDetailsAsync(localeId, ProjectIsCorporate).Result;
                    // ToList makes a separate list, so replacing or altering ProjectMetricList
                    // leaves ProjectRecords exactly as fetched.
                    ProjectMetricList = ProjectRecords.ToList<ProjectMetricDetail>();
                }));
            }
        }


        /// <summary>
        /// The fetches run one after another, each blocking on Result, in the order written. An
        /// exception from any of them ends the rest of this body, and later properties keep their
        /// earlier values.
        /// </summary>
        public async Task LoadData()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    short localeId = (short)CultureKind.en_US;

                    string Culture = CultureInfo.CurrentUICulture.Name;

                    if (Enum.IsDefined(typeof(CultureKind), Culture.Replace("-", "_")))
                    {
                        localeId = (short)(CultureKind)Enum.Parse(typeof(CultureKind), Culture.Replace("-", "_"));
                    }

                    Status = StringResources.Loading;

                    // Runs before the fetches so the display flags are set by the time the records
                    // arrive; the widget level passed here is always Executive.
                    DisplayConfiguration(localeId, (byte)WidgetConfiguration.WidgetLevelKind.Executive);
                    HeaderRecords = MobileApiContext.Dashboard.GetHeaderMetricDetailsAsync(localeId).Result;
                    AimRecords = MobileApiContext.Dashboard.GetAIMDivisionMetricsAsync(localeId).Result;
                    ComplaintRecords = MobileApiContext.Dashboard.GetComplaintMetricDetailsAsync(localeId).Result;
                    IncidentRecords = MobileApiContext.Dashboard.GetIncidentMetricDetailsAsync(localeId).Result;
                    ProjectRecords = MobileApiContext.Dashboard.GetProjectMetricDetailsAsync(localeId, ProjectIsCorporate).Result;

                    // The lists are filled before they are handed to the pickers, which take
                    // their items when the property changes.
                    var aimDivisions = new List<Division>();

                    // Adds one Division per record, named after that record's division, in record
                    // order. Records that share a division name produce repeated entries.
                    foreach (MaturityDivisionMetric aimData in AimRecords)
                    {
                        aimDivisions.Add(new Division { Name = aimData.Division.Name });
                    }
                    AimDivisions = aimDivisions;

                    var projectDivisions = new List<Division>();

                    foreach (ProjectMetricDetail projectData in ProjectRecords)
                    {
                        projectDivisions.Add(new Division { Name = projectData.Division.Name });
                    }
                    ProjectDivisions = projectDivisions;

                    AimMetricList = new List<MaturityDivisionMetric>();
                    // Copying lets GetAimMetric later replace AimMetricList with a subset while
                    // AimRecords keeps every division for the next selection.
                    AimMetricList = AimRecords.ToList<MaturityDivisionMetric>();

                    ProjectMetricList = ProjectRecords.ToList<ProjectMetricDetail>();
                        
                    // The fiscal year is taken from the first header record only. An empty header
                    // list makes the indexer throw, and LatestFiscalYear stays unchanged.
                    LatestFiscalYear = HeaderRecords[0].FiscalYearPrefixId;
                    
                }));
            }
        }

        /// <summary>
        /// Blocks on the configuration fetch, then sets each Display flag to true only when some
        /// detail row has the given level, that widget kind and IsSelected true. For example, a row
        /// with the Executive level and the Project widget but IsSelected false leaves
        /// DisplayProject false, and rows for other levels are ignored.
        /// </summary>
        public void DisplayConfiguration(short localeId, byte widgetLevel)
        {
            
            WidgetConfiguration = MobileApiContext.Dashboard.GetWidgetConfigurationAsync(localeId, widgetLevel).Result;

            DisplayProject = WidgetConfiguration.Details.Any(x => x.Level == widgetLevel && x.Widget == (byte)WidgetConfiguration.WidgetKind.Project && x.IsSelected == true);
            DisplayIncidents = WidgetConfiguration.Details.Any(x => x.Level == widgetLevel && x.Widget == (byte)WidgetConfiguration.WidgetKind.Incident && x.IsSelected == true);
            DisplayComplaints = WidgetConfiguration.Details.Any(x => x.Level == widgetLevel && x.Widget == (byte)WidgetConfiguration.WidgetKind.Complaints && x.IsSelected == true);
            DisplayAIM = WidgetConfiguration.Details.Any(x => x.Level == widgetLevel && x.Widget == (byte)WidgetConfiguration.WidgetKind.AIM && x.IsSelected == true);
        }

        /// <summary>
        /// Filters the full AimRecords rather than the current AimMetricList, so picking one
        /// division after another still works. Names compare by exact, case-sensitive equality, and
        /// a name with no match yields an empty list.
        /// </summary>
        public void GetAimMetric(string divisionName)
        {
            AimMetricList = AimRecords.Where(item => item.Division.Name == divisionName).ToList();

        }

        /// <summary>
        /// Takes the first record whose division name matches exactly; with no match,
        /// ProjectDivisionMetric becomes null.
        /// </summary>
        public void GetProjectDivisionMetric(string divisionName)
        {
            ProjectDivisionMetric = ProjectRecords.FirstOrDefault(item => item.Division.Name == divisionName);
        }

        #endregion

        #region Properties

        public List<HeaderMetricDetail> HeaderRecords
        {
            get { return _header_records; }
            set { SetPropertyChanged(ref _header_records, value); }
        }

        public List<MaturityDivisionMetric> AimRecords
        {
            get { return _aim_records; }
            set { SetPropertyChanged(ref _aim_records, value); }
        }

        /// <summary>
        /// Holds either the full copy of AimRecords made by LoadData or the one-division subset
        /// made by GetAimMetric.
        /// </summary>
        public List<MaturityDivisionMetric> AimMetricList
        {
            get { return _aim_metric_list; }
            set { SetPropertyChanged(ref _aim_metric_list, value); }
        }

        public List<ComplaintMetricDetail> ComplaintRecords
        {
            get { return _complaint_records; }
            set { SetPropertyChanged(ref _complaint_records, value); }
        }

        public List<IncidentMetricDetail> IncidentRecords
        {
            get { return _incident_records; }
            set { SetPropertyChanged(ref _incident_records, value); }
        }

        public WidgetConfiguration WidgetConfiguration
        {
            get { return _widget_configuration; }
            set { SetPropertyChanged(ref _widget_configuration, value); }
        }

        public List<ProjectMetricDetail> ProjectRecords
        {
            get { return _project_records; }
            set { SetPropertyChanged(ref _project_records, value); }
        }

        public bool DisplayAIM
        {
            get { return _display_aim; }
            set { SetPropertyChanged(ref _display_aim, value); }
        }

        public bool DisplayComplaints
        {
            get { return _display_complaints; }
            set { SetPropertyChanged(ref _display_complaints, value); }
        }

        public bool DisplayIncidents
        {
            get { return _display_incidents; }
            set { SetPropertyChanged(ref _display_incidents, value); }
        }

        public bool DisplayProject
        {
            get { return _display_project; }
            set { SetPropertyChanged(ref _display_project, value); }
        }

        public List<Division> AimDivisions
        {
            get { return _aim_divisions; }
            set { SetPropertyChanged(ref _aim_divisions, value); }
        }

        public List<Division> ProjectDivisions
        {
            get { return _project_divisions; }
            set { SetPropertyChanged(ref _project_divisions, value); }
        }

        public Division AimSelectedDivision
        {
            get { return _aim_selected_division; }
            set { SetPropertyChanged(ref _aim_selected_division, value); }
        }

        public Division ProjectSelectedDivision
        {
            get { return _project_selected_division; }
            set { SetPropertyChanged(ref _project_selected_division, value); }
        }

        public List<ProjectMetricDetail> ProjectMetricList
        {
            get { return _project_metric_list; }
            set { SetPropertyChanged(ref _project_metric_list, value); }
        }

        public string LatestFiscalYear
        {
            get { return _latestFiscalYear; }
            set { SetPropertyChanged(ref _latestFiscalYear, value); }
        }

        /// <summary>
        /// Read only when project metrics are fetched, so a new value takes effect on the next
        /// LoadData or RefreshProjectData.
        /// </summary>
        public bool ProjectIsCorporate
        {
            get { return _project_selected_is_corporate; }
            set { SetPropertyChanged(ref _project_selected_is_corporate, value); }
        }

        public ProjectMetricDetail ProjectDivisionMetric
        {
            get { return _project_division_metric; }
            set { SetPropertyChanged(ref _project_division_metric, value); }
        }

        #endregion

        #region Constructors

        #endregion
    }
}
