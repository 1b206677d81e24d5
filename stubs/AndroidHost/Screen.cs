// Stand-in for the phone's screen, as text: what the activity on top shows. For a Forms activity, the page on top (the
// modal stack's top, else MainPage; inside it a NavigationPage's current page, a MasterDetailPage's detail and, when
// presented, its master) and each visible element in tree order: number, name (StyleId, which x:Name sets), type and
// text or value; list rows; busy indicators; then any dialog waiting for an answer. Captured on the main loop.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    /// <summary>One line of the screen that a command can name.</summary>
    public sealed class ScreenItem
    {
        internal ScreenItem(int number, Element element, int depth)
        {
            Number = number;
            Element = element;
            Depth = depth;
        }

        /// <summary>The item's number on this screen (a command can say #N).</summary>
        public int Number { get; }

        public Element Element { get; }

        /// <summary>A list row: the list, the row's index among the list's item rows, and its cell.</summary>
        public ListView List { get; internal set; }

        public int RowIndex { get; internal set; } = -1;

        public Cell Cell { get; internal set; }

        /// <summary>A page's toolbar item.</summary>
        public ToolbarItem ToolbarItem { get; internal set; }

        public string Name { get; internal set; } = string.Empty;

        public string Type { get; internal set; } = string.Empty;

        public string Value { get; internal set; } = string.Empty;

        public int Depth { get; }

        internal string Flags { get; set; } = string.Empty;

        public override string ToString()
        {
            var line = new StringBuilder();
            line.Append(("#" + Number).PadRight(5));
            line.Append(new string(' ', Depth * 2));
            if (!string.IsNullOrEmpty(Name))
                line.Append(Name).Append(' ');
            line.Append(Type);
            if (!string.IsNullOrEmpty(Value))
                line.Append(' ').Append(Value);
            if (!string.IsNullOrEmpty(Flags))
                line.Append(' ').Append(Flags);
            return line.ToString();
        }
    }

    /// <summary>The screen as captured at one moment.</summary>
    public sealed class Screen
    {
        private const int MaxText = 300;

        private readonly List<ScreenItem> items = new List<ScreenItem>();
        private readonly StringBuilder text = new StringBuilder();
        private readonly ImageFiles images;

        private Screen(ImageFiles images)
        {
            this.images = images;
        }

        public IReadOnlyList<ScreenItem> Items => items;

        /// <summary>The visible pages, outermost first.</summary>
        public IReadOnlyList<Page> Pages { get; private set; } = Array.Empty<Page>();

        public PendingDialog Dialog { get; private set; }

        public string Text => text.ToString();

        public override string ToString() => Text;

        /// <summary>Captures the screen; must run on the main loop.</summary>
        internal static Screen Capture(ImageFiles images)
        {
            var screen = new Screen(images);
            screen.Write();
            return screen;
        }

        /// <summary>
        /// The item a command names: #N, else a name (StyleId, then AutomationId), else a text shown (a button's,
        /// a label's, a row's), else a type name. Null when nothing matches.
        /// </summary>
        public ScreenItem Find(string name) => Find(name, null);

        /// <summary>As Find(name), among the items the filter keeps.</summary>
        public ScreenItem Find(string name, Func<ScreenItem, bool> filter)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var among = filter == null ? items : items.Where(filter).ToList();
            if (name.StartsWith("#", StringComparison.Ordinal) && int.TryParse(name.Substring(1), out int number))
                return among.FirstOrDefault(i => i.Number == number);
            return among.FirstOrDefault(i => i.Element?.StyleId == name)
                ?? among.FirstOrDefault(i => string.Equals(i.Element?.StyleId, name, StringComparison.OrdinalIgnoreCase))
                ?? among.FirstOrDefault(i => string.Equals(i.Element?.AutomationId, name, StringComparison.OrdinalIgnoreCase))
                ?? among.FirstOrDefault(i => string.Equals(Unquote(i.Value), name, StringComparison.OrdinalIgnoreCase))
                ?? among.FirstOrDefault(i => i.Cell != null && CellText(i.Cell).Split(new[] { " | " }, StringSplitOptions.None)
                    .Any(t => string.Equals(t.Trim(), name, StringComparison.OrdinalIgnoreCase)))
                ?? among.FirstOrDefault(i => string.Equals(i.Type, name, StringComparison.OrdinalIgnoreCase));
        }

        private static string Unquote(string value)
        {
            if (value != null && value.Length >= 2 && value[0] == '"')
            {
                int end = value.IndexOf('"', 1);
                if (end > 0)
                    return value.Substring(1, end - 1);
            }
            return value;
        }

        private void Write()
        {
            var activity = ActivityHost.Current;
            if (activity == null)
            {
                text.AppendLine("(no activity on screen: the app is not running)");
                return;
            }
            // An activity that is not a Forms activity with a top page gets only a header line
            // with its type and layout name. None of the views a device would draw from that
            // layout are printed, so such a screen has no items for a command to name.
            if (!(activity is FormsAppCompatActivity forms) || forms.Platform == null || forms.Platform.TopPage == null)
            {
                text.Append("== ").Append(activity.GetType().Name);
                if (activity.ContentLayoutId.HasValue)
                    text.Append(" (layout ").Append(LayoutName(activity)).Append(')');
                text.AppendLine(" ==");
                return;
            }

            var platform = forms.Platform;
            Pages = platform.VisiblePages;
            var modals = platform.Page?.Navigation?.ModalStack ?? (IReadOnlyList<Page>)Array.Empty<Page>();
            var top = platform.TopPage;
            string where = modals.Count > 0 && modals.Last() == top ? " (modal " + modals.Count + " of " + modals.Count + ")" : string.Empty;
            WritePage(top, 0, null, where);

            var dialog = platform.Dialogs.Peek();
            if (dialog != null)
            {
                Dialog = dialog;
                text.Append("** ").Append(dialog.Kind);
                if (!string.IsNullOrEmpty(dialog.Title))
                    text.Append(" \"").Append(Clip(dialog.Title)).Append('"');
                text.AppendLine();
                if (!string.IsNullOrEmpty(dialog.Message))
                {
                    foreach (var line in dialog.Message.TrimEnd().Split('\n'))
                        text.Append("**   ").AppendLine(line.TrimEnd('\r'));
                }
                if (dialog.Kind == DialogKind.Prompt)
                    text.Append("**   input: \"").Append(dialog.Input).AppendLine("\"");
                text.Append("**   buttons: ").AppendLine(string.Join(" | ", dialog.Buttons.Select(b => "[" + b + "]")));
                if (platform.Dialogs.Count > 1)
                    text.Append("**   (").Append(platform.Dialogs.Count - 1).AppendLine(" more dialog(s) under it)");
            }
        }

        private void WritePage(Page page, int depth, string role, string suffix = "")
        {
            if (page == null)
                return;
            var header = new StringBuilder();
            header.Append(depth == 0 ? "== " : new string(' ', depth * 2) + "-- ");
            if (role != null)
                header.Append(role).Append(": ");
            header.Append(page.GetType().Name);
            if (!string.IsNullOrEmpty(page.Title))
                header.Append(" \"").Append(page.Title).Append('"');
            header.Append(suffix);
            if (page.IsBusy)
                header.Append(" [busy]");
            header.Append(depth == 0 ? " ==" : " --");
            text.AppendLine(header.ToString());

            foreach (var item in page.ToolbarItems)
            {
                var screenItem = Add(item, depth);
                screenItem.ToolbarItem = item;
                screenItem.Type = "ToolbarItem";
                screenItem.Value = Quote(item.Text);
                screenItem.Flags = item.IsEnabled ? "[tap]" : "[disabled]";
                Line(screenItem);
            }

            switch (page)
            {
                case FlyoutPage flyout:
                    if (flyout.IsPresented)
                        WritePage(flyout.Flyout, depth + 1, "menu (open)");
                    else
                        text.Append(new string(' ', (depth + 1) * 2)).AppendLine("(menu closed: 'menu' opens it)");
                    WritePage(flyout.Detail, depth + 1, "detail");
                    break;
                case NavigationPage navigation:
                    WritePage(navigation.CurrentPage, depth + 1, "page " + navigation.Navigation.NavigationStack.Count + " of stack");
                    break;
                case IPageContainer<Page> container:
                    WritePage(container.CurrentPage, depth + 1, "current");
                    break;
                case ContentPage content:
                    WriteView(content.Content, depth);
                    break;
                default:
                    foreach (var child in ((IElementController)page).LogicalChildren.OfType<View>())
                        WriteView(child, depth);
                    break;
            }
        }

        private void WriteView(Element element, int depth)
        {
            if (element == null)
                return;
            if (element is VisualElement visual && !visual.IsVisible)
                return;

            bool listed = ShouldList(element);
            if (listed)
            {
                var item = Add(element, depth);
                Describe(item);
                Line(item);
            }
            int childDepth = listed ? depth + 1 : depth;

            if (element is ListView list)
            {
                WriteRows(list, childDepth);
                return;
            }

            var children = ((IElementController)element).LogicalChildren.ToList();
            if (element is ScrollView scroll && IsHorizontal(scroll) && scroll.Content is Layout content && scroll.Width > 0)
            {
                // Only what the horizontal scroller shows: the children under its viewport.
                if (!content.IsVisible)
                    return;
                if (ShouldList(content))
                {
                    var contentItem = Add(content, childDepth);
                    Describe(contentItem);
                    Line(contentItem);
                    childDepth++;
                }
                WriteChildren(content, childDepth, scroll.ScrollX, scroll.ScrollX + scroll.Width);
                return;
            }
            // A device draws only the part of a vertical ScrollView that lies inside its viewport.
            // Here every visible child of a container that is not a horizontal scroller is listed,
            // whatever the scroll offset, so items far below the fold still get numbers and can be
            // named by commands.
            foreach (var child in children)
                WriteView(child, childDepth);
        }

        private void WriteChildren(Layout layout, int depth, double from, double to)
        {
            foreach (var child in ((IElementController)layout).LogicalChildren.OfType<VisualElement>())
            {
                if (child.X + child.Width <= from + 0.5 || child.X >= to - 0.5)
                    continue;
                WriteView(child, depth);
            }
        }

        private void WriteRows(ListView list, int depth)
        {
            int index = 0;
            foreach (var cell in Platform.Rows(list))
            {
                bool header = list.IsGroupingEnabled && IsGroupHeader(list, cell);
                if (header)
                {
                    text.Append(new string(' ', 5 + depth * 2)).Append("-- ").Append(CellText(cell)).AppendLine(" --");
                    continue;
                }
                var item = Add(cell, depth);
                item.List = list;
                item.RowIndex = index;
                item.Cell = cell;
                item.Type = "[" + index + "]";
                item.Value = Quote(CellText(cell));
                var flags = new List<string>();
                if (list.SelectedItem != null && Equals(list.SelectedItem, cell.BindingContext))
                    flags.Add("[selected]");
                if (!cell.IsEnabled)
                    flags.Add("[disabled]");
                item.Flags = string.Join(" ", flags);
                Line(item);
                if (cell is ViewCell viewCell && viewCell.View != null)
                    WriteRowControls(viewCell.View, depth + 1);
                index++;
            }
            if (index == 0)
                text.Append(new string(' ', 5 + depth * 2)).AppendLine("(no rows)");
        }

        // Inside a row, the views one can act on (the row's texts are on the row's line).
        private void WriteRowControls(Element element, int depth)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            bool act = element is Button || element is ImageButton || element is InputView || element is Picker
                || element is DatePicker || element is TimePicker || element is Switch || element is CheckBox
                || HasTaps(element) || !string.IsNullOrEmpty(element.StyleId) || element is ListView;
            if (act)
            {
                var item = Add(element, depth);
                Describe(item);
                Line(item);
                if (element is ListView inner)
                {
                    WriteRows(inner, depth + 1);
                    return;
                }
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                WriteRowControls(child, act ? depth + 1 : depth);
        }

        private static bool IsGroupHeader(ListView list, Cell cell)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int g = 0; g < items.Count; g++)
            {
                if (items.GetGroup(g).HeaderContent == cell)
                    return true;
            }
            return false;
        }

        private ScreenItem Add(Element element, int depth)
        {
            var item = new ScreenItem(items.Count + 1, element, depth);
            items.Add(item);
            return item;
        }

        private void Line(ScreenItem item) => text.AppendLine(item.ToString());

        private static bool ShouldList(Element element)
        {
            if (!string.IsNullOrEmpty(element.StyleId) || HasTaps(element))
                return true;
            switch (element)
            {
                case Label label:
                    return !string.IsNullOrEmpty(label.FormattedText?.ToString() ?? label.Text);
                case Button _:
                case ImageButton _:
                case InputView _:
                case Picker _:
                case DatePicker _:
                case TimePicker _:
                case Switch _:
                case CheckBox _:
                case Image _:
                case ActivityIndicator _:
                case ListView _:
                case Slider _:
                case Stepper _:
                case ProgressBar _:
                case WebView _:
                    return true;
                case ScrollView scroll:
                    return IsHorizontal(scroll);
                default:
                    // The app's own controls (not Xamarin.Forms' layouts) are shown by type.
                    return element is View && element.GetType().Assembly != typeof(View).Assembly;
            }
        }

        internal static bool IsHorizontal(ScrollView scroll) =>
            scroll.Orientation == ScrollOrientation.Horizontal || scroll.Orientation == ScrollOrientation.Both;

        internal static bool HasTaps(Element element) =>
            element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();

        private void Describe(ScreenItem item)
        {
            var element = item.Element;
            item.Name = !string.IsNullOrEmpty(element.StyleId) ? element.StyleId : element.AutomationId ?? string.Empty;
            item.Type = element.GetType().Name;
            var flags = new List<string>();
            switch (element)
            {
                case Label label:
                    item.Value = Quote(label.FormattedText?.ToString() ?? label.Text);
                    break;
                case Button button:
                    item.Value = Quote(button.Text);
                    break;
                case ImageButton imageButton:
                    item.Value = Source(imageButton.Source);
                    break;
                case Entry entry:
                    item.Value = Field(entry.Text, entry.Placeholder, entry.IsPassword);
                    break;
                case Editor editor:
                    item.Value = Field(editor.Text, editor.Placeholder, false);
                    break;
                case SearchBar search:
                    item.Value = Field(search.Text, search.Placeholder, false);
                    break;
                case Picker picker:
                {
                    int index = picker.SelectedIndex;
                    item.Value = index >= 0 && index < picker.Items.Count
                        ? Quote(picker.Items[index]) + " (item " + index + " of " + picker.Items.Count + ")"
                        : "(none of " + picker.Items.Count + (string.IsNullOrEmpty(picker.Title) ? string.Empty : "; title \"" + picker.Title + "\"") + ")";
                    break;
                }
                case DatePicker date:
                    item.Value = date.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                        + " (shown \"" + date.Date.ToString(string.IsNullOrEmpty(date.Format) ? "d" : date.Format) + "\")";
                    break;
                case TimePicker time:
                    item.Value = time.Time.ToString(@"hh\:mm", CultureInfo.InvariantCulture);
                    break;
                case Switch toggle:
                    item.Value = toggle.IsToggled ? "on" : "off";
                    break;
                case CheckBox check:
                    item.Value = check.IsChecked ? "checked" : "unchecked";
                    break;
                case Image image:
                    item.Value = Source(image.Source);
                    break;
                case ActivityIndicator indicator:
                    item.Value = indicator.IsRunning ? "running" : "stopped";
                    break;
                case ListView list:
                    item.Value = Platform.Rows(list).Count(c => !(list.IsGroupingEnabled && IsGroupHeader(list, c))) + " rows";
                    if (list.IsRefreshing)
                        flags.Add("[refreshing]");
                    else if (list.IsPullToRefreshEnabled)
                        flags.Add("[pull to refresh]");
                    break;
                case Slider slider:
                    item.Value = slider.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                case Stepper stepper:
                    item.Value = stepper.Value.ToString(CultureInfo.InvariantCulture);
                    break;
                case ProgressBar progress:
                    item.Value = progress.Progress.ToString("0.##", CultureInfo.InvariantCulture);
                    break;
                case WebView web:
                    item.Value = (web.Source as UrlWebViewSource)?.Url ?? string.Empty;
                    break;
                case ScrollView scroll when IsHorizontal(scroll):
                    item.Value = Scrolled(scroll);
                    break;
                case Layout layout:
                {
                    // A row of boxes (e.g. a carousel's dots): solid ones ●, faded ones ○.
                    var boxes = ((IElementController)layout).LogicalChildren.ToList();
                    if (boxes.Count >= 2 && boxes.All(b => b is BoxView))
                        item.Value = string.Concat(boxes.Cast<BoxView>().Where(b => b.IsVisible).Select(b => b.Opacity >= 0.99 ? "●" : "○"));
                    break;
                }
            }

            if (element is VisualElement visual)
            {
                if (!visual.IsEnabled)
                    flags.Add("[disabled]");
                if (visual.IsFocused)
                    flags.Add("[focused]");
                // A view with Opacity 0 is still listed here, flagged [opacity 0], though a device
                // shows nothing for it. Only IsVisible false, checked in WriteView,
                // WriteRowControls and Texts, keeps an element off this screen.
                if (visual.Opacity < 0.99)
                    flags.Add("[opacity " + visual.Opacity.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            }
            if (element is View view)
            {
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Any(t => t.NumberOfTapsRequired <= 1))
                    flags.Add("[tap]");
                if (taps.Any(t => t.NumberOfTapsRequired == 2))
                    flags.Add("[double-tap]");
            }
            item.Flags = string.Join(" ", flags);
        }

        // A carousel (a horizontal ScrollView with SelectedIndex and ItemsSource): which item it shows.
        private static string Scrolled(ScrollView scroll)
        {
            var type = scroll.GetType();
            var selected = type.GetProperty("SelectedIndex", BindingFlags.Public | BindingFlags.Instance);
            var source = type.GetProperty("ItemsSource", BindingFlags.Public | BindingFlags.Instance);
            if (selected?.PropertyType == typeof(int) && source?.GetValue(scroll) is System.Collections.IEnumerable itemsSource)
            {
                int count = itemsSource.Cast<object>().Count();
                return "item " + ((int)selected.GetValue(scroll) + 1) + " of " + count + " (scrolled to x=" + Math.Round(scroll.ScrollX) + ")";
            }
            return "scrolled to x=" + Math.Round(scroll.ScrollX) + " of " + Math.Round(scroll.ContentSize.Width);
        }

        private string Source(ImageSource source)
        {
            switch (source)
            {
                case null:
                    return "(no image)";
                case FileImageSource file:
                    return "file:" + file.File;
                case UriImageSource uri:
                    return "uri:" + uri.Uri;
                case StreamImageSource stream:
                    return "png:" + images.PathFor(stream);
                case FontImageSource font:
                    return "glyph:" + font.Glyph;
                default:
                    return source.GetType().Name;
            }
        }

        private static string Field(string value, string placeholder, bool password)
        {
            if (!string.IsNullOrEmpty(value))
                return password ? "\"" + new string('•', value.Length) + "\" [password]" : Quote(value);
            return string.IsNullOrEmpty(placeholder) ? "\"\"" : "\"\" (placeholder \"" + Clip(placeholder) + "\")";
        }

        /// <summary>The texts a row shows, joined.</summary>
        internal static string CellText(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return string.IsNullOrEmpty(textCell.Detail) ? textCell.Text : textCell.Text + " | " + textCell.Detail;
                case SwitchCell switchCell:
                    return switchCell.Text + " | " + (switchCell.On ? "on" : "off");
                case EntryCell entryCell:
                    return entryCell.Label + " | " + entryCell.Text;
                case ViewCell viewCell:
                    return string.Join(" | ", Texts(viewCell.View).Where(t => !string.IsNullOrWhiteSpace(t)));
                default:
                    return cell?.BindingContext?.ToString() ?? string.Empty;
            }
        }

        private static IEnumerable<string> Texts(Element element)
        {
            if (element == null || (element is VisualElement visual && !visual.IsVisible))
                yield break;
            switch (element)
            {
                case Label label:
                    yield return label.FormattedText?.ToString() ?? label.Text;
                    break;
                case Button button:
                    yield return button.Text;
                    break;
                case Entry entry:
                    yield return entry.Text;
                    break;
                case Picker picker when picker.SelectedIndex >= 0 && picker.SelectedIndex < picker.Items.Count:
                    yield return picker.Items[picker.SelectedIndex];
                    break;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var t in Texts(child))
                    yield return t;
            }
        }

        private static string Quote(string value) => value == null ? "\"\"" : "\"" + Clip(value) + "\"";

        private static string Clip(string value)
        {
            value = (value ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\\n");
            // A device wraps or ellipsizes text according to the view's own settings, such as a
            // label's LineBreakMode. Here every printed text has its line breaks written as \n and
            // is cut at MaxText (300) characters with an ellipsis, whatever those settings say.
            if (value.Length > MaxText)
                value = value.Substring(0, MaxText) + "…";
            // Icon-font glyphs (private use area) and control characters print as \uXXXX.
            var clipped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if ((c >= '\uE000' && c <= '\uF8FF') || (char.IsControl(c) && c != '\t'))
                    clipped.Append("\\u").Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                else
                    clipped.Append(c);
            }
            return clipped.ToString();
        }

        // The name of a layout id, from the app's Resource.Layout class when there is one.
        private static string LayoutName(Activity activity)
        {
            int id = activity.ContentLayoutId.Value;
            try
            {
                foreach (var type in activity.GetType().Assembly.GetTypes())
                {
                    if (type.Name != "Layout" || type.DeclaringType?.Name != "Resource")
                        continue;
                    var field = type.GetFields(BindingFlags.Public | BindingFlags.Static)
                        .FirstOrDefault(f => f.FieldType == typeof(int) && (int)f.GetValue(null) == id);
                    if (field != null)
                        return field.Name;
                }
            }
            catch (Exception)
            {
            }
            return id.ToString(CultureInfo.InvariantCulture);
        }
    }
}
