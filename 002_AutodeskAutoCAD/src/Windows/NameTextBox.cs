/*
 * The name label under a quick-view thumbnail. It shows the name read-only; Activate() turns it
 * into an edit box with the whole name selected. Enter or loss of focus ends the edit and, when the
 * name changed, raises Renamed with the old and new names; Esc ends it without a rename. Each change
 * between showing and editing raises EditStateChanged. The name itself (ActualText) changes only
 * when the owner sets it, so a refused rename leaves the old name in place.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    internal class NameTextBox : TextBox
    {
        public static readonly DependencyProperty ActualTextProperty =
            DependencyProperty.Register("ActualText", typeof(string), typeof(NameTextBox),
                new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(OnActualTextChanged)));

        private EditState mState = EditState.Read;
        private bool mbSameName;

        public NameTextBox()
        {
            IsReadOnly = true;
            IsUndoEnabled = false;
        }

        public event RenamedEventHandler Renamed;
        public event EditStateChangedEventHandler EditStateChanged;

        /// <summary>
        /// The full name of the item.
        /// </summary>
        public string ActualText
        {
            get { return (string)GetValue(ActualTextProperty); }
            set { SetValue(ActualTextProperty, value); }
        }

        /// <summary>
        /// Set after a refused rename: the next time the name is set, editing starts again so
        /// that the user can give another name.
        /// </summary>
        public bool SameName
        {
            get { return mbSameName; }
            set { mbSameName = value; }
        }

        /// <summary>
        /// Starts editing the name with all of it selected.
        /// </summary>
        public void Activate()
        {
            Text = ActualText;
            SetState(EditState.ReadWrite);
            IsReadOnly = false;
            Focus();
            Keyboard.Focus(this);
            SelectAll();
        }

        /// <summary>
        /// Shows the current name again.
        /// </summary>
        public void Update()
        {
            Text = ActualText;
        }

        private static void OnActualTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            NameTextBox ntb = (NameTextBox)d;
            if (ntb.mState == EditState.Read)
                ntb.Update();
            if (ntb.mbSameName)
            {
                ntb.mbSameName = false;
                ntb.Activate();
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (mState == EditState.ReadWrite)
            {
                if (e.Key == Key.Enter)
                {
                    EndEdit(true);
                    e.Handled = true;
                    return;
                }
                if (e.Key == Key.Escape)
                {
                    EndEdit(false);
                    e.Handled = true;
                    return;
                }
            }
            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            if (mState == EditState.ReadWrite)
                EndEdit(true);
        }

        private void EndEdit(bool bRename)
        {
            string oldName = ActualText;
            string newName = Text;
            IsReadOnly = true;
            SetState(EditState.Read);
            Update();
            if (bRename && newName != oldName && Renamed != null)
            {
                RenamedEventArgs args = new RenamedEventArgs();
                args.OldName = oldName;
                args.NewName = newName;
                Renamed(this, args);
            }
        }

        private void SetState(EditState state)
        {
            if (mState == state)
                return;
            mState = state;
            if (EditStateChanged != null)
            {
                EditStateChangedEventArgs args = new EditStateChangedEventArgs();
                args.State = state;
                EditStateChanged(this, args);
            }
        }
    }
}
