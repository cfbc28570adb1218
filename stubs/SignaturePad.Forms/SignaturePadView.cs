// Stands in for SignaturePad.Forms' SignaturePadView (package Xamarin.Controls.SignaturePad.Forms, not served).
// A phone draws the strokes under the finger; here the Phone host or a test hands them in through AddStroke.
// GetImageStreamAsync draws the strokes into a PNG (null while the pad is blank), as the real pad does.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace SignaturePad.Forms
{
    public class SignaturePadView : View
    {
        public static readonly BindableProperty PromptTextProperty = BindableProperty.Create(nameof(PromptText), typeof(string), typeof(SignaturePadView), string.Empty);
        public string PromptText { get { return (string)GetValue(PromptTextProperty); } set { SetValue(PromptTextProperty, value); } }

        public static readonly BindableProperty ClearTextProperty = BindableProperty.Create(nameof(ClearText), typeof(string), typeof(SignaturePadView), string.Empty);
        public string ClearText { get { return (string)GetValue(ClearTextProperty); } set { SetValue(ClearTextProperty, value); } }

        public static readonly BindableProperty CaptionTextProperty = BindableProperty.Create(nameof(CaptionText), typeof(string), typeof(SignaturePadView), string.Empty);
        public string CaptionText { get { return (string)GetValue(CaptionTextProperty); } set { SetValue(CaptionTextProperty, value); } }

        /// <summary>
        /// A plain property in this stub, whereas the library's pad declares it as a bindable
        /// property, so here it cannot be the target of a XAML binding.
        /// </summary>
        public Color StrokeColor { get; set; } = Color.Black;

        public float StrokeWidth { get; set; } = 2;

        /// <summary>
        /// This value is only stored and nothing in this stub reads it, whereas the library's pad
        /// draws its signature line in this colour.
        /// </summary>
        public Color SignatureLineColor { get; set; }

        readonly List<Point[]> strokes = new List<Point[]>();

        public IEnumerable<IEnumerable<Point>> Strokes => strokes;

        /// <summary>One stroke drawn on the pad, in pad coordinates.</summary>
        public void AddStroke(IEnumerable<Point> points)
        {
            strokes.Add(points.ToArray());
        }

        public void Clear()
        {
            strokes.Clear();
        }

        /// <summary>
        /// The format argument is never read and the picture is always a PNG, whereas the library
        /// can also write a JPEG when asked.
        /// </summary>
        public Task<Stream> GetImageStreamAsync(SignatureImageFormat format, ImageConstructionSettings settings)
        {
            if (strokes.All(s => s.Length == 0))
                return Task.FromResult<Stream>(null);

            float scale = settings?.DesiredSizeOrScale?.Factor ?? 1;
            double pen = Math.Max(1, StrokeWidth * scale);
            // The pad's own size when laid out, else what the strokes cover.
            double w = Width > 0 ? Width : strokes.SelectMany(s => s).Max(p => p.X) + StrokeWidth;
            double h = Height > 0 ? Height : strokes.SelectMany(s => s).Max(p => p.Y) + StrokeWidth;
            int width = (int)Math.Ceiling(w * scale), height = (int)Math.Ceiling(h * scale);

            Color back = settings?.BackgroundColor ?? BackgroundColor;
            Color ink = settings?.StrokeColor ?? StrokeColor;
            var pixels = new byte[height, width * 3];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                    SetPixel(pixels, x, y, back);

            foreach (var stroke in strokes)
                for (int i = 0; i < stroke.Length; i++)
                {
                    Point a = stroke[Math.Max(0, i - 1)], b = stroke[i];
                    double length = Math.Max(1, Math.Sqrt((b.X - a.X) * (b.X - a.X) + (b.Y - a.Y) * (b.Y - a.Y)) * scale);
                    for (double t = 0; t <= 1; t += 0.5 / length)
                        Dot(pixels, (a.X + (b.X - a.X) * t) * scale, (a.Y + (b.Y - a.Y) * t) * scale, pen / 2, ink);
                }

            return Task.FromResult<Stream>(new MemoryStream(EncodePng(pixels, width, height)));
        }

        static void Dot(byte[,] pixels, double cx, double cy, double r, Color ink)
        {
            for (int y = (int)(cy - r); y <= (int)(cy + r); y++)
                for (int x = (int)(cx - r); x <= (int)(cx + r); x++)
                    if (y >= 0 && x >= 0 && y < pixels.GetLength(0) && x * 3 < pixels.GetLength(1) && (x - cx) * (x - cx) + (y - cy) * (y - cy) <= r * r + 0.25)
                        SetPixel(pixels, x, y, ink);
        }

        static void SetPixel(byte[,] pixels, int x, int y, Color c)
        {
            // A colour that was never set (Color.Default) draws white.
            bool none = c.A < 0;
            pixels[y, x * 3] = none ? (byte)255 : (byte)(c.R * 255);
            pixels[y, x * 3 + 1] = none ? (byte)255 : (byte)(c.G * 255);
            pixels[y, x * 3 + 2] = none ? (byte)255 : (byte)(c.B * 255);
        }

        static byte[] EncodePng(byte[,] pixels, int width, int height)
        {
            // Rows with filter byte 0, zlib-wrapped deflate (RFC 1950/1951), RGB 8 bit (PNG colour type 2).
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width * 3; x++)
                    raw.WriteByte(pixels[y, x]);
            }
            byte[] data = raw.ToArray();
            var z = new MemoryStream();
            z.WriteByte(0x78);
            z.WriteByte(0x01);
            using (var deflate = new DeflateStream(z, CompressionLevel.Optimal, true))
                deflate.Write(data, 0, data.Length);
            uint s1 = 1, s2 = 0;
            foreach (byte b in data)
            {
                s1 = (s1 + b) % 65521;
                s2 = (s2 + s1) % 65521;
            }
            WriteUInt(z, (s2 << 16) | s1);

            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            var header = new MemoryStream();
            WriteUInt(header, (uint)width);
            WriteUInt(header, (uint)height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
            WriteChunk(png, "IHDR", header.ToArray());
            WriteChunk(png, "IDAT", z.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteChunk(Stream png, string type, byte[] data)
        {
            WriteUInt(png, (uint)data.Length);
            byte[] chunk = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            png.Write(chunk, 0, chunk.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in chunk)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            WriteUInt(png, crc ^ 0xFFFFFFFF);
        }

        static void WriteUInt(Stream s, uint v)
        {
            s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }, 0, 4);
        }
    }
}
