/*
 * Renders BindablePicker on Android with the standard picker control, then applies the element's
 * horizontal alignment, font family and font size to the native text view when an element is
 * attached. It recolours the text each time the selection changes, using TextColor for indices
 * above zero and PlaceholderColor otherwise.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Droid.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(BindablePicker), typeof(BindablePickerRenderer))]
namespace Evnenor.MobileCore.Droid.Renderers
{
    [Android.Runtime.Preserve(AllMembers = true)]
    public class BindablePickerRenderer : PickerRenderer
    {
        public BindablePickerRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            base.OnElementChanged(e);
            // Unsubscribing the old element keeps its selection events from recolouring a control
            // this renderer no longer shows for it.
            if (e.OldElement != null)
                e.OldElement.SelectedIndexChanged -= Element_SelectedIndexChanged;
            if (e.NewElement != null && Control != null)
            {
                var control = (BindablePicker)Element;
                RendererHelper.SetHorizontalTextAlignment(Control, control.HorizontalTextAlignment);
                Control.Typeface = RendererHelper.GetFont(e.NewElement);
                Control.SetTextSize(Android.Util.ComplexUnitType.Dip, (float)control.FontSize);
                Element.SelectedIndexChanged += Element_SelectedIndexChanged;
                // Sets the initial colour for the current selection, since the handler above only
                // runs on later changes.
                ToggleColors();
            }
        }

        private void Element_SelectedIndexChanged(object sender, System.EventArgs args)
        {
            ToggleColors();
        }

        private void ToggleColors()
        {
            var control = (BindablePicker)Element;
            // Index 0 counts as unselected, the same as -1: index 0 shows PlaceholderColor while
            // index 2 shows TextColor.
            if (control.SelectedIndex > 0)
                Control.SetTextColor(control.TextColor.ToAndroid());
            else
                Control.SetTextColor(control.PlaceholderColor.ToAndroid());
        }
    }
}
