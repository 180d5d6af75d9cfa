namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Defines the method that will be called when a layout is activated.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">The event data.</param>
    internal delegate void LayoutActivatedEventHandler(object sender, LayoutActivatedEventArgs e);
}
