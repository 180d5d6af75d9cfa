/*
 * Grid columns whose cells are edited through an owner-drawn drop-down that shows icons instead of
 * text. When the grid shows its editing control, the column fills the combo box with candidate
 * values, selects the current value and hooks measure, draw and commit handlers. If the click
 * landed on the icon command region, it also opens the list after a 100 ms timer. Hiding the
 * editor undoes that wiring and stores the selection as the proposed value. Each item is drawn by
 * the column's painter according to its index, so the order items are added must match the cases
 * in DrawItem.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Windows.Forms.Design;
    using Autodesk.AutoCAD.Internal;

    internal class FilterGridIconColumn : FilterGridBaseColumn
    {
        /// <summary>
        /// One-shot timer: EditingControlShowing starts it and the first tick stops it, so the list
        /// opens once, 100 ms after the editing control was shown.
        /// </summary>
        private System.Windows.Forms.Timer droppedDownTimer = new System.Windows.Forms.Timer();
        //
        // Constructor
        //
        public FilterGridIconColumn(ImageList icons, string dataPropertyName, string headerText, LayerPropertyPainter view)
            : base(headerText, dataPropertyName, view)
        {
            CellTemplate = new FilterGridIconCell();
            droppedDownTimer.Interval = 100;
            droppedDownTimer.Tick += new EventHandler(droppedDownTimer_Tick);
        }

        /// <summary>
        /// Force the combobox's drop-down to be shown for users to make their selections
        /// </summary>
        void droppedDownTimer_Tick(object sender, EventArgs e)
        {
            // If editing ended before the tick, editor_ is already null, and the tick only stops
            // the timer.
            if (editor_ != null)
                ((ComboBox)editor_).DroppedDown = true;
            droppedDownTimer.Stop();
        }

        /// <summary>
        /// Override this to add items to the edit control.
        /// </summary>
        protected virtual void AddEditorItems()
        {
            ((ComboBox)editor_).Items.Add(System.DBNull.Value);
            ((ComboBox)editor_).Items.Add(true);
            ((ComboBox)editor_).Items.Add(false);
        }

        //
        // Editing support
        //
        private GridComboBox editor_;
        /// <summary>
        /// Gives subclasses the combo box of the current edit session. It is null before the first
        /// EditingControlShowing and after each EditingControlHiding.
        /// </summary>
        protected GridComboBox Editor
        {
            get
            {
                return editor_;
            }
        }

        public override void EditingControlShowing()
        {
            base.EditingControlShowing();

            // The grid owns this control; the column only borrows it for one edit session and
            // drops the reference in EditingControlHiding.
            editor_ = DataGridView.EditingControl as GridComboBox;
            // Items are added before SelectedItem is set from CurrentValue, because the current
            // value can only be picked out of items already in the list.
            AddEditorItems();
            ((ComboBox)editor_).SelectedItem = CurrentValue;
            ((COwnerDrawComboBoxWrapper)editor_).MeasureItem +=
                new MeasureItemEventHandler(Editor_MeasureItem);
            ((COwnerDrawComboBoxWrapper)editor_).DrawItem +=
                new DrawItemEventHandler(Editor_DrawItem);
            ((ComboBox)editor_).SelectionChangeCommitted +=
                new EventHandler(Editor_SelectionChangeCommitted);

            // Start the timer to bring up the list after a small delay.
            if (DataGridView.LeftHitRegion == FilterGrid.HitRegion.IconCommandItem)
                droppedDownTimer.Start();
        }

        public override void EditingControlHiding()
        {
            // The selection is read before Items.Clear removes it. Removing handlers with new
            // delegates for the same target and method detaches the ones added in
            // EditingControlShowing, so handlers do not pile up across edit sessions.
            ProposedValue = ((ComboBox)editor_).SelectedItem;
            ((ComboBox)editor_).Items.Clear();
            ((COwnerDrawComboBoxWrapper)editor_).MeasureItem -=
                new MeasureItemEventHandler(Editor_MeasureItem);
            ((COwnerDrawComboBoxWrapper)editor_).DrawItem -=
                new DrawItemEventHandler(Editor_DrawItem);
            ((ComboBox)editor_).SelectionChangeCommitted -=
                new EventHandler(Editor_SelectionChangeCommitted);

            // reset the Visible state of the GridComboBox to false
            ((Control)editor_).Visible = false;
            // Cleared before the base call, so a pending timer tick finds no editor and only stops
            // itself.
            editor_ = null;

            base.EditingControlHiding();
        }

        //
        // Event handlers
        //
        private void Editor_MeasureItem(object sender,
            MeasureItemEventArgs e)
        {
            // Every list item is measured at 16 pixels high.
            e.ItemHeight = 16;
        }

        // Draw the ComboBox items.
        protected virtual void DrawItem(Rectangle b, DrawItemEventArgs e)
        {
            // Index 0 is the DBNull entry and draws nothing, so it shows as an empty row. Index 1
            // draws the painter's icon for true and index 2 for false, matching the add order in
            // AddEditorItems. Any other index, such as -1, draws nothing.
            switch (e.Index)
            {
                case 0: // null
                    break;
                case 1: // On
                    Painter.Paint(null, true,
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                case 2: // Off
                    Painter.Paint(null, false,
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                default:
                    break;
            }
        }

        private void Editor_DrawItem(object sender, DrawItemEventArgs e)
        {
            Rectangle bounds = e.Bounds;
            // The background is skipped when the editor's IsInEdit holds for this state while
            // VistaTheme is on, and also whenever the state includes Checked. The icon is drawn in
            // every case.
            if (!editor_.IsInEdit(e.State) ||
                    !editor_.VistaTheme)
            {
                if ((e.State & DrawItemState.Checked) == 0)
                {
                    e.DrawBackground();
                }
            }
                DrawItem(bounds, e);
        }

        private void Editor_SelectionChangeCommitted(object sender, EventArgs e)
        {
            // Commits only when the user actually picks an item, not on every index change. The
            // grid then drops its empty bottom row and reactivates this column's current cell.
            CommitValue(((ComboBox)editor_).SelectedItem);
            // Deletes the empty row at the bottom of the grid
            DataGridView.DeleteEmptyRow();
            DataGridView.ReactivateCurrentCell(Index);
        }
    }

    /// <summary>
    /// Uses the same editing flow as its base, but the list holds DBNull followed by four record
    /// status values.
    /// </summary>
    internal class FilterGridStatusColumn : FilterGridIconColumn
    {
        public FilterGridStatusColumn(ImageList icons, string dataPropertyName, string headerText, LayerPropertyPainter view)
            : base(icons, dataPropertyName, headerText, view)
        {
        }

        /// <summary>
        /// This order sets the indexes DrawItem switches on: 1 kUsed, 2 kNull, 3 kVPUsed, 4
        /// kVPUnused.
        /// </summary>
        protected override void AddEditorItems()
        {
            ((ComboBox)Editor).Items.Add(System.DBNull.Value);
            ((ComboBox)Editor).Items.Add(AbstractRecord.StatusType.kUsed);
            ((ComboBox)Editor).Items.Add(AbstractRecord.StatusType.kNull);
            ((ComboBox)Editor).Items.Add(AbstractRecord.StatusType.kVPUsed);
            ((ComboBox)Editor).Items.Add(AbstractRecord.StatusType.kVPUnused);
        }

        protected override void DrawItem(Rectangle b, DrawItemEventArgs e)
        {
            // Index 0, the DBNull entry, and any index outside 1 to 4 draw no icon.
            switch (e.Index)
            {
                case 0: // null
                    break;
                case 1: // kUsed
                    Painter.Paint(null, AbstractRecord.StatusType.kUsed, 
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                case 2: // kNull
                    Painter.Paint(null, AbstractRecord.StatusType.kNull, 
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                case 3: // kVPUsed
                    Painter.Paint(null, AbstractRecord.StatusType.kVPUsed, 
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                case 4: // kVPUnused
                    Painter.Paint(null, AbstractRecord.StatusType.kVPUnused, 
                            e.Graphics, b, e.Font, (Brush)null);
                    break;
                default:
                    break;
            }
        }
    }

}
