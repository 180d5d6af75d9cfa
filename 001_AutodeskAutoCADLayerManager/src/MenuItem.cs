using System;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// A menu item that asks its Update handlers for its state when its menu pops up (and
    /// when a toolbar button tagged with it is updated).
    /// </summary>
    public class MenuItem : System.Windows.Forms.MenuItem
    {
        private UpdateUIHandler update_;

        public MenuItem()
        {
        }

        public event UpdateUIHandler Update
        {
            add
            {
                update_ += value;
                WatchMenu(Parent);
            }
            remove
            {
                update_ -= value;
            }
        }

        public void UpdateItem(bool toolbar)
        {
            if (update_ != null)
            {
                UpdateUIEventArgs e = new UpdateUIEventArgs(toolbar);
                update_(this, e);
                Enabled = e.Enabled;
                Visible = e.Visible;
                Checked = e.Checked;
            }
        }

        // a submenu about to open updates its items
        protected override void OnPopup(EventArgs e)
        {
            UpdateItems(this);
            base.OnPopup(e);
        }

        // a top-level menu (context menu) updates its items when it pops up
        static void WatchMenu(System.Windows.Forms.Menu menu)
        {
            System.Windows.Forms.ContextMenu contextMenu = menu as System.Windows.Forms.ContextMenu;
            if (contextMenu != null)
            {
                contextMenu.Popup -= new EventHandler(ContextMenu_Popup);
                contextMenu.Popup += new EventHandler(ContextMenu_Popup);
            }
        }

        static void ContextMenu_Popup(object sender, EventArgs e)
        {
            UpdateItems((System.Windows.Forms.Menu)sender);
        }

        static void UpdateItems(System.Windows.Forms.Menu menu)
        {
            foreach (System.Windows.Forms.MenuItem item in menu.MenuItems)
            {
                MenuItem updating = item as MenuItem;
                if (updating != null)
                    updating.UpdateItem(false);
            }
        }
    }
}
