using System;
using Evnenor.MobileCore.Utility;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evnenor.MobileCore;
using static System.Linq.Enumerable;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using System.Threading.Tasks;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        MenuPage _menuPage;

        public MainPage()
        {
            InitializeComponent();
            _menuPage = new MenuPage();
            Master = _menuPage;
            User user = EntityManager.GetEntity<User>();
            if (user.IsExecutiveViewAuthorized)
            {
                Detail = new LandingPage().ToNavigationPage();
            }
            else
                Detail = new HomePage().ToNavigationPage();

            //Menu is hidden by default, hook on the page becoming visible in order to highlight the proper menu item.
            IsPresentedChanged += MainPage_IsPresentedChanged;
            // Set after the handler is attached, so the resulting change event highlights the
            // entry for the starting page.
            IsPresented = true;
            _menuPage.Menu.ItemTapped += (s, e) => NavigateTo(e.Item as MenuLink);
        }

        //Selects the menu item that correlates with the current detail page.
        void MainPage_IsPresentedChanged(object sender, EventArgs e)
        {
            if (IsPresented)
            {
                SelectCurrentMenuItem();
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        #region Navigation

        void SelectCurrentMenuItem()
        {
            var curPage = GetDetailPage();
            if (_menuPage.Links != null)
            {
                // With no matching link, the selection is cleared.
                var link = _menuPage.Links.FirstOrDefault(x => x.TargetType == curPage.GetType());
                _menuPage.Menu.SelectedItem = link;
            }
        }

        // Navigates to the clicked menu link.
        async void NavigateTo(MenuLink link)
        {
            if (link == null || (link.TargetType == null && link.ClickAction == null))
                return;

            // A link with a TargetType opens the page, and its ClickAction is not run.
            if (link.TargetType != null)
            {
                // Tapping the entry of the page already shown keeps that page and its navigation
                // stack.
                if (GetDetailPage().GetType() != link.TargetType)
                {
                    // TargetType must derive from BaseContentPage and have a parameterless
                    // constructor, or this throws.
                    BaseContentPage page = (BaseContentPage)Activator.CreateInstance(link.TargetType);
                    Detail = page.ToNavigationPage();
                }
            }
            else
            {
                link.ClickAction?.Invoke();
            }

            // Hide the master page after a short delay once it's been clicked.
            await new Task(() =>
            {
                Task.Delay(250).Wait();
                // The IsPresented change goes through the main thread wherever the delayed body
                // runs.
                Device.BeginInvokeOnMainThread(() => IsPresented = false);
            }).RunSafe();
        }

        //Gets the current detail page if it's wrapped by a NavigationPage
        Page GetDetailPage()
        {
            var navPage = Detail as NavigationPage;
            // Any other detail page is returned as is.
            return navPage == null ? Detail : navPage.CurrentPage;
        }
        #endregion
    }
}
