/*
 * Runs an anonymous incident report form that is hidden behind a captcha until the view model
 * authenticates the entered code. Once authenticated, the page loads the data, resets the pickers
 * and removes the cover views. The site, city and incident-type controls then steer each other:
 * site index 1 shows the city picker and disables good-catch types, and a city with exactly one
 * site selects that site. Photos from the camera or gallery go into ViewModel.Attachments, where
 * an add prompt item hides once ten images are present. Submitting combines the validator's rules
 * with manual checks before calling SubmitReport and popping the modal page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Evnenor.Ehsip;
using Evnenor.Ehsip.Controls;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Tools;
using Evnenor.MobileCore.Validation;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using SkiaSharp.Extended.Svg;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class AnonymousIncidentPage : AnonymousIncidentPageBase
    {
        /// <summary>
        /// Holds the rules added in WireUpValidators; ReportButton_Clicked runs Validate, then
        /// reads IsValid and the formatted error text from it.
        /// </summary>
        private readonly FormValidator _validator = new FormValidator();

        public AnonymousIncidentPage()
        {
            InitializeComponent();
            // The list templates are built in code from the page's cell factories rather than
            // declared in XAML.
            incidentTypesList.GroupHeaderTemplate = new DataTemplate(CreateLongNameCell);
            incidentTypesList.ItemTemplate = new DataTemplate(CreateEntityCell);
            // The selector gets one template for the add-new prompt item and one for image
            // attachments.
            BindableLayout.SetItemTemplateSelector(attachments, new AttachmentTemplateSelector { NewAttachmentTemplate = new DataTemplate(CreateNewAttachmentItem), ImageAttachmentTemplate = new DataTemplate(CreateAttachmentItem) });

            submitReportView.AssignTapGesture(ReportButton_Clicked);
            discardReportView.AssignTapGesture(DiscardButton_Clicked);
            reportIncidentHeader.AssignTapGesture(ReportHeader_Clicked);
            captchaButton.Clicked += CaptchaButton_Clicked;
            site.SelectedIndexChanged += SitePicker_Changed;
            cityCountry.SelectedIndexChanged += CityCountryPicker_Changed;
            incidentTypesList.ItemAppearing += IncidentTypesList_ItemAppearing;
            // Witnesses and location detail use LimitText's default limit of 100 characters.
            witnesses.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender);
            locationDetail.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender);
            captchaEntry.TextChanged += (object sender, TextChangedEventArgs args) => CaptchaTextChanged(sender);
            reportersName.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 100);
            reportersEmail.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 160);
            reportersPhone.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 20);
            workcell.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 65);
            // The date picker cannot go past the moment the page was built; the time of day is
            // checked against the clock separately on submit.
            incidentDate.MaximumDate = DateTime.Now;
            WireUpValidators();

            // Keeps the add prompt's visibility in step with every addition and removal of an
            // attachment.
            ViewModel.Attachments.CollectionChanged += Attachments_CollectionChanged;
        }

        /// <summary>
        /// First throws unless the collection holds an AddNewPromptAttachment, so one must stay in
        /// it. For example, 10 images hide the prompt, and deleting one leaves 9, which shows it
        /// again.
        /// </summary>
        private void Attachments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ((ViewModel.Attachments.First(x => x is AddNewPromptAttachment)) as AddNewPromptAttachment).IsVisible = ViewModel.Attachments.Where(x => x is ImageAttachment).Count() < 10;
        }

        /// <summary>
        /// Fetches the first captcha as soon as the page has loaded, because the form stays covered
        /// until it is solved.
        /// </summary>
        protected async override void OnLoaded()
        {
            base.OnLoaded();
            await ViewModel.RefreshCaptcha();
        }

        private void IncidentTypesList_ItemAppearing(object sender, EventArgs e)
        {
            if (ViewModel.IncidentTypes != null)
            {
                // Sizes the list to show every row, so it needs no scrolling of its own inside the
                // form's scroll view. For example, 5 types at a row height of 60 give 5 * 60 + 60
                // = 360.
                incidentTypesList.HeightRequest = (ViewModel.IncidentTypes.Count * incidentTypesList.RowHeight) + 60;
            }
        }

        /// <summary>
        /// Drops only the last character when the text is too long. Setting entry.Text raises
        /// TextChanged again, so repeated calls trim until the limit is met. For example, 103
        /// pasted characters against a limit of 100 go to 102, 101 and then 100.
        /// </summary>
        void LimitText(object sender, int maxlength = 100)
        {
            if (!(sender is Entry entry))
            {
                return;
            }

            var text = entry.Text;
            if (text != null && text.Length > maxlength)
            {
                text = text.Remove(text.Length - 1);
                entry.Text = text;
            }
        }

        /// <summary>
        /// Returns true when the description holds any character outside printable ASCII (space
        /// through tilde), such as a newline or an accented letter; a null description gives false.
        /// </summary>
        private bool InvalidEnglish()
        {
            if (description.Text == null)
            {
                return false;
            }
            return Regex.Match(description.Text.ToString(), @"[^ -~]").Success;
        }

        private void CaptchaTextChanged(object sender)
        {
            if (!(sender is Entry captcha))
            {
                return;
            }
            // Upper-casing reassigns Text, which raises this handler again; the second pass
            // changes nothing.
            captcha.Text = captcha.Text?.ToUpper();
            // The captcha is taken to be five characters, so the button is enabled only at exactly
            // that length.
            captchaButton.IsEnabled = captcha.Text?.Length == 5;
        }

        /// <summary>
        /// The button is disabled while the attempt runs so it cannot be sent twice, and it is
        /// re-enabled on both outcomes.
        /// </summary>
        private async void CaptchaButton_Clicked(object sender, EventArgs e)
        {
            captchaButton.IsEnabled = false;

            if (await ViewModel.Authenticate())
            {
                await ViewModel.LoadData();
                // The chained assignment runs right to left, so site is set to 0 first and
                // cityCountry last. The site and city handlers fire here, which hides the city
                // picker and re-enables every incident type.
                cityCountry.SelectedIndex = department.SelectedIndex = location.SelectedIndex = site.SelectedIndex = 0;
                // The cover label, the cover and the captcha layout are removed on the main
                // thread, which lets the form underneath take input.
                Device.BeginInvokeOnMainThread(() => formGrid.Children.Remove(coverLabel));
                Device.BeginInvokeOnMainThread(() => formGrid.Children.Remove(formCover));
                Device.BeginInvokeOnMainThread(() => formGrid.Children.Remove(captchaLayout));
                await formScroll.FadeTo(1, 250);
            }
            else
            {
                // A failed code gets a fresh captcha so the next attempt is made against a new
                // image.
                await ViewModel.RefreshCaptcha();
            }

            captchaButton.IsEnabled = true;
        }

        /// <summary>
        /// Covers the email format and four required fields. The incident type, the city and the
        /// other-department text are checked by hand in ReportButton_Clicked.
        /// </summary>
        private void WireUpValidators()
        {
            _validator.RuleFor(reportersEmail).EmailAddress(StringResources.IR_Email_Validation_Invalid);
            _validator.RuleFor(site).Required(StringResources.IR_Validation_Required, StringResources.IR_Site);
            _validator.RuleFor(location).Required(StringResources.IR_Validation_Required, StringResources.IR_Incident_Location);
            _validator.RuleFor(locationDetail).Required(StringResources.IR_Validation_Required, StringResources.IR_Exact_Location_Details);
            _validator.RuleFor(description).Required(StringResources.IR_Validation_Required, StringResources.IR_Incident_Description);
        }

        /// <summary>
        /// Looks up the tapped type by Id in IncidentTypes, and flips both that entry and the
        /// tapped grouped item. When the result is a selection, every other type in both
        /// collections is cleared, so at most one type is selected. Tapping the selected type again
        /// leaves none selected, and a disabled type ignores the tap.
        /// </summary>
        public void incidentTypesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            var groupSelectedItem = e.Item as SelectableEntity<IncidentType>;
            var incidentType = ViewModel.IncidentTypes.FirstOrDefault(x => x.Entity.Id == groupSelectedItem.Entity.Id);
            if (incidentType != null && incidentType.IsEnabled == true)
            {
                incidentType.IsSelected = !incidentType.IsSelected;
                groupSelectedItem.IsSelected = !groupSelectedItem.IsSelected;

                if (incidentType.IsSelected)
                {
                    for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
                    {
                        if (ViewModel.IncidentTypes[i].Entity.Id != incidentType.Entity.Id)
                        {
                            ViewModel.IncidentTypes[i].IsSelected = false;
                        }
                    }
                    for (int idx = 0; idx < ViewModel.IncidentGrouped.Count; idx++)
                    {
                        foreach (SelectableEntity<IncidentType> item in ViewModel.IncidentGrouped[idx])
                        {
                            if (item.Entity.Id != incidentType.Entity.Id)
                            {
                                item.IsSelected = false;
                            }
                        }
                    }
                }
            }
            (sender as ListView).SelectedItem = null;
        }

        /// <summary>
        /// Starts by hiding the city picker and re-enabling every type in both collections, so no
        /// state is left over from the previous site.
        /// </summary>
        private void SitePicker_Changed(object sender, EventArgs e)
        {
            cityCountryLayout.IsVisible = false;
            // Setting the city index to 0 raises CityCountryPicker_Changed.
            cityCountry.SelectedIndex = 0;
            for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
            {
                ViewModel.IncidentTypes[i].IsEnabled = true;
            }
            for (int idx = 0; idx < ViewModel.IncidentGrouped.Count; idx++)
            {
                foreach (SelectableEntity<IncidentType> item in ViewModel.IncidentGrouped[idx])
                {
                    item.IsEnabled = true;
                }
            }

            // Only the site at index 1 needs a city. For that site, good-catch types are
            // deselected and disabled in both collections so they cannot be submitted.
            if (site.SelectedIndex == 1)
            {
                cityCountryLayout.IsVisible = true;
                for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
                {
                    if (ViewModel.IncidentTypes[i].Entity.IsGoodCatch == true)
                    {
                        ViewModel.IncidentTypes[i].IsSelected = false;
                        ViewModel.IncidentTypes[i].IsEnabled = false;
                    }
                }
                for (int idx = 0; idx < ViewModel.IncidentGrouped.Count; idx++)
                {
                    foreach (SelectableEntity<IncidentType> item in ViewModel.IncidentGrouped[idx])
                    {
                        if (item.Entity.IsGoodCatch == true)
                        {
                            item.IsSelected = false;
                            item.IsEnabled = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs only when the chosen city lists exactly one site id. For example, SiteIds [7] with
        /// site 7 at index 3 selects index 3. An id that is not found gives IndexOf -1, which falls
        /// back to 0. Changing the site raises SitePicker_Changed, which resets this picker to 0.
        /// </summary>
        private void CityCountryPicker_Changed(object sender, EventArgs e)
        {
            if (ViewModel.Incident != null && ViewModel.Incident.City != null && ViewModel.Incident.City.SiteIds != null && ViewModel.Incident.City.SiteIds.Count == 1)
            {
                var siteItem = ViewModel.Sites.FirstOrDefault(x => x.Id == ViewModel.Incident.City.SiteIds[0]);
                var siteIndex = ViewModel.Sites.IndexOf(siteItem);
                site.SelectedIndex = siteIndex > 0 ? siteIndex : 0;
            }
        }

        /// <summary>
        /// Dims the form while validating and submitting, and restores it at the end on every path.
        /// </summary>
        private async void ReportButton_Clicked(object sender, EventArgs e)
        {
            await formLayout.FadeTo(0.1, 250);

            // Collects the manual check failures, one per line, for example the type line followed
            // by "\n" and the city line when both are missing.
            string genericMessage = string.Empty;
            _validator.Validate();

            if (ViewModel.IncidentTypes.FirstOrDefault(obj => obj.IsSelected) == null)
            {
                genericMessage = string.Format(StringResources.IR_Validation_Required, StringResources.IR_Incident_Type);
            }

            if (site.SelectedIndex == 1 && cityCountry.SelectedIndex == 0)
            {
                genericMessage = genericMessage + "\n" + string.Format(StringResources.IR_Validation_Required, StringResources.IR_City_Country);
            }

            // The free-text department is required only when the chosen department is the "other"
            // entry; a null department skips the check.
            if ((ViewModel.Incident.Department?.IsOther ?? false) && string.IsNullOrWhiteSpace(ViewModel.Incident.DepartmentOther))
            {
                genericMessage = genericMessage + "\n" + string.Format(StringResources.IR_Validation_Required, StringResources.IR_Department);
            }

            // An empty genericMessage means every manual check passed.
            if (_validator.IsValid && genericMessage == string.Empty)
            {
                // Adds the time-of-day span to the date at midnight. For example, today plus 14:30
                // is today at 14:30, which is rejected if it is still later than now.
                if ((ViewModel.Incident.IncidentDate.Date + ViewModel.Incident.Time) > DateTime.Now)
                {
                    await DisplayAlert(StringResources.IR_Report_Incident, string.Format(StringResources.IR_Validation_Date_Time_Future, StringResources.IR_Incident_Date_Time), StringResources.IR_OK);
                }
                else
                {
                    // A false result from SubmitReport leaves the page open with its data so the
                    // user is told to contact an administrator.
                    if (await ViewModel.SubmitReport())
                    {
                        await DisplayAlert(StringResources.IR_Report_Incident, StringResources.IR_Report_Incident_Successfully, StringResources.OK);
                        await Navigation.PopModalAsync();
                    }
                    else
                    {
                        await DisplayAlert(StringResources.IR_Report_Incident, StringResources.Please_Contact_Administrator, StringResources.OK);
                    }
                }
            }
            else
            {
                // Shows the manual failures first and then the validator's messages.
                await DisplayAlert(StringResources.EHSIP, genericMessage + "\n" + _validator.GetFormattedErrorMessage(), StringResources.IR_OK);
            }
            await formLayout.FadeTo(1, 250);
        }

        private async void DiscardButton_Clicked(object sender, EventArgs e)
        {
            await formLayout.FadeTo(0.1, 250);
            // The page is popped only after the user confirms; cancelling restores the form.
            if (await DisplayAlert(StringResources.EHSIP, StringResources.IR_Discard_Confirm_Message, StringResources.IR_Confirm, StringResources.IR_Cancel))
            {
                await Navigation.PopModalAsync();
            }
            await formLayout.FadeTo(1, 250);
        }

        private async void ReportHeader_Clicked(object sender, EventArgs e)
        {
            // Pops the modal; the popped page is then in no stack.
            await Navigation.PopModalAsync();
        }

        private void DeleteAttachmentItem_Tapped(object sender, EventArgs e)
        {
            // The delete icon's parent is the item view, so its BindingContext is the attachment
            // to remove. The removal raises Attachments_CollectionChanged.
            var attachment = ((View)sender).Parent.BindingContext as IAttachment;
            ViewModel.Attachments.Remove(attachment);
        }

        /// <summary>
        /// Checks each permission and requests only the ones not yet granted. The request results
        /// overwrite those entries, and the method returns true only if every permission ends up
        /// granted. A duplicate permission makes Dictionary.Add throw, and an empty list returns
        /// true.
        /// </summary>
        private async Task<bool> RequestUserPermissionsAsync(params Permission[] permissions)
        {
            Dictionary<Permission, PermissionStatus> permissionStatus = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission permission in permissions)
            {
                permissionStatus.Add(permission, await CrossPermissions.Current.CheckPermissionStatusAsync(permission));
            }

            if (permissionStatus.Any(x => x.Value != PermissionStatus.Granted))
            {
                var results = await CrossPermissions.Current.RequestPermissionsAsync(permissionStatus.Where(x => x.Value != PermissionStatus.Granted).Select(x => x.Key).ToArray());
                foreach (var item in results)
                {
                    permissionStatus[item.Key] = item.Value;
                }
            }
            return permissionStatus.All(x => x.Value == PermissionStatus.Granted);
        }

        private async void NewAttachmentItem_Tapped(object sender, EventArgs e)
        {
            // A null or unrecognised choice matches neither branch below, so nothing happens.
            string action = await DisplayActionSheet(StringResources.IR_Attachment_Source_Prompt, StringResources.IR_Cancel, null, StringResources.IR_Attachment_Source_Camera, StringResources.IR_Attachment_Source_Photo);
            if (action == StringResources.IR_Cancel)
            {
                return;
            }

            if (action == StringResources.IR_Attachment_Source_Camera)
            {
                bool isPermitted = true;
                // Android asks only for storage, and iOS asks for camera and photos. Other
                // platforms skip the request and are treated as permitted.
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    isPermitted = await RequestUserPermissionsAsync(Permission.Storage);
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    isPermitted = await RequestUserPermissionsAsync(Permission.Camera, Permission.Photos);
                }

                if (!isPermitted)
                {
                    await DisplayAlert("Permission Denied", "Unable to take photos", "OK");
                    return;
                }

                // The longer side is capped at 1280 pixels, and the photo is also saved to the
                // album under the "EHSIP" directory.
                StoreCameraMediaOptions options = new StoreCameraMediaOptions()
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1280,
                    SaveMetaData = true,
                    SaveToAlbum = true,
                    Directory = "EHSIP"
                };

                MediaFile file = await CrossMedia.Current.TakePhotoAsync(options);

                // A null file means the capture was cancelled, so no attachment is added.
                if (file == null)
                    return;

                // The rotated stream is taken before the MediaFile is disposed on the next line.
                ImageAttachment newAttachment = new ImageAttachment
                {
                    Stream = file.GetStreamWithImageRotatedForExternalStorage()
                };
                file.Dispose();

                ViewModel.Attachments.Add(newAttachment);
            }
            else if (action == StringResources.IR_Attachment_Source_Photo)
            {
                var isPermitted = true;
                if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android)
                {
                    isPermitted = await RequestUserPermissionsAsync(Permission.Storage);
                }
                else if (Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.iOS)
                {
                    // On iOS only gallery access is requested for picking, with no camera access.
                    isPermitted = await RequestUserPermissionsAsync(Permission.Photos);
                }

                if (!isPermitted)
                {
                    await DisplayAlert("Permission Denied", "Unable to pick photos", "OK");
                    return;
                }

                // Picked photos get the same 1280-pixel cap but are not saved again to the album.
                var pickOptions = new PickMediaOptions()
                {
                    PhotoSize = PhotoSize.MaxWidthHeight,
                    MaxWidthHeight = 1280,
                    SaveMetaData = true
                };

                var file = await CrossMedia.Current.PickPhotoAsync(pickOptions);

                if (file == null)
                    return;

                ImageAttachment newAttachment = new ImageAttachment
                {
                    Stream = file.GetStreamWithImageRotatedForExternalStorage()
                };
                file.Dispose();

                ViewModel.Attachments.Add(newAttachment);
            }
        }

        /// <summary>
        /// Draws the delete badge: a translucent black circle with a white close icon. The badge
        /// uses the smaller canvas side, so on a non-square canvas it sits in the top-left square.
        /// </summary>
        private void DeleteAttachmentIcon_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            int width = e.Info.Width;
            int height = e.Info.Height;
            SKCanvas canvas = e.Surface.Canvas;
            canvas.Clear();

            var smallerDimension = Math.Min(width, height);
            var center = smallerDimension / 2;

            using SKPaint paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = SKColor.Parse("#66000000"),
                IsAntialias = true
            };

            canvas.DrawCircle(center, center, center, paint);

            // The SVG is loaded from the embedded resource again on every paint.
            SKSvg svg = new SKSvg();
            using System.IO.Stream stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("Evnenor.Ehsip.close-white-24px.svg");
            svg.Load(stream);

            // The icon fills 75% of the side. Shifting it by half of the remaining 25% centres it.
            // For example, on a 40 px canvas the icon is 30 px wide and offset by 5 px on each
            // axis.
            float maxIconDimension = smallerDimension * 0.75f;
            var sourceBounds = svg.Picture.CullRect;
            var sourceMaxDimension = Math.Max(sourceBounds.Width, sourceBounds.Height);
            // One scale factor for both axes keeps the icon's aspect ratio. For example, a 24-unit
            // source drawn at 30 px scales by 1.25.
            var iconMatrixScale = maxIconDimension / sourceMaxDimension;

            SKMatrix iconMatrix = SKMatrix.MakeScale(iconMatrixScale, iconMatrixScale);

            iconMatrix.TransX = (smallerDimension * 0.25f) / 2;
            iconMatrix.TransY = (smallerDimension * 0.25f) / 2;
            canvas.DrawPicture(svg.Picture, ref iconMatrix);
        }

        /// <summary>
        /// Clears the free-text department whenever the selection is not an "other" department, so
        /// stale text is not submitted; ReportButton_Clicked requires the text only for such a
        /// department.
        /// </summary>
        private void Department_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!((sender as Picker).SelectedItem is Department item) || !item.IsOther)
            {
                ViewModel.Incident.DepartmentOther = string.Empty;
            }
        }
    }
}
