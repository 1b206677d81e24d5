/*
 * A Xamarin.Forms page for one step of editing a communication, where the user picks its category.
 * The argument constructor first runs the parameterless one, which loads the XAML and wires the
 * handlers, and then fills the view model. Each time the page appears, the picker is set to the
 * communication's category. Category Id 9 reveals an extra text field, and the buttons go back,
 * preview or save a draft.
 */
using Evnenor.Ehsip.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CommunicationWhoPage : CommunicationWhoPageBase
    {
        public CommunicationWhoPage()
        {
            InitializeComponent();

            backButton.Clicked += BackButton_Clicked;
            previewButton.Clicked += PreviewButton_Clicked;
            saveDraftButton.Clicked += SaveDraftButton_Clicked;
            // The category is read from the view model, not the picker. For Id 9 the field appears
            // filled with any stored Category_Other text; otherwise it is hidden and cleared.
            category.SelectedIndexChanged += (s, e) => {
                categoryOther.IsVisible = false;
                if (ViewModel.Communication.Category.Id == 9)
                {
                    categoryOther.IsVisible = true;
                    categoryOther.Text = ViewModel.Communication.Category_Other ?? string.Empty;
                }
                else
                    categoryOther.Text = string.Empty;
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.Communication != null)
            {
                if (ViewModel.Communication.Category != null)
                {
                    // IndexOf returns -1 for an unlisted category, so the picker falls back to the
                    // first entry.
                    var index = ViewModel.Categories.IndexOf(ViewModel.Communication.Category);
                    category.SelectedIndex = index > 0 ? index : 0;
                }
                else
                    category.SelectedIndex = 0;
            }
        }

        public CommunicationWhoPage(Communication comm, List<CommunicationCategory> categories, Action<Communication, List<CommunicationCategory>> callback = null) : this()
        {
            ViewModel.Categories = categories;
            ViewModel.Communication = comm;
        }

        private async void BackButton_Clicked(object sender, EventArgs e)
        {
            // Keeping the button disabled until the await finishes stops a second tap from popping
            // another page.
            backButton.IsEnabled = false;
            await Navigation.PopAsync();
            backButton.IsEnabled = true;
        }

        async void PreviewButton_Clicked(object sender, EventArgs e)
        {
            previewButton.IsEnabled = false;
            await Navigation.PushAsync(new CommunicationPreviewPage(ViewModel.Communication, null) { Title = StringResources.Preview });
            previewButton.IsEnabled = true;
        }

        async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
            saveDraftButton.IsEnabled = false;

            // The lambda lets the view model show alerts on this page, passing title, message and
            // cancel text.
            await ViewModel.SaveCommunicationDraft(async (t, m, c) => { await DisplayAlert(t, m, c); });

            saveDraftButton.IsEnabled = true;
        }
    }
}
