/*
 * Builds the views used as item templates on the anonymous incident page: a square attachment tile
 * with a delete icon, and a single-label list cell. Both get their styling and sizing values
 * through FindResource, which checks the page's own resources before the application's. Each
 * template binds to properties of the item set as its BindingContext.
 */
using Evnenor.Ehsip.Converters;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AnonymousIncidentPage : AnonymousIncidentPageBase
    {
        View CreateAttachmentItem()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0d,
                RowSpacing = 0d
            };
            // Height and width share the same binding on the attachments view's Width, passed
            // through the divideConverter resource with attachmentsPerRow as its parameter. The
            // tile therefore stays square and resizes whenever that view's width changes.
            grid.SetBinding(VisualElement.HeightRequestProperty, new Binding(
                "Width",
                converter: (IValueConverter)FindResource("divideConverter"),
                converterParameter: FindResource("attachmentsPerRow"),
                source: attachments));
            grid.SetBinding(VisualElement.WidthRequestProperty, new Binding(
                "Width",
                converter: (IValueConverter)FindResource("divideConverter"),
                converterParameter: FindResource("attachmentsPerRow"),
                source: attachments));

            var image = new Image
            {
                Aspect = Aspect.AspectFill
            };
            image.SetBinding(Image.SourceProperty, "Source");
            // The grid defines no rows or columns, so the image and the icon share one cell. The
            // icon is added later, so it draws above the image, in the top-right corner.
            grid.Children.Add(image);

            var deleteIcon = new SKCanvasView
            {
                HeightRequest = 15d,
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0d, 5d, 5d, 0d),
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 15d
            };
            deleteIcon.PaintSurface += DeleteAttachmentIcon_PaintSurface;
            var deleteTap = new TapGestureRecognizer();
            deleteTap.Tapped += DeleteAttachmentItem_Tapped;
            deleteIcon.GestureRecognizers.Add(deleteTap);
            grid.Children.Add(deleteIcon);

            return grid;
        }

        ViewCell CreateLongNameCell()
        {
            var cell = new ViewCell
            {
                Height = 30d
            };

            var layout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d, 10d, 0d, 10d)
            };

            var label = new Label
            {
                Style = (Style)FindResource("LabelStyle")
            };
            label.SetBinding(Label.TextProperty, "LongName");
            layout.Children.Add(label);

            cell.View = layout;
            return cell;
        }

        object FindResource(string key)
        {
            // A key missing from the page falls back to the application's resources. If
            // Application.Current is null, the result is null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current?.Resources[key];
        }
    }
}
