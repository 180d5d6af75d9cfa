/*
 * Text box laid over a rectangle to edit one value in place, passing changed text to an
 * IInPlaceEditUpdater. BeginEdit positions, fills and shows it. Showing it registers it as an
 * application message filter, and hiding it removes the filter. Enter, or a listed click message
 * arriving with the cursor outside the box, commits through StopEdit(true), which asks the updater
 * to validate and then apply changed text. Escape or losing focus cancels, and a rejected value
 * keeps the box open with its text selected.
 */
namespace Autodesk.AutoCAD.Internal.Forms
{
    using System;
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class InPlaceEditControl : TextBox, IMessageFilter
    {
        private IInPlaceEditUpdater updater_;
        private string originalText_;
        /// <summary>
        /// True while this control is registered as a message filter, so each show adds it once and
        /// each hide removes it once.
        /// </summary>
        private bool messageFilterActive_;

        public InPlaceEditControl(IInPlaceEditUpdater updater)
        {
            this.updater_ = updater;
            this.AcceptsReturn = true;
            base.Multiline = true;
            this.messageFilterActive_ = false;
            // The box starts hidden and appears only through BeginEdit.
            this.Hide();
        }

        public string OriginalText
        {
            get
            {
                return this.originalText_;
            }
            set
            {
                this.originalText_ = value;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (this.Visible)
            {
                if (!this.messageFilterActive_)
                {
                    Application.AddMessageFilter(this);
                    this.messageFilterActive_ = true;
                }
            }
            else if (this.messageFilterActive_)
            {
                Application.RemoveMessageFilter(this);
                this.messageFilterActive_ = false;
            }
            base.OnVisibleChanged(e);
        }

        public bool PreFilterMessage(ref Message m)
        {
            // While the box is shown, this message code is swallowed so it never reaches its
            // target.
            if (m.Msg == 0x20a)
            {
                return true;
            }
            // For these codes the cursor is mapped to client coordinates. Outside the box the edit
            // is committed, and if the updater rejects the text the message is swallowed so the
            // editor stays open.
            if ((((m.Msg == 0x201) || (m.Msg == 0x204)) || ((m.Msg == 0x207) || (m.Msg == 0x20b))) || (((m.Msg == 0xa1) || (m.Msg == 0xa4)) || ((m.Msg == 0xa7) || (m.Msg == 0xab))))
            {
                Point point = this.PointToClient(Control.MousePosition);
                bool inside = (point.X >= 0) && (point.Y >= 0) && (point.X < base.Bounds.Width) && (point.Y < base.Bounds.Height);
                if (!inside && !this.StopEdit(true))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.StopEdit(false);
                e.Handled = true;
            }
            else
            {
                base.OnKeyUp(e);
            }
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            // Enter is already handled in OnKeyDown, and dropping the carriage return here keeps
            // the multiline box from inserting a new line.
            if (e.KeyChar != '\r')
            {
                base.OnKeyPress(e);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.StopEdit(false);
                e.Handled = true;
            }
            else if (e.KeyCode == Keys.Return)
            {
                this.StopEdit(true);
                e.Handled = true;
            }
            else
            {
                base.OnKeyDown(e);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Line breaks, for example from a paste, are stripped so the value stays on one line.
            this.Text = this.Text.Replace("\r", "");
            this.Text = this.Text.Replace("\n", "");
            base.OnTextChanged(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // This is guarded by Visible because StopEdit hides the box before focusing the
            // parent, so the focus loss that causes does not cancel a second time.
            if (this.Visible)
            {
                this.StopEdit(false);
            }
            base.OnLostFocus(e);
        }

        public void BeginEdit(Rectangle rect, string text)
        {
            base.Location = new Point(rect.X, rect.Y);
            base.Size = new Size(rect.Width, rect.Height + 4);
            this.Text = text;
            // The original text is kept so StopEdit can skip the updater when nothing changed.
            this.OriginalText = text;
            this.SelectAll();
            this.Show();
            this.Focus();
        }

        public bool StopEdit(bool bUpdate)
        {
            bool flag = true;
            // If bUpdate is false, or the text equals the original, the updater is not called; the
            // box just hides and true is returned.
            if (bUpdate && (string.Compare(this.OriginalText, this.Text) != 0))
            {
                flag = this.updater_.IpeIsValidText(this, this.Text);
                if (flag)
                {
                    this.updater_.IpeUpdateText(this, this.Text);
                }
                else
                {
                    // Rejected text stays shown and selected, and returning false tells callers
                    // the edit is still open.
                    this.SelectAll();
                }
            }
            if (flag)
            {
                this.Hide();
                base.Parent.Focus();
            }
            return flag;
        }
    }
}
