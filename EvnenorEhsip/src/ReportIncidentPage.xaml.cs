/*
 * Drives a form for reporting an incident: the constructor builds list and attachment templates,
 * limits entry lengths, registers validation rules and hooks picker and list events, and OnLoaded
 * fills the pickers once the view model has loaded its data. Choosing a site resets the
 * city/country picker and enables or disables incident types, while a city with a single site sets
 * the site picker back, so the two pickers' handlers can trigger each other. Submitting combines
 * the rule validator's errors with hand-written checks before the view model sends the report, and
 * attachment handlers add camera or gallery photos through permission prompts.
 */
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
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
	public partial class ReportIncidentPage : ReportIncidentPageBase
	{
		/// <summary>
		/// Rules are registered once in WireUpValidators; ReportButton_Clicked then calls Validate
		/// before reading IsValid and GetFormattedErrorMessage.
		/// </summary>
		private FormValidator _validator = new FormValidator();

		public ReportIncidentPage() : base()
		{
			InitializeComponent();
			incidentTypesList.ItemTemplate = new DataTemplate(CreateSelectableItemCell);
			incidentTypesList.GroupHeaderTemplate = CreateLongNameItemTemplate();
			// Attachments use one template for the add prompt item and another for image items.
			BindableLayout.SetItemTemplateSelector(attachments, new AttachmentTemplateSelector { NewAttachmentTemplate = new DataTemplate(CreateNewAttachmentItem), ImageAttachmentTemplate = CreateAttachmentItemTemplate() });
			Title = StringResources.IR_Report_Incident;

			submitReportView.AssignTapGesture(ReportButton_Clicked);
			discardReportView.AssignTapGesture(DiscardButton_Clicked);

			site.SelectedIndexChanged += SitePicker_Changed;
			cityCountry.SelectedIndexChanged += CityCountryPicker_Changed;
			incidentTypesList.ItemAppearing += IncidentTypesList_ItemAppearing;

			witnesses.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 100);
			locationDetail.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 100);
			description.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 1500);
			reportersName.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 100);
			reportersEmail.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 160);
			reportersPhone.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 20);
			workcell.TextChanged += (object sender, TextChangedEventArgs args) => LimitText(sender, 65);

			// Only the calendar date is bounded here, at construction time; a future time on
			// today's date is rejected on submit instead.
			incidentDate.MaximumDate = DateTime.Now;

			WireUpValidators();

			ViewModel.Attachments.CollectionChanged += Attachments_CollectionChanged;
		}

		/// <summary>
		/// Shows the add prompt only while there are fewer than 10 image attachments: with 9 images
		/// it stays visible, adding the tenth hides it, and deleting one shows it again. First()
		/// requires an AddNewPromptAttachment to be in the collection.
		/// </summary>
		private void Attachments_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			(ViewModel.Attachments.Where(x => x is AddNewPromptAttachment).First() as AddNewPromptAttachment).IsVisible = (ViewModel.Attachments.Where(x => x is ImageAttachment).Count() < 10);
		}

		private void WireUpValidators()
		{
			_validator.RuleFor(reportersEmail)
				.EmailAddress(StringResources.IR_Email_Validation_Invalid);

			_validator.RuleFor(site)
				.Required(StringResources.IR_Validation_Required, StringResources.IR_Site);

			_validator.RuleFor(location)
				.Required(StringResources.IR_Validation_Required, StringResources.IR_Incident_Location);
			_validator.RuleFor(locationDetail)
				.Required(StringResources.IR_Validation_Required, StringResources.IR_Exact_Location_Details);

			_validator.RuleFor(description)
				.Required(StringResources.IR_Validation_Required, StringResources.IR_Incident_Description);
		}

		protected override async void OnLoaded()
		{
			base.OnLoaded();

			// The data must be loaded before any SelectedIndex is set, or the pickers have no
			// items to select.
			await ViewModel.LoadData();

			cityCountry.SelectedIndex = 0;
			department.SelectedIndex = 0;
			location.SelectedIndex = 0;

			//autofills
			if (ViewModel.Incident != null)
			{
				if (ViewModel.Incident.Site != null)
				{
					var site = ViewModel.Sites.FirstOrDefault(x => x.Id == ViewModel.Incident.Site.Id);
					var index = ViewModel.Sites.IndexOf(site);
					// IndexOf gives -1 when no site matches the incident's site, so an unknown
					// site falls back to index 0. Setting the index raises SitePicker_Changed.
					this.site.SelectedIndex = index > 0 ? index : 0;
				}
				else
				{
					this.site.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Incident types exist twice, in the flat IncidentTypes list and in the grouped lists, as
		/// separate objects matched by Entity.Id; both copies are toggled. Selecting one clears
		/// every other item in both collections, so at most one type is selected. Disabled types
		/// ignore taps.
		/// </summary>
		public void incidentTypesList_ItemTapped(object sender, ItemTappedEventArgs e)
		{
			SelectableEntity<IncidentType> groupSelectedItem = e.Item as SelectableEntity<IncidentType>;
			SelectableEntity<IncidentType> selectedItem = ViewModel.IncidentTypes.FirstOrDefault(x => x.Entity.Id == groupSelectedItem.Entity.Id);

			if (selectedItem != null && selectedItem.IsEnabled)
			{
				selectedItem.IsSelected = !selectedItem.IsSelected;
				groupSelectedItem.IsSelected = !groupSelectedItem.IsSelected;

				if (selectedItem.IsSelected)
				{
					//Deselect any selection
					for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
					{
						if (ViewModel.IncidentTypes[i].Entity.Id != selectedItem.Entity.Id)
						{
							ViewModel.IncidentTypes[i].IsSelected = false;
						}
					}
					for (int j = 0; j < ViewModel.IncidentGrouped.Count; j++)
					{
						foreach (var item in ViewModel.IncidentGrouped[j])
						{
							if (item.Entity.Id != selectedItem.Entity.Id)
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
		/// Every type is re-enabled before site index 1 is checked, so moving away from that site
		/// restores the Good Catch types that it disabled. Resetting the city/country picker to 0
		/// can raise CityCountryPicker_Changed, which may set the site picker again.
		/// </summary>
		private void SitePicker_Changed(object sender, System.EventArgs e)
		{
			cityCountryLayout.IsVisible = false;
			cityCountry.SelectedIndex = 0;

			//Restore all incident items status
			for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
			{
				ViewModel.IncidentTypes[i].IsEnabled = true;
			}
			for (int j = 0; j < ViewModel.IncidentGrouped.Count; j++)
			{
				foreach (var item in ViewModel.IncidentGrouped[j])
				{
					item.IsEnabled = true;
				}
			}

			// Site index 1 is the only choice that shows the city/country picker and is the case
			// ReportButton_Clicked checks for a city/country selection.
			if (site.SelectedIndex == 1)
			{
				cityCountryLayout.IsVisible = true;

				//Disable 'Good Catch' incident types
				for (int i = 0; i < ViewModel.IncidentTypes.Count; i++)
				{
					if (ViewModel.IncidentTypes[i].Entity.IsGoodCatch)
					{
						ViewModel.IncidentTypes[i].IsSelected = false;
						ViewModel.IncidentTypes[i].IsEnabled = false;
					}
				}
				for (int j = 0; j < ViewModel.IncidentGrouped.Count; j++)
				{
					foreach (var item in ViewModel.IncidentGrouped[j])
					{
						if (item.Entity.IsGoodCatch)
						{
							item.IsSelected = false;
							item.IsEnabled = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// When the incident's city belongs to exactly one site id, the site picker moves to that
		/// site; an id not found in Sites gives -1 and selects index 0.
		/// </summary>
		private void CityCountryPicker_Changed(object sender, EventArgs e)
		{
			if (ViewModel.Incident != null && ViewModel.Incident.City != null && ViewModel.Incident.City.SiteIds != null && ViewModel.Incident.City.SiteIds.Count == 1)
			{
				var site = ViewModel.Sites.FirstOrDefault(x => x.Id == ViewModel.Incident.City.SiteIds[0]);
				var index = ViewModel.Sites.IndexOf(site);
				this.site.SelectedIndex = index > 0 ? index : 0;
			}
		}

		private void IncidentTypesList_ItemAppearing(object sender, EventArgs e)
		{
			if (ViewModel.IncidentTypes != null)
			{
				// Sizes the list to show every row at once, e.g. 8 types with a RowHeight of 44
				// give 8 * 44 + 60 = 412. Only the flat type count is used.
				incidentTypesList.HeightRequest = ViewModel.IncidentTypes.Count * incidentTypesList.RowHeight + 60; //Header + margins
			}
		}

		/// <summary>
		/// Drops the final character whenever the text is longer than maxlength. Setting Text
		/// raises TextChanged again, so pasted text that is too long is cut one character per call:
		/// with a limit of 20, 22 characters become 21, then 20, and then it stops.
		/// </summary>
		private void LimitText(object sender, int maxlength = 100)
		{
			Entry v = sender as Entry;
			if (v != null)
			{
				var newText = v.Text;
				if (newText.Length > maxlength)
				{
					newText = newText.Remove(newText.Length - 1);
					v.Text = newText;
				}
			}
		}
		/// <summary>
		/// The pattern matches any character outside printable ASCII, space through tilde, such as
		/// a line break or an accented letter. Returns false when the description is null.
		/// </summary>
		private bool InvalidEnglish()
		{

			var pattern = "[^ -~]";
			var input = description.Text;
			if (input == null)
				return false;
			var m = Regex.Match(input.ToString(), pattern);
			return m.Success;
		}
		/// <summary>
		/// The form is dimmed while it works and restored at the end, since every branch reaches
		/// the final FadeTo. Messages from the hand-written checks are joined with line breaks, and
		/// only a fully empty message together with a valid validator lets the report go ahead.
		/// </summary>
		private async void ReportButton_Clicked(object sender, EventArgs e)
		{
			await formLayout.FadeTo(0.1);

			var validationMessage = string.Empty;

			_validator.Validate();

			if (ViewModel.IncidentTypes.FirstOrDefault(obj => obj.IsSelected) == null)
			{
				validationMessage = string.Format(StringResources.IR_Validation_Required, StringResources.IR_Incident_Type);
			}

			if (this.site.SelectedIndex == 1 && cityCountry.SelectedIndex == 0)
			{
				validationMessage = validationMessage + "\n" + string.Format(StringResources.IR_Validation_Required, StringResources.IR_City_Country);
			}

			// The null-conditional makes a missing department count as not Other.
			if ((ViewModel.Incident.Department?.IsOther == true) && string.IsNullOrWhiteSpace(ViewModel.Incident.DepartmentOther))
			{
				validationMessage = validationMessage + "\n" + string.Format(StringResources.IR_Validation_Required, StringResources.IR_Department);
			}

			if (_validator.IsValid && validationMessage == string.Empty)
			{

				//Validate Date and Time
				if (ViewModel.Incident.IncidentDate.Date + ViewModel.Incident.Time > DateTime.Now)
				{
					await DisplayAlert(StringResources.IR_Report_Incident, string.Format(StringResources.IR_Validation_Date_Time_Future, StringResources.IR_Incident_Date_Time), StringResources.IR_OK);
				}
				else
				{
					if (await ViewModel.SubmitReport())
					{
						await DisplayAlert(StringResources.IR_Report_Incident, StringResources.IR_Report_Incident_Successfully, StringResources.OK);
						// Replacing MainPage discards this page together with its form state.
						App.Current.MainPage = new MainPage();
					}
					else
					{
						await DisplayAlert(StringResources.IR_Report_Incident, StringResources.Please_Contact_Administrator, StringResources.OK);
					}
				}
			}
			else
			{
				validationMessage = validationMessage + "\n" + _validator.GetFormattedErrorMessage();
				await DisplayAlert(StringResources.EHSIP, validationMessage, StringResources.IR_OK);
			}
			await formLayout.FadeTo(1);
		}

		private async void DiscardButton_Clicked(object sender, EventArgs e)
		{
			await formLayout.FadeTo(0.1);
			// DisplayAlert returns true only for the confirm button; on cancel the form stays as
			// it is and its opacity is restored.
			bool result = await DisplayAlert(StringResources.EHSIP, StringResources.IR_Discard_Confirm_Message, StringResources.IR_Confirm, StringResources.IR_Cancel);
			if (result)
			{
				App.Current.MainPage = new MainPage();
			}
			await formLayout.FadeTo(1);
		}

		private void DeleteAttachmentItem_Tapped(object sender, EventArgs e)
		{
			// Expects the delete control to sit directly inside the attachment item, whose
			// BindingContext is the attachment to remove.
			var attachmentItem = (sender as View).Parent.BindingContext as IAttachment;
			ViewModel.Attachments.Remove(attachmentItem);
		}

		/// <summary>
		/// Checks each permission, asks in one request only for those not yet granted, merges the
		/// answers and returns true only if all are granted. No arguments give true; passing the
		/// same permission twice throws from Dictionary.Add.
		/// </summary>
		private async Task<bool> RequestUserPermissionsAsync(params Permission[] permissions)
		{
			Dictionary<Permission, PermissionStatus> permissionStatus = new Dictionary<Permission, PermissionStatus>();
			foreach (var p in permissions)
			{
				permissionStatus.Add(p, (await CrossPermissions.Current.CheckPermissionStatusAsync(p)));
			}

			if (permissionStatus.Any(x => x.Value != PermissionStatus.Granted))
			{
				var unauthorizedPermissions = permissionStatus.Where(x => x.Value != PermissionStatus.Granted).Select(x => x.Key).ToArray();
				var results = await CrossPermissions.Current.RequestPermissionsAsync(unauthorizedPermissions);
				foreach (var r in results)
				{
					permissionStatus[r.Key] = r.Value;
				}
			}

			return permissionStatus.All(x => x.Value == PermissionStatus.Granted);
		}

		private async void NewAttachmentItem_Tapped(object sender, EventArgs e)
		{
			// Any result other than the three listed options, such as a dismissed sheet, matches
			// no branch and nothing happens.
			var source = await DisplayActionSheet(StringResources.IR_Attachment_Source_Prompt, StringResources.IR_Cancel, null, StringResources.IR_Attachment_Source_Camera, StringResources.IR_Attachment_Source_Photo);
			if (source == StringResources.IR_Cancel)
			{
				return;
			}
			else if (source == StringResources.IR_Attachment_Source_Camera)
			{
				var PermissionsGranted = true;

				// Android asks for storage and iOS for camera plus photos; on any other platform
				// no permission is requested and the capture goes ahead.
				if (Device.RuntimePlatform == Device.Android)
				{
					PermissionsGranted = await RequestUserPermissionsAsync(Permission.Storage);
				}
				else if (Device.RuntimePlatform == Device.iOS)
				{
					PermissionsGranted = await RequestUserPermissionsAsync(Permission.Camera, Permission.Photos);
				}

				if (!PermissionsGranted)
				{
					await DisplayAlert("Permission Denied", "Unable to take photos", "OK");
					return;
				}

				// The photo is resized so that its longer side is at most 1280 pixels, keeps its
				// metadata and is also saved to the device album.
				var options = new StoreCameraMediaOptions
				{
					Directory = "EHSIP",
					PhotoSize = PhotoSize.MaxWidthHeight,
					MaxWidthHeight = 1280,
					SaveMetaData = true, //Preserve EXIF data
					SaveToAlbum = true
				};

				var result = await CrossMedia.Current.TakePhotoAsync(options);
				if (result == null)
				{
					return;
				}

				// The rotated stream is taken before the media file is disposed, and adding it to
				// Attachments runs the prompt-visibility check.
				var imageAttachment = new ImageAttachment()
				{
					Stream = result.GetStreamWithImageRotatedForExternalStorage()
				};
				result.Dispose();

				ViewModel.Attachments.Add(imageAttachment);
			}
			else if (source == StringResources.IR_Attachment_Source_Photo)
			{
				bool PermissionsGranted = true;

				if (Device.RuntimePlatform == Device.Android)
				{
					// Picking from the gallery needs storage on Android but only photo-library
					// access on iOS.
					PermissionsGranted = await RequestUserPermissionsAsync(Permission.Storage);
				}
				else if (Device.RuntimePlatform == Device.iOS)
				{
					PermissionsGranted = await RequestUserPermissionsAsync(Permission.Photos);
				}

				if (!PermissionsGranted)
				{
					await DisplayAlert("Permission Denied", "Unable to pick photos", "OK");
					return;
				}

				var result = await CrossMedia.Current.PickPhotoAsync(new Plugin.Media.Abstractions.PickMediaOptions
				{
					PhotoSize = Plugin.Media.Abstractions.PhotoSize.MaxWidthHeight,
					MaxWidthHeight = 1280,
					SaveMetaData = true
				});

				if (result == null)
				{
					return;
				}

				var imageAttachment = new ImageAttachment()
				{
					Stream = result.GetStreamWithImageRotatedForExternalStorage()
				};
				result.Dispose();

				ViewModel.Attachments.Add(imageAttachment);
			}
		}
		/// <summary>
		/// Fills a semi-transparent black circle (alpha 0x66) whose diameter is the smaller canvas
		/// side, then draws the embedded close icon over it. The icon is scaled so its larger side
		/// covers 75% of that square and is shifted by 12.5% on each axis to centre it: a 40-pixel
		/// canvas gives a circle of radius 20, a 30-pixel icon and a 5-pixel offset. The SVG is
		/// loaded from the assembly on each paint.
		/// </summary>
		private void DeleteAttachmentIcon_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
		{
			SKImageInfo info = e.Info;
			SKCanvas canvas = e.Surface.Canvas;
			canvas.Clear();

			var size = Math.Min(info.Width, info.Height);
			var center = size / 2;

			using SKPaint paint = new SKPaint()
			{
				Style = SKPaintStyle.Fill,
				Color = SKColor.Parse("#66000000"),
				IsAntialias = true
			};
			canvas.DrawCircle(center, center, center, paint);

			var svg = new SKSvg();
			using var stream = typeof(App).GetTypeInfo().Assembly.GetManifestResourceStream("Evnenor.Ehsip.close-white-24px.svg");
			svg.Load(stream);

			var desiredSize = size * 0.75F;
			var scaleFactor = desiredSize / Math.Max(svg.Picture.CullRect.Width, svg.Picture.CullRect.Height);
			var matrix = SKMatrix.MakeScale(scaleFactor, scaleFactor);
			matrix.TransX = (size * 0.25F) / 2;
			matrix.TransY = (size * 0.25F) / 2;

			canvas.DrawPicture(svg.Picture, ref matrix);
		}

		/// <summary>
		/// Clears the free-text department when a department other than Other is chosen, so earlier
		/// text is not kept on the incident.
		/// </summary>
		private void Department_SelectedIndexChanged(object sender, EventArgs e)
		{
			var picker = sender as Picker;
			var selectedDepartment = picker.SelectedItem as Department;
			if (!selectedDepartment.IsOther)
			{
				ViewModel.Incident.DepartmentOther = string.Empty;
			}
		}
	}
}
