using System;
using System.Windows.Data;
using System.Windows;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Toggle button custom converter for "X-Ray" opacity mode
    /// </summary>
    class XRayModeToggleButtonConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Converter for values greater than or equal to 0 sets toggle state to on
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>true if value is greater than or equal to 0 else false</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double sysVaribleValue = System.Convert.ToDouble(value);
            return sysVaribleValue >= 0;
        }

        /// <summary>
        /// Sets x-ray opacity for entire drawing
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double sysVariableValue = 0.0;
            //toggle x-ray mode between on and off
            sysVariableValue = Util.XRayModeValue;
            RibbonUtil.SendStringToExecute(string.Format("_vsfaceopacity {0} ", sysVariableValue * -1.0),
                                null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
            return Binding.DoNothing;
        }
        #endregion
    }
}
