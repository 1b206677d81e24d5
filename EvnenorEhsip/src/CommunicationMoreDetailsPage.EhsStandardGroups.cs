/*
 * Handles picking EHS standard groups on the communication details page and builds the list row
 * that shows each group. When the select button is tapped, the handler checks that at least one
 * group is selected and passes each unselected group to SetSelectedEhsStandardAreaAsync. It then
 * loads the standards for the selected group ids, marks the ones already attached to the
 * communication, and pushes a page for choosing among them. The row template shows a
 * checkbox-style glyph bound to IsSelected beside the group name, with fonts looked up through
 * FindStaticResource.
 */
using Evnenor.MobileCore;
using Evnenor.MobileCore.Utility;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Evnenor.Ehsip.Controls;
    using Evnenor.Ehsip.Models;

    public partial class CommunicationMoreDetailsPage
    {
        private async void ButtonSelectEhsStandard_Clicked(object sender, EventArgs e)
        {
            // Check selected EHS standard group
            if (this.ViewModel.EhsStandardGroup.FirstOrDefault(obj => obj.IsSelected) == null)
            {
                // With no group selected, an alert built from the required-field message names the
                // field, and the handler stops before any loading or navigation, leaving the
                // button enabled.
                await this.DisplayAlert(
                    StringResources.Communication_Complaint,
                    string.Format(StringResources.Validation_Required, StringResources.EHS_Standard_Group),
                    StringResources.OK);

                return;
            }

            // Stays disabled until the end of the handler, so repeated taps during the awaits
            // below cannot start a second load or push a second page.
            this.selectEhsStandard.IsEnabled = false;

            List<string> selectedGroupIds = new List<string>();
            var groups = this.ViewModel.EhsStandardGroup;
            // Walks the groups in order and awaits each unselected group one at a time; only
            // selected groups add their id as a string. For example, groups A (selected), B and C
            // (selected) give [A, C], with B passed to SetSelectedEhsStandardAreaAsync.
            for (int i = 0; i < groups.Count; i++)
            {
                if (!groups[i].IsSelected)
                {
                    await this.SetSelectedEhsStandardAreaAsync(groups[i].Entity.Id);
                    continue;
                }

                selectedGroupIds.Add(groups[i].Entity.Id.ToString());
            }

            // Fills ViewModel.EhsStandard, which the marking loop and the subpage read next, so
            // this must finish first.
            await this.ViewModel.LoadEhsStandardData(selectedGroupIds);

            // List of selected EhsStandards
            if (this.ViewModel.Communication.AreaLabels != null)
            {
                // Pre-selects each loaded standard whose entity id matches an area label already
                // on the communication. Labels with no matching standard are ignored, and a null
                // label list skips this step.
                for (int i = 0; i < this.ViewModel.Communication.AreaLabels.Count; i++)
                {
                    var selected = this.ViewModel.EhsStandard.FirstOrDefault(x => x.Entity.Id == this.ViewModel.Communication.AreaLabels[i].Id);
                    if (selected != null)
                    {
                        selected.IsSelected = true;
                    }
                }
            }

            // The subpage receives the communication together with the standards just marked.
            var subpage = new CommunicationAreaLabelPage(this.ViewModel.Communication, this.ViewModel.EhsStandard);
            subpage.Title = StringResources.EHS_Standard_Area;
            await this.Navigation.PushAsync(subpage);

            // Re-enabled once PushAsync completes, which happens when the subpage has been pushed,
            // not when it is closed.
            this.selectEhsStandard.IsEnabled = true;
        }

        /// <summary>
        /// Each row is a single 35-unit-high grid row, with a fixed 40-unit column for the glyph
        /// and a star column that gives the name the remaining width.
        /// </summary>
        private DataTemplate CreateEhsStandardGroupTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    ColumnSpacing = 0,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = new Thickness(0),
                    RowSpacing = 0
                };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });

                // InputTransparent lets taps pass through the button to the cell, so the button
                // only displays state.
                var checkButton = new Button
                {
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Transparent,
                    BorderRadius = 0,
                    FontFamily = (OnPlatform<string>)this.FindStaticResource("FontAwesome"),
                    FontSize = FontTools.FontSizeMedium,
                    HorizontalOptions = LayoutOptions.Center,
                    InputTransparent = true,
                    Margin = new Thickness(0),
                    Text = "\uF096",
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };

                // These triggers swap the glyph text whenever the bound item's IsSelected changes.
                // The enabled and disabled triggers further down both set black text.
                var selectedTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsSelected"), Value = "True" };
                selectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF046" });
                checkButton.Triggers.Add(selectedTrigger);

                var notSelectedTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsSelected"), Value = "False" };
                notSelectedTrigger.Setters.Add(new Setter { Property = Button.TextProperty, Value = "\uF096" });
                checkButton.Triggers.Add(notSelectedTrigger);

                var enabledTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsEnabled"), Value = "True" };
                enabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
                checkButton.Triggers.Add(enabledTrigger);

                var disabledTrigger = new DataTrigger(typeof(Button)) { Binding = new Binding("IsEnabled"), Value = "False" };
                disabledTrigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = Color.Black });
                checkButton.Triggers.Add(disabledTrigger);

                Grid.SetColumn(checkButton, 0);
                Grid.SetRow(checkButton, 0);
                grid.Children.Add(checkButton);

                var nameLabel = new Label
                {
                    FontFamily = (OnPlatform<string>)this.FindStaticResource("OpenSansRegular"),
                    FontSize = FontTools.FontSizeSmall,
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                // Binds to the Name of the row item's Entity.
                nameLabel.SetBinding(Label.TextProperty, "Entity.Name");

                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 0);
                grid.Children.Add(nameLabel);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then falls back to the application-wide
        /// dictionary.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out var value))
            {
                return value;
            }

            return Application.Current.Resources[key];
        }
    }

    /// <summary>
    /// Closes BaseContentPage over CommunicationMoreDetailsViewModel without adding any members.
    /// </summary>
    public class CommunicationMoreDetailsPageBase : BaseContentPage<ViewModels.CommunicationMoreDetailsViewModel>
    {
    }
}
