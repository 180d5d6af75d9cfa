    using System;
    using System.Windows.Data;
    using System.Windows;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// This is a custom convert for the Silhouette Edges on checkstate (VSSILHEDGES)
        /// </summary>
        class VisualStyleSilouetteEdgesToggleButtonConverter : System.Windows.Data.IValueConverter
        {
            #region IValueConverter members
            /// <summary>
            /// IValueConverter method that is returns whether the Silhouette Edges buttons isChecked state
            /// </summary>
            /// <param name="value">the value to convert to the checkbox state</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns>true when silhouette edges are displayed</returns>
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short ckvalue = (short)value;
                if (ckvalue == 0)
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// IValueConverter method that is executed then the Drawing Option "Silhouette Edges On" button is clicked, returning DependencyProperty.UnsetValue
            /// VSSILHEDGES is a systemvariable controlling whether silhouetted edges are shown. VSSILHEDGES accepts two values:
            /// 0 = not displayed
            /// 1 = silhouette edges are displayed
            /// </summary>
            /// <param name="value">the value to convert to the VSSILHEDGES system variable value</param>
            /// <param name="targetType"></param>
            /// <param name="parameter"></param>
            /// <param name="culture"></param>
            /// <returns></returns>
            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("VSSILHEDGES");
                bool isChecked = sysVarValue == 0 ? false : true;
                string command = "_VSSILHEDGES " + (isChecked ? 0 : 1) + " ";
                RibbonUtil.SendStringToExecute(command, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
                return DependencyProperty.UnsetValue;
            }
            #endregion
        }
    }
