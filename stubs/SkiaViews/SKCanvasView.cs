// Stand-in for SkiaSharp.Views.Forms (SKCanvasView, SKPaintSurfaceEventArgs): a Forms view that draws on a real
// SkiaSharp surface of its size by raising PaintSurface when it is laid out at a size and on InvalidateSurface.

using System;
using SkiaSharp;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        public SKSurface Surface { get; }

        public SKImageInfo Info { get; }
    }

    public class SKCanvasView : View
    {
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>
        /// Paints now: makes a surface of the view's size (its laid-out Width/Height, else WidthRequest/HeightRequest,
        /// at least 1x1) and raises PaintSurface with it.
        /// </summary>
        public void InvalidateSurface()
        {
            var info = new SKImageInfo(PixelSize(Width, WidthRequest), PixelSize(Height, HeightRequest));
            using (var surface = SKSurface.Create(info))
            {
                if (surface == null)
                    throw new InvalidOperationException($"Could not create a {info.Width}x{info.Height} surface.");
                PaintSurface?.Invoke(this, new SKPaintSurfaceEventArgs(surface, info));
                surface.Canvas.Flush();
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (width > 0 && height > 0)
                InvalidateSurface();
        }

        private static int PixelSize(double laidOut, double requested)
        {
            double size = laidOut > 0 ? laidOut : requested;
            return size >= 1 ? (int)Math.Ceiling(size) : 1;
        }
    }
}
