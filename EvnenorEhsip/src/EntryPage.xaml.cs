/*
 * Entry screen that routes users into the app. Login dims the page, authenticates through the view
 * model and loads user data. On success it replaces the app's main page with the welcome page,
 * when the view model asks for it, or the main page. Report and tour open modal pages. A
 * diagnostic alert handler lists the endpoint and telemetry setups.
 */
using Evnenor.MobileCore;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public partial class EntryPage : EntryPageBase
    {
        public EntryPage()
        {
            this.InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);

            tourButton.Clicked += TourButton_Clicked;
            reportButton.Clicked += ReportButton_Clicked;
            loginButton.Clicked += LoginButton_Clicked;
        }

        async void LoginButton_Clicked(object sender, EventArgs e)
        {
            // Disabling the button while the awaits run stops repeated taps from starting
            // overlapping authentication attempts.
            loginButton.IsEnabled = false;

            await Task.WhenAll(verbiageLayout.FadeTo(0.1), buttonsLayout.FadeTo(0.1));

            bool loggedIn = await ViewModel.Authenticate();

            if (loggedIn)
            {
                await Task.WhenAll(verbiageLayout.FadeTo(1), buttonsLayout.FadeTo(1));

                await ViewModel.GetUserData();

                // The flag is cleared before navigating, so a later login through this view model
                // goes straight to MainPage.
                if (ViewModel.ShowWelcome)
                {
                    ViewModel.ShowWelcome = false;
                    // Assigning MainPage replaces the whole page stack, so the entry page cannot
                    // be navigated back to.
                    App.Current.MainPage = new WelcomePage();
                }
                else
                {
                    App.Current.MainPage = new MainPage();
                }
            }
            else
            {
                // A failed login restores full opacity and leaves the user on this page to try
                // again.
                await Task.WhenAll(verbiageLayout.FadeTo(1), buttonsLayout.FadeTo(1));
            }

            loginButton.IsEnabled = true;
        }

        private async void ReportButton_Clicked(object sender, System.EventArgs e)
        {
            reportButton.IsEnabled = false;

            // The button stays disabled only until the push call completes.
            await PushModalAsync(new AnonymousIncidentPage());

            reportButton.IsEnabled = true;
        }

        private async void TourButton_Clicked(object sender, System.EventArgs e)
        {
            tourButton.IsEnabled = false;

            await PushModalAsync(new TourPage());

            tourButton.IsEnabled = true;
        }

        private async void Logo_Clicked(object sender, System.EventArgs e)
        {
            var sb = new StringBuilder();
            // Both lines always print the Production enum member, whatever setup is actually in
            // use.
            sb.AppendLine($"Endpoint: {EndpointSetupEnum.Production}");
            sb.AppendLine($"Telemetry: {TelemetrySetupEnum.Production}");

            await DisplayAlert("Diagnostic Info", sb.ToString(), "Close");
        }
    }
}
