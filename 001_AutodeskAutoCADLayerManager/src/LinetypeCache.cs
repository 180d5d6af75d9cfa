/*
 * Remembers the name of each symbol table record looked up by ObjectId and opens the record only
 * on its first lookup. The reverse lookup scans the cached pairs, so it can only find names that
 * an earlier forward lookup added.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
  internal class LinetypeCache
  {
    private HybridDictionary cache_ = new HybridDictionary();

    public object MapObjectIdToName(ObjectId id)
    {
      if (cache_.Contains(id))
      {
        return cache_[id];
      }

      string value = null;
      using (SymbolTableRecord rec = (SymbolTableRecord)id.Open(OpenMode.ForRead))
      {
        if (rec != null)
        {
          value = rec.Name;
          rec.Close();
        }
      }

      // Null is cached as well when the record opens as null, so that id is not opened again.
      cache_.Add(id, value);
      return value;
    }

    public object MapNameToObjectId(string name)
    {
      // The first cached entry whose name matches wins; the result is null when no entry matches.
      foreach (DictionaryEntry entry in cache_)
      {
        if (string.Compare((string)entry.Value, name) == 0)
        {
          return entry.Key;
        }
      }
      return null;
    }
  }
}
