using System;
using System.Windows.Data;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Custom converter class for converting Double value to its percentage value 
    /// </summary>
    internal class DoubleToPercentConverter : IValueConverter
    {
        /// <summary>
        /// Current value of XRay mode slider
        /// </summary>
        private double currentValue;

        #region IValueConverter Members

        /// <summary>
        /// Converter method to return data to slider
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            currentValue = (double)value;
            return string.Format("{0}%", (double)currentValue);
        }

        /// <summary>
        /// Converter method that returns data to underlying system variable
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                string innerValue = value as string;
                if (innerValue != null)
                {
                    innerValue = innerValue.TrimEnd('%');
                    double tempVal = double.Parse(innerValue);
                    return tempVal;                
                }
            }
            catch (FormatException)
            {
                return currentValue;
            }
            throw new ArgumentException();
        }
        #endregion
    }
}
