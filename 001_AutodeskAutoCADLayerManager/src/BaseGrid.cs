/*
 * A grid control that binds to a typed list, sets its columns up from that list's property
 * descriptors, and adds column tools: context-menu interception, width measuring, freezing,
 * divider painting and a column customization dialog. InitializeColumns must run first, because it
 * caches the descriptors in props_ that the width routines read, and it hooks the width and
 * display-index handlers. Column layout changes go out through three forwarded events chosen by
 * SyncColumnSettings (0 width, 1 visibility, 2 display index). disableAdjustColumn_ mutes the
 * forwarding during bulk changes, and those callers then fire one forward themselves. WndProc
 * catches context-menu requests, records the click point and lets ContextMenuPopping subscribers
 * swap the menu before the base class shows it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Autodesk.AutoCAD.ApplicationServices;
 
namespace Autodesk.AutoCAD.LayerManager
{
	// a data grid used as the base of the layer grid and the layer filter grid

	class BaseGrid : DataGridView
	{
        /// <summary>
        /// Event data for ContextMenuPopping: the menu about to open, the hit test at the click and
        /// the click point in client coordinates; Menu is settable so a handler can replace it, and
        /// WndProc copies it back into ContextMenu.
        /// </summary>
        public class ContextMenuPoppingEventArgs : EventArgs
        {
            DataGridView.HitTestInfo hitTestInfo_;
            ContextMenu menu_;
            Point pt_;

            public ContextMenuPoppingEventArgs(ContextMenu menu, DataGridView.HitTestInfo info, Point pt)
            {
                menu_ = menu;
                hitTestInfo_ = info;
                pt_ = pt;
            }

            public DataGridView.HitTestInfo HitTestInfo
            {
                get { return hitTestInfo_; }
            }

            public ContextMenu Menu
            {
                get { return menu_; }
                set { menu_ = value; }
            }

            public Point Location
            {
                get { return pt_; }
            }
        }

        public delegate void ContextMenuPoppingHandler(object sender, ContextMenuPoppingEventArgs e);

        /// <summary>
        /// Win32 message id compared in WndProc to intercept context-menu requests before the base
        /// class handles them.
        /// </summary>
        const int WM_CONTEXTMENU = 0x007B;
        const int WM_SETFOCUS = 0x0007;
        /// <summary>
        /// Protected so derived grids can number their own window messages from the standard
        /// application-defined base.
        /// </summary>
        protected const int WM_USER = 0x400;

		internal BaseGrid()
			: base()
		{
		}
 
		/// <summary>
		/// Precondition: every existing column's DataPropertyName must name a property of
		/// dataSource, otherwise Props returns null for it and pd.IsReadOnly throws. Each call adds
		/// another copy of the four event handlers below.
		/// </summary>
		internal void InitializeColumns(ITypedList dataSource)
		{
            // Layout is resumed in the finally block, so a column lookup that throws does not
            // leave the grid with layout suspended.
            this.SuspendLayout();
			try
			{
                // Descriptors are cached with a null accessor list, so only top-level properties
                // are read; DataSource is set back only after AutoGenerateColumns is off, so
                // binding does not add generated columns beside the designed ones.
                props_ = dataSource.GetItemProperties(null);
                DataSource = null;

                DataGridViewColumnCollection columns = Columns;
                for (int i = 0; i < columns.Count; ++i)
                {
                    DataGridViewColumn col = columns[i];
                    PropertyDescriptor pd = Props[col.DataPropertyName];
                    col.ReadOnly = pd.IsReadOnly;
                    // A Fill column takes the remaining width; it gets no sorting and no column
                    // context strip, while the others use Programmatic sorting, where header
                    // clicks sort nothing unless code does it.
                    if (col.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                    {
                        col.SortMode = DataGridViewColumnSortMode.NotSortable;
                        col.ContextMenuStrip = null;
                    }
                    else
                    {
                        col.SortMode = DataGridViewColumnSortMode.Programmatic;
                    }
                }
 
			    AutoGenerateColumns = false;
                DataSource = dataSource;
                CellBorderStyle = DataGridViewCellBorderStyle.None;
				RowHeadersVisible = false;
				AllowUserToResizeRows = false;
                AllowUserToOrderColumns = true;
                ColumnHeadersVisible = true;
                ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
                ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
                ColumnHeadersDefaultCellStyle.WrapMode = DataGridViewTriState.False;
				SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                MultiSelect = true;
                // Cells enter edit mode only when code calls BeginEdit, never on a click or
                // keystroke.
                EditMode = DataGridViewEditMode.EditProgrammatically;

                ColumnWidthChanged += new DataGridViewColumnEventHandler(column_WidthChanged);
                ColumnDisplayIndexChanged += new DataGridViewColumnEventHandler(column_DisplayIndexChanged);
                DataError += new DataGridViewDataErrorEventHandler(this.DataGridView1_DataError);
                RowHeightInfoNeeded += new DataGridViewRowHeightInfoNeededEventHandler(OnRowHeightInfoNeeded);
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// Hides the protected base property to expose the horizontal scroll bar inside the
        /// assembly.
        /// </summary>
        internal new ScrollBar HorizontalScrollBar
        {
            get
            {
                return base.HorizontalScrollBar;
            }
        }

        /// <summary>
        /// The currency manager for the bound source; its Count is used as the row count when
        /// columns are measured.
        /// </summary>
        public CurrencyManager ListManager
        {
            get
            {
                return (CurrencyManager) BindingContext[DataSource];
            }
        }

        /// <summary>
        /// Descriptors cached by InitializeColumns, looked up by column DataPropertyName.
        /// </summary>
        PropertyDescriptorCollection props_;
        public PropertyDescriptorCollection Props
        {
            get
            {
                return props_;
            }
        }

        /// <summary>
        /// Returns -1 when there is no current row. Setting an out-of-range index clears the
        /// current cell; otherwise the current column is kept, or the first displayed scrolling
        /// column is used when there is none. Example: current cell at column 2, row 1; setting 5
        /// moves it to column 2, row 5.
        /// </summary>
        public int CurrentRowIndex
        {
            get
            {
                if (CurrentRow == null)
                    return -1;
                else
                    return CurrentRow.Index;
            }
            set
            {
                if (value < 0 || value >= RowCount)
                {
                    CurrentCell = null;
                }
                else
                {
                    int i = FirstDisplayedScrollingColumnIndex;
                    CurrentCell = CurrentCell == null ? this[i, value] : this[CurrentCell.ColumnIndex, value];
                }
            }
        }

        /// <summary>
        /// Mirror of CurrentRowIndex: -1 when nothing is current; an out-of-range value clears the
        /// current cell; otherwise the row is kept, or the first displayed scrolling row is used
        /// when no cell is current.
        /// </summary>
        public int CurrentColumnIndex
        {
            get
            {
                if (CurrentCell == null)
                    return -1;
                else
                    return CurrentCell.ColumnIndex;
            }
            set
            {
                if (value < 0 || value >= ColumnCount)
                {
                    CurrentCell = null;
                }
                else
                {
                    int i = FirstDisplayedScrollingRowIndex;
                    CurrentCell = CurrentCell == null ? this[value, i] : this[value, CurrentRow.Index];
                }
            }
        }

        /// <summary>
        /// Column of the current cell, or null when no cell is current.
        /// </summary>
        public DataGridViewColumn CurrentColumn
        {
            get
            {
                if (CurrentCell == null)
                    return null;
                else
                    return Columns[CurrentCell.ColumnIndex];
            }
        }

        /// <summary>
        /// Created on first access with every delay at zero, so tips appear and change without
        /// waiting.
        /// </summary>
        ToolTip tt_;
        public ToolTip ToolTip
        {
            get
            {
                if (tt_ == null)
                {
                    tt_ = new ToolTip();
                    tt_.ReshowDelay = 0;
                    tt_.AutomaticDelay = 0;
                    tt_.AutoPopDelay = 0;
                    tt_.InitialDelay = 0;
                }
                return tt_;
            }
        }

        /// <summary>
        /// Client position of the last context menu opened by mouse; keyboard-opened menus leave it
        /// unchanged.
        /// </summary>
        Point lastContextMenuPos_;
        public Point LastContextMenuPos
        {
            get
            {
                return lastContextMenuPos_;
            }
        }

        /// <summary>
        /// LParam packs the screen point as two signed 16-bit halves: the cast to short keeps a
        /// negative x, and the arithmetic shift keeps a negative y on monitors left of or above the
        /// primary. Example: 0x00C80064 gives x 100, y 200. An LParam of -1 marks a keyboard-opened
        /// menu with no point, so no position is stored and no event is raised.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
		{
            if (m.Msg == WM_CONTEXTMENU)
            {
                int x = unchecked((short)unchecked((int)(long)m.LParam));
                int y = unchecked((int)(long)m.LParam) >> 16;
                if (m.LParam.ToInt32() != -1)
                {
                    lastContextMenuPos_ = PointToClient(new Point(x, y));
                    if (contextMenuPopping_ != null)
                    {
                        ContextMenuPoppingEventArgs args = new ContextMenuPoppingEventArgs(base.ContextMenu, HitTest(lastContextMenuPos_), lastContextMenuPos_);
                        contextMenuPopping_(this, args);
                        // Assigned before base.WndProc runs, so the base handling shows whichever
                        // menu the subscribers left in args.
                        ContextMenu = args.Menu;
                    }
                }
            }

            // call base class
            base.WndProc(ref m);
		}

        /// <summary>
        /// After the base resize, the full-width rule is reapplied to the new client size.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            EnsureFullWidth();
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            EnsureFullWidth();
        }

        /// <summary>
        /// The base handler is not called, so the built-in auto-size is replaced by
        /// MaximizeColumnWidth, which measures every bound row and the header.
        /// </summary>
        protected override void OnColumnDividerDoubleClick(DataGridViewColumnDividerDoubleClickEventArgs e)
        {
            MaximizeColumnWidth(Columns[e.ColumnIndex]);
        }

        /// <summary>
        /// Dividers are drawn after the base paint so they sit on top of the cells and headers.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            DrawFrozenColumnDivider(e.Graphics);
            DrawColumnHeaderDivider(e.Graphics);
        }

        ContextMenuPoppingHandler contextMenuPopping_;
        /// <summary>
        /// Lock-free subscription: read the current delegate, combine it with the new one, and
        /// publish with CompareExchange only if the field still holds what was read; otherwise
        /// retry with the newer value. Remove follows the same loop.
        /// </summary>
        public event ContextMenuPoppingHandler ContextMenuPopping
        {
            add
            {
                ContextMenuPoppingHandler init;
                ContextMenuPoppingHandler current;
                do
                {
                    init = contextMenuPopping_;
                    ContextMenuPoppingHandler next = (ContextMenuPoppingHandler) System.Delegate.Combine(init, value);
                    current = System.Threading.Interlocked.CompareExchange<ContextMenuPoppingHandler>(ref contextMenuPopping_, next, init);
                } while (current != init);
            }
            remove
            {
                ContextMenuPoppingHandler init;
                ContextMenuPoppingHandler current;
                do
                {
                    init = contextMenuPopping_;
                    ContextMenuPoppingHandler next = (ContextMenuPoppingHandler) System.Delegate.Remove(init, value);
                    current = System.Threading.Interlocked.CompareExchange<ContextMenuPoppingHandler>(ref contextMenuPopping_, next, init);
                } while (current != init);
            }
        }

        /// <summary>
        /// Any attached DataError handler stops DataGridView from showing its default error dialog;
        /// this one leaves ThrowException false, so data errors are dropped quietly.
        /// </summary>
        void DataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs anError)	
        {
        }

        /// <summary>
        /// Lets another control's Scroll event drive this grid; only horizontal scrolls are
        /// applied, taking NewValue as the pixel offset.
        /// </summary>
        public void InvokeScroll(Object sender, ScrollEventArgs e)
        {
            if (e.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                HorizontalScrollingOffset = e.NewValue;
            }
        }

        public DataGridView.HitTestInfo HitTest(Point pt)
        {
            return HitTest(pt.X, pt.Y);
        }

        /// <summary>
        /// Selects the rows one at a time by setting each row's Selected flag.
        /// </summary>
        public void SelectAll()
        {
            foreach (DataGridViewRow row in Rows)
                row.Selected = true;
        }

        /// <summary>
        /// Parameters are row then column, while the indexer takes column then row. The selected
        /// rows are read before the current cell moves, because moving it resets the selection, and
        /// are reselected afterwards.
        /// </summary>
        public void CurrentCellNoClear(int iRow, int iColumn)
        {
            DataGridViewSelectedRowCollection selectRows = SelectedRows;
            CurrentCell = this[iColumn, iRow];
            foreach (DataGridViewRow row in selectRows)
                row.Selected = true;
        }

        /// <summary>
        /// A null cell yields an empty rectangle; otherwise the displayed area, which is empty for
        /// cells that are not on screen.
        /// </summary>
        public Rectangle GetCellBounds(DataGridViewCell cell, bool curOverflow)
        {
            if (cell == null)
                return new Rectangle(0, 0, 0, 0);

            return GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, curOverflow);
        }

        /// <summary>
        /// reset the column settings to the defaults taken from the resources
        ///
        /// the code expects the resources to be labelled LayerDefaultColumnWidth_XXXXX or 
        /// LayerDefaultColumnIndex_XXXXX or LayerDefaultColumnVisible_XXXXX
        /// </summary>
        public void ResetColumnsSettings()
        {
            string sColumnWidthPrefix = "";
            string sColumnIndexPrefix = "";
            string sColumnVisiblePrefix = "";

            // Grids of any other type keep empty prefixes, so their resource keys are the bare
            // DataPropertyName.
            if (this is LayerGrid)
            {
                sColumnWidthPrefix = "LayerDefaultColumnWidth_";
                sColumnIndexPrefix = "LayerDefaultColumnIndex_";
                sColumnVisiblePrefix = "LayerDefaultColumnVisible_";
            }
            else if (this is FilterGrid)
            {
                sColumnWidthPrefix = "FilterDefaultColumnWidth_";
                sColumnIndexPrefix = "FilterDefaultColumnIndex_";
                sColumnVisiblePrefix = "FilterDefaultColumnVisible_";
            }

            // Mutes the width and display-index forwards while every column changes; all three are
            // fired once at the end.
            DisableAdjustColumn = true;

            // Freezing a column also freezes every column shown to its left, so freezing is
            // cleared before display indexes change and applied to the Name column only after the
            // final order is set.
            UnfreezeColumn();

            // name column
            DataGridViewColumn colName = null;

            foreach (DataGridViewColumn c in Columns)
            {
                if (c.DataPropertyName == "Name")
                    colName = c;

                // A missing resource (null) leaves that setting unchanged; a malformed value makes
                // int.Parse or bool.Parse throw.
                string sDefValue = LocalResources.GetString(sColumnWidthPrefix + c.DataPropertyName);
                if (sDefValue != null)
                    c.Width = int.Parse(sDefValue);

                sDefValue = LocalResources.GetString(sColumnIndexPrefix + c.DataPropertyName);
                if (sDefValue != null)
                {
                    int nValue = int.Parse(sDefValue);
                    // Example: with 8 columns, a stored index of 10 becomes 6 and a stored 3 stays
                    // 3; a negative value is not clamped and the DisplayIndex setter rejects it.
                    c.DisplayIndex = nValue < ColumnCount ? nValue :  ColumnCount - 2; // reserve the last column for filling out
                }

                string sDefValueBool = LocalResources.GetString(sColumnVisiblePrefix + c.DataPropertyName);
                if (sDefValueBool != null)
                    c.Visible = bool.Parse(sDefValueBool);
            }

            if (colName != null)
                FreezeColumn(colName);

            DisableAdjustColumn = false;
            EnsureFullWidth();

            // Fires the width, visibility and display-index forwards in that order, since a reset
            // can change all three.
            for (int i = 0; i < 3; i++)
                SyncColumnSettings(i);
        }

        /// <summary>
        /// Index picks the forwarded event: 0 width, 1 visibility, 2 display index; any other value
        /// raises nothing.
        /// </summary>
        public void SyncColumnSettings(int index)
        {
            EventArgs arg = new EventArgs();

            switch (index)
            {
                case 0:
                    if (columnWidthChanged_ != null)
                        columnWidthChanged_(this, arg);
                    break;
                case 1:
                    if (columnVisibleChanged_ != null)
                        columnVisibleChanged_(this, arg);
                    break;
                case 2:
                    if (columnDisplayIndexChanged_ != null)
                        columnDisplayIndexChanged_(this, arg);
                    break;
            }
        }
 
        /// <summary>
        /// Fills the dialog list in display order by scanning, for each position, for the column at
        /// that DisplayIndex, which is quadratic in the column count. Fill columns are left out,
        /// and the Name column's item is shown in gray text.
        /// </summary>
        public void CustomizeColumnsSettings()
        {
            CustomizeColumnsDialog dlg = new CustomizeColumnsDialog();
            
            int n = Columns.Count;
            for (int i = 0; i < n; ++i)
            {
                for (int j = 0; j < n; ++j)
                {
                    DataGridViewColumn col = Columns[j];
                    if (col.DisplayIndex == i)
                    {
                        if (col.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
                        {
                            CustomizeColumnsItem item = new CustomizeColumnsItem(col.Name, col.HeaderText);
                            item.Checked = col.Visible;
                            if (col.Name == "Name")
                            {
                                item.ForeColor = SystemColors.GrayText;
                            }
                            dlg.LayerColumnListView.Items.Add(item);
                            break;
                        }
                    }
                }
            }

            // Shown modal to this grid through the host application; any result but OK discards
            // the dialog's changes.
            DialogResult dr = Autodesk.AutoCAD.ApplicationServices.Application.ShowModalDialog(this, dlg, false);
            if (dr == DialogResult.OK)
            {
                // Records the frozen column with the highest display index, the right edge of the
                // frozen block, so re-freezing it after the reorder restores a frozen block that
                // ends at that column.
                int iFreezeIndex = -1;
                int iFreezeColIndex = -1;
                foreach (DataGridViewColumn col in Columns)
                {
                    if (col.Frozen && col.DisplayIndex > iFreezeIndex)
                    {
                        iFreezeIndex = col.DisplayIndex;
                        iFreezeColIndex = col.Index;
                    }
                }

                if (iFreezeIndex != -1)
                    UnfreezeColumn();

                int m = dlg.LayerColumnListView.Items.Count;
                for (int i = 0; i < m; ++i)
                {
                    CustomizeColumnsItem item = dlg.LayerColumnListView.Items[i] as CustomizeColumnsItem;

                    // Items are matched to columns by Name, not DataPropertyName, and each item's
                    // list position becomes its display index.
                    DataGridViewColumn col = Columns[item.columnName];
                    col.DisplayIndex = i;
                    col.Visible = item.Checked;
                }

                if (iFreezeIndex != -1)
                    FreezeColumn(Columns[iFreezeColIndex]);
            }
        }

        /// <summary>
        /// While true, the width and display-index handlers skip forwarding; bulk width and reset
        /// routines set it around their loops.
        /// </summary>
        bool disableAdjustColumn_;
        public bool DisableAdjustColumn
        {
            set
            {
                disableAdjustColumn_ = value;
            }
        }

        // ensure there's no blank area after the last column, i.e. the last visible column
        // should be the widest column
        public void EnsureFullWidth()
        {
            // do nothing now, the last column should be filled anyway
        }

        /// <summary>
        /// Width becomes the larger of the widest cell and the header. Null, DBNull and empty
        /// strings are skipped; non-string values pass the String.Empty test, because the cast
        /// yields null. Rows are indexed by ListManager.Count, so grid rows must match the bound
        /// list. Example: cells 40, 73, 55 with header 60 give 73; with header 80 they give 80.
        /// </summary>
        public void MaximizeColumnWidth(DataGridViewColumn col)
        {
            if (col.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                return;

            using (Graphics g = CreateGraphics())
            {
                int maxwidth = 0;

                PropertyDescriptor pd = props_[col.DataPropertyName];
                Font font = this.Font;
                for (int i = 0; i < ListManager.Count; ++i)
                {
                    DataGridViewCell cell = this[col.Index, i];
                    if (cell.Value != null && cell.Value != DBNull.Value)
                    {
                        if ((cell.Value as string != String.Empty))
                        {
                            int iContentWidth = 0;
                            Rectangle rect = GetCellBounds(cell, false);

                            // Typed columns measure their own rendering; layer cells get 2 extra
                            // pixels, or 4 when the cell is current. Other columns use the content
                            // left offset twice (as left and right margins), plus 2, plus the text
                            // width.
                            if (col is LayerGridBaseColumn)
                            {
                                LayerGridBaseColumn cv = col as LayerGridBaseColumn;
                                Size sz = cv.MeasureItem(ListManager, i, g, rect, font);
                                iContentWidth = sz.Width;
                                iContentWidth += CurrentCell == cell ? 4 : 2;
                            }
                            else if (col is FilterGridBaseColumn)
                            {
                                FilterGridBaseColumn cv = col as FilterGridBaseColumn;
                                Size sz = cv.MeasureItem(ListManager, i, g, rect, font);
                                iContentWidth = sz.Width;
                            }
                            else
                            {
                                iContentWidth = cell.ContentBounds.Left * 2;
                                iContentWidth += 2;
                                if (cell.Value as string != null)
                                    iContentWidth += TextRenderer.MeasureText(g, (string)cell.Value, font).Width;
                            }

                            if (iContentWidth > maxwidth)
                                maxwidth = iContentWidth;
                        }
                    }
                }

                // Header width: content left offset plus caption width, 6 pixels of padding and
                // the divider width.
                int iHeaderWidth = col.HeaderCell.ContentBounds.Left;
                iHeaderWidth += TextRenderer.MeasureText(col.HeaderText, font).Width;
                iHeaderWidth += 6;
                iHeaderWidth += col.DividerWidth;

                if (maxwidth < iHeaderWidth)
                    maxwidth = iHeaderWidth;

                col.Width = maxwidth;
            }
        }

        /// <summary>
        /// Widths change with forwarding muted so each column does not fire its own width event; a
        /// single width forward follows.
        /// </summary>
        public void MaximizeColumnWidths()
        {
            disableAdjustColumn_ = true;
            foreach (DataGridViewColumn col in Columns)
                MaximizeColumnWidth(col);
            disableAdjustColumn_ = false;
            EnsureFullWidth();
            SyncColumnSettings(0);
        }

        /// <summary>
        /// Same measuring as MaximizeColumnWidth, except the header counts only when no row
        /// produced a width, so the column can end up narrower than its caption. Example: cells 40
        /// and 73 with header 90 give 73 here but 90 in MaximizeColumnWidth; no rows or all blank
        /// give 90.
        /// </summary>
        public void OptimizeColumnWidth(DataGridViewColumn col)
        {
            if (col.AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                return;

            using (Graphics g = CreateGraphics())
            {
                int maxwidth = 0;
                PropertyDescriptor pd = props_[col.DataPropertyName];
                Font font = this.Font;
                for (int i = 0; i < ListManager.Count; ++i)
                {
                    DataGridViewCell cell = this[col.Index, i];
                    if (cell.Value != null && cell.Value != DBNull.Value)
                    {
                        if ((cell.Value as string != String.Empty))
                        {
                            int iContentWidth = 0;
                            Rectangle rect = GetCellBounds(cell, false);

                            if (col is LayerGridBaseColumn)
                            {
                                LayerGridBaseColumn cv = col as LayerGridBaseColumn;
                                Size sz = cv.MeasureItem(ListManager, i, g, rect, font);
                                iContentWidth = sz.Width;
                                iContentWidth += CurrentCell == cell ? 4 : 2;
                            }
                            else if (col is FilterGridBaseColumn)
                            {
                                FilterGridBaseColumn cv = col as FilterGridBaseColumn;
                                Size sz = cv.MeasureItem(ListManager, i, g, rect, font);
                                iContentWidth = sz.Width;
                            }
                            else
                            {
                                iContentWidth = cell.ContentBounds.Left * 2;
                                iContentWidth += 2;
                                if (cell.Value as string != null)
                                    iContentWidth += TextRenderer.MeasureText(g, (string)cell.Value, font).Width;
                            }

                            if (iContentWidth > maxwidth)
                                maxwidth = iContentWidth;
                        }
                    }
                }

                if (maxwidth == 0)
                {
                    maxwidth = col.HeaderCell.ContentBounds.Left;
                    maxwidth += TextRenderer.MeasureText(col.HeaderText, font).Width;
                    maxwidth += 6;
                    maxwidth += col.DividerWidth;
                }

                col.Width = maxwidth;
            }
        }

        /// <summary>
        /// Batch version with forwarding muted, then one width forward.
        /// </summary>
        public void OptimizeColumnWidths()
        {
            disableAdjustColumn_ = true;
            foreach (DataGridViewColumn col in Columns)
                OptimizeColumnWidth(col);
            disableAdjustColumn_ = false;
            EnsureFullWidth();
            SyncColumnSettings(0);
        }

        /// <summary>
        /// Frozen also applies to every column displayed to the left of col.
        /// </summary>
        public void FreezeColumn(DataGridViewColumn col)
        {
            col.Frozen = true;
        }

        public void UnfreezeColumn()
        {
            foreach (DataGridViewColumn col in Columns)
                col.Frozen = false;
        }

        public bool IsColumnFrozen()
        {
            foreach (DataGridViewColumn col in Columns)
            {
                if (col.Frozen)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Sums the widths of the frozen columns on screen and draws a 2-pixel bar ending at the
        /// right edge of that block; row headers are hidden, so the block starts at x 0. iIndex
        /// only flags that at least one frozen column was found. Example: frozen widths 120 and 80
        /// put the bar at x 198 to 200.
        /// </summary>
        private void DrawFrozenColumnDivider(Graphics g)
        {
            // find out the boundary for frozen columns
            int iIndex = -1;
            int iWidth = 0;
            foreach (DataGridViewColumn col in Columns)
            {
                if (col.Frozen && col.Displayed)
                {
                    ++iIndex;
                    iWidth += col.Width;
                }
            }

            if (iIndex >= 0)
            {
                // Draw a grey line as the divider between the columns
                g.FillRectangle(GetColumnDividerBrush(), iWidth - 2, 0, 2, Height - 2);
            }
        }

        /// <summary>
        /// Draws a 1-pixel line just left of each header cell, from its top to its bottom; columns
        /// not on screen have empty bounds, so their line falls at x -1, outside the control.
        /// </summary>
        private void DrawColumnHeaderDivider(Graphics g)
        {
            Pen pen = new Pen(GetColumnDividerBrush());
            DataGridViewColumnCollection cols = Columns;
            int n = cols.Count;
            for (int i = 0; i < n; ++i)
            {
                DataGridViewColumn col = cols[i];
                DataGridViewCell cell = col.HeaderCell;

                Rectangle rc = GetCellBounds(cell, false);
                Point pt1 = new Point(rc.Left - 1, rc.Top);
                Point pt2 = new Point(rc.Left - 1, rc.Bottom - 1);
                g.DrawLine(pen, pt1, pt2);
            }
            pen.Dispose();
        }

        /// <summary>
        /// Overridable so a derived grid can recolor both the frozen bar and the header lines.
        /// </summary>
        protected virtual Brush GetColumnDividerBrush()
        {
            return Brushes.DarkGray;
        }

        EventHandler columnWidthChanged_;
        public event EventHandler ColumnWidthChangedForward
        {
            add
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnWidthChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Combine(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnWidthChanged_, next, init);
                } while (current != init);
            }
            remove
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnWidthChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Remove(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnWidthChanged_, next, init);
                } while (current != init);
            }
        }

        /// <summary>
        /// Forwards a width change unless a bulk operation has muted it.
        /// </summary>
        void column_WidthChanged(object sender, EventArgs e)
        {
            if (!disableAdjustColumn_)
            {
                EnsureFullWidth();

                SyncColumnSettings(0);
            }
        }

        EventHandler columnDisplayIndexChanged_;
        public event EventHandler ColumnDisplayIndexChangedForward
        {
            add
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnDisplayIndexChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Combine(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnDisplayIndexChanged_, next, init);
                } while (current != init);
            }
            remove
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnDisplayIndexChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Remove(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnDisplayIndexChanged_, next, init);
                } while (current != init);
            }
        }

        /// <summary>
        /// Forwards a reorder unless a bulk operation has muted it.
        /// </summary>
        void column_DisplayIndexChanged(object sender, EventArgs e)
        {
            if (!disableAdjustColumn_)
            {
                SyncColumnSettings(2);
            }
        }

        /// <summary>
        /// Row height is the font height plus 2, at least 16; example: font height 13 gives 16, 18
        /// gives 20. RowTemplate is updated too, so new rows get the same height, and any failure
        /// reading the font falls back to 16.
        /// </summary>
        protected void OnRowHeightInfoNeeded(object sender, DataGridViewRowHeightInfoNeededEventArgs e)
        {
            int nHeight;
            try
            {
                nHeight = this.Font.Height + 2;
                if (nHeight < 16)
                    nHeight = 16;
            }
            catch
            {
                nHeight = 16;
            }
            RowTemplate.Height = nHeight;
            e.Height = nHeight;
        }

        EventHandler columnVisibleChanged_;
        /// <summary>
        /// Raised only through SyncColumnSettings(1), from HideShowColumn and ResetColumnsSettings.
        /// </summary>
        public event EventHandler ColumnVisibleChanged
        {
            add
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnVisibleChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Combine(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnVisibleChanged_, next, init);
                } while (current != init);
            }
            remove
            {
                EventHandler init;
                EventHandler current;
                do
                {
                    init = columnVisibleChanged_;
                    EventHandler next = (EventHandler) System.Delegate.Remove(init, value);
                    current = System.Threading.Interlocked.CompareExchange<EventHandler>(ref columnVisibleChanged_, next, init);
                } while (current != init);
            }
        }
 
        /// <summary>
        /// Toggles visibility by column name; an unknown name does nothing. If the column being
        /// hidden holds the current cell, the current cell first moves to the Name column on the
        /// same row, keeping the selection, because a hidden column cannot hold the current cell;
        /// this needs a column named "Name" to exist.
        /// </summary>
        public void HideShowColumn(string sCol)
        {
            DataGridViewColumn col = Columns[sCol];
            if (col != null)
            {
                if (CurrentCell != null && CurrentCell.ColumnIndex == col.Index && col.Visible)
                {
                    CurrentCellNoClear(CurrentCell.RowIndex, Columns["Name"].Index); //Reset to the name column
                }

                col.Visible = !col.Visible;
                SyncColumnSettings(1);
            }
        }

        /// <summary>
        /// False for an unknown name or when that column's cell is being edited; true otherwise.
        /// </summary>
        public bool ColumnCanBeHidden(string sCol)
        {
            DataGridViewColumn col = Columns[sCol];
            if (col != null)
            {
                if (IsCurrentCellInEditMode && col.Index == CurrentCell.ColumnIndex)
                    return false; //Can't hide it while its in use
                return true;
            }
            return false;
        }

        /// <summary>
        /// An unknown name reports false rather than throwing.
        /// </summary>
        public bool IsColumnVisible(string sCol)
        {
            DataGridViewColumn col = Columns[sCol];
            return (col == null) ? false : col.Visible;
        }
    }
}
