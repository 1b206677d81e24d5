using Evnenor.MobileCore;

namespace Evnenor.Ehsip
{
    /// <summary>
    /// An item of a report's attachments list.
    /// </summary>
    public interface IAttachment
    {
    }

    /// <summary>
    /// The tile that adds a photo; hidden once the list holds the most images allowed.
    /// </summary>
    public class AddNewPromptAttachment : BaseNotifyPropertyChanged, IAttachment
    {
        bool _isVisible = true;

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetPropertyChanged(ref _isVisible, value); }
        }
    }
}
