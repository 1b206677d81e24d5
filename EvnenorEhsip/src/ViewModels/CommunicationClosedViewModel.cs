/*
 * Backs the closed screen: it searches users by name into Recipients and closes the bound
 * Communication with status 3. Both operations return at once while IsBusy is set. Each runs its
 * server call by blocking on .Result inside a delegate handed to RunSafe, and writes the results
 * into bindable properties. Closing copies the server id and creator back onto Communication and
 * derives PrefixId from the new id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Models.Common;

namespace Evnenor.Ehsip.ViewModels
{
	public class CommunicationClosedViewModel : BaseViewModel
	{
		#region MODEL
		private Communication _communication;
		private List<User> _recipients;
		private User _selectedRecipient;
		private string _prefixId;
		#endregion

		#region COMMAND
		public async Task GetRecipientLookup(string searchText)
		{
			if (IsBusy)
				return;

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					// The list is cleared before the search runs so old matches vanish at once; if
					// the request throws, the assignment below never happens and the list stays
					// empty.
					Recipients = new List<User>();
					Status = StringResources.Loading;
					Recipients = MobileApiContext.Users.FindByNameAsync(searchText).Result;				
				}));
			}
		}

		public async Task ClosedRecommendation()
		{
			if (IsBusy)
				return;

			Communication.ComplaintStatusID = 3; // Complaint Status is Closed (3)

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Submitting;

					var resultData = MobileApiContext.CommComplaint.CloseRecommendationAsync(Communication).Result;
					Communication.Id = resultData.Id;
					Communication.CreatedBy = resultData.CreatedBy;
					// The prefix is built from the id as a string plus the communication prefix,
					// then mirrored onto Communication.PrefixId so the object and this view model
					// agree.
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

		public List<User> Recipients
		{
			get { return _recipients; }
			set { SetPropertyChanged(ref _recipients, value); }
		}

		public User SelectedRecipient
		{
			get { return _selectedRecipient; }
			set { SetPropertyChanged(ref _selectedRecipient, value); }
		}

		public string PrefixId
		{
			get { return _prefixId; }
			set { SetPropertyChanged(ref _prefixId, value); }
		}
		#endregion
	}
}
