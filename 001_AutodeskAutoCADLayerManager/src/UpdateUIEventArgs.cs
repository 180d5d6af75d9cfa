using System;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Asks the handler of a menu item or toolbar button for its state. A handler sets only
    /// what it decides: the item is otherwise enabled, visible and not checked.
    /// </summary>
    public class UpdateUIEventArgs : EventArgs
    {
        private bool toolbarUpdate_;
        private bool enabled_ = true;
        private bool visible_ = true;
        private bool checked_ = false;

        public UpdateUIEventArgs(bool toolbarUpdate)
        {
            toolbarUpdate_ = toolbarUpdate;
        }

        // true when asked for a toolbar button rather than a menu item
        public bool ToolbarUpdate { get { return toolbarUpdate_; } }
        public bool Enabled { get { return enabled_; } set { enabled_ = value; } }
        public bool Visible { get { return visible_; } set { visible_ = value; } }
        public bool Checked { get { return checked_; } set { checked_ = value; } }
    }
}
