using Android.Content;
using Android.Views;
using Android.Widget;
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(ClockPicker), typeof(ClockPickerRenderer))]
namespace Evnenor.MobileCore.Droid.Renderers
{
    public class ClockPickerRenderer : TimePickerRenderer
    {
        public ClockPickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            base.OnElementChanged(e);
            // Styling is skipped while either the new element or the native control is missing.
            if (e.NewElement != null && Control != null)
            {
                var control = (ClockPicker)Element;
                RendererHelper.SetHorizontalTextAlignment(Control, control.HorizontalTextAlignment);
                Control.Typeface = RendererHelper.GetFont(e.NewElement);
                // FontSize is taken as dp, so accessibility font scaling has no effect here.
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)control.FontSize);
            }
        }
    }
}
