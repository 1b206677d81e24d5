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
            if (Control != null && !Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void UpdateFont()
        {
            if (Control != null && Element.FontSize > 0)
                Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);
        }

        private void UpdateGravity()
        {
            if (Control != null)
                Control.Gravity = TextGravity.From(Element.HorizontalTextAlignment);
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, EditText>
    {
        public DatePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<DatePicker> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                UpdateDate();
                UpdateTextColor();
                UpdateFont();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == DatePicker.DateProperty.PropertyName || e.PropertyName == DatePicker.FormatProperty.PropertyName)
                UpdateDate();
            else if (e.PropertyName == DatePicker.TextColorProperty.PropertyName)
                UpdateTextColor();
            else if (e.PropertyName == DatePicker.FontSizeProperty.PropertyName)
                UpdateFont();
        }

        private void UpdateDate()
        {
            if (Control != null)
                Control.Text = Element.Date.ToString(string.IsNullOrEmpty(Element.Format) ? "d" : Element.Format);
        }

        private void UpdateTextColor()
        {
            if (Control != null && !Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void UpdateFont()
        {
            if (Control != null && Element.FontSize > 0)
                Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);
        }
    }

    public class TimePickerRenderer : ViewRenderer<TimePicker, EditText>
    {
        public TimePickerRenderer(Context context)
            : base(context)
        {
        }

        protected override EditText CreateNativeControl() => new EditText(Context);

        protected override void OnElementChanged(ElementChangedEventArgs<TimePicker> e)
        {
            if (e.NewElement != null)
            {
                if (Control == null)
                    SetNativeControl(CreateNativeControl());
                UpdateTime();
                UpdateTextColor();
                UpdateFont();
            }
            base.OnElementChanged(e);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == TimePicker.TimeProperty.PropertyName || e.PropertyName == TimePicker.FormatProperty.PropertyName)
                UpdateTime();
            else if (e.PropertyName == TimePicker.TextColorProperty.PropertyName)
                UpdateTextColor();
            else if (e.PropertyName == TimePicker.FontSizeProperty.PropertyName)
                UpdateFont();
        }

        private void UpdateTime()
        {
            if (Control != null)
                Control.Text = DateTime.Today.Add(Element.Time).ToString(string.IsNullOrEmpty(Element.Format) ? "t" : Element.Format);
        }

        private void UpdateTextColor()
        {
            if (Control != null && !Element.TextColor.IsDefault)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }

        private void UpdateFont()
        {
            if (Control != null && Element.FontSize > 0)
                Control.SetTextSize(ComplexUnitType.Sp, (float)Element.FontSize);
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
