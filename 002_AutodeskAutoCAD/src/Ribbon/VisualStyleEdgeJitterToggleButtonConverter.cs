    using System;
    using System.Windows.Data;
    using System.Windows;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// This is a custom convert for the Jitter Display state on checkstate (VSEDGEJITTER)
        /// </summary>
        class VisualStyleEdgeJitterToggleButtonConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter members
            /// <summary>
            /// IValueConverter method that is returns whether the value is greater than or equal to 0 to return the jitter state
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
            /// IValueConverter method that is executed then the Drawing Option "Display Jitter" button is clicked, returning DependencyProperty.UnsetValue
            /// VSEDGEJITTER is a systemvariable controlling whether lines are redrawn with slight offset to add emphasis . VSEDGEJITTER accepts five values:
            /// 0 = Does not distinguish between edges drawn on geometric sharp corners and smooth corners edges
            /// 1 = Sharp corners are identified by steering wheel, first skip factor and sharp corner angle
            /// 2 = No offset is applied to the first skip factor edges for identified sharpedges
            /// 3 = No offset is applied to the second skip factor edges for identified sharp edges
            /// 4 = Overhang is applied to the second skip factor edges for identified sharp edges
            /// </summary>
            /// <param name="value">the value to convert to the VSEDGEJITTER system variable value</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VSEDGEJITTER");
                bool isChecked = sysVarValue >= 0;
                string command = "_VSEDGEJITTER " + (!isChecked ? System.Math.Abs(sysVarValue) : -System.Math.Abs(sysVarValue)) + " ";
                RibbonUtil.SendStringToExecute(command, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
                return DependencyProperty.UnsetValue;
            }
            #endregion
        }
    }
