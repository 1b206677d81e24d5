/*
 * Renders CalendarPicker on Android with the stock date picker renderer. Once a native control
 * exists for a new element, it copies the element's horizontal text alignment, font family and
 * font size onto it. These values are applied only on attach, and nothing here reapplies them when
 * they change later.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(CalendarPicker), typeof(CalendarPickerRenderer))]
namespace Evnenor.MobileCore.Droid.Renderers
{
    public class CalendarPickerRenderer : DatePickerRenderer
    {
        public CalendarPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            base.OnElementChanged(e);
            if (e.NewElement != null && Control != null)
            {
                var control = (CalendarPicker)Element;
                RendererHelper.SetHorizontalTextAlignment(Control, control.HorizontalTextAlignment);
                Control.Typeface = RendererHelper.GetFont(e.NewElement);
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)control.FontSize);
            }
        }
    }
}
