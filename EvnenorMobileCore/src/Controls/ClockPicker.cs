/*
 * Extends the Xamarin.Forms TimePicker with one bindable HorizontalTextAlignment value, which
 * defaults to Start. This class only stores the value and never applies it to the text itself.
 */
using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A time picker with a horizontal text alignment.
    /// </summary>
    public class ClockPicker : TimePicker
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(ClockPicker), TextAlignment.Start);

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }
    }
}
