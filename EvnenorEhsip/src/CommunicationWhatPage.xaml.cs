/*
 * Edits the descriptive part of a communication: its type, subtype, concern toggles and the
 * regulatory, media-attention and business-sensitive flags, with back, preview and save-draft
 * actions. The parameterless constructor wires every handler and hides the conditional layouts.
 * The data constructor then fills the view model's lists and communication, which OnAppearing uses
 * to set the pickers and visibility. Row taps and concern buttons both end in ConcernsSelection,
 * which rebuilds Communication.Concerns from the toggled entries. Type changes run
 * Type_IndexChanged, which decides which type-specific layouts are shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Evnenor.Ehsip.Controls;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Storage;
using Evnenor.Ehsip.Tools;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    public partial class CommunicationWhatPage : CommunicationWhatPageBase
    {
        public CommunicationWhatPage()
        {
            InitializeComponent();
            concernsList.ItemTemplate = CreateConcernTemplate();

            // Height is recomputed as count × RowHeight each time a row appears, e.g. 4 concerns
            // at RowHeight 44 gives 176, so the list is tall enough for every row.
            concernsList.ItemAppearing += (s, e) =>
            {
                if (ViewModel.Concerns != null)
                {
                    concernsList.HeightRequest = ViewModel.Concerns.Count * concernsList.RowHeight;
                }
            };

            this.concernsList.ItemTapped += (s, e) =>
            {
                // Only enabled rows toggle; ConcernsSelection then syncs the communication, and
                // SelectedItem is cleared afterwards, even for disabled rows, so the row is not
                // left highlighted.
                var selected = concernsList.SelectedItem as SelectableEntity<CommunicationConcern>;

                if (selected != null && selected.IsEnabled)
                {
                    var entity = ViewModel.Concerns.FirstOrDefault(x => x == selected);

                    if (entity != null)
                    {
                        entity.IsSelected = !entity.IsSelected;
                    }

                    this.ConcernsSelection();
                }

                concernsList.SelectedItem = null;
            };

            isRegulatoryButton.Clicked += (s, e) =>
            {
                // RegulatoryActions is cleared on every toggle, on as well as off, so switching it
                // on always starts from empty text.
                ViewModel.Communication.IsRegulatoryActions = !ViewModel.Communication.IsRegulatoryActions;
                this.regulatoryActions.IsVisible = ViewModel.Communication.IsRegulatoryActions;
                this.specifyActionPlaceholder.IsVisible = ViewModel.Communication.IsRegulatoryActions;
                ViewModel.Communication.RegulatoryActions = string.Empty;
            };

            // On iOS the picker commits only when the user finishes choosing, so Type_IndexChanged
            // fires once per confirmed choice rather than while scrolling.
            this.type.On<iOS>().SetUpdateMode(UpdateMode.WhenFinished);
            this.type.SelectedIndexChanged += Type_IndexChanged;
            this.subtype.SelectedIndexChanged += (s, e) =>
            {
                // Subtype Id 1 cannot be handled on this page: the user is told to continue in the
                // desktop version and the picker returns to index 0.
                if (this.ViewModel.Communication?.Subtype != null && this.ViewModel.Communication.Subtype.Id == 1)
                {
                    DisplayAlert($"{StringResources.Subtype}: {this.ViewModel.Communication.Subtype.Name}", StringResources.Proceed_Desktop_Version, StringResources.OK);
                    subtype.SelectedIndex = 0;
                }
            };
            
            mediaAttentionRequiredButton.Clicked += (s, e) =>
            {
                ViewModel.Communication.IsMediaAttentionRequired = !ViewModel.Communication.IsMediaAttentionRequired;
            };

            // These start hidden and are revealed later by concern or type changes.
            regulatoryCitationPermitLayout.IsVisible = false;
            mediaAttentionLayout.IsVisible = false;
            contactPersonnel.IsVisible = false;
            contactPersonnel.AssignTapGesture(contactPersonnelTap);
            this.backButton.Clicked += BackButton_Clicked;
            this.previewButton.Clicked += PreviewButton_Clicked;
            this.saveDraftButton.Clicked += SaveDraftButton_Clicked;
        }
        
        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel.Communication != null)
            {
                ViewModel.LoadUserTypesListAsync();

                if (ViewModel.Communication.Type != null)
                {
                    // IndexOf gives -1 when the stored type is not in the list, and the ternary
                    // maps -1 and 0 to 0, e.g. found at 3 selects 3, missing selects 0. Changing
                    // SelectedIndex raises SelectedIndexChanged, so Type_IndexChanged runs here
                    // too.
                    var tp = this.ViewModel.Types.IndexOf(this.ViewModel.Communication.Type);
                    type.SelectedIndex = tp > 0 ? tp : 0;
                }
                else
                {
                    type.SelectedIndex = 0;
                }

                if (this.ViewModel.Communication.Subtype != null)
                {
                    var st = ViewModel.Subtypes.IndexOf(this.ViewModel.Communication.Subtype);
                    subtype.SelectedIndex = st > 0 ? st : 0;
                }
                else
                {
                    subtype.SelectedIndex = 0;
                }

                this.regulatoryActions.IsVisible = ViewModel.Communication.IsRegulatoryActions;
                this.specifyActionPlaceholder.IsVisible = ViewModel.Communication.IsRegulatoryActions;

                // Uses the same concern-Id check as ConcernsSelection, so a reopened page shows
                // the citation/permit field only if concern Id 1 or 2 is already on the
                // communication.
                if (this.ViewModel.Communication?.Concerns != null)
                {
                    var containsFinance = this.ViewModel.Communication.Concerns.FirstOrDefault(x => x.Id == 1 || x.Id == 2);

                    if (containsFinance != null)
                    {
                        this.regulatoryCitationPermitLayout.IsVisible = true;
                    }
                    else
                    {
                        this.regulatoryCitationPermit.Text = string.Empty;
                        this.regulatoryCitationPermitLayout.IsVisible = false;
                    }
                }
            }

            // Refreshed on every appearance and again after a draft save.
            ViewModel.RefreshIsMajorIncidentIndicator();
        }

        /// <summary>
        /// Chains to the parameterless constructor so controls and handlers exist before the data
        /// is assigned; OnAppearing reads these values.
        /// </summary>
        public CommunicationWhatPage(Models.Communication comm, List<Models.CommunicationType> types, List<SelectableEntity<CommunicationConcern>> selectedConcerns, List<CommunicationSubtype> subtypes, Action<Models.Communication, List<CommunicationType>, List<SelectableEntity<CommunicationConcern>>, List<CommunicationSubtype>> callback = null) : this()
        {
            ViewModel.Types = types;
            ViewModel.Concerns = selectedConcerns;
            ViewModel.Subtypes = subtypes;
            ViewModel.Communication = comm;
        }

        /// <summary>
        /// Admins may always toggle, as may anyone on an unsaved communication (Id null). A saved
        /// communication of type 5 that is already business sensitive cannot be unmarked by other
        /// users. Every other saved communication may be toggled.
        /// </summary>
        public void BusinessSensitiveButton_Clicked(object sender, EventArgs e)
        {
            bool isBsAllowedToChange = false;
            var user = EntityManager.GetEntity<User>();

            if (user.IsSystemAdmin || user.IsDivisionalAdmin || user.IsCorporateAdmin)
            {
                isBsAllowedToChange = true;
            }
            else if (ViewModel.Communication.Id == null)
            {
                isBsAllowedToChange = true;
            }
            else if (ViewModel.Communication.Id != null && 
                     ViewModel.Communication.Type?.Id == 5 && // CC_AllegationCommunicationType
                     ViewModel.Communication.IsBusinessSensitive)
            {
                isBsAllowedToChange = false;   
            }
            else
            {
                isBsAllowedToChange = true;
            }

            if (isBsAllowedToChange)
            {
                ViewModel.Communication.IsBusinessSensitive = !ViewModel.Communication.IsBusinessSensitive;
            }
        }

        public void Concern_Clicked(object sender, EventArgs e)
        {
            var button = (Button)sender;
            // The button's CommandParameter carries its row's entity; if it is missing, nothing
            // toggles but the communication is still resynced.
            var selected = button.CommandParameter as SelectableEntity<CommunicationConcern>;

            var entity = ViewModel.Concerns.FirstOrDefault(x => x == selected);

            // Disabled rows are ignored, as they are when the row itself is tapped.
            if (entity != null && entity.IsEnabled)
            {
                entity.IsSelected = !entity.IsSelected;
            }

            ConcernsSelection();
        }

        /// <summary>
        /// Builds a new list on each call, so deselected concerns drop out, and order follows
        /// ViewModel.Concerns. Example: entries with Ids 3 and 2 selected give Concerns [3, 2], and
        /// Id 2 makes the citation/permit layout visible. With neither 1 nor 2 selected, the field
        /// text is emptied so a hidden value is not kept on the form.
        /// </summary>
        private void ConcernsSelection()
        {
            var concerns = ViewModel.Concerns;
            ViewModel.Communication.Concerns = new List<CommunicationConcern>();

            for (int i = 0; i < concerns.Count; i++)
            {
                if (concerns[i].IsSelected)
                {
                    ViewModel.Communication.Concerns.Add(concerns[i].Entity);
                }
            }

            if (this.ViewModel.Communication?.Concerns != null)
            {
                var containsFinance = this.ViewModel.Communication.Concerns.FirstOrDefault(x => x.Id == 1 || x.Id == 2);

                if (containsFinance != null)
                {
                    this.regulatoryCitationPermitLayout.IsVisible = true;
                }
                else
                {
                    this.regulatoryCitationPermit.Text = string.Empty;
                    this.regulatoryCitationPermitLayout.IsVisible = false;
                }
            }
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled until navigation completes, so a double tap cannot pop
            // twice.
            this.backButton.IsEnabled = false;

            await Navigation.PopAsync();

            this.backButton.IsEnabled = true;
        }

        private async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            // Re-enabled only after the preview page has been pushed, which prevents pushing
            // duplicate preview pages.
            this.previewButton.IsEnabled = false;

            CommunicationPreviewPage cpp = new CommunicationPreviewPage(ViewModel.Communication, null);
            cpp.Title = StringResources.Preview;
            await Navigation.PushAsync(cpp);

            this.previewButton.IsEnabled = true;
        }

        private async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            this.saveDraftButton.IsEnabled = false;

            // The view model reports results through this callback, which shows them as an alert
            // with title, message and button text.
            await ViewModel.SaveCommunicationDraft(async (t, m, c) =>
            {
                await DisplayAlert(t, m, c);
            });

            this.saveDraftButton.IsEnabled = true;

            this.ViewModel.RefreshIsMajorIncidentIndicator();
        }

        /// <summary>
        /// All three type-specific layouts are hidden first and then shown again by type Id. Id 1
        /// shows the fine and regulatory layouts. Id 5 shows contact personnel and clears media
        /// attention. Other non-zero Ids hide contact personnel, while Id 0 leaves it unchanged.
        /// Ids 1–3 show media attention, so Id 2 ends with only that layout visible.
        /// </summary>
        private async void Type_IndexChanged(object sender, EventArgs e)
        {
            this.fineImposedLayout.IsVisible = false;
            this.regulatoryActionsLayout.IsVisible = false;
            this.mediaAttentionLayout.IsVisible = false;

            if (this.ViewModel.Communication?.Type != null)
            {
                if (this.ViewModel.Communication.Type.Id == 1)
                {
                    this.fineImposedLayout.IsVisible = true;
                    this.regulatoryActionsLayout.IsVisible = true;
                }

                if (this.ViewModel.Communication.Type.Id == 5) // CC_AllegationCommunicationType
                {
                    this.contactPersonnel.IsVisible = true;

                    // The major-incident page opens only while the picker is focused, so index
                    // changes made in code, such as in OnAppearing, do not open it.
                    if (this.type.IsFocused)
                    {
                        await Navigation.PushAsync(new CommunicationMajorIncidentPage(StringResources.CC_Major_Incident_Reason_Allegation, this.ViewModel.RegionalManagers, this.ViewModel.DivisionalLeads, true));
                    }

                    this.ViewModel.Communication.IsMediaAttentionRequired = false;
                }
                else if (this.ViewModel.Communication.Type.Id != 0 && this.ViewModel.Communication.Type.Id != 5) // != CC_AllegationCommunicationType
                {
                    this.contactPersonnel.IsVisible = false;
                }

                var listTypesToShow = new List<int> { 1, 2, 3 };

                this.mediaAttentionLayout.IsVisible = listTypesToShow.Contains(this.ViewModel.Communication.Type.Id);
            }
        }

        private async void contactPersonnelTap(object sender, EventArgs e)
        {
            // Tapping contact personnel opens the same page as a type-5 selection, but passes
            // false as its last argument instead of true.
            await Navigation.PushAsync(new CommunicationMajorIncidentPage(StringResources.CC_Major_Incident_Reason_Allegation, this.ViewModel.RegionalManagers, this.ViewModel.DivisionalLeads, false));
        }

        private void TypeOnUnfocused(object sender, FocusEventArgs e)
        {
            // Reruns the type logic after the picker loses focus; because it is no longer focused,
            // type 5 does not open the major-incident page again.
            this.Type_IndexChanged(sender, e);
        }
    }
}
