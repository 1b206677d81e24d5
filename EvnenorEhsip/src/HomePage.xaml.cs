using System;

using Evnenor.Ehsip.Models;
using Evnenor.MobileCore;

using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomePage : HomePageBase
    {
		public HomePage()
		{
			InitializeComponent();

			Title = StringResources.Reported_Incidents;
            recordsListView.ItemSelected += Record_Clicked;

			ribbon.SelectedIndexChanged += (s, e) =>
			{
				// The index must be stored before the refresh runs so the reload uses the new tab.
				ViewModel.SelectedTabIndex = ribbon.SelectedIndex;
				ViewModel.RefreshListCommand.Execute(null);
				// Index 2 is the Unassigned tab, whose rows show City/Country; indexes 0 and 1 both
				// show Site, matching the row template's triggers, which switch to City.Name at 2.
				siteCityLabel.Text = ribbon.SelectedIndex == 2 ? StringResources.City_Country : StringResources.Site;
			};
		}

		protected override void OnLoaded()
		{
			base.OnLoaded();

			// IsRefreshing is bound to the list view's pull-to-refresh indicator. Execute returns
			// at the load's first await, and the command itself sets IsRefreshing while it loads.
			ViewModel.IsRefreshing = true;
			ViewModel.RefreshListCommand.Execute(null);
			ViewModel.IsRefreshing = false;
		}

        async void Record_Clicked(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this event again with null; returning here stops
            // a second preview.
            if (e.SelectedItem == null) return;
            await PushModalAsync(new IncidentPreviewPage((e.SelectedItem as IncidentReport).Id), true, true);
			((ListView)sender).SelectedItem = null;
        }

		async void RefreshRecords(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem == null) return;
			await PushModalAsync(new IncidentPreviewPage((e.SelectedItem as IncidentReport).Id), true, true);
			((ListView)sender).SelectedItem = null;
		}
    }
}
