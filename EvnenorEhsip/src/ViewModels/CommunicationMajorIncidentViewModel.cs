/*
 * Holds the major-incident component's bindable values: a reason phrase, lists of regional
 * managers and divisional leads, and a title flag. Each setter goes through SetPropertyChanged, so
 * a bound view refreshes whenever another component assigns new lists or values here.
 */
using System.Collections.Generic;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Major Incident component: plain bindable state; this view model loads
	/// nothing itself.
	/// </summary>
	public class CommunicationMajorIncidentViewModel : BaseViewModel
	{
		#region MODEL
		private string _reasonPhrase;

		private List<User> _regionalManagers;

		private List<User> _divisionalLeads;

		private bool _display_title;
		#endregion

		#region CORE
		public string ReasonPhrase
		{
			get { return _reasonPhrase; }
			set { SetPropertyChanged(ref _reasonPhrase, value); }
		}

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

		public bool DisplayTitle
		{
			get { return _display_title; }
			set { SetPropertyChanged(ref _display_title, value); }
		}
		#endregion
	}
}
