using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using ACView = Autodesk.AutoCAD.Windows;
using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using AppServices = Autodesk.AutoCAD.ApplicationServices;
using ACApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Custom converter class for checkstate binding  
    /// </summary>
    class CommandDrivenValueToBooleanConverter : System.Windows.Data.IValueConverter
    {
        #region public Properties 
        /// <summary>
        /// Command macro string sent when Checkbox goes in ON state
        /// </summary>
        public string OnMacro 
        {
            get;
            set;
        }

        /// <summary>
        /// Command macro string sent when Checkbox goes in OFF state
        /// </summary>
        public string OffMacro 
        {
            get;
            set;
        }
        #endregion

        #region protected override methods

        /// <summary>
        /// Virtual method to decide the Checkstate value based on incoming parameter
        /// </summary>
        /// <param name="value">System Variable Value</param>
        /// <returns></returns>
        protected virtual bool IsChecked(object value)
        {
            short checkValue = (short)value;
            return (checkValue != 0);
        }
        #endregion

        #region IValueConverter Members

        /// <summary>
        /// This is delegate method that is invoked when system variable changes.
        /// This method returns checkstate based on system variable value
        /// This method is generic and preferred over individual methods. 
        /// If any toggle button wants to use this method then set its <b>OnMacro</b> & <b> OffMacro</b> property in CUIX file itself
        /// </summary>
        /// <param name="value">System Variable Value</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return IsChecked(value);
        }

        /// <summary>
        /// This delegate method is called when check/uncheck action is performed. 
        /// This method execute On or Off macro based on incoming parameter
        /// </summary>
        /// <param name="value">checkstate value(true/false) of check box on current check/uncheck action</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool isChecked = (bool)value;
            if (isChecked && !string.IsNullOrEmpty(this.OnMacro))
            {
                RibbonUtil.SendStringToExecute(OnMacro, null, RibbonItemHost.NavigationBar, true);           
            }
            else if (!isChecked && !string.IsNullOrEmpty(this.OffMacro))
            {
                RibbonUtil.SendStringToExecute(OffMacro, null, RibbonItemHost.NavigationBar, true);       
            }
            return ACView.Data.DataBindings.DoNothing;
        }
        #endregion
   }
}
