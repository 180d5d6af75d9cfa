    using System;
    using System.Windows.Data;
    using System.Windows;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// This converter class returns an absolute value for incoming system variable value
        /// It is needed for controlling checkstate of VSEDGEJITTER and VSEDGEOVERHANGS
        /// </summary>
        class ValueToAbsoluteValueConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter Members

            /// <summary>
            /// IValueConverter method that returns the absolute value of the input parameter
            /// </summary>
            /// <param name="value">the value to return the absolute value of</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns> the aboslute value of the input parameter</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value is short)
                {
                    short val = (short)value;
                    return System.Math.Abs(val);
                }
                else if (value is decimal)
                {
                    decimal val = (decimal)value;
                    return System.Math.Abs(val);
                }
                else if (value is double)
                {
                    double val = (double)value;
                    return System.Math.Abs(val);
                }
                else if (value is int)
                {
                    int val = (int)value;
                    return System.Math.Abs(val);
                }
                else if (value is long)
                {
                    long val = (long)value;
                    return System.Math.Abs(val);
                }
                else if (value is sbyte)
                {
                    sbyte val = (sbyte)value;
                    return System.Math.Abs(val);
                }
                else if (value is float)
                {
                    float val = (float)value;
                    return System.Math.Abs(val);
                }
                else if (value is byte)
                {
                    return value;
                }
                return Binding.DoNothing;
            }

            /// <summary>
            /// IValueConverter method that is unused
            /// </summary>
            /// <param name="value">the value to convert</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns> the origional value</returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return value;
            }
            #endregion
        }
    }
