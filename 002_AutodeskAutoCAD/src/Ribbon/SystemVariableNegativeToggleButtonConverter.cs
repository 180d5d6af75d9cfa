using System;
using System.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Toggle button custom converter for setting sysvar with negative values
    /// </summary>
    class SystemVariableNegativeToggleButtonConverter : IValueConverter
    {
        public string SystemVariable { get; set; }

        #region IValueConverter Members

        /// <summary>
        /// Converter for values greater than or equal to 0 sets ToggleButton to checked mode (clicked in)
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>true if value is greater than or equal to 0 else false</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short ckval = (short)value;
            object o =  ckval >= 0;
            return o;
        }

        /// <summary>
        /// Converter that runs when toggle button is clicked.
        /// Sets system variable to its absolute value when checked, to the negative absolute value otherwise.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Binding.DoNothing or DependencyProperty.UnsetValue if sysvar value could not be obtained </returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            object val = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables[this.SystemVariable].Value;
            if (null == val)
                return System.Windows.DependencyProperty.UnsetValue;
            short numVal = System.Convert.ToInt16(val);
            bool ckval = System.Convert.ToBoolean(value);
            numVal = System.Math.Abs(numVal);
            string strCmd = System.String.Format("{0} {1}\n", this.SystemVariable, ckval ? numVal : -numVal);
            if (!string.IsNullOrEmpty(strCmd))
            {
                RibbonUtil.SendStringToExecute(strCmd, true, false, true, false, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, false, true);
            }
            return Binding.DoNothing;
        }
        #endregion
    }
}
