/*
 * Lets a user close a communication by choosing recipients and entering a closing recommendation,
 * then submitting it through the view model. Recipients are found by a text lookup, picked one at
 * a time into Communication.Recipients, and shown as a comma-joined list.
 * CheckConfirmButtonControl enables the confirm button, and every recipient or recommendation
 * change runs it again. Most handlers do nothing unless ViewModel.Communication is set, which the
 * two-argument constructor does.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evnenor.Ehsip.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommunicationClosedPage : CommunicationClosedPageBase
    {
        public CommunicationClosedPage()
        {
            this.InitializeComponent();
            this.confirmButton.Clicked += this.ConfirmButton_Clicked;
            this.cancelButton.Clicked += this.CancelButton_Clicked;
            this.searchRecipientButton.Clicked += this.SearchRecipientButton_Clicked;
            var clearTap = new TapGestureRecognizer();
            // The clear control takes a tap recognizer rather than a Clicked handler.
            this.clearSelectedRecipientButton.GestureRecognizers.Add(clearTap);
            clearTap.Tapped += this.ClearSelectedRecipientButton_Clicked;
            // A selection is appended unless that user is already listed.
            this.recipients.SelectedIndexChanged += (s, e) =>
            {
                if (this.ViewModel.SelectedRecipient != null && this.ViewModel.Communication != null)
                {
                    if (this.ViewModel.Communication.Recipients == null)
                    {
                        // The list is created lazily because clearing the recipients sets it back
                        // to null.
                        this.ViewModel.Communication.Recipients = new List<User>();
                    }

                    // The check is by Id, so picking the user with Id 7 twice leaves one entry for
                    // that user.
                    if (!this.ViewModel.Communication.Recipients.Any(x => x.Id == this.ViewModel.SelectedRecipient.Id))
                    {
                        this.ViewModel.Communication.Recipients.Add(this.ViewModel.SelectedRecipient);
                    }

                    if (this.ViewModel.Communication.Recipients != null)
                    {
                        var recipients = this.ViewModel.Communication.Recipients.Select(x => x.FullNameEmployeeNumber);
                        this.selectedRecipients.Text = string.Join(", ", recipients);
                        this.CheckConfirmButtonControl();
                    }
                }
            };
            this.recommendation.TextChanged += (s, e) =>
            {
                this.CheckConfirmButtonControl();
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // This runs on each appearance and copies the original Recommendation into
            // ClosedRecommendation, or an empty string if it has none, which keeps confirm
            // disabled until text is entered.
            if (this.ViewModel.Communication != null)
            {
                if (!string.IsNullOrEmpty(this.ViewModel.Communication.Recommendation))
                {
                    this.ViewModel.Communication.ClosedRecommendation = this.ViewModel.Communication.Recommendation;
                }
                else
                {
                    this.ViewModel.Communication.ClosedRecommendation = string.Empty;
                }
            }
        }

        public CommunicationClosedPage(Communication comm, Action<Communication> callback = null) : this()
        {
            // The call to this() runs first, so the controls and their handlers already exist when
            // the communication is assigned.
            this.ViewModel.Communication = comm;
        }

        private async void SearchRecipientButton_Clicked(object sender, EventArgs e)
        {
            var query = this.searchRecipient.Text;
            // Only a null query is skipped, so an empty string still goes to the lookup.
            if (query != null)
            {
                await this.ViewModel.GetRecipientLookup(query);
                this.recipients.Focus();
            }
        }

        private void CheckConfirmButtonControl()
        {
            if (this.ViewModel.Communication != null)
            {
                // Confirm needs a non-null recipient list and a non-empty closing recommendation.
                if (this.ViewModel.Communication.Recipients != null && !string.IsNullOrEmpty(this.ViewModel.Communication.ClosedRecommendation))
                {
                    this.confirmButton.IsEnabled = true;
                }
                else
                {
                    this.confirmButton.IsEnabled = false;
                }
            }
        }

        private void ClearSelectedRecipientButton_Clicked(object sender, EventArgs e)
        {
            if (this.ViewModel.Communication != null && this.ViewModel.Communication.Recipients != null)
            {
                // Setting the list to null, not emptying it, disables confirm through the null
                // check.
                this.ViewModel.Communication.Recipients = null;
                this.selectedRecipients.Text = string.Empty;
                this.CheckConfirmButtonControl();
            }
        }

        private async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled during the request so a second tap cannot submit twice.
            this.confirmButton.IsEnabled = false;
            await this.ViewModel.ClosedRecommendation();

            // A non-null PrefixId after the call is read as success.
            if (this.ViewModel.PrefixId != null)
            {
                await this.DisplayAlert(StringResources.Create_Communication_Complaint, string.Format(StringResources.Closed_Successfully_Message, this.ViewModel.PrefixId), StringResources.OK);

                // Replacing MainPage leaves this page's navigation stack.
                App.Current.MainPage = new MainPage();
            }
            else
            {
                await this.DisplayAlert(StringResources.Communication_Complaint, StringResources.Please_Contact_Administrator, StringResources.OK);
            }

            this.confirmButton.IsEnabled = true;
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            // The button stays disabled during the pop so repeated taps cannot pop further pages.
            this.cancelButton.IsEnabled = false;
            await this.Navigation.PopAsync();
            this.cancelButton.IsEnabled = true;
        }
	}
}
