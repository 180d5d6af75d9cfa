using System;
using System.Windows.Data;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.AutoCAD.ApplicationServices.Core;
    /// <summary>
    /// This class is a custom converter for the Group Selection checkstate
    /// </summary>
    class GroupSelectionToggleButtonConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter members
        /// <summary>
        /// IValueConverter method that returns the Group Selection button isChecked state
        /// </summary>
        /// <param name="value">the value to convert to the checkbox state</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>true for checked state, false for unchecked state</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short ckvalue = (short)value;
            if (ckvalue == 1 || ckvalue == 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IValueConverter method that is executed then the Group Selection button is clicked, toggling the PICKSTYLE system variable value and returning the System.Windows.Data.Binding.DoNothing value
        /// PICKSTYLE is a system variable controlling group select and whether hatches are selectable. PICKSTYLE accepts four values:
        /// 0 = POINT selection in drawing
        /// 1 = GROUP selection in drawing
        /// 2 = point selection and hatch association off(hatch wont be associative)
        /// 3 = GROUP selection and hatch association off(hatch wont be associative)
        /// </summary>
        /// <param name="value">the value to convert to PICKSTYLE system variable value</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("PICKSTYLE");
            if (sysVarValue == 0)
            {
                sysVarValue = 1;
            }
            else if (sysVarValue == 1)
            {
                sysVarValue = 0;
            }
            else if (sysVarValue == 2)
            {
                sysVarValue = 3;
            }
            else if (sysVarValue == 3)
            {
                sysVarValue = 2;
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("PICKSTYLE", sysVarValue);
            return Binding.DoNothing;
        }
        #endregion
    }
}
