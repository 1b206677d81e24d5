/*
 * Code-behind for a Xamarin.Forms page that edits the extra details of a communication held in the
 * ViewModel: severity, the two inquiry dates, two yes/no toggles and the EHS standard groups. The
 * second constructor loads the group list, severities and communication into the ViewModel after
 * the parameterless constructor has wired every handler, so the handlers read ViewModel only when
 * they fire. OnAppearing copies model values into the controls. Tapping a group removes area
 * labels from Communication.AreaLabels, and each removal refreshes the label summary text and
 * re-fetches Communication.Groups from the API.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evnenor.Ehsip.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class CommunicationMoreDetailsPage : CommunicationMoreDetailsPageBase
    {
        public CommunicationMoreDetailsPage()
        {
            InitializeComponent();
            // The template comes from CreateEhsStandardGroupTemplate, which is not defined in this
            // class.
            ehsStandardGroupList.ItemTemplate = CreateEhsStandardGroupTemplate();

            ehsStandardGroupList.ItemAppearing += (s, e) =>
            {
                if (ViewModel.EhsStandardGroup != null)
                {
                    // The list is sized to show every row without scrolling, for example 4 groups
                    // × a RowHeight of 44 gives 176. The height is recomputed on each appearing
                    // item, so it follows changes to the group count.
                    ehsStandardGroupList.HeightRequest = ViewModel.EhsStandardGroup.Count * ehsStandardGroupList.RowHeight;
                }
            };

            // Setting the minimum to the current moment keeps both pickers from offering past
            // dates.
            inquiryResponseDueDate.MinimumDate = DateTime.Now;
            inquiryResponseDate.MinimumDate = DateTime.Now;

            inquiryResponseDueDate.Unfocused += (s, e) =>
            {
                // Assigning a different date first makes the next assignment of the current date a
                // real change, so anything observing Date reacts even when the user confirmed the
                // same date. NullableDate then records that a date is set.
                var initialDate = new DateTime(1900, 1, 1);
                var currentDate = inquiryResponseDueDate.Date;

                inquiryResponseDueDate.Date = initialDate;
                inquiryResponseDueDate.Date = currentDate;
                inquiryResponseDueDate.NullableDate = currentDate;
            };

            inquiryResponseDate.Unfocused += (s, e) =>
            {
                var initialDate = new DateTime(1900, 1, 1);
                var currentDate = inquiryResponseDate.Date;

                inquiryResponseDate.Date = initialDate;
                inquiryResponseDate.Date = currentDate;
                inquiryResponseDate.NullableDate = currentDate;
            };

            ifInvestigationRequiredButton.Clicked += (s, e) =>
            {
                // Each press flips the flag, so two presses restore the original value.
                ViewModel.Communication.IfInvestigationRequired = !ViewModel.Communication.IfInvestigationRequired;
            };

            isConcernConfirmedButton.Clicked += (s, e) =>
            {
                ViewModel.Communication.IsConcernConfirmed = !ViewModel.Communication.IsConcernConfirmed;
            };

            var clearResponseDueDateGesture = new TapGestureRecognizer();
            clearResponseDueDateButton.GestureRecognizers.Add(clearResponseDueDateGesture);
            clearResponseDueDateGesture.Tapped += (s, e) =>
            {
                // Clearing moves the picker back to its minimum date, empties NullableDate and
                // removes the date from the model, so the field reads as unset.
                inquiryResponseDueDate.Date = inquiryResponseDueDate.MinimumDate;
                inquiryResponseDueDate.NullableDate = null;
                ViewModel.Communication.InquiryResponseDueDate = null;
            };

            var clearResponseDateGesture = new TapGestureRecognizer();
            clearResponseDateButton.GestureRecognizers.Add(clearResponseDateGesture);
            clearResponseDateGesture.Tapped += (s, e) =>
            {
                inquiryResponseDate.Date = inquiryResponseDate.MinimumDate;
                inquiryResponseDate.NullableDate = null;
                ViewModel.Communication.InquiryResponseDate = null;
            };

            backButton.Clicked += BackButton_Clicked;
            previewButton.Clicked += PreviewButton_Clicked;
            saveDraftButton.Clicked += SaveDraftButton_Clicked;
            selectEhsStandard.Clicked += ButtonSelectEhsStandard_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel.Communication != null)
            {
                var index = 0;
                if (ViewModel.Communication.Severity != null)
                {
                    // IndexOf returns -1 when the communication's severity is not in the list. The
                    // check maps both -1 and 0 to 0, so a missing severity selects the first
                    // entry.
                    index = ViewModel.Severity.IndexOf(ViewModel.Communication.Severity);
                    severity.SelectedIndex = index > 0 ? index : 0;
                }
                else
                {
                    severity.SelectedIndex = 0;
                }

                if (ViewModel.Communication.AreaLabels != null && ViewModel.Communication.AreaLabels.Count > 0)
                {
                    IEnumerable<string> ehsStandardValues = ViewModel.Communication.AreaLabels.Select(x => x.Name);
                    // Area label names are joined with ", ", so labels "A" and "B" show as "A, B".
                    // An empty or null list shows "N/A".
                    selectedEhsStandard.Text = string.Join(", ", ehsStandardValues);
                }
                else
                {
                    selectedEhsStandard.Text = "N/A";
                }

                SetEhsStandardButtonStyle();

                if (ViewModel.Communication.Type != null)
                {
                    // When the type Id is 1, the concern is forced to confirmed and its toggle is
                    // disabled, so the user cannot undo it.
                    if (ViewModel.Communication.Type.Id == 1)
                    {
                        ViewModel.Communication.IsConcernConfirmed = true;
                        isConcernConfirmedButton.IsEnabled = false;
                    }
                }

                // Dates are copied to the pickers only when present. A missing date leaves the
                // picker's NullableDate as it was.
                if (ViewModel.Communication.InquiryResponseDueDate.HasValue)
                {
                    inquiryResponseDueDate.NullableDate = ViewModel.Communication.InquiryResponseDueDate;
                }

                if (ViewModel.Communication.InquiryResponseDate.HasValue)
                {
                    inquiryResponseDate.NullableDate = ViewModel.Communication.InquiryResponseDate;
                }

                // This call is not awaited, so OnAppearing returns before the groups are fetched.
                UpdateEhsGroupsAsync();
            }
        }

        public CommunicationMoreDetailsPage(
            Models.Communication comm,
            List<SelectableEntity<EhsStandardGroup>> ehsStandardGroup,
            List<CommunicationSeverity> severity,
            Action<Models.Communication, List<CommunicationGroup>, List<SelectableEntity<EhsStandardGroup>>, List<CommunicationSeverity>> callback = null) : this()
        {
            // These assignments run after this(), which has already attached all handlers.
            ViewModel.EhsStandardGroup = ehsStandardGroup;
            ViewModel.Severity = severity;
            ViewModel.Communication = comm;
        }

        public async void EhsStandardGroupList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The tapped item is found by reference equality, so it must be one of the objects
            // held in EhsStandardGroup.
            var itemTapped = ViewModel.EhsStandardGroup.FirstOrDefault(x => x == e.Item);

            if (itemTapped != null)
            {
                itemTapped.IsSelected = !itemTapped.IsSelected;

                // Deselecting a group removes that group's area labels.
                if (!itemTapped.IsSelected)
                {
                    await SetSelectedEhsStandardAreaAsync(itemTapped.Entity.Id);
                }
                else
                {
                    // Selecting a group makes the choice exclusive: every other group is disabled
                    // and deselected and its labels are removed. Each of those removals awaits its
                    // own group refresh, so with 5 groups, one selection makes 4 sequential
                    // refreshes.
                    for (int i = 0; i < ViewModel.EhsStandardGroup.Count; i++)
                    {
                        if (ViewModel.EhsStandardGroup[i].Entity.Id != itemTapped.Entity.Id)
                        {
                            ViewModel.EhsStandardGroup[i].IsEnabled = false;
                            ViewModel.EhsStandardGroup[i].IsSelected = false;
                            await SetSelectedEhsStandardAreaAsync(ViewModel.EhsStandardGroup[i].Entity.Id);
                        }
                    }
                }

                ((ListView)sender).SelectedItem = null;
            }

            // Runs even when the tapped item is not found, so the button state always matches the
            // current selection.
            SetEhsStandardButtonStyle();
            ((ListView)sender).SelectedItem = null;
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled while navigation is in progress, so repeated taps cannot
            // start another pop.
            backButton.IsEnabled = false;
            await Navigation.PopAsync();
            backButton.IsEnabled = true;
        }

        private async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            previewButton.IsEnabled = false;
            // The preview is built from the same Communication instance, so it shows unsaved
            // edits.
            var previewPage = new CommunicationPreviewPage(ViewModel.Communication, null);
            previewPage.Title = StringResources.Preview;
            await Navigation.PushAsync(previewPage);
            previewButton.IsEnabled = true;
        }

        private async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            saveDraftButton.IsEnabled = false;
            // The ViewModel reports the save outcome through the page's DisplayAlert, using the
            // title, message and cancel text it passes.
            await ViewModel.SaveCommunicationDraft((t, m, c) => DisplayAlert(t, m, c));
            saveDraftButton.IsEnabled = true;
        }

        void SetEhsStandardButtonStyle()
        {
            // The button is enabled and accented only while at least one group is selected. If the
            // group list is null, the style is left as it is.
            if (ViewModel.EhsStandardGroup != null)
            {
                // color validations
                var selectedGroup = ViewModel.EhsStandardGroup.FirstOrDefault(obj => obj.IsSelected == true);
                if (selectedGroup != null)
                {
                    selectEhsStandard.BackgroundColor = (Color)Application.Current.Resources["CCAccentColor"];
                    selectEhsStandard.TextColor = Color.White;
                    selectEhsStandard.IsEnabled = true;
                }
                else
                {
                    selectEhsStandard.BackgroundColor = Color.FromHex("#F5F5F5");
                    selectEhsStandard.TextColor = Color.FromHex("#545454");
                    selectEhsStandard.IsEnabled = false;
                }
            }
        }

        private async System.Threading.Tasks.Task SetSelectedEhsStandardAreaAsync(int ehsStandardGroupId)
        {
            if (ViewModel.Communication?.AreaLabels != null)
            {
                // Every label whose EhsStandardGroup.Id matches is removed, so one call can drop
                // several labels.
                ViewModel.Communication.AreaLabels.RemoveAll(areaLabels => areaLabels.EhsStandardGroup.Id == ehsStandardGroupId);

                if (ViewModel.Communication.AreaLabels != null && ViewModel.Communication.AreaLabels.Count > 0)
                {
                    IEnumerable<string> ehsStandardValues = ViewModel.Communication.AreaLabels.Select(x => x.Name);
                    selectedEhsStandard.Text = string.Join(", ", ehsStandardValues);
                }
                else
                {
                    selectedEhsStandard.Text = "N/A";
                }
            }

            // The groups are refreshed even when there were no labels to remove.
            await UpdateEhsGroupsAsync();
        }

        private async System.Threading.Tasks.Task UpdateEhsGroupsAsync()
        {
            if (ViewModel.Communication?.AreaLabels != null)
            {
                // The Ids are collected per label, so a group with two labels contributes its Id
                // twice.
                var ehsStandardGroupIds = ViewModel.Communication.AreaLabels.Select(x => x.EhsStandardGroup.Id).ToList();

                // The API is queried only when at least one Id exists, using the device locale.
                // Otherwise Groups becomes an empty list without a network call.
                ViewModel.Communication.Groups = ehsStandardGroupIds.Any() ?
                    await MobileApiContext.CommComplaint.GetEhsCommGroupsAsync(ehsStandardGroupIds, App.DeviceLocaleId) :
                    new List<CommunicationGroup>();
            }
            else
            {
                ViewModel.Communication.Groups = new List<CommunicationGroup>();
            }
        }
    }
}
