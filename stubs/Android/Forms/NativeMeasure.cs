// Stand-in for the measuring and placing that Android's native widgets do for the Forms renderers: a plain estimate
// of each built-in view's size from its text and font size (Roboto-like widths), in pixels, and the native layout of a
// renderer from its element's bounds (device-independent units × density).

using System;
using System.Linq;

namespace Xamarin.Forms.Platform.Android
{
    internal static class NativeMeasure
    {
        public static bool IsBoundsProperty(string name) =>
            name == VisualElement.XProperty.PropertyName || name == VisualElement.YProperty.PropertyName
            || name == VisualElement.WidthProperty.PropertyName || name == VisualElement.HeightProperty.PropertyName;

        public static void LayoutLike(global::Android.Views.View view, VisualElement element)
        {
            double density = Platform.Density;
            var bounds = element.Bounds;
            // Negative X, Y, width and height are clamped to zero here. Android's View.Layout
            // takes negative positions as given, so an element placed partly past its parent's
            // left or top edge lands at that edge in this stub.
            int left = (int)Math.Round(Math.Max(0, bounds.X) * density);
            int top = (int)Math.Round(Math.Max(0, bounds.Y) * density);
            int right = left + (int)Math.Round(Math.Max(0, bounds.Width) * density);
            int bottom = top + (int)Math.Round(Math.Max(0, bounds.Height) * density);
            view.Layout(left, top, right, bottom);
        }

        /// <summary>The element's native size in pixels for pixel constraints.</summary>
        public static SizeRequest Measure(VisualElement element, int widthConstraint, int heightConstraint)
        {
            // The height constraint is ignored here, so the measured height is never held to it. A
            // native Android view measured against an at-most height stays within that height.
            double density = Platform.Density;
            double maxWidth = widthConstraint == int.MaxValue ? double.PositiveInfinity : widthConstraint / density;
            Size size = MeasureDp(element, maxWidth);
            var pixels = new Size(Math.Ceiling(size.Width * density), Math.Ceiling(size.Height * density));
            return new SizeRequest(pixels, pixels);
        }

        private static Size MeasureDp(VisualElement element, double maxWidth)
        {
            switch (element)
            {
                case Label label:
                    return MeasureText(label.FormattedText?.ToString() ?? label.Text, label.FontSize, maxWidth,
                        label.LineBreakMode == LineBreakMode.WordWrap || label.LineBreakMode == LineBreakMode.CharacterWrap, 0, 0);
                case Button button:
                {
                    var text = MeasureText(button.Text, button.FontSize, double.PositiveInfinity, false, 0, 0);
                    return new Size(Math.Max(88, text.Width + 32), 48);
                }
                case ImageButton _:
                    return new Size(48, 48);
                case Editor editor:
                {
                    var text = MeasureText(string.IsNullOrEmpty(editor.Text) ? editor.Placeholder : editor.Text, editor.FontSize, maxWidth, true, 8, 24);
                    return new Size(Math.Max(text.Width, 100), Math.Max(text.Height, 48));
                }
                case Entry entry:
                    return Field(string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text, entry.FontSize);
                case SearchBar search:
                    return Field(string.IsNullOrEmpty(search.Text) ? search.Placeholder : search.Text, search.FontSize);
                case Picker picker:
                    return Field(picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count ? picker.Items[picker.SelectedIndex] : picker.Title, picker.FontSize);
                case DatePicker date:
                    return Field(date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format), date.FontSize);
                case TimePicker time:
                    return Field(DateTime.Today.Add(time.Time).ToString(string.IsNullOrEmpty(time.Format) ? "t" : time.Format), time.FontSize);
                case Switch _:
                    return new Size(52, 48);
                case CheckBox _:
                    return new Size(48, 48);
                case ActivityIndicator _:
                    return new Size(48, 48);
                case Slider _:
                case Stepper _:
                    return new Size(120, 48);
                case ProgressBar _:
                    return new Size(100, 4);
                default:
                    return Size.Zero;
            }
        }

        private static Size Field(string text, double fontSize)
        {
            var size = MeasureText(text, fontSize, double.PositiveInfinity, false, 8, 24);
            return new Size(Math.Max(size.Width, 100), Math.Max(size.Height, 45));
        }

        private static Size MeasureText(string text, double fontSize, double maxWidth, bool wrap, double padX, double padY)
        {
            if (fontSize <= 0)
                fontSize = 14;
            double charWidth = fontSize * 0.55;
            double lineHeight = Math.Ceiling(fontSize * 1.35);
            var lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            double widest = lines.Max(l => l.Length) * charWidth;
            double available = Math.Max(charWidth, maxWidth - padX);
            int lineCount = 0;
            foreach (var line in lines)
            {
                double width = line.Length * charWidth;
                lineCount += wrap && width > available ? (int)Math.Ceiling(width / available) : 1;
            }
            double measuredWidth = Math.Min(widest, available) + padX;
            return new Size(Math.Ceiling(measuredWidth), lineCount * lineHeight + padY);
        }
    }
}
