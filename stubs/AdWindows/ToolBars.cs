// Stand-in for the UI library AdWindows, namespace Autodesk.Windows.ToolBars: the quick access toolbar
// history buttons, only with the members that the files of 002_AutodeskAutoCAD use, written from those
// callers. Compiled only (WPF); not the library.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Windows.ToolBars
{
    public partial class ToolBarHistoryButton : RibbonCommandItem
    {
        public IEnumerable ItemsSource { get; set; }
        public bool EnableUsingCommandHandler { get; set; }
        public event EventHandler DropDownOpening;
        public event EventHandler Initialized;
        public IList GetSelectedItems(RibbonItem item) { return new ArrayList(); }
    }

    public partial class QuickAccessUndoButton : ToolBarHistoryButton
    {
    }

    public partial class QuickAccessRedoButton : ToolBarHistoryButton
    {
    }
}
