/*
 * Builds the page's form in code: a category picker with a hidden free-text entry, inquirer name
 * and contact groups in bordered grids, a legend of required-field markers and three action
 * buttons, all inside a scroll view. Entries and the picker bind to paths under the binding
 * context, such as "Categories" and "Communication.*". Every helper resolves its styles and
 * colours through GetStaticResource, so a missing resource key stops the build with an exception.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Evnenor.Ehsip.Controls;
using Evnenor.MobileCore.Utility;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;

namespace Evnenor.Ehsip
{
    public partial class CommunicationWhoPage : CommunicationWhoPageBase
    {
        /// <summary>
        /// Both markers are drawn with RequiredAsteriskStyle; the legend places them in one grid
        /// cell, a white size-10 asterisk over a size-14 circle.
        /// </summary>
        private const string RequiredAsterisk = "\uF069";
        private const string RequiredCircle = "\uF111";

        /// <summary>
        /// These fields are assigned only in InitializeComponent and stay null until it runs.
        /// </summary>
        private BindablePicker category;
        private Entry categoryOther;
        private Button backButton, previewButton, saveDraftButton;

        /// <summary>
        /// Each call builds a new control tree and replaces the page Content.
        /// </summary>
        private void InitializeComponent()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

            // Category
            category = new BindablePicker
            {
                ItemDisplayBinding = new Binding("Name"),
                Style = GetStaticResource<Style>("PickerStyle")
            };
            category.SetBinding(Picker.ItemsSourceProperty, "Categories");
            category.SetBinding(Picker.SelectedItemProperty, "Communication.Category", BindingMode.TwoWay);

            categoryOther = CreateEntry(StringResources.Placeholder_Other_Category, "Communication.Category_Other", BindingMode.Default, null);
            categoryOther.IsVisible = false;

            var categoryField = new StackLayout { Style = GetStaticResource<Style>("FieldStyle") };
            categoryField.Children.Add(CreateFieldHeader(StringResources.Category, 2));
            categoryField.Children.Add(category);
            categoryField.Children.Add(categoryOther);

            // Inquirer name
            var personField = CreateInquirerField(0, StringResources.Inquirer_Name_Person, null,
                CreateEntry(StringResources.Placeholder_Inquirer_Name_Person, "Communication.InquirerName", BindingMode.TwoWay, null));
            var organizationField = CreateInquirerField(1, StringResources.Inquirer_Name_Organization, StringResources.Placeholder_Inquirer_Name_Organization,
                CreateEntry(null, "Communication.InquirerOrganization", BindingMode.Default, null));

            var inquirerNameField = new StackLayout { Style = GetStaticResource<Style>("FieldStyle") };
            inquirerNameField.Children.Add(CreateFieldHeader(StringResources.CC_Inquirer_Name, 2));
            inquirerNameField.Children.Add(CreateBorderedGroup(new Thickness(10, 20, 0, 20), personField, organizationField));

            // Inquirer details
            var inquirerDetailsHeader = new StackLayout { Style = GetStaticResource<Style>("FieldStyle") };
            inquirerDetailsHeader.Children.Add(CreateFieldHeader(StringResources.CC_Inquirer_Details, 1));

            var phoneField = CreateInquirerField(0, StringResources.Inquirer_Phone, StringResources.Placeholder_Inquirer_Phone,
                CreateEntry(null, "Communication.InquirerPhone", BindingMode.Default, Keyboard.Telephone));
            var emailField = CreateInquirerField(1, StringResources.Inquirer_Email, StringResources.Placeholder_Inquirer_Email,
                CreateEntry(null, "Communication.InquirerEmail", BindingMode.Default, Keyboard.Email));
            var addressField = CreateInquirerField(2, StringResources.Inquirer_Address, StringResources.Placeholder_Inquirer_Address,
                CreateEntry(null, "Communication.InquirerAddress", BindingMode.Default, null));

            var inquirerDetails = CreateBorderedGroup(new Thickness(10, 20, 0, 0), phoneField, emailField, addressField);

            // Mandatory legend
            var legendGrid = new Grid { VerticalOptions = LayoutOptions.Fill };
            legendGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(12) });
            legendGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var legendCircle = new Label
            {
                FontSize = 14,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("RequiredAsteriskStyle"),
                Text = RequiredCircle,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(legendCircle, 0);
            Grid.SetRow(legendCircle, 0);
            legendGrid.Children.Add(legendCircle);

            var legendAsterisk = new Label
            {
                FontSize = 10,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = GetStaticResource<Style>("RequiredAsteriskStyle"),
                Text = RequiredAsterisk,
                TextColor = Color.White,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetColumn(legendAsterisk, 0);
            Grid.SetRow(legendAsterisk, 0);
            legendGrid.Children.Add(legendAsterisk);

            var legendAllCircumstances = CreateLegendLabel(StringResources.Mandatory_All_Circumstances);
            Grid.SetColumn(legendAllCircumstances, 1);
            Grid.SetRow(legendAllCircumstances, 0);
            legendGrid.Children.Add(legendAllCircumstances);

            var legendLayout = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 1 };
            legendLayout.Children.Add(legendGrid);
            legendLayout.Children.Add(CreateLegendLabel(StringResources.Mandatory_Initial_Submit));
            legendLayout.Children.Add(CreateLegendLabel(StringResources.Mandatory_Final_Submit));

            var legendField = new StackLayout { Style = GetStaticResource<Style>("FieldStyle") };
            legendField.Children.Add(legendLayout);

            // Actions
            backButton = CreateActionButton(StringResources.Back);
            previewButton = CreateActionButton(StringResources.Preview);
            saveDraftButton = CreateActionButton(StringResources.Save_Draft);

            var buttonLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Spacing = 15,
                Style = GetStaticResource<Style>("FieldStyle"),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            buttonLayout.Children.Add(backButton);
            buttonLayout.Children.Add(previewButton);
            buttonLayout.Children.Add(saveDraftButton);

            // Page
            var formLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 10, 10, 0),
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            formLayout.Children.Add(categoryField);
            formLayout.Children.Add(inquirerNameField);
            formLayout.Children.Add(inquirerDetailsHeader);
            formLayout.Children.Add(inquirerDetails);
            formLayout.Children.Add(legendField);
            formLayout.Children.Add(buttonLayout);

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = formLayout
            };

            var rootLayout = new StackLayout
            {
                BackgroundColor = GetStaticResource<Color>("OffWhite"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            rootLayout.Children.Add(scrollView);

            Content = rootLayout;
        }

        private T GetStaticResource<T>(string key)
        {
            object value;
            // Page resources are checked before application resources, so a page key overrides an
            // application key with the same name; the cast throws if the stored value is not a T.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            throw new KeyNotFoundException("Static resource not found: " + key);
        }

        private StackLayout CreateFieldHeader(string text, int asteriskCount)
        {
            var header = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 1 };
            header.Children.Add(new Label { Style = GetStaticResource<Style>("LabelStyle"), Text = text });
            // With asteriskCount 0 the header holds only the text label; with 2 it holds the label
            // and two markers.
            for (int i = 0; i < asteriskCount; i++)
            {
                header.Children.Add(new Label { Style = GetStaticResource<Style>("RequiredAsteriskStyle"), Text = RequiredAsterisk });
            }
            return header;
        }

        private Entry CreateEntry(string placeholder, string path, BindingMode mode, Keyboard keyboard)
        {
            var entry = new Entry { Style = GetStaticResource<Style>("EntryStyle") };
            // A null placeholder or keyboard leaves the Entry default in place.
            if (placeholder != null)
            {
                entry.Placeholder = placeholder;
            }
            if (keyboard != null)
            {
                entry.Keyboard = keyboard;
            }
            entry.SetBinding(Entry.TextProperty, path, mode);
            return entry;
        }

        private StackLayout CreateInquirerField(int row, string label, string note, Entry entry)
        {
            var field = new StackLayout { Style = GetStaticResource<Style>("FieldStyle") };
            // The row index positions the field inside the grid built by CreateBorderedGroup, so
            // it must match the order in which fields are passed there.
            Grid.SetRow(field, row);
            field.Children.Add(CreateFieldHeader(label, 0));
            if (note != null)
            {
                field.Children.Add(new Label { Style = GetStaticResource<Style>("LabelNoteStyle"), Text = note });
            }
            field.Children.Add(entry);
            return field;
        }

        private Grid CreateBorderedGroup(Thickness padding, params View[] rows)
        {
            var inner = new Grid
            {
                BackgroundColor = Color.White,
                Margin = new Thickness(1),
                Padding = padding
            };
            // Rows are not positioned here; each child keeps the row its caller set, for example
            // three fields with rows 0, 1 and 2 fill three star rows.
            foreach (var row in rows)
            {
                inner.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                inner.Children.Add(row);
            }

            var border = new Grid { BackgroundColor = Color.White };
            Grid.SetRow(border, 0);
            border.Children.Add(new BoxView { BackgroundColor = GetStaticResource<Color>("PlaceholderGray") });
            border.Children.Add(inner);

            var container = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            container.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            container.Children.Add(border);
            return container;
        }

        private Label CreateLegendLabel(string text)
        {
            return new Label
            {
                FontSize = FontTools.FontSizeSmall,
                Style = GetStaticResource<Style>("RequiredAsteriskStyle"),
                Text = text
            };
        }

        private Button CreateActionButton(string text)
        {
            // Buttons get no click handlers here.
            return new Button
            {
                Style = GetStaticResource<Style>("CcActionButtonStyle"),
                Text = text
            };
        }
    }
}
