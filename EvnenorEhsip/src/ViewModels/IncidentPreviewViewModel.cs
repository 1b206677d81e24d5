/*
 * Loads one incident report by id from the mobile API and exposes it through the bindable Incident
 * property. LoadData returns at once while the model is busy; otherwise it holds a ModelBusy scope
 * and hands RunSafe a task that sets a loading status and then stores the fetched report.
 */
using Evnenor.MobileCore;
using System;
using System.Threading.Tasks;

namespace Evnenor.Ehsip.ViewModels
{
    public class IncidentPreviewViewModel : BaseViewModel
    {

        #region Declarations

        Models.IncidentReport _incident;


        #endregion

        #region Methods

        public async Task LoadData(int incidentId)
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                   {
                       // An empty report goes in first, so bound views see a non-null Incident
                       // until the fetched one replaces it.
                       Incident = new Models.IncidentReport();

                       Status = StringResources.Loading;

                       // Reading Result blocks this task body until the API call finishes, so
                       // Incident is replaced only after the status has been set.
                       Incident = MobileApiContext.Incident.GetReportAsync(incidentId).Result;                       
                   }));
            }
        }

        #endregion

        #region Properties

        public Models.IncidentReport Incident
        {
            get { return _incident; }
            set { SetPropertyChanged(ref _incident, value); }
        }

        #endregion

        #region Constructors


        #endregion

    }
}
