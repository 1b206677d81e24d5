/*
 * Declares a page class whose generic base type is bound to CommunicationClosedNoActionViewModel.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Evnenor.Ehsip.ViewModels;
using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
	public class CommunicationClosedNoActionPageBase : BaseContentPage<CommunicationClosedNoActionViewModel>
	{
		/// <summary>
		/// Adds no setup of its own, so all construction happens in the base constructor.
		/// </summary>
		public CommunicationClosedNoActionPageBase() : base()
        {
            
		}
	}
}
