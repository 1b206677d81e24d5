/*
 * Builds the incident preview page in code: one grid row holds a scrollable white card of
 * caption/value rows bound to Incident properties, and a busy overlay bound to IsBusy and Status
 * sits over it. Styles and colors come from page or application resources.
 */
using System.ComponentModel;

using Xamarin.Forms;

using Evnenor.MobileCore.Utility;

namespace Evnenor.Ehsip
{
    public partial class IncidentPreviewPage : IncidentPreviewPageBase
    {
        private Button closePreviewButton;

        /// <summary>
        /// The busy stack is added to the same grid row after the content, so it draws on top of
        /// the fields.
        /// </summary>
        private void InitializeComponent()
        {
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            var rootGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Fill
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var outerStack = new StackLayout
            {
                BackgroundColor = FindResource<Color>("OffWhite"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(outerStack, 0);

            var pageStack = new StackLayout
            {
                BackgroundColor = FindResource<Color>("BackgroundPage"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 15, 0, 0),
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var scrollView = new ScrollView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };

            var fieldsStack = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(10, 0, 10, 0),
                Padding = new Thickness(10, 10, 10, 0),
                Spacing = 5,
                VerticalOptions = LayoutOptions.StartAndExpand
            };

            var headerStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 1
            };

            var headerGrid = new Grid
            {
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(0),
                RowSpacing = 0
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            closePreviewButton = new Button
            {
                StyleId = "closePreviewButton",
                Style = FindResource<Style>("CloseIconStyle")
            };
            Grid.SetRow(closePreviewButton, 0);
            headerGrid.Children.Add(closePreviewButton);
            headerStack.Children.Add(headerGrid);
            fieldsStack.Children.Add(headerStack);

            AddField(fieldsStack, StringResources.Reporting_Id, "Incident.PrefixId");
            AddField(fieldsStack, StringResources.Incident_Id, "Incident.IncidentId");
            AddField(fieldsStack, StringResources.Reporters_Name, "Incident.ReporterName");
            AddField(fieldsStack, StringResources.Reporters_Email, "Incident.ReporterEmail");
            AddField(fieldsStack, StringResources.Reporters_Phone_Number, "Incident.ReporterPhone");
            AddField(fieldsStack, StringResources.Incident_Type, "Incident.selectedIncidentTypes");
            AddField(fieldsStack, StringResources.Reporting_Date_Time, "Incident.ReportingDate");
            AddField(fieldsStack, StringResources.Incident_Date_Time, "Incident.IncidentDate");
            AddField(fieldsStack, StringResources.Site, "Incident.Site.Name");
            AddField(fieldsStack, StringResources.Division, "Incident.Site.Division.Name");
            AddField(fieldsStack, StringResources.City_Country, "Incident.City.Name");
            AddField(fieldsStack, StringResources.Department, "Incident.Department.Name");
            AddField(fieldsStack, StringResources.Workcell, "Incident.Workcell");
            AddField(fieldsStack, StringResources.Location, "Incident.Location.Name");
            AddField(fieldsStack, StringResources.Exact_Location_Details, "Incident.LocationDetails");
            AddField(fieldsStack, StringResources.Description, "Incident.Description");
            AddField(fieldsStack, StringResources.Witnesses, "Incident.Witnesses");

            scrollView.Content = fieldsStack;
            pageStack.Children.Add(scrollView);
            outerStack.Children.Add(pageStack);
            rootGrid.Children.Add(outerStack);

            var busyStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(busyStack, 0);
            busyStack.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");

            var busyIndicator = new ActivityIndicator
            {
                Color = Color.Black
            };
            busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            busyStack.Children.Add(busyIndicator);

            var statusLabel = new Label
            {
                FontFamily = "Quicksand-Regular",
                FontSize = FontTools.FontSizeMedium,
                TextColor = Color.Black
            };
            statusLabel.SetBinding(Label.TextProperty, "Status");
            busyStack.Children.Add(statusLabel);

            rootGrid.Children.Add(busyStack);

            Content = rootGrid;
        }

        private void AddField(StackLayout parent, string caption, string bindingPath)
        {
            var fieldStack = new StackLayout
            {
                Style = FindResource<Style>("FieldStyle")
            };

            var captionLabel = new Label
            {
                Style = FindResource<Style>("LabelStyle"),
                Text = caption
            };
            fieldStack.Children.Add(captionLabel);

            var valueLabel = new Label
            {
                Style = FindResource<Style>("LabelNoteStyle")
            };
            // The path resolves against the page's BindingContext, which this code never sets.
            valueLabel.SetBinding(Label.TextProperty, bindingPath);
            fieldStack.Children.Add(valueLabel);

            parent.Children.Add(fieldStack);
        }

        private T FindResource<T>(string key)
        {
            object value;
            // Page resources are searched before application resources, so a page-level key
            // overrides an application one.
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return (T)value;
            }
            // An unknown key gives default, such as a null Style or a transparent Color.
            return default(T);
        }
    }
}
