/*
 * Builds a horizontal strip of views inside a ScrollView, one view per item of ItemsSource made
 * from ItemTemplate, and sizes each view to the carousel's width so that each one fills a page.
 * Changing either ItemsSource or ItemTemplate rebuilds the whole strip. SelectedIndex and
 * SelectedItem are two-way bindable and mirror each other: setting one looks up the other in
 * ItemsSource and sets it. The loop stops because setting a bindable property to its current value
 * raises no change.
 */
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A horizontal scroll view showing one item of ItemsSource a page, each page as wide as the
    /// view. SelectedIndex and SelectedItem are kept in step.
    /// </summary>
    public class CarouselView : ScrollView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselView), null,
                propertyChanged: (b, o, n) => ((CarouselView)b).CreateItems());

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(CarouselView), null,
                propertyChanged: (b, o, n) => ((CarouselView)b).CreateItems());

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(CarouselView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselView)b).OnSelectedIndexChanged());

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselView), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselView)b).OnSelectedItemChanged());

        /// <summary>
        /// Spacing is 0 so the pages sit edge to edge and page n starts at n times the width.
        /// </summary>
        readonly StackLayout _itemsLayout = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };

        public CarouselView()
        {
            Orientation = ScrollOrientation.Horizontal;
            HorizontalScrollBarVisibility = ScrollBarVisibility.Never;
            Content = _itemsLayout;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// Whether a swipe snaps to the nearest page.
        /// </summary>
        public bool SnapScroll { get; set; } = true;

        void CreateItems()
        {
            _itemsLayout.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                // Before the first layout Width is -1, so the view gets -1 (no request), and
                // OnSizeAllocated later gives it the real width.
                view.WidthRequest = Width > 0 ? Width : -1;
                _itemsLayout.Children.Add(view);
            }
            // A rebuild re-applies the current index, so SelectedItem points at the matching item
            // of the new source.
            OnSelectedIndexChanged();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Every resize resets the width of every page, so a single item always fills the
            // viewport.
            foreach (var view in _itemsLayout.Children)
                view.WidthRequest = width;
        }

        void OnSelectedIndexChanged()
        {
            // The source is copied into a list on each change so it can be indexed, since
            // IEnumerable has no indexer.
            var items = ItemsSource?.Cast<object>().ToList();
            // An out-of-range index, such as 3 with three items or -1, leaves SelectedItem
            // unchanged instead of throwing.
            if (items != null && SelectedIndex >= 0 && SelectedIndex < items.Count)
                SelectedItem = items[SelectedIndex];
        }

        void OnSelectedItemChanged()
        {
            var items = ItemsSource?.Cast<object>().ToList();
            // IndexOf uses Equals, so when there are duplicates the first equal item wins. An item
            // that is not in the source gives -1 and leaves SelectedIndex unchanged.
            var index = items?.IndexOf(SelectedItem) ?? -1;
            if (index >= 0)
                SelectedIndex = index;
        }
    }
}
