// Stand-in for SkiaSharp.Extended.Svg (SKSvg): Load reads the size of the SVG's root element (width/height,
// else its viewBox) and gives a blank SKPicture of that size (nothing visible in it); the drawing is not rendered.

using System;
using System.Globalization;
using System.IO;
using System.Xml;
using SkiaSharp;

namespace SkiaSharp.Extended.Svg
{
    public class SKSvg
    {
        public SKPicture Picture { get; private set; }

        public SKPicture Load(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));

            SKRect bounds = SKRect.Create(ReadSize(stream));
            using (var recorder = new SKPictureRecorder())
            using (var clear = new SKPaint { Color = SKColors.Transparent, BlendMode = SKBlendMode.DstOver })
            {
                SKCanvas canvas = recorder.BeginRecording(bounds);
                // Skia gives an empty picture (0x0 cull rect) for a recording with no operation at all, so one
                // operation that leaves every pixel as it was is recorded to keep the SVG's size.
                canvas.DrawRect(bounds, clear);
                Picture = recorder.EndRecording();
            }
            return Picture;
        }

        private static SKSize ReadSize(Stream stream)
        {
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, settings))
            {
                if (reader.MoveToContent() != XmlNodeType.Element || reader.LocalName != "svg")
                    throw new FormatException("The stream is not an SVG document.");

                float? width = ReadLength(reader.GetAttribute("width"));
                float? height = ReadLength(reader.GetAttribute("height"));
                float[] viewBox = ReadNumbers(reader.GetAttribute("viewBox"));
                if (viewBox != null && viewBox.Length == 4)
                {
                    width = width ?? viewBox[2];
                    height = height ?? viewBox[3];
                }
                if (width == null || height == null || width <= 0 || height <= 0)
                    throw new FormatException("The SVG root element gives no usable width/height or viewBox.");
                return new SKSize(width.Value, height.Value);
            }
        }

        // A length such as "24", "24px" or "24.5"; units other than px (and percentages) are not used.
        private static float? ReadLength(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            text = text.Trim();
            if (text.EndsWith("px", StringComparison.OrdinalIgnoreCase))
                text = text.Substring(0, text.Length - 2);
            return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out float value) ? value : (float?)null;
        }

        private static float[] ReadNumbers(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            string[] parts = text.Split(new[] { ' ', ',', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            var numbers = new float[parts.Length];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out numbers[i]))
                    return null;
            }
            return numbers;
        }
    }
}
