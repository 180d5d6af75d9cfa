/*
 * Converts a RolloverColor to and from text of the form "R,G,B" with an optional ",name". Numbers
 * are written and parsed with the invariant culture, so the text is the same whatever the user's
 * culture. Writing takes the RGB value of the colour's symbol colour; reading builds a new
 * RolloverColor from those three bytes.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Converts a RolloverColor to text and back, so that a property tooltip can be written out
    /// as XAML and read again. The text is "red,green,blue" followed by ",name" when the colour
    /// has a name.
    /// </summary>
    public class RolloverColorConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string) || base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text == null)
                return base.ConvertFrom(context, culture, value);

            // At most four parts, so a name containing commas stays whole: "255, 128,0,Red, dark"
            // gives 255, 128, 0 and the name "Red, dark".
            string[] parts = text.Split(new char[] { ',' }, 4);
            if (parts.Length < 3)
                throw new FormatException(text);

            // Each number is trimmed but must fit a byte; "256" makes byte.Parse throw. The name
            // is kept untrimmed.
            RolloverColor rc = new RolloverColor(Autodesk.AutoCAD.Colors.Color.FromRgb(
                byte.Parse(parts[0].Trim(), CultureInfo.InvariantCulture),
                byte.Parse(parts[1].Trim(), CultureInfo.InvariantCulture),
                byte.Parse(parts[2].Trim(), CultureInfo.InvariantCulture)));
            if (parts.Length == 4)
                rc.ColorName = parts[3];
            return rc;
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            RolloverColor rc = value as RolloverColor;
            if (destinationType != typeof(string) || rc == null)
                return base.ConvertTo(context, culture, value, destinationType);

            System.Drawing.Color clr = rc.SymbolColor.ColorValue;
            // Only red, green and blue are written; the alpha channel is not.
            string text = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", clr.R, clr.G, clr.B);
            // Without a name the text stays at three parts, which ConvertFrom reads back as a
            // colour without a name.
            if (!string.IsNullOrEmpty(rc.ColorName))
                text += "," + rc.ColorName;
            return text;
        }
    }
}
