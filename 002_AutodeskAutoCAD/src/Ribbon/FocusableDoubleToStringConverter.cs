/*
 * Converts between a double and its text for WPF bindings, passing both directions to the 2D views
 * command bindings. Converting gives an empty string while depth is disabled. Converting back can
 * first move keyboard focus off the focused text box, then returns focus to the drawing view
 * before parsing.
 */
using System;

using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Autodesk.AutoCAD.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    public class FocusableDoubleToStringConverter : IValueConverter
    {       
        public Object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!Application.UIBindings.Views2DCommands.IsEnabledDepth)
            {
                string nullStr = "";
                return nullStr;
            }
            return Application.UIBindings.Views2DCommands.ConvertDoubleToStr(value, targetType, parameter, culture);
        }        


        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter match ignores case, and only "CheckCurrentFocus" moves focus to the
            // next element.
            if (parameter != null && string.Compare(parameter.ToString(), "CheckCurrentFocus", true) == 0)
            {
                TextBox curTextbox = Keyboard.FocusedElement as TextBox;
                if (curTextbox != null && curTextbox.IsFocused)
                {
                    curTextbox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                }
            }

            // This runs on every convert-back, whether or not the focus step ran.
            Internal.Utils.SetFocusToDwgView();
            return Application.UIBindings.Views2DCommands.ConvertStrToDouble(value, targetType, parameter, culture);
        }
    }
}
