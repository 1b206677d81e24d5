using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A picker whose text shows in PlaceholderColor while its placeholder item at index 0 is
    /// selected.
    /// </summary>
    public class BindablePicker : Picker
    {
        public static readonly BindableProperty PlaceholderColorProperty =
            BindableProperty.Create(nameof(PlaceholderColor), typeof(Color), typeof(BindablePicker), Color.Default);

        public Color PlaceholderColor
        {
            get { return (Color)GetValue(PlaceholderColorProperty); }
            set { SetValue(PlaceholderColorProperty, value); }
        }
    }
}
