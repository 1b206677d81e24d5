// Stand-in for the server's captcha renderer: draws the letters with a built-in 5x7 pixel font scaled up (so no system
// font is needed), each a little shifted and tilted, over light noise, and encodes the picture as PNG with SkiaSharp.

using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using SkiaSharp;

namespace Backend
{
    public static class CaptchaImage
    {
        /// <summary>The letters a captcha uses: upper case, without I, O and Q, which are easy to misread.</summary>
        public static readonly string Letters = "ABCDEFGHJKLMNPRSTUVWXYZ";

        const int Scale = 7, Cell = 48, Margin = 20, Width = 2 * Margin + 5 * Cell, Height = 90;

        // Rows of each glyph, top to bottom: '#' = ink.
        static readonly Dictionary<char, string> Glyphs = new Dictionary<char, string>
        {
            ['A'] = ".###. #...# #...# ##### #...# #...# #...#",
            ['B'] = "####. #...# #...# ####. #...# #...# ####.",
            ['C'] = ".###. #...# #.... #.... #.... #...# .###.",
            ['D'] = "####. #...# #...# #...# #...# #...# ####.",
            ['E'] = "##### #.... #.... ####. #.... #.... #####",
            ['F'] = "##### #.... #.... ####. #.... #.... #....",
            ['G'] = ".###. #...# #.... #.### #...# #...# .####",
            ['H'] = "#...# #...# #...# ##### #...# #...# #...#",
            ['J'] = "..### ...#. ...#. ...#. ...#. #..#. .##..",
            ['K'] = "#...# #..#. #.#.. ##... #.#.. #..#. #...#",
            ['L'] = "#.... #.... #.... #.... #.... #.... #####",
            ['M'] = "#...# ##.## #.#.# #.#.# #...# #...# #...#",
            ['N'] = "#...# #...# ##..# #.#.# #..## #...# #...#",
            ['P'] = "####. #...# #...# ####. #.... #.... #....",
            ['R'] = "####. #...# #...# ####. #.#.. #..#. #...#",
            ['S'] = ".#### #.... #.... .###. ....# ....# ####.",
            ['T'] = "##### ..#.. ..#.. ..#.. ..#.. ..#.. ..#..",
            ['U'] = "#...# #...# #...# #...# #...# #...# .###.",
            ['V'] = "#...# #...# #...# #...# #...# .#.#. ..#..",
            ['W'] = "#...# #...# #...# #.#.# #.#.# #.#.# .#.#.",
            ['X'] = "#...# #...# .#.#. ..#.. .#.#. #...# #...#",
            ['Y'] = "#...# #...# .#.#. ..#.. ..#.. ..#.. ..#..",
            ['Z'] = "##### ....# ...#. ..#.. .#... #.... #####",
        };

        public static byte[] Png(string text)
        {
            using var bitmap = new SKBitmap(Width, Height);
            using var canvas = new SKCanvas(bitmap);
            canvas.Clear(new SKColor(0xF4, 0xF4, 0xEE));
            using var paint = new SKPaint { IsAntialias = true };

            // Light noise behind the letters: dots and thin lines.
            for (int i = 0; i < 250; i++)
            {
                paint.Color = new SKColor((byte)R(170, 225), (byte)R(170, 225), (byte)R(170, 225));
                canvas.DrawRect(R(0, Width), R(0, Height), 2, 2, paint);
            }
            paint.StrokeWidth = 1.5f;
            for (int i = 0; i < 6; i++)
            {
                paint.Color = new SKColor((byte)R(160, 210), (byte)R(160, 210), (byte)R(190, 230));
                canvas.DrawLine(R(0, Width), R(0, Height), R(0, Width), R(0, Height), paint);
            }

            for (int i = 0; i < text.Length; i++)
            {
                string[] rows = Glyphs[text[i]].Split(' ');
                float left = Margin + i * Cell + (Cell - 5 * Scale) / 2f + R(-3, 4), top = (Height - 7 * Scale) / 2f + R(-8, 9);
                canvas.Save();
                canvas.RotateDegrees(R(-10, 11), left + 2.5f * Scale, top + 3.5f * Scale);
                paint.Color = new SKColor((byte)R(20, 90), (byte)R(20, 90), (byte)R(60, 140));
                for (int y = 0; y < rows.Length; y++)
                    for (int x = 0; x < rows[y].Length; x++)
                        if (rows[y][x] == '#')
                            canvas.DrawRect(left + x * Scale, top + y * Scale, Scale, Scale, paint);
                canvas.Restore();
            }

            // A faint line across the letters.
            paint.Color = new SKColor(120, 120, 150, 90);
            paint.StrokeWidth = 2;
            canvas.DrawLine(Margin, R(20, Height - 20), Width - Margin, R(20, Height - 20), paint);

            using var image = SKImage.FromBitmap(bitmap);
            using var png = image.Encode(SKEncodedImageFormat.Png, 100);
            return png.ToArray();
        }

        static int R(int min, int maxExclusive) => RandomNumberGenerator.GetInt32(min, maxExclusive);
    }
}
