/*
 * Drives the what step. It loads the regional managers and divisional leads of the Communication's
 * site, saves the Communication with its selected concerns, and exposes IsMajorIncident as a
 * computed flag. IsMajorIncident has no backing field, so views learn of a change only when
 * RefreshIsMajorIncidentIndicator raises its notification. The save sets status 5 and the
 * initialSubmit flag, sends the Communication, and writes back the server's id, creator, original
 * owner and sensitivity flag along with the derived prefix.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Models.Common;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Communication What page.
	/// </summary>
	public class CommunicationWhatViewModel : CommunicationBaseViewModel
	{
		#region MODEL
		private List<User> _regionalManagers;
		private List<User> _divisionalLeads;
		#endregion

		#region COMMAND
		/// <summary>
		/// Method to load User Types data from the server.
		/// </summary>
		public async Task LoadUserTypesListAsync()
		{
			if (IsBusy)
				return;

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Loading;

					// Cleared before each request so stale names disappear; if the request throws,
					// the list stays empty.
					RegionalManagers = new List<User>();
					// Communication and its Site must be set, or this throws inside RunSafe.
					RegionalManagers = Communication.Site.GetRegionalManagersAsync().Result;

					DivisionalLeads = new List<User>();
					DivisionalLeads = Communication.Site.GetDivisionalLeadsAsync().Result;
				}));
			}
		}

		/// <summary>
		/// Method to Save Communication into the server.
		/// </summary>
		public override async Task SaveCommunication(bool initialSubmit)
		{
			if (IsBusy)
				return;

			var concerns = Concerns;
			// When Concerns was never loaded, the Communication keeps its current concerns instead
			// of being emptied.
			if (concerns != null)
			{
				Communication.Concerns = new List<CommunicationConcern>();
				for (int i = 0; i < concerns.Count; i++)
				{
					if (concerns[i].IsSelected)
					{
						Communication.Concerns.Add(concerns[i].Entity);
					}
				}
			}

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

		#region CORE
		public List<User> RegionalManagers
		{
			get { return _regionalManagers; }
			set { SetPropertyChanged(ref _regionalManagers, value); }
		}

		public List<User> DivisionalLeads
		{
			get { return _divisionalLeads; }
			set { SetPropertyChanged(ref _divisionalLeads, value); }
		}

		/// <summary>
		/// Method to refresh IsMajorIncident read-only property.
		/// </summary>
		public void RefreshIsMajorIncidentIndicator()
		{
			// Call this after changing Communication, its Id, its Type or its media-attention
			// flag, since no setter here raises IsMajorIncident.
			SetPropertyChanged("IsMajorIncident");
		}

		public bool IsMajorIncident
		{
			get
			{
				// False for a null Communication or one without an id, for example before its
				// first save; otherwise true when the type id is 5 or media attention is required.
				return (Communication != null) && (Communication.Id != null) && (Communication.Type.Id == 5 || Communication.IsMediaAttentionRequired); // IsMajorIncident
			}
		}
		#endregion
	}
}
