// Stand-in for android.view input and layout constants (Android.Views): MotionEvent with its action, the gravity
// flags and the text alignment values renderers set on text views.

using System;

namespace Android.Views
{
    public sealed partial class MotionEvent : Java.Lang.Object
    {
        private MotionEvent(long downTime, long eventTime, MotionEventActions action, float x)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            X = x;
        }

        public MotionEventActions Action { get; }

        public long DownTime { get; }

        public long EventTime { get; }

        private float X { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState) =>
            new MotionEvent(downTime, eventTime, action, x);

        public float GetX() => X;
    }

    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        Center = 17,
        Start = 8388611,
        End = 8388613
    }

    public enum TextAlignment
    {
        Inherit = 0,
        Gravity = 1,
        TextStart = 2,
        TextEnd = 3,
        Center = 4,
        ViewStart = 5,
        ViewEnd = 6
    }
}
