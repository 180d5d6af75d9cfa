/*
 * Shows layer and filter records from the bound list as rows, one column per record property, and
 * handles selection, sorting, type-ahead search, drag-out and value editing itself instead of
 * leaving them to the grid. InitializeColumns has to run first: it stores the manager and control
 * that the mouse, key, paint and edit handlers read, builds the columns, and hooks the view's sort
 * and reset events. Because sorting and resetting reorder rows, selection, current cell and scroll
 * position are saved by record name before those events and restored by name afterwards. Value
 * edits go through EditValue, which applies one edited value to every selected row, either
 * property by property (modal) or as one batched command send under a document lock (modeless).
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Text;
using System.Collections.Specialized;

namespace Autodesk.AutoCAD.LayerManager
{
    // This class uses a specific subset of the available DataGridView capabilities
    class LayerGrid : BaseGrid
    {
        /// <summary>
        /// Chooses the modal or modeless path in SetCurrentLayer's messages and in EditValue;
        /// starts true until Flavorize changes it. Several other paths test mgr_.Modal instead, so
        /// the two can differ.
        /// </summary>
        private bool bModal_ = true;
        /// <summary>
        /// Only changes behaviour for calls made after it; columns and hooked events are left
        /// untouched.
        /// </summary>
        public void Flavorize(bool bModal)
        {
            bModal_ = bModal;
        }

        /// <summary>
        /// Stored by InitializeColumns; when true the Description column is left out and the
        /// reset-view handlers drop the selection instead of restoring it.
        /// </summary>
        bool preview_;
        LayerViewManager mgr_;
        LayerManagerControl lmc_;
        /// <summary>
        /// Names saved by SaveSelection; null means no snapshot is pending, which also keeps a
        /// second SaveSelection from overwriting the first.
        /// </summary>
        StringCollection selectedItems_;
        /// <summary>
        /// Name of the row that was current when the selection was saved, so RestoreSelection can
        /// move the current cell back to it.
        /// </summary>
        string currentItem_;
        /// <summary>
        /// First visible row index recorded before a sort or view reset; -1 means nothing is
        /// recorded, and the restore code resets it to -1 after using it.
        /// </summary>
        int prevFirstDisplayedRowIndex_ = -1;

        /// <summary>
        /// Holds the control passed to InitializeColumns, so it is null until that call.
        /// </summary>
        public LayerManagerControl LMC
        {
            get { return lmc_; }
        }

        /// <summary>
        /// Rebuilds every column from scratch on each call, so any earlier columns and their order
        /// are discarded. Each column gets a data property name that must match a property in
        /// Props, a localized header, a painter for display and, for editable columns, an editor.
        /// </summary>
        internal void InitializeColumns(LayerManagerControl lmc, LayerViewManager mgr, ITypedList dataSource, ImageList imageList, bool preview)
        {
            preview_ = preview;
            mgr_ = mgr;
            lmc_ = lmc;

            // The base EndEdit is called directly to close any open editor before its column is
            // removed; this class's own EndEdit would instead consult lmc_ and the current
            // column's validation.
            base.EndEdit();
 
            Columns.Clear();

            // Initialize columns
            Columns.Add(new LayerGridUsedColumn(mgr_, "IsUsed", LocalResources.GetString("Status"), new StatusIconPropertyPainter(imageList, 15, 25, 23, 24, 26, 40, 41, 42), imageList));
            // Each header tooltip is the localized title, a colon and a newline, then the longer
            // localized description.
            Columns["IsUsed"].HeaderCell.ToolTipText = LocalResources.GetString("Status") + ":\n" + LocalResources.GetString("StatusTooltip");

            // The Name column is the second one created, so it has column index 1. OnDoubleClick,
            // OnMouseDown and OnMouseUp treat indices 0 and 1 specially, and that index does not
            // change when the user reorders columns by DisplayIndex.
            Columns.Add(new LayerGridNameColumn(mgr_, "Name", LocalResources.GetString("Name"), new TextPropertyPainter(false)));
            Columns["Name"].HeaderCell.ToolTipText = LocalResources.GetString("Name") + ":\n" + LocalResources.GetString("NameTooltip");

            // The numbers passed to the icon painters are positions in imageList and must match
            // how that list is filled.
            Columns.Add(new LayerGridBaseColumn(mgr_, "IsOn", LocalResources.GetString("On"), new IconPropertyPainter(imageList, 9, 2, 18), new TriStatePropertyEditor()));
            Columns["IsOn"].HeaderCell.ToolTipText = LocalResources.GetString("On") + ":\n" + LocalResources.GetString("OnTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "IsFrozen", LocalResources.GetString("FreezeInAllVP"), new IconPropertyPainter(imageList, 0, 6, 22), new TriStatePropertyEditor()));
            Columns["IsFrozen"].HeaderCell.ToolTipText = LocalResources.GetString("FreezeInAllVP") + ":\n" + LocalResources.GetString("FreezeInAllVPTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "IsLocked", LocalResources.GetString("Lock"), new IconPropertyPainter(imageList, 5, 8, 19), new TriStatePropertyEditor()));
            Columns["IsLocked"].HeaderCell.ToolTipText = LocalResources.GetString("Lock") + ":\n" + LocalResources.GetString("LockTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "Color", LocalResources.GetString("Color"), new ColorPropertyPainter(imageList, 39), new ColorPropertyEditor()));
            Columns["Color"].HeaderCell.ToolTipText = LocalResources.GetString("Color") + ":\n" + LocalResources.GetString("ColorTooltip");

            // Both linetype editors share the manager's LinetypeCache rather than loading their
            // own.
            Columns.Add(new LayerGridBaseColumn(mgr_, "LinetypeName", LocalResources.GetString("Linetype"), new TextPropertyPainter(false), new LinetypePropertyEditor(mgr_.LinetypeCache)));
            Columns["LinetypeName"].HeaderCell.ToolTipText = LocalResources.GetString("Linetype") + ":\n" + LocalResources.GetString("LinetypeTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "LineWeight", LocalResources.GetString("Lineweight"), new LineWeightPropertyPainter(), new LineWeightPropertyEditor()));
            Columns["LineWeight"].HeaderCell.ToolTipText = LocalResources.GetString("Lineweight") + ":\n" + LocalResources.GetString("LineweightTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "Transparency", LocalResources.GetString("Transparency"), new TextPropertyPainter(false), new TransparencyPropertyEditor()));
            Columns["Transparency"].HeaderCell.ToolTipText = LocalResources.GetString("Transparency") + ":\n" + LocalResources.GetString("TransparencyTooltip");

            // The plot style painter is built with the current database's PlotStyleMode.
            Columns.Add(new LayerGridBaseColumn(mgr_, "PlotStyleName", LocalResources.GetString("PlotStyle"), new TextPropertyPainter(mgr_.CurrentDatabase.PlotStyleMode), new PlotStylePropertyEditor()));
            Columns["PlotStyleName"].HeaderCell.ToolTipText = LocalResources.GetString("PlotStyle") + ":\n" + LocalResources.GetString("PlotStyleTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "IsPlottable", LocalResources.GetString("Plot"), new PlottablePropertyPainter(imageList, 35, 36, 37, 38), new TriStatePropertyEditor()));
            Columns["IsPlottable"].HeaderCell.ToolTipText = LocalResources.GetString("Plot") + ":\n" + LocalResources.GetString("PlotTooltip");

            Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportVisibilityDefault", LocalResources.GetString("NewVPFreeze"), new IconPropertyPainter(imageList, 12, 13, 21), new TriStatePropertyEditor()));
            Columns["ViewportVisibilityDefault"].HeaderCell.ToolTipText = LocalResources.GetString("NewVPFreeze") + ":\n" + LocalResources.GetString("NewVPFreezeTooltip");

            // The six viewport override columns exist only when the database is not in TileMode;
            // UpdateColumns later adds or removes the same six columns by name when that mode
            // changes.
            if (!mgr.CurrentDatabase.TileMode)
            {
                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportVisibilityCurrent", LocalResources.GetString("CurrentVPFreeze"), new IconPropertyPainter(imageList, 12, 13, 21), new TriStatePropertyEditor()));
                Columns["ViewportVisibilityCurrent"].HeaderCell.ToolTipText = LocalResources.GetString("CurrentVPFreeze") + ":\n" + LocalResources.GetString("CurrentVPFreezeTooltip");

                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportColor", LocalResources.GetString("VPColor"), new ColorPropertyPainter(imageList, 39), new ColorPropertyEditor()));
                Columns["ViewportColor"].HeaderCell.ToolTipText = LocalResources.GetString("VPColor") + ":\n" + LocalResources.GetString("VPColorTooltip");

                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportLinetypeName", LocalResources.GetString("VPLinetype"), new TextPropertyPainter(false), new LinetypePropertyEditor(mgr_.LinetypeCache)));
                Columns["ViewportLinetypeName"].HeaderCell.ToolTipText = LocalResources.GetString("VPLinetype") + ":\n" + LocalResources.GetString("VPLinetypeTooltip");

                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportLineWeight", LocalResources.GetString("VPLineweight"), new LineWeightPropertyPainter(), new LineWeightPropertyEditor()));
                Columns["ViewportLineWeight"].HeaderCell.ToolTipText = LocalResources.GetString("VPLineweight") + ":\n" + LocalResources.GetString("VPLineweightTooltip");

                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportTransparency", LocalResources.GetString("VPTransparency"), new TextPropertyPainter(false), new TransparencyPropertyEditor()));
                Columns["ViewportTransparency"].HeaderCell.ToolTipText = LocalResources.GetString("VPTransparency") + ":\n" + LocalResources.GetString("VPTransparencyTooltip");

                Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportPlotStyleName", LocalResources.GetString("VPPlotStyle"), new TextPropertyPainter(mgr_.CurrentDatabase.PlotStyleMode), new PlotStylePropertyEditor()));
                Columns["ViewportPlotStyleName"].HeaderCell.ToolTipText = LocalResources.GetString("VPPlotStyle") + ":\n" + LocalResources.GetString("VPPlotStyleTooltip");
            }

            // Preview grids get no Description column.
            if (!preview)
            {
                Columns.Add(new LayerGridTextColumn(mgr_, "Description", LocalResources.GetString("Description"), new TextPropertyPainter(false)));
                Columns["Description"].HeaderCell.ToolTipText = LocalResources.GetString("Description") + ":\n" + LocalResources.GetString("DescriptionTooltip");
            }

            // The fill column has an empty header and a read-only editor; it takes up leftover
            // width and is pushed back to the last display position by OnMouseUp and
            // UpdateColumns.
            LayerGridBaseColumn fillColumn = new LayerGridBaseColumn(mgr_, "FillColumn", "", new FillColumnPropertyPainter(), new ReadOnlyPropertyEditor());
            fillColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            fillColumn.Resizable = DataGridViewTriState.False;
            fillColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            fillColumn.ReadOnly = true; // Make sure the fill column doesn't show a rollover text field
            // A minimum width of 2 keeps the column from being squeezed to zero width by the Fill
            // sizing.
            fillColumn.MinimumWidth = 2; // Make sure the fill-column never disappears
            Columns.Add(fillColumn);

            // The base overload is given the data source only after all columns exist; ListManager
            // is read straight after it.
            InitializeColumns(dataSource);

            // Reordering is switched off again by OnMouseDown while the fill column's header is
            // pressed and switched back on in OnMouseUp.
            AllowUserToOrderColumns = true;

            CellToolTipTextNeeded += new DataGridViewCellToolTipTextNeededEventHandler(this_CellToolTipTextNeeded);

            // The sort and reset hooks are attached only when the bound list is a LayerView; any
            // other list gets neither a default sort nor the name-based restore.
            LayerView view = ListManager.List as LayerView;

            if (view != null) 
            {
                // Setup sorting callbacks on the vewi if there's one
                view.BeforeSort += new EventHandler(layerView_BeforeSort);
                view.AfterSort += new EventHandler(layerView_AfterSort);
                view.BeforeResetView += new EventHandler(layerView_BeforeResetView);
                view.AfterResetView += new EventHandler(layerView_AfterResetView);

                // The default ascending Name sort is applied only when no sort property is stored,
                // read from Commands.Current in modal mode and from the manager otherwise, so an
                // existing sort choice is kept.
                if ((mgr_.Modal && (Commands.Current.SortProperty == null)) || (!mgr_.Modal && (mgr_.SortProperty == null)))
                    view.ApplySort(Props["Name"], ListSortDirection.Ascending);
            }

            // Transition the highlighting of the selected element when we change focus
            GotFocus += new EventHandler(LayerGrid_FocusChanged);
            LostFocus += new EventHandler(LayerGrid_FocusChanged);
        }

        /// <summary>
        /// Repaints the whole grid so the selected rows are redrawn in their focused or unfocused
        /// highlight.
        /// </summary>
        void LayerGrid_FocusChanged(object sender, EventArgs e)
        {
            Invalidate();
        }

        /// <summary>
        /// Makes the viewport columns match the database's TileMode without rebuilding the grid.
        /// Each add or remove is guarded by name, so calling it again with the same mode changes
        /// nothing. The columns added here get Programmatic sort mode, which lets header clicks
        /// sort them through OnColumnHeaderMouseClick.
        /// </summary>
        public void UpdateColumns(LayerViewManager mgr, ImageList imageList, bool preview)
        {
            if (!mgr.CurrentDatabase.TileMode)
            {
                // The new columns are built with the stored mgr_ rather than the mgr argument.
                if (!Columns.Contains("ViewportVisibilityCurrent"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportVisibilityCurrent", LocalResources.GetString("CurrentVPFreeze"), new IconPropertyPainter(imageList, 12, 13, 21), new TriStatePropertyEditor()));
                    Columns["ViewportVisibilityCurrent"].HeaderCell.ToolTipText = LocalResources.GetString("CurrentVPFreeze") + ":\n" + LocalResources.GetString("CurrentVPFreezeTooltip");
                    Columns["ViewportVisibilityCurrent"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                if (!Columns.Contains("ViewportColor"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportColor", LocalResources.GetString("VPColor"), new ColorPropertyPainter(imageList, 39), new ColorPropertyEditor()));
                    Columns["ViewportColor"].HeaderCell.ToolTipText = LocalResources.GetString("VPColor") + ":\n" + LocalResources.GetString("VPColorTooltip");
                    Columns["ViewportColor"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                if (!Columns.Contains("ViewportLinetypeName"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportLinetypeName", LocalResources.GetString("VPLinetype"), new TextPropertyPainter(false), new LinetypePropertyEditor(mgr_.LinetypeCache)));
                    Columns["ViewportLinetypeName"].HeaderCell.ToolTipText = LocalResources.GetString("VPLinetype") + ":\n" + LocalResources.GetString("VPLinetypeTooltip");
                    Columns["ViewportLinetypeName"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                if (!Columns.Contains("ViewportLineWeight"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportLineWeight", LocalResources.GetString("VPLineweight"), new LineWeightPropertyPainter(), new LineWeightPropertyEditor()));
                    Columns["ViewportLineWeight"].HeaderCell.ToolTipText = LocalResources.GetString("VPLineweight") + ":\n" + LocalResources.GetString("VPLineweightTooltip");
                    Columns["ViewportLineWeight"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                if (!Columns.Contains("ViewportTransparency"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportTransparency", LocalResources.GetString("VPTransparency"), new TextPropertyPainter(false), new TransparencyPropertyEditor()));
                    Columns["ViewportTransparency"].HeaderCell.ToolTipText = LocalResources.GetString("VPTransparency") + ":\n" + LocalResources.GetString("VPTransparencyTooltip");
                    Columns["ViewportTransparency"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                if (!Columns.Contains("ViewportPlotStyleName"))
                {
                    Columns.Add(new LayerGridBaseColumn(mgr_, "ViewportPlotStyleName", LocalResources.GetString("VPPlotStyle"), new TextPropertyPainter(mgr_.CurrentDatabase.PlotStyleMode), new PlotStylePropertyEditor()));
                    Columns["ViewportPlotStyleName"].HeaderCell.ToolTipText = LocalResources.GetString("VPPlotStyle") + ":\n" + LocalResources.GetString("VPPlotStyleTooltip");
                    Columns["ViewportPlotStyleName"].SortMode = DataGridViewColumnSortMode.Programmatic;
                }

                // Added columns take display positions after the fill column, so it is moved back
                // to the end; with 20 columns its DisplayIndex becomes 19.
                if (Columns.Contains("FillColumn"))
                    Columns["FillColumn"].DisplayIndex = ColumnCount - 1;
            }
            else
            {
                // Switching to TileMode removes whichever viewport columns are present; the fill
                // column keeps its place at the end.
                if (Columns.Contains("ViewportVisibilityCurrent"))
                    Columns.Remove("ViewportVisibilityCurrent");

                if (Columns.Contains("ViewportColor"))
                    Columns.Remove("ViewportColor");

                if (Columns.Contains("ViewportLinetypeName"))
                    Columns.Remove("ViewportLinetypeName");

                if (Columns.Contains("ViewportLineWeight"))
                    Columns.Remove("ViewportLineWeight");

                if (Columns.Contains("ViewportTransparency"))
                    Columns.Remove("ViewportTransparency");

                if (Columns.Contains("ViewportPlotStyleName"))
                    Columns.Remove("ViewportPlotStyleName");
            }
        }

        // This move-off-current business is necessary since in ReadOnly mode there's a bug in the grid that throws
        // and exception when selecting the row where the current cell/row is when clearing the selection

        private int prevCurrentColumnIndex_ = -1;
        /// <summary>
        /// Together with prevCurrentColumnIndex_, the row and column of the current cell recorded
        /// by layerView_BeforeResetView; -1 means not recorded.
        /// </summary>
        private int prevCurrentItemIndex_ = -1;

        /// <summary>
        /// Moves the current cell to the first row SelectedRows yields that is not the current row,
        /// in the same column, without clearing the selection. If the current row is the only
        /// selected row, or nothing is selected, the current cell stays where it is.
        /// </summary>
        public void MoveSelectionAwayFromCurrent()
        {
            foreach (DataGridViewRow selectedRow in SelectedRows)
            {
                if (selectedRow.Index != CurrentRowIndex)
                {
                    CurrentCellNoClear(selectedRow.Index, CurrentColumnIndex);
                    break;
                }
            }
        }

        /// <summary>
        /// Flips every row's selection, then moves the current cell onto a newly selected row when
        /// one exists. For example, with five rows and only row 1 selected and current, rows 0, 2,
        /// 3 and 4 end up selected and the current cell moves to one of them.
        /// </summary>
        public void InvertSelection()
        {
            foreach (DataGridViewRow row in Rows)
            {
                row.Selected = !row.Selected;
            }

            MoveSelectionAwayFromCurrent();
        }

        /// <summary>
        /// Records selected rows by record Name instead of by index, because a sort changes row
        /// positions. The scroll position is taken only if no earlier handler already recorded one.
        /// The selection is cleared at the end so the sort does not carry selection over by row
        /// index.
        /// </summary>
        public void SaveSelection()
        {
            if (selectedItems_ != null)
                return;

            if (prevFirstDisplayedRowIndex_ == -1)
                prevFirstDisplayedRowIndex_ = FirstDisplayedScrollingRowIndex;

            selectedItems_ = new StringCollection();

            foreach (DataGridViewRow selectedRow in SelectedRows)
            {
                // Each row index maps to the list entry at the same index, and its Name is cast to
                // string.
                string item = (string)((AbstractRecord)ListManager.List[selectedRow.Index]).Name;
                selectedItems_.Add(item);

                if (selectedRow.Index == CurrentRowIndex)
                    currentItem_ = item;
            }

            ClearSelection();
        }

        /// <summary>
        /// Walks rows in their new order and reselects each saved name, removing it from the set so
        /// the walk can stop once every name is found. For example, with saved names A and C, C
        /// current, and the new order C, B, A: row 0 is selected and made current, row 2 is
        /// selected, and the loop ends.
        /// </summary>
        public void RestoreSelection()
        {
            if (selectedItems_ == null)
                return;

            // Clears any selection the grid applied by itself during the sort before the saved one
            // is reapplied.
            ClearSelection();

            foreach (DataGridViewRow row in Rows)
            {
                if (selectedItems_.Count == 0)
                    break;

                string item = (string)((AbstractRecord)ListManager.List[row.Index]).Name;

                if (selectedItems_.Contains(item))
                {
                    row.Selected = true;
                    selectedItems_.Remove(item);
                }

                // The current-row check runs for every visited row, including the row that empties
                // the saved set, because the early exit is tested only at the top of the next
                // pass.
                if ((currentItem_ != null) && (string.Compare(currentItem_, item) == 0))
                {
                    CurrentCellNoClear(row.Index, CurrentColumnIndex);
                    currentItem_ = null;
                }
            }

            // Both fields are cleared even when some names were not found, so the next
            // SaveSelection starts a fresh snapshot.
            selectedItems_ = null;
            currentItem_ = null;

            // The saved scroll position is reapplied only if it is still a valid row index, since
            // the row count may have changed.
            if ((prevFirstDisplayedRowIndex_ >= 0) && (prevFirstDisplayedRowIndex_ < RowCount))
                this.FirstDisplayedScrollingRowIndex = prevFirstDisplayedRowIndex_;

            prevFirstDisplayedRowIndex_ = -1;
        }

        // Explicitly set the current layer. Useful since double clicking the color or linetype columns replaces the DataGridView's default behavior 
        // of putting the current cell into edit mode since for those two column types a cell won't go into edit mode unless the edit button is clicked

        internal void SetCurrentLayer()
        {
            // Refuses to work on a multi-row selection. For a single row it skips layers that are
            // already current, rejects frozen, erased or dependent layers with a mode-specific
            // message, and asks before making an off layer current.
            if (SelectedRows.Count > 1)
            {
                mgr_.ShowMessage(LocalResources.GetString("IDS_LAYER_CURRENT_INVALID_TITLE"), LocalResources.GetString("IDS_NOM_LAYER_CURRENT_MULTIPLE"), "");
                return;
            }

            // If the double click target is a row, set it as current

            if ((CurrentRowIndex >= 0))
            {
                // The current row is looked up in the manager's CurrentView; rows that are not
                // LayerRecord, such as filters, are ignored.
                LayerRecord layer = mgr_.CurrentView[CurrentRowIndex] as LayerRecord;

                if (layer != null)
                {
                    if (mgr_.CurrentLayer != layer)
                    {
                        if (((bool)layer.IsFrozen) || layer.IsErased || layer.IsDependent)
                        {
                            if (bModal_)
                                mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCannotMakeCurrentModal);
                            else
                                mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCannotMakeCurrentModalless);
                        }
                        else
                        {
                            if (!(bool)layer.IsOn)
                            {
                                // Answering Yes turns the layer on, directly in modal mode or
                                // through the immediate record otherwise. Any other answer leaves
                                // it off, but the layer is still made current below.
                                if (DialogResult.Yes == mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCurrentLayerOff))
                                {
                                    if (mgr_.Modal)
                                        layer.IsOn = true;
                                    else
                                    {
                                        LayerRecordImmediate li = (LayerRecordImmediate)layer;

                                        if (li != null)
                                            li.IsOn = true;
                                    }
                                }
                            }

                            // The manager's current layer is set whatever the answer to the
                            // off-layer question was.
                            mgr_.CurrentLayer = layer;

                            // In modeless mode the change is also sent as commands tagged with the
                            // control's LayerMgrCtrlId; each Send goes out separately.
                            if (!mgr_.Modal)
                            {
                                CommandPiper cmds = new CommandPiper(lmc_.LayerMgrCtrlId, false);
                                cmds.LayerCurrent((string)layer.Name);
                                cmds.Send();

                                // This second command runs only when the layer was left off, that
                                // is, when the user did not answer Yes above.
                                if (!(bool)layer.IsOn)
                                {
                                    cmds.LayerOffCurrent((string)layer.Name);
                                    cmds.Send();
                                }
                            }
                        }
                    }
                }
            }
        }


        /* Intercepting this event allows us to override the default double-click behavior of trying to enter edit mode
         * on the cell under the cursor, which doesn't work for combobox or colorpickupeditor since drop down or chooser
         * must be shown before they do anything sane.
         */

        protected override void OnDoubleClick(EventArgs e)
        {
            // The hit test uses the mouse position at the time of the event, converted to client
            // coordinates, because EventArgs carries no point.
            HitTestInfo ht = HitTest(PointToClient(Control.MousePosition));

            if (ht.Type == DataGridViewHitTestType.Cell)
            {
                // Column indices 0 and 1 are the status and name columns by creation order;
                // double-clicking them makes the layer current instead of opening an editor,
                // unless an edit is already running.
                if ((ht.ColumnIndex < 2) && !IsCurrentCellInEditMode)
                {
                    SetCurrentLayer();
                    return;
                }
            }

            base.OnDoubleClick(e);
        }

        /// <summary>
        /// Column index under the last mouse press; OnMouseUp uses it after a header drag and
        /// resets it to -1.
        /// </summary>
        private int mouseDownOnColumnIndex_ = -1;

        protected override void OnColumnHeaderMouseClick(DataGridViewCellMouseEventArgs e)
        {
            // SelectedRows will be updated in the base class, no need to worry about it here

            if ((e.Button == MouseButtons.Left) && (RowCount > 1) && (Columns[e.ColumnIndex].SortMode != DataGridViewColumnSortMode.NotSortable))
            {
                // Only left clicks on a sortable column header with more than one row sort here;
                // all clicks still reach the base handler at the end.
                ListSortDirection sortOrder = ListSortDirection.Ascending;

                // The new direction is the opposite of the stored one, not of the clicked column's
                // own glyph. If the last sort was ascending, clicking a different column therefore
                // sorts that column descending first.
                if (mgr_.Modal)
                    sortOrder = Commands.Current.SortDirection;
                else
                    sortOrder = mgr_.SortDirection;

                SortOrder newSortOrder = SortOrder.None;

                if (sortOrder == ListSortDirection.Ascending)
                {
                    sortOrder = ListSortDirection.Descending;
                    newSortOrder = SortOrder.Descending;
                }
                else if (sortOrder == ListSortDirection.Descending)
                {
                    sortOrder = ListSortDirection.Ascending;
                    newSortOrder = SortOrder.Ascending;
                }

                // The property descriptor is looked up in Props by the column's DataPropertyName,
                // so every sortable column's name must exist there.
                LayerView lv = ListManager.List as LayerView;

                string columnName = Columns[e.ColumnIndex].DataPropertyName;
                lv.ApplySort(Props[columnName], sortOrder);

                Invalidate();

                // Only the clicked column keeps a sort glyph; all others are reset to None.
                foreach (DataGridViewColumn oCol in Columns)
                {
                    oCol.HeaderCell.SortGlyphDirection = SortOrder.None;
                }

                Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = newSortOrder;
            }

            base.OnColumnHeaderMouseClick(e);
        }

        protected override void OnEditingControlShowing(DataGridViewEditingControlShowingEventArgs e)
        {
            ((LayerGridBaseColumn)CurrentColumn).EditingControlShowing();

            // The column's EditingControlShowing runs before the base raises the event, so the
            // column has prepared the control before other listeners see it; the cast requires the
            // current column to be a LayerGridBaseColumn.
            base.OnEditingControlShowing(e);
        }

        private bool dragBoxFromMouseDown_ = false;
        private bool selectBoxFromMouseDown_ = false;
        /// <summary>
        /// Area around the press point in the first two columns; moving the mouse outside it with
        /// the left button down starts a drag of the selected records. Empty means no drag is
        /// armed.
        /// </summary>
        private Rectangle dragBox_ = new Rectangle();
        /// <summary>
        /// Anchor corner of the rubber-band selection; Point.Empty means no anchor has been set.
        /// </summary>
        private Point selectBox0_ = new Point();
        /// <summary>
        /// Set when the left button is pressed on a column header, so OnMouseUp handles it as a
        /// column reorder rather than a cell click.
        /// </summary>
        private bool mouseDownOnColumnHeader_ = false;

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // While a cell editor is open, presses are ignored completely, including the base
            // handling, so the editor is not disturbed.
            if (IsCurrentCellInEditMode)
                return;

            HitTestInfo oHitTest = HitTest(e.X, e.Y);
            // Saved for every press, even on headers, so OnMouseUp can find the column that was
            // dragged.
            mouseDownOnColumnIndex_ = oHitTest.ColumnIndex;

            // Any left press outside a header can start a rubber-band selection.
            if (oHitTest.Type != DataGridViewHitTestType.ColumnHeader)
            {
                if (e.Button == MouseButtons.Left)
                    selectBox0_ = new Point(e.X, e.Y);
            }

            mouseDownOnColumnHeader_ = false;

            if (e.Button == MouseButtons.Left && oHitTest.Type == DataGridViewHitTestType.ColumnHeader)
            {
                mouseDownOnColumnHeader_ = true;

                // Pressing the fill column's header turns column reordering off, so that column
                // cannot be dragged; OnMouseUp turns it back on.
                if (Columns[oHitTest.ColumnIndex].AutoSizeMode == DataGridViewAutoSizeColumnMode.Fill)
                    AllowUserToOrderColumns = false;
            }

            int colIndex = oHitTest.ColumnIndex;
            int rowIndex = oHitTest.RowIndex;

            if (oHitTest.Type == DataGridViewHitTestType.Cell)
            {
                if (e.Button == MouseButtons.Left)
                {
                    // Prepare the dragBox_ so it's ready to handle drags that originate anywhere in a cell of row 0 (the center of the box is the cell under the cursor)

                    if (colIndex < 2)
                    {
                        // The box is centred on the press point and has the system drag size. With
                        // a 4×4 DragSize and a press at (100, 50), it covers (98, 48) to (102,
                        // 54).
                        Size dragSize = SystemInformation.DragSize;
                        int cbox0 = e.X - dragSize.Width / 2;
                        int rbox0 = e.Y - dragSize.Height / 2;
                        this.dragBox_ = new Rectangle(new Point(cbox0, rbox0), dragSize);
                    }

                    bool shiftPressed = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
                    bool ctrlPressed = ((Control.ModifierKeys & Keys.Control) == Keys.Control);

                    // Handle adding between current and this mouse click
                    if (shiftPressed)
                    {
                        // Shift selects every row between the clicked row and the current row,
                        // inclusive, and returns without calling the base, so the current cell
                        // does not move. With current row 3 and a click on row 7, rows 3 to 7 are
                        // selected.
                        ClearSelection();

                        int idx0 = Math.Min(rowIndex, CurrentRowIndex);
                        int idx1 = Math.Max(rowIndex, CurrentRowIndex);

                        for (int i = idx0; i <= idx1; i++)
                        {
                            Rows[i].Selected = true;
                        }

                        return;
                    }


                    if (ctrlPressed)
                    {
                        // Ctrl toggles only the clicked row. If that deselects the current row,
                        // the current cell moves onto another selected row, and if nothing is left
                        // selected the current row is reselected so the selection is never empty.
                        Rows[rowIndex].Selected = !Rows[rowIndex].Selected;

                        if ((rowIndex == CurrentRowIndex) && !Rows[rowIndex].Selected)
                            MoveSelectionAwayFromCurrent();

                        if (SelectedRows.Count == 0)
                            CurrentRow.Selected = true;

                        return;
                    }

                    // If all other further processing is handled

                    LayerGridBaseColumn col = Columns[colIndex] as LayerGridBaseColumn;

                    // give special handling to the column if it provides it

                    if (col.OnMouseDown(e, ListManager, rowIndex))
                        return;

                    // if previously selected AND are simply trying to cancel the selection, queue it for processing on the mouse up (if its a drag then we want to allow it)

                    if ((Rows[rowIndex].Selected == true))
                        return;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    // Right-clicking an unselected row makes it current, and assigning CurrentCell
                    // drops the other selected rows. Right-clicking a selected row moves the
                    // current cell there but keeps the multi-selection for the context menu.
                    if (!Rows[rowIndex].Selected)
                        CurrentCell = this[colIndex, rowIndex];
                    else
                        CurrentCellNoClear(rowIndex, colIndex);
                }
            }
            else if (oHitTest.Type == DataGridViewHitTestType.None)
            {
                // A press on empty grid space leaves only the current row selected.
                ClearSelection();

                if (CurrentRow != null)
                    CurrentRow.Selected = true;
            }

            // Reached only by presses not consumed above; left presses on an already selected row
            // returned earlier, so a multi-selection survives until OnMouseUp or a drag decides
            // what happens.
            base.OnMouseDown(e);
        }

        // For the case of clicking on the grid we don't want to enter the default edit mode of the cell under the mouse
        // even if its the clicking column for the layer on/off, color, or linetype field (although maybe it would
        // be a good idea for those fields)
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releases arriving while editing, or when this control does not hold mouse capture,
            // are ignored.
            if (IsCurrentCellInEditMode)
                return;

            // Capture shows that the matching press happened on this grid, so stray releases after
            // a drag or dialog are ignored.
            if (!Capture)
                return;

            // This will show the "unable to modify" message 

            if (lmc_.CheckIfBlockedAndShowUnableToModifyWarning(true))
                return;

            // From here on the drag box and rubber-band anchor are cleared, so the next press
            // starts fresh.
            selectBox0_ = Point.Empty;
            dragBox_ = Rectangle.Empty;

            // If a rubber band was drawn, the release only ends that selection and does not count
            // as a click on a cell.
            bool wasEmpty = selectRect_.IsEmpty;
            SelectRectangle = Rectangle.Empty;

            // The context menu opens at the release point for right clicks.
            if (e.Button == MouseButtons.Right)
            {
                if (ContextMenu != null)
                    ContextMenu.Show(this, new Point(e.X, e.Y));
            }

            HitTestInfo oHitTest = HitTest(e.X, e.Y);

            if (e.Button == MouseButtons.Left)
            {
                // Plain left clicks (no rubber band, no header press, no Ctrl or Shift) make the
                // cell under the mouse current.
                if (wasEmpty)
                {
                    if (!mouseDownOnColumnHeader_)
                    {
                        bool ctrlPressed = ((Control.ModifierKeys & Keys.Control) == Keys.Control);
                        bool shiftPressed = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);

                        if ((oHitTest.Type == DataGridViewHitTestType.Cell) && (!ctrlPressed && !shiftPressed))
                        {
                            int colIndex = oHitTest.ColumnIndex;
                            int rowIndex = oHitTest.RowIndex;

                            // Releasing on the status or name column while several rows are
                            // selected collapses the selection to that row, because assigning
                            // CurrentCell clears the other rows.
                            if ((colIndex < 2) && (SelectedRows.Count > 1))
                            {
                                CurrentCell = this[colIndex, rowIndex];
                                return;
                            }

                            // Otherwise the current cell moves without dropping the selection, so
                            // a click on a value column of a multi-selection can edit all selected
                            // rows through EditValue.
                            CurrentCellNoClear(rowIndex, colIndex);

                            LayerGridBaseColumn col = Columns[colIndex] as LayerGridBaseColumn;

                            // give special handling to the column if it provides it

                            if (col.OnMouseUp(e, ListManager, rowIndex))
                                return;

                            // A single click on any non-text column opens its value editor at once
                            // unless the column's OnMouseUp consumed the click; text columns wait
                            // for F2 or the grid's own edit start.
                            if (!(col is LayerGridTextColumn))
                                EditValue(col, rowIndex);
                        }
                    }
                }
            }

            base.OnMouseUp(e);

            // Make sure the fill column is always the right most column and disable column reodering while reordered column is the fill column

            if (mouseDownOnColumnHeader_)
            {
                // After the base has applied a header drag, the fill column is forced back to the
                // last display position, whichever column was moved.
                DataGridViewColumn oFillColumn = Columns["FillColumn"];

                if (oFillColumn.DisplayIndex != (ColumnCount - 1))
                    oFillColumn.DisplayIndex = (ColumnCount - 1);

                // Restores the reordering that OnMouseDown turned off for a press on the fill
                // column's header.
                if (!AllowUserToOrderColumns)
                    AllowUserToOrderColumns = true;

                // If a frozen column follows the pressed column in display order, the pressed
                // column moves one display position to the right.
                if (!Columns[mouseDownOnColumnIndex_].Frozen)
                {
                    DataGridViewColumn oNextColumn = Columns.GetNextColumn(Columns[mouseDownOnColumnIndex_], DataGridViewElementStates.Frozen, DataGridViewElementStates.None);

                    if (oNextColumn != null)
                        Columns[mouseDownOnColumnIndex_].DisplayIndex = Columns[mouseDownOnColumnIndex_].DisplayIndex + 1;
                }
            }

            // Reset so the next press starts with no header or column recorded.
            mouseDownOnColumnHeader_ = false;
            mouseDownOnColumnIndex_ = -1;
            // Any completed left or right release that got this far marks the layout as needing to
            // be saved.
            lmc_.PersistenceDirty = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Sometimes we get this event without a mouse down before we're done loading the xml file. Bail if we don't haev a view
            
            if (mgr_.CurrentView == null)
                return;

            // The base runs before the custom drag and rubber-band logic, so its own mouse-move
            // handling always happens first.
            base.OnMouseMove(e);

            if (e.Button == MouseButtons.Left)
            {
                // Leaving the drag box starts a drag-and-drop of the selected records as an
                // ArrayList, in SelectedRows order, with the Move effect. The box is emptied
                // afterwards so one gesture starts only one drag.
                if ((!dragBox_.IsEmpty) && (!dragBox_.Contains(e.X, e.Y)))
                {
                    ArrayList selItems = new ArrayList();

                    // populate list with SelectedItems
                    foreach (DataGridViewRow selectedRow in SelectedRows)
                    {
                        object item = ListManager.List[selectedRow.Index];
                        selItems.Add(item);
                    }

                    if (selItems.Count > 0)
                    {
                        DoDragDrop(selItems, DragDropEffects.Move);
                        dragBox_ = Rectangle.Empty;

                        return;
                    }
                }
                else
                {
                    // Without a rubber-band anchor, such as after a header press or a finished
                    // drag, the move does nothing more.
                    if (selectBox0_.IsEmpty)
                        return;

                    // The anchor and pointer are ordered into a normalized rectangle. With the
                    // anchor at (40, 30) and the pointer at (20, 90), the rectangle runs from (20,
                    // 30) to (40, 90).
                    int l = selectBox0_.X > e.X ? e.X : selectBox0_.X;
                    int r = selectBox0_.X > e.X ? selectBox0_.X : e.X;

                    int t = selectBox0_.Y > e.Y ? e.Y : selectBox0_.Y;
                    int b = selectBox0_.Y > e.Y ? selectBox0_.Y : e.Y;

                    Rectangle rectSel = Rectangle.FromLTRB(l, t, r, b);

                    // A rectangle counts only once it is wider or taller than 5 pixels, so small
                    // jitter during a click does not select rows.
                    if ((rectSel.Width <= 5) && (rectSel.Height <= 5))
                        return;

                    // Assigning the property repaints both the old and the new outline; it is
                    // skipped when the rectangle has not changed.
                    if (rectSel != selectRect_)
                        SelectRectangle = rectSel;

                    // The rubber band selects rows only when its top-left corner is over a cell.
                    HitTestInfo oHitTest = HitTest(rectSel.Location);

                    if (oHitTest.Type != DataGridViewHitTestType.Cell)
                        return;

                    int minRow = oHitTest.RowIndex;
                    int maxRow = -1;

                    // If the bottom-right corner is past the last row (hit type None), the range
                    // runs to the last row; over headers or scroll bars maxRow stays -1 and the
                    // selection is left alone.
                    oHitTest = HitTest(rectSel.Right, rectSel.Bottom);

                    if (oHitTest.Type == DataGridViewHitTestType.Cell)
                        maxRow = oHitTest.RowIndex;
                    else if (oHitTest.Type == DataGridViewHitTestType.None)
                        maxRow = RowCount - 1;

                    if (maxRow >= 0)
                    {
                        ClearSelection();

                        for (int rowIndex = minRow; rowIndex <= maxRow; rowIndex++)
                            Rows[rowIndex].Selected = true;

                        // If the current row is outside the new range, the current cell moves onto
                        // a selected row.
                        if ((CurrentRow == null) || !CurrentRow.Selected)
                            MoveSelectionAwayFromCurrent();
                    }
                }
            }
        }

        /// <summary>
        /// Rectangle of the rubber band in client coordinates; empty when no band is shown. OnPaint
        /// draws it, and OnMouseUp clears it.
        /// </summary>
        private Rectangle selectRect_ = new Rectangle();

        protected Rectangle SelectRectangle
        {
            get { return selectRect_; }
            set
            {
                // Invalidates the union of the old and new rectangles, grown by 2 pixels on each
                // side, so the old outline is erased and the new one drawn. Old (10, 10, 20, 20)
                // and new (10, 10, 30, 25) give the area (8, 8, 34, 29).
                Rectangle combinedRect = Rectangle.Union(selectRect_, value);

                if (!combinedRect.IsEmpty)
                {
                    combinedRect.Inflate(new Size(2, 2));
                    Invalidate(combinedRect);
                }

                // The field is updated after the invalidation is queued; the repaint reads the new
                // value.
                selectRect_ = value;
            }
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            // Painting is skipped entirely until the manager and control are set, and while the
            // manager is invalidated or the control is loading its configuration, so stale rows
            // are never drawn.
            if ((mgr_ == null) || mgr_.IsInvalidated || (lmc_ == null) || lmc_.IsConfiguringFromRegistry)
                return;

            base.OnPaint(pe);

            if (!selectRect_.IsEmpty)
            {
                // Five points, the last repeating the first, close the outline; it is drawn over
                // the rows after the base paint.
                Point[] points = new Point[5];
                points[0] = new Point(selectRect_.Left, selectRect_.Top);
                points[1] = new Point(selectRect_.Left, selectRect_.Bottom);
                points[2] = new Point(selectRect_.Right, selectRect_.Bottom);
                points[3] = new Point(selectRect_.Right, selectRect_.Top);
                points[4] = new Point(selectRect_.Left, selectRect_.Top);

                pe.Graphics.DrawPolygon(Pens.Black, points);
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // F2 or space bar as editing key should also work only in case when cell is in the edit mode

            if (CurrentCell == null || IsCurrentCellInEditMode)
                return base.ProcessCmdKey(ref msg, keyData);

            // This part runs only when a current cell exists and no editor is open; otherwise keys
            // go straight to the base grid.
            bool bHandled = true;

            try
            {
                // Errors are cleared before and, in the finally block, after key handling, so
                // messages from one key press do not carry over to the next.
                mgr_.ClearErrors();

                LayerGridBaseColumn col = CurrentColumn as LayerGridBaseColumn;

                // Return on the Name column triggers the new-layer menu item, if enabled, and is
                // always consumed. The exact comparison means Return with modifiers falls through.
                if ((keyData == Keys.Return) && (lmc_ != null) && (col != null) && (string.Compare(col.DataPropertyName, "Name") == 0))
                {
                    if (lmc_.ID_MENUITEM_LISTCTX_NEWLAYER.Enabled)
                        lmc_.ID_MENUITEM_LISTCTX_NEWLAYER.PerformClick();

                    return true;
                }

                // Only the key code is compared, so Delete with any modifier triggers the
                // delete-layer menu item when it is enabled.
                if ((lmc_ != null) && ((keyData & Keys.KeyCode) == Keys.Delete))
                {
                    if (lmc_.ID_MENUITEM_LISTCTX_DELETELAYER.Enabled)
                        lmc_.ID_MENUITEM_LISTCTX_DELETELAYER.PerformClick();

                    return true;
                }

                // Ctrl+A selects all rows and still continues to the base handling below.
                if (((Control.ModifierKeys & Keys.Control) == Keys.Control) && ((keyData & Keys.KeyCode) == Keys.A))
                {
                    SelectAll();
                }

                // F2 never reaches the base grid, so its own F2 edit start cannot run; Space
                // reaches the custom edit below only if the base did not handle it.
                if (keyData != Keys.F2)
                    bHandled = base.ProcessCmdKey(ref msg, keyData);

                // A blocked control shows its warning and the key is reported as unhandled. Text
                // columns open the inline editor; other columns open their value editor through
                // EditValue for the current row.
                if ((keyData == Keys.F2) || (!bHandled && (keyData == Keys.Space)))
                {
                    // If we're blocked barf appropriately

                    if (lmc_.CheckIfBlockedAndShowUnableToModifyWarning(false))
                        return false;

                    // Enter edit mode

                    if (col is LayerGridTextColumn)
                        BeginEdit(false);
                    else
                        EditValue(col, CurrentRowIndex);
                }
            }
            finally
            {
                mgr_.ClearErrors();
            }

            // For F2 this stays true, because the base was never asked.
            return bHandled;
        }

        /// <summary>
        /// One-shot timer that clears the type-ahead prefix after a pause in typing.
        /// </summary>
        Timer charTimer_ = new Timer();

        /// <summary>
        /// Stopping the timer after the reset means the next keystroke starts a new prefix.
        /// </summary>
        private void charTimer__Tick(object sender, System.EventArgs e)
        {
            findString_ = "";
            charTimer_.Enabled = false;
        }

        /// <summary>
        /// Characters typed so far for the type-ahead search in record names.
        /// </summary>
        private string findString_ = "";

        // The default implementation of this doesn't alway do the same thing like it does if you type
        // in -gridview- treeviews on the left pane

        protected override bool IsInputChar(char charCode)
        {
            // Type-ahead runs only with no modifier keys held, so Shift-typed characters go
            // straight to the base check.
            if (Control.ModifierKeys == Keys.None)
            {
                // Restarting the timer on each keystroke means the prefix is cleared only once no
                // key has been pressed for the interval.
                charTimer_.Stop();
                charTimer_.Start();
                charTimer_.Interval = 1000;
                // Unsubscribing before subscribing keeps exactly one Tick handler, however many
                // keys are typed.
                charTimer_.Tick -= new System.EventHandler(charTimer__Tick);
                charTimer_.Tick += new System.EventHandler(charTimer__Tick);

                IList dataEntries = ListManager.List;

                charCode = char.ToLower(charCode);
                int startIndex = CurrentRowIndex;
                int endIndex = dataEntries.Count;

                // Typing the same single character again does not grow the prefix; it steps to the
                // next record starting with that character. Typing "a" then "b" builds "ab".
                if ((findString_.Length != 1) || (findString_[0] != charCode))
                {
                    findString_ = findString_ + charCode;
                }

                // A one-character prefix starts searching after the current row, so repeated
                // presses cycle through matches; longer prefixes start at the current row, so it
                // stays put if it still matches.
                if (findString_.Length == 1)
                {
                    startIndex = CurrentRowIndex + 1;
                }

                // Two passes wrap the search: from startIndex to the end, then from 0 up to
                // startIndex. With 10 rows, current row 6 and prefix "w", rows 7 to 9 are
                // searched, then 0 to 6.
                for (int iPass = 0; iPass < 2; iPass++)
                {
                    for (int i = startIndex; i < endIndex; i++)
                    {
                        if ((i < dataEntries.Count) && (i >= 0))
                        {
                            string testedVal = (string)((AbstractRecord)dataEntries[i]).Name;

                            // The comparison is case-insensitive and covers only the prefix's
                            // length of each Name.
                            if (string.Compare(testedVal, 0, findString_, 0, findString_.Length, true) == 0)
                            {
                                // A match moves the current cell in the same column, but only if a
                                // current row exists; the character is reported as handled either
                                // way.
                                if ((CurrentRowIndex != i) && (CurrentRowIndex >= 0))
                                {
                                    this.CurrentCell = this[CurrentColumnIndex, i];
                                }

                                return true;
                            }
                        }
                    }

                    // Rows before startIndex are searched in the second pass.
                    endIndex = startIndex;
                    startIndex = 0;
                }
            }

            // With no match, or with modifiers held, the base decides whether the character is
            // input.
            return base.IsInputChar(charCode);
        }

        /// <summary>
        /// Event data for the Show/Hide editing cell event
        /// </summary>
        internal class VisibleChangedEventArgs : EventArgs
        {
            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="visible"></param>
            public VisibleChangedEventArgs(bool visible)
            {
                // Carries whether the inline editor is now visible: true after a cell edit begins,
                // false after it ends.
                bCurVisible_ = visible;
            }

            private bool bCurVisible_;

            /// <summary>
            /// Current EditingControl Visible
            /// </summary>
            public bool CurrentVisible
            {
                get { return bCurVisible_; }
            }
        }

        #region Inline Editing Logic

        /// <summary>
        /// True between OnCellBeginEdit and the end or cancel of that edit.
        /// </summary>
        private bool bIsInEdit = false;
        internal bool InEdit
        {
            get { return bIsInEdit; }
        }

        /// <summary>
        /// Call this function to put the grid into the edit mode of the current cell
        /// </summary>
        public override bool BeginEdit(bool selectAll)
        {
            // The column's PreEdit can veto the edit, and base.BeginEdit is not called then; the
            // cast requires the current column to be a LayerGridBaseColumn.
            return (((LayerGridBaseColumn)CurrentColumn).PreEdit(ListManager, CurrentRowIndex) && base.BeginEdit(selectAll));
        }

        /// <summary>
        /// Hides the grid's EndEdit with one that ends an edit only for text columns that pass
        /// Validate. For every other case it refocuses the open editor and returns false, leaving
        /// the edit open.
        /// </summary>
        public bool EndEdit()
        {
            if ((CurrentColumn != null) && (CurrentColumn is LayerGridTextColumn) && ((LayerGridBaseColumn)CurrentColumn).Validate())
            {
                // In this mode a commit makes a new layer from the typed text and keeps the editor
                // open, with its text reset to the column's current value and fully selected,
                // ready for the next name.
                if (lmc_.bCommaNewLayer)
                {

                    LayerGridTextColumn textColumn = CurrentColumn as LayerGridTextColumn;
                    if (textColumn == null || textColumn.TextEditor == null)
                    {
                        return base.EndEdit();
                    }

                    lmc_.MakeNewLayer(textColumn.TextEditor.Text, false);
                    textColumn.TextEditor.Text = textColumn.CurrentValue.ToString();
                    textColumn.TextEditor.SelectAll();
                    return true;
                }

                return base.EndEdit();
            }
            else
            {
                // Returning focus to the editor keeps the user in the failed edit instead of
                // dropping the typed text.
                if (EditingControl != null)
                    EditingControl.Focus();

                return false;
            }
        }

        /// <summary>
        /// The flag is cleared before the base cancels, so it is false even if the base refuses to
        /// cancel.
        /// </summary>
        public bool CancelEdit()
        {
            bIsInEdit = false;
            return base.CancelEdit();
        }

        /// <summary>
        /// This event is fired  after the editing control is hidden or show
        /// </summary>
        public event EventHandler<VisibleChangedEventArgs> EditingControlVisibleChanged;

        /// <summary>
        /// Overrided function when cell enter into editing mode
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellBeginEdit(DataGridViewCellCancelEventArgs e)
        {
            ((LayerGridBaseColumn)Columns[e.ColumnIndex]).Edit(ListManager, e.RowIndex);

            // The column's Edit runs before the base so the column can load the value before the
            // grid raises CellBeginEdit to listeners.
            base.OnCellBeginEdit(e);

            // Set after the base, so listeners of EditingControlVisibleChanged see the editor as
            // shown.
            bIsInEdit = true;

            if (EditingControlVisibleChanged != null)
                EditingControlVisibleChanged(this, new VisibleChangedEventArgs(bIsInEdit));
        }

        /// <summary>
        /// Overrided function when cell end edit mode
        /// </summary>
        /// <param name="e"></param>
        protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
        {
            LayerGridBaseColumn col = Columns[e.ColumnIndex] as LayerGridBaseColumn;

            // The column hides its editor, then commits the value, both before the base raises
            // CellEndEdit, so listeners see the committed value.
            col.EditingControlHiding();
            col.Commit();

            base.OnCellEndEdit(e);

            bIsInEdit = false;

            if (EditingControlVisibleChanged != null)
                EditingControlVisibleChanged(this, new VisibleChangedEventArgs(bIsInEdit));
        }
        #endregion

        /// <summary>
        /// Supplies cell tooltips. In layout mode the status cell of a layer with viewport
        /// overrides lists those overrides; any other cell shows its full text only when that text
        /// does not fit.
        /// </summary>
        private void this_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            // Header cells (index -1) and calls before InitializeColumns get no tooltip.
            if ((e.RowIndex < 0) || (e.ColumnIndex < 0) || (mgr_ == null))
                return;

            LayerGridBaseColumn col = Columns[e.ColumnIndex] as LayerGridBaseColumn;

            // Only reached outside TileMode, for the status column of a LayerRecord; any other
            // cell uses the truncation tooltip in the else branch.
            if (!mgr_.CurrentDatabase.TileMode && (string.Compare(col.DataPropertyName, "IsUsed") == 0) && (ListManager.List[e.RowIndex] is LayerRecord))
            {
                LayerRecord lrec = ListManager.List[e.RowIndex] as LayerRecord;
                string layerNameText = lrec.Name as string;

                // Display the layer name
                string toolTipText = string.Format(LocalResources.GetString("VPLayerNameToolTipFormat"), layerNameText);

                string overColName = null;
                string overFormatString = null;

                // Add the display of the override properties
                if (lrec.ViewportColorIsOverride)
                {
                    overColName = "Color";
                    overFormatString = "VPColorToolTipFormat";
                    // Each override adds one formatted segment with the base and viewport values.
                    // If GenViewportToolTipText returns null, such as when a viewport column is
                    // missing, string concatenation adds nothing.
                    toolTipText = toolTipText + GenViewportToolTipText(overColName, e.RowIndex, overFormatString);
                }

                if (lrec.ViewportLinetypeNameIsOverride)
                {
                    overColName = "LinetypeName";
                    overFormatString = "VPLinetypeNameToolTipFormat";
                    toolTipText = toolTipText + GenViewportToolTipText(overColName, e.RowIndex, overFormatString);
                }

                if (lrec.ViewportLineWeightIsOverride)
                {
                    overColName = "LineWeight";
                    overFormatString = "VPLineWeightToolTipFormat";
                    toolTipText = toolTipText + GenViewportToolTipText(overColName, e.RowIndex, overFormatString);
                }

                if (lrec.ViewportTransparencyIsOverride)
                {
                    overColName = "Transparency";
                    overFormatString = "VPTransparencyToolTipFormat";
                    toolTipText = toolTipText + GenViewportToolTipText(overColName, e.RowIndex, overFormatString);
                }

                if (lrec.ViewportPlotStyleNameIsOverride)
                {
                    overColName = "PlotStyleName";
                    overFormatString = "VPPlotStyleNameToolTipFormat";
                    toolTipText = toolTipText + GenViewportToolTipText(overColName, e.RowIndex, overFormatString);
                }

                // Nothing is assigned when the layer has no override, so such status cells show no
                // tooltip, not even the truncation one.
                if (lrec.IsOverride)
                {
                    e.ToolTipText = toolTipText;
                    return;
                }
            }
            else
            {
                // The cell is measured with the grid's DefaultCellStyle font on a temporary
                // Graphics, which the using block disposes.
                Rectangle cellBounds = GetCellBounds(this[e.ColumnIndex, e.RowIndex], false);

                using (Graphics g = this.CreateGraphics())
                {
                    Font fnt = DefaultCellStyle.Font;

                    Size measuredTextSize = col.MeasureItem(ListManager, e.RowIndex, g, cellBounds, fnt);

                    // Padding of 4 for the current cell and 2 otherwise is added to the measured
                    // width. A text measuring 96 in a 98-pixel current cell becomes 100 and gets a
                    // tooltip; the same cell not current becomes 98 and gets none.
                    measuredTextSize.Width += (CurrentCell == this[e.ColumnIndex, e.RowIndex]) ? 4 : 2;

                    // if we're too small show the entire text in a tooltip

                    e.ToolTipText = (measuredTextSize.Width <= cellBounds.Width) ? null : col.GetText(ListManager, e.RowIndex);
                }
            }
        }

        /// <summary>
        /// Together with layerView_AfterSort, wraps each sort of the view so the selection follows
        /// records by name.
        /// </summary>
        private void layerView_BeforeSort(object sender, EventArgs e)
        {
            SaveSelection();
        }

        private void layerView_AfterSort(object sender, EventArgs e)
        {
            RestoreSelection();
        }

        /// <summary>
        /// Name of the record that was current before a view reset; null once the after-reset
        /// handler has used it.
        /// </summary>
        private string prevCurrentItem_;

        /// <summary>
        /// Records the current record's name, its row and column, and the scroll position before
        /// the view is reset. Preview grids record nothing. If there is no current row, no new
        /// values are stored.
        /// </summary>
        private void layerView_BeforeResetView(object sender, EventArgs e)
        {
            if (preview_)
                return;

            if (CurrentRowIndex > -1)
            {
                object item = ListManager.List[CurrentRowIndex];

                // A null entry at the current row clears all saved markers, so the after-reset
                // handler falls back to doing nothing except reselecting the current row.
                if (item == null)
                {
                    prevCurrentItem_ = "";
                    prevCurrentItemIndex_ = -1;
                    prevCurrentColumnIndex_ = -1;
                    prevFirstDisplayedRowIndex_ = -1;
                    return;
                }

                prevCurrentItem_ = (string)((AbstractRecord)item).Name;
                prevCurrentItemIndex_ = CurrentRowIndex;
                prevCurrentColumnIndex_ = CurrentColumnIndex;
                prevFirstDisplayedRowIndex_ = FirstDisplayedScrollingRowIndex;
            }
        }

        /// <summary>
        /// Preview grids end up with no selection and no current cell. Other grids put the current
        /// cell back on the same record by name, in the same column.
        /// </summary>
        private void layerView_AfterResetView(object sender, EventArgs e)
        {
            if (preview_)
            {
                ClearSelection();
                CurrentCell = null;

                return;
            }

            // Stays true when no row matched the saved name, which lets the fallback below use the
            // old row index.
            bool bCurrentCellSet = true;
            int prevColumnIndex = prevCurrentColumnIndex_;

            if ((prevColumnIndex >= 0) && (prevColumnIndex < ColumnCount) && (prevCurrentItem_ != null))
            {
                // Each row's Name is compared exactly; the first match gets the current cell.
                foreach (DataGridViewRow row in Rows)
                {
                    object item = ListManager.List[row.Index];
                    string name = (string)((AbstractRecord)item).Name;

                    if (string.Compare(name, prevCurrentItem_) == 0)
                    {
                        CurrentCell = this[prevColumnIndex, row.Index];
                        bCurrentCellSet = false;
                        break;
                    }
                }
            }

            prevCurrentItem_ = null;

            // Fallback when the record vanished: the same row and column index, if still in range.
            // If "Walls" was current at row 5 and no longer exists, the cell at row 5 becomes
            // current, provided there are at least 6 rows.
            if (bCurrentCellSet && (prevColumnIndex >= 0) && (prevColumnIndex < ColumnCount) && (prevCurrentItemIndex_ >= 0) && (prevCurrentItemIndex_ < RowCount))
                CurrentCell = this[prevColumnIndex, prevCurrentItemIndex_];

            prevCurrentItemIndex_ = -1;
            prevCurrentColumnIndex_ = -1;

            // Scroll position is restored only if it is still a valid row, then cleared.
            if ((prevFirstDisplayedRowIndex_ >= 0) && (prevFirstDisplayedRowIndex_ < RowCount))
                this.FirstDisplayedScrollingRowIndex = prevFirstDisplayedRowIndex_;

            prevFirstDisplayedRowIndex_ = -1;

            // Ensures the current row is also selected after the reset.
            if (CurrentRow != null)
                CurrentRow.Selected = true;
        }

        /// <summary>
        /// Returns the record's index in the bound list, which is also its row index, or -1 when
        /// the list does not contain it.
        /// </summary>
        public int FindItem(object item)
        {
            return ListManager.List.IndexOf(item);
        }

        /// <summary>
        /// Opens the column's value editor for one row and, when several rows are selected, applies
        /// the resulting value to all of them. Out-of-range rows, null columns and calls before
        /// InitializeColumns do nothing.
        /// </summary>
        public void EditValue(LayerGridBaseColumn col, int row)
        {
            if (col == null || row < 0 || row >= RowCount || mgr_ == null)
                return;

            // A filter row with no layers has nothing to edit.
            if (ListManager.List[row] is FilterRecord)
            {
                FilterRecord filterRecord = ListManager.List[row] as FilterRecord;

                if (filterRecord.LayerFilterProxy.Layers.Count == 0)
                    return;
            }


            try
            {
                mgr_.ClearErrors();

                object val = null;
                bool bMultiEditOK = false;

                // For a modeless multi-row edit, the starting value is read from the list position
                // before it is moved to the edited row, and is passed by reference so the column
                // can return the chosen value.
                if (!bModal_ && (SelectedRows.Count > 1))
                {
                    val = Props[col.DataPropertyName].GetValue(ListManager.Current);
                }

                Autodesk.AutoCAD.ApplicationServices.DocumentLock cdocLock = null;
                try
                {
                    // Modeless edits lock the active document first; if no lock can be taken, the
                    // method returns without editing.
                    if (!bModal_)
                    {
                        Autodesk.AutoCAD.ApplicationServices.Document activeDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        try
                        {
                            cdocLock = activeDoc.LockDocument();
                        }
                        catch (NullReferenceException)
                        {
                            // This exception is thrown when a new document is created right after AcND.exe startup
                        }

                        if (cdocLock == null)
                            return;
                    }

                    // The list position is moved to the edited row so ListManager.Current refers
                    // to it during and after the edit.
                    ListManager.Position = row;

                    if (!bModal_ && (SelectedRows.Count > 1))
                    {
                        bMultiEditOK = col.EditValue(ListManager, row, ref val);
                    }
                    else
                        bMultiEditOK = col.EditValue(ListManager, row);
                }
                catch (InvalidPropertyValueException ipve)
                {
                    // A rejected value is reported, but its ProposedValue is still pushed to the
                    // other selected rows.
                    if (mgr_ != null)
                        mgr_.ReportError(ipve);

                    val = ipve.ProposedValue;
                    bMultiEditOK = true;
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                finally
                {
                    // The document lock is released before values are spread to other rows, so any
                    // later locking happens elsewhere.
                    if (!bModal_ && (cdocLock != null))
                        cdocLock.Dispose();

                    cdocLock = null;
                }

                // Spreading happens only when the column reported success and more than one row is
                // selected; other host runtime exceptions from the column leave bMultiEditOK false
                // and are dropped.
                if (bMultiEditOK && (SelectedRows.Count > 1))
                {
                    // Modal edits read the chosen value back from the edited row after the column
                    // has stored it there.
                    if (val == null && bModal_)
                        val = Props[col.DataPropertyName].GetValue(ListManager.Current);

                    // A DBNull value is turned into true before it is applied to the other rows.
                    if (val == DBNull.Value)
                        val = true;

                    // Try to do modal and modalless

                    if (bModal_)
                    {
                        // Modal mode sets the property on each other selected row through its
                        // descriptor; a rejected value is reported for that row and the loop
                        // continues.
                        foreach (DataGridViewRow row_i in SelectedRows)
                        {
                            if (row_i.Index != row)
                            {
                                try
                                {
                                    object item = ListManager.List[row_i.Index];
                                    Props[col.DataPropertyName].SetValue(item, val);
                                }
                                catch (InvalidPropertyValueException ipve)
                                {
                                    mgr_.ReportError(ipve);
                                }
                            }
                        }
                    }
                    else
                    {
                        /* We want send this off as a single command so we don't get an undo entry for every item,
                         * consequently we need to prevent the LayerRecordImmediate items from sending their commands
                         */

                        ArrayList items = new ArrayList();
                        // Layer names and object ids are added as pairs, so the same index refers
                        // to the same layer in both collections.
                        Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection ids = new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();

                        string currLayerName = null;

                        Autodesk.AutoCAD.DatabaseServices.ObjectId idLayer0 = Autodesk.AutoCAD.DatabaseServices.ObjectId.Null;

                        // The plot column skips the layer whose id
                        // SymbolUtilityServices.GetLayerDefpointsId returns; that id is looked up
                        // once, on the first immediate record.
                        bool bIsPlottableCmd = (string.Compare(col.DataPropertyName, "IsPlottable") == 0);
                        bool bIsOnCmd = (string.Compare(col.DataPropertyName, "IsOn") == 0);

                        foreach (DataGridViewRow row_i in SelectedRows)
                        {
                            try
                            {
                                object item = ListManager.List[row_i.Index];
                                LayerRecordImmediate lrec = item as LayerRecordImmediate;

                                // Records that are not LayerRecordImmediate, such as filters, get
                                // the value directly and are left out of the command.
                                if (lrec == null)
                                {
                                    Props[col.DataPropertyName].SetValue(item, val);
                                }
                                else
                                {
                                    if (bIsPlottableCmd)
                                    {
                                        if (idLayer0.IsNull)
                                            idLayer0 = Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetLayerDefpointsId(lrec.Database);

                                        if (idLayer0 == lrec.ObjectId)
                                            continue;
                                    }

                                    // Keep the current layer on if the user asks for it

                                    if (bIsOnCmd && ((bool)val == false) && ((object)lrec == mgr_.CurrentLayer))
                                    {
                                        // Turning off the current layer asks first; Yes skips that
                                        // layer so it stays on, and it is left out of the command.
                                        if (DialogResult.Yes == mgr_.ShowMessage(LayerViewManager.LayerMessageType.kCurrentLayerOff))
                                            continue;
                                    }

                                    // SkipSend stops the record from sending its own command while
                                    // its property changes, so the change is sent once below as a
                                    // single command for all layers.
                                    lrec.SkipSend = true;
                                    Props[col.DataPropertyName].SetValue(item, val);
                                    lrec.SkipSend = false;

                                    items.Add((string)lrec.Name);
                                    ids.Add(lrec.ObjectId);

                                    // Remembers the current layer's name when it is in the batch.
                                    if ((object)lrec == mgr_.CurrentLayer)
                                        currLayerName = (string)lrec.Name;
                                }
                            }
                            catch (InvalidPropertyValueException ipve)
                            {
                                mgr_.ReportError(ipve);
                            }
                        }

                        // Now set the new on value for all selected layers ... if there's already a command pending we'll see it here

                        CommandPiper cmds = mgr_.LayerMgrCtrl.CreateCommandPiperMgd();

                        // The command is chosen by the column's DataPropertyName; a column not
                        // listed here sends without adding a command.
                        if (string.Compare(col.DataPropertyName, "IsOn") == 0)
                        {
                            // Turning off a batch that includes the current layer sends
                            // LayerOffCurrent for it first, then LayerOn(false) for the rest. With
                            // A, B (current) and C: "B" is sent alone and the batch becomes A and
                            // C.
                            if ((currLayerName != null) && (bool)val == false)
                            {
                                cmds.LayerOffCurrent(currLayerName);
                                cmds.Send();

                                for (int i = 0; i < items.Count; i++)
                                {
                                    if ((string)items[i] == currLayerName)
                                    {
                                        items.RemoveAt(i);
                                        ids.RemoveAt(i);
                                        break;
                                    }
                                }

                                // Skipped when the current layer was the only one selected.
                                if (0 < items.Count)
                                    cmds.LayerOn(false, items);
                            }
                            else
                                cmds.LayerOn((bool)val, items);
                        }
                        else if (string.Compare(col.DataPropertyName, "IsFrozen") == 0)
                            cmds.LayerFrozen((bool)val, items, ids);
                        else if (string.Compare(col.DataPropertyName, "IsLocked") == 0)
                            cmds.LayerLocked((bool)val, items);
                        else if (string.Compare(col.DataPropertyName, "Color") == 0)
                            cmds.LayerColor((Autodesk.AutoCAD.Colors.Color)val, items);
                        else if (string.Compare(col.DataPropertyName, "LinetypeName") == 0)
                            cmds.LayerLinetype((string)val, items);
                        else if (string.Compare(col.DataPropertyName, "LineWeight") == 0)
                            cmds.LayerLineWeight((Autodesk.AutoCAD.DatabaseServices.LineWeight)val, items);
                        else if (string.Compare(col.DataPropertyName, "Transparency") == 0)
                            cmds.LayerTransparency((string)val, items);
                        else if (string.Compare(col.DataPropertyName, "PlotStyleName") == 0)
                            cmds.LayerPlotStyle((string)val, items);
                        else if (string.Compare(col.DataPropertyName, "IsPlottable") == 0)
                            cmds.LayerPlot((bool)val, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportVisibilityDefault") == 0)
                            cmds.VplayerViewportVisibilityDefault((bool)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportVisibilityCurrent") == 0)
                            cmds.VplayerFrozen((bool)val, CommandPiper.VPType.kCUR, items, ids);
                        else if (string.Compare(col.DataPropertyName, "ViewportColor") == 0)
                            cmds.VplayerColor((Autodesk.AutoCAD.Colors.Color)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportLinetypeName") == 0)
                            cmds.VplayerLinetype((string)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportLineWeight") == 0)
                            cmds.VplayerLineWeight((Autodesk.AutoCAD.DatabaseServices.LineWeight)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportTransparency") == 0)
                            cmds.VplayerTransparency((string)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "ViewportPlotStyleName") == 0)
                            cmds.VplayerPlotStyle((string)val, false, items);
                        else if (string.Compare(col.DataPropertyName, "Description") == 0)
                            cmds.LayerDescription((string)val, false, items);

                        // One final Send for the whole batch, so it gets one undo step.
                        cmds.Send();
                    }
                }
            }
            finally
            {
                // Errors are cleared even when the edit returns early or throws.
                if (mgr_ != null)
                {
                    mgr_.ClearErrors();
                }
            }
        }


        /// <summary>
        /// Formats one viewport override line from a base column and its viewport column, named by
        /// adding the "Viewport" prefix, so "Color" pairs with "ViewportColor". Returns null when
        /// the row is out of range or either column is absent, as in TileMode. The format gets the
        /// base text as {0} and the viewport text as {1}.
        /// </summary>
        public string GenViewportToolTipText(string col, int row, string format)
        {
            if (row < 0 || row >= RowCount)
                return null;

            string vpprefix = "Viewport";

            LayerGridBaseColumn bCol = Columns[col] as LayerGridBaseColumn;
            LayerGridBaseColumn vpCol = Columns[vpprefix + col] as LayerGridBaseColumn;

            if (bCol == null || vpCol == null)
                return null;

            string val = bCol.GetText(ListManager, row);
            string vp = vpCol.GetText(ListManager, row);
            return string.Format(LocalResources.GetString(format), val, vp);
        }

        #region Theming

        /// <summary>
        /// Null until UpdateCurrentTheme or the setter assigns it; GetColumnDividerBrush falls back
        /// to the base brush while it is null.
        /// </summary>
        ThemedDataGridViewCellStyle themedCellStyle_;
        internal ThemedDataGridViewCellStyle ThemedCellStyle
        {
            get
            {
                return themedCellStyle_;
            }
            set
            {
                themedCellStyle_ = value;
            }
        }

        /// <summary>
        /// Reapplies the current palette theme's colors to the grid and headers and replaces
        /// ThemedCellStyle with a new instance on each call.
        /// </summary>
        internal void UpdateCurrentTheme()
        {
            // Theme colors
            Autodesk.Windows.Palettes.PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            // GridView settings
            BackColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTabBackgroundColor);
            // The empty area below the rows uses the same color as the control.
            BackgroundColor = BackColor;
            ForeColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTextActiveColor);

            BorderStyle = BorderStyle.None;
            ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;

            ThemedCellStyle = new ThemedDataGridViewCellStyle();

            System.Drawing.Color backColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteColumnHeaderBackgroundColor);

            ColumnHeadersDefaultCellStyle.BackColor = backColor;
            ColumnHeadersDefaultCellStyle.ForeColor = ForeColor;
            // Header visual styles are turned off so the custom header colors actually apply; with
            // visual styles on, WinForms ignores header back colors.
            EnableHeadersVisualStyles = false;
        }

        /// <summary>
        /// The column divider comes from the themed style once a theme has been applied.
        /// </summary>
        protected override Brush GetColumnDividerBrush()
        {
            if (ThemedCellStyle != null)
            {
                return ThemedCellStyle.ColumnDividerBrush;
            }
            else
            {
                return base.GetColumnDividerBrush();
            }
        }

        #endregion

    }
}
