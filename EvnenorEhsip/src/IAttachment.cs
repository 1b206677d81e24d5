using Evnenor.MobileCore;
using Xamarin.Forms;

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

    /// <summary>
    /// Picks the add tile for the AddNewPromptAttachment and an image tile for each image.
    /// </summary>
    public class AttachmentTemplateSelector : DataTemplateSelector
    {
        public DataTemplate NewAttachmentTemplate { get; set; }

        public DataTemplate ImageAttachmentTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return item is AddNewPromptAttachment ? NewAttachmentTemplate : ImageAttachmentTemplate;
        }
    }
}
