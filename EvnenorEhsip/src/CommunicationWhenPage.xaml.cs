/*
 * Page code that wires three buttons to navigation and draft saving; each handler disables its
 * button while its awaited step runs and re-enables it afterwards, so repeated taps cannot start
 * it twice. The communication passed to the second constructor is stored on the view model, which
 * preview and save both read.
 */
using Microsoft.AppCenter.Analytics;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Evnenor.Ehsip.Models;
using Xamarin.Essentials;

namespace Evnenor.Ehsip
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CommunicationWhenPage : CommunicationWhenPageBase
	{
		public CommunicationWhenPage()
		{
			InitializeComponent();

			backButton.Clicked += BackButton_Clicked;
			previewButton.Clicked += PreviewButton_Clicked;
			saveDraftButton.Clicked += SaveDraftButton_Clicked;

        }

		/// <summary>
		/// Chains to the parameterless constructor, so the page is built and the buttons are wired
		/// before the communication is assigned.
		/// </summary>
		public CommunicationWhenPage(Communication comm,Action<Communication> callback=null):this()
		{
			ViewModel.Communication = comm;
		}

		async void BackButton_Clicked(object sender, EventArgs e)
		{
			backButton.IsEnabled = false;
			await Navigation.PopAsync();
			backButton.IsEnabled = true;
		}

		async void PreviewButton_Clicked(object sender, EventArgs e)
		{
			previewButton.IsEnabled = false;
			CommunicationPreviewPage preview = new CommunicationPreviewPage(ViewModel.Communication);
			preview.Title = StringResources.Preview;
            await Navigation.PushAsync(preview);
			previewButton.IsEnabled = true;
		}

        async void SaveDraftButton_Clicked(object sender, EventArgs e)
        {
			saveDraftButton.IsEnabled = false;
			// The view model gets a delegate that shows its title, message and cancel text as an
			// alert on this page.
			await ViewModel.SaveCommunicationDraft(async (t,m,c) =>
			{
				await DisplayAlert(t, m, c);
				return;
			});
            saveDraftButton.IsEnabled = true;
		}
	}
}
