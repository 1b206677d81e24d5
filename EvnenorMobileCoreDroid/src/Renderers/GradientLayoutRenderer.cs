/*
 * Paints a linear gradient from StartColor to EndColor behind a GradientLayout. It draws before
 * the base class dispatches child drawing, so the children appear on top of it. When both colours
 * are left at the default, nothing extra is drawn.
 */
using Android.Content;
using Android.Graphics;
using Evnenor.MobileCore.Controls;
using Evnenor.MobileCore.Droid.Renderers;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(GradientLayout), typeof(GradientLayoutRenderer))]
namespace Evnenor.MobileCore.Droid.Renderers
{
    public class GradientLayoutRenderer : VisualElementRenderer<StackLayout>
    {
        public GradientLayoutRenderer(Context context) : base(context)
        {
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            if (Element is GradientLayout layout)
            {
                var defaultColor = Xamarin.Forms.Color.Default;
                if (layout.StartColor != defaultColor || layout.EndColor != defaultColor)
                {
                    float width = Width;
                    float height = 0;
                    // RotationDegrees -1 runs the gradient from corner to corner. A value of 0, or
                    // any other negative value, keeps height at 0 and gives a left-to-right
                    // gradient.
                    if (layout.RotationDegrees == -1)
                        height = Height;
                    else if (layout.RotationDegrees > 0)
                    {
                        // For a positive angle the end point lies at diagonal length along that
                        // angle: a 300 by 400 view has a diagonal of 500, so 90 degrees ends near
                        // (0, 500), running from top to bottom.
                        var rotationRad = layout.RotationDegrees * System.Math.PI / 180;
                        var diagonalLen = System.Math.Sqrt(Width * Width + Height * Height);
                        width = (float)(System.Math.Cos(rotationRad) * diagonalLen);
                        height = (float)(System.Math.Sin(rotationRad) * diagonalLen);
                    }

                    var gradient = new LinearGradient(0, 0, width, height,
                        layout.StartColor.ToAndroid(), layout.EndColor.ToAndroid(), Shader.TileMode.Mirror);
                    var paint = new Paint { Dither = true };
                    paint.SetShader(gradient);
                    canvas.DrawPaint(paint);
                }
            }

            base.DispatchDraw(canvas);   
        }
    }
}
