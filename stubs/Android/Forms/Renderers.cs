// Stand-in for the renderer bases of Xamarin.Forms.Platform.Android: IVisualElementRenderer, ElementChangedEventArgs,
// VisualElementChangedEventArgs, VisualElementRenderer<TElement> (a ViewGroup standing for the element: its native
// layout follows the element's bounds, it measures the element for Forms), ViewRenderer<TView,TNativeView> (Control,
// CreateNativeControl, SetNativeControl), focus requests, and the plain renderer used for elements with no exported renderer.

using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void SetElement(VisualElement element);

        /// <summary>The native size in pixels for constraints in pixels (int.MaxValue = unconstrained).</summary>
        SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint);

        /// <summary>Places the native view where the element's bounds say.</summary>
        void UpdateLayout();
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    public class VisualElementChangedEventArgs : ElementChangedEventArgs<VisualElement>
    {
        public VisualElementChangedEventArgs(VisualElement oldElement, VisualElement newElement)
            : base(oldElement, newElement)
        {
        }
    }

    public abstract class VisualElementRenderer<TElement> : global::Android.Views.ViewGroup, IVisualElementRenderer
        where TElement : VisualElement
    {
        protected VisualElementRenderer(Context context)
            : base(context)
        {
        }

        public TElement Element { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        public global::Android.Views.View View => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        void IVisualElementRenderer.SetElement(VisualElement element)
        {
            if (element != null && !(element is TElement))
                throw new ArgumentException("Element is not of type " + typeof(TElement), nameof(element));
            SetElement((TElement)element);
        }

        public void SetElement(TElement element)
        {
            TElement oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= HandlePropertyChanged;
                FocusRequests.Unhook(oldElement, this);
            }

            Element = element;
            if (element != null)
            {
                element.PropertyChanged += HandlePropertyChanged;
                FocusRequests.Hook(element, this);
            }

            OnElementChanged(new ElementChangedEventArgs<TElement>(oldElement, element));
            if (element != null)
                UpdateLayout();
        }

        public virtual SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint) =>
            NativeMeasure.Measure(Element, widthConstraint, heightConstraint);

        public void UpdateLayout()
        {
            var element = Element;
            if (element == null)
                return;
            NativeMeasure.LayoutLike(this, element);
            Platform.Invalidate(this);
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TElement> e)
        {
            ElementChanged?.Invoke(this, new VisualElementChangedEventArgs(e.OldElement, e.NewElement));
        }

        /// <summary>
        /// This body is empty here. In Forms, the base reacts to property changes such as
        /// background color or enabled state on the native view.
        /// </summary>
        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (NativeMeasure.IsBoundsProperty(e.PropertyName))
                UpdateLayout();
            else
                Platform.Invalidate(this);
            OnElementPropertyChanged(sender, e);
        }
    }

    public abstract class ViewRenderer<TView, TNativeView> : VisualElementRenderer<TView>
        where TView : View
        where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
            : base(context)
        {
        }

        public TNativeView Control { get; private set; }

        protected virtual TNativeView CreateNativeControl() => default(TNativeView);

        protected void SetNativeControl(TNativeView control)
        {
            if (Control != null)
                RemoveView(Control);
            Control = control;
            if (control != null)
            {
                AddView(control);
                control.Layout(0, 0, Width, Height);
            }
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            Control?.Layout(0, 0, right - left, bottom - top);
        }
    }

    // Element.Focus()/Unfocus() ask the renderer (FocusChangeRequested, whose argument type Forms keeps internal);
    // the native view takes or drops focus, which the element's IsFocused follows (Focused/Unfocused events).
    internal static class FocusRequests
    {
        private static readonly EventInfo Event = typeof(VisualElement).GetEvent("FocusChangeRequested");
        private static readonly MethodInfo Handler = typeof(FocusRequests).GetMethod(nameof(OnFocusChangeRequested), BindingFlags.Static | BindingFlags.NonPublic);
        private static readonly ConditionalWeakTable<object, Delegate> Handlers = new ConditionalWeakTable<object, Delegate>();

        public static void Hook(VisualElement element, object renderer)
        {
            if (Event == null || Handler == null)
                return;
            var handler = Delegate.CreateDelegate(Event.EventHandlerType, Handler);
            Handlers.AddOrUpdate(renderer, handler);
            Event.AddEventHandler(element, handler);
        }

        public static void Unhook(VisualElement element, object renderer)
        {
            if (Event != null && Handlers.TryGetValue(renderer, out var handler))
                Event.RemoveEventHandler(element, handler);
        }

        /// <summary>
        /// No native view takes or drops focus here. The handler sets IsFocused itself and always
        /// reports success. In Forms, the renderer asks the native control to request or clear
        /// focus, and the result reflects whether it did.
        /// </summary>
        private static void OnFocusChangeRequested(object sender, EventArgs args)
        {
            if (!(sender is VisualElement element))
                return;
            var type = args.GetType();
            bool focus = (bool)type.GetProperty("Focus").GetValue(args);
            if (element.IsFocused != focus)
                ((IElementController)element).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, focus);
            type.GetProperty("Result").SetValue(args, true);
        }
    }

    /// <summary>
    /// The renderer of an element with no exported renderer (pages, layouts and the plain views): it stands for the
    /// element in the native tree, so the element is platform-enabled, measured and laid out.
    /// </summary>
    public class DefaultRenderer : VisualElementRenderer<VisualElement>
    {
        public DefaultRenderer(Context context)
            : base(context)
        {
        }
    }
}
