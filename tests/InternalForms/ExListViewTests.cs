/*
 * Tests the extended list view by driving it along the routes a user or Windows would take. A
 * subclass exposes the protected column-click and label-edit hooks, and it builds header WM_NOTIFY
 * messages by hand; key presses reach the cell editor through its window procedure. Each test
 * builds its list through List, which docks the list into the shared form, shows the form and
 * pumps messages, so handles, item rectangles and header layout exist before any assertion. Some
 * events finish only once queued messages are pumped, so several checks come after a further
 * Application.DoEvents.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal.Forms;
using Xunit;

namespace Tests.InternalForms
{
    // The list view's calls into user32 go to the stand-in stubs/User32 (libuser32.so beside the assembly).
    public class ExListViewTests : IDisposable
    {
        /// <summary>
        /// These are Win32 values: two message ids, and two notification codes that are negative as
        /// in the Windows headers (NM_FIRST - 5 and HDN_FIRST - 25, where HDN_FIRST is -300).
        /// </summary>
        const int WM_NOTIFY = 0x004E, WM_KEYDOWN = 0x0100, NM_RCLICK = -5, HDN_DIVIDERDBLCLICKW = -325;

        // Opens the routes that a header click and the operating system's messages take.
        class TestList : ExListView
        {
            /// <summary>
            /// OnColumnClick is protected, so this is how a test sorts without a mouse click on the
            /// header.
            /// </summary>
            public void ClickColumn(int column) => OnColumnClick(new ColumnClickEventArgs(column));

            /// <summary>
            /// Returns the event args so a test can see whether the list cancelled the item's own
            /// label edit.
            /// </summary>
            public LabelEditEventArgs StartLabelEdit(int item)
            {
                var e = new LabelEditEventArgs(item);
                OnBeforeLabelEdit(e);
                return e;
            }

            // WM_NOTIFY from the header as Windows sends it: lParam points to an NMHEADER, that is an
            // NMHDR (hwndFrom, idFrom, code: pointer, pointer-sized, int) and iItem, iButton, pitem.
            public void HeaderNotify(int code, int item)
            {
                // 64 bytes hold an NMHEADER in either process width: 24 bytes on 32-bit and 40 on
                // 64-bit, where code is padded to 8 bytes.
                IntPtr nmh = Marshal.AllocHGlobal(64);
                try
                {
                    // AllocHGlobal leaves the memory as it was, so hwndFrom, idFrom, iButton and
                    // pitem are zeroed here rather than read as leftovers.
                    for (int i = 0; i < 64; i++) Marshal.WriteByte(nmh, i, 0);
                    // code follows two pointer-sized fields: offset 16 on 64-bit and 8 on 32-bit;
                    // iItem then sits at 24 or 12.
                    Marshal.WriteInt32(nmh, 2 * IntPtr.Size, code);
                    Marshal.WriteInt32(nmh, 3 * IntPtr.Size, item);
                    Message m = Message.Create(Handle, WM_NOTIFY, IntPtr.Zero, nmh);
                    // Calling WndProc directly runs the list's own message handling synchronously,
                    // and the header fields come from the buffer above.
                    WndProc(ref m);
                }
                finally
                {
                    // The buffer is released even if the handler throws, so its contents are valid
                    // only during the WndProc call.
                    Marshal.FreeHGlobal(nmh);
                }
            }
        }

        /// <summary>
        /// xUnit creates a new class instance for each test, so every test gets its own form, and
        /// Dispose closes it afterwards.
        /// </summary>
        readonly Form form = new Form { Width = 400, Height = 300 };

        public void Dispose() => form.Dispose();

        /// <summary>
        /// Column 0 is added by text and width, and column 1 is an ExColumnHeader that allows cell
        /// edits; each row's second cell reads "note " plus its name, so a test can predict what
        /// the editor shows, for example "note b" for row 1.
        /// </summary>
        TestList List(params string[] names)
        {
            // Check boxes are on because the check-mark sort and AfterItemCheck tests depend on
            // them.
            var list = new TestList { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true };
            list.Columns.Add("Name", 100, HorizontalAlignment.Left);
            list.Columns.Add(new ExColumnHeader { Text = "Note", Width = 120, AllowCellEdit = true });
            foreach (string name in names)
            {
                list.Items.Add(new ListViewItem(new[] { name, "note " + name }));
            }
            form.Controls.Add(list);
            form.Show();
            // Pumps the messages that Show queued, so that GetItemRect, header widths and scroll
            // bar state are settled.
            Application.DoEvents();
            return list;
        }

        static string[] Names(ListView list) => list.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Single throws when there is no editor or more than one, so each use also checks that the
        /// list hosts one text box at most.
        /// </summary>
        static TextBox Editor(ListView list) => list.Controls.OfType<TextBox>().Single();

        // The key as the text box receives it from the message queue.
        static void PressKey(Control control, Keys key)
        {
            // wParam carries the virtual-key code, as in a real WM_KEYDOWN.
            object[] args = { Message.Create(control.Handle, WM_KEYDOWN, (IntPtr)(int)key, IntPtr.Zero) };
            // Control.WndProc is protected; invoking it through reflection dispatches virtually,
            // so any override in the text box's own type still runs.
            typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, args);
        }

        [Fact]
        public void ColumnClickSortsAscendingThenDescending()
        {
            var list = List("b", "a", "c");
            // The first click on a column sorts ascending: b, a, c become a, b, c; the second
            // click on the same column reverses the order and keeps SortColumn at 0.
            list.ClickColumn(0);
            Assert.Equal(new[] { "a", "b", "c" }, Names(list));
            Assert.Equal(SortOrder.Ascending, list.Sorting);
            list.ClickColumn(0);
            Assert.Equal(new[] { "c", "b", "a" }, Names(list));
            Assert.Equal(0, list.SortColumn);
        }

        [Fact]
        public void EmptyNamesSortByCheckMark()
        {
            // Both names are empty, so column 0 ties; after the sort the unchecked row comes
            // first.
            var list = List("", "");
            list.Items[0].Checked = true;
            list.Items[1].SubItems[1].Text = "unchecked";
            list.ClickColumn(0);
            Assert.Equal("unchecked", list.Items[0].SubItems[1].Text);
        }

        [Fact]
        public void CellEditWritesTheTextAndClosesTheEditor()
        {
            var list = List("a", "b");
            ListViewCellEditEventArgs after = null, hidden = null;
            list.AfterCellEdit += (s, e) => after = e;
            list.HideCellEdit += (s, e) => hidden = e;
            // Row 1, column 1: the editor opens holding "note b", and Return commits "walls" to
            // that cell.
            list.EditCell(1, 1);
            TextBox editor = Editor(list);
            Assert.True(editor.Visible);
            Assert.Equal("note b", editor.Text);
            editor.Text = "walls";
            PressKey(editor, Keys.Return);
            Assert.Equal((1, 1, "walls"), (after.RowIndex, after.ColumnIndex, after.Label));
            Assert.Equal("walls", list.Items[1].SubItems[1].Text);
            // The editor is hidden and HideCellEdit is raised only after this pump, for the same
            // row and column.
            Application.DoEvents();
            Assert.False(editor.Visible);
            Assert.Equal((1, 1), (hidden.RowIndex, hidden.ColumnIndex));
        }

        [Fact]
        public void LabelEditStartOpensTheCellUnderTheCursor()
        {
            var list = List("a", "b");
            Rectangle row = list.GetItemRect(1);
            // The point is 20 pixels into column 1 (column 0 is 100 wide), at the vertical middle
            // of row 1, so the list picks the cell from the cursor position.
            Cursor.Position = list.PointToScreen(new Point(list.Columns[0].Width + 20, row.Y + row.Height / 2));
            // The item label edit is cancelled, and the cell editor opens in its place on row 1,
            // column 1.
            Assert.True(list.StartLabelEdit(1).CancelEdit);
            Assert.True(Editor(list).Visible);
            Assert.Equal("note b", Editor(list).Text);
        }

        [Fact]
        public void CancelledCellEditKeepsTheEditorOpen()
        {
            var list = List("a");
            // Every commit is refused, so the editor has to stay open and the cell has to keep its
            // text.
            list.AfterCellEdit += (s, e) => e.CancelEdit = true;
            // Column 0 does not allow cell edits, so no text box is created at all.
            list.EditCell(0, 0);
            Assert.Empty(list.Controls.OfType<TextBox>());
            list.EditCell(0, 1);
            Editor(list).Text = "bad";
            PressKey(Editor(list), Keys.Return);
            Application.DoEvents();
            Assert.True(Editor(list).Visible);
            Assert.Equal("note a", list.Items[0].SubItems[1].Text);
        }

        [Fact]
        public void HeaderTitleEditRenamesTheColumn()
        {
            var list = List("a");
            // The same text box edits a header title, starting from the column's current text.
            list.EditColumnLabel(1);
            Assert.Equal("Note", Editor(list).Text);
            Editor(list).Text = "Remark";
            PressKey(Editor(list), Keys.Return);
            Application.DoEvents();
            Assert.Equal("Remark", list.Columns[1].Text);
            Assert.False(Editor(list).Visible);
        }

        [Fact]
        public void HeaderRightClickNamesTheColumnUnderTheCursor()
        {
            var list = List("a");
            int clicked = -1;
            list.ColumnRightClick += (s, e) => clicked = e.Column;
            // The point is 10 pixels past column 0's right edge, 5 pixels down, inside the header
            // of column 1.
            Cursor.Position = list.PointToScreen(new Point(list.Columns[0].Width + 10, 5));
            // The notify says item 0, yet column 1 is reported, so the right-clicked column comes
            // from the cursor position, not from iItem.
            list.HeaderNotify(NM_RCLICK, 0);
            Assert.Equal(1, clicked);
            Assert.Equal(1, list.LastRightClickedColumn);
        }

        [Fact]
        public void AfterItemCheckComesWithTheNewState()
        {
            var list = List("a", "b");
            ItemCheckEventArgs after = null;
            list.AfterItemCheck += (s, e) => after = e;
            list.Items[1].Checked = true;
            // The event has not fired yet when Checked is set; it arrives only once messages are
            // pumped, with index 1 and the new state Checked.
            Assert.Null(after);
            Application.DoEvents();
            Assert.Equal((1, CheckState.Checked), (after.Index, after.NewValue));
        }

        [Fact]
        public void ColumnHelpersFollowTheHeader()
        {
            var list = List("a");
            // Display order [1, 0] puts column 1 first, which both getters then report.
            list.SetColumnIndicesInDisplayOrder(new[] { 1, 0 });
            Assert.Equal(new[] { 1, 0 }, list.GetColumnIndicesInDisplayOrder());
            Assert.Same(list.Columns[1], list.GetColumnHeadersInDisplayOrder()[0]);

            // A divider double-click widens a column to its title and sort triangle, not a hidden one.
            list.Columns[0].Width = 10;
            list.Columns[1].Width = 4;
            // Here iItem names the divider's column: column 0 grows from 10 past 40 pixels.
            list.HeaderNotify(HDN_DIVIDERDBLCLICKW, 0);
            list.HeaderNotify(HDN_DIVIDERDBLCLICKW, 1);
            Assert.True(list.Columns[0].Width > 40);
            Assert.Equal(4, list.Columns[1].Width);

            Assert.False(list.IsVerticalScrollBarVisible);
            // One row fits; 41 rows overflow the 300-pixel-high form once layout runs in the pump
            // below.
            for (int i = 0; i < 40; i++) list.Items.Add(new ListViewItem(new[] { "x" + i, "" }));
            Application.DoEvents();
            Assert.True(list.IsVerticalScrollBarVisible);
        }

        [Fact]
        public void OnlyExtendedColumnHeadersAreAccepted()
        {
            var list = new ExListView();
            // The list is not on a form. A plain ColumnHeader is refused with ArgumentException,
            // and the collection stays empty.
            Assert.Throws<ArgumentException>(() => list.Columns.Add(new ColumnHeader()));
            Assert.Equal(0, list.Columns.Count);
        }
    }
}
