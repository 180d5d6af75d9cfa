using System.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Custom converter class for Toggle button check state binding
    /// </summary>
    class SystemVariableToggleButtonConverter : CommandDrivenValueToBooleanConverter
    {
    }
 }
