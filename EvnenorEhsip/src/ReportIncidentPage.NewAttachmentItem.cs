/*
 * Builds the tappable tile for adding a new attachment to the incident report: a borderless-shadow
 * frame holding a FontAwesome glyph, whose taps go to NewAttachmentItem_Tapped. Its size is bound
 * to the attachments element's width, so the tile resizes with that container.
 */
using Xamarin.Forms;

namespace Evnenor.Ehsip
{
    public partial class ReportIncidentPage : ReportIncidentPageBase
    {
        private View CreateNewAttachmentItem()
        {
            var newAttachmentTap = new TapGestureRecognizer();
            newAttachmentTap.Tapped += NewAttachmentItem_Tapped;

            var frame = new Frame
            {
                BorderColor = (Color)FindResource("EditorFrameColor"),
                CornerRadius = 0,
                HasShadow = false,
                Padding = new Thickness(0),
                GestureRecognizers =
                {
                    newAttachmentTap
                },
                Content = new Label
                {
                    FontFamily = (OnPlatform<string>)FindResource("FontAwesome"),
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "\uF067",
                    VerticalTextAlignment = TextAlignment.Center
                }
            };
            // Order 99 places the tile after attachment items with a lower FlexLayout order,
            // keeping it at the end.
            FlexLayout.SetOrder(frame, 99);
            // Height and width use identical bindings, so the tile stays square as the attachments
            // width changes.
            frame.SetBinding(VisualElement.HeightRequestProperty, new Binding
            {
                Source = attachments,
                Path = "Width",
                Converter = Resources["divideConverter"] as IValueConverter,
                ConverterParameter = Resources["attachmentsPerRow"]
            });
            // Without a Source, this binds to the frame's inherited BindingContext, so visibility
            // follows that context's IsVisible.
            frame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsVisible"));
            frame.SetBinding(VisualElement.WidthRequestProperty, new Binding
            {
                Source = attachments,
                Path = "Width",
                Converter = Resources["divideConverter"] as IValueConverter,
                ConverterParameter = Resources["attachmentsPerRow"]
            });
            return frame;
        }
    }
}
