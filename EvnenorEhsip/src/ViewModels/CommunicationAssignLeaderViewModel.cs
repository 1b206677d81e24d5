/*
 * Looks up users for the project and investigation leader pickers, and site owners for
 * Communication.Site. It saves the Communication through CommComplaint and copies server-assigned
 * fields back, so the base SaveCommunicationDraft can read PrefixId.
 */
using Evnenor.Ehsip.Models;
using Evnenor.MobileCore;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Evnenor.Ehsip.ViewModels
{
    public class CommunicationAssignLeaderViewModel : CommunicationBaseViewModel
    {
        #region Private Properties
        private List<User> _projectLeaders;

        private List<User> _investigationLeaders;

        #endregion

        /// <summary>
        /// Skipped while another operation is busy, so a search started during one is dropped
        /// rather than queued.
        /// </summary>
        public async Task GetProjectLeaderLookup(string searchText)
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    // to improve search by removing previous one
                    ProjectLeaders = new List<User>();
                    Status = StringResources.Loading;
                    ProjectLeaders = MobileApiContext.Users.FindByNameAsync(searchText).Result;
                }));
            }
        }

        /// <summary>
        /// Same flow as GetProjectLeaderLookup, filling InvestigationLeaders instead.
        /// </summary>
        public async Task GetInvestigationLeaderLookup(string searchText)
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    // to improve search by removing previous one
                    InvestigationLeaders = new List<User>();
                    Status = StringResources.Loading;
                    InvestigationLeaders = MobileApiContext.Users.FindByNameAsync(searchText).Result;
                }));
            }
        }

        /// <summary>
        /// Needs Communication and its Site to be set; the owners come from that site's Id.
        /// </summary>
        public async Task GetOwnerLookup()
        {
            if (IsBusy)
                return;

            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    // to improve search by removing previous one
                    Owner = new List<User>();
                    Status = StringResources.Loading;
                    Owner = MobileApiContext.CommComplaint.GetSiteOwnersAsync(Communication.Site.Id).Result;
                }));
            }
        }

        /// <summary>
        /// Returns without saving when busy, which leaves PrefixId as it was. Status 5 and
        /// IsInitialSubmit are set before the busy scope and are sent with the Communication.
        /// </summary>
        public override async Task SaveCommunication(bool initialSubmit)
        {
            if (IsBusy)
                return;

            Communication.ComplaintStatusID = 5;
            Communication.IsInitialSubmit = initialSubmit;
            using (new ModelBusy(this))
            {
                await RunSafe(new Task(() =>
                {
                    Status = StringResources.Submitting;
                    var result = MobileApiContext.CommComplaint.SaveAsync(Communication).Result;
                    // The Id, creator, original owner and sensitivity are copied from the saved
                    // result, and PrefixId is built from the returned Id. SaveCommunicationDraft
                    // treats a non-null PrefixId as success.
                    Communication.Id = result.Id;
                    Communication.CreatedBy = result.CreatedBy;
                    Communication.OriginalOwner = result.OriginalOwner;
                    Communication.PrefixId = Models.Common.CommonService.PrefixModuleID(result.Id.ToString(), Models.Common.CommonService.CommunicationPrefix);
                    Communication.IsBusinessSensitive = result.IsBusinessSensitive;
                }));
            }
        }

        #region Properties

        public List<User> ProjectLeaders
        {
            get { return _projectLeaders; }
            set { SetPropertyChanged(ref _projectLeaders, value); }
        }

        public List<User> InvestigationLeaders
        {
            get { return _investigationLeaders; }
            set { SetPropertyChanged(ref _investigationLeaders, value); }
        }

        #endregion


    }
}
