/*
 * Runs a two-stage complaint-communication menu. Each section button opens a detail page and hands
 * it the view model's shared Communication plus lookup lists, so edits made there land on the same
 * object this page later validates and sends. The initial submit saves the record and, once it
 * comes back with a PrefixId, swaps itself for the final submit button; that swap also lets
 * WireUpValidators show the per-section check marks. The final submit validates again, sends the
 * record and offers next steps in an action sheet. Draft save, preview and discard work alongside
 * both stages, and discard resets the record and replaces the app's main page.
 */
using Evnenor.Ehsip.ViewModels;
using Xamarin.Forms;
using System;
using System.Linq;
using Evnenor.Ehsip.Models;
using static Evnenor.Ehsip.ViewModels.CommunicationBaseViewModel;
using static Evnenor.Ehsip.StringResources;

namespace Evnenor.Ehsip
{
    public partial class CommunicationMenuPage : CommunicationMenuPageBase
    {
        /// <summary>
        /// The submit button's visibility is the stage flag. It is false until an initial submit
        /// yields a PrefixId and true after that, so no separate field has to be kept in step with
        /// the UI.
        /// </summary>
        bool _isSubmit => submitButton.IsVisible;

        /// <summary>
        /// Handlers are attached once here rather than in OnAppearing, which runs again each time a
        /// pushed section page is popped and would stack duplicate subscriptions.
        /// </summary>
        public CommunicationMenuPage()
        {
            InitializeComponent();
            Title = StringResources.Communication_Complaint;

            whenButton.Clicked += WhenButton_Clicked;
            whereButton.Clicked += WhereButton_Clicked;
            whatButton.Clicked += WhatButton_Clicked;
            whoButton.Clicked += WhoButton_Clicked;
            moreDetailsButton.Clicked += MoreDetailsButton_Clicked;
            assignLeaderButton.Clicked += AssignLeaderButton_Clicked;
            submitButton.Clicked += SubmitButton_Clicked;
            initialSubmitButton.Clicked += InitialSubmitButton_Clicked;
            saveDraftButton.Clicked += SaveDraftButton_Clicked;
            previewButton.Clicked += PreviewButton_Clicked;
            discardButton.Clicked += DiscardButton_Clicked;
        }

        #region Validation Wire-Ups
        /// <summary>
        /// Refreshes the view model's validator flags first and then reads them. Before the stage
        /// swap the check marks are left untouched, so they keep whatever visibility they already
        /// have.
        /// </summary>
        void WireUpValidators()
        {
            ViewModel.SetValidatorIndicator();

            // Communication data validators
            // only once the initial submit has shown the submit button (_isSubmit)
            if (_isSubmit)
            {
                checkedWhen.IsVisible = ViewModel.ValidatorWhen;
                checkedWhere.IsVisible = ViewModel.ValidatorWhere;
                checkedWhat.IsVisible = ViewModel.ValidatorWhat;
                checkedWho.IsVisible = ViewModel.ValidatorWho;
                checkedMoreDetails.IsVisible = ViewModel.ValidatorMoreDetails;
                checkedAssigned.IsVisible = ViewModel.ValidatorAssignedLeader;
            }
        }
        #endregion

        #region Override
        /// <summary>
        /// Because the method is async void, the caller continues as soon as the first await
        /// yields, while LoadMenuData is still filling the lists that the section handlers pass on.
        /// </summary>
        protected override async void OnLoaded()
        {
            base.OnLoaded();

            await ViewModel.LoadMenuData();
        }

        /// <summary>
        /// Runs on first display and again after every pushed section page is popped, so the check
        /// marks and the discard state are recomputed after each edit.
        /// </summary>
        protected override void OnAppearing()
        {
            IsBusy = true;

            WireUpValidators();
            // Discard stays enabled only while no PrefixId exists. A null Communication also
            // leaves it enabled, because the null-conditional turns the whole comparison into null
            // == null.
            discardButton.IsEnabled = ViewModel.Communication?.PrefixId == null;

            IsBusy = false;

            base.OnAppearing();
        }

        #endregion

        #region Menu Events
        /// <summary>
        /// Each section handler disables its own button until PushAsync completes, so a double tap
        /// cannot push two copies of the page. The button is re-enabled once the push finishes, not
        /// when the user comes back.
        /// </summary>
        async void WhenButton_Clicked(object sender, EventArgs e)
        {
            whenButton.IsEnabled = false;
            var page = new CommunicationWhenPage(ViewModel.Communication);
            page.Title = StringResources.When;
            await Navigation.PushAsync(page);
            whenButton.IsEnabled = true;
        }

        async void WhereButton_Clicked(object sender, EventArgs e)
        {
            whereButton.IsEnabled = false;
            // Besides the shared Communication, each section page receives only the lookup lists
            // it needs; here those are the sites and departments.
            var page = new CommunicationWherePage(ViewModel.Communication, ViewModel.Sites, ViewModel.Departments);
            page.Title = StringResources.Where;
            await Navigation.PushAsync(page);
            whereButton.IsEnabled = true;
        }

        async void WhatButton_Clicked(object sender, EventArgs e)
        {
            whatButton.IsEnabled = false;
            var page = new CommunicationWhatPage(ViewModel.Communication, ViewModel.Types, ViewModel.Concerns, ViewModel.Subtypes);
            page.Title = StringResources.What;
            await Navigation.PushAsync(page);
            whatButton.IsEnabled = true;
        }

        async void WhoButton_Clicked(object sender, EventArgs e)
        {
            whoButton.IsEnabled = false;
            var page = new CommunicationWhoPage(ViewModel.Communication, ViewModel.Categories);
            page.Title = StringResources.Who;
            await Navigation.PushAsync(page);
            whoButton.IsEnabled = true;
        }

        async void MoreDetailsButton_Clicked(object sender, EventArgs e)
        {
            moreDetailsButton.IsEnabled = false;
            var page = new CommunicationMoreDetailsPage(ViewModel.Communication, ViewModel.EhsStandardGroup, ViewModel.Severity);
            page.Title = StringResources.More_Details;
            await Navigation.PushAsync(page);
            moreDetailsButton.IsEnabled = true;
        }

        async void AssignLeaderButton_Clicked(object sender, EventArgs e)
        {
            assignLeaderButton.IsEnabled = false;
            var page = new CommunicationAssignLeaderPage(ViewModel.Communication, ViewModel.Owner);
            page.Title = StringResources.Assign_Leader;
            await Navigation.PushAsync(page);
            assignLeaderButton.IsEnabled = true;
        }
        #endregion

        #region Submit Events
        /// <summary>
        /// Checks run in a fixed order and each failure stops the chain with one alert: required
        /// fields first, then the When-independent section flags, then the future-date rule, then
        /// the English title, and only then the send. The assigned-leader flag is not checked here.
        /// </summary>
        async void SubmitButton_Clicked(object sender, EventArgs e)
        {
            submitButton.IsEnabled = false;

            // Validation
            var validationErrors = ViewModel.ValidateRequiredFields();

            // If errors exist but none is Site, Title or DepartmentOther, neither else-if branch
            // matches. No alert is shown and the button is simply re-enabled.
            if (!validationErrors.Any())
            {
                if (ViewModel.ValidatorWhat
                    && ViewModel.ValidatorWhere
                    && ViewModel.ValidatorWho
                    && ViewModel.ValidatorMoreDetails)
                {
                    // The comparison uses local DateTime.Now, so a communication time even a
                    // minute ahead of the device clock is rejected.
                    if (ViewModel.Communication.CommunicationDateTime > DateTime.Now)
                    {
                        await DisplayAlert(StringResources.Communication_Complaint,
                            StringResources.Validation_Communication_DateTime_Future,
                            StringResources.IR_OK);
                    }
                    else if (ViewModel.HasInvalidEnglishTitle())
                    {
                        await DisplayAlert(StringResources.Communication_Complaint,
                            string.Format(StringResources.Validation_English, StringResources.Title),
                            StringResources.IR_OK);
                    }
                    else
                    {
                        await ViewModel.SubmitCommunication();

                        // A non-null PrefixId after SubmitCommunication is the only success signal
                        // this page reads; a null one leads to the contact-administrator alert.
                        if (ViewModel.Communication.PrefixId != null)
                        {
                            // Draft saving stays off from here on. Its own handler is the only
                            // code that re-enables it, and that handler cannot run while the
                            // button is disabled.
                            saveDraftButton.IsEnabled = false;

                            // When an investigation is required, only Create CAPA is offered.
                            // Otherwise all four decisions are listed.
                            string[] decisionActions = ViewModel.Communication.IfInvestigationRequired
                                ? new[] { StringResources.Create_CAPA }
                                : new[] { StringResources.Create_CAPA, StringResources.Create_IP, StringResources.Close_With_Recommendation, StringResources.Close_With_No_Action };

                            // Cancelling or dismissing the sheet returns a value that matches none
                            // of the checks below, so nothing further happens.
                            var action = await DisplayActionSheet($"{ViewModel.Communication.PrefixId}\n{StringResources.Next_Decisions}", StringResources.Cancel, null, decisionActions);

                            // Create CAPA and Create IP only tell the user to continue in the
                            // desktop version. Just the two close options navigate.
                            if (action == StringResources.Create_CAPA)
                            {
                                await DisplayAlert(StringResources.Create_CAPA, StringResources.Proceed_Desktop_Version, StringResources.OK);
                            }

                            // This repeats the flag test so that the three extra decisions are
                            // acted on only in the case where the sheet offered them.
                            if (!ViewModel.Communication.IfInvestigationRequired)
                            {
                                if (action == StringResources.Create_IP)
                                {
                                    await DisplayAlert(StringResources.Create_IP, StringResources.Proceed_Desktop_Version, StringResources.OK);
                                }

                                if (action == StringResources.Close_With_Recommendation)
                                {
                                    var page = new CommunicationClosedPage(ViewModel.Communication);
                                    page.Title = StringResources.Communication_Complaint;
                                    await Navigation.PushAsync(page);
                                }

                                if (action == StringResources.Close_With_No_Action)
                                {
                                    var page = new CommunicationClosedNoActionPage(ViewModel.Communication);
                                    page.Title = StringResources.Communication_Complaint;
                                    await Navigation.PushAsync(page);
                                }
                            }
                        }
                        else
                        {
                            await DisplayAlert(StringResources.Communication_Complaint,
                                StringResources.Please_Contact_Administrator,
                                StringResources.OK);
                        }
                    }
                }
                else
                {
                    await DisplayAlert(StringResources.Communication_Complaint,
                        StringResources.Validation_Mandatory_Message,
                        StringResources.OK);
                }
            }
            else if (validationErrors.Contains(CommunicationValidationError.Site) || validationErrors.Contains(CommunicationValidationError.Title))
            {
                await DisplayAlert(StringResources.Communication_Complaint,
                    StringResources.Validation_Mandatory_Message,
                    StringResources.OK);
            }
            else if (validationErrors.Contains(CommunicationValidationError.DepartmentOther))
            {
                await DisplayAlert(StringResources.Communication_Complaint,
                    StringResources.CC_Placeholder_Department_Other,
                    StringResources.OK);
            }

            submitButton.IsEnabled = true;
        }

        /// <summary>
        /// Uses the same required-field check as the final submit but the Initial validator flags.
        /// Instead of picking out specific errors, it lists every missing field by its humanized
        /// name.
        /// </summary>
        async void InitialSubmitButton_Clicked(object sender, EventArgs e)
        {
            initialSubmitButton.IsEnabled = false;

            // Validation
            var validationErrors = ViewModel.ValidateRequiredFields();

            if (!validationErrors.Any())
            {
                if (ViewModel.ValidatorInitialWhat
                    && ViewModel.ValidatorInitialWhere
                    && ViewModel.ValidatorInitialWho
                    && ViewModel.ValidatorInitialMoreDetails)
                {
                    // WHEN Date validation
                    if (ViewModel.Communication.CommunicationDateTime > DateTime.Now)
                    {
                        await DisplayAlert(StringResources.Communication_Complaint,
                            StringResources.Validation_Communication_DateTime_Future,
                            StringResources.IR_OK);
                    }
                    else if (ViewModel.HasInvalidEnglishTitle()) // NonEnglish Validation
                    {
                        await DisplayAlert(StringResources.Communication_Complaint,
                            string.Format(StringResources.Validation_English, StringResources.Title),
                            StringResources.IR_OK);
                    }
                    else
                    {
                        // The true argument is the only difference from any other
                        // SaveCommunication call visible here, and the PrefixId check below
                        // decides whether the save counts as done.
                        await ViewModel.SaveCommunication(true);

                        if (ViewModel.Communication.PrefixId != null)
                        {
                            // The marks are set directly because WireUpValidators skips them until
                            // the submit button is visible, and no OnAppearing follows this
                            // handler to refresh them.
                            checkedWhen.IsVisible = ViewModel.ValidatorWhen;
                            checkedWhere.IsVisible = ViewModel.ValidatorWhere;
                            checkedWhat.IsVisible = ViewModel.ValidatorWhat;
                            checkedWho.IsVisible = ViewModel.ValidatorWho;
                            checkedMoreDetails.IsVisible = ViewModel.ValidatorMoreDetails;
                            checkedAssigned.IsVisible = ViewModel.ValidatorAssignedLeader;

                            // After the swap, discard is disabled and later OnAppearing calls keep
                            // it off because PrefixId is now set. Final submit then takes over
                            // from the initial one.
                            discardButton.IsEnabled = false;
                            initialSubmitButton.IsVisible = false;
                            submitButton.IsVisible = true;

                            // For a Type whose Id is 5, or a record flagged for media attention,
                            // the divisional leads and regional managers are fetched one after the
                            // other from the site before the major-incident page is pushed. The
                            // two branches differ only in the reason text.
                            if (ViewModel.Communication.Type.Id == 5)
                            {
                                var divisionalLeads = await ViewModel.Communication.Site.GetDivisionalLeadsAsync();

                                // Regional Managers
                                var regionalManagers = await ViewModel.Communication.Site.GetRegionalManagersAsync();

                                await Navigation.PushAsync(new CommunicationMajorIncidentPage(StringResources.CC_Major_Incident_Reason_Allegation, regionalManagers, divisionalLeads, true));
                            }
                            else if (ViewModel.Communication.IsMediaAttentionRequired)
                            {
                                var divisionalLeads = await ViewModel.Communication.Site.GetDivisionalLeadsAsync();

                                var regionalManagers = await ViewModel.Communication.Site.GetRegionalManagersAsync();

                                await Navigation.PushAsync(new CommunicationMajorIncidentPage(StringResources.CC_Major_Incident_Reason_MediaAttention, regionalManagers, divisionalLeads, true));
                            }

                            // This alert is awaited only after any major-incident push has
                            // completed, and it shows the new PrefixId in the message.
                            await DisplayAlert(StringResources.Create_Communication_Complaint,
                                string.Format(StringResources.Saved_Successfully_Message, ViewModel.Communication.PrefixId),
                                StringResources.OK);
                        }
                        else
                        {
                            // Restoring the initial-stage buttons leaves the page ready for
                            // another initial submit.
                            initialSubmitButton.IsVisible = true;
                            submitButton.IsVisible = false;

                            await DisplayAlert(StringResources.Communication_Complaint,
                                StringResources.Please_Contact_Administrator,
                                StringResources.OK);
                        }
                    }
                }
                else
                {
                    await DisplayAlert(StringResources.Communication_Complaint,
                        StringResources.Validation_Mandatory_Initial_Message,
                        StringResources.OK);
                }
            }
            else
            {
                // Any non-empty error set reaches this branch. For example, two errors produce one
                // alert naming both fields, separated by a comma.
                var errorNames = ViewModel.HumanizeValidationErrors(validationErrors);

                await DisplayAlert(StringResources.Communication_Complaint,
                    string.Format(StringResources.Validation_Required, string.Join(", ", errorNames)),
                    StringResources.OK);
            }

            initialSubmitButton.IsEnabled = true;
        }

        async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            saveDraftButton.IsEnabled = false;

            // The view model gets a callback that wraps DisplayAlert, with arguments in title,
            // message and cancel-text order. It can raise its own alerts without holding a
            // reference to the page.
            await ViewModel.SaveCommunicationDraft(async (t, m, c) => await DisplayAlert(t, m, c));

            saveDraftButton.IsEnabled = true;
        }

        async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            previewButton.IsEnabled = false;

            // Preview is given the same live Communication, so it reflects any edits that have not
            // yet been saved.
            var page = new CommunicationPreviewPage(ViewModel.Communication);
            page.Title = StringResources.Preview;
            await Navigation.PushAsync(page);

            previewButton.IsEnabled = true;
        }

        async void DiscardButton_Clicked(object sender, EventArgs e)
        {
            discardButton.IsEnabled = false;

            if (await DisplayAlert(StringResources.Communication_Complaint,
                  StringResources.Discard_Confirm_Message,
                  StringResources.Confirm,
                  StringResources.Cancel))
            {
                // On confirm, the record is replaced by a fresh instance and the whole navigation
                // stack is dropped by swapping the main page. On cancel nothing changes except
                // that the button is re-enabled.
                ViewModel.Communication = new Models.Communication();
                App.Current.MainPage = new MainPage();
            }

            discardButton.IsEnabled = true;
        }
        #endregion
    }
}
