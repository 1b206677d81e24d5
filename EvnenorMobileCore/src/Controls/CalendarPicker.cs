/*
 * A DatePicker with a bindable HorizontalTextAlignment that defaults to Start. The property only
 * stores the value; nothing in this class applies it to the displayed text.
 */
using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A date picker with a horizontal text alignment.
    /// </summary>
    public class CalendarPicker : DatePicker
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(CalendarPicker), TextAlignment.Start);

        public TextAlignment HorizontalTextAlignment
        {
            get { return (TextAlignment)GetValue(HorizontalTextAlignmentProperty); }
            set { SetValue(HorizontalTextAlignmentProperty, value); }
        }
    }
}
