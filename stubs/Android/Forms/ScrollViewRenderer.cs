// Stand-in for Xamarin.Forms.Platform.Android.ScrollViewRenderer: a FrameLayout standing for a Forms ScrollView.
// For a horizontal (or both-ways) ScrollView it makes, in SetElement after OnElementChanged, a HorizontalScrollView
// kept in the private field _hScrollView (which the core library's CarouselViewRenderer reads by reflection) holding one child as
// wide as the content; the native scroll position is reported to the element (ScrollX/Scrolled), and the element's
// ScrollToAsync scrolls the native view.

using System;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Xamarin.Forms.Platform.Android
{
    public class ScrollViewRenderer : FrameLayout, IVisualElementRenderer
    {
        private HorizontalScrollView _hScrollView;
        private FrameLayout _content;
        private ScrollView _view;

        public ScrollViewRenderer(Context context)
            : base(context)
        {
        }

        public VisualElement Element => _view;

        public global::Android.Views.View View => this;

        public event EventHandler<VisualElementChangedEventArgs> ElementChanged;

        public void SetElement(VisualElement element)
        {
            ScrollView oldElement = _view;
            _view = (ScrollView)element;

            if (oldElement != null)
            {
                oldElement.PropertyChanged -= HandlePropertyChanged;
                ((IScrollViewController)oldElement).ScrollToRequested -= OnScrollToRequested;
            }
            if (_view != null)
            {
                _view.PropertyChanged += HandlePropertyChanged;
                ((IScrollViewController)_view).ScrollToRequested += OnScrollToRequested;
            }

            OnElementChanged(new VisualElementChangedEventArgs(oldElement, _view));

            if (_view != null)
            {
                UpdateOrientation();
                UpdateLayout();
            }
        }

        public SizeRequest GetDesiredSize(int widthConstraint, int heightConstraint) =>
            NativeMeasure.Measure(_view, widthConstraint, heightConstraint);

        public void UpdateLayout()
        {
            if (_view == null)
                return;
            NativeMeasure.LayoutLike(this, _view);
            LayoutScroller();
            Platform.Invalidate(this);
        }

        protected virtual void OnElementChanged(VisualElementChangedEventArgs e)
        {
            ElementChanged?.Invoke(this, e);
        }

        protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
            LayoutScroller();
        }

        private void UpdateOrientation()
        {
            bool horizontal = _view.Orientation == ScrollOrientation.Horizontal || _view.Orientation == ScrollOrientation.Both;
            if (horizontal && _hScrollView == null)
            {
                _hScrollView = new HorizontalScrollView(Context);
                _content = new FrameLayout(Context);
                _hScrollView.AddView(_content);
                _hScrollView.ScrollChange += OnNativeScrollChange;
                AddView(_hScrollView);
                LayoutScroller();
            }
            else if (!horizontal && _hScrollView != null)
            {
                _hScrollView.ScrollChange -= OnNativeScrollChange;
                RemoveView(_hScrollView);
                _hScrollView = null;
                _content = null;
            }
        }

        // The scroller fills the renderer; its child is as wide as the element's content (e.g. a carousel's items × width).
        private void LayoutScroller()
        {
            if (_hScrollView == null || _view == null)
                return;
            double density = Platform.Density;
            _hScrollView.Layout(0, 0, Width, Height);
            double contentWidth = Math.Max(_view.ContentSize.Width, _view.Content?.Width ?? 0);
            int contentPixels = Math.Max(Width, (int)Math.Round(contentWidth * density));
            _content.Layout(0, 0, contentPixels, Height);
        }

        private void OnNativeScrollChange(object sender, ScrollChangeEventArgs e)
        {
            if (_view == null)
                return;
            double density = Platform.Density;
            ((IScrollViewController)_view).SetScrolledPosition(e.ScrollX / density, _view.ScrollY);
        }

        private void OnScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            if (_view == null)
                return;
            var controller = (IScrollViewController)_view;
            double x = e.ScrollX, y = e.ScrollY;
            if (e.Mode == ScrollToMode.Element)
            {
                var point = controller.GetScrollPositionForElement(e.Element as VisualElement, e.Position);
                x = point.X;
                y = point.Y;
            }
            // ShouldAnimate is ignored, so the jump is immediate and ScrollFinished is sent at
            // once. In Forms, an animated request scrolls smoothly and reports the finish when the
            // animation ends.
            if (_hScrollView != null)
                _hScrollView.ScrollTo((int)Math.Round(x * Platform.Density), 0);
            else
                controller.SetScrolledPosition(x, y);
            controller.SendScrollFinished();
        }

        private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (NativeMeasure.IsBoundsProperty(e.PropertyName) || e.PropertyName == ScrollView.ContentSizeProperty.PropertyName)
                UpdateLayout();
            else if (e.PropertyName == ScrollView.OrientationProperty.PropertyName)
                UpdateOrientation();
        }
    }
}
