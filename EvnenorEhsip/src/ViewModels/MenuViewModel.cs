using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.MobileCore;
using Microsoft.WindowsAzure.MobileServices;
using Xamarin.Forms;

namespace Evnenor.Ehsip.ViewModels
{
    /// <summary>
    /// The master menu: links to the signed-in pages and log out, and whether a newer version of
    /// the app is available.
    /// </summary>
    public class MenuViewModel : BaseViewModel
    {
        bool _displayVersion;

        public ObservableCollection<MenuLink> MenuLinks { get; } = new ObservableCollection<MenuLink>();

        public bool DisplayVersion
        {
            get { return _displayVersion; }
            set { SetPropertyChanged(ref _displayVersion, value); }
        }

        public Task LoadData()
        {
            MenuLinks.Clear();
            // The executive dashboard is listed for the users MainPage opens it for.
            if (EntityManager.GetEntity<User>()?.IsExecutiveViewAuthorized ?? false)
            {
                MenuLinks.Add(new MenuLink { Title = StringResources.LP_Executive_Level, FaIcon = "\uf0e4", TargetType = typeof(LandingPage) });
            }
            MenuLinks.Add(new MenuLink { Title = StringResources.Reported_Incidents, FaIcon = "\uf015", TargetType = typeof(HomePage) });
            MenuLinks.Add(new MenuLink { Title = StringResources.IR_Report_Incident, FaIcon = "\uf071", TargetType = typeof(ReportIncidentPage) });
            MenuLinks.Add(new MenuLink { Title = StringResources.Communication_Complaint, FaIcon = "\uf0e6", TargetType = typeof(CommunicationMenuPage) });
            MenuLinks.Add(new MenuLink { Title = StringResources.Log_Out, FaIcon = "\uf08b", ClickAction = LogOut });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Shows the update notice when the server's latest version for this platform is newer
        /// than the installed one.
        /// </summary>
        public async Task LoadSettings()
        {
            await RunSafe(new Task(() =>
            {
                var latest = MobileApiContext.GetLatestAppVersionAsync(Device.RuntimePlatform).Result;
                DisplayVersion = new Version(latest) > new Version(App.DeviceDetail.AppVersion);
            }));
        }

        async void LogOut()
        {
            await EntityManager.ClearEntity<MobileServiceUser>();
            App.Authenticator.ClearCookies();
            App.Current.MainPage = new EntryPage();
        }
    }
}
