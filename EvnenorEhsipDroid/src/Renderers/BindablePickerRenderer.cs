/*
 * Registers an Android picker renderer for BindablePicker that adds two behaviours to the stock
 * renderer: horizontal text alignment, handed to RendererHelper, and a text colour that switches
 * between the placeholder colour and the normal text colour by selected index. Both are applied
 * once when an element is attached and then reapplied only when the matching bindable properties
 * change.
 */
[assembly: Xamarin.Forms.ExportRenderer(typeof(Evnenor.Ehsip.Controls.BindablePicker), typeof(Evnenor.Ehsip.Droid.Renderers.BindablePickerRenderer))]

namespace Evnenor.Ehsip.Droid.Renderers
{
    using System.ComponentModel;
    using Android.Content;
    using Evnenor.Ehsip.Controls;
    using Android.Widget;
    using Android.Graphics;
    using Android.Text;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using AndroidApp = Android.App.Application;
    using static Xamarin.Forms.Picker;

    [Android.Runtime.Preserve(AllMembers = true)]
    public class BindablePickerRenderer : PickerRenderer
    {
        public BindablePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            // Runs before the styling below because the base renderer sets up the native Control
            // there, which both calls write to.
            base.OnElementChanged(e);

            if (e.NewElement != null)
            {
                var view = (BindablePicker)e.NewElement;

                if (view != null)
                {   
                    RendererHelper.SetHorizontalTextAlignment(Control, view.HorizontalTextAlignment);
                    ToggleColors();
                }
            }
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            BindablePicker picker = (BindablePicker)this.Element;
            // Alignment changes only reset gravity; selection and placeholder-colour changes rerun
            // ToggleColors, since any of them can change which colour should show.
            if (e.PropertyName == BindablePicker.HorizontalTextAlignmentProperty.PropertyName)
                RendererHelper.SetHorizontalTextAlignment(Control, picker.HorizontalTextAlignment);
            else if (e.PropertyName == Xamarin.Forms.Picker.SelectedIndexProperty.PropertyName 
                || e.PropertyName == Xamarin.Forms.Picker.SelectedItemProperty.PropertyName
                || e.PropertyName == BindablePicker.PlaceholderColorProperty.PropertyName)
            {
                ToggleColors();
            }
        }

        /// <summary>
        /// Toggles the colors.
        /// </summary>
        private void ToggleColors()
        {
            var picker = (BindablePicker)this.Element;
            // Only indexes above zero count as a real choice: index 2 gets TextColor, while 0 and
            // -1 (nothing selected) both get PlaceholderColor.
            if (picker.SelectedIndex > 0)
            {
                Control.SetTextColor (ColorExtensions.ToAndroid (picker.TextColor));
            }
            else
            {
                Control.SetTextColor(ColorExtensions.ToAndroid (picker.PlaceholderColor));
            }
        }
    }
}
