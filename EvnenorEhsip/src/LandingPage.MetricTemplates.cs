/*
 * Builds the two Xamarin.Forms item templates that LandingPage uses to show metric values, each
 * made of a Grid whose labels bind to paths on the templated item's BindingContext. The header
 * template puts a fiscal-year prefix beside three metric values. Each metric label carries a tap
 * recognizer whose CommandParameter is bound to the whole metric object, and taps go to
 * OnTapGestureRecognizerTapped. The complaint template shows a division name on a bound background
 * colour beside two complaint metrics. Both templates place and bind their labels through
 * CreateMetricLabel.
 */
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public partial class LandingPage : LandingPageBase
    {
        /// <summary>
        /// Only the header metric values use this colour; the year prefix and the complaint metrics
        /// are drawn in gray.
        /// </summary>
        private static readonly Color MetricTextColor = Color.FromHex("#0070C0");

        private DataTemplate CreateHeaderMetricsTemplate()
        {
            // The factory runs once for each templated item, so every item gets its own grid,
            // labels and tap recognizers.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };
                // Four fixed 20-unit rows make the header 80 units tall, although every label here
                // is placed in row 0.
                for (int row = 0; row < 4; row++)
                {
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
                }
                // The 50-unit first column holds the year prefix, and the three star columns split
                // the rest equally, so a 350-wide grid gives each metric 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(50) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var yearLabel = CreateMetricLabel(0, 0, "FiscalYearPrefixId", Color.Gray);
                grid.Children.Add(yearLabel);

                // Loop indexes 0 to 2 map to grid columns 1 to 3, and the binding paths use the
                // same indexes into HeaderMetrics.
                for (int index = 0; index < 3; index++)
                {
                    var metricLabel = CreateMetricLabel(0, index + 1, "HeaderMetrics[" + index + "].Value", MetricTextColor);
                    var tapRecognizer = new TapGestureRecognizer();
                    // The parameter is the metric object rather than its Value, so a tap passes
                    // the whole metric to the handler through the event's Parameter.
                    tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("HeaderMetrics[" + index + "]"));
                    tapRecognizer.Tapped += OnTapGestureRecognizerTapped;
                    metricLabel.GestureRecognizers.Add(tapRecognizer);
                    grid.Children.Add(metricLabel);
                }

                return grid;
            });
        }

        private DataTemplate CreateComplaintTemplate()
        {
            return new DataTemplate(() =>
            {
                var complaintGrid = new Grid
                {
                    StyleId = "complaintGrid",
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // One 30-unit row, with a fixed 90-unit division column followed by two equal star
                // columns for the metrics.
                complaintGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                complaintGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
                complaintGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                complaintGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var divisionLabel = new Label
                {
                    FontSize = FontTools.FontSizeSmall,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    TextColor = Color.White
                };
                Grid.SetRow(divisionLabel, 0);
                Grid.SetColumn(divisionLabel, 0);
                divisionLabel.SetBinding(VisualElement.BackgroundColorProperty, new Binding("DivisionColorCode"));
                divisionLabel.SetBinding(Label.TextProperty, new Binding("Division.Name"));
                complaintGrid.Children.Add(divisionLabel);

                // Columns 1 and 2 show ComplaintMetrics entries at indexes 0 and 1.
                complaintGrid.Children.Add(CreateMetricLabel(0, 1, "ComplaintMetrics[0].Value", Color.Gray));
                complaintGrid.Children.Add(CreateMetricLabel(0, 2, "ComplaintMetrics[1].Value", Color.Gray));

                return complaintGrid;
            });
        }

        /// <summary>
        /// Sets the Grid row and column as attached properties and binds Text to the given path,
        /// which resolves against the templated item's context. The caller must still add the label
        /// to its grid.
        /// </summary>
        private static Label CreateMetricLabel(int row, int column, string textPath, Color textColor)
        {
            var label = new Label
            {
                FontSize = FontTools.FontSizeSmall,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = textColor
            };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, column);
            label.SetBinding(Label.TextProperty, new Binding(textPath));
            return label;
        }
    }
}
