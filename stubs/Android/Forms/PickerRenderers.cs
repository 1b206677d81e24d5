// Stand-in for Xamarin.Forms.Platform.Android's PickerRenderer, DatePickerRenderer and TimePickerRenderer: each shows
// its element in an EditText (Control) as Android does — the selected item's text (else the title as hint), the date
// or time in the element's format — with the element's text colour, size and alignment; a tap on the real control
// opens a dialog, which here is the host's pick/date/time command changing the element.

using System;
using System.ComponentModel;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class PickerRenderer : ViewRenderer<Picker, EditText>
    {
        public PickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<Picker> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                UpdatePicker();
                UpdateTextColor();
                UpdateFont();
                UpdateGravity();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            string name = e.PropertyName;
            if (name == Picker.SelectedIndexProperty.PropertyName || name == Picker.TitleProperty.PropertyName
                || name == Picker.ItemsSourceProperty.PropertyName || name == Picker.SelectedItemProperty.PropertyName)
                UpdatePicker();
            else if (name == Picker.TextColorProperty.PropertyName)
                UpdateTextColor();
            else if (name == Picker.FontSizeProperty.PropertyName || name == Picker.FontFamilyProperty.PropertyName)
                UpdateFont();
            else if (name == Picker.HorizontalTextAlignmentProperty.PropertyName)
                UpdateGravity();
        }

        private void UpdatePicker()
        {
            if (Control == null)
                return;
            var picker = Element;
            Control.Hint = picker.Title;
            int index = picker.SelectedIndex;
            Control.Text = index >= 0 && index < picker.Items.Count ? picker.Items[index] : null;
        }

        private void UpdateTextColor()
        {
            // A Default colour leaves the EditText's current colour in place here. Xamarin.Forms'
            // renderer restores the control's original colour, so in this stub, setting TextColor
            // back to Default does not undo an earlier colour.
            if (Control != null && !Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void UpdateFont()
        {
            // Only the text size is applied here, even when FontFamily changes. Xamarin.Forms'
            // renderer also sets the control's typeface from the element's font family and
            // attributes.
            if (Control != null && Element.FontSize > 0)
                Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);
        }

        private void UpdateGravity()
        {
            if (Control != null)
                Control.Gravity = TextGravity.From(Element.HorizontalTextAlignment);
        }
    }

    public class DatePickerRenderer : DateTimePickerRenderer<DatePicker>
    {
        /// <summary>
        /// This renderer follows only the date, format, text colour and font size. It does not
        /// follow the font family and attributes, or the minimum and maximum dates that
        /// Xamarin.Forms' renderer passes to its date dialog.
        /// </summary>
        public DatePickerRenderer(Context context)
            : base(context, DatePicker.DateProperty, DatePicker.FormatProperty, DatePicker.TextColorProperty, DatePicker.FontSizeProperty)
        {
        }

        protected override string Text => Element.Date.ToString(string.IsNullOrEmpty(Element.Format) ? "d" : Element.Format);

        protected override Color TextColor => Element.TextColor;

        protected override double FontSize => Element.FontSize;
    }

    public class TimePickerRenderer : DateTimePickerRenderer<TimePicker>
    {
        public TimePickerRenderer(Context context)
            : base(context, TimePicker.TimeProperty, TimePicker.FormatProperty, TimePicker.TextColorProperty, TimePicker.FontSizeProperty)
        {
        }

        protected override string Text => DateTime.Today.Add(Element.Time).ToString(string.IsNullOrEmpty(Element.Format) ? "t" : Element.Format);

        protected override Color TextColor => Element.TextColor;

        protected override double FontSize => Element.FontSize;
    }

    /// <summary>
    /// What the date and time pickers' renderers share: the value as text in an EditText, with the element's text
    /// colour and size, kept in step with the element's properties.
    /// </summary>
    public abstract class DateTimePickerRenderer<TPicker> : ViewRenderer<TPicker, EditText> where TPicker : View
    {
        private readonly BindableProperty valueProperty, formatProperty, textColorProperty, fontSizeProperty;

        protected DateTimePickerRenderer(Context context, BindableProperty valueProperty, BindableProperty formatProperty,
            BindableProperty textColorProperty, BindableProperty fontSizeProperty)
            : base(context)
        {
            this.valueProperty = valueProperty;
            this.formatProperty = formatProperty;
            this.textColorProperty = textColorProperty;
            this.fontSizeProperty = fontSizeProperty;
        }

        /// <summary>The element's value as shown.</summary>
        protected abstract string Text { get; }

        protected abstract Color TextColor { get; }

        protected abstract double FontSize { get; }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TPicker> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                UpdateText();
                UpdateTextColor();
                UpdateFont();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == valueProperty.PropertyName || e.PropertyName == formatProperty.PropertyName)
                UpdateText();
            else if (e.PropertyName == textColorProperty.PropertyName)
                UpdateTextColor();
            else if (e.PropertyName == fontSizeProperty.PropertyName)
                UpdateFont();
        }

        private void UpdateText()
        {
            if (Control != null)
                Control.Text = Text;
        }

        private void UpdateTextColor()
        {
            if (Control != null && !TextColor.IsDefault)
                Control.SetTextColor(TextColor.ToAndroid());
        }

        private void UpdateFont()
        {
            if (Control != null && FontSize > 0)
                Control.SetTextSize(ComplexUnitType.Sp, (float)FontSize);
        }
    }

    internal static class TextGravity
    {
        public static GravityFlags From(TextAlignment alignment)
        {
            switch (alignment)
            {
                case TextAlignment.Center:
                    return GravityFlags.Center;
                case TextAlignment.End:
                    return GravityFlags.End;
                default:
                    return GravityFlags.Start;
            }
        }
    }
}
