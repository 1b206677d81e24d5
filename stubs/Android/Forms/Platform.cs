// Stand-in for Xamarin.Forms.Platform.Android.Platform: the attached "Renderer" property (setting it makes the element
// platform-enabled) and renderer creation from the registered [ExportRenderer]s; and, per activity, what the Android
// platform does with the pages: it shows the application's MainPage and its modal stack (it is the Application's
// navigation for modal pushes and pops), creates a renderer for every element of the pages shown (SetElement first,
// then the Renderer property) and keeps doing so as elements, pages and list rows are added, lays the pages out at the
// screen size, sends Appearing/Disappearing as pages come into and leave view, and passes the Back key to the pages.

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public sealed partial class Platform : INavigation, IDisposable
    {
        public static readonly BindableProperty RendererProperty = BindableProperty.CreateAttached("Renderer",
            typeof(IVisualElementRenderer), typeof(Platform), null,
            propertyChanged: (bindable, oldValue, newValue) =>
            {
                if (bindable is VisualElement element)
                    element.IsPlatformEnabled = newValue != null;
            });

        private static readonly HashSet<global::Android.Views.View> Invalidated = new HashSet<global::Android.Views.View>();
        private static bool drawPosted;

        private readonly Context context;
        private readonly List<Page> modalStack = new List<Page>();
        private readonly ConditionalWeakTable<Element, object> hooked = new ConditionalWeakTable<Element, object>();
        private readonly ConditionalWeakTable<Cell, object> cellsShown = new ConditionalWeakTable<Cell, object>();
        private List<Page> appeared = new List<Page>();
        private bool refreshPosted;
        private bool resumed;
        private bool disposed;

        internal Platform(Context context)
        {
            this.context = context ?? throw new ArgumentNullException(nameof(context));
            Dialogs = new DialogQueue(page => new[] { Page }.Concat(modalStack).Any(root => Tree(root).Contains(page)));
        }

        /// <summary>The platform of the activity on screen (the one resumed last), or null.</summary>
        public static Platform Current { get; private set; }

        /// <summary>Pixels per device-independent unit (the display's density).</summary>
        public static double Density => global::Android.Content.Res.Resources.System.DisplayMetrics.Density;

        /// <summary>The screen in device-independent units: the size pages are laid out at.</summary>
        public static Size ScreenSize => Device.Info?.ScaledScreenSize ?? new Size(
            global::Android.Content.Res.Resources.System.DisplayMetrics.WidthPixels / Density,
            global::Android.Content.Res.Resources.System.DisplayMetrics.HeightPixels / Density);

        public Context Context => context;

        /// <summary>The application's MainPage as shown.</summary>
        public Page Page { get; private set; }

        /// <summary>The top of the modal stack, else the MainPage.</summary>
        public Page TopPage => modalStack.Count > 0 ? modalStack[modalStack.Count - 1] : Page;

        /// <summary>The alerts, action sheets and prompts waiting for an answer, oldest first.</summary>
        public DialogQueue Dialogs { get; }

        /// <summary>The pages on screen: the top page and, inside it, a NavigationPage's or TabbedPage's current page and a
        /// MasterDetailPage's master and detail (Android keeps the drawer attached).</summary>
        public IReadOnlyList<Page> VisiblePages => Expand(TopPage).ToList();

        IReadOnlyList<Page> INavigation.ModalStack => modalStack.ToList();

        IReadOnlyList<Page> INavigation.NavigationStack => Page == null ? new List<Page>() : new List<Page> { TopPage };

        public static IVisualElementRenderer GetRenderer(BindableObject bindable) =>
            (IVisualElementRenderer)bindable?.GetValue(RendererProperty);

        public static void SetRenderer(BindableObject bindable, IVisualElementRenderer value)
        {
            if (bindable == null)
                throw new ArgumentNullException(nameof(bindable));
            bindable.SetValue(RendererProperty, value);
        }

        /// <summary>A renderer for the element (its exported renderer, else the plain one), given the element.</summary>
        public static IVisualElementRenderer CreateRendererWithContext(VisualElement element, Context context)
        {
            IVisualElementRenderer renderer = null;
            try
            {
                renderer = Registrar.Registered.GetHandlerForObject<IVisualElementRenderer>(element, context);
            }
            catch (InvalidCastException)
            {
            }
            renderer = renderer ?? new DefaultRenderer(context);
            renderer.SetElement(element);
            return renderer;
        }

        /// <summary>Asks for the view to be drawn again (on the main loop, once however often it is asked).</summary>
        internal static void Invalidate(global::Android.Views.View view)
        {
            if (view == null)
                return;
            lock (Invalidated)
            {
                Invalidated.Add(view);
                if (drawPosted)
                    return;
                drawPosted = true;
            }
            Looper.MainLooper.Post(DrawInvalidated);
        }

        private static void DrawInvalidated()
        {
            global::Android.Views.View[] views;
            lock (Invalidated)
            {
                views = Invalidated.ToArray();
                Invalidated.Clear();
                drawPosted = false;
            }
            foreach (var view in views)
            {
                var renderer = view as IVisualElementRenderer;
                var element = renderer?.Element;
                if (element == null || GetRenderer(element) != renderer || !element.IsVisible || view.Width <= 0 || view.Height <= 0)
                    continue;
                view.Draw(new global::Android.Graphics.Canvas());
            }
        }

        /// <summary>Shows the page as the root (as Android does when MainPage is set); any modal pages go.</summary>
        internal void SetPage(Page page)
        {
            if (page == Page)
                return;
            var oldRoot = Page;
            var oldModals = modalStack.ToList();
            modalStack.Clear();
            Page = page;
            if (page != null)
                Hook(page);
            Refresh();
            foreach (var modal in oldModals)
                Detach(modal);
            if (oldRoot != null)
                Detach(oldRoot);
        }

        internal void OnResume()
        {
            resumed = true;
            Current = this;
            Refresh();
        }

        internal void OnPause()
        {
            resumed = false;
        }

        /// <summary>The Back key: a page may handle it; else the top modal page is popped. False when nothing took it.</summary>
        public bool SendBackButtonPressed()
        {
            if (Dialogs.Count > 0)
            {
                Dialogs.Peek().Dismiss();
                return true;
            }
            if (modalStack.Count > 0)
            {
                var top = modalStack[modalStack.Count - 1];
                if (top.SendBackButtonPressed())
                    return true;
                var navigation = Application.Current?.NavigationProxy ?? (INavigation)this;
                _ = navigation.PopModalAsync();
                return true;
            }
            return Page?.SendBackButtonPressed() ?? false;
        }

        /// <summary>
        /// Makes the screen match the pages: renderers for every element not yet rendered, rows shown, pages laid out,
        /// Appearing/Disappearing sent. Runs by itself after changes; a host may call it (on the main loop) at any time.
        /// </summary>
        public void Refresh()
        {
            refreshPosted = false;
            if (disposed)
                return;
            if (Page != null)
                Attach(Page);
            foreach (var modal in modalStack.ToList())
                Attach(modal);

            if (Page != null)
                LayoutPage(Page);
            foreach (var modal in modalStack.ToList())
                LayoutPage(modal);

            UpdateAppearing();
        }

        public void Dispose()
        {
            if (disposed)
                return;
            if (resumed || appeared.Count > 0)
            {
                resumed = false;
                UpdateAppearing();
            }
            disposed = true;
            Dialogs.Dispose();
            foreach (var modal in modalStack.ToList())
                Detach(modal);
            if (Page != null)
                Detach(Page);
            modalStack.Clear();
            Page = null;
            if (Current == this)
                Current = null;
        }

        // ---- the application's navigation (NavigationProxy.Inner): modal pages; the rest needs a NavigationPage ----

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);

        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            if (modal == null)
                throw new ArgumentNullException(nameof(modal));
            modalStack.Add(modal);
            Hook(modal);
            Refresh();
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);

        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            if (modalStack.Count == 0)
                throw new InvalidOperationException("PopModalAsync failed because the modal stack is empty.");
            var modal = modalStack[modalStack.Count - 1];
            modalStack.RemoveAt(modalStack.Count - 1);
            Refresh();
            Detach(modal);
            return Task.FromResult(modal);
        }

        Task INavigation.PushAsync(Page page) => throw Unsupported("PushAsync");

        Task INavigation.PushAsync(Page page, bool animated) => throw Unsupported("PushAsync");

        Task<Page> INavigation.PopAsync() => throw Unsupported("PopAsync");

        Task<Page> INavigation.PopAsync(bool animated) => throw Unsupported("PopAsync");

        Task INavigation.PopToRootAsync() => throw Unsupported("PopToRootAsync");

        Task INavigation.PopToRootAsync(bool animated) => throw Unsupported("PopToRootAsync");

        void INavigation.InsertPageBefore(Page page, Page before) => throw Unsupported("InsertPageBefore");

        void INavigation.RemovePage(Page page) => throw Unsupported("RemovePage");

        private static InvalidOperationException Unsupported(string what) =>
            new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

        // ---- renderers ----

        private void Attach(Element root)
        {
            foreach (var element in Tree(root))
            {
                if (element is VisualElement visual && GetRenderer(visual) == null)
                {
                    var renderer = CreateRendererWithContext(visual, context);
                    SetRenderer(visual, renderer);
                }
                if (element is Page page)
                    Hook(page);
                if (element is ListView list)
                    ShowRows(list);
            }
        }

        private static void Detach(Element root)
        {
            foreach (var element in Tree(root).Reverse().ToList())
            {
                if (element is VisualElement visual && GetRenderer(visual) != null)
                    SetRenderer(visual, null);
            }
        }

        // Android's list adapter makes each row's view and tells the list the row appeared.
        private void ShowRows(ListView list)
        {
            if (!hooked.TryGetValue(list, out _))
            {
                hooked.Add(list, null);
                var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                items.CollectionChanged += (s, e) => ScheduleRefresh();
                items.GroupedCollectionChanged += (s, e) => ScheduleRefresh();
                list.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == ItemsView<Cell>.ItemsSourceProperty.PropertyName
                        || e.PropertyName == ItemsView<Cell>.ItemTemplateProperty.PropertyName
                        || e.PropertyName == ListView.IsGroupingEnabledProperty.PropertyName)
                        ScheduleRefresh();
                };
            }

            foreach (var cell in Rows(list))
            {
                if (cell is ViewCell viewCell && viewCell.View != null)
                    Attach(viewCell.View);
                if (!cellsShown.TryGetValue(cell, out _))
                {
                    cellsShown.Add(cell, null);
                    list.SendCellAppearing(cell);
                }
            }
        }

        /// <summary>A list's row cells in order (with grouping: each group's header cell, then its rows).</summary>
        public static IEnumerable<Cell> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            var result = new List<Cell>();
            if (list.IsGroupingEnabled)
            {
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null)
                        result.Add(group.HeaderContent);
                    result.AddRange(group);
                }
            }
            else
            {
                result.AddRange(items);
            }
            return result;
        }

        /// <summary>The element and its logical descendants (a list's row views included), parents first.</summary>
        public static IEnumerable<Element> Tree(Element root)
        {
            if (root == null)
                yield break;
            var stack = new Stack<Element>();
            stack.Push(root);
            while (stack.Count > 0)
            {
                var element = stack.Pop();
                yield return element;
                var children = ((IElementController)element).LogicalChildren.ToList();
                if (element is ListView list)
                {
                    foreach (var cell in Rows(list))
                    {
                        if (cell is ViewCell viewCell && viewCell.View != null && !children.Contains(viewCell.View))
                            children.Add(viewCell.View);
                    }
                }
                for (int i = children.Count - 1; i >= 0; i--)
                {
                    if (children[i] != null)
                        stack.Push(children[i]);
                }
            }
        }

        private void Hook(Page page)
        {
            if (hooked.TryGetValue(page, out _))
                return;
            hooked.Add(page, null);
            page.DescendantAdded += (s, e) => ScheduleRefresh();
            page.DescendantRemoved += (s, e) => ScheduleRefresh();
            page.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case "CurrentPage":
                    case "Detail":
                    case "Master":
                    case "Flyout":
                    case "IsPresented":
                        ScheduleRefresh();
                        break;
                }
            };
        }

        private void ScheduleRefresh()
        {
            if (refreshPosted || disposed)
                return;
            refreshPosted = true;
            Looper.MainLooper.Post(Refresh);
        }

        // ---- layout and appearing ----

        private static void LayoutPage(Page page)
        {
            var size = ScreenSize;
            try
            {
                foreach (var flyout in Tree(page).OfType<FlyoutPage>())
                {
                    var controller = (IFlyoutPageController)flyout;
                    // Android's drawer: the screen width less the 56-unit strip, at most 320 units wide.
                    controller.FlyoutBounds = new Rectangle(0, 0, Math.Min(320, size.Width - 56), size.Height);
                    controller.DetailBounds = new Rectangle(0, 0, size.Width, size.Height);
                }
                page.Layout(new Rectangle(0, 0, size.Width, size.Height));
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("[forms] layout of " + page.GetType().Name + " failed: " + ex.Message);
            }
        }

        private void UpdateAppearing()
        {
            var now = resumed && !disposed ? Expand(TopPage).ToList() : new List<Page>();
            var gone = appeared.Where(p => !now.Contains(p)).Reverse().ToList();
            var come = now.Where(p => !appeared.Contains(p)).ToList();
            appeared = now;
            foreach (var page in gone)
                page.SendDisappearing();
            foreach (var page in come)
                page.SendAppearing();
        }

        private static IEnumerable<Page> Expand(Page page)
        {
            if (page == null)
                yield break;
            yield return page;
            IEnumerable<Page> inner;
            switch (page)
            {
                case NavigationPage navigation:
                    inner = Expand(navigation.CurrentPage);
                    break;
                case FlyoutPage flyout:
                    inner = Expand(flyout.Flyout).Concat(Expand(flyout.Detail));
                    break;
                case IPageContainer<Page> container:
                    inner = Expand(container.CurrentPage);
                    break;
                default:
                    inner = Enumerable.Empty<Page>();
                    break;
            }
            foreach (var p in inner)
                yield return p;
        }
    }
}
