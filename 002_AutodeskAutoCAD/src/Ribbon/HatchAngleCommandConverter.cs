/*
 * Turns hatch and gradient angle edits from ribbon bindings into hatch-editing command strings.
 * Each subclass constructor gives the base a composite format string. ConvertBack fills that
 * string's placeholder with the edited angle and hands the result to
 * RibbonUtil.SendStringToExecute, while Convert passes the source value through unchanged.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Internal.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    class HatchAngleToCommandConverter : IValueConverter
    {
        private string mCommandFormat;

        protected HatchAngleToCommandConverter(string cmdFormat)
        {
            mCommandFormat = cmdFormat;
        }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                if (value is double)
                {
                    // Doubles are taken as radians and turned into degrees, e.g. Math.PI / 4 gives
                    // 45; any other non-null type is formatted as it is.
                    value = ((double)value) * 180.0 / Math.PI;
                }

                // Invariant culture keeps a fractional angle such as 22.5 written with a period,
                // whatever the user's locale.
                string strCmd = String.Format(System.Globalization.CultureInfo.InvariantCulture, mCommandFormat, value);
                try
                {
                    RibbonUtil.SendStringToExecute(strCmd, true, false, true, true);
                }
                finally
                {
                	// This runs even when sending the command throws, so the flag ends false
                	// whenever a command was attempted.
                	Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = false;
                }
            }
            // Returning UnsetValue leaves the binding source unwritten; the change reaches the
            // drawing only through the sent command.
            return DependencyProperty.UnsetValue;
        }
    }

    class HatchPatternAngleToCommandConverter : HatchAngleToCommandConverter
    {
        public HatchPatternAngleToCommandConverter()
            : base("^R^C^C_-hatchedit\n_p\n\n\n{0}\n")
        {
        }
    }

    class HatchUserAngleToCommandConverter : HatchAngleToCommandConverter
    {
        public HatchUserAngleToCommandConverter()
            : base("^R^C^C_-hatchedit\n_p\n\n{0}\n\n\n")
        {
        }
    }

    class GradientAngleToCommandConverter : HatchAngleToCommandConverter
    {
        public GradientAngleToCommandConverter()
            : base("^R^C^C_-hatchedit\n_p\n_g\n\n{0}\n\n")
        {
        }
    }

}
