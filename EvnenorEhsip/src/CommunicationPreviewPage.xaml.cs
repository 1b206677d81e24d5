/*
 * Xamarin.Forms page that loads its XAML layout and, when constructed with a communication, hands
 * that communication to its view model.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Evnenor.Ehsip
{
	public partial class CommunicationPreviewPage : CommunicationPreviewPageBase
    {
		public CommunicationPreviewPage () {

            InitializeComponent();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();
		}



		public CommunicationPreviewPage(Evnenor.Ehsip.Models.Communication comm, Action<Evnenor.Ehsip.Models.Communication> callback = null) : this()
		{
			// The chained this() call has already run InitializeComponent before the communication
			// is assigned here.
			ViewModel.Communication = comm;
		}
	}
}
