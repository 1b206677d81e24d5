/*
 * Exposes the Communication shown in the preview tab as a bindable property; each assignment
 * raises a change notification through SetPropertyChanged.
 */
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;

namespace Evnenor.Ehsip.ViewModels
{
	/// <summary>
	/// ViewModel class of preview tab component.
	/// </summary>
	public class CommunicationPreviewViewModel: BaseViewModel
	{
		#region MODEL
		private Communication _communication;
		#endregion

		#region CODE
		public Communication Communication
		{
			get { return _communication; }
			set { SetPropertyChanged(ref _communication, value); }
		}
		#endregion
	}
}
