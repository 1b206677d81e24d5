// Stand-in for android.widget (Android.Widget): TextView/EditText keep what a renderer applies (text, hint, colour,
// gravity, typeface, size in px) so it can be read back; FrameLayout; HorizontalScrollView scrolls within its child
// and follows a dragging finger.
// No DatePicker/TimePicker here: they would clash with Xamarin.Forms' in the core library's Android renderers.

using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public partial class TextView : View
    {
        public TextView(Context context)
            : base(context)
        {
        }

        public string Text { get; set; } = string.Empty;

        public string Hint { get; set; }

        public GravityFlags Gravity { get; set; } = GravityFlags.Start;

        public Typeface Typeface { get; set; } = Typeface.Default;

        /// <summary>The text colour as ARGB (Android's default text colour is opaque black here).</summary>
        public int CurrentTextColor { get; private set; } = Color.Black.ToArgb();

        /// <summary>The text size in pixels (Android's default 14 sp).</summary>
        public float TextSize { get; private set; } = 14 * Metrics.ScaledDensity;

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color.ToArgb();
        }

        /// <summary>Converts to pixels as Android does: dp by density, sp by scaled density, px as is.</summary>
        public void SetTextSize(ComplexUnitType unit, float size)
        {
            var metrics = Metrics;
            switch (unit)
            {
                case ComplexUnitType.Dip:
                    TextSize = size * metrics.Density;
                    break;
                case ComplexUnitType.Sp:
                    TextSize = size * metrics.ScaledDensity;
                    break;
                default:
                    TextSize = size;
                    break;
            }
        }

        private static DisplayMetrics Metrics => Android.Content.Res.Resources.System.DisplayMetrics;
    }

    public partial class EditText : TextView
    {
        public EditText(Context context)
            : base(context)
        {
        }
    }

    public partial class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context)
            : base(context)
        {
        }
    }

    public partial class HorizontalScrollView : FrameLayout
    {
        public HorizontalScrollView(Context context)
            : base(context)
        {
        }

        /// <summary>Scrolls horizontally, kept within the child's width when there is a child (as Android does).</summary>
        public override void ScrollTo(int x, int y)
        {
            var child = GetChildAt(0);
            if (child != null)
            {
                int max = System.Math.Max(0, child.Width - Width);
                x = System.Math.Max(0, System.Math.Min(x, max));
            }
            base.ScrollTo(x, ScrollY);
        }

        /// <summary>Android animates the scroll; here it lands at once.</summary>
        public void SmoothScrollTo(int x, int y)
        {
            ScrollTo(x, y);
        }

        private float lastTouchX;

        /// <summary>A finger dragging across the view scrolls it by the distance moved (no fling).</summary>
        public override bool OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                    lastTouchX = e.GetX();
                    return true;
                case MotionEventActions.Move:
                    float x = e.GetX();
                    ScrollTo(ScrollX + (int)System.Math.Round(lastTouchX - x), ScrollY);
                    lastTouchX = x;
                    return true;
                default:
                    return true;
            }
        }
    }
}
