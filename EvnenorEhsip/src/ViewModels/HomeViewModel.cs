/*
 * Lists incident reports on the home page. The refresh command clears Records, loads a report
 * summary from the server and shows the list chosen by SelectedTabIndex. NoRecords and
 * IsRefreshing drive the view's empty state and refresh indicator.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of Home page.
	/// </summary>
	public class HomeViewModel: BaseViewModel
	{
		#region MODEL
		private List<IncidentReport> _records;

		private bool _isRefreshing;
		private bool _noRecords;
		private int _selectedTabIndex;
		#endregion

		#region COMMAND
		/// <summary>
		/// The expression body builds a new Command on every read of the property.
		/// </summary>
		public ICommand RefreshListCommand => new Command(async () =>
		{
			IsRefreshing = true;

			// Records is cleared and NoRecords set before loading, so the old list is gone while
			// the request runs; IsRefreshing returns to false after LoadData finishes.
			Records = null;
			NoRecords = true;
			await LoadData();

			IsRefreshing = false;
		});

		/// <summary>
		/// Method to Refresh incident report.
		/// </summary>
		private async Task LoadData()
		{
			await RunSafe(new Task(delegate
			{
				Status = StringResources.Loading;
				User user = EntityManager.GetEntity<User>();
				var summary = new IncidentReportSummary();
				// Users without summary-view rights get an empty summary object and no server
				// call.
				if (user.IsIncidentSummaryViewAuthorized)
				{
					summary = MobileApiContext.Incident.GetReportSummaryAsync().Result;
				}
				// Tab 0, and any index other than 1 or 2, shows new records; tab 1 shows overdue
				// records and tab 2 shows unassigned ones.
				switch (SelectedTabIndex)
				{
					case 0:
						Records = summary?.NewRecords;
						break;
					case 1:
						Records = summary?.OverdueRecords;
						break;
					case 2:
						Records = summary?.UnassignedRecords;
						break;
					default:
						Records = summary?.NewRecords;
						break;
				}

				// True both for a missing list and for an empty one.
				NoRecords = (Records == null || Records.Count == 0);
			}));
		}
		#endregion

		#region CORE

		public bool IsRefreshing
		{
			get { return _isRefreshing; }
			set { SetPropertyChanged(ref _isRefreshing, value); }
		}

		public bool NoRecords
		{
			get { return _noRecords; }
			set { SetPropertyChanged(ref _noRecords, value); }
		}

		public int SelectedTabIndex
		{
			get { return _selectedTabIndex; }
			set { SetPropertyChanged(ref _selectedTabIndex, value); }
		}

		public List<IncidentReport> Records
		{
			get { return _records; }
			set { SetPropertyChanged(ref _records, value); }
		}
		#endregion
	}
}
