// Stand-in for Android.Graphics and Android.Graphics.Pdf of Mono.Android (Canvas, Paint, Color,
// Typeface, PdfDocument). A canvas records the text drawn on it; PdfDocument writes those lines
// as a real PDF in Courier, which is all the app draws.
using System.Globalization;
using System.Text;

namespace Android.Graphics
{
    /// <summary>Records the text drawn on it, with the baseline's position in points from the top left.</summary>
    public sealed class Canvas : Java.Lang.Object
    {
        float _scaleX = 1, _scaleY = 1;

        internal List<(string Text, float X, float Y, float Size)> Texts { get; } = new();

        /// <summary>Scales what is drawn from now on (the text size with the vertical factor).</summary>
        public void Scale(float sx, float sy) => (_scaleX, _scaleY) = (_scaleX * sx, _scaleY * sy);

        public void DrawText(string text, float x, float y, Paint paint) =>
            Texts.Add((text, x * _scaleX, y * _scaleY, paint.TextSize * _scaleY));
    }

    public sealed class Paint : Java.Lang.Object
    {
        public bool AntiAlias { get; set; }
        public Color Color { get; set; }
        public float TextSize { get; set; } = 12;

        // Every typeface prints as Courier here.
        public Typeface? SetTypeface(Typeface? typeface) => typeface;
    }

    public readonly struct Color(int argb)
    {
        public int ToArgb() => argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB"; anything else is refused as Android does.</summary>
        public static Color ParseColor(string colorString)
        {
            if (colorString is ['#', .. var hex] && hex.Length is 6 or 8
                && int.TryParse(hex, System.Globalization.NumberStyles.HexNumber, null, out var value))
                return new(hex.Length == 6 ? unchecked((int)0xFF000000) | value : value);
            throw new Java.Lang.IllegalArgumentException("Unknown color");
        }

        public static Color Black => new(unchecked((int)0xFF000000));
        public static Color White => new(unchecked((int)0xFFFFFFFF));
    }

    public sealed class Typeface : Java.Lang.Object
    {
        Typeface() { }

        public static Typeface Monospace { get; } = new();
    }

    public enum TypefaceStyle
    {
        Normal = 0,
    }
}

namespace Android.Graphics.Pdf
{
    /// <summary>A PDF made of pages drawn on canvases.</summary>
    public class PdfDocument : Java.Lang.Object
    {
        readonly List<Page> _pages = new();

        public Page StartPage(PageInfo pageInfo) => new(pageInfo);

        public void FinishPage(Page page) => _pages.Add(page);

        /// <summary>Writes PDF 1.4: catalog, page tree, the Courier font, then each page and its text.</summary>
        public void WriteTo(Stream output)
        {
            var pdf = new MemoryStream();
            var offsets = new List<long>();
            void Write(string s) => pdf.Write(Encode(s));
            void Object(string body)
            {
                offsets.Add(pdf.Position);
                Write($"{offsets.Count} 0 obj\n{body}\nendobj\n");
            }

            Write("%PDF-1.4\n");
            Object("<< /Type /Catalog /Pages 2 0 R >>");
            var kids = string.Join(" ", _pages.Select((_, i) => $"{4 + 2 * i} 0 R"));
            Object($"<< /Type /Pages /Kids [{kids}] /Count {_pages.Count} >>");
            Object("<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>");
            for (var i = 0; i < _pages.Count; i++)
            {
                var info = _pages[i].Info;
                Object($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {info.Width} {info.Height}] " +
                       $"/Resources << /Font << /F1 3 0 R >> >> /Contents {5 + 2 * i} 0 R >>");
                var content = new StringBuilder();
                foreach (var (text, x, y, size) in _pages[i].Canvas.Texts)
                {
                    // PDF measures y upwards from the bottom, Android downwards from the top.
                    content.Append(CultureInfo.InvariantCulture,
                        $"BT /F1 {size} Tf {x} {info.Height - y} Td ({Escape(text)}) Tj ET\n");
                }
                var stream = content.ToString();
                Object($"<< /Length {Encode(stream).Length} >>\nstream\n{stream}endstream");
            }
            var xref = pdf.Position;
            Write($"xref\n0 {offsets.Count + 1}\n0000000000 65535 f \n");
            foreach (var offset in offsets)
                Write($"{offset:D10} 00000 n \n");
            Write($"trailer\n<< /Size {offsets.Count + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            pdf.Position = 0;
            pdf.CopyTo(output);
        }

        static string Escape(string text) => text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");

        // WinAnsi matches Latin-1 for the German letters; the euro sign sits at 0x80.
        static byte[] Encode(string s) =>
            s.Select(c => c == '€' ? (byte)0x80 : c <= 0xFF ? (byte)c : (byte)'?').ToArray();

        public void Close() => _pages.Clear();

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        public sealed class Page : Java.Lang.Object
        {
            internal Page(PageInfo info) => Info = info;

            internal PageInfo Info { get; }

            public Canvas Canvas { get; } = new();
        }

        /// <summary>A page's size in points (1/72 inch) and its number.</summary>
        public sealed class PageInfo : Java.Lang.Object
        {
            PageInfo(int width, int height)
            {
                Width = width;
                Height = height;
            }

            internal int Width { get; }
            internal int Height { get; }

            public sealed class Builder : Java.Lang.Object
            {
                readonly int _width, _height;

                // Pages are numbered by their order here.
                public Builder(int pageWidth, int pageHeight, int pageNumber) => (_width, _height) = (pageWidth, pageHeight);

                public PageInfo Create() => new(_width, _height);
            }
        }
    }
}
