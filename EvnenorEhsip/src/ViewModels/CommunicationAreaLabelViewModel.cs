/*
 * Holds a Communication and its list of selectable EhsStandard items for binding. Each setter
 * raises change notification through SetPropertyChanged, and no data is loaded here.
 */
using System.Collections.Generic;
using Evnenor.MobileCore;
using Evnenor.Ehsip.Models;

namespace Evnenor.Ehsip.ViewModels
{
    public class CommunicationAreaLabelViewModel : BaseViewModel
    {
        private List<SelectableEntity<EhsStandard>> _ehsStandard;
        public List<SelectableEntity<EhsStandard>> EhsStandard
        {
            get
            {
                return _ehsStandard;
            }
            set
            {
                SetPropertyChanged(ref _ehsStandard, value);
            }
        }

        private Communication _communication;
        public Communication Communication
        {
            get { return _communication; }
            set
            {
                SetPropertyChanged(ref _communication, value);
            }
        }
    }
}
