using System;
using System.Windows.Data;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    using Autodesk.AutoCAD.ApplicationServices.Core;

    /// <summary>
    /// This is a custom converter for the Group Bounding Box checkstate
    /// </summary>
    class GroupBoundBoxToggleButtonConverter : System.Windows.Data.IValueConverter
    {
        #region IValueConverter members
        /// <summary>
        /// IValueConverter method that returns the Group Bounding Box button isChecked state
        /// </summary>
        /// <param name="value">the value to convert to the checkbox state</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>true for checked state, false for unchecked state</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short ckvalue = (short)value;
            if (ckvalue == 2)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// IValueConverter method that is executed then the Group Bounding Box button is clicked, toggling the GROUPDISPLAYMODE system variable value and returning the System.Windows.Data.Binding.DoNothing value
        /// GROUPDISPLAYMODE is a system variable controlling  whether the group bounding box is displayed or not. GROUPDISPLAYMODE accepts these values:
        /// 0 = the group bouhding box is not displayed
        /// 1 = the GROUP bounding box is displayed
        /// 2 = the bounding box is displayed anytime that members of a group are selected
        /// </summary>
        /// <param name="value">the value to convert to GROUPDISPLAYMODE system variable value</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            short sysVarValue = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("GROUPDISPLAYMODE");
            if (sysVarValue == 0)
            {
                sysVarValue = 2;
            }
            else if (sysVarValue == 1)
            {
                sysVarValue = 2;
            }
            else if (sysVarValue == 2)
            {
                sysVarValue = 0;
            }
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("GROUPDISPLAYMODE", sysVarValue);
            return Binding.DoNothing;
        }
       #endregion
    }
}
