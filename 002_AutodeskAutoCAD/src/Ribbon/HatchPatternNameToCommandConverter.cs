/*
 * Applies a hatch pattern picked on the ribbon to the selection by sending a hatch-editing
 * command. The Apply override and the OnConvertBack override both funnel into DoCommand. DoCommand
 * unwraps a named value and builds a command string whose trailing entries depend on whether the
 * pattern is SOLID, USER or another name. It then sets the shared Selection.IsContinuing flag to
 * true and sends the string through RibbonUtil.SendStringToExecute. OnConvertTo passes values
 * through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Internal.Windows;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    class HatchPatternNameToCommandConverter : OptimizeBaseConverter
    {
        protected override object OnConvertTo(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

        protected override void Apply(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture, Document document)
        {
            DoCommand(value, targetType, parameter, culture);
        }

        protected override object OnConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            DoCommand(value, targetType, parameter, culture);
            // UnsetValue keeps the binding from writing the pattern back to its source.
            return DependencyProperty.UnsetValue;
        }

        private void DoCommand(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null, UnsetValue and DoNothing mean there is nothing to apply, so no command is sent
            // and the selection flag is left as it is.
            if (value == null ||
                value == DependencyProperty.UnsetValue ||
                value == Binding.DoNothing)
            {
                return;
            }

            Autodesk.AutoCAD.Windows.Data.INamedValue NamedValue =
                   value as Autodesk.AutoCAD.Windows.Data.INamedValue;
            if (NamedValue != null)
            {
                value = NamedValue.Value;
            }

            // Build an editor command string to set the hatch pattern
            //
            string strCmd = "";
            // The comparison is exact and case-sensitive on the unwrapped value's text, so solid
            // in lower case falls to the general branch.
            if (value.ToString().Equals("SOLID"))
            {
                strCmd = "^R^C^C_-hatchedit\n" +
                                                 "_p\n" +
                                                 "SOLID\n";
            }
            else if (value.ToString().Equals("USER"))
            {
                strCmd = "^R^C^C_-hatchedit\n" +
                                                 "_p\n" +
                                                 "USER\n\n\n\n";
            }
            else
            {
                // Other names get two trailing blank entries, e.g. ANSI31 yields
                // ^R^C^C_-hatchedit\n_p\nANSI31\n\n\n; USER gets three and SOLID none.
                strCmd = String.Format("^R^C^C_-hatchedit\n" +
                                                 "_p\n" +
                                                 "{0}\n\n\n", value.ToString());
            }

            // execute the command, making the restriction 
            // restore abort or command flags is false, and 
            // not to activate the model document
            //
            AcadApplication.UIBindings.Collections.Selection.IsContinuing = true;
            RibbonUtil.SendStringToExecute(strCmd, true, false, false, true);
        }
    }
}
