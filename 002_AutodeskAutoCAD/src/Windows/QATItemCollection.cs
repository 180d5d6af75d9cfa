namespace Autodesk.AutoCAD.Windows
{
  /// <summary>
  /// Collection of ribbon items in quick access toolbar.
  /// </summary>
  public class QATItemCollection : Autodesk.Windows.RibbonItemCollection
  {
    public int Ordering { get; set; }
  }
}
