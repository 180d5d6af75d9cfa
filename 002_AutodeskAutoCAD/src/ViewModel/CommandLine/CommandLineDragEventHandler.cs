namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// This is event handler for command line drag-drop event.
    /// </summary>
    /// <param name="sender">The sender of the command line drag-drop event.</param>
    /// <param name="e">The data specified for the command line drag-drop event.</param>
    public delegate void CommandLineDragEventHandler(object sender, CommandLineDragEventArgs e);
}
