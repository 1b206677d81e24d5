/*
 * Sets up the side menu page: the constructor applies iOS-only padding and icon and fills the
 * version label. On load, the view model loads data and then settings before the first menu link
 * is selected. Logout clears the stored user and replaces the app's main page, and tapping the
 * logo shows a diagnostic alert.
 */
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Utility;
using Microsoft.WindowsAzure.MobileServices;
using System;
using Evnenor.Ehsip.Storage;
using System.Collections.ObjectModel;
using Evnenor.Ehsip.Models;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage 
    {
        public MenuPage()
        {
            InitializeComponent();

            if (Device.RuntimePlatform == Device.iOS)
            {
                Padding = new Thickness(0, 20, 0, 0);
            }

            if (Device.RuntimePlatform == Device.iOS)
            {
                IconImageSource = new FileImageSource { File = "hamburger.png" };
            }

            versionLabel.Text = $"© Evnenor {DateTime.Today.Year} | V.{App.DeviceDetail.AppVersion}";
        }

        public ListView Menu => MenuItemsListView;

        public ObservableCollection<MenuLink> Links => ViewModel.MenuLinks;

        private async void LogoutButton_Clicked(object sender, EventArgs e)
        {
            // The stored user is cleared and awaited before the main page is swapped.
            await EntityManager.ClearEntity<MobileServiceUser>();
            App.Current.MainPage = new EntryPage();
        }

        protected override async void OnLoaded()
        {
            base.OnLoaded();
            await ViewModel.LoadData();
            await ViewModel.LoadSettings();
            
            // If loading yields no links, nothing is selected and the index access is skipped.
            if (ViewModel.MenuLinks.Count > 0)
            {
                Menu.SelectedItem = ViewModel.MenuLinks[0];
            }
        }

        private async void Logo_Clicked(object sender, EventArgs e)
        {
            var message = new System.Text.StringBuilder();
            // Both lines print the fixed Production enum values, not a setting read at runtime.
            message.AppendLine($"Endpoint: {EndpointSetupEnum.Production}");
            message.AppendLine($"Telemetry: {TelemetrySetupEnum.Production}");

            await DisplayAlert("Diagnostic Info", message.ToString(), "Close");
        }
    }
}
