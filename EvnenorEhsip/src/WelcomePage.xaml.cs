using System;
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// Shown after the first sign-in on the device: greets the user, tells what the account can
    /// do and lists the subject experts of the default site, then leads on to the main page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : WelcomePageBase
    {
        public WelcomePage()
        {
            InitializeComponent();
        }

        protected override async void OnLoaded()
        {
            base.OnLoaded();
            await ViewModel.LoadData();
        }

        private void ContinueButton_Clicked(object sender, EventArgs e)
        {
            App.Current.MainPage = new MainPage();
        }
    }

    /// <summary>
    /// Closes the generic base so XAML can name a non-generic root type.
    /// </summary>
    public class WelcomePageBase : BaseContentPage<WelcomeViewModel>
    {
    }
}
