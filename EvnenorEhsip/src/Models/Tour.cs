using Xamarin.Forms;

namespace Evnenor.Ehsip.Models
{
    /// <summary>
    /// Title, description, icon and background image for one tour page.
    /// </summary>
    public class Tour
    {
        public ImageSource TitleIcon { get; set; }
        public ImageSource BackgroundImage { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
    }
}
