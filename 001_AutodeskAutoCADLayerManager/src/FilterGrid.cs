/*
 * Builds and drives the filter editor's grid, where each row is one criterion held by a FilterView
 * and each column edits one layer property of it. InitializeColumns builds the columns once for a
 * view and keeps an empty row at the bottom. A click or F2 routes an edit either to a dialog
 * column's EditValue or to the grid's in-place editor. For an in-place edit, the DataGridView
 * begin, showing and end events call the column's Edit, EditingControlShowing,
 * EditingControlHiding and Commit in that order, and the column keeps the row and values of the
 * open edit between those calls. After a value is committed, DeleteEmptyRow tidies the empty rows,
 * and cells draw their values through the column's painter.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The grid of the filter editor: one row per criterion (a FilterComponent of the
    /// FilterView), the same columns in the same order as the layer preview below it
    /// (without its last, filling column). An on/off column edits with a drop-down list,
    /// a name column with a text box, a color or lineweight column with its dialog. There
    /// is always one empty row at the bottom to add a criterion in.
    /// </summary>
    internal class FilterGrid : BaseGrid
    {
        /// <summary>
        /// Where the last left button press was: in an icon cell (its drop-down opens at
        /// once), in another cell, or elsewhere.
        /// </summary>
        internal enum HitRegion
        {
            None,
            Cell,
            IconCommandItem
        }

        /// <summary>
        /// The criteria list the rows show; it is null until InitializeColumns runs, and both
        /// empty-row methods do nothing while it is null.
        /// </summary>
        private FilterView view_;
        /// <summary>
        /// Only left presses update this, so a right click leaves the region of the last left press
        /// in place; F2 resets it to None because the edit it starts comes from the keyboard.
        /// </summary>
        private HitRegion leftHitRegion_ = HitRegion.None;

        public FilterGrid()
        {
        }

        /// <summary>
        /// Exposes the last left-press region to code outside the grid without letting that code
        /// set it.
        /// </summary>
        internal HitRegion LeftHitRegion
        {
            get { return leftHitRegion_; }
        }

        /// <summary>
        /// Replaces any existing columns with the fixed set of layer properties, then passes the
        /// view to the base class and adds the empty row. With tileMode true the grid has 12
        /// columns; with tileMode false six viewport columns follow, for 18 in all. plotStyleMode
        /// reaches only the two plot-style painters, and every other text column passes false.
        /// </summary>
        internal void InitializeColumns(FilterView view, ImageList imageList, bool tileMode, bool plotStyleMode, LinetypeCache linetypeCache)
        {
            // Stored before any column is built so that EnsureEmptyRow at the end finds the view.
            view_ = view;
            // Clearing first makes a second call rebuild the columns rather than append a second
            // set.
            Columns.Clear();

            Columns.Add(new FilterGridStatusColumn(imageList, "IsUsed", LocalResources.GetString("Status"), new StatusIconPropertyPainter(imageList, 15, 25, 23, 24, 26, 40, 41, 42)));
            Columns.Add(new FilterGridTextColumn(LocalResources.GetString("Name"), "Name", new TextPropertyPainter(false)));
            Columns.Add(new FilterGridIconColumn(imageList, "IsOn", LocalResources.GetString("On"), new IconPropertyPainter(imageList, 9, 2, 18)));
            Columns.Add(new FilterGridIconColumn(imageList, "IsFrozen", LocalResources.GetString("FreezeInAllVP"), new IconPropertyPainter(imageList, 0, 6, 22)));
            Columns.Add(new FilterGridIconColumn(imageList, "IsLocked", LocalResources.GetString("Lock"), new IconPropertyPainter(imageList, 5, 8, 19)));
            // Color and lineweight are dialog columns: a click or F2 on them runs their editor
            // through EditValue instead of opening an in-place control.
            Columns.Add(new FilterGridDialogColumn(LocalResources.GetString("Color"), "Color", new ColorPropertyPainter(imageList, 39), new ColorPropertyEditor()));
            Columns.Add(new FilterGridTextColumn(LocalResources.GetString("Linetype"), "LinetypeName", new TextPropertyPainter(false)));
            Columns.Add(new FilterGridDialogColumn(LocalResources.GetString("Lineweight"), "LineWeight", new LineWeightPropertyPainter(), new LineWeightPropertyEditor()));
            Columns.Add(new FilterGridTextColumn(LocalResources.GetString("Transparency"), "Transparency", new TextPropertyPainter(false)));
            Columns.Add(new FilterGridTextColumn(LocalResources.GetString("PlotStyle"), "PlotStyleName", new TextPropertyPainter(plotStyleMode)));
            Columns.Add(new FilterGridIconColumn(imageList, "IsPlottable", LocalResources.GetString("Plot"), new PlottablePropertyPainter(imageList, 35, 36, 37, 38)));
            Columns.Add(new FilterGridIconColumn(imageList, "ViewportVisibilityDefault", LocalResources.GetString("NewVPFreeze"), new IconPropertyPainter(imageList, 12, 13, 21)));

            // Each of these six columns is a per-viewport counterpart of one above: freeze, color,
            // linetype, lineweight, transparency and plot style.
            if (!tileMode)
            {
                Columns.Add(new FilterGridIconColumn(imageList, "ViewportVisibilityCurrent", LocalResources.GetString("CurrentVPFreeze"), new IconPropertyPainter(imageList, 12, 13, 21)));
                Columns.Add(new FilterGridDialogColumn(LocalResources.GetString("VPColor"), "ViewportColor", new ColorPropertyPainter(imageList, 39), new ColorPropertyEditor()));
                Columns.Add(new FilterGridTextColumn(LocalResources.GetString("VPLinetype"), "ViewportLinetypeName", new TextPropertyPainter(false)));
                Columns.Add(new FilterGridDialogColumn(LocalResources.GetString("VPLineweight"), "ViewportLineWeight", new LineWeightPropertyPainter(), new LineWeightPropertyEditor()));
                Columns.Add(new FilterGridTextColumn(LocalResources.GetString("VPTransparency"), "ViewportTransparency", new TextPropertyPainter(false)));
                Columns.Add(new FilterGridTextColumn(LocalResources.GetString("VPPlotStyle"), "ViewportPlotStyleName", new TextPropertyPainter(plotStyleMode)));
            }

            // The base class overload receives the view only after every column has been added.
            InitializeColumns(view);

            // Rows are added and removed only through the view, in EnsureEmptyRow and
            // DeleteEmptyRow, never by the grid's own new-row line or the Delete key.
            AllowUserToAddRows = false;
            AllowUserToDeleteRows = false;
            RowHeadersVisible = true;
            // Single-cell selection, so every edit path below works on the one current cell.
            SelectionMode = DataGridViewSelectionMode.CellSelect;
            MultiSelect = false;

            // Gives a freshly bound view its bottom row, in which the first criterion can be
            // typed.
            EnsureEmptyRow();
        }

        #region Empty row

        /// <summary>
        /// Appends a row only when the view reports that it has no empty row, so repeated calls add
        /// at most one.
        /// </summary>
        void EnsureEmptyRow()
        {
            if (view_ != null && !view_.HasEmptyRow)
            {
                // an ordinary row rather than a pending new one, so that a value set in it
                // is a change of that row
                view_.AddNew();
                view_.PendingItem = null;
            }
        }

        /// <summary>
        /// After a criterion is set: empty rows above the last are removed, and an empty
        /// row is added at the bottom if the last one has just been filled.
        /// </summary>
        internal void DeleteEmptyRow()
        {
            // There is nothing to tidy before a view is bound.
            if (view_ == null)
                return;

            // EndEdit runs OnCellEndEdit, so the column commits its value before any row is tested
            // for emptiness.
            if (IsCurrentCellInEditMode)
                EndEdit();

            // The loop walks upward from the next-to-last row, so a removal does not shift rows
            // still to be visited and the last row is never removed. For example, with 4 rows of
            // which rows 0 and 2 are empty, i takes 2, 1, 0: row 2 goes, then row 0, and the
            // former rows 1 and 3 remain.
            for (int i = view_.Count - 2; i >= 0; i--)
            {
                if (((FilterComponent)view_[i]).IsEmpty)
                    view_.RemoveAt(i);
            }
            // If the last row has just been filled, no empty row is left and one is added; if the
            // last row is still empty, nothing is added.
            EnsureEmptyRow();
        }

        /// <summary>
        /// Makes the cell of the column in the current row current again, showing its
        /// new value.
        /// </summary>
        internal void ReactivateCurrentCell(int columnIndex)
        {
            // Ends any open edit so that the cell, once made current again, shows its committed
            // value.
            if (IsCurrentCellInEditMode)
                EndEdit();

            // There is nothing to activate in an empty grid or for a column index outside the
            // grid.
            if (RowCount == 0 || columnIndex < 0 || columnIndex >= ColumnCount)
                return;

            // When the current row is unset or past the end, for instance after rows were removed,
            // the last row is used.
            int row = CurrentRowIndex;
            if (row < 0 || row >= RowCount)
                row = RowCount - 1;
            CurrentCell = this[columnIndex, row];
            // Repaints the whole row because cells draw their values from the view, not from their
            // own stored values.
            InvalidateRow(row);
        }

        #endregion

        #region Editing

        /// <summary>
        /// Records where a left press landed before the base class handles the press, so the region
        /// is already known when an editor opens.
        /// </summary>
        protected override void OnCellMouseDown(DataGridViewCellMouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A press on a header, where the row or column index is negative, counts as None.
                if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
                    leftHitRegion_ = Columns[e.ColumnIndex] is FilterGridIconColumn ? HitRegion.IconCommandItem : HitRegion.Cell;
                else
                    leftHitRegion_ = HitRegion.None;
            }
            base.OnCellMouseDown(e);
        }

        /// <summary>
        /// A left click in a criterion cell makes it current and starts its edit at once, without
        /// waiting for a second click.
        /// </summary>
        protected override void OnCellMouseClick(DataGridViewCellMouseEventArgs e)
        {
            base.OnCellMouseClick(e);

            // Header clicks, other buttons and rows at or past the list's count are ignored.
            if (e.Button != MouseButtons.Left || e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= ListManager.Count)
                return;

            CurrentCell = this[e.ColumnIndex, e.RowIndex];

            FilterGridDialogColumn dialogColumn = Columns[e.ColumnIndex] as FilterGridDialogColumn;
            // Dialog columns run their whole edit here; every other column opens its in-place
            // editing control.
            if (dialogColumn != null)
                dialogColumn.EditValue(ListManager, e.RowIndex);
            else
                BeginEdit(true);
        }

        /// <summary>
        /// F2 on a current cell that is not already in edit starts the same edit a click would, and
        /// returning true keeps the grid from also handling the key. Every other key goes to the
        /// base class.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (keyData == Keys.F2 && CurrentCell != null && !IsCurrentCellInEditMode)
            {
                leftHitRegion_ = HitRegion.None;
                FilterGridDialogColumn dialogColumn = CurrentColumn as FilterGridDialogColumn;
                if (dialogColumn != null)
                    dialogColumn.EditValue(ListManager, CurrentRowIndex);
                else
                    BeginEdit(true);
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// The column's Edit runs first, so CurrentValue holds the row's value by the time
        /// EditingControlShowing fills the control from it.
        /// </summary>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            ((FilterGridBaseColumn)Columns[e.ColumnIndex]).Edit(ListManager, e.RowIndex);
            base.OnCellBeginEdit(e);
        }

        /// <summary>
        /// The column fills the control from CurrentValue itself, because both editing controls
        /// ignore a formatted value set by the grid.
        /// </summary>
        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            ((FilterGridBaseColumn)CurrentColumn).EditingControlShowing();
            base.OnEditingControlShowing(e);
        }

        /// <summary>
        /// Closing order: EditingControlHiding reads the control back into ProposedValue, then
        /// Commit writes that value to the criterion if it differs and clears the column's edit
        /// state.
        /// </summary>
        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            FilterGridBaseColumn col = (FilterGridBaseColumn)Columns[e.ColumnIndex];
            col.EditingControlHiding();
            col.Commit();
            base.OnCellEndEdit(e);
            // When the window exists, DeleteEmptyRow is posted so rows are removed only after the
            // grid has finished ending the edit; BeginInvoke needs a window handle, so without one
            // the method runs at once.
            if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(DeleteEmptyRow));
            else
                DeleteEmptyRow();
        }

        #endregion
    }

    //*****************************************************************//
    //************************      Cells      ************************//
    //*****************************************************************//

    /// <summary>
    /// A cell of the filter grid: the column's painter draws its value; a criterion not
    /// set is left blank.
    /// </summary>
    internal class FilterGridBaseCell : DataGridViewCell
    {
        /// <summary>
        /// Formatted values are always strings, matching what GetFormattedValue returns.
        /// </summary>
        public override Type FormattedValueType
        {
            get { return typeof(string); }
        }

        /// <summary>
        /// A null or DBNull value, an unset criterion, formats as an empty string, as does a null
        /// text from the painter; any other value is turned into text by the owning column's
        /// painter.
        /// </summary>
        protected override object GetFormattedValue(object value, int rowIndex, ref DataGridViewCellStyle cellStyle, TypeConverter valueTypeConverter, TypeConverter formattedValueTypeConverter, DataGridViewDataErrorContexts context)
        {
            FilterGridBaseColumn column = OwningColumn as FilterGridBaseColumn;
            if (column == null || value == null || value == System.DBNull.Value)
                return "";
            string text = column.GetText(value);
            return text == null ? "" : text;
        }

        /// <summary>
        /// Fills the background, lets the column's painter draw the foreground, then draws the
        /// border, taking selection or normal colors from cellStyle according to the cell's
        /// selected state.
        /// </summary>
        protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            bool selected = (cellState & DataGridViewElementStates.Selected) != 0;
            using (SolidBrush back = new SolidBrush(selected ? cellStyle.SelectionBackColor : cellStyle.BackColor))
                graphics.FillRectangle(back, cellBounds);

            FilterGridBaseColumn column = OwningColumn as FilterGridBaseColumn;
            FilterGrid grid = DataGridView as FilterGrid;
            // The bottom empty row lies within the list count and is painted like any other row; a
            // row beyond the list, or a column outside this family, gets only background and
            // border.
            if (column != null && grid != null && rowIndex >= 0 && rowIndex < grid.ListManager.Count)
            {
                using (SolidBrush fore = new SolidBrush(selected ? cellStyle.SelectionForeColor : cellStyle.ForeColor))
                    column.PaintForeground(graphics, cellBounds, grid.ListManager, rowIndex, fore);
            }

            // The border is drawn last so the painter cannot draw over it.
            if ((paintParts & DataGridViewPaintParts.Border) != 0)
                PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
        }
    }

    /// <summary>
    /// Cells of icon columns edit through the drop-down list.
    /// </summary>
    internal class FilterGridIconCell : FilterGridBaseCell
    {
        public override Type EditType
        {
            get { return typeof(GridComboBox); }
        }
    }

    /// <summary>
    /// Cells of text columns edit through the filter text box.
    /// </summary>
    internal class FilterGridTextCell : FilterGridBaseCell
    {
        public override Type EditType
        {
            get { return typeof(FilterGridTextBox); }
        }
    }

    //*****************************************************************//
    //************************     Columns     ************************//
    //*****************************************************************//

    /// <summary>
    /// The base of the filter grid's columns: draws a criterion with its painter and keeps
    /// the value being edited (CurrentValue) and the value proposed for it.
    /// </summary>
    internal class FilterGridBaseColumn : DataGridViewColumn
    {
        private LayerPropertyPainter painter_;
        /// <summary>
        /// The state of the open edit, set by Edit and cleared by Commit: the list and row being
        /// edited, the value read when the edit began, and the value Commit will write.
        /// </summary>
        private CurrencyManager dataSource_;
        /// <summary>
        /// Stays -1 while no edit is open, and CommitValue writes nothing then.
        /// </summary>
        private int editingRow_ = -1;
        private object curVal_;
        private object proposedVal_;

        public FilterGridBaseColumn(string headerText, string dataPropertyName, LayerPropertyPainter painter)
        {
            // Name and DataPropertyName are both the record property name, which Props resolves in
            // GetValueAtRow and CommitValue.
            Name = dataPropertyName;
            DataPropertyName = dataPropertyName;
            HeaderText = headerText;
            CellTemplate = new FilterGridBaseCell();
            painter_ = painter;
        }

        /// <summary>
        /// The grid clones columns from templates; the painter reference is carried over so a clone
        /// draws the same way.
        /// </summary>
        public override object Clone()
        {
            FilterGridBaseColumn column = base.Clone() as FilterGridBaseColumn;
            column.painter_ = painter_;
            return column;
        }

        protected LayerPropertyPainter Painter { get { return painter_; } }
        protected int EditingRow { get { return editingRow_; } }
        internal object CurrentValue { get { return curVal_; } set { curVal_ = value; } }
        protected object ProposedValue { get { return proposedVal_; } set { proposedVal_ = value; } }
        /// <summary>
        /// Hides the base property to return the grid as a FilterGrid, whose Props reads and writes
        /// record properties by name.
        /// </summary>
        protected new FilterGrid DataGridView { get { return base.DataGridView as FilterGrid; } }

        /// <summary>
        /// Returns null for a row outside the list, including -1; otherwise reads the named
        /// property from the row's record.
        /// </summary>
        public object GetValueAtRow(CurrencyManager source, int rowNum)
        {
            if (rowNum < 0 || rowNum >= source.Count)
                return null;
            return DataGridView.Props[DataPropertyName].GetValue(source.List[rowNum]);
        }

        public string GetText(object value)
        {
            return painter_.GetText(value);
        }

        /// <summary>
        /// Opens an edit by remembering the list and row, reading the current value and proposing
        /// it unchanged, so a Commit with nothing edited writes nothing.
        /// </summary>
        public virtual void Edit(CurrencyManager source, int rowNum)
        {
            dataSource_ = source;
            editingRow_ = rowNum;
            curVal_ = GetValueAtRow(source, rowNum);
            proposedVal_ = curVal_;
        }

        public virtual void EditingControlShowing()
        {
        }

        public virtual void EditingControlHiding()
        {
        }

        /// <summary>
        /// Gives the value to the criterion being edited at once.
        /// </summary>
        public void CommitValue(object value)
        {
            // The value becomes the proposal even when nothing is written. It is written only
            // while an edit is open on a row still in the list and only if TriState.Equals finds
            // it different from the value last read or written. After a write it becomes the
            // current value, so a second call with the same value writes nothing.
            proposedVal_ = value;
            if (dataSource_ != null && editingRow_ >= 0 && editingRow_ < dataSource_.Count && !TriState.Equals(value, curVal_))
            {
                DataGridView.Props[DataPropertyName].SetValue(dataSource_.List[editingRow_], value);
                curVal_ = value;
            }
        }

        /// <summary>
        /// Gives the proposed value to the criterion when it differs, and ends the edit.
        /// </summary>
        public virtual void Commit()
        {
            // Writes through CommitValue, then clears every field of the edit, so the column holds
            // no edit between calls. A Commit without an earlier Edit writes nothing, because
            // editingRow_ is then -1.
            CommitValue(proposedVal_);
            dataSource_ = null;
            editingRow_ = -1;
            curVal_ = null;
            proposedVal_ = null;
        }

        public virtual void PaintForeground(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush foreBrush)
        {
            // An unset criterion, null or DBNull, is left blank; any other value is drawn by the
            // painter with the row's record, cast to AbstractRecord, and the grid's font.
            object value = GetValueAtRow(source, rowNum);
            if (value == null || value == System.DBNull.Value)
                return;
            painter_.Paint((AbstractRecord)source.List[rowNum], value, g, bounds, DataGridView.Font, foreBrush);
        }

        public Size MeasureItem(CurrencyManager source, int rowNum, Graphics g, Rectangle bounds, Font font)
        {
            // Measures the same value PaintForeground would draw; for a row outside the list the
            // painter receives null.
            return painter_.MeasureItem(GetValueAtRow(source, rowNum), g, bounds, font);
        }
    }

    /// <summary>
    /// A column whose criterion is typed: a name, linetype, transparency or plot style,
    /// wildcards allowed.
    /// </summary>
    internal class FilterGridTextColumn : FilterGridBaseColumn
    {
        private FilterGridTextBox textEditor_;

        public FilterGridTextColumn(string headerText, string dataPropertyName, LayerPropertyPainter painter)
            : base(headerText, dataPropertyName, painter)
        {
            // Replaces the base cell template so cells of this column open FilterGridTextBox.
            CellTemplate = new FilterGridTextCell();
        }

        /// <summary>
        /// Fills the box from the value read at Edit, shows an unset or non-string value as empty,
        /// and clears Modified so that only the user's typing counts as a change.
        /// </summary>
        public override void EditingControlShowing()
        {
            base.EditingControlShowing();
            textEditor_ = DataGridView.EditingControl as FilterGridTextBox;
            textEditor_.Text = CurrentValue as string ?? "";
            textEditor_.Modified = false;
            textEditor_.SelectAll();
        }

        /// <summary>
        /// Proposes the text only if the user changed it; text that is empty after trimming becomes
        /// DBNull, which clears the criterion. For example, "  A*  " proposes "A*" and "   "
        /// proposes DBNull. If the box was not modified, the proposal stays the value read at Edit,
        /// so Commit writes nothing.
        /// </summary>
        public override void EditingControlHiding()
        {
            if (textEditor_ != null)
            {
                if (textEditor_.Modified)
                {
                    string text = textEditor_.Text.Trim();
                    ProposedValue = text.Length == 0 ? (object)System.DBNull.Value : text;
                }
                // Dropping the reference makes a second hide do nothing.
                textEditor_ = null;
            }
            base.EditingControlHiding();
        }
    }

    /// <summary>
    /// A column whose criterion is picked in a dialog: a color or a lineweight.
    /// </summary>
    internal class FilterGridDialogColumn : FilterGridBaseColumn
    {
        private LayerPropertyEditor editor_;

        public FilterGridDialogColumn(string headerText, string dataPropertyName, LayerPropertyPainter painter, LayerPropertyEditor editor)
            : base(headerText, dataPropertyName, painter)
        {
            editor_ = editor;
        }

        public override object Clone()
        {
            FilterGridDialogColumn column = base.Clone() as FilterGridDialogColumn;
            // A clone shares the same editor as its template.
            column.editor_ = editor_;
            return column;
        }

        /// <summary>
        /// Runs a whole edit without an editing control: Edit opens it, the editor changes a local
        /// copy of the current value, and Commit writes the copy. Empty rows are tidied only when
        /// the editor reports a change, and that report is returned. When the editor reports no
        /// change, ProposedValue stays equal to CurrentValue and Commit writes nothing.
        /// </summary>
        public bool EditValue(CurrencyManager source, int rowNum)
        {
            Edit(source, rowNum);
            object value = CurrentValue;
            bool changed = editor_.Edit(DataGridView, ref value);
            if (changed)
                ProposedValue = value;
            Commit();
            if (changed)
                DataGridView.DeleteEmptyRow();
            return changed;
        }
    }

    //*****************************************************************//
    //************************     Editors     ************************//
    //*****************************************************************//

    /// <summary>
    /// A combo box whose items its owner draws.
    /// </summary>
    internal class COwnerDrawComboBoxWrapper : ComboBox
    {
        public COwnerDrawComboBoxWrapper()
        {
            // With OwnerDrawVariable, the owner draws each item and sets each item's height;
            // DropDownList lets the user pick only a listed item, not type text.
            DrawMode = DrawMode.OwnerDrawVariable;
            DropDownStyle = ComboBoxStyle.DropDownList;
        }
    }

    /// <summary>
    /// The drop-down list that edits an on/off or status criterion in the filter grid.
    /// </summary>
    internal class GridComboBox : COwnerDrawComboBoxWrapper, IDataGridViewEditingControl
    {
        private DataGridView grid_;
        private int rowIndex_;
        private bool valueChanged_;

        public GridComboBox()
        {
        }

        // true when the item is drawn in the box itself rather than in the list
        public bool IsInEdit(DrawItemState state)
        {
            return (state & DrawItemState.ComboBoxEdit) != 0;
        }

        /// <summary>
        /// True whenever the application renders with visual styles.
        /// </summary>
        public bool VistaTheme
        {
            get { return Application.RenderWithVisualStyles; }
        }

        #region IDataGridViewEditingControl Members

        // the column puts the value in and takes it out itself
        public object EditingControlFormattedValue
        {
            // Reports the selected item's text, or an empty string when nothing is selected.
            get { return SelectedItem == null ? "" : SelectedItem.ToString(); }
            set { }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return EditingControlFormattedValue;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex_; }
            set { rowIndex_ = value; }
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Up, Down, Enter and Escape always stay with the list; any other key goes to the
            // control only when the grid does not want it.
            switch (key & Keys.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                case Keys.Enter:
                case Keys.Escape:
                    return true;
            }
            return !dataGridViewWantsInputKey;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return grid_; }
            set { grid_ = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged_; }
            set { valueChanged_ = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        #endregion
    }

    /// <summary>
    /// The text box that edits a typed criterion in the filter grid.
    /// </summary>
    internal class FilterGridTextBox : TextBox, IDataGridViewEditingControl
    {
        private DataGridView grid_;
        private int rowIndex_;
        private bool valueChanged_;

        public FilterGridTextBox()
        {
            // A single flat border inside the cell.
            BorderStyle = BorderStyle.FixedSingle;
        }

        #region IDataGridViewEditingControl Members

        // the column puts the value in and takes it out itself
        public object EditingControlFormattedValue
        {
            get { return Text; }
            set { }
        }

        public object GetEditingControlFormattedValue(DataGridViewDataErrorContexts context)
        {
            return Text;
        }

        public void ApplyCellStyleToEditingControl(DataGridViewCellStyle dataGridViewCellStyle)
        {
            Font = dataGridViewCellStyle.Font;
        }

        public int EditingControlRowIndex
        {
            get { return rowIndex_; }
            set { rowIndex_ = value; }
        }

        public bool EditingControlWantsInputKey(Keys key, bool dataGridViewWantsInputKey)
        {
            // Caret movement and Delete stay in the box, so they edit the text instead of moving
            // between cells; any other key goes to the box only when the grid does not want it.
            switch (key & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Right:
                case Keys.Home:
                case Keys.End:
                case Keys.Delete:
                    return true;
            }
            return !dataGridViewWantsInputKey;
        }

        public void PrepareEditingControlForEdit(bool selectAll)
        {
            // Selects the whole text only when the grid asks for it.
            if (selectAll)
                SelectAll();
        }

        public bool RepositionEditingControlOnValueChange
        {
            get { return false; }
        }

        public DataGridView EditingControlDataGridView
        {
            get { return grid_; }
            set { grid_ = value; }
        }

        public bool EditingControlValueChanged
        {
            get { return valueChanged_; }
            set { valueChanged_ = value; }
        }

        public Cursor EditingPanelCursor
        {
            get { return base.Cursor; }
        }

        #endregion
    }
}
