// Stand-in for android.view.View and ViewGroup (Android.Views): plain holders of what is set on them (size from Layout,
// scroll position, alignment, children) with the events and overridable drawing/size call backs renderers use.
// Draw runs OnDraw then DispatchDraw (children, each moved to its place), as on Android.

using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.OS;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public ViewGroup Parent { get; internal set; }

        public int Left { get; private set; }

        public int Top { get; private set; }

        public int Right { get; private set; }

        public int Bottom { get; private set; }

        public int Width => Right - Left;

        public int Height => Bottom - Top;

        public int ScrollX { get; private set; }

        public int ScrollY { get; private set; }

        public bool HorizontalScrollBarEnabled { get; set; } = true;

        public TextAlignment TextAlignment { get; set; } = TextAlignment.Gravity;

        public event EventHandler<TouchEventArgs> Touch;

        public event EventHandler<ScrollChangeEventArgs> ScrollChange;

        /// <summary>Places the view in its parent; OnSizeChanged is called when the size changes.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int oldWidth = Width, oldHeight = Height;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            if (Width != oldWidth || Height != oldHeight)
                OnSizeChanged(Width, Height, oldWidth, oldHeight);
            // The changed flag is true here only for a new size. Android's also counts a move that
            // keeps the size. Android calls onLayout only when something changed or a layout was
            // requested, while here every Layout call reaches OnLayout.
            OnLayout(Width != oldWidth || Height != oldHeight, l, t, r, b);
        }

        public virtual void ScrollTo(int x, int y)
        {
            if (x == ScrollX && y == ScrollY)
                return;
            int oldX = ScrollX, oldY = ScrollY;
            ScrollX = x;
            ScrollY = y;
            OnScrollChanged(x, y, oldX, oldY);
            ScrollChange?.Invoke(this, new ScrollChangeEventArgs(x, y, oldX, oldY));
        }

        /// <summary>Touch handlers first; when none handles the event, OnTouchEvent.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent e)
        {
            var handler = Touch;
            if (handler != null)
            {
                var args = new TouchEventArgs(true, e);
                handler(this, args);
                if (args.Handled)
                    return true;
            }
            return OnTouchEvent(e);
        }

        public virtual bool OnTouchEvent(MotionEvent e) => false;

        public bool Post(Java.Lang.IRunnable action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));
            // The action always goes straight onto the main queue. Android's View.post holds
            // actions back until the view is attached to a window.
            Looper.MainLooper.Post(action.Run);
            return true;
        }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(action);
            return true;
        }

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.MainLooper.PostDelayed(action, delayMillis);
            return true;
        }

        public virtual void Draw(Canvas canvas)
        {
            OnDraw(canvas);
            DispatchDraw(canvas);
        }

        protected virtual void OnDraw(Canvas canvas)
        {
        }

        protected virtual void DispatchDraw(Canvas canvas)
        {
        }

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        protected virtual void OnScrollChanged(int l, int t, int oldl, int oldt)
        {
        }

        public partial class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }

        public partial class ScrollChangeEventArgs : EventArgs
        {
            public ScrollChangeEventArgs(int scrollX, int scrollY, int oldScrollX, int oldScrollY)
            {
                ScrollX = scrollX;
                ScrollY = scrollY;
                OldScrollX = oldScrollX;
                OldScrollY = oldScrollY;
            }

            public int ScrollX { get; }

            public int ScrollY { get; }

            public int OldScrollX { get; }

            public int OldScrollY { get; }
        }
    }

    public partial class ViewGroup : View
    {
        private readonly List<View> children = new List<View>();

        public ViewGroup(Context context)
            : base(context)
        {
        }

        public int ChildCount => children.Count;

        public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

        public virtual void AddView(View child)
        {
            if (child == null)
                throw new ArgumentNullException(nameof(child));
            if (child.Parent != null)
                throw new InvalidOperationException("The specified child already has a parent.");
            children.Add(child);
            child.Parent = this;
        }

        public virtual void RemoveView(View child)
        {
            if (child != null && children.Remove(child))
                child.Parent = null;
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            foreach (var child in children.ToArray())
            {
                // Each child is only moved, not clipped, so it can draw past its own edges.
                // Android clips children to their bounds by default.
                canvas.Save();
                canvas.Translate(child.Left - ScrollX, child.Top - ScrollY);
                child.Draw(canvas);
                canvas.Restore();
            }
        }
    }
}
