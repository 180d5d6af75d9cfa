using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Where the layer grid was (scroll position, current row and column, selected rows)
    /// before the palette is rebuilt, so that it can be put back afterwards.
    /// </summary>
    internal class Restoration
    {
        public int FirstDisplayScrollingColumnIndex_ = -1;
        public int FirstDisplayScrollingRowIndex_ = -1;
        public string CurrentItem_;
        public int CurrentColX_ = -1;
        public List<string> SelectedRows_ = new List<string>();
    }
}
