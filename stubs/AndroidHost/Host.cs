// Stand-in for the Android OS running one app, and for the user at its screen. Start finds the app's [Application]
// class and its [Activity(MainLauncher = true)] among the assemblies beside the host, creates the application, launches
// the activity (the ActivityHost then follows StartActivity/Finish) and returns the screen. Run takes one command
// (show, tap, type, pick, row, toggle, swipe, date, time, answer, menu, back, wait, quit), performs it on the main
// loop as the user's touch would, waits until the app settles (the main loop idle, its HTTP requests answered) and
// returns the screen (see Screen). One app per process: the Android stand-in's main loop and activities are global.

using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using System.Text;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Views;
using View = Xamarin.Forms.View;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
    public sealed class Host : IDisposable
    {
        /// <summary>The commands Run understands, with their arguments.</summary>
        public static readonly IReadOnlyList<string> Commands = new[]
        {
            "show", "tap NAME [2]", "type NAME TEXT", "pick NAME INDEX|TEXT", "row NAME INDEX", "toggle NAME",
            "swipe NAME left|right|down", "date NAME yyyy-MM-dd", "time NAME HH:mm", "answer BUTTON", "menu [INDEX|NAME]",
            "back", "wait SECONDS", "quit"
        };

        private static int started;

        private readonly List<string> crashes = new List<string>();
        private readonly ImageFiles images;
        private Screen last;

        public Host()
            : this(Path.Combine(Path.GetTempPath(), "androidhost"))
        {
        }

        /// <param name="imageDirectory">Where images from streams are written as PNG files.</param>
        public Host(string imageDirectory)
        {
            images = new ImageFiles(imageDirectory);
        }

        /// <summary>Longest wait for the app to settle after a command.</summary>
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        /// <summary>How long the app must stay quiet (nothing run on the main loop, no request sent) to count as settled.</summary>
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(300);

        public bool IsStarted { get; private set; }

        /// <summary>True once quit ran (or the app has no activity left).</summary>
        public bool IsClosed { get; private set; }

        /// <summary>The Forms platform of the activity on screen (null before MainActivity loads the app).</summary>
        public Platform Platform => (ActivityHost.Current as FormsAppCompatActivity)?.Platform;

        /// <summary>The application object Android created.</summary>
        public Android.App.Application Application => ActivityHost.Application;

        /// <summary>
        /// Starts the app: the [Application] class (OnCreate), then the launcher activity; waits until it settles (the
        /// splash's delayed start included) and returns the screen.
        /// </summary>
        public string Start()
        {
            if (Interlocked.Exchange(ref started, 1) == 1)
                throw new InvalidOperationException("The Android stand-in runs one app per process; this process has started one already.");
            Looper.MainLooper.UnhandledException = OnUnhandledException;
            HttpActivity.Instance.Listen();

            var assemblies = LoadAppAssemblies();
            var applicationType = ActivityHost.FindApplicationType(assemblies);
            var launcherType = ActivityHost.FindLauncherActivityType(assemblies);
            if (launcherType == null)
                throw new InvalidOperationException("No [Activity(MainLauncher = true)] class among the app's assemblies ("
                    + string.Join(", ", assemblies.Select(a => a.GetName().Name)) + ").");

            // The app's private files folder, which SpecialFolder.Personal names on the device.
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify));
            if (applicationType != null)
                ActivityHost.StartApplication(applicationType);
            ActivityHost.Launch(launcherType);
            IsStarted = true;
            Settle();
            return Show();
        }

        /// <summary>Runs one command line and returns what it prints: the screen after it, or an error line.</summary>
        public string Run(string commandLine)
        {
            var output = RunCommand(commandLine);
            return output.Length == 0 || output.EndsWith("\n", StringComparison.Ordinal) ? output : output + Environment.NewLine;
        }

        private string RunCommand(string commandLine)
        {
            if (!IsStarted)
                throw new InvalidOperationException("Start the host first.");
            var line = (commandLine ?? string.Empty).Trim();
            if (line.Length == 0 || line.StartsWith("//", StringComparison.Ordinal))
                return string.Empty;
            if (IsClosed)
                return "error: the app is not running";

            SplitFirst(line, out string verb, out string rest);
            verb = verb.ToLowerInvariant();
            try
            {
                switch (verb)
                {
                    case "show":
                        return Show();
                    case "wait":
                        if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds) || seconds < 0)
                            return "error: wait needs a number of seconds";
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        Settle();
                        return Show();
                    case "quit":
                        Shutdown();
                        return "[host] the app was shut down";
                    case "back":
                        OnMain(() =>
                        {
                            var dialog = Platform?.Dialogs.Peek();
                            if (dialog != null)
                                dialog.Dismiss();
                            else
                                ActivityHost.Back();
                        });
                        break;
                    case "answer":
                        OnMain(() => Answer(rest));
                        break;
                    case "tap":
                    case "type":
                    case "pick":
                    case "row":
                    case "toggle":
                    case "swipe":
                    case "date":
                    case "time":
                    case "menu":
                        OnMain(() => Perform(verb, rest));
                        break;
                    default:
                        return "error: unknown command '" + verb + "' (commands: " + string.Join(", ", Commands) + ")";
                }
            }
            catch (CommandException ex)
            {
                return "error: " + ex.Message;
            }

            Settle();
            if (ActivityHost.Current == null)
                IsClosed = true;
            return Show();
        }

        /// <summary>The screen now (after the app settles).</summary>
        public string Show()
        {
            last = Looper.MainLooper.Invoke(() => Screen.Capture(images));
            var output = new StringBuilder(last.Text);
            lock (crashes)
            {
                foreach (var crash in crashes)
                    output.AppendLine(crash);
                crashes.Clear();
            }
            return output.ToString();
        }

        /// <summary>Ends the app's activities (pause, stop, destroy), as when its task is removed.</summary>
        public void Shutdown()
        {
            if (!IsStarted || IsClosed)
                return;
            IsClosed = true;
            ActivityHost.Shutdown();
            Looper.MainLooper.WaitIdle(TimeSpan.FromSeconds(5));
        }

        public void Dispose() => Shutdown();

        /// <summary>Waits until the app is quiet: the main loop idle, no HTTP request in flight, for Quiet in a row.</summary>
        public void Settle()
        {
            var deadline = DateTime.UtcNow + Timeout;
            while (DateTime.UtcNow < deadline)
            {
                var left = deadline - DateTime.UtcNow;
                Looper.MainLooper.WaitIdle(left < TimeSpan.FromSeconds(2) ? left : TimeSpan.FromSeconds(2));
                if (HttpActivity.Instance.InFlight > 0)
                {
                    HttpActivity.Instance.WaitNone(TimeSpan.FromMilliseconds(200));
                    continue;
                }
                long ran = Looper.MainLooper.ProcessedCount;
                long requests = HttpActivity.Instance.Started;
                Thread.Sleep(Quiet);
                if (Looper.MainLooper.ProcessedCount == ran && HttpActivity.Instance.Started == requests
                    && HttpActivity.Instance.InFlight == 0 && Looper.MainLooper.WaitIdle(TimeSpan.Zero))
                    return;
            }
        }

        private void OnUnhandledException(Exception ex)
        {
            var inner = ex;
            while ((inner is AggregateException || inner is TargetInvocationException) && inner.InnerException != null)
                inner = inner.InnerException;
            var text = new StringBuilder();
            text.Append("!! unhandled exception on the main loop (on Android the app would stop): ")
                .Append(inner.GetType().Name).Append(": ").Append(inner.Message);
            var frames = (inner.StackTrace ?? string.Empty).Split('\n').Select(f => f.Trim())
                .Where(f => f.StartsWith("at ", StringComparison.Ordinal) && !f.StartsWith("at System.", StringComparison.Ordinal)
                    && !f.StartsWith("at Android.OS.Looper", StringComparison.Ordinal));
            foreach (var frame in frames.Take(3))
                text.AppendLine().Append("!!     ").Append(frame);
            // The crash is only recorded and printed with the next screen, and the main loop goes
            // on running, whereas Android would end the app's process.
            lock (crashes)
                crashes.Add(text.ToString());
            Console.Error.WriteLine("[main-loop] " + ex);
        }

        // ---- commands (on the main loop) ----

        private void Perform(string verb, string rest)
        {
            var screen = Screen.Capture(images);
            SplitFirst(rest, out string name, out string argument);
            if (verb == "menu")
            {
                Menu(screen, rest);
                return;
            }
            if (string.IsNullOrEmpty(name))
                throw new CommandException(verb + " needs the name of an element (a name, #N or a text shown)");
            if (screen.Dialog != null && verb != "type")
                throw new CommandException("a dialog is open: answer it first (answer BUTTON) or dismiss it (back)");
            var item = screen.Find(name) ?? throw NotFound(name);

            switch (verb)
            {
                case "tap":
                    Tap(item, argument == "2");
                    break;
                case "type":
                    Type(item, Unquote(argument));
                    break;
                case "pick":
                    Pick(item, argument);
                    break;
                case "row":
                    Row(item, argument);
                    break;
                case "toggle":
                    Toggle(item);
                    break;
                case "swipe":
                    Swipe(item, argument);
                    break;
                case "date":
                    Date(item, argument);
                    break;
                case "time":
                    Time(item, argument);
                    break;
            }
        }

        private CommandException NotFound(string name)
        {
            var platform = Platform;
            if (platform != null && !name.StartsWith("#", StringComparison.Ordinal))
            {
                var hidden = platform.VisiblePages.SelectMany(p => Platform.Tree(p))
                    .FirstOrDefault(e => e.StyleId == name);
                if (hidden != null)
                    return new CommandException("'" + name + "' is not visible on the screen");
            }
            return new CommandException("no element named '" + name + "' on the screen");
        }

        private static void Tap(ScreenItem item, bool twice)
        {
            if (item.ToolbarItem != null)
            {
                if (!item.ToolbarItem.IsEnabled)
                    throw new CommandException("'" + item.ToolbarItem.Text + "' is disabled");
                ((IMenuItemController)item.ToolbarItem).Activate();
                return;
            }
            if (item.Cell != null)
            {
                TapRow(item.List, item.RowIndex);
                return;
            }

            var element = item.Element;
            EnsureEnabled(element);
            if (element is IButtonController button && (element is Button || element is ImageButton))
            {
                button.SendPressed();
                button.SendReleased();
                button.SendClicked();
                return;
            }

            // A tap goes to the nearest view (the element or a parent) with tap gestures, as touch events bubble.
            for (var current = element; current != null; current = current.Parent)
            {
                if (!(current is View view))
                    continue;
                var taps = view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList();
                if (taps.Count == 0)
                    continue;
                var chosen = taps.Where(t => twice ? t.NumberOfTapsRequired == 2 : t.NumberOfTapsRequired <= 1).ToList();
                EnsureEnabled(view);
                foreach (var tap in chosen)
                    tap.SendTapped(view);
                return;
            }

            // Inside a list row: the row is tapped.
            for (var current = element.Parent; current != null; current = current.Parent)
            {
                if (current is ViewCell cell && cell.Parent is ListView list)
                {
                    TapRow(list, Platform.Rows(list).Where(c => !IsHeader(list, c)).ToList().IndexOf(cell));
                    return;
                }
            }

            if (element is VisualElement focusable && (element is InputView || element is Picker || element is DatePicker || element is TimePicker))
            {
                SetFocus(focusable, true);
                return;
            }
            throw new CommandException("'" + Label(item) + "' (" + item.Type + ") does nothing when tapped");
        }

        private static void Type(ScreenItem item, string text)
        {
            var element = item.Element;
            EnsureEnabled(element);
            switch (element)
            {
                case Entry entry:
                    if (entry.IsReadOnly)
                        throw new CommandException("'" + Label(item) + "' is read-only");
                    if (entry.MaxLength >= 0 && text.Length > entry.MaxLength)
                        text = text.Substring(0, entry.MaxLength);
                    // The whole text is set in one step and replaces what the field held, so
                    // TextChanged fires once with the full string; on Android, typing on the
                    // keyboard inserts at the cursor one key at a time and raises TextChanged for
                    // each key.
                    SetFocus(entry, true);
                    ((IElementController)entry).SetValueFromRenderer(Entry.TextProperty, text);
                    SetFocus(entry, false);
                    break;
                case InputView input:
                    if (input.IsReadOnly)
                        throw new CommandException("'" + Label(item) + "' is read-only");
                    if (input.MaxLength >= 0 && text.Length > input.MaxLength)
                        text = text.Substring(0, input.MaxLength);
                    SetFocus(input, true);
                    ((IElementController)input).SetValueFromRenderer(InputView.TextProperty, text);
                    SetFocus(input, false);
                    break;
                default:
                    throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a text field");
            }
        }

        private static void Pick(ScreenItem item, string argument)
        {
            if (!(item.Element is Picker picker))
                throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a picker");
            EnsureEnabled(picker);
            if (!int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
            {
                var wanted = Unquote(argument);
                index = picker.Items.ToList().FindIndex(i => string.Equals(i, wanted, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                    throw new CommandException("'" + Label(item) + "' has no item \"" + wanted + "\" (items: " + string.Join(", ", picker.Items) + ")");
            }
            // Index -1 is accepted here and clears the selection. Android's picker dialog lists
            // only the items, so it gives the user no way to do that.
            if (index < -1 || index >= picker.Items.Count)
                throw new CommandException("'" + Label(item) + "' has " + picker.Items.Count + " items (0.." + (picker.Items.Count - 1) + ")");
            // As Android's picker dialog: focus, the choice, then the dialog closes (unfocus).
            SetFocus(picker, true);
            ((IElementController)picker).SetValueFromRenderer(Picker.SelectedIndexProperty, index);
            SetFocus(picker, false);
        }

        private static void Row(ScreenItem item, string argument)
        {
            var list = item.Element as ListView ?? item.List;
            if (list == null)
                throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a list");
            if (!int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
                throw new CommandException("row needs a row index (0-based)");
            TapRow(list, index);
        }

        private static void TapRow(ListView list, int index)
        {
            EnsureEnabled(list);
            var rows = Platform.Rows(list).Where(c => !IsHeader(list, c)).ToList();
            if (index < 0 || index >= rows.Count)
                throw new CommandException("the list has " + rows.Count + " rows (0.." + (rows.Count - 1) + ")");
            var cell = rows[index];
            if (!cell.IsEnabled)
                throw new CommandException("row " + index + " is disabled");
            if (list.IsGroupingEnabled)
            {
                var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    int inGroup = group.IndexOf(cell);
                    if (inGroup >= 0)
                    {
                        list.NotifyRowTapped(g, inGroup, cell);
                        return;
                    }
                }
                throw new CommandException("row " + index + " is in no group");
            }
            list.NotifyRowTapped(index, cell);
        }

        private static void Toggle(ScreenItem item)
        {
            EnsureEnabled(item.Element);
            switch (item.Element)
            {
                case Switch toggle:
                    ((IElementController)toggle).SetValueFromRenderer(Switch.IsToggledProperty, !toggle.IsToggled);
                    break;
                case CheckBox check:
                    ((IElementController)check).SetValueFromRenderer(CheckBox.IsCheckedProperty, !check.IsChecked);
                    break;
                default:
                    throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a switch");
            }
        }

        // A finger drag across the native horizontal scroller, dispatched as Android touch events: down, moves, up.
        private static void Swipe(ScreenItem item, string direction)
        {
            direction = (direction ?? string.Empty).Trim().ToLowerInvariant();
            if (direction == "down" && item.Element is ListView list)
            {
                // Pull to refresh, as Android's SwipeRefreshLayout around the list does.
                EnsureEnabled(list);
                if (!list.IsPullToRefreshEnabled || !list.RefreshAllowed)
                    throw new CommandException("'" + Label(item) + "' has no pull to refresh");
                if (!list.IsRefreshing)
                    ((IListViewController)list).SendRefreshing();
                return;
            }
            if (direction != "left" && direction != "right")
                throw new CommandException("swipe needs a direction: left (to the next page) or right (to the previous page); down on a list pulls to refresh");
            var renderer = Platform.GetRenderer(item.Element as VisualElement);
            var scroller = renderer == null ? null : FindNative<HorizontalScrollView>(renderer.View);
            if (scroller == null)
                throw new CommandException("'" + Label(item) + "' (" + item.Type + ") does not scroll sideways");
            if (scroller.Width <= 0)
                throw new CommandException("'" + Label(item) + "' has no width yet");

            int width = scroller.Width;
            float startX = direction == "left" ? width * 0.8f : width * 0.2f;
            float distance = (direction == "left" ? -1 : 1) * width * 0.6f;
            float y = scroller.Height / 2f;
            const int steps = 6;
            long downTime = SystemClockMillis();
            // The events go straight to the scroller's DispatchTouchEvent. On Android, touch input
            // enters at the window's root and passes down through each parent ViewGroup, any of
            // which may intercept it before the scroller sees it.
            scroller.DispatchTouchEvent(MotionEvent.Obtain(downTime, downTime, MotionEventActions.Down, startX, y, 0));
            for (int i = 1; i <= steps; i++)
            {
                float x = startX + distance * i / steps;
                scroller.DispatchTouchEvent(MotionEvent.Obtain(downTime, downTime + i * 16, MotionEventActions.Move, x, y, 0));
            }
            scroller.DispatchTouchEvent(MotionEvent.Obtain(downTime, downTime + (steps + 1) * 16, MotionEventActions.Up, startX + distance, y, 0));
        }

        private static void Date(ScreenItem item, string argument)
        {
            if (!(item.Element is DatePicker picker))
                throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a date picker");
            EnsureEnabled(picker);
            if (!DateTime.TryParseExact((argument ?? string.Empty).Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                throw new CommandException("date needs a date as yyyy-MM-dd");
            SetFocus(picker, true);
            ((IElementController)picker).SetValueFromRenderer(DatePicker.DateProperty, date);
            SetFocus(picker, false);
        }

        private static void Time(ScreenItem item, string argument)
        {
            if (!(item.Element is TimePicker picker))
                throw new CommandException("'" + Label(item) + "' (" + item.Type + ") is not a time picker");
            EnsureEnabled(picker);
            if (!DateTime.TryParseExact((argument ?? string.Empty).Trim(), "HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                throw new CommandException("time needs a time as HH:mm");
            SetFocus(picker, true);
            ((IElementController)picker).SetValueFromRenderer(TimePicker.TimeProperty, time.TimeOfDay);
            SetFocus(picker, false);
        }

        private void Answer(string button)
        {
            var dialog = Platform?.Dialogs.Peek() ?? throw new CommandException("no dialog is open");
            button = Unquote(button);
            if (!dialog.Answer(button))
                throw new CommandException("the dialog has no button '" + button + "' (buttons: " + string.Join(", ", dialog.Buttons) + ")");
        }

        // The master menu of the MasterDetailPage on screen: open it; with an index, tap that row of its list; with a
        // name, tap that element in it.
        private void Menu(Screen screen, string argument)
        {
            if (screen.Dialog != null)
                throw new CommandException("a dialog is open: answer it first (answer BUTTON) or dismiss it (back)");
            var flyout = screen.Pages.OfType<FlyoutPage>().LastOrDefault()
                ?? throw new CommandException("the page on screen has no menu");
            if (!flyout.IsPresented)
                flyout.IsPresented = true;
            argument = (argument ?? string.Empty).Trim();
            if (argument.Length == 0)
                return;

            var menuScreen = Screen.Capture(images);
            if (int.TryParse(argument, NumberStyles.Integer, CultureInfo.InvariantCulture, out int index))
            {
                var list = menuScreen.Items.Where(i => IsInside(i.Element, flyout.Flyout)).Select(i => i.Element).OfType<ListView>().FirstOrDefault()
                    ?? throw new CommandException("the menu has no list");
                TapRow(list, index);
                return;
            }
            var target = menuScreen.Find(Unquote(argument), i => IsInside(i.Element, flyout.Flyout) || IsInside(i.List, flyout.Flyout));
            if (target == null)
            {
                var hidden = Platform.Tree(flyout.Flyout).FirstOrDefault(e => e.StyleId == argument);
                throw new CommandException(hidden != null ? "'" + argument + "' is not visible in the menu" : "the menu has no '" + argument + "'");
            }
            Tap(target, false);
        }

        private static bool IsInside(Element element, Element ancestor)
        {
            for (var current = element; current != null; current = current.Parent)
            {
                if (current == ancestor)
                    return true;
            }
            return false;
        }

        // ---- helpers ----

        private static void EnsureEnabled(Element element)
        {
            for (var current = element; current != null; current = current.Parent)
            {
                if (current is VisualElement visual && !visual.IsEnabled)
                    throw new CommandException("'" + (string.IsNullOrEmpty(element.StyleId) ? element.GetType().Name : element.StyleId) + "' is disabled");
            }
        }

        // What the native control does when it gains or loses focus: the element's IsFocused follows (Focused/Unfocused).
        private static void SetFocus(VisualElement element, bool focused)
        {
            if (element.IsFocused != focused)
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focused);
        }

        private static bool IsHeader(ListView list, Cell cell)
        {
            if (!list.IsGroupingEnabled)
                return false;
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            for (int g = 0; g < items.Count; g++)
            {
                if (items.GetGroup(g).HeaderContent == cell)
                    return true;
            }
            return false;
        }

        private static T FindNative<T>(Android.Views.View view) where T : Android.Views.View
        {
            if (view is T found)
                return found;
            if (view is ViewGroup group)
            {
                for (int i = 0; i < group.ChildCount; i++)
                {
                    var inner = FindNative<T>(group.GetChildAt(i));
                    if (inner != null)
                        return inner;
                }
            }
            return null;
        }

        private static long SystemClockMillis() => Environment.TickCount64;

        private static string Label(ScreenItem item) =>
            !string.IsNullOrEmpty(item.Name) ? item.Name : "#" + item.Number;

        private static void OnMain(Action action)
        {
            try
            {
                Looper.MainLooper.Invoke(action);
            }
            catch (CommandException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // An exception the app throws while handling the command comes back as an error
                // line, and the app keeps running. On Android, an uncaught exception on the main
                // thread stops the app.
                var inner = ex is TargetInvocationException && ex.InnerException != null ? ex.InnerException : ex;
                throw new CommandException("the app threw " + inner.GetType().Name + ": " + inner.Message);
            }
        }

        // The first word (or "quoted words") and the rest.
        private static void SplitFirst(string text, out string first, out string rest)
        {
            text = (text ?? string.Empty).Trim();
            if (text.StartsWith("\"", StringComparison.Ordinal))
            {
                int close = text.IndexOf('"', 1);
                if (close > 0)
                {
                    first = text.Substring(1, close - 1);
                    rest = text.Substring(close + 1).Trim();
                    return;
                }
            }
            int space = text.IndexOfAny(new[] { ' ', '\t' });
            if (space < 0)
            {
                first = text;
                rest = string.Empty;
            }
            else
            {
                first = text.Substring(0, space);
                rest = text.Substring(space + 1).Trim();
            }
        }

        private static string Unquote(string text)
        {
            text = text ?? string.Empty;
            if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
                return text.Substring(1, text.Length - 2);
            return text;
        }

        // The app's assemblies: those beside the host that are built against the Android stand-in.
        private static IReadOnlyList<Assembly> LoadAppAssemblies()
        {
            // The assemblies the host was built with (its trusted platform assemblies in its own folder); a plain folder
            // listing could pick up a stale app left there by an earlier build.
            string folder = Path.GetFullPath(AppContext.BaseDirectory).TrimEnd(Path.DirectorySeparatorChar);
            var paths = (AppContext.GetData("TRUSTED_PLATFORM_ASSEMBLIES") as string)?
                .Split(new[] { Path.PathSeparator }, StringSplitOptions.RemoveEmptyEntries)
                .Where(p => string.Equals(Path.GetDirectoryName(Path.GetFullPath(p)), folder, StringComparison.Ordinal))
                .ToArray();
            if (paths == null || paths.Length == 0)
                paths = Directory.GetFiles(AppContext.BaseDirectory, "*.dll");

            var result = new List<Assembly>();
            foreach (var path in paths)
            {
                string file = Path.GetFileNameWithoutExtension(path);
                if (file.StartsWith("System.", StringComparison.Ordinal) || file.StartsWith("Microsoft.", StringComparison.Ordinal)
                    || file.StartsWith("Xamarin.Forms", StringComparison.Ordinal) || file.StartsWith("SkiaSharp", StringComparison.Ordinal)
                    || file.StartsWith("xunit", StringComparison.OrdinalIgnoreCase) || file == "Newtonsoft.Json")
                    continue;
                try
                {
                    var name = AssemblyName.GetAssemblyName(path);
                    var assembly = AssemblyLoadContext.Default.LoadFromAssemblyName(name);
                    if (assembly.GetReferencedAssemblies().Any(r => r.Name == "Mono.Android.Stubs"))
                        result.Add(assembly);
                }
                catch (Exception)
                {
                    // Not a managed assembly, or not loadable here: not part of the app.
                }
            }
            return result;
        }
    }

    /// <summary>A command that cannot be carried out (unknown name, wrong kind of element, bad argument).</summary>
    public sealed class CommandException : Exception
    {
        public CommandException(string message)
            : base(message)
        {
        }
    }
}
