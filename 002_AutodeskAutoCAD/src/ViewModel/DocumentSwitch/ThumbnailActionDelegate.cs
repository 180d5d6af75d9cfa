namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// Defines the method that will be called for clicking the thumbnail action.
    /// </summary>
    /// <param name="data">The thumbnail action data.</param>
    internal delegate void ThumbnailActionDelegate(ThumbnailActionData data);
}
