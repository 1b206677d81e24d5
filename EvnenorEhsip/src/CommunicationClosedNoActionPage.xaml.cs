/*
 * Lets the user close a communication with no action after entering a justification. The
 * constructor wires the buttons and keeps the confirm button enabled only while the view model's
 * communication has a non-empty CloseJustification. The confirm handler asks the view model to
 * close it and treats a non-null PrefixId as success, replacing the main page, while cancel pops
 * back.
 */
using Evnenor.Ehsip.Models;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationClosedNoActionPage : CommunicationClosedNoActionPageBase
    {
        public CommunicationClosedNoActionPage()
        {
            InitializeComponent();

            this.confirmButton.Clicked += this.ConfirmButton_Clicked;
            this.cancelButton.Clicked += this.CancelButton_Clicked;

            // Reads the view model's CloseJustification rather than the event's new text; when
            // Communication is null the button keeps its current state.
            this.justification.TextChanged += (s, e) =>
            {
                if(this.ViewModel.Communication != null)
                {
                    if(!string.IsNullOrEmpty(this.ViewModel.Communication.CloseJustification))
                    {
                        this.confirmButton.IsEnabled = true;
                    }
                    else
                    {
                        this.confirmButton.IsEnabled = false;
                    }
                }
            };
        }

        /// <summary>
        /// Work around for accessing page navigation parameters
        /// Pass Communication accessed from communication details page to CommunicationClosedNoActionPageViewModel
        /// </summary>
        /// <param name="comm">communication from CommunicationDetailPage</param>
        /// <param name="callback">optional callback, not invoked by this page</param>
        public CommunicationClosedNoActionPage(Communication comm, Action<Communication> callback = null) : this()
        {
            this.ViewModel.Communication = comm;
        }

        private async void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            // Disabled during the await so repeated taps can't start a second close.
            this.confirmButton.IsEnabled = false;
            await this.ViewModel.CloseCommunicationWithNoAction();
            
            // A null PrefixId after the call is treated as failure.
            if(this.ViewModel.PrefixId != null)
            {
                await DisplayAlert(StringResources.Create_Communication_Complaint,
                    string.Format(StringResources.Closed_Successfully_Message, this.ViewModel.PrefixId), StringResources.OK);
                // Replacing MainPage discards the navigation stack, so the closed communication
                // can't be reached by going back.
                Application.Current.MainPage = new MainPage();
            }
            else
            {
                await DisplayAlert(StringResources.Communication_Complaint,
                    StringResources.Please_Contact_Administrator, StringResources.OK);
            }

            this.confirmButton.IsEnabled = true;
        }

        private async void CancelButton_Clicked(object sender, EventArgs e)
        {
            this.cancelButton.IsEnabled = false;
            await this.Navigation.PopAsync();
            this.cancelButton.IsEnabled = true;
        }
    }
}
