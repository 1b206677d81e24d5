/*
 * Builds the list and collection item views for the incident report page in code rather than XAML.
 * Each builder pulls fonts, styles and converters through FindResource, which checks the page's
 * resources and then the application's. CreateSelectableItemCell returns a single ViewCell whose
 * glyph, colour and text follow the bound item through bindings and data triggers. The two
 * template builders return DataTemplates whose factories build fresh views for each item. The
 * attachment template binds its size to the attachments view and wires every item's delete icon to
 * the same page handlers.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Evnenor.MobileCore.Utility;
using SkiaSharp.Views.Forms;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportIncidentPage : ReportIncidentPageBase
    {
        /// <summary>
        /// Each glyph is used twice: once as the button's starting text and once in a trigger
        /// setter. Both places must change together.
        /// </summary>
        private const string ItemUncheckedGlyph = "\uF096";
        private const string ItemCheckedGlyph = "\uF046";

        /// <summary>
        /// Builds a new cell on each call. The bound item must expose IsSelected and IsEnabled, and
        /// an Entity with Name and Description.
        /// </summary>
        private ViewCell CreateSelectableItemCell()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0d,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0d),
                RowSpacing = 0d
            };
            // Column 0 is a fixed 40 units for the check glyph, and column 1 takes the rest for
            // text. Row 0 is a fixed 35 units for the name, and row 1 takes what remains for the
            // description.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // InputTransparent lets taps pass through the button to the cell underneath, so the
            // button only shows state and never handles a click itself.
            var checkButton = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                BorderRadius = 0,
                FontFamily = (OnPlatform<string>)FindResource("FontAwesome"),
                FontSize = FontTools.FontSizeMedium,
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true,
                Margin = new Thickness(0d),
                Text = ItemUncheckedGlyph,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(checkButton, 0);
            Grid.SetRow(checkButton, 0);
            // The IsSelected triggers swap the glyph. The Value is the string "True" or "False"
            // and is matched against the bound boolean, so both states are set explicitly. If the
            // binding yields neither value, the unchecked glyph set above stays.
            checkButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "True",
                Setters = { new Setter { Property = Button.TextProperty, Value = ItemCheckedGlyph } }
            });
            checkButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "False",
                Setters = { new Setter { Property = Button.TextProperty, Value = ItemUncheckedGlyph } }
            });
            // The IsEnabled pair drives both the button's enabled state and its text colour, black
            // when enabled and silver when disabled. If IsEnabled is neither value, neither
            // trigger applies and the button keeps its defaults.
            checkButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsEnabled"),
                Value = "True",
                Setters =
                {
                    new Setter { Property = VisualElement.IsEnabledProperty, Value = true },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Black }
                }
            });
            checkButton.Triggers.Add(new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsEnabled"),
                Value = "False",
                Setters =
                {
                    new Setter { Property = VisualElement.IsEnabledProperty, Value = false },
                    new Setter { Property = Button.TextColorProperty, Value = Color.Silver }
                }
            });
            grid.Children.Add(checkButton);

            var nameLabel = new Label
            {
                FontFamily = (OnPlatform<string>)FindResource("OpenSansRegular"),
                FontSize = FontTools.FontSizeSmall,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(nameLabel, 1);
            Grid.SetRow(nameLabel, 0);
            // The dotted path reads Name from the item's Entity property. If Entity is null, the
            // label shows nothing.
            nameLabel.SetBinding(Label.TextProperty, "Entity.Name");
            grid.Children.Add(nameLabel);

            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("LabelNoteStyle"),
                VerticalOptions = LayoutOptions.Start
            };
            // The description sits only under the text column, so it lines up with the name and
            // leaves the glyph column empty in row 1.
            Grid.SetColumn(descriptionLabel, 1);
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.SetBinding(Label.TextProperty, "Entity.Description");
            grid.Children.Add(descriptionLabel);

            return new ViewCell { View = grid };
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application's resources. Returns
        /// null when neither has the key, so the style cast at the call site yields a null style
        /// instead of throwing; the fonts are OnPlatform&lt;string&gt; resources and must exist.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            var appResources = Application.Current?.Resources;
            if (appResources != null && appResources.TryGetValue(key, out value))
                return value;
            return null;
        }
        private DataTemplate CreateAttachmentItemTemplate()
        {
            // The factory runs once for every item the collection shows, so each item gets its own
            // grid, image, icon and tap recognizer.
            return new DataTemplate(() =>
            {
                Grid attachmentItemGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };

                // Height and width use the same binding, which keeps each cell square. Its side is
                // whatever the converter returns for the attachments view's Width with
                // attachmentsPerRow as the parameter. Both resources are looked up again every
                // time the factory runs.
                attachmentItemGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("Width", BindingMode.Default, (IValueConverter)this.FindResource("divideConverter"), this.FindResource("attachmentsPerRow"), null, attachments));
                attachmentItemGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", BindingMode.Default, (IValueConverter)this.FindResource("divideConverter"), this.FindResource("attachmentsPerRow"), null, attachments));

                Image attachmentImage = new Image
                {
                    Aspect = Aspect.AspectFill
                };
                attachmentImage.SetBinding(Image.SourceProperty, "Source");
                attachmentItemGrid.Children.Add(attachmentImage);

                // The icon has no row or column set, so it shares cell 0,0 with the image and
                // overlays it. End/Start alignment plus the margin (0,5,5,0) places it 5 units in
                // from the top-right corner.
                SKCanvasView deleteIcon = new SKCanvasView
                {
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 5, 5, 0),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 15
                };
                // Every item's icon is attached to the same page-level handlers, and each raises
                // them with itself as the sender.
                deleteIcon.PaintSurface += DeleteAttachmentIcon_PaintSurface;

                TapGestureRecognizer deleteTapGesture = new TapGestureRecognizer();
                deleteTapGesture.Tapped += DeleteAttachmentItem_Tapped;
                deleteIcon.GestureRecognizers.Add(deleteTapGesture);
                attachmentItemGrid.Children.Add(deleteIcon);

                return attachmentItemGrid;
            });
        }
        private DataTemplate CreateLongNameItemTemplate()
        {
            // Inside the 30-unit cell height, the 10-unit top and bottom padding leave about 10
            // units for the label.
            return new DataTemplate(() =>
            {
                Label longNameLabel = new Label
                {
                    Style = (Style)this.FindResource("LabelStyle")
                };
                longNameLabel.SetBinding(Label.TextProperty, "LongName");

                StackLayout longNameLayout = new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0, 10, 0, 10)
                };
                longNameLayout.Children.Add(longNameLabel);

                return new ViewCell
                {
                    Height = 30,
                    View = longNameLayout
                };
            });
        }
    }

    /// <summary>
    /// Closes the generic BaseContentPage over ReportIncidentViewModel, so the partial page derives
    /// from a non-generic type.
    /// </summary>
    public class ReportIncidentPageBase : BaseContentPage<ReportIncidentViewModel>
    {
        public ReportIncidentPageBase()
        {
        }
    }
}
