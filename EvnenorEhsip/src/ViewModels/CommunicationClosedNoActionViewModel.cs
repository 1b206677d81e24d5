/*
 * Closes a communication with no action. It stamps status 4 on the bound Communication, sends it
 * through CloseWithNoActionAsync by blocking on .Result inside a delegate given to RunSafe, then
 * copies the returned id and creator back and derives PrefixId from that id. Communication must be
 * set before CloseCommunicationWithNoAction runs.
 */
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Models.Common;

namespace Evnenor.Ehsip.ViewModels
{
	public class CommunicationClosedNoActionViewModel : BaseViewModel
	{
		#region MODEL
		private Communication _communication;
		private string _prefixId;
		#endregion

		#region COMMAND
		public async Task CloseCommunicationWithNoAction()
		{
			if (IsBusy)
				return;

			Communication.ComplaintStatusID = 4; // Complaint Status is Closed No Action (4)

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Submitting;

					var resultData = MobileApiContext.CommComplaint.CloseWithNoActionAsync(Communication).Result;
					// The same Communication object is updated in place, so anything bound to it
					// sees the server id without reassignment.
					Communication.Id = resultData.Id;
					Communication.CreatedBy = resultData.CreatedBy;
					PrefixId = CommonService.PrefixModuleID(resultData.Id.ToString(), CommonService.CommunicationPrefix);
					Communication.PrefixId = PrefixId;
				}));
			}
		}
		#endregion

		#region CORE
		public Communication Communication
		{
			get { return _communication; }
			set { SetPropertyChanged(ref _communication, value); }
		}

		public string PrefixId
		{
			get { return _prefixId; }
			set { SetPropertyChanged(ref _prefixId, value); }
		}
		#endregion
	}
}
