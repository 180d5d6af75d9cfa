namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Defines the method that will be called when an item is renamed.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    internal delegate void RenamedEventHandler(object sender, RenamedEventArgs e);
}
