/*
 * Drives the communication entry page. LoadMenuData fills the lookup lists and starts a fresh
 * Communication. SetValidatorIndicator turns that Communication's fields into per-section flags
 * for the tab indicators, and SubmitCommunication or SaveCommunication sends it. Both send paths
 * first rebuild Communication.Concerns from the ticked Concerns entries and set status 5, so
 * Concerns must already be loaded. After each send, the server's id, creator, original owner and
 * sensitivity flag are written back along with a prefix derived from the id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Models.Common;
using Evnenor.Ehsip.Storage;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Communication Entry page.
	/// </summary>
	public class CommunicationViewModel : CommunicationBaseViewModel
	{
		#region MODEL
		private bool _validatorWhen;

		private bool _validatorWhere;

		private bool _validatorWhat;

		private bool _validatorWho;

		private bool _validatorMoreDetails;

		private bool _validatorAssignedLeader;

		private bool _validatorInitialWhere;

		private bool _validatorInitialWhat;

		private bool _validatorInitialWho;

		private bool _validatorInitialMoreDetails;
		#endregion

		#region COMMAND
		/// <summary>
		/// Method to load Communication Data from the server.
		/// </summary>
		public async Task LoadMenuData()
		{
			if (IsBusy)
				return;

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					// The culture stays en_US unless the UI culture name, with '_' in place of
					// '-', exactly names a CultureKind member.
					short culture = (short)CultureKind.en_US;
					string currentCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
					if (Enum.IsDefined(typeof(CultureKind), currentCultureName.Replace("-", "_")))
						culture = (short)(CultureKind)Enum.Parse(typeof(CultureKind), currentCultureName.Replace("-", "_"));

					Status = StringResources.Loading;

					// Each lookup blocks on .Result in turn, so the lists load one after another.
					// A failure stops the remaining loads, and the new Communication below is then
					// not created.
					Sites = MobileApiContext.CommComplaint.GetUserSitesAsync(culture).Result;
					Departments = MobileApiContext.GetDepartmentsAsync(culture).Result;
					Types = MobileApiContext.CommComplaint.GetTypesAsync(culture).Result;

					Concerns = MobileApiContext.CommComplaint.GetConcernsAsync(culture).Result.ToSelectableList();

					Subtypes = MobileApiContext.CommComplaint.GetSubtypesAsync(culture).Result;
					Categories = MobileApiContext.CommComplaint.GetSenderCategoriesAsync(culture).Result;

					EhsStandardGroup = MobileApiContext.CommComplaint.GetAllEhsStandardGroupAsync(culture).Result.ToSelectableList();

					Severity = MobileApiContext.CommComplaint.GetSeveritiesAsync(culture).Result;

					// Replaces any Communication in progress with an empty one, so calling this
					// again discards data already entered.
					Communication = new Communication();
					// With a stored user, that user becomes both original owner and owner, and
					// their email and default site prefill the form; without one, these fields
					// keep their defaults.
					if (EntityManager.GetEntity<User>() != null)
					{
						Communication.OriginalOwner = EntityManager.GetEntity<User>();
						Communication.Owner = EntityManager.GetEntity<User>();
						Communication.Site = MobileApiContext.CommComplaint.GetUserDefaultSiteAsync(culture).Result;
						Communication.InquirerEmail = EntityManager.GetEntity<User>().EmailAddress;
					}
				}));
			}
		}

		/// <summary>
		/// Method to set tab validator indicator.
		/// </summary>
		public void SetValidatorIndicator()
		{
			// All flags are reset first so a missing section shows as invalid; ValidatorWhen is
			// not reset here.
			ValidatorWhere = false;
			ValidatorWhat = false;
			ValidatorWho = false;
			ValidatorMoreDetails = false;
			ValidatorAssignedLeader = false;
			ValidatorInitialWhere = false;
			ValidatorInitialWhat = false;
			ValidatorInitialWho = false;
			ValidatorInitialMoreDetails = false;

			if (Communication != null)
			{
				// When is marked valid as soon as a Communication exists; none of its fields are
				// checked.
				ValidatorWhen = true;

				if (Communication.Site != null)
				{
					// A site counts only with a positive id; a null site leaves both Where flags
					// false.
					ValidatorWhere = Communication.Site.Id > 0;
					ValidatorInitialWhere = Communication.Site.Id > 0;
				}

				if (Communication.Type != null && Communication.Concerns != null && Communication.Subtype != null)
				{
					// All five conditions must hold: positive type and subtype ids, at least one
					// concern, and a non-empty title and description. A null Type, Concerns or
					// Subtype skips the whole block and leaves both What flags false.
					ValidatorWhat = Communication.Type.Id > 0 && Communication.Concerns.Count > 0 && Communication.Subtype.Id > 0 && !string.IsNullOrEmpty(Communication.Title) && !string.IsNullOrEmpty(Communication.Description);

					if (Communication.Concerns.FirstOrDefault(x => x.Id == 1 || x.Id == 2) != null)
					{
						ValidatorWhat = !string.IsNullOrEmpty(Communication.RegulatoryCitationPermit);
					}

					// Uses the same five checks as the line above and is not affected by the
					// concern-based check.
					ValidatorInitialWhat = Communication.Type.Id > 0 && Communication.Concerns.Count > 0 && Communication.Subtype.Id > 0 && !string.IsNullOrEmpty(Communication.Title) && !string.IsNullOrEmpty(Communication.Description);
				}

				if (Communication.Category != null)
				{
					// Needs a positive category id, a name or an organisation, and at least one of
					// email, address or phone. For example, a name plus a phone passes, while a
					// name alone fails.
					ValidatorWho = Communication.Category.Id > 0 && ((!string.IsNullOrEmpty(Communication.InquirerName) || !string.IsNullOrEmpty(Communication.InquirerOrganization)) && (!string.IsNullOrEmpty(Communication.InquirerEmail) || !string.IsNullOrEmpty(Communication.InquirerAddress) || !string.IsNullOrEmpty(Communication.InquirerPhone)));

					if (Communication.Category.Id == 9) // Category Id 9 is Category Others.
					{
						ValidatorWho = !string.IsNullOrEmpty(Communication.Category_Other);
					}

					// The initial form drops the contact requirement: a positive category id and a
					// name or organisation are enough, so a name alone passes here.
					ValidatorInitialWho = Communication.Category.Id > 0 && (!string.IsNullOrEmpty(Communication.InquirerName) || !string.IsNullOrEmpty(Communication.InquirerOrganization));

					if (Communication.Category.Id == 9) // Category Id 9 is Category Others.
					{
						ValidatorInitialWho = !string.IsNullOrEmpty(Communication.Category_Other);
					}
				}

				// Both checks run only when area labels and severity exist; with either missing
				// both stay at their reset values.
				if (Communication.AreaLabels != null && Communication.Severity != null)
				{
					// The full form needs a positive severity id and an initial review summary;
					// the initial form needs only one or more area labels.
					ValidatorMoreDetails = Communication.Severity.Id > 0 && !string.IsNullOrEmpty(Communication.InitialReviewSummary);
					ValidatorInitialMoreDetails = Communication.AreaLabels.Count > 0;
				}

				// Depends only on an owner being set, which LoadMenuData does when a user is
				// stored.
				ValidatorAssignedLeader = Communication.Owner != null;
			}
		}

		/// <summary>
		/// Method to Submit the Communication form into the server.
		/// </summary>
		public async Task SubmitCommunication()
		{
			if (IsBusy)
				return;

			var concerns = Concerns;
			// Replaces whatever concerns the Communication held with only the entries ticked in
			// Concerns. Concerns must be loaded first, or reading its Count throws.
			Communication.Concerns = new List<CommunicationConcern>();
			for (int i = 0; i < concerns.Count; i++)
			{
				if (concerns[i].IsSelected)
				{
					Communication.Concerns.Add(concerns[i].Entity);
				}
			}

			Communication.ComplaintStatusID = 5; // Complaint Status is Open (5)


			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Submitting;

					// Blocks on the submit call; the lines after it run only when the call
					// succeeds, and they update the same Communication object in place.
					var resultData = MobileApiContext.CommComplaint.SubmitAsync(Communication).Result;
					Communication.Id = resultData.Id;
					Communication.CreatedBy = resultData.CreatedBy;
					Communication.OriginalOwner = resultData.OriginalOwner;
					Communication.PrefixId = CommonService.PrefixModuleID(resultData.Id.ToString(), CommonService.CommunicationPrefix);
					Communication.IsBusinessSensitive = resultData.IsBusinessSensitive;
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
			// This is the same concern rebuild as in SubmitCommunication, again with no null check
			// on Concerns.
			Communication.Concerns = new List<CommunicationConcern>();
			for (int i = 0; i < concerns.Count; i++)
			{
				if (concerns[i].IsSelected)
				{
					Communication.Concerns.Add(concerns[i].Entity);
				}
			}

			Communication.ComplaintStatusID = 5; // Complaint Status is Open (5)
			// Carries the caller's initialSubmit flag in the payload; SubmitCommunication leaves
			// this flag unchanged.
			Communication.IsInitialSubmit = initialSubmit;

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					Status = StringResources.Submitting;

					// Uses SaveAsync where SubmitCommunication uses SubmitAsync; the write-back of
					// id, creator, original owner, prefix and sensitivity is the same.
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

		#region CODE
		public bool ValidatorWhen
		{
			get { return _validatorWhen; }
			set { SetPropertyChanged(ref _validatorWhen, value); }
		}

		public bool ValidatorWhere
		{
			get { return _validatorWhere; }
			set { SetPropertyChanged(ref _validatorWhere, value); }
		}

		public bool ValidatorWhat
		{
			get { return _validatorWhat; }
			set { SetPropertyChanged(ref _validatorWhat, value); }
		}

		public bool ValidatorWho
		{
			get { return _validatorWho; }
			set { SetPropertyChanged(ref _validatorWho, value); }
		}

		public bool ValidatorMoreDetails
		{
			get { return _validatorMoreDetails; }
			set { SetPropertyChanged(ref _validatorMoreDetails, value); }
		}

		public bool ValidatorAssignedLeader
		{
			get { return _validatorAssignedLeader; }
			set { SetPropertyChanged(ref _validatorAssignedLeader, value); }
		}

		/// <summary>
		/// Validator Where (Initial Submit).
		/// </summary>
		public bool ValidatorInitialWhere 
		{
			get { return _validatorInitialWhere; }
			set { SetPropertyChanged(ref _validatorInitialWhere, value); }
		}

		/// <summary>
		/// Validator What (Initial Submit).
		/// </summary>
		public bool ValidatorInitialWhat 
		{
			get { return _validatorInitialWhat; }
			set { SetPropertyChanged(ref _validatorInitialWhat, value); }
		}

		/// <summary>
		/// Validator Who (Initial Submit).
		/// </summary>
		public bool ValidatorInitialWho 
		{
			get { return _validatorInitialWho; }
			set { SetPropertyChanged(ref _validatorInitialWho, value); }
		}

		/// <summary>
		/// Validator More Details (Initial Submit).
		/// </summary>
		public bool ValidatorInitialMoreDetails 
		{
			get { return _validatorInitialMoreDetails; }
			set { SetPropertyChanged(ref _validatorInitialMoreDetails, value); }
		}
		#endregion
	}
}
