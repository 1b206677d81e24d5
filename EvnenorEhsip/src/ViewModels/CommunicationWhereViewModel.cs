/*
 * Saves the Communication from the where step with the same sequence as the other step pages. It
 * skips when busy, sets status 5 and the initialSubmit flag, blocks on SaveAsync inside RunSafe,
 * and then copies the server's id, creator, original owner and sensitivity flag back along with an
 * id-derived prefix.
 */
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models.Common;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Communication Where page.
	/// </summary>
	public class CommunicationWhereViewModel : CommunicationBaseViewModel
	{
		#region COMMAND
		/// <summary>
		/// Method to Save Communication into the server.
		/// </summary>
		public override async Task SaveCommunication(bool initialSubmit)
		{
			if (IsBusy)
				return;

			// Status and flag are written onto the shared object before the request, so they
			// remain set even if the save later fails.
			Communication.ComplaintStatusID = 5; // Complaint Status is Open (5)
			Communication.IsInitialSubmit = initialSubmit;
			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Submitting;

					var resultData = MobileApiContext.CommComplaint.SaveAsync(Communication).Result;
					Communication.Id = resultData.Id;
					Communication.CreatedBy = resultData.CreatedBy;
					Communication.OriginalOwner = resultData.OriginalOwner;
					Communication.PrefixId = CommonService.PrefixModuleID(resultData.Id.ToString(), CommonService.CommunicationPrefix);
					Communication.IsBusinessSensitive = resultData.IsBusinessSensitive;
				}));
			}
		}
		#endregion
	}
}
