/*
 * Lets the user choose the owner of a communication, look up project and investigation leaders,
 * preview the communication and save it as a draft. The constructor wires the control events, and
 * OnLoaded fills the owner picker from the view model. The selectedOwnerIndex field is shared by
 * OnLoaded and the picker handler: it stays -1 until loading sets the first selection, so that
 * first selection raises no confirmation prompt.
 */
using Xamarin.Forms;
using Evnenor.Ehsip.Models;
using Evnenor.Ehsip.Controls;
using System.Linq;
using Evnenor.Ehsip.Storage;
using System;
using System.Collections.Generic;

namespace Evnenor.Ehsip
{
    public partial class CommunicationAssignLeaderPage : CommunicationAssignLeaderPageBase
    {
        /// <summary>
        /// Last confirmed picker position. The value -1 means no confirmed selection yet.
        /// </summary>
        private int selectedOwnerIndex = -1;

        public CommunicationAssignLeaderPage()
        {
            InitializeComponent();

            backButton.Clicked += BackButton_Clicked;
            previewButton.Clicked += PreviewButton_Clicked;
            saveDraftButton.Clicked += SaveDraftButton_Clicked;
            searchProjectLeaderButton.Clicked += SearchProjectLeaderButton_Clicked;
            searchInvestigationLeaderButton.Clicked += SearchInvestigationLeaderButton_Clicked;
            owner.SelectedIndexChanged += OwnerPicker_Changed;
        }

        protected override async void OnLoaded()
        {
            base.OnLoaded();

            // The owner list must be loaded before the communication's owner can be matched
            // against it.
            await ViewModel.GetOwnerLookup();

            // Without a communication there is no owner to show.
            if (ViewModel.Communication == null)
                return;

            // A missing owner, or one not found in the lookup list, falls back to the User
            // returned by EntityManager.
            if (ViewModel.Communication.Owner == null)
            {
                ViewModel.Communication.Owner = EntityManager.GetEntity<User>();
            }
            else
            {
                var itemFound = ViewModel.Owner.FirstOrDefault(x => x.Id == ViewModel.Communication.Owner.Id);
                if (itemFound == null)
                {
                    ViewModel.Communication.Owner = EntityManager.GetEntity<User>();
                }
            }

            var selectedItem = ViewModel.Owner.FirstOrDefault(x => x.Id == ViewModel.Communication.Owner.Id);

            int selectedIndex = ViewModel.Owner.IndexOf(selectedItem);

            // IndexOf returns -1 when no match exists, for example when the fallback user is not
            // in the list. That value becomes 0, so the picker shows the first owner.
            owner.SelectedIndex = selectedIndex > 0 ? selectedIndex : 0;
            // Set after SelectedIndex so the change event raised above still sees -1 and does not
            // prompt.
            selectedOwnerIndex = owner.SelectedIndex;
        }

        /// <summary>
        /// Chains to the parameterless constructor so controls and handlers exist before the view
        /// model values are assigned.
        /// </summary>
        public CommunicationAssignLeaderPage(Models.Communication comm, List<User> owner, Action<Models.Communication, List<User>> callback = null) : this()
        {
            ViewModel.Owner = owner;
            ViewModel.Communication = comm;
        }

        async void SearchProjectLeaderButton_Clicked(object sender, EventArgs e)
        {
            var searchString = searchProjectLeader.Text;

            // Only null text is skipped. An empty string still runs the lookup.
            if (searchString != null)
            {
                await ViewModel.GetProjectLeaderLookup(searchString);
                projectLeader.Focus();
            }
        }

        async void SearchInvestigationLeaderButton_Clicked(object sender, EventArgs e)
        {
            var searchString = searchInvestigationLeader.Text;

            if (searchString != null)
            {
                await ViewModel.GetInvestigationLeaderLookup(searchString);
                investigationLeader.Focus();
            }
        }

        async void BackButton_Clicked(object sender, EventArgs e)
        {
            // Disabled while awaiting to block repeated taps.
            backButton.IsEnabled = false;
            await Navigation.PopAsync();
            backButton.IsEnabled = true;
        }

        async void OwnerPicker_Changed(object sender, EventArgs e)
        {
            // When a declined change is reverted, the event fires again with the index equal to
            // selectedOwnerIndex, so this check prevents a second prompt.
            if (selectedOwnerIndex != owner.SelectedIndex && selectedOwnerIndex != -1)
            {
                var result = await DisplayAlert(StringResources.Communication_Complaint, StringResources.Confirmation_Owner_Change, StringResources.Yes, StringResources.No);

                if (result)
                {
                    selectedOwnerIndex = owner.SelectedIndex;
                }
                else
                {
                    owner.SelectedIndex = selectedOwnerIndex;
                }
            }
        }

        async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            previewButton.IsEnabled = false;

            var page = new CommunicationPreviewPage(ViewModel.Communication, null)
            {
                Title = StringResources.Preview,
            };

            await Navigation.PushAsync(page);
            previewButton.IsEnabled = true;
        }

        async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            saveDraftButton.IsEnabled = false;

            // The callback lets the view model show its result messages as alerts on this page.
            await ViewModel.SaveCommunicationDraft(async (t, m, c) =>
            {
                await DisplayAlert(t, m, c);
            });

            saveDraftButton.IsEnabled = true;
        }
    }
}
