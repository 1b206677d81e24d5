/*
 * Turns a Forms scroll view into a horizontal pager in which each page is one scroll-view width
 * wide, and keeps the element's SelectedIndex in step with the scroll position. When the
 * "Renderer" property change arrives, it takes the native horizontal scroll view. Without
 * SnapScroll it updates the index on every scroll change. With SnapScroll it tracks drag direction
 * from touch events, snaps to a whole page on release, and scrolls when code sets SelectedIndex.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Droid.Renderers;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using CarouselView = Evnenor.MobileCore.Controls.CarouselView;

[assembly: ExportRenderer(typeof(CarouselView), typeof(CarouselViewRenderer))]
namespace Evnenor.MobileCore.Droid.Renderers
{
    public class CarouselViewRenderer : ScrollViewRenderer
    {
        /// <summary>
        /// The scroll position at the previous move event, and the signed change since then; the
        /// sign of the change picks the snap direction.
        /// </summary>
        int _prevScrollX, _deltaX;
        /// <summary>
        /// _motionDown is true while a finger is down; _initialized records that a draw has already
        /// positioned the view.
        /// </summary>
        bool _motionDown, _initialized;
        HorizontalScrollView _scrollView;

        public CarouselViewRenderer(Context context) : base(context)
        {
            _initialized = false;
        }

        protected override void OnElementChanged(VisualElementChangedEventArgs e)
        {
            base.OnElementChanged(e);
            if (e.OldElement != null)
                e.OldElement.PropertyChanged -= ElementPropertyChanged;
            if (e.NewElement == null)
                return;

            e.NewElement.PropertyChanged += ElementPropertyChanged;
        }

        private void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var element = Element as CarouselView;
            if (e.PropertyName == "Renderer")
            {
                // Reads the base renderer's private horizontal scroll view field by reflection,
                // because paging needs its scroll position and touch events.
                _scrollView = typeof(ScrollViewRenderer).GetField("_hScrollView", BindingFlags.Instance | BindingFlags.NonPublic)
                    .GetValue(this) as HorizontalScrollView;
                _scrollView.HorizontalScrollBarEnabled = false;

                if (element != null)
                {
                    if (element.SnapScroll)
                        _scrollView.Touch += HScrollViewTouch;
                    else
                        _scrollView.ScrollChange += (object obj, ScrollChangeEventArgs args) => { UpdateSelectedIndex(); };
                }
            }

            // Skipped while a finger is down, so the indices that UpdateSelectedIndex writes
            // during a drag do not start a scroll back.
            if (element != null && element.SnapScroll && e.PropertyName == CarouselView.SelectedIndexProperty.PropertyName && !_motionDown)
                ScrollToIndex(element.SelectedIndex);
        }

        private void HScrollViewTouch(object sender, TouchEventArgs e)
        {
            e.Handled = false;
            switch (e.Event.Action)
            {
                case MotionEventActions.Up:
                    _motionDown = false;
                    SnapScroll();
                    break;
                case MotionEventActions.Move:
                    _deltaX = _scrollView.ScrollX - _prevScrollX;
                    _prevScrollX = _scrollView.ScrollX;
                    UpdateSelectedIndex();
                    break;
                case MotionEventActions.Down:
                    _motionDown = true;
                    break;
            }
        }

        private void UpdateSelectedIndex()
        {
            // Adding half a width rounds to the nearest page: with width 400 and ScrollX 650, (650
            // + 200) / 400 in integer division gives index 2.
            var currentX = _scrollView.ScrollX + _scrollView.Width / 2;
            ((CarouselView)Element).SelectedIndex = currentX / _scrollView.Width;
        }

        private void SnapScroll()
        {
            // With width 400 and ScrollX 500 the index is 1.25; a rightward drag (positive delta)
            // rounds it up to 2, a leftward drag rounds it down to 1, and no movement rounds it to
            // 1.
            var index = (float)_scrollView.ScrollX / _scrollView.Width;
            double snapIndex = _deltaX < 0 ? Java.Lang.Math.Floor(index) :
                _deltaX > 0 ? Java.Lang.Math.Ceil(index) : Java.Lang.Math.Round(index);
            ScrollToIndex((int)snapIndex);
        }

        private void ScrollToIndex(int targetIndex)
        {
            var targetX = targetIndex * _scrollView.Width;
            var runnable = new Java.Lang.Runnable(() => { _scrollView.SmoothScrollTo(targetX, 0); });
            _scrollView.Post(runnable);
            // After 200 ms the index is set on the main thread, because the ContinueWith
            // continuation runs off the UI thread.
            Task.Delay(200).ContinueWith(x => { Device.BeginInvokeOnMainThread(() => ((CarouselView)Element).SelectedIndex = targetIndex); });
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
            if (_initialized)
                return;

            _initialized = true;
            if (_scrollView != null)
            {
                var element = Element as CarouselView;
                if (element != null)
                {
                    // A one-time jump to the selected page with no animation, using the renderer's
                    // own width as the page width.
                    _scrollView.ScrollTo(element.SelectedIndex * Width, 0);
                }
            }
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            // A change in width moves every page offset, so resetting the flag makes the next Draw
            // scroll back to the selected page.
            if (_initialized && w != oldw)
                _initialized = false;

            base.OnSizeChanged(w, h, oldw, oldh);
        }
    }
}
