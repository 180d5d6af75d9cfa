/*
 * Puts a borderless text box, a prompt label and a clear button together as one search field. The
 * label lies over the text box and shows only while the box is empty and unfocused, and the clear
 * button shows whenever any text is typed. Each change of text or focus in the inner box goes
 * through UpdatePrompt, which keeps the label and the button in step. Text reads and writes the
 * inner box, and its edits come out as this control's own TextChanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The quick search box of the palette: a text box that shows a prompt (Notification)
    /// while nothing is typed in it and has a button that clears it.
    /// </summary>
    internal class SearchBox : UserControl
    {
        private TextBox edit_;
        private Label prompt_;
        private Button clearButton_;
        private string defaultText_ = "";

        public SearchBox()
        {
            edit_ = new TextBox();
            edit_.BorderStyle = BorderStyle.None;
            edit_.Dock = DockStyle.Fill;
            edit_.TextChanged += new EventHandler(Edit_TextChanged);
            edit_.GotFocus += new EventHandler(Edit_FocusChanged);
            edit_.LostFocus += new EventHandler(Edit_FocusChanged);
            edit_.KeyDown += new KeyEventHandler(Edit_KeyDown);

            prompt_ = new Label();
            prompt_.Dock = DockStyle.Fill;
            prompt_.AutoEllipsis = true;
            prompt_.Click += new EventHandler(Prompt_Click);

            clearButton_ = new Button();
            clearButton_.FlatStyle = FlatStyle.Flat;
            clearButton_.FlatAppearance.BorderSize = 0;
            clearButton_.Text = "\u00D7";
            clearButton_.TabStop = false;
            clearButton_.Dock = DockStyle.Right;
            clearButton_.Width = 18;
            clearButton_.Visible = false;
            clearButton_.Click += new EventHandler(ClearButton_Click);

            // The prompt is added first, so it is on top in z-order and covers the text box while
            // visible. The clear button is added last, so it is docked first and keeps its
            // 18-pixel strip on the right.
            Controls.Add(prompt_);
            Controls.Add(edit_);
            Controls.Add(clearButton_);
        }

        /// <summary>
        /// Shows Text in the property grid; it forwards to the inner box, so the control's own text
        /// never changes.
        /// </summary>
        [Browsable(true)]
        public override string Text
        {
            get { return edit_.Text; }
            set { edit_.Text = value; }
        }

        /// <summary>
        /// The prompt shown while the box is empty.
        /// </summary>
        public string Notification
        {
            get { return prompt_.Text; }
            set { prompt_.Text = value; }
        }

        /// <summary>
        /// Text that counts as nothing typed (such as "*", which matches every name).
        /// </summary>
        public string DefaultText
        {
            get { return defaultText_; }
            // Null becomes an empty string, so IsEditEmpty always compares against a string.
            set { defaultText_ = value == null ? "" : value; }
        }

        public bool IsEditEmpty
        {
            get
            {
                // Trims before comparing: with DefaultText "*", the text "  *  " counts as empty.
                string text = edit_.Text.Trim();
                return text.Length == 0 || text == defaultText_;
            }
        }

        public void ClearEditor()
        {
            edit_.Text = "";
            // Refreshes the prompt and the button directly rather than relying on the TextChanged
            // handler.
            UpdatePrompt();
        }

        public void SetButtonBackgroundColorForThemeChange(Color backColor, bool isDark)
        {
            clearButton_.BackColor = backColor;
            clearButton_.ForeColor = isDark ? Color.White : Color.Black;
            // The hover and pressed colours equal the background, so the flat button shows no
            // colour change under the mouse.
            clearButton_.FlatAppearance.MouseOverBackColor = backColor;
            clearButton_.FlatAppearance.MouseDownBackColor = backColor;
        }

        // the text box keeps the system window colours unless handed the box's own
        protected override void OnBackColorChanged(EventArgs e)
        {
            edit_.BackColor = BackColor;
            base.OnBackColorChanged(e);
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            edit_.ForeColor = ForeColor;
            base.OnForeColorChanged(e);
        }

        void UpdatePrompt()
        {
            // Uses the raw length, not IsEditEmpty: a box holding only spaces still shows the
            // clear button.
            bool empty = edit_.Text.Length == 0;
            prompt_.Visible = empty && !edit_.Focused;
            clearButton_.Visible = !empty;
        }

        void Edit_TextChanged(object sender, EventArgs e)
        {
            UpdatePrompt();
            // Raises this control's TextChanged, since its Text is the inner box's and would
            // otherwise never report a change.
            OnTextChanged(e);
        }

        void Edit_FocusChanged(object sender, EventArgs e)
        {
            UpdatePrompt();
        }

        void Edit_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape is handled only when there is text to clear; in an empty box it goes on to
            // other handlers. The cleared text then runs through Edit_TextChanged.
            if (e.KeyCode == Keys.Escape && edit_.Text.Length > 0)
            {
                edit_.Text = "";
                e.Handled = true;
            }
        }

        void Prompt_Click(object sender, EventArgs e)
        {
            // Clicks land on the label that covers the box, so they are passed to the text box;
            // its focus change then hides the prompt.
            edit_.Focus();
        }

        void ClearButton_Click(object sender, EventArgs e)
        {
            edit_.Text = "";
            // Keeps focus in the box, so the prompt stays hidden and typing can go on.
            edit_.Focus();
        }
    }
}
