/*
 * Builds the row cell for the anonymous incident page: a two-column grid with a font-icon check
 * button on the left and the bound entity's name and description stacked on the right. The
 * button's glyph, colour and enabled state come from data triggers on the item's IsSelected and
 * IsEnabled values. The labels bind to Entity.Name and Entity.Description, so each item bound to
 * the cell needs those paths. The non-generic base class fixes the page's view model type to
 * AnonymousIncidentViewModel.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;
namespace Evnenor.Ehsip
{
    public class AnonymousIncidentPageBase : BaseContentPage<AnonymousIncidentViewModel>
    {
        public AnonymousIncidentPageBase()
        {
        }
    }
    public partial class AnonymousIncidentPage : AnonymousIncidentPageBase
    {
        /// <summary>
        /// Shown when IsSelected is false, and as the button's starting text before any trigger
        /// applies.
        /// </summary>
        private const string UncheckedGlyph = "\uF096";
        /// <summary>
        /// Shown in place of UncheckedGlyph while the item's IsSelected is true.
        /// </summary>
        private const string CheckedGlyph = "\uF046";

        /// <summary>
        /// A new grid and controls are built on each call, so every cell gets its own instances
        /// with its own triggers and bindings.
        /// </summary>
        private ViewCell CreateEntityCell()
        {
            var grid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                RowSpacing = 0
            };
            // A fixed 40-unit column holds the check button, and the star column gives the labels
            // the rest of the width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            // The first row is fixed at 35 units and holds both the button and the name, while the
            // star row below holds the description.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var checkButton = new Button
            {
                BackgroundColor = Color.Transparent,
                BorderColor = Color.Transparent,
                FontFamily = (OnPlatform<string>)FindResource("FontAwesome"),
                FontSize = FontTools.FontSizeMedium,
                HorizontalOptions = LayoutOptions.Center,
                InputTransparent = true,
                Margin = new Thickness(0),
                Text = UncheckedGlyph,
                VerticalOptions = LayoutOptions.Center
            };
            checkButton.SetValue(Button.BorderRadiusProperty, 0);
            Grid.SetColumn(checkButton, 0);
            Grid.SetRow(checkButton, 0);

            // Each trigger reads the cell's binding context, so the glyph updates when the item's
            // IsSelected changes.
            var selectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "True"
            };
            selectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = CheckedGlyph });
            checkButton.Triggers.Add(selectedTrigger);

            var notSelectedTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsSelected"),
                Value = "False"
            };
            notSelectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = UncheckedGlyph });
            checkButton.Triggers.Add(notSelectedTrigger);

            // This pair sets the button's own IsEnabled from the item and turns its text silver
            // when disabled.
            var enabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsEnabled"),
                Value = "True"
            };
            enabledTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = true });
            enabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
            checkButton.Triggers.Add(enabledTrigger);

            var disabledTrigger = new DataTrigger(typeof(Button))
            {
                Binding = new Binding("IsEnabled"),
                Value = "False"
            };
            disabledTrigger.Setters.Add(new Setter { Property = VisualElement.IsEnabledProperty, Value = false });
            disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Silver });
            checkButton.Triggers.Add(disabledTrigger);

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
            // The dotted path reads Name from the item's Entity property.
            nameLabel.SetBinding(Label.TextProperty, new Binding("Entity.Name"));
            grid.Children.Add(nameLabel);

            var descriptionLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Style = (Style)FindResource("LabelNoteStyle"),
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(descriptionLabel, 1);
            Grid.SetRow(descriptionLabel, 1);
            descriptionLabel.SetBinding(Label.TextProperty, new Binding("Entity.Description"));
            grid.Children.Add(descriptionLabel);

            return new ViewCell { View = grid };
        }
    }
}
