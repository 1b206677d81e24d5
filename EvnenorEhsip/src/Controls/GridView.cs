/*
 * Fills a Grid with tiles from a bound collection. Each time ItemsSource is set, CreateTiles drops
 * every child and row and rebuilds them, placing item n at column n % MaxColumns and row n /
 * MaxColumns. ItemTemplate, MaxColumns and TileHeight are plain properties that are read only at
 * that moment, so they must be set before ItemsSource.
 */
using System.Collections;
using Xamarin.Forms;

namespace Evnenor.Ehsip.Controls
{
    /// <summary>
    /// A grid laying out one tile per item of ItemsSource, MaxColumns to a row, each row
    /// TileHeight high.
    /// </summary>
    public class GridView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridView), null,
                propertyChanged: (b, o, n) => ((GridView)b).CreateTiles());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate { get; set; }

        public int MaxColumns { get; set; } = 1;

        public double TileHeight { get; set; } = 100;

        void CreateTiles()
        {
            Children.Clear();
            RowDefinitions.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            var index = 0;
            foreach (var item in ItemsSource)
            {
                // A new row starts with every MaxColumns-th item. For example, with MaxColumns 3,
                // items 0 and 3 add rows, so 5 items give 2 rows and item 4 lands in column 1, row
                // 1.
                if (index % MaxColumns == 0)
                    RowDefinitions.Add(new RowDefinition { Height = TileHeight });

                var tile = (View)ItemTemplate.CreateContent();
                tile.BindingContext = item;
                Children.Add(tile, index % MaxColumns, index / MaxColumns);
                index++;
            }
        }
    }
}
