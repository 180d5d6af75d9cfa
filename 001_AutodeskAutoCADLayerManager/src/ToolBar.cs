/*
 * Customises the WinForms toolbar in two ways. Before an Alt mnemonic is matched, each button
 * refreshes its own enabled, visible and pushed state through ToolBarButton.UpdateItem. Help
 * requests are routed to whichever buttons lie under the mouse pointer.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A version of Windows.Forms.ToolBar that updates its buttons before
    /// handling mnemonics and forwards help requests to the button under
    /// the mouse.
    /// </summary>

    class ToolBar : System.Windows.Forms.ToolBar
    {
        protected override bool ProcessMnemonic(char charCode)
        {
            // Only a bare Alt qualifies; Alt combined with Shift or Ctrl does not equal Keys.Alt,
            // so the key falls through and false is returned.
            if (System.Windows.Forms.Control.ModifierKeys == Keys.Alt)
            {
                foreach (ToolBarButton tbb in Buttons)
                {
                    // Refreshing first means a button disabled or hidden by its update source
                    // cannot fire; once a match is found, later buttons are left unrefreshed.
                    tbb.UpdateItem();
                    // The mnemonic is looked up in the tooltip text, not the button text;
                    // returning true consumes the keystroke.
                    if (tbb.Visible && tbb.Enabled &&
                        IsMnemonic(charCode, tbb.ToolTipText))
                    {
                        OnButtonClick(new ToolBarButtonClickEventArgs(tbb));
                        return true;
                    }
                }
            }
            return false;
        }

        protected override void OnHelpRequested(System.Windows.Forms.HelpEventArgs hevent)
        {
            // HelpEventArgs carries screen coordinates, while button rectangles are in client
            // coordinates.
            Point pt = PointToClient(hevent.MousePos);
            foreach (ToolBarButton button in Buttons)
            {
                if (button.Rectangle.Contains(pt))
                {
                    button.OnHelpRequested(hevent);
                }
            }
            // The toolbar's own HelpRequested still fires after any button handlers.
            base.OnHelpRequested(hevent);
        }
    }

}
