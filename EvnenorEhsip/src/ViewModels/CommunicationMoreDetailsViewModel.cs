/*
 * Drives the more-details step of a communication: it loads the EHS standards for the chosen
 * standard groups in the user's UI culture, and it saves the communication with the ticked area
 * labels. AreaLabel and EhsStandard hold selectable wrappers whose IsSelected flags the view
 * toggles, and the save reads AreaLabel's selection into Communication.AreaLabels before sending.
 * Both methods return at once while IsBusy is set. The save writes the server's id, creator,
 * original owner and sensitivity flag back, plus a prefix derived from the id.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Models.Common;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Communication More Details page.
	/// </summary>
	public class CommunicationMoreDetailsViewModel : CommunicationBaseViewModel
	{
		#region MODEL
		private List<SelectableEntity<EhsStandard>> _areaLabel;
		private List<SelectableEntity<EhsStandard>> _ehsStandard;
		#endregion

		#region COMMAND
		/// <summary>
		/// Method to load of Ehs Standard Data from the server.
		/// </summary>
		public async Task LoadEhsStandardData(List<string> selectedEhsStandardGroup)
		{
			if (IsBusy)
				return;

			using (new ModelBusy(this))
			{
				await RunSafe(new Task(delegate
				{
					// The culture defaults to en_US. The UI culture name, with '-' turned into
					// '_', replaces that default only when CultureKind has a member of exactly
					// that name: "en-US" becomes "en_US" and matches, while a name with no
					// matching member keeps the default.
					short culture = (short)CultureKind.en_US;
					string currentCultureName = System.Globalization.CultureInfo.CurrentUICulture.Name;
					if (Enum.IsDefined(typeof(CultureKind), currentCultureName.Replace("-", "_")))
						culture = (short)(CultureKind)Enum.Parse(typeof(CultureKind), currentCultureName.Replace("-", "_"));

					Status = StringResources.Loading;
					EhsStandard = MobileApiContext.CommComplaint.GetEhsStandardsAsync(selectedEhsStandardGroup, culture).Result.ToSelectableList();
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

			var allAreaLabelValue = AreaLabel;

			if (allAreaLabelValue != null)
			{
				// A null AreaLabel leaves Communication.AreaLabels as it was. Otherwise the list
				// is rebuilt from only the selected entries, so labels the user has unticked drop
				// out.
				Communication.AreaLabels = new List<EhsStandard>();
				for (int i = 0; i < allAreaLabelValue.Count; i++)
				{
					if (allAreaLabelValue[i].IsSelected)
					{
						Communication.AreaLabels.Add(allAreaLabelValue[i].Entity);
					}
				}
			}

			if (initialSubmit)
				Communication.ComplaintStatusID = 5; // Complaint Status is Open (5)
			else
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
		public List<SelectableEntity<EhsStandard>> AreaLabel
		{
			get { return _areaLabel; }
			set { SetPropertyChanged(ref _areaLabel, value); }
		}

		public List<SelectableEntity<EhsStandard>> EhsStandard
		{
			get { return _ehsStandard; }
			set { SetPropertyChanged(ref _ehsStandard, value); }
		}
		#endregion
	}
}
