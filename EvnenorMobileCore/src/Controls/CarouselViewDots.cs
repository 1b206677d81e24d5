/*
 * Draws a horizontally centered row of round dots that tracks a carousel. Setting ItemsSource
 * rebuilds every dot through CreateDots, which ends by calling UpdateDots. Setting SelectedItem
 * only reruns UpdateDots, which sets each dot's opacity. Each dot keeps its item as
 * BindingContext, and that is how UpdateDots matches a dot to the selection.
 */
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A row of dots, one for each item of ItemsSource; the dot of SelectedItem is solid, the
    /// others faded.
    /// </summary>
    public class CarouselViewDots : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(CarouselViewDots), null,
                propertyChanged: (b, o, n) => ((CarouselViewDots)b).CreateDots());

        /// <summary>
        /// The binding is two-way, but this class never sets SelectedItem itself, and a change
        /// reruns only the opacity pass, not the rebuild.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(CarouselViewDots), null, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((CarouselViewDots)b).UpdateDots());

        public CarouselViewDots()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.CenterAndExpand;
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        /// <summary>
        /// DotColor and DotSize are plain properties that are read only when the dots are built, so
        /// a change shows only after ItemsSource is set again.
        /// </summary>
        public Color DotColor { get; set; } = Color.White;

        public double DotSize { get; set; } = 5;

        void CreateDots()
        {
            Children.Clear();
            // A null ItemsSource gives an empty row. Duplicate items each get their own dot, and
            // all of those dots turn solid together when that item is selected.
            foreach (var item in ItemsSource?.Cast<object>() ?? Enumerable.Empty<object>())
            {
                // A CornerRadius of half the size turns the square into a circle: a size of 5
                // gives a radius of 2.5.
                Children.Add(new BoxView
                {
                    BindingContext = item,
                    Color = DotColor,
                    WidthRequest = DotSize,
                    HeightRequest = DotSize,
                    CornerRadius = DotSize / 2,
                    VerticalOptions = LayoutOptions.Center
                });
            }
            UpdateDots();
        }

        void UpdateDots()
        {
            // Dots are matched with object.Equals, so value-equal items count as selected. When
            // nothing matches, every dot stays at 0.4.
            foreach (var dot in Children)
                dot.Opacity = Equals(dot.BindingContext, SelectedItem) ? 1 : 0.4;
        }
    }
}
