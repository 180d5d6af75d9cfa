    /*
     * Maps a short system-variable value to a check state, which can be inverted, and on a user
     * toggle sends one fixed command macro. Convert goes through the overridable IsChecked, and
     * ConvertBack returns DataBindings.DoNothing rather than a new source value.
     */
    using System;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Threading;
    using ACView = Autodesk.AutoCAD.Windows;
    using CoreApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
    using AppServices = Autodesk.AutoCAD.ApplicationServices;
    using ACApp = Autodesk.AutoCAD.ApplicationServices.Application;
    using Autodesk.AutoCAD.Internal;
    using Autodesk.Internal.Windows;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.Windows.Data;
    using Autodesk.AutoCAD.Colors;

    namespace Autodesk.AutoCAD.Ribbon
    {
        class ConstraintFormValueToBooleanConverter : System.Windows.Data.IValueConverter
        {
            #region Properties
            public bool Invert { get; set; }
            public string Macro { get; set; }
            #endregion
            
            #region IValueConverter Members

            protected virtual bool IsChecked(object value)
            {
                // The unboxing cast throws unless the boxed value is exactly a short.
                short checkValue = (short)value;
                bool retVal = checkValue != 0;
                // XOR with Invert flips the result: with Invert true, 0 gives checked and 3 gives
                // unchecked.
                return retVal ^ Invert;
            }

            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                return this.IsChecked(value);
            }

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                // The same macro runs for both checking and unchecking; a null or empty Macro
                // sends nothing.
                if (!string.IsNullOrEmpty(this.Macro))
                {
                RibbonUtil.SendStringToExecute(this.Macro, null, Autodesk.Internal.Windows.RibbonItemHost.NavigationBar, true);
                }
                return Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;
            }
            #endregion
        }
    }
