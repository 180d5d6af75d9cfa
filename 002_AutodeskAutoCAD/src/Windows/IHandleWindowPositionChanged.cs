/*
 * Declares sender-and-args callbacks for a location that is changing and for a window position
 * that has changed.
 */
namespace Autodesk.AutoCAD.Windows
{
    using System.Windows;

    internal interface IHandleLocationChanging
    {
        void OnLocationChanging(object sender, LocationChangingEventArgs e);
    }

    internal interface IHandleWindowPositionChanged
    {
        void OnWindowPositionChanged(object sender, WindowPositionChangedEventArgs e);
    }
}
