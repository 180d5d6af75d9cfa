    using System;
    using System.Windows.Data;
    using System.Windows;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// This is a custom converter for the overhang state on checkstate (VSEDGEOVERHANG)
        /// </summary>
        class VisualStyleEdgeOverhangToggleButtonConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter members
            /// <summary>
            /// IValueConverter method that is returns whether the value is greater than or equal to 0 to return the overhang state
            /// </summary>
            /// <param name="value">the value to convert to the checkbox state</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns>true when the value is not negative</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short ckvalue = (short)value;
                return ckvalue >= 0;
            }

            /// <summary>
            /// IValueConverter method that is executed then the Render Option "Draw edges with overhang" button is clicked, returning DependencyProperty.UnsetValue
            /// VSEDGEOVERHANG is a systemvariable controlling whether lines are redrawn with slight offset at ends. VSEDGEOVERHANG accepts two values:
            /// 0 = No overhang is applied
            /// 1 = Overhang is applied
            /// </summary>
            /// <param name="value">the value to convert to the VSEDGEOVERHANG system variable value</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VSEDGEOVERHANG");
                bool isChecked = sysVarValue >= 0;
                string command = "_VSEDGEOVERHANG " + (!isChecked ? System.Math.Abs(sysVarValue) : -System.Math.Abs(sysVarValue)) + " ";
                RibbonUtil.SendStringToExecute(command, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
                return DependencyProperty.UnsetValue;
            }
            #endregion
        }
    }
