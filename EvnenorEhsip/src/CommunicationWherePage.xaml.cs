/*
 * Lets the user pick the site and department of a communication, then go back, preview it or save
 * it as a draft. The constructor stores the communication and its lists on the view model, and
 * OnAppearing moves both pickers to the matching entries. Each button is disabled while its
 * awaited work runs and is re-enabled afterward.
 */
namespace Evnenor.Ehsip
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class CommunicationWherePage : CommunicationWherePageBase
    {
        public CommunicationWherePage()
        {
            InitializeComponent();

            this.backButton.Clicked += BackButton_Clicked;
            this.previewButton.Clicked += PreviewButton_Clicked;
            this.saveDraftButton.Clicked += SaveDraftButton_Clicked;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The pickers are synced each time the page appears, using the view model's Sites and
            // Departments. With no communication, the pickers are left unchanged.
            if (this.ViewModel.Communication != null)
            {
                if (this.ViewModel.Communication.Site != null)
                {
                    // The site is matched by Id, so a different object with the same Id still
                    // counts as a match. The department below is found through IndexOf, which uses
                    // the type's equality.
                    var matchedSite = this.ViewModel.Sites.FirstOrDefault(x => x.Id == this.ViewModel.Communication.Site.Id);
                    int currentIndex = this.ViewModel.Sites.IndexOf(matchedSite);

                    // A site that is not in the list gives an index of -1, which falls back to the
                    // first entry, as index 0 also does.
                    this.site.SelectedIndex = (currentIndex > 0) ? currentIndex : 0;
                }
                else { this.site.SelectedIndex = 0; }

                if (this.ViewModel.Communication.Department != null)
                {
                    int currentIndex = this.ViewModel.Departments.IndexOf(this.ViewModel.Communication.Department);

                    this.department.SelectedIndex = (currentIndex > 0) ? currentIndex : 0;
                }
                else { this.department.SelectedIndex = 0; }
            }
        }

        public CommunicationWherePage(Evnenor.Ehsip.Models.Communication comm, List<Evnenor.Ehsip.Models.Site> sites, List<Evnenor.Ehsip.Models.Department> departments, Action<Evnenor.Ehsip.Models.Communication, List<Evnenor.Ehsip.Models.Site>, List<Evnenor.Ehsip.Models.Department>> callback = null)
            : this()
        {
            this.ViewModel.Sites = sites;
            this.ViewModel.Departments = departments;
            this.ViewModel.Communication = comm;
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // Disabling the button keeps a second tap from starting another pop while the first
            // one is awaited.
            this.backButton.IsEnabled = false;

            await this.Navigation.PopAsync();

            this.backButton.IsEnabled = true;
        }

        private async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            this.previewButton.IsEnabled = false;

            CommunicationPreviewPage page = new CommunicationPreviewPage(this.ViewModel.Communication, null)
            {
                Title = StringResources.Preview
            };

            await this.Navigation.PushAsync(page);

            this.previewButton.IsEnabled = true;
        }

        private async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            this.saveDraftButton.IsEnabled = false;

            // The lambda lets the view model show an alert with a title, a message and a button
            // text without holding a reference to the page.
            await this.ViewModel.SaveCommunicationDraft(async (t, m, c) =>
            {
                await this.DisplayAlert(t, m, c);
                return;
            });

            this.saveDraftButton.IsEnabled = true;
        }

        private void Department_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Picking a department that is not marked IsOther clears any free-text department name
            // left from an earlier choice.
            if (!((sender as Picker).SelectedItem as Evnenor.Ehsip.Models.Department).IsOther)
            {
                this.ViewModel.Communication.DepartmentOther = string.Empty;
            }
        }
    }
}
