using System;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The quick search box of the palette: a text box that shows a prompt (Notification)
    /// while nothing is typed in it and has a button that clears it.
    /// </summary>
    internal class SearchBox : TextBox
    {
        private string notification_ = "";
        private string defaultText_ = "";
        private bool bShowingNotification_;
        private Button clearButton_;

        public SearchBox()
        {
            clearButton_ = new Button();
            clearButton_.FlatStyle = FlatStyle.Flat;
            clearButton_.FlatAppearance.BorderSize = 0;
            clearButton_.Text = "\u00D7";
            clearButton_.Cursor = Cursors.Default;
            clearButton_.TabStop = false;
            clearButton_.Dock = DockStyle.Right;
            clearButton_.Width = 18;
            clearButton_.Visible = false;
            clearButton_.Click += new EventHandler(ClearButton_Click);
            Controls.Add(clearButton_);

            ShowNotification();
        }

        /// <summary>
        /// The prompt shown while the box is empty.
        /// </summary>
        public string Notification
        {
            get { return notification_; }
            set
            {
                notification_ = value == null ? "" : value;
                if (bShowingNotification_)
                    ShowNotification();
            }
        }

        /// <summary>
        /// Text that counts as nothing typed (such as "*", which matches every name).
        /// </summary>
        public string DefaultText
        {
            get { return defaultText_; }
            set { defaultText_ = value == null ? "" : value; }
        }

        public bool IsEditEmpty
        {
            get
            {
                if (bShowingNotification_)
                    return true;
                string text = Text.Trim();
                return text.Length == 0 || text == defaultText_;
            }
        }

        public void ClearEditor()
        {
            ShowNotification();
        }

        public void SetButtonBackgroundColorForThemeChange(Color backColor, bool isDark)
        {
            clearButton_.BackColor = backColor;
            clearButton_.ForeColor = isDark ? Color.White : Color.Black;
            clearButton_.FlatAppearance.MouseOverBackColor = backColor;
            clearButton_.FlatAppearance.MouseDownBackColor = backColor;
        }

        void ShowNotification()
        {
            bShowingNotification_ = true;
            clearButton_.Visible = false;
            if (Text != notification_)
                Text = notification_;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            if (bShowingNotification_)
            {
                bShowingNotification_ = false;
                Text = "";
            }
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (Text.Length == 0)
                ShowNotification();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            if (!bShowingNotification_ || Text != notification_)
            {
                if (Focused || Text.Length > 0)
                    bShowingNotification_ = false;
            }
            clearButton_.Visible = !bShowingNotification_ && Text.Length > 0;
            base.OnTextChanged(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == Keys.Escape && !bShowingNotification_)
            {
                Text = "";
                return true;
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        void ClearButton_Click(object sender, EventArgs e)
        {
            Text = "";
            Focus();
        }
    }
}
