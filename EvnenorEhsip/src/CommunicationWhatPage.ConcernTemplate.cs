/*
 * Builds, in code, the list cell template for concerns on the communication page, where each cell
 * is a one-row grid holding a glyph button and a name label. Fonts come from a local lookup that
 * tries page resources and then application resources. The button's glyph follows the item's
 * IsSelected through two data triggers, and clicks go to Concern_Clicked with the bound item as
 * the command parameter.
 */
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationWhatPage : CommunicationWhatPageBase
    {
        private DataTemplate CreateConcernTemplate()
        {
            // Page resources win over application resources, and a missing key yields null, which
            // leaves the control on its default font. The cast assumes the stored value is an
            // OnPlatform<string>, which converts implicitly to the string for the current
            // platform.
            string LookupResource(string key)
            {
                if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                    return (OnPlatform<string>)pageValue;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                    return (OnPlatform<string>)appValue;
                return null;
            }

            // The factory runs for each cell the list creates, so every cell gets its own grid,
            // button, triggers and label.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    RowSpacing = 0
                };
                // A fixed 40-unit column holds the button, the star column gives the label the
                // remaining width, and the single row is 35 units tall.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                var checkButton = new Button
                {
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    BorderRadius = 0,
                    FontFamily = LookupResource("FontAwesome"),
                    FontSize = FontTools.FontSizeMedium,
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0),
                    Text = "\uF096",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(checkButton, 0);
                Grid.SetRow(checkButton, 0);
                checkButton.Clicked += Concern_Clicked;
                // Binding to "." passes the cell's whole binding-context item, so the click
                // handler can tell which concern was tapped.
                checkButton.SetBinding(Button.CommandParameterProperty, ".");

                // There is one trigger per IsSelected state, so the glyph switches back when an
                // item is deselected; the initial Text matches the unselected glyph.
                var selectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "True"
                };
                selectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF046" });
                checkButton.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("IsSelected"),
                    Value = "False"
                };
                unselectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF096" });
                checkButton.Triggers.Add(unselectedTrigger);

                grid.Children.Add(checkButton);

                var nameLabel = new Label
                {
                    FontFamily = LookupResource("OpenSansRegular"),
                    FontSize = FontTools.FontSizeSmall,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 0);
                // Shows the Name of the item's Entity.
                nameLabel.SetBinding(Label.TextProperty, "Entity.Name");

                grid.Children.Add(nameLabel);

                // The grid is wrapped in a ViewCell because the template must produce a cell, not
                // a bare view.
                return new ViewCell { View = grid };
            });
        }
    }

    /// <summary>
    /// A non-generic subclass that ties the page to CommunicationWhatViewModel through
    /// BaseContentPage.
    /// </summary>
    public class CommunicationWhatPageBase : BaseContentPage<CommunicationWhatViewModel> { }
}
