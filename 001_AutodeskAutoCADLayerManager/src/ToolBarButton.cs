/*
 * Toolbar button whose enabled, visible and pushed state comes from a source outside the button.
 * UpdateItem asks either an Update event subscriber or a MenuItem stored in Tag, with the event
 * taking priority. The owning ToolBar calls UpdateItem before matching a mnemonic and calls
 * OnHelpRequested when help is asked for over the button.
 */
using System.Windows.Forms;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// A version of Windows.Forms.ToolBarButton that raises Update events,
    /// or takes its state from the MenuItem held in its Tag.
    /// </summary>

    public sealed class ToolBarButton : System.Windows.Forms.ToolBarButton
    {
        public event UpdateUIHandler Update;

        internal void UpdateItem()
        {
            // With no subscriber and no MenuItem in Tag, the button keeps whatever state it
            // already had.
            if (Update != null)
            {
                UpdateUIEventArgs e = new UpdateUIEventArgs(true);
                Update(this, e);
                Enabled = e.Enabled;
                Visible = e.Visible;
                // The handler's Checked value maps to the toolbar's Pushed look.
                Pushed = e.Checked;
            }
            else
            {
                MenuItem item = Tag as MenuItem;
                if (item != null)
                {
                    // The menu item refreshes itself first, so the values copied below are
                    // current.
                    item.UpdateItem(true);
                    Enabled = item.Enabled;
                    Visible = item.Visible;
                    Pushed = item.Checked;
                }
            }
        }

#pragma warning disable 67

        public event System.Windows.Forms.HelpEventHandler HelpRequested;
#pragma warning restore 67

        internal void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            // ToolBar.OnHelpRequested calls this with its own event args unchanged; with no
            // subscribers nothing happens.
            if (this.HelpRequested != null)
            {
                // Raise event
                this.HelpRequested(this, hevent);
            }
        }

    }

}
