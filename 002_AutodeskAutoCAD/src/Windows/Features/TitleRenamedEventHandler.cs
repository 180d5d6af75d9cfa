namespace Autodesk.AutoCAD.Windows.Features
{
    /// <summary>
    /// This is the event handler for the event TitleRenamed.
    /// </summary>
    /// <param name="sender">the sender, who send the event</param>
    /// <param name="e">indicate the event arguments</param>
    internal delegate void TitleRenamedEventHandler(object sender, TitleRenamedEventArgs e);
}
