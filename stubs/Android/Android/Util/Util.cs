// Stand-in for android.util (Android.Util): display metrics of a plain 1080x1920 phone at density 2.0 (settable),
// and the text size units.

namespace Android.Util
{
    public partial class DisplayMetrics : Java.Lang.Object
    {
        public float Density { get; set; } = 2.0f;

        public float ScaledDensity { get; set; } = 2.0f;

        public int WidthPixels { get; set; } = 1080;

        public int HeightPixels { get; set; } = 1920;
    }

    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2
    }
}
