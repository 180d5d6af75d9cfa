using System;
using Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.Internal.Windows
{
  // Dictionary for workspace quickaccess toolbars
  //
  internal class WorkspaceQuickAccessToolbarDictionary : System.Collections.Generic.Dictionary<String, WorkspaceQuickAccessToolbar>
  {
    #region MergeAndOverwrite / CleanUp

    // Merge two dictionaries, and overwrite entries which has same key.
    //
    public void MergeAndOverwrite(WorkspaceQuickAccessToolbarDictionary dict)
    {
      foreach (var item in dict)
      {
        this[item.Key] = item.Value;
      }
    }

    // Remove dictionary entries which have null values.
    //
    public void CleanUp()
    {
      System.Collections.Specialized.StringCollection entriesToBeRemoved = new System.Collections.Specialized.StringCollection();

      foreach (var pair in this)
      {
        if (pair.Value == null)
        {
          entriesToBeRemoved.Add(pair.Key);
        }
      }

      foreach (var entry in entriesToBeRemoved)
      {
        Remove(entry);
      }
    }
    #endregion // MergeAndOverwrite / CleanUp
  }
}
