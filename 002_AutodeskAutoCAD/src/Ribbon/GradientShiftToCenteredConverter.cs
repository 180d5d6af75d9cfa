/*
 * Maps a Single gradient shift to the centered flag: values above 0.5 give true, so 0.5 gives
 * false and 0.75 gives true. Null and non-Single values pass through unchanged. Going back, true
 * becomes 1 and false becomes 0, and null leaves the source untouched.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class GradientShiftToCenteredConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return value;
            }

            if (!(value is Single))
            {
                return value;
            }

            return ((Single)value) > 0.5;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value == null) ? System.Windows.Data.Binding.DoNothing : ((bool)value) ? (object)(Single)1 : (object)(Single)0;
        }
    }
}
