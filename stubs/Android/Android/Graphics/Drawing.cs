// Stand-in for android.graphics drawing (Android.Graphics): Canvas, Paint, Shader/LinearGradient and Typeface.
// A Canvas made on a Bitmap (or an SKCanvas) really draws through SkiaSharp.

using System;
using SkiaSharp;

namespace Android.Graphics
{
    public partial class Canvas : Java.Lang.Object
    {
        /// <summary>A canvas that draws nowhere.</summary>
        public Canvas()
        {
        }

        /// <summary>A canvas drawing into the bitmap.</summary>
        public Canvas(Bitmap bitmap)
            : this(new SKCanvas((bitmap ?? throw new ArgumentNullException(nameof(bitmap))).Native))
        {
            Width = bitmap.Width;
            Height = bitmap.Height;
        }

        /// <summary>A canvas drawing onto a SkiaSharp canvas (e.g. a surface the host renders to).</summary>
        public Canvas(SKCanvas canvas)
        {
            SKCanvas = canvas ?? throw new ArgumentNullException(nameof(canvas));
            var bounds = canvas.DeviceClipBounds;
            Width = bounds.Width;
            Height = bounds.Height;
        }

        public SKCanvas SKCanvas { get; }

        public int Width { get; }

        public int Height { get; }

        /// <summary>Fills the whole clip with the paint (its shader, when it has one).</summary>
        public void DrawPaint(Paint paint)
        {
            if (paint == null)
                throw new ArgumentNullException(nameof(paint));
            if (SKCanvas == null)
                return;
            using (var skPaint = paint.ToSKPaint())
                SKCanvas.DrawPaint(skPaint);
        }

        public int Save() => SKCanvas?.Save() ?? 0;

        public void Restore() => SKCanvas?.Restore();

        public void Translate(float dx, float dy) => SKCanvas?.Translate(dx, dy);

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                SKCanvas?.Flush();
            base.Dispose(disposing);
        }
    }

    public partial class Paint : Java.Lang.Object
    {
        public bool Dither { get; set; }

        public Color Color { get; set; } = Color.Black;

        public Shader Shader { get; private set; }

        public Shader SetShader(Shader shader)
        {
            Shader = shader;
            return shader;
        }

        internal SKPaint ToSKPaint() => new SKPaint
        {
            IsDither = Dither,
            Color = new SKColor((uint)Color.ToArgb()),
            Shader = Shader?.ToSKShader()
        };
    }

    public abstract partial class Shader : Java.Lang.Object
    {
        public enum TileMode
        {
            Clamp = 0,
            Repeat = 1,
            Mirror = 2
        }

        internal abstract SKShader ToSKShader();

        internal static SKShaderTileMode ToSK(TileMode tile) =>
            tile == TileMode.Mirror ? SKShaderTileMode.Mirror : tile == TileMode.Repeat ? SKShaderTileMode.Repeat : SKShaderTileMode.Clamp;
    }

    public partial class LinearGradient : Shader
    {
        /// <summary>Colours are ARGB ints; an Android.Graphics.Color converts to int implicitly.</summary>
        public LinearGradient(float x0, float y0, float x1, float y1, int color0, int color1, TileMode tile)
        {
            X0 = x0;
            Y0 = y0;
            X1 = x1;
            Y1 = y1;
            Color0 = new Color(color0);
            Color1 = new Color(color1);
            Tile = tile;
        }

        public float X0 { get; }

        public float Y0 { get; }

        public float X1 { get; }

        public float Y1 { get; }

        public Color Color0 { get; }

        public Color Color1 { get; }

        public TileMode Tile { get; }

        internal override SKShader ToSKShader() => SKShader.CreateLinearGradient(
            new SKPoint(X0, Y0), new SKPoint(X1, Y1),
            new[] { new SKColor((uint)Color0.ToArgb()), new SKColor((uint)Color1.ToArgb()) },
            null, ToSK(Tile));
    }

    public sealed partial class Typeface : Java.Lang.Object
    {
        private Typeface(string assetPath)
        {
            AssetPath = assetPath;
        }

        /// <summary>The system default font.</summary>
        public static Typeface Default { get; } = new Typeface(null);

        /// <summary>The asset the font was loaded from (null for Default).</summary>
        public string AssetPath { get; }

        /// <summary>Loads a font from the app's assets; throws when the asset does not exist or is not a font.</summary>
        public static Typeface CreateFromAsset(Android.Content.Res.AssetManager mgr, string path)
        {
            if (mgr == null)
                throw new ArgumentNullException(nameof(mgr));
            string file = mgr.GetPath(path);
            using (var face = SKTypeface.FromFile(file))
            {
                if (face == null)
                    throw new InvalidOperationException("Font asset is not a font: " + path);
            }
            return new Typeface(path);
        }
    }
}
