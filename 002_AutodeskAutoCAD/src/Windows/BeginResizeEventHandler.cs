namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Defines the method that will be called when a resize begins.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    internal delegate void BeginResizeEventHandler(object sender, BeginResizeEventArgs e);
}
