using System;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// for internal use only
    /// Defines the method that will be called when the edit state changes.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    [Serializable]
    internal delegate void EditStateChangedEventHandler(object sender, EditStateChangedEventArgs e);
}
