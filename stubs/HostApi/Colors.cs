// Stand-in for the CAD host's colours (Autodesk.AutoCAD.Colors): a colour is by layer, by block, an index
// colour (ACI) or a true colour; a transparency is by layer, by block or an alpha value. Plain values.
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Colors
{
    public enum ColorMethod
    {
        ByLayer = 192,
        ByBlock = 193,
        ByColor = 194,
        ByAci = 195,
        ByPen = 196,
        Foreground = 197,
        None = 200,
    }

    [TypeConverter(typeof(ColorConverter))]
    public sealed partial class Color : IComparable, IDisposable
    {
        static readonly string[] names_ = { null, "red", "yellow", "green", "cyan", "blue", "magenta", "white" };
        static readonly int[] rgb_ = { 0x000000, 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x808080, 0xC0C0C0 };

        public Color() : this(ColorMethod.ByLayer, 256, 0, 0, 0) { }

        Color(ColorMethod method, short index, byte red, byte green, byte blue)
        {
            ColorMethod = method;
            ColorIndex = index;
            Red = red;
            Green = green;
            Blue = blue;
        }

        public ColorMethod ColorMethod { get; }
        public short ColorIndex { get; }
        public byte Red { get; }
        public byte Green { get; }
        public byte Blue { get; }

        // A colour from a colour book keeps the book's name and its name in the book.
        public string BookName { get; private set; }
        public string ColorName { get; private set; }
        public bool HasBookName => !string.IsNullOrEmpty(BookName);

        public bool IsByLayer => ColorMethod == ColorMethod.ByLayer;
        public bool IsByBlock => ColorMethod == ColorMethod.ByBlock;
        public bool IsByAci => ColorMethod == ColorMethod.ByAci;
        public bool IsByColor => ColorMethod == ColorMethod.ByColor;

        public static Color FromColorIndex(ColorMethod colorMethod, short colorIndex)
        {
            if (colorIndex == 256 || colorMethod == ColorMethod.ByLayer)
                return new Color(ColorMethod.ByLayer, 256, 0, 0, 0);
            if (colorIndex == 0 || colorMethod == ColorMethod.ByBlock)
                return new Color(ColorMethod.ByBlock, 0, 0, 0, 0);
            // Any index from 10 up gets one fixed RGB value in this stub, unlike the host, which
            // gives each index colour from 1 to 255 its own RGB.
            int rgb = colorIndex < rgb_.Length ? rgb_[colorIndex] : 0x808080;
            return new Color(ColorMethod.ByAci, colorIndex, (byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
        }

        public static Color FromRgb(byte red, byte green, byte blue) => new Color(ColorMethod.ByColor, -1, red, green, blue);

        public static Color FromColor(System.Drawing.Color value) => FromRgb(value.R, value.G, value.B);

        public static Color FromNames(string colorName, string bookName, byte red, byte green, byte blue)
        {
            var color = FromRgb(red, green, blue);
            color.ColorName = colorName;
            color.BookName = bookName;
            return color;
        }

        public System.Drawing.Color ColorValue => System.Drawing.Color.FromArgb(Red, Green, Blue);

        public string ColorNameForDisplay => ToString();

        public override string ToString()
        {
            switch (ColorMethod)
            {
                case ColorMethod.ByLayer: return "BYLAYER";
                case ColorMethod.ByBlock: return "BYBLOCK";
                case ColorMethod.ByAci: return ColorIndex < names_.Length ? names_[ColorIndex] : ColorIndex.ToString(CultureInfo.InvariantCulture);
                default: return Red + "," + Green + "," + Blue;
            }
        }

        // Reads the text that ToString writes.
        public static Color Parse(string text)
        {
            text = text.Trim();
            if (string.Equals(text, "BYLAYER", StringComparison.OrdinalIgnoreCase))
                return FromColorIndex(ColorMethod.ByLayer, 256);
            if (string.Equals(text, "BYBLOCK", StringComparison.OrdinalIgnoreCase))
                return FromColorIndex(ColorMethod.ByBlock, 0);
            int index = Array.FindIndex(names_, n => string.Equals(n, text, StringComparison.OrdinalIgnoreCase));
            if (index > 0)
                return FromColorIndex(ColorMethod.ByAci, (short)index);
            string[] parts = text.Split(',');
            if (parts.Length == 3)
                return FromRgb(byte.Parse(parts[0], CultureInfo.InvariantCulture), byte.Parse(parts[1], CultureInfo.InvariantCulture), byte.Parse(parts[2], CultureInfo.InvariantCulture));
            return FromColorIndex(ColorMethod.ByAci, short.Parse(text, CultureInfo.InvariantCulture));
        }

        public override bool Equals(object obj)
        {
            var other = obj as Color;
            return other != null && other.ColorMethod == ColorMethod && other.ColorIndex == ColorIndex && other.Red == Red && other.Green == Green && other.Blue == Blue && other.BookName == BookName && other.ColorName == ColorName;
        }

        public override int GetHashCode() => ((int)ColorMethod << 24) ^ (ColorIndex << 16) ^ (Red << 8) ^ Green ^ (Blue << 4);

        public static bool operator ==(Color a, Color b) => ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);

        public static bool operator !=(Color a, Color b) => !(a == b);

        public int CompareTo(object obj)
        {
            var other = obj as Color;
            if (other == null)
                return 1;
            int c = ColorMethod.CompareTo(other.ColorMethod);
            if (c == 0)
                c = ColorIndex.CompareTo(other.ColorIndex);
            if (c == 0)
                c = (Red << 16 | Green << 8 | Blue).CompareTo(other.Red << 16 | other.Green << 8 | other.Blue);
            return c;
        }

        public void Dispose()
        {
        }
    }

    public partial class ColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType) => destinationType == typeof(string) || base.CanConvertTo(context, destinationType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            return text != null ? Color.Parse(text) : base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value is Color)
                return value.ToString();
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    public enum TransparencyMethod
    {
        ByLayer = 0,
        ByBlock = 1,
        ByAlpha = 2,
        ErrorValue = 3,
    }

    public partial struct Transparency
    {
        readonly TransparencyMethod method_;
        readonly byte alpha_;

        public Transparency(byte alpha)
        {
            method_ = TransparencyMethod.ByAlpha;
            alpha_ = alpha;
        }

        public Transparency(TransparencyMethod transparencyMethod)
        {
            method_ = transparencyMethod;
            alpha_ = 255;
        }

        public byte Alpha => alpha_;
        public TransparencyMethod TransparencyMethod => method_;
        public bool IsByAlpha => method_ == TransparencyMethod.ByAlpha;
        public bool IsByLayer => method_ == TransparencyMethod.ByLayer;
        public bool IsByBlock => method_ == TransparencyMethod.ByBlock;

        public override string ToString() => IsByAlpha ? alpha_.ToString(CultureInfo.InvariantCulture) : method_.ToString();
    }
}
