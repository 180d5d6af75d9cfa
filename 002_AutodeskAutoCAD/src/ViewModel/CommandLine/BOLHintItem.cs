/*
 * Base for suggestions backed by a named content entry; it takes the display name and the value
 * from that entry.
 */
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal abstract class BOLHintItem : DwgContentHintItem
  {
    #region Public constructors

    public BOLHintItem(INamedValue contentData)
    {
      // A null entry leaves ContentData, Name and Value unset.
      if (contentData != null)
      {
        this.ContentData = contentData;
        this.Name = this.GenerateName(contentData.Name);
        this.Value = contentData.Name;
      }
    }

    #endregion

    #region Public properties

    public INamedValue ContentData { get; set; }

    #endregion
  }
}
