/*
 * Shows a transparency as a number, or as the shared "varies" string when its method is
 * ErrorValue. Convert expects a TransparencyItem and has RibbonUtil read its method and
 * percentage. ConvertBack turns the entered value into text and passes it to RibbonUtil's string
 * overload to parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows.Data;

#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
    internal class TextTransparencyConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-null value must be a TransparencyItem, because the casts below throw for
            // other types. Null passes through unchanged.
            if (value != null)
            {
                //Set to Varies if transparency method is Varies.
                TransparencyMethod transparencyMethod = RibbonUtil.GetTransparencyEnum((TransparencyItem)value);

                if (transparencyMethod != TransparencyMethod.ErrorValue)
                {
                    double transparencyPercent = RibbonUtil.GetTransparencyValue((TransparencyItem)value);
                    return transparencyPercent;
                }
                else
                    return Util.VariesString;
            }
            else
                return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value is turned into text first, so a double typed in and a string typed in both
            // reach the same parsing overload.
            return RibbonUtil.GetTransparencyValue(value.ToString());
        }
    }
}
