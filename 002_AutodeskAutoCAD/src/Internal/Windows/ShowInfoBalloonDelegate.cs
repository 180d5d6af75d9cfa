namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Defines the method that will be called to show an info balloon.
    /// </summary>
    /// <param name="sender">The sender of the request.</param>
    /// <param name="args">The data describing the info balloon.</param>
    public delegate void ShowInfoBalloonDelegate(object sender, InfoBalloonEventArgs args);
}
