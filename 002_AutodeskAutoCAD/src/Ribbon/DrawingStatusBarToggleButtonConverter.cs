    using System;
    using System.Windows.Data;
    using System.Windows;
    using Autodesk.AutoCAD.ApplicationServices.Core;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// This class is a custom converter for the Drawing Statusbar checkstate
        /// </summary>
        class DrawingStatusBarToggleButtonConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter members
            /// <summary>
            /// IValueConverter method that returns the Drawing Statusbar button isChecked state
            /// </summary>
            /// <param name="value">the value to convert to the checkbox state</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns>true for checked state, false for unchecked state</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short ckvalue = (short)value;
                if (ckvalue == 2 || ckvalue == 3)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// IValueConverter method that is executed when the Drawing Statusbar button is clicked, toggling the the AcStatusBar display on and off
            /// STATUSBAR is toggles between 0, 1, 2, and 3
            /// 0 = Display toolbar and status bar
            /// 1 = Display toolbar only
            /// 2 = Display status bar only
            /// 3 = Display neither toolbars nor status bar
            /// </summary>
            /// <param name="value">the value to convert to STATUSBAR system variable value</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("STATUSBAR");
                if (sysVarValue == 0)
                {
                    sysVarValue = 3;
                }
                else if (sysVarValue == 1)
                {
                    sysVarValue = 2;
                }
                else if (sysVarValue == 2)
                {
                    sysVarValue = 1;
                }
                else if (sysVarValue == 3)
                {
                    sysVarValue = 0;
                }
                string command = "STATUSBAR " + sysVarValue + " ";
                RibbonUtil.SendStringToExecute(command, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
                return DependencyProperty.UnsetValue;
            }
            #endregion
        }
    }
