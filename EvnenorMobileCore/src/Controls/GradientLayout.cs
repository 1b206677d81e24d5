using Xamarin.Forms;

namespace Evnenor.MobileCore.Controls
{
    /// <summary>
    /// A stack layout painted with a linear gradient from StartColor to EndColor: across when
    /// RotationDegrees is 0, corner to corner when it is -1, else at that angle.
    /// </summary>
    public class GradientLayout : StackLayout
    {
        public Color StartColor { get; set; } = Color.Default;

        public Color EndColor { get; set; } = Color.Default;

        public double RotationDegrees { get; set; }
    }
}
