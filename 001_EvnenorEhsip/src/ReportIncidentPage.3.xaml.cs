using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Evnenor.Ehsip.EventArgs;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore.Pages;
using Evnenor.MobileCore.Sharing;
using Newtonsoft.Json.Linq;
using Plugin.Media;
using Plugin.Media.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evnenor.Ehsip.ReferenceTable.Models;
using ModalPages = Evnenor.Ehsip.Pages.Modals;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportIncidentPage : ReportIncidentPageBase
    {
        #region Variables
        /// <summary>
        /// Asset resolved in LoadAsync from the first document's LongName. It stays null until that
        /// lookup finishes, and handlers that read PlantCode or OutlierRefurbished before then
        /// throw into their catch blocks.
        /// </summary>
        private AssetViewModel _Asset;
        #endregion

        #region Event Handlers
        private void DeleteAttachmentIcon_PaintSurface(object sender, SKPaintSurfaceEventArgs e)
        {
            SKImageInfo info = e.Info;
            SKSurface surface = e.Surface;
            SKCanvas canvas = surface.Canvas;

            canvas.Clear();

            // A fresh bitmap the size of the surface is drawn on every paint and then copied onto
            // the canvas.
            Double width = Convert.ToDouble(info.Width);
            Double height = Convert.ToDouble(info.Height);

            SKBitmap bitmap = new SKBitmap(Convert.ToInt32(width), Convert.ToInt32(height));
            SKCanvas bitmapCanvas = new SKCanvas(bitmap);
            this.DrawMaterialIcon('\uf156', SKColors.Black, bitmapCanvas, width, height);
            canvas.DrawBitmap(bitmap, new SKRect(0, 0, info.Width, info.Height));
        }
        private async void DeleteAttachmentItem_Tapped(Object sender, EventArgs e)
        {
            try
            {
                // Walks up the visual tree from tap → icon → item grid → attachment grid. That
                // matches the shape built in CreateAttachmentItemTemplate, and a change there
                // breaks these casts.
                TapGestureRecognizer TGRSender = (TapGestureRecognizer)sender;
                SKCanvasView SKSender = (SKCanvasView)TGRSender.Parent;
                Grid AttachmentItemGrid = (Grid)SKSender.Parent;
                Grid AttachmentGrid = (Grid)AttachmentItemGrid.Parent;
                AttachmentItemGrid.Children.Remove(SKSender);
                AttachmentGrid.Children.Remove(AttachmentItemGrid);
                var AttachmentDataTemplate = AttachmentItemGrid;
                // The item's BindingContext is the AttachmentViewModel, so it is also removed from
                // the view model's list, not just from the view.
                this._viewModel.Attachments.Remove((AttachmentViewModel)AttachmentDataTemplate.BindingContext);
                this._viewModel.CheckForUnsavedChanges();
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to delete an attachment");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to delete the attachment", "OK");
            }
        }
        private async void FBAICCategory_Closed(Object sender, ClosingModalEventArgs e)
        {
            try
            {
                // Same guard as the code field: re-picking the current category is ignored.
                if (e.ReturnedOption.PK1 != base.FBAICCategoryViewModel.ValueCode)
                {
                    base.FBAICCategoryErrorMessage.TextDecorations = TextDecorations.None;

                    base.FBAICCategoryViewModel.FBAICCategory = e.ReturnedOption.Description;
                    base.FBAICCategoryViewModel.ValueCode = e.ReturnedOption.PK1;

                    // Raised by hand so listeners react to the new ValueCode just as they would to
                    // a user edit.
                    this.FBAICCategoryViewModel_PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("ValueCode"));

                    // Modals are found by their full type name on the detail page's modal stack.
                    // Renaming or moving a modal class makes this lookup return nothing without
                    // any error.
                    var currentValueCodeTemplatesList = ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.ModalStack.Where(p => p.GetType().ToString().Equals("Evnenor.Ehsip.Pages.Modals.ValueCodeTemplatesPickerModal")).ToList();
                    if (currentValueCodeTemplatesList.Count > 0)
                    {
                        await ((ModalPages.ValueCodeTemplatesPickerModal)currentValueCodeTemplatesList[0]).LN_List.ScrollTo(e.ReturnedOption, ScrollToPosition.MakeVisible, true);
                    }

                    // An open action lookup depends on the category, so it is reloaded with the
                    // new category. An empty filtered list shows the reload error.
                    var currentFBAssetActionLookupList = ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.ModalStack.Where(p => p.GetType().ToString().Equals("Evnenor.Ehsip.Pages.Modals.FBAssetActionLookupModal")).ToList();
                    if (currentFBAssetActionLookupList.Count > 0)
                    {
                        base.FBActionReloadDataError.IsVisible = false;
                        await ((ModalPages.FBAssetActionLookupModal)currentFBAssetActionLookupList[0]).Reload(base.FBAICCategoryViewModel);
                        if (((ModalPages.FBAssetActionLookupModal)currentFBAssetActionLookupList[0]).ValueCodesFilteredList.Any() == false)
                        {
                            base.FBActionReloadDataError.IsVisible = true;
                        }
                    }

                    base.CheckIfCanSubmit();
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to reload the FB Action list");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to reload the FB Action list", "OK");
            }
        }
        private async void FBAICCategory_Tapped(Object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on FBAICCategory field");
                LabelIndicator labelIndicator = (LabelIndicator)sender;
                Grid parentGrid = (Grid)labelIndicator.Parent;
                // Relies on the layout: the indicator shares a Grid with the entry, and the entry
                // sits at child index 0.
                ContentEntry contentEntry = (ContentEntry)parentGrid.Children[0];

                // Lookups open only when FB-IS is checked or the FB-IS control is hidden;
                // otherwise the tap is ignored. The same rule applies to all four FB fields.
                if (this._viewModel.FBISChecked || this._viewModel.FBISVisibility == false)
                {
                    // The entry is finished before the modal opens, so pending typed text is
                    // committed first.
                    contentEntry.EntryFinished();
                    base.FBAICCategoryErrorMessage.TextDecorations = TextDecorations.None;
                    base.ShowLookup(new ModalPages.ValueCodeTemplatesPickerModal(false, Subgroups.FBAIC, this._Asset.PlantCode), base.FBAICCategoryViewModel, true);
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to navigate/select the FB-AIC Category field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to navigate/select the FB-AIC Category field.", "OK");
            }
        }
        private async void FBAICCategory_TextChanged(Object sender, TextChangedEventArgs e)
        {
            try
            {
                // Typed text with no picked ValueCode means free text. This opens the lookup in
                // search mode (first argument true) so the user has to pick a real entry.
                if (this.FBAICCategoryViewModel.FBAICCategory.Equals("") == false && base.FBAICCategoryViewModel.ValueCode.Equals(""))
                {
                    base.ShowLookup(new ModalPages.ValueCodeTemplatesPickerModal(true, Subgroups.FBAIC, this._Asset.PlantCode), base.FBAICCategoryViewModel);
                }
                else
                {
                    // Clearing the text also clears the stored code and re-enables the FB-CI code
                    // field.
                    if (base.FBAICCategoryViewModel.FBAICCategory.Equals(""))
                    {
                        this.FBAICCategoryViewModel.ValueCode = "";
                        this.FBCICodeViewModel.Disabled = false;
                    }
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to delete the contents of the FB-AIC Category field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to delete the contents of the FB-AIC Category field.", "OK");
            }
        }
        private async void FBCICode_Closing(Object sender, ClosingModalEventArgs e)
        {
            try
            {
                // Picking the entry that is already selected does nothing, so reloading the
                // dependent dealer list is skipped.
                if (e.ReturnedOption.PK1 != base.FBCICodeViewModel.ValueCode)
                {
                    base.FBCICodeErrorMessage.TextDecorations = TextDecorations.None;
                    // The previous code is kept so the dealer reload below runs only when the code
                    // actually changes.
                    string existingJSONObjectValue = this.FBCICodeViewModel.ValueCode;
                    System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
                    System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;
                    // The description is lower-cased first because ToTitleCase leaves all-caps
                    // words unchanged. With that step, "PUMP SEAL" becomes "Pump Seal", using the
                    // current thread culture.
                    this.FBCICodeViewModel.FBCICode = textInfo.ToTitleCase(e.ReturnedOption.Description.ToLower());
                    this.FBCICodeViewModel.ValueCode = e.ReturnedOption.PK1;
                    if (existingJSONObjectValue.Equals(this.FBCICodeViewModel.ValueCode) == false)
                    {
                        string insurerJSONObject = "";
                        var currentValueCodeTemplatesList = ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.ModalStack.Where(p => p.GetType().ToString().Equals("Evnenor.Ehsip.Pages.Modals.ValueCodeTemplatesPickerModal")).ToList();
                        if (currentValueCodeTemplatesList.Count > 0)
                        {
                            // The search bar is dimmed while PK3 is parsed and then restored to
                            // full opacity.
                            await ((ModalPages.ValueCodeTemplatesPickerModal)currentValueCodeTemplatesList[0]).TX_SearchBar.FadeTo(0.5, 50);

                            try
                            {
                                // PK3 is passed to the dealer reload only when it parses as a JSON
                                // string token. Null, unparsable text or any other token type
                                // falls back to "".
                                if (e.ReturnedOption.PK3 != null)
                                {
                                    if (JValue.Parse(e.ReturnedOption.PK3).Type == JTokenType.String)
                                    {
                                        insurerJSONObject = e.ReturnedOption.PK3;
                                    }
                                }
                            }

                            catch
                            {
                                insurerJSONObject = "";
                            }

                            await ((ModalPages.ValueCodeTemplatesPickerModal)currentValueCodeTemplatesList[0]).TX_SearchBar.FadeTo(1, 100);
                            await ((ModalPages.ValueCodeTemplatesPickerModal)currentValueCodeTemplatesList[0]).LN_List.ScrollTo(e.ReturnedOption, ScrollToPosition.MakeVisible, true);
                        }

                        // If the dealer selection modal is still on the modal stack, it is
                        // reloaded in place with the new code. An empty result shows the reload
                        // error label.
                        var currentInsurerList = ((MasterDetailPage)Application.Current.MainPage).Detail.Navigation.ModalStack.Where(p => p.GetType().ToString().Equals("Evnenor.Ehsip.Pages.Modals.FBDealersSelectionModal")).ToList();
                        if (currentInsurerList.Count > 0)
                        {
                            this.FBDealerReloadDataError.IsVisible = false;
                            await ((ModalPages.FBDealersSelectionModal)currentInsurerList[0]).Reload(insurerJSONObject, this.FBCICodeViewModel.ValueCode);
                            if (((ModalPages.FBDealersSelectionModal)currentInsurerList[0]).InsurersList.Any() == false)
                            {
                                base.FBDealerReloadDataError.IsVisible = true;
                            }
                        }
                    }
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to reload the list of FB Dealers");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to reload the list of FB Dealers", "OK");
            }
        }
        private async void FBCICode_Tapped(Object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on FBCICode field");
                LabelIndicator labelIndicator = (LabelIndicator)sender;
                Grid parentGrid = (Grid)labelIndicator.Parent;
                ContentEntry contentEntry = (ContentEntry)parentGrid.Children[0];

                if (this._viewModel.FBISChecked || this._viewModel.FBISVisibility == false)
                {
                    contentEntry.EntryFinished();
                    base.FBCICodeErrorMessage.TextDecorations = TextDecorations.None;
                    base.ShowLookup(new ModalPages.ValueCodeTemplatesPickerModal(false, Subgroups.FBCode, this._Asset.PlantCode), base.FBCICodeViewModel, true);
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to navigate/select the FB-CI Code field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to navigate/select the FB-CI Code field.", "OK");
            }
        }
        private async void FBCICode_TextChanged(Object sender, TextChangedEventArgs e)
        {
            try
            {
                if (this.FBCICodeViewModel.FBCICode.Equals("") == false && base.FBCICodeViewModel.ValueCode.Equals(""))
                {
                    base.ShowLookup(new ModalPages.ValueCodeTemplatesPickerModal(true, Subgroups.FBCode, this._Asset.PlantCode), base.FBCICodeViewModel);
                }
                else
                {
                    if (this.FBCICodeViewModel.FBCICode.Equals(""))
                    {
                        this.FBCICodeViewModel.ValueCode = "";
                        this.FBDealerViewModel.Disabled = false;
                    }
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to delete the contents of the FB-CI Code field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to delete the contents of the FB-CI Code field.", "OK");
            }
        }
        private async void FBAction_Closing(Object sender, ClosingModalEventArgs e)
        {
            try
            {
                if (e.ReturnedOption.PK1 != base.FBActionViewModel.ValueCode)
                {
                    this.FBActionErrorMessage.TextDecorations = TextDecorations.None;
                    this.FBActionViewModel.FBActions = e.ReturnedOption.Description;
                    this.FBActionViewModel.ValueCode = e.ReturnedOption.PK1;
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to set the FB-Action field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to set the FB-Action field.", "OK");
            }
        }
        private async void FBAction_Tapped(Object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on FBAction field");
                LabelIndicator labelIndicator = (LabelIndicator)sender;
                Grid parentGrid = (Grid)labelIndicator.Parent;
                ContentEntry contentEntry = (ContentEntry)parentGrid.Children[0];

                if (this._viewModel.FBISChecked || this._viewModel.FBISVisibility == false)
                {
                    contentEntry.EntryFinished();
                    this.FBActionErrorMessage.TextDecorations = TextDecorations.None;

                    // The action list is filtered by the current category code. Closing is wired
                    // before the modal is shown so the pick is written back.
                    var FBAssetActionLookupModal = new ModalPages.FBAssetActionLookupModal(this.FBAICCategoryViewModel.ValueCode);
                    FBAssetActionLookupModal.Closing += FBAction_Closing;

                    base.FBActionReloadDataError.IsVisible = false;
                    await Reload();
                    // The list is checked right after Reload, so the error label reflects the data
                    // as it stands when the modal opens.
                    if (FBAssetActionLookupModal.ValueCodesFilteredList.Any() == false)
                    {
                        this.FBActionReloadDataError.IsVisible = true;
                    }

                    base.ShowLookup(FBAssetActionLookupModal, base.FBActionViewModel);
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while viewing the list of FB Actions");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while viewing the list of FB Actions", "OK");
            }
        }
        private async void FBAction_TextChanged(Object sender, TextChangedEventArgs e)
        {
            try
            {
                // Any typing in the action field drops the picked code, so the field counts as
                // unpicked until a lookup entry is chosen again.
                this.FBActionViewModel.ValueCode = "";
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to update the FB-Actions field");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to update the FB-Actions field", "OK");
            }
        }
        private async void FBDealer_Closing(Object sender, ClosingModalEventArgs e)
        {
            try
            {
                if (e.ReturnedOption.PK1 != base.FBDealerViewModel.ValueCode)
                {
                    base.FBDealerErrorMessage.TextDecorations = TextDecorations.None;

                    base.FBDealerViewModel.FBDealer = e.ReturnedOption.Description;
                    base.FBDealerViewModel.ValueCode = e.ReturnedOption.PK1;

                    base.CheckIfCanSubmit();
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to set the FB-Dealer field.");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to set the FB-Dealer field.", "OK");
            }
        }
        private async void FBDealer_Tapped(Object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on FBDealer field");
                LabelIndicator labelIndicator = (LabelIndicator)sender;
                Grid parentGrid = (Grid)labelIndicator.Parent;
                ContentEntry contentEntry = (ContentEntry)parentGrid.Children[0];

                if (this._viewModel.FBISChecked || this._viewModel.FBISVisibility == false)
                {
                    contentEntry.EntryFinished();
                    base.FBDealerErrorMessage.TextDecorations = TextDecorations.None;

                    // Dealers are filtered by the FB-CI code's current value and code, matching
                    // the in-place reload done when the code changes.
                    var FBDealersSelectionModal = new ModalPages.FBDealersSelectionModal(this.FBCICodeViewModel.Value, this.FBCICodeViewModel.ValueCode);
                    FBDealersSelectionModal.Closing += FBDealer_Closing;

                    base.FBDealerReloadDataError.IsVisible = false;
                    await Reload();
                    if (FBDealersSelectionModal.InsurersList.Any() == false)
                    {
                        this.FBDealerReloadDataError.IsVisible = true;
                    }

                    base.ShowLookup(FBDealersSelectionModal, base.FBDealerViewModel);
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while viewing the list of FB Dealers");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while viewing the list of FB Dealers", "OK");
            }
        }
        private async void FBIS_StateChanged(Object sender, FilledCheckboxEventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on FB-IS check mark field");
                // The flag is set before ResetFBIS and the visibility changes so they all see the
                // new state.
                ViewModel.FBISChecked = e.IsChecked;
                ViewModel.ResetFBIS(e.IsChecked);

                if (e.IsChecked)
                {
                    // Checking FB-IS hides the modified-work section. Unchecking shows it again
                    // and leaves edit mode.
                    this.ModifiedWorkSection.IsVisible = false;
                }
                else
                {
                    this.ModifiedWorkSection.IsVisible = true;
                    if (this.IsEditMode)
                    {
                        this._viewModel.IsEditMode = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to set the FB-IS check mark field");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to set the FB-IS check mark field", "OK");
            }
        }
        private async void PickFromCamera(object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on Camera Attachment");
                (var newAttachment, var status) = await CrossMedia.Current.CaptureImage(null);

                if (newAttachment != null)
                {
                    // The size limit is inclusive: a photo exactly at AttachmentsMaxSize MB also
                    // triggers the warning. Pressing Cancel drops the photo; pressing OK keeps it
                    // anyway.
                    if (newAttachment.SizeInMegabytes >= App.Settings.ReportIncidentConfigs.AttachmentsMaxSize)
                    {
                        if (!await Application.Current.MainPage.DisplayAlert(string.Empty, String.Format(AppResources.ReportIncident_AttachmentImgSizeWarning, App.Settings.ReportIncidentConfigs.AttachmentsMaxSize), AppResources.OK, AppResources.Cancel))
                        {
                            return;
                        }
                    }

                    this._viewModel.Attachments.Add(new AttachmentViewModel(newAttachment));
                    this._viewModel.CheckForUnsavedChanges();
                }
                else if (status == CaptureImageStatus.PermissionDenied)
                {
                    // On a denied permission the user is offered the app settings. Cancel simply
                    // returns.
                    if (!await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ReportIncident_CameraAccessAccessNeeded, AppResources.Settings_ButtonTitle, AppResources.Cancel))
                    {
                        return;
                    }
                    CrossMedia.Current.OpenAppSettings();
                }
                else if (status == CaptureImageStatus.Cancelled)
                {
                    // A user cancel is silent. Any other status with no image shows a generic
                    // camera error.
                    return;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(@"OOPS", @"Error using your camera", "OK");
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to add the attachment");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to add the attachment", "OK");
            }
        }
        private async void PickFromGallery(object sender, EventArgs e)
        {
            try
            {
                Analytics.TrackEvent("Tap on Gallery Attachment");
                (var newAttachment, var status) = await CrossMedia.Current.PickPhotoAsync(
                        new PickMediaOptions
                        {
                            CompressionQuality = App.Settings.ReportIncidentConfigs.MediaCompressionQuality,
                            PhotoSize = (Plugin.Media.Abstractions.PhotoSize)(App.Settings.ReportIncidentConfigs.MediaCompressionQuality),
                        });

                if (newAttachment != null)
                {
                    if (newAttachment.SizeInMegabytes >= App.Settings.ReportIncidentConfigs.AttachmentsMaxSize)
                    {
                        if (!await Application.Current.MainPage.DisplayAlert(string.Empty, String.Format(AppResources.ReportIncident_AttachmentImgSizeWarning, App.Settings.ReportIncidentConfigs.AttachmentsMaxSize), AppResources.OK, AppResources.Cancel))
                        {
                            return;
                        }
                    }

                    this._viewModel.Attachments.Add(new AttachmentViewModel(newAttachment));
                    this._viewModel.CheckForUnsavedChanges();
                }
                else if (status == PickMediaStatus.PermissionDenied)
                {
                    if (!await Application.Current.MainPage.DisplayAlert(string.Empty, AppResources.ReportIncident_CameraAccessAccessNeeded, AppResources.Settings_ButtonTitle, AppResources.Cancel))
                    {
                        return;
                    }
                    CrossMedia.Current.OpenAppSettings();
                }
                else if (status == PickMediaStatus.Cancelled)
                {
                    return;
                }
                else
                {
                    await Application.Current.MainPage.DisplayAlert(@"OOPS", @"Error using your photo gallery", "OK");
                }
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to add the attachment");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to add the attachment", "OK");
            }
        }
        private void Validations_StatusChanged(Object sender, PropertyStatusEventArgs e)
        {
            try
            {
                if (e.NewStatusIsValid)
                {
                    Label frameSender = (Label)sender;
                    Grid parentGrid = (Grid)frameSender.Parent;
                    // The validation indicator is expected at child index 2 and is hidden only
                    // when the grid has at least three children.
                    if (parentGrid.Children.Count >= 3)
                    {
                        LabelIndicator labelIndicator = (LabelIndicator)parentGrid.Children[2];
                        labelIndicator.IsVisible = false;
                    }
                }
                if (e.PropertyName != string.Empty)
                {
                    if (e.PropertyName == "Description")
                    {
                        this._viewModel.CheckForUnsavedChanges();
                    }
                    else if (e.PropertyName == "ValueCode")
                    {
                        // Once category, code and action are all valid, the dealer field is
                        // disabled for assets with OutlierRefurbished "Y" and enabled for all
                        // others.
                        if (this.FBAICCategoryViewModel.IsValid && this.FBCICodeViewModel.IsValid && this.FBActionViewModel.IsValid)
                        {
                            if (this._Asset.OutlierRefurbished.Equals("Y"))
                            {
                                this.FBDealerViewModel.Disabled = true;
                            }
                            else
                            {
                                this.FBDealerViewModel.Disabled = false;
                            }
                        }
                        this._viewModel.CheckForUnsavedChanges();
                    }
                }
                // Every status change, valid or not, re-runs the send check.
                base.CheckIfCanSubmit();
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while trying to change the status of the validations");
                // Not awaited because this handler is synchronous, so the alert is shown without
                // blocking.
                Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while trying to change the status of the validations", "OK");
            }
        }
        #endregion

        #region Templates
        /// <summary>
        /// Looks on the page first and then in application resources. Returns null when the key is
        /// found in neither.
        /// </summary>
        private object FindResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
        private DataTemplate CreateAttachmentItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid attachmentItemGrid = new Grid
                {
                    ColumnSpacing = 0,
                    RowSpacing = 0
                };

                VisualElement attachmentsElement = this.FindByName<VisualElement>("attachments");
                // Height and width are both bound to the attachments container width divided by
                // attachmentsPerRow, which keeps each tile square. For example, a width of 300
                // with 3 per row gives 100×100 tiles.
                attachmentItemGrid.SetBinding(VisualElement.HeightRequestProperty, new Binding("Width", BindingMode.Default, (IValueConverter)this.FindResource("divideConverter"), this.FindResource("attachmentsPerRow"), null, attachmentsElement));
                attachmentItemGrid.SetBinding(VisualElement.WidthRequestProperty, new Binding("Width", BindingMode.Default, (IValueConverter)this.FindResource("divideConverter"), this.FindResource("attachmentsPerRow"), null, attachmentsElement));

                Image attachmentImage = new Image
                {
                    Aspect = Aspect.AspectFill
                };
                attachmentImage.SetBinding(Image.SourceProperty, "Source");
                attachmentItemGrid.Children.Add(attachmentImage);

                SKCanvasView deleteIcon = new SKCanvasView
                {
                    HeightRequest = 15,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 5, 5, 0),
                    VerticalOptions = LayoutOptions.Start,
                    WidthRequest = 15
                };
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
        #endregion

        #region Methods
        /// <summary>
        /// For assets with OutlierRefurbished "Y", FB-IS is always hidden and the dealer disabled.
        /// For other assets, FB-IS follows FBISVisibility and the dealer is enabled. Nothing
        /// happens while the asset is null.
        /// </summary>
        private void SetupFBFields()
        {
            if (this._Asset != null)
            {
                if (this._Asset.OutlierRefurbished.Equals("Y"))
                {
                    this.FBIS.Disable();
                    this.FBIS.VerticalOptions = LayoutOptions.FillAndExpand;
                    this.FBIS.IsVisible = false;

                    this.FBDealerViewModel.Disabled = true;
                }
                else
                {
                    if (this._viewModel.FBISVisibility)
                    {
                        this.FBIS.Enable();
                        this.FBIS.VerticalOptions = LayoutOptions.CenterAndExpand;
                        this.FBIS.IsVisible = true;
                    }
                    else
                    {
                        this.FBIS.Disable();
                        this.FBIS.VerticalOptions = LayoutOptions.FillAndExpand;
                        this.FBIS.IsVisible = false;
                    }

                    this.FBDealerViewModel.Disabled = false;
                }
            }
        }
        protected override void CheckIfCanSubmit()
        {
            // The spinner is hidden on every check, so each call clears a loading state left by an
            // earlier step.
            base.LoadingSpinner.IsVisible = false;
            // A checked FB-IS box enables send without looking at any FB field.
            if (this._viewModel.FBISChecked)
            {
                // Both the toolbar send item and the page button are toggled together on every
                // path. Changing only one leaves them out of step.
                this.ti_btn_send.IsEnabled = true;
                base.btn_send.IsEnabled = true;
            }
            else
            {
                // Without FB-IS checked, a valid FB-AIC category and FB-CI code are both required.
                // A field that passes validation but has an empty ValueCode (text typed, nothing
                // picked from the lookup) still keeps send disabled.
                if (this.FBAICCategoryViewModel.IsValid && !string.IsNullOrEmpty(this.FBAICCategoryViewModel.ValueCode) && this.FBCICodeViewModel.IsValid && !string.IsNullOrEmpty(this.FBCICodeViewModel.ValueCode))
                {
                    // An asset whose OutlierRefurbished is exactly "Y" needs only the category and
                    // code. Action and dealer are ignored, which matches SetupFBFields disabling
                    // the dealer field for such assets.
                    if (this._Asset.OutlierRefurbished.Equals("Y"))
                    {
                        this.ti_btn_send.IsEnabled = true;
                        base.btn_send.IsEnabled = true;
                    }
                    else
                    {
                        // Every other asset also needs a picked action and dealer, plus at least
                        // one entry in the asset's FBFields. Lacking any of these, send stays off
                        // even when all four lookups are filled.
                        if (this.FBActionViewModel.IsValid && !string.IsNullOrEmpty(this.FBActionViewModel.ValueCode) && this.FBDealerViewModel.IsValid && !string.IsNullOrEmpty(this.FBDealerViewModel.ValueCode) && this._Asset.FBFields.Count > 0)
                        {
                            this.ti_btn_send.IsEnabled = true;
                            base.btn_send.IsEnabled = true;
                        }
                        else
                        {
                            this.ti_btn_send.IsEnabled = false;
                            base.btn_send.IsEnabled = false;
                        }
                    }
                }
                else
                {
                    this.ti_btn_send.IsEnabled = false;
                    base.btn_send.IsEnabled = false;
                }
            }
        }
        protected override void CheckForNextToolbarItem(TapGestureRecognizer sender)
        {
            // Next from tiNext1 leaves the FB-IS control; every other sender falls back to the
            // base chain.
            if (sender.Equals(this.tiNext1))
            {
                FBIS.Focusout();
            }
            else
            {
                base.CheckForNextToolbarItem(sender);
            }
        }
        /// <summary>
        /// The list order is the tab order. It must match the chain in FieldsToNextChain.
        /// </summary>
        protected override void FieldsToTabOrder()
        {
            this.FieldsToTabStopsCollection = new System.Collections.Generic.List<Control>()
            {
                AssetIdViewModel.ExSfieldViewControl,
                TypeOfSupportViewModel.Element,
                AssetConditionViewModel.Element,
                AssetSubConditionViewModel.Element,
                AssetFutureUseViewModel.Element,
                SubSectorViewModel.PickerElement,
                ServiceLineViewModel.PickerElement,
                DepartmentViewModel.PickerElement,
                ChargeCodeViewModel.PickerElement,
                FBIS.InputView,
                FBAICCategoryViewModel.Value.ExSfieldViewControl,
                FBCICodeViewModel.Value.ExSfieldViewControl,
                FBActionViewModel.Value.ExSfieldViewControl,
                FBDealerViewModel.Value.ExSfieldViewControl,
                ModifiedWorkSection.PickerElement,
                DescriptionViewModel.ExSfieldViewControl,
                attachmentsHeader,
                OrderNumberViewModel.ExSfieldViewControl,
                ProdLossViewModel.ExSfieldViewControl,
                ProdLostExpViewModel.ExSfieldViewControl
            };
            SetActualTabOrder(this.FieldsToTabStopsCollection);
        }
        protected override void FieldsToNextChain()
        {
            // Each pair links a field to the next one. The last pair wraps from ProdLostExp back
            // to AssetId, closing the loop.
            base.FieldsToNextChainCollection = new System.Collections.Generic.List<Tuple<Control, Control>>()
            {
                Tuple.Create<Control, Control>(this.AssetIdViewModel.ExSfieldViewControl, this.TypeOfSupportViewModel.Element),
                Tuple.Create<Control, Control>(this.TypeOfSupportViewModel.Element, this.AssetConditionViewModel.Element),
                Tuple.Create<Control, Control>(this.AssetConditionViewModel.Element, this.AssetSubConditionViewModel.Element),
                Tuple.Create<Control, Control>(this.AssetSubConditionViewModel.Element, this.AssetFutureUseViewModel.Element),
                Tuple.Create<Control, Control>(this.AssetFutureUseViewModel.Element, this.SubSectorViewModel.PickerElement),
                Tuple.Create<Control, Control>(this.SubSectorViewModel.PickerElement, this.ServiceLineViewModel.PickerElement),
                Tuple.Create<Control, Control>(this.ServiceLineViewModel.PickerElement, this.DepartmentViewModel.PickerElement),
                Tuple.Create<Control, Control>(this.DepartmentViewModel.PickerElement, this.ChargeCodeViewModel.PickerElement),
                Tuple.Create<Control, Control>(this.ChargeCodeViewModel.PickerElement, this.FBIS.InputView),
                Tuple.Create<Control, Control>(this.FBIS.InputView, this.FBAICCategoryViewModel.Value.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.FBAICCategoryViewModel.Value.ExSfieldViewControl, this.FBCICodeViewModel.Value.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.FBCICodeViewModel.Value.ExSfieldViewControl, this.FBActionViewModel.Value.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.FBActionViewModel.Value.ExSfieldViewControl, this.FBDealerViewModel.Value.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.FBDealerViewModel.Value.ExSfieldViewControl, this.ModifiedWorkSection.PickerElement),
                Tuple.Create<Control, Control>(this.ModifiedWorkSection.PickerElement, this.DescriptionViewModel.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.DescriptionViewModel.ExSfieldViewControl, this.attachmentsHeader),
                Tuple.Create<Control, Control>(this.attachmentsHeader, this.OrderNumberViewModel.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.OrderNumberViewModel.ExSfieldViewControl, this.ProdLossViewModel.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.ProdLossViewModel.ExSfieldViewControl, this.ProdLostExpViewModel.ExSfieldViewControl),
                Tuple.Create<Control, Control>(this.ProdLostExpViewModel.ExSfieldViewControl, this.AssetIdViewModel.ExSfieldViewControl)
            };
            this.SetActualTabFieldPositions();
        }
        protected override void InitializeToolbarItems()
        {
            base.tiNext1.Tapped += CheckForNextToolbarItem;
            this.tiNext2.Tapped += CheckForNextToolbarItem;

            this.tiPrev2.Clicked += CheckForPrevToolbarItem;
        }
        protected override async void LoadAsync(AssetViewModel asset = null)
        {
            try
            {
                LongNameViewModel.OnStatusChanged += Validations_StatusChanged;
                base.DescriptionViewModel.OnStatusChanged += Validations_StatusChanged;
                this.AttachmentButtonGallery.Clicked += PickFromGallery;
                this.AttachmentButtonCamera.Clicked += PickFromCamera;

                // The asset must be loaded before SetupFBFields and the base load, because both
                // read from it.
                this._Asset = await App.Mediator.GetAsset(this._viewModel.Documents.Select(ct => ct.LongName).FirstOrDefault());
                this.SetupFBFields();

                base.LoadAsync(this._Asset);

                // The send state is computed once before the field handlers are attached, so the
                // buttons start out correct.
                base.CheckIfCanSubmit();
                base.FBIS.StateChanged += FBIS_StateChanged;

                FBAICCategoryViewModel.Value.Entry.TextChanged += FBAICCategory_TextChanged;
                // Entry and indicator have ERable turned off on every FB field, so values change
                // only through the lookup handlers wired here.
                FBAICCategoryViewModel.Value.Entry.ERable = false;
                FBAICCategoryViewModel.Value.LabelIndicator.ERable = false;
                FBAICCategoryViewModel.Value.LabelIndicator.Tapped += FBAICCategory_Tapped;
                this.FBAICCategoryViewModel.OnStatusChanged += Validations_StatusChanged;

                FBCICodeViewModel.Value.Entry.TextChanged += FBCICode_TextChanged;
                FBCICodeViewModel.Value.Entry.ERable = false;
                FBCICodeViewModel.Value.LabelIndicator.ERable = false;
                FBCICodeViewModel.Value.LabelIndicator.Tapped += FBCICode_Tapped;
                this.FBCICodeViewModel.OnStatusChanged += Validations_StatusChanged;

                FBActionViewModel.Value.Entry.TextChanged += FBAction_TextChanged;
                FBActionViewModel.Value.Entry.ERable = false;
                FBActionViewModel.Value.LabelIndicator.ERable = false;
                FBActionViewModel.Value.LabelIndicator.Tapped += FBAction_Tapped;
                this.FBActionViewModel.OnStatusChanged += Validations_StatusChanged;

                this.FBDealerViewModel.Value.Entry.ERable = false;
                this.FBDealerViewModel.Value.LabelIndicator.ERable = false;
                this.FBDealerViewModel.Value.LabelIndicator.Tapped += FBDealer_Tapped;
                this.FBDealerViewModel.OnStatusChanged += Validations_StatusChanged;
                // Enabled at the end of loading, even after SetupFBFields may have disabled the
                // dealer for an asset with OutlierRefurbished "Y".
                this.FBDealerViewModel.Disabled = false;
            }

            catch (Exception ex)
            {
                Crashes.TrackError(ex);
                Console.WriteLine("An error occured while initializing the page ReportIncident");
                await Application.Current.MainPage.DisplayAlert(@"Error", @"An error occured while initializing the page ReportIncident", "OK");
            }
        }
        #endregion
    }
}
