using System.Threading.Tasks;
using Xamarin.Forms;

namespace Evnenor.MobileCore
{
    /// <summary>
    /// Base of the app's pages: a one-time load hook and the navigation helpers the pages use.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        bool _loaded;

        /// <summary>
        /// Bar text colour of the navigation pages made by ToNavigationPage and PushModalAsync.
        /// </summary>
        public static Color DefaultBarTextColor { get; set; } = Color.Default;

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (_loaded)
                return;

            _loaded = true;
            OnLoaded();
        }

        /// <summary>
        /// Runs once, when the page first appears.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }

        public Task PushModalAsync(Page page)
        {
            return PushModalAsync(page, true, false);
        }

        /// <summary>
        /// Pushes the page on the modal stack, wrapped in a navigation page when asked.
        /// </summary>
        public Task PushModalAsync(Page page, bool animated, bool withNavigationPage)
        {
            return Navigation.PushModalAsync(withNavigationPage ? Wrap(page) : page, animated);
        }

        public NavigationPage ToNavigationPage()
        {
            return Wrap(this);
        }

        static NavigationPage Wrap(Page page)
        {
            return new NavigationPage(page) { BarTextColor = DefaultBarTextColor };
        }
    }

    /// <summary>
    /// A page whose view model is made with it and is its binding context.
    /// </summary>
    public class BaseContentPage<T> : BaseContentPage where T : BaseViewModel, new()
    {
        public BaseContentPage()
        {
            ViewModel = new T();
            BindingContext = ViewModel;
        }

        public T ViewModel { get; }
    }
}
