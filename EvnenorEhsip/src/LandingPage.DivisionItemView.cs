/*
 * Builds in code the row view for one division on the landing page. The row is a grid: a
 * fixed-width first cell shows the division name on a bound background color, and two equal cells
 * after it show the first two incident metric values. Every value comes from a binding path
 * resolved against the binding context the row receives, so the view itself holds no data.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class LandingPage : LandingPageBase
    {
        private static View CreateDivisionItemView()
        {
            var grid = new Grid
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            // There is one 30-unit row and three columns: 90 units for the name, and the remaining
            // width split evenly between the two metrics.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var divisionLabel = new Label
            {
                FontSize = FontTools.FontSizeSmall,
                HorizontalTextAlignment = TextAlignment.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The background comes from the context's DivisionColorCode, so the white text sits on
            // each division's own color.
            divisionLabel.SetBinding(VisualElement.BackgroundColorProperty, "DivisionColorCode");
            divisionLabel.SetBinding(Label.TextProperty, "Division.Name");
            Grid.SetRow(divisionLabel, 0);
            Grid.SetColumn(divisionLabel, 0);
            grid.Children.Add(divisionLabel);

            var firstMetricLabel = new Label
            {
                FontSize = FontTools.FontSizeSmall,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center
            };
            // The indexed paths read the first and second IncidentMetrics entries into columns 1
            // and 2, so the row shows only those two metrics.
            firstMetricLabel.SetBinding(Label.TextProperty, "IncidentMetrics[0].Value");
            Grid.SetRow(firstMetricLabel, 0);
            Grid.SetColumn(firstMetricLabel, 1);
            grid.Children.Add(firstMetricLabel);

            var secondMetricLabel = new Label
            {
                FontSize = FontTools.FontSizeSmall,
                HorizontalOptions = LayoutOptions.Center,
                LineBreakMode = LineBreakMode.TailTruncation,
                TextColor = Color.Gray,
                VerticalOptions = LayoutOptions.Center
            };
            secondMetricLabel.SetBinding(Label.TextProperty, "IncidentMetrics[1].Value");
            Grid.SetRow(secondMetricLabel, 0);
            Grid.SetColumn(secondMetricLabel, 2);
            grid.Children.Add(secondMetricLabel);

            return grid;
        }
    }

    /// <summary>
    /// Closes the generic BaseContentPage over LandingViewModel as a plain named type that
    /// LandingPage derives from.
    /// </summary>
    public class LandingPageBase : BaseContentPage<LandingViewModel> { }
}
