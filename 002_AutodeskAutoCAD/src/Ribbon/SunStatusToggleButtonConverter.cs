using System.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Custom converter class for Sun Status Toggle button. Sets command macro on toggle button.
    /// Igores toggle states and conducts press and release actions only.
    /// </summary>
    class SunStatusToggleButtonConverter : SystemVariableToggleButtonConverter
    {
        protected override bool IsChecked(object value)
        {
            return Util.IsSunStatusEnabled;
        }
    }
 }
